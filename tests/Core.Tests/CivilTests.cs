using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.CifNET.ContentManagementModel;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    public class CivilTests
    {
        /// <summary>Plan (0,0)-(300,400)-(300,900), 1000 m long, with heights 10, 20 and 0.</summary>
        internal static LinearEntity2dInPlan Road(GeometricModel model, string name, double startStation)
        {
            // Each leg is 500 m in plan: (300,400) lies 500 from the origin, and (300,900) lies
            // 500 north of it. The heights 10, 20 and 0 therefore sit at distances 0, 500 and
            // 1000.
            List<DPoint3d> points = new List<DPoint3d> { new DPoint3d(0, 0, 10), new DPoint3d(300, 400, 20), new DPoint3d(300, 900, 0) };
            LinearEntity2dInPlan road = AlignmentUtil.CreateAlignmentByPointsAndElements(new ObjectSpace(), model, points, name);
            // The station tests rely on this offset: with 1000 here, distance 200.5 is station
            // 1200.5.
            road.StationingEntity.StartStation = startStation;
            return road;
        }

        private static LinearEntity2dInPlan PlanOnly(GeometricModel model, string name)
        {
            // A straight 100 m line along +X with every Z at zero, made directly by the plan space
            // factory rather than through the alignment helper.
            LineString line = new LineString(new[] { DPoint3d.Zero, new DPoint3d(100, 0, 0) });
            return model.PlanSpace.GetFeaturizedLinearEntity2dInPlanFactory(name, new DefaultFeatureFactory()).CreateLinearEntity2d(line);
        }

        [Fact]
        public void StationTextGivesDistanceFromStart()
        {
            LinearEntity2dInPlan road = Road(new GeometricModel(), "R", 1000);
            // K1+200.5 reads as 1*1000 + 200.5 = 1200.5, and minus the start station 1000 gives
            // 200.5. DK12+345.678 gives 12345.678 - 1000 = 11345.678, so a longer letter prefix is
            // accepted too.
            Assert.Equal(200.5, AlignmentDLUtil.GetDisFromBreakS(road, "K1+200.5"), 6);
            Assert.Equal(11345.678, AlignmentDLUtil.GetDisFromBreakS(road, "DK12+345.678"), 6);
            // Empty text and a null road are both expected to give 0 rather than an exception.
            Assert.Equal(0, AlignmentDLUtil.GetDisFromBreakS(road, ""));
            Assert.Equal(0, AlignmentDLUtil.GetDisFromBreakS(null, "K1+200"));
        }

        [Fact]
        public void DistanceGivesStationTextThatParsesBack()
        {
            LinearEntity2dInPlan road = Road(new GeometricModel(), "R", 1000);
            // Distance 200.5 plus the start 1000 is 1200.5, which splits into 1 km and 200.5 m and
            // is padded to three decimals.
            string text = AlignmentDLUtil.GetBreakSFromDis(road, 200.5);
            Assert.Equal("K1+200.500", text);
            Assert.Equal(200.5, AlignmentDLUtil.GetDisFromBreakS(road, text), 6);
            // Division ends are distances from the start, so 100 and 1250 become stations 1100 and
            // 2250.
            DivisionData division = new DivisionData(100, 1250);
            Assert.Equal("K1+100.000", division.GetStartS(road));
            Assert.Equal("K2+250.000", division.GetEndS(road));
        }

        [Fact]
        public void AlignmentIsCreatedWithItsProfileUnderAFreeName()
        {
            GeometricModel model = new GeometricModel();
            LinearEntity2dInPlan road = Road(model, "R", 0);
            Assert.Equal("R", road.Name);
            // At 500 the profile is at the bend height 20. At 875 it is 375 m down the second leg,
            // so 20 - 20*375/500 = 5.
            Assert.Equal(20, road.ActiveProfileEntity.BaseProfileGeometry.GetYAtX(500), 6);
            Assert.Equal(5, road.ActiveProfileEntity.BaseProfileGeometry.GetYAtX(875), 6);
            // A second alignment that asks for the taken name R is expected to get R1, and both
            // stay in the model's name set.
            Assert.Equal("R1", Road(model, "R", 0).Name);
            Assert.Equal(2, model.LinearEntityNameSet.GetEntities().Count());

            ObjectSpace space = new ObjectSpace();
            // A single point or a null list gives null and must add no entity, so the count stays
            // at 2.
            Assert.Null(AlignmentUtil.CreateAlignmentByPointsAndElements(space, model, new List<DPoint3d> { DPoint3d.Zero }, "S"));
            Assert.Null(AlignmentUtil.CreateAlignmentByPointsAndElements(space, model, null, "S"));
            Assert.Equal(2, model.LinearEntityNameSet.GetEntities().Count());
        }

        [Fact]
        public void FeatureFactoryCarriesAKnownFeatureDefinitionOnly()
        {
            ObjectSpace space = new ObjectSpace();
            space.AddFeatureDefinition("Alignment\\Rail");
            // A name the object space knows yields its settings. An unknown name still yields a
            // factory, but with null ObjectSettings, so callers must check that property rather
            // than the factory itself.
            Assert.Equal("Alignment\\Rail", AlignmentUtil.GetFeatureFactoryByNameAndDomainClass(space, "Alignment\\Rail").ObjectSettings.Name);
            Assert.Null(AlignmentUtil.GetFeatureFactoryByNameAndDomainClass(space, "Alignment\\Road").ObjectSettings);
        }

        [Fact]
        public void PointAtDistanceAndOffsetTakesItsHeightFromTheProfile()
        {
            GeometricModel model = new GeometricModel();
            // 250 m along the first leg, in direction (0.6, 0.8), is (150, 200). Offset 10 goes to
            // the right of travel, (0.8, -0.6)*10 = (8, -6), giving (158, 194). The height is
            // halfway from 10 to 20, which is 15.
            DPoint3d point = AlignmentUtil.GetPointAtThreeDSpace(Road(model, "R", 0), 250, 10);
            Assert.Equal(new[] { 158.0, 194.0, 15.0 }, new[] { point.X, point.Y, point.Z }.Select(v => System.Math.Round(v, 6)));

            double z;
            // On the +X line, offset -5 lands on the left at Y = 5, and with no heights z comes
            // back as 0.
            LinearPoint flat = AlignmentUtil.GetLinearPointAtThreeDSpace(PlanOnly(model, "P"), 40, -5, out z);
            Assert.Equal(0, z);
            Assert.Equal(40, flat.Coordinates.X, 6);
            Assert.Equal(5, flat.Coordinates.Y, 6);
        }

        [Fact]
        public void AlignmentIsFoundByNameInReferenceModelsWithAThreeDSpace()
        {
            GeometricModel main = new GeometricModel(), reference = new GeometricModel(), deeper = new GeometricModel();
            main.AddReferenceModel(reference);
            reference.AddReferenceModel(deeper);
            // The reference chain loops back to main, so the model list must hold each model once,
            // in visit order.
            deeper.AddReferenceModel(main);
            LinearEntity2dInPlan inReference = PlanOnly(reference, "A");
            PlanOnly(deeper, "B");
            Assert.Equal(new[] { main, reference, deeper }, AlignmentUtil.GetallModel(main));
            Assert.Same(inReference, AlignmentUtil.GetPlanEntityOfRoad("A", main));
            // With false as the third argument, the name A, held only in a reference model, is not
            // found.
            Assert.Null(AlignmentUtil.GetPlanEntityOfRoad("A", main, false));
            // Without a 3D space, the deeper model's alignment B is no longer found, even though
            // that model stays referenced.
            deeper.ThreeDSpace = null;
            Assert.Null(AlignmentUtil.GetPlanEntityOfRoad("B", main));
        }

        [Fact]
        public void DeleteAlignmentRemovesItFromItsModel()
        {
            GeometricModel main = new GeometricModel(), reference = new GeometricModel();
            main.AddReferenceModel(reference);
            PlanOnly(main, "A");
            PlanOnly(reference, "B");
            ObjectSpace space = new ObjectSpace();
            Assert.True(AlignmentUtil.DeleteAlignment("A", space, main));
            Assert.Null(AlignmentUtil.GetPlanEntityOfRoad("A", main));
            // Deleting A a second time returns false. B lives only in the reference model, so it
            // is removed only when true is passed.
            Assert.False(AlignmentUtil.DeleteAlignment("A", space, main));
            Assert.False(AlignmentUtil.DeleteAlignment("B", space, main));
            Assert.True(AlignmentUtil.DeleteAlignment("B", space, main, true));
            Assert.Empty(reference.LinearEntityNameSet.GetEntities());
        }

        [Fact]
        public void ComplexElementsFlattenIntoTheirLeavesInOrder()
        {
            LineString a = new LineString(new[] { DPoint3d.Zero, new DPoint3d(1, 0, 0) });
            LineString b = new LineString(new[] { new DPoint3d(1, 0, 0), new DPoint3d(2, 0, 0) });
            LineString c = new LineString(new[] { new DPoint3d(2, 0, 0), new DPoint3d(3, 0, 0) });
            // The nesting is two levels deep, and flattening is expected to be depth first and in
            // order. A plain element returns itself alone.
            LinearComplex complex = new LinearComplex(new LinearElement[] { a, new LinearComplex(new LinearElement[] { b, c }) });
            Assert.Equal(new[] { a, b, c }, AlignmentUtil.GetSubEle(complex));
            Assert.Equal(new[] { a }, AlignmentUtil.GetSubEle(a));
        }

        [Fact]
        public void TemplateIsLoadedByFolderAndName()
        {
            string library = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lib.itl");
            // Wide sits under Rail and then Double, so the path must name every folder. Rail\Wide
            // skips Double and fails, as does a missing library file.
            File.WriteAllText(library, "<Library><Folder name=\"Rail\"><Template name=\"Single\"/><Folder name=\"Double\"><Template name=\"Wide\"/></Folder></Folder></Library>");
            Template template = CorridorUtil.FindTemplate(library, "Rail\\Double\\Wide");
            Assert.Equal("Wide", template.Name);
            Assert.Equal(library, template.LibraryPath);
            Assert.Null(CorridorUtil.FindTemplate(library, "Rail\\Wide"));
            Assert.Null(CorridorUtil.FindTemplate(library + ".missing", "Rail\\Single"));
        }

        [Fact]
        public void CorridorIsCreatedFoundByRoadAndNameAndDeleted()
        {
            GeometricModel model = new GeometricModel();
            ObjectSpace space = new ObjectSpace();
            LinearEntity2dInPlan road = PlanOnly(model, "R"), other = PlanOnly(model, "O");
            // A corridor is keyed by both its road and its name. The same name on another road is
            // not found, and a second delete returns false.
            Corridor corridor = CorridorUtil.NewCorridor(road, "C", space, model);
            Assert.Same(corridor, CorridorUtil.GetCorridorByName(road, "C", model));
            Assert.Null(CorridorUtil.GetCorridorByName(other, "C", model));
            Assert.True(CorridorUtil.DeleteCorridor(road, "C", space, model));
            Assert.Null(CorridorUtil.GetCorridorByName(road, "C", model));
            Assert.False(CorridorUtil.DeleteCorridor(road, "C", space, model));
        }

        [Fact]
        public void CorridorSearchSkipsACorridorWithoutBaseHorizontal()
        {
            GeometricModel model = new GeometricModel();
            LinearEntity2dInPlan road = PlanOnly(model, "R");
            // A corridor with a null base horizontal is added first, so the search must pass over
            // it without failing before it reaches C.
            model.AddCorridor("Broken", null, Corridor.CorridorType.RoadBase, Corridor.CorridorSubType.Default);
            Corridor corridor = CorridorUtil.NewCorridor(road, "C", new ObjectSpace(), model);
            Assert.Same(corridor, CorridorUtil.GetCorridorByName(road, "C", model));
        }

        [Fact]
        public void FeatureLinesAreListedSortedAndFoundByName()
        {
            GeometricModel model = new GeometricModel();
            Corridor corridor = CorridorUtil.NewCorridor(PlanOnly(model, "R"), "C", new ObjectSpace(), model);
            LinearEntity3d top = new LinearEntity3d { Name = "Top" }, edge = new LinearEntity3d { Name = "Edge" };
            corridor.AddFinalLinearEntity(top);
            corridor.AddFinalLinearEntity(edge);
            // The list starts with a stale entry, which the call must clear before filling in the
            // names sorted, with Edge before Top.
            List<string> names = new List<string> { "old" };
            CorridorUtil.GetFeatureLineName(corridor, ref names);
            Assert.Equal(new[] { "Edge", "Top" }, names);
            // A null corridor still clears the list.
            CorridorUtil.GetFeatureLineName(null, ref names);
            Assert.Empty(names);
            Assert.Same(top, CorridorUtil.GetFeatureLineFromName(corridor, "Top"));
            // The name lookup is case sensitive, and a null corridor gives null.
            Assert.Null(CorridorUtil.GetFeatureLineFromName(corridor, "top"));
            Assert.Null(CorridorUtil.GetFeatureLineFromName(null, "Top"));
        }
    }
}
