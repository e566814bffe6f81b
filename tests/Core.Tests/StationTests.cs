using System.Collections.Generic;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.Model;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    public class StationTests
    {
        internal static LinearEntity2dInPlan Road(GeometricModel model, string name, double startStation)
        {
            List<DPoint3d> points = new List<DPoint3d> { new DPoint3d(0, 0, 10), new DPoint3d(300, 400, 20), new DPoint3d(300, 900, 0) };
            LinearEntity2dInPlan road = AlignmentUtil.CreateAlignmentByPointsAndElements(new ObjectSpace(), model, points, name);
            road.StationingEntity.StartStation = startStation;
            return road;
        }

        [Fact]
        public void StationTextGivesDistanceFromStart()
        {
            LinearEntity2dInPlan road = Road(new GeometricModel(), "R", 1000);
            Assert.Equal(200.5, AlignmentDLUtil.GetDisFromBreakS(road, "K1+200.5"), 6);
            Assert.Equal(11345.678, AlignmentDLUtil.GetDisFromBreakS(road, "DK12+345.678"), 6);
            Assert.Equal(0, AlignmentDLUtil.GetDisFromBreakS(road, ""));
            Assert.Equal(0, AlignmentDLUtil.GetDisFromBreakS(null, "K1+200"));
        }
    }
}
