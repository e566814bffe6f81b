/*
 * Exercises the element helpers in milavan.BIMDesign.Core against a live MicroStation model: level
 * lookup, XY containment, colour and symbology setters, point and intersection tests, transforms,
 * civil-geometry conversion, pipe sweeping, 2D drawing and debug display. Small private helpers
 * build lines, add them to the model and read them back through their element ref, so that each
 * assertion sees what the model stored rather than the in-memory object. Distances passed to the
 * helpers are in metres, while measured ranges are in UORs; the expected values show 10000 UORs
 * per metre. Some tests set the shared static Settings.Color before reading it, so each one sets
 * its own value first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using Xunit;

namespace Core.Tests
{
    public class ElementTests
    {
        /// <summary>
        /// Reads the element's displayed range; the assertion fails the test if range calculation
        /// returns anything other than success.
        /// </summary>
        private static DRange3d Range(Element element)
        {
            DRange3d range;
            Assert.Equal(StatusInt.Success, ((DisplayableElement)element).CalcElementRange(out range));
            return range;
        }

        private static void AssertRange(Element element, double lowX, double lowY, double highX, double highY)
        {
            DRange3d range = Range(element);
            // Only X and Y are compared, each rounded to six decimals so floating error from
            // transforms does not break exact equality.
            Assert.Equal(new[] { lowX, lowY, highX, highY }, new[] { range.Low.X, range.Low.Y, range.High.X, range.High.Y }.Select(v => System.Math.Round(v, 6)));
        }

        /// <summary>
        /// The getter is disposed right after reading, so this is only for elements whose
        /// properties are read once.
        /// </summary>
        private static uint Color(Element element)
        {
            using (ElementPropertiesGetter getter = new ElementPropertiesGetter(element))
            {
                return getter.Color;
            }
        }

        private static Element Line(double x0, double y0, double x1, double y1)
        {
            // Coordinates here go straight into the segment, so they are UORs, unlike the metre
            // inputs the tested helpers take.
            return new LineElement(GeneralUtil.ActiveModel, null, new DSegment3d(new DPoint3d(x0, y0, 0), new DPoint3d(x1, y1, 0)));
        }

        private static Element Added(Element element)
        {
            Assert.Equal(StatusInt.Success, element.AddToModel());
            return element;
        }

        /// <summary>
        /// Re-reads the element from its native ref, so the result reflects what was written to the
        /// model, not the local object.
        /// </summary>
        private static Element Stored(Element element)
        {
            return Element.GetFromElementRef(element.GetNativeElementRef());
        }

        private static ElementPropertiesGetter Properties(Element element)
        {
            // The returned getter is not disposed by the callers.
            return new ElementPropertiesGetter(Stored(element));
        }

        [Fact]
        public void LevelNameIsTheNameOfTheElementsLevel()
        {
            Element line = Added(Line(0, 0, 1, 0));
            Assert.Equal("Default", ElementUtil.LevelName(line));
            // Looking up "Rails" by id also creates it, as the level-creation test later shows for
            // "Cables".
            Assert.True(line.SetElementLevelId(LevelUtil.FindLevelIdByName("Rails")));
            Assert.Equal("Rails", ElementUtil.LevelName(Stored(line)));
            // A null element yields an empty name instead of throwing.
            Assert.Equal(string.Empty, ElementUtil.LevelName(null));
        }

        [Fact]
        public void RangeContainmentComparesXYOnly()
        {
            // The input range has Z from 5 to 9, yet the shape's range has high Z of 0, so the
            // shape is built flat in XY.
            Element shape = ElementUtil.CreateShapeElementXY(new DRange3d { Low = new DPoint3d(0, 0, 5), High = new DPoint3d(10, 10, 9) });
            AssertRange(shape, 0, 0, 10, 10);
            Assert.Equal(0, Range(shape).High.Z);
            Element raised = Line(1, 1, 9, 9);
            // Lifting the line to Z = 50 shows that containment ignores height.
            raised.ApplyTransform(new TransformInfo(DTransform3d.FromMatrixAndFixedPoint(DMatrix3d.Identity, new DPoint3d(0, 0, 50))));
            Assert.True(shape.ElementContainsXY(raised));
            Assert.False(raised.ElementContainsXY(shape));
            Assert.False(shape.ElementContainsXY(null));
            // An empty complex shape has no range to compare, so it contains nothing.
            Assert.False(shape.ElementContainsXY(new ComplexShapeElement(GeneralUtil.ActiveModel, null)));
        }

        [Fact]
        public void ColourIsSetAndCopiedIntoTheModel()
        {
            Element line = Added(Line(0, 0, 1, 0)), loose = Line(0, 0, 1, 0);
            Assert.True(line.SetElementColor(5));
            Assert.Equal(5u, Properties(line).Color);
            Settings.Color = 12;
            // With no argument the colour comes from Settings.Color, set to 12 just above.
            Assert.True(loose.SetElementColor());
            Assert.Equal(12u, Color(loose));
            // Copies the loose element's colour (12) onto the stored line, replacing the 5 set
            // earlier.
            Assert.True(line.ElementCopyColor(loose));
            Assert.Equal(12u, Properties(line).Color);
            Assert.False(ElementUtil.SetElementColor(null, 1));
            Assert.False(line.ElementCopyColor(null));
        }

        [Fact]
        public void LevelIsSetWithItsByLevelSymbology()
        {
            EditLevelHandle level = (EditLevelHandle)LevelUtil.FindOrCreateLevelByName("Ballast", null);
            level.ByLevelWeight = 3;
            level.SetByLevelColor(7);
            level.SetByLevelLineStyle(2);
            Element line = Added(Line(0, 0, 1, 0));
            // Setting the level also applies its by-level weight 3, colour 7 and line style 2,
            // which the next assertion checks together.
            KSJElementUtil.SetLevelToElement(level, line);
            ElementPropertiesGetter stored = Properties(line);
            Assert.Equal(new object[] { level.LevelId, 3u, 7u, 2 }, new object[] { stored.Level, stored.Weight, stored.Color, stored.LineStyle });
            Assert.False(ElementUtil.SetElementLevelId(null, level.LevelId));
        }

        [Fact]
        public void NegativeWeightColourOrStyleIsLeftUnchanged()
        {
            Element line = Added(Line(0, 0, 1, 0));
            line.SetElementColor(8);
            // A -1 argument leaves that property alone: colour stays 8 while weight becomes 2 and
            // style 4.
            KSJElementUtil.SetLineWeightColorStyle(line, 2, -1, 4);
            ElementPropertiesGetter stored = Properties(line);
            Assert.Equal(new object[] { 2u, 8u, 4 }, new object[] { stored.Weight, stored.Color, stored.LineStyle });
            // This call changes only the colour to 1, then the style is set to 6 on its own, so
            // the weight is still 2.
            KSJElementUtil.SetLineWeightColorStyle(line, -1, 1, -1);
            KSJElementUtil.SetLineStyle(line, 6);
            stored = Properties(line);
            Assert.Equal(new object[] { 2u, 1u, 6 }, new object[] { stored.Weight, stored.Color, stored.LineStyle });
        }

        [Fact]
        public void PointOnElementAllowsAThousandthOffset()
        {
            Element line = Line(0, 0, 10, 0);
            // 0.0005 off the line is accepted and 0.002 is rejected, so the tolerance lies between
            // these two values.
            Assert.True(line.PointOnElement(new DPoint3d(5, 0.0005, 0)));
            Assert.False(line.PointOnElement(new DPoint3d(5, 0.002, 0)));
            // A cell header is not tested as a curve, even at a point of its own child line.
            Assert.False(new CellHeaderElement(GeneralUtil.ActiveModel, DPoint3d.Zero, new[] { line }).PointOnElement(DPoint3d.Zero));
        }

        [Fact]
        public void IntersectionsAreFoundInPlan()
        {
            // c runs parallel to a, shifted up by 1, so the two never meet.
            Element a = Line(0, 0, 10, 10), b = Line(0, 10, 10, 0), c = Line(0, 1, 10, 11);
            Assert.True(a.InstrectElement(b));
            Assert.False(a.InstrectElement(c));
            DPoint3d hit = a.InstrectPlanElement(b).Single();
            // The diagonals a and b cross at (5, 5); rounding to nine decimals absorbs floating
            // error.
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { hit.X, hit.Y }.Select(v => Math.Round(v, 9)));
            Assert.Empty(a.InstrectPlanElement(c));
            Element cell = new CellHeaderElement(GeneralUtil.ActiveModel, DPoint3d.Zero, new[] { b });
            // A cell holding b, which does cross a, still reports no intersection, so cells are
            // not looked into.
            Assert.False(a.InstrectElement(cell));
            Assert.Empty(a.InstrectPlanElement(cell));
        }

        [Fact]
        public void TransformOriginOfACellIsItsOriginElseTheElements()
        {
            Element cell = new CellHeaderElement(GeneralUtil.ActiveModel, new DPoint3d(7, 8, 9), new[] { Line(1, 2, 3, 4) });
            Assert.Equal(new DPoint3d(7, 8, 9), cell.GetTransformOrigin());
            // A plain line gives its start point, with Z 0 as built.
            Assert.Equal(new DPoint3d(1, 2, 0), Line(1, 2, 3, 4).GetTransformOrigin());
            Assert.Equal(DPoint3d.Zero, ElementUtil.GetTransformOrigin(null));
        }

        [Fact]
        public void MovesAndRotationsTakeMetresAndReachTheModel()
        {
            // Input is in UORs, 1 to 2 metres along X.
            Element line = Added(Line(10000, 0, 20000, 0));
            DTransform3d move = DTransform3d.Scale(1, 1, 1);
            move.Translation = new DPoint3d(1, 2, 0);
            // The translation (1, 2, 0) is in metres, so it adds 10000 and 20000 UORs: X
            // 10000..20000 becomes 20000..30000 and Y 0 becomes 20000.
            ElementUtil.Translation(line, move);
            AssertRange(Stored(line), 20000, 20000, 30000, 20000);

            Element turned = Added(Line(10000, 0, 20000, 0));
            // Axis 2 with a quarter turn about (1, 0, 0) metres, which is 10000 UORs, swings the
            // line's far end from (20000, 0) to (10000, 10000).
            ElementUtil.Rotate(turned, 2, new DPoint3d(1, 0, 0), Math.PI / 2);
            AssertRange(Stored(turned), 10000, 0, 10000, 10000);
            // An empty complex shape must be accepted without an exception; nothing is asserted.
            ElementUtil.Rotate(new ComplexShapeElement(GeneralUtil.ActiveModel, null), 2, DPoint3d.Zero, 1);
        }

        [Fact]
        public void CivilGeometryBecomesAnElementInUorsWithoutTinyPieces()
        {
            // The second piece is 0.0005 m long, going up in Y from the end of the first.
            LinearComplex path = new LinearComplex(new LinearElement[]
            {
                new LineString(new[] { DPoint3d.Zero, new DPoint3d(2.5, 0, 0) }),
                new LineString(new[] { new DPoint3d(2.5, 0, 0), new DPoint3d(2.5, 0.0005, 0) })
            });
            Element element = KSJElementUtil.LinerElementToMS(path);
            // The result spans 0..25000 UORs in X with zero Y extent, so the tiny second piece was
            // dropped and 2.5 m became 25000 UORs.
            AssertRange(element, 0, 0, 25000, 0);
            Assert.Null(KSJElementUtil.LinerElementToMS(null));
        }

        [Fact]
        public void PipeIsSweptInPiecesOfAboutFiveHundredMetres()
        {
            // Thirteen points 100 m apart run from 0 to 1200 m along X.
            List<DPoint3d> points = Enumerable.Range(0, 13).Select(i => new DPoint3d(i * 100, 0, 0)).ToList();
            List<Element> pipe = KSJElementUtil.CreatePipe(0.4, 0.5, points);
            // Pieces break at 500 m and 1000 m: 0..500, 500..1000 and 1000..1200 m, the last shown
            // by pipe[2] spanning 10000000..12000000 UORs.
            Assert.Equal(3, pipe.Count);
            // The Y range of plus or minus 5000 UORs is 0.5 m, the second argument.
            AssertRange(pipe[0], 0, -5000, 5000000, 5000);
            AssertRange(pipe[2], 10000000, -5000, 12000000, 5000);
            // The first segment alone is 600 m, past 500, so it becomes a piece by itself and the
            // next piece runs 600..1100 m.
            List<Element> longFirst = KSJElementUtil.CreatePipe(0.4, 0.5, new List<DPoint3d> { DPoint3d.Zero, new DPoint3d(600, 0, 0), new DPoint3d(1100, 0, 0) });
            Assert.Equal(2, longFirst.Count);
            AssertRange(longFirst[1], 6000000, -5000, 11000000, 5000);
            // Lofting with no section, or along a single point, yields an empty list rather than
            // failing.
            Assert.Empty(KSJElementUtil.LoftSolidSetions(null, points));
            Assert.Empty(KSJElementUtil.LoftSolidSetions(Line(0, 0, 1, 0), points.Take(1).ToList()));
        }

        [Fact]
        public void LevelsAreFoundByNameInAModelAndInTheFile()
        {
            LevelHandle created = LevelUtil.FindOrCreateLevelByName("Signals", GeneralUtil.ActiveModel);
            Assert.Equal(created.LevelId, LevelUtil.FindLevelByName("Signals", GeneralUtil.ActiveModel).LevelId);
            Assert.Equal(created.LevelId, LevelUtil.FindLevelByName("Signals", null).LevelId);
            Assert.Equal(created.LevelId, LevelUtil.FindLevelByName("Signals").LevelId);
            Assert.False(LevelUtil.FindLevelByName("Nowhere", GeneralUtil.ActiveModel).IsValid);
            Assert.Null(LevelUtil.FindLevelByName("Nowhere"));
        }

        [Fact]
        public void LevelIsCreatedOnceAndAnUnnamedOneFallsBackToTheActiveLevel()
        {
            LevelId id = LevelUtil.FindLevelIdByName("Cables");
            Assert.Equal(id, LevelUtil.FindLevelIdByName("Cables"));
            Assert.NotEqual(Settings.ActiveLevelId, id);
            // An empty name creates no level.
            Assert.Null(LevelUtil.FindOrCreateLevelByName("", null));
            // Asking for an empty name returns the active level instead.
            Assert.Equal(Settings.ActiveLevelId, LevelUtil.FindLevelIdByName(""));
        }

        [Fact]
        public void TwoDDrawingBuildsLinesEllipsesAndFilledShapesInUors()
        {
            Element line = KSJTwoDElementUtil.CreateLineElement2(new DPoint3d(1, 2, 0), new DPoint3d(3, 4, 0));
            AssertRange(line, 10000, 20000, 30000, 40000);

            DMatrix3d quarterTurn = DMatrix3d.Rotation(2, Angle.FromRadians(System.Math.PI / 2));
            // Centre (1, 1) with axes 2 and 1, turned a quarter turn about axis 2, puts the long
            // axis along Y: X spans 0..2 m and Y spans -1..3 m, giving the asserted UORs.
            Element ellipse = KSJTwoDElementUtil.CreateArcElement1(new DPoint3d(1, 1, 0), 2, 1, quarterTurn, MsdFillMode.Filled);
            AssertRange(ellipse, 0, -10000, 20000, 30000);
            uint fill;
            Assert.True(((DisplayableElement)ellipse).GetSolidFill(out fill));
            Assert.Equal(3u, fill);

            Element shape = KSJTwoDElementUtil.CreateComplexShapeElement(new List<Element> { line, KSJTwoDElementUtil.CreateLineElement2(new DPoint3d(3, 4, 0), new DPoint3d(1, 2, 0)) }, MsdFillMode.Filled);
            Assert.True(((DisplayableElement)shape).GetSolidFill(out fill));
            // A filled complex shape is filled with its own element colour.
            Assert.Equal(Color(shape), fill);
            // An empty member list gives null instead of an empty shape.
            Assert.Null(KSJTwoDElementUtil.CreateComplexShapeElement(new List<Element>(), MsdFillMode.Filled));
        }

        [Fact]
        public void DebugShowElementAddsAScaledCopyInTheGivenColour()
        {
            DgnModel model = GeneralUtil.ActiveModel;
            Element line = new LineElement(model, null, new DSegment3d(DPoint3d.Zero, new DPoint3d(1, 2, 0)));
            int before = model.GetGraphicElements().Count();

            // Colour 4 and scale 10 turn the 1 by 2 line into a copy spanning 10 by 20.
            DebugUtil.DebugShowElement(line, 4, 10);
            Settings.Color = 9;
            // Without arguments the colour is Settings.Color (9) and the copy spans 1000 by 2000,
            // a scale of 1000.
            DebugUtil.DebugShowElement(line);
            // A null element adds nothing, so exactly two new elements are expected.
            DebugUtil.DebugShowElement(null);

            List<Element> shown = model.GetGraphicElements().Skip(before).ToList();
            Assert.Equal(2, shown.Count);
            AssertRange(shown[0], 0, 0, 10, 20);
            Assert.Equal(new uint[] { 4, 9 }, shown.Select(Color));
            AssertRange(shown[1], 0, 0, 1000, 2000);
            // The source line itself was never added to the model, so it still has no element id.
            Assert.Equal(0, line.ElementId);
        }
    }
}
