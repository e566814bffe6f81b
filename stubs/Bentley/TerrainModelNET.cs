// Stand-in for the CAD host's terrain API (Bentley.TerrainModelNET and Bentley.CifNET.TerrainModel).
// Not the host's code: a terrain is the set of triangles that the caller gives it, and draping
// interpolates Z in the triangle under a point. No breaklines are modelled.
using System.Collections.Generic;
using System.Linq;
using Bentley.CifNET.LinearGeometry;
using Bentley.GeometryNET;
using Bentley.TerrainModelNET;

namespace Bentley.TerrainModelNET
{
    public enum DTMDrapedPointCode { None, Triangle }

    public class DTMDrapedPoint
    {
        internal DTMDrapedPoint(DTMDrapedPointCode code, DPoint3d coordinates)
        {
            Code = code;
            Coordinates = coordinates;
        }

        public DTMDrapedPointCode Code { get; private set; }

        public DPoint3d Coordinates { get; private set; }
    }

    public class DTM
    {
        private readonly List<DPoint3d[]> triangles = new List<DPoint3d[]>();

        /// <summary>Adds a triangle, as the host does when a terrain is built.</summary>
        public void AddTriangle(DPoint3d a, DPoint3d b, DPoint3d c) { triangles.Add(new[] { a, b, c }); }

        /// <summary>The point at the terrain's height; code None when no triangle lies under it.</summary>
        public DTMDrapedPoint DrapePoint(DPoint3d point)
        {
            foreach (DPoint3d[] t in triangles)
            {
                DPoint3d a = t[0], b = t[1], c = t[2];
                double den = (b.Y - c.Y) * (a.X - c.X) + (c.X - b.X) * (a.Y - c.Y);
                double wa = ((b.Y - c.Y) * (point.X - c.X) + (c.X - b.X) * (point.Y - c.Y)) / den;
                double wb = ((c.Y - a.Y) * (point.X - c.X) + (a.X - c.X) * (point.Y - c.Y)) / den;
                double wc = 1 - wa - wb;
                if (den != 0 && wa >= -1e-12 && wb >= -1e-12 && wc >= -1e-12)
                {
                    return new DTMDrapedPoint(DTMDrapedPointCode.Triangle, new DPoint3d(point.X, point.Y, wa * a.Z + wb * b.Z + wc * c.Z));
                }
            }
            return new DTMDrapedPoint(DTMDrapedPointCode.None, point);
        }
    }
}

namespace Bentley.CifNET.TerrainModel
{
    public enum DTMDrapeOption { Default }

    public class DTMEntity
    {
    }

    public class DTMDrapedLinearElement
    {
        internal readonly List<DPoint3d> Profile = new List<DPoint3d>();
    }

    public static class Helper
    {
        /// <summary>Drapes each point; those on the terrain give (distance along, height).</summary>
        public static DTMDrapedLinearElement DTMDrapeLinearPoints(DTM dtm, LinearPointCollection points)
        {
            DTMDrapedLinearElement draped = new DTMDrapedLinearElement();
            foreach (LinearPoint p in points)
            {
                DTMDrapedPoint onGround = dtm.DrapePoint(p.Coordinates);
                if (onGround.Code != DTMDrapedPointCode.None)
                {
                    draped.Profile.Add(new DPoint3d(p.DistanceAlong, onGround.Coordinates.Z, 0));
                }
            }
            return draped;
        }

        /// <summary>Null when no point lies on the terrain.</summary>
        public static ProfileElement DTMDrapedLinearElementGetProfile(DTMDrapedLinearElement draped)
        {
            return draped.Profile.Any() ? new ProfileLineString(draped.Profile.ToArray()) : null;
        }

        public static ProfileElement DTMDrapedLinearElementGetBreaklineProfile(DTMDrapedLinearElement draped)
        {
            return DTMDrapedLinearElementGetProfile(draped);
        }
    }
}
