/*
 * Tests the terrain helpers on a small in-memory terrain made of two triangles forming a tilted
 * plane, or on one far from the alignment. The helpers find the active terrain of a civil 3D
 * space, measure a point's height above the terrain, and build a ground profile along a road built
 * by CivilTests.Road.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.TerrainModel;
using Bentley.GeometryNET;
using Bentley.TerrainModelNET;
using milavan.BIMDesign.Core;
using Xunit;

namespace Core.Tests
{
    public class TerrainTests
    {
        /// <summary>The plane z = 100 + 0.01x + 0.02y over the square 0..1000.</summary>
        internal static DTM Ground()
        {
            DTM dtm = new DTM();
            // Each corner sits on the plane: for example c at (1000, 1000) gives 100 + 10 + 20 =
            // 130.
            DPoint3d a = new DPoint3d(0, 0, 100), b = new DPoint3d(1000, 0, 110), c = new DPoint3d(1000, 1000, 130), d = new DPoint3d(0, 1000, 120);
            dtm.AddTriangle(a, b, c);
            dtm.AddTriangle(a, c, d);
            return dtm;
        }

        [Fact]
        public void ActiveTerrainIsTheThreeDSpaceDefault()
        {
            ThreeDSpace space = new GeometricModel().ThreeDSpace;
            // A fresh 3D space has no default terrain, so the active terrain is null.
            Assert.Null(DTMHelper.GetActiveDTM(space));
            space.DefaultDTMEntity = new DTMEntity();
            Assert.Same(space.DefaultDTMEntity, DTMHelper.GetActiveDTM(space));
            Assert.Null(DTMHelper.GetActiveDTM(null));
        }

        [Fact]
        public void ElevationIsThePointHeightAboveTheTerrain()
        {
            double elevation;
            DPoint3d point = new DPoint3d(500, 500, 150);
            Assert.True(DTMHelper.ElevationByPoint(Ground(), ref point, out elevation));
            // Ground under (500, 500) is 100 + 5 + 10 = 115, so a point at 150 lies 35 above it.
            Assert.Equal(35, elevation, 6);
            DPoint3d outside = new DPoint3d(-1, 500, 150);
            Assert.False(DTMHelper.ElevationByPoint(Ground(), ref outside, out elevation));
            // Off the terrain the call returns false and sets elevation to 0.
            Assert.Equal(0, elevation);
        }

        [Fact]
        public void GroundProfileFollowsTheTerrainAlongTheAlignment()
        {
            LinearEntity2dInPlan road = CivilTests.Road(new GeometricModel(), "R", 0);
            ProfileElement ground = DTMHelper.GetDTMProfielElement(Ground(), road);
            Assert.Equal(100, ground.GetYAtX(0), 6);
            Assert.Equal(111, ground.GetYAtX(500), 6);
            Assert.Equal(116, ground.GetYAtX(750), 6);
        }

        [Fact]
        public void GroundProfileIsNullOffTheTerrainOrWithoutOne()
        {
            GeometricModel model = new GeometricModel();
            LinearEntity2dInPlan road = CivilTests.Road(model, "R", 0);
            DTM far = new DTM();
            // This terrain lies between 5000 and 6000 in X and Y, so the road gets no ground
            // profile from it.
            far.AddTriangle(new DPoint3d(5000, 5000, 0), new DPoint3d(6000, 5000, 0), new DPoint3d(5000, 6000, 0));
            Assert.Null(DTMHelper.GetDTMProfielElement(far, road));
            Assert.Null(DTMHelper.GetDTMProfielElement(null, road));
        }
    }
}
