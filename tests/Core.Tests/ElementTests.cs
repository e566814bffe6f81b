using System.Collections.Generic;
using System.Linq;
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
        private static DRange3d Range(Element element)
        {
            DRange3d range;
            Assert.Equal(StatusInt.Success, ((DisplayableElement)element).CalcElementRange(out range));
            return range;
        }

        private static void AssertRange(Element element, double lowX, double lowY, double highX, double highY)
        {
            DRange3d range = Range(element);
            Assert.Equal(new[] { lowX, lowY, highX, highY }, new[] { range.Low.X, range.Low.Y, range.High.X, range.High.Y }.Select(v => System.Math.Round(v, 6)));
        }

        private static uint Color(Element element)
        {
            using (ElementPropertiesGetter getter = new ElementPropertiesGetter(element))
            {
                return getter.Color;
            }
        }

        [Fact]
        public void TwoDDrawingBuildsLinesEllipsesAndFilledShapesInUors()
        {
            Element line = KSJTwoDElementUtil.CreateLineElement2(new DPoint3d(1, 2, 0), new DPoint3d(3, 4, 0));
            AssertRange(line, 10000, 20000, 30000, 40000);

            DMatrix3d quarterTurn = DMatrix3d.Rotation(2, Angle.FromRadians(System.Math.PI / 2));
            Element ellipse = KSJTwoDElementUtil.CreateArcElement1(new DPoint3d(1, 1, 0), 2, 1, quarterTurn, MsdFillMode.Filled);
            AssertRange(ellipse, 0, -10000, 20000, 30000);
            uint fill;
            Assert.True(((DisplayableElement)ellipse).GetSolidFill(out fill));
            Assert.Equal(3u, fill);

            Element shape = KSJTwoDElementUtil.CreateComplexShapeElement(new List<Element> { line, KSJTwoDElementUtil.CreateLineElement2(new DPoint3d(3, 4, 0), new DPoint3d(1, 2, 0)) }, MsdFillMode.Filled);
            Assert.True(((DisplayableElement)shape).GetSolidFill(out fill));
            Assert.Equal(Color(shape), fill);
            Assert.Null(KSJTwoDElementUtil.CreateComplexShapeElement(new List<Element>(), MsdFillMode.Filled));
        }

        [Fact]
        public void DebugShowElementAddsAScaledCopyInTheGivenColour()
        {
            DgnModel model = GeneralUtil.ActiveModel;
            Element line = new LineElement(model, null, new DSegment3d(DPoint3d.Zero, new DPoint3d(1, 2, 0)));
            int before = model.GetGraphicElements().Count();

            DebugUtil.DebugShowElement(line, 4, 10);
            Settings.Color = 9;
            DebugUtil.DebugShowElement(line);
            DebugUtil.DebugShowElement(null);

            List<Element> shown = model.GetGraphicElements().Skip(before).ToList();
            Assert.Equal(2, shown.Count);
            AssertRange(shown[0], 0, 0, 10, 20);
            Assert.Equal(new uint[] { 4, 9 }, shown.Select(Color));
            AssertRange(shown[1], 0, 0, 1000, 2000);
            Assert.Equal(0, line.ElementId);
        }
    }
}
