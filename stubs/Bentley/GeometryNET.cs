// Stand-in for the CAD host's geometry API (Bentley.GeometryNET). Not the host's code: plain value
// types with only the members that the library and the other stand-ins call. Curves are kept as
// point strings (an arc is stroked into points).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.GeometryNET
{
    public struct DPoint3d
    {
        public double X, Y, Z;

        public DPoint3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static DPoint3d Zero { get { return new DPoint3d(0, 0, 0); } }

        public static DPoint3d FromXY(double x, double y) { return new DPoint3d(x, y, 0); }

        public double Distance(DPoint3d p) { return new DVector3d(this, p).Magnitude; }

        public double DistanceXY(DPoint3d p) { return Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y)); }

        public static DPoint3d operator *(DPoint3d p, double s) { return new DPoint3d(p.X * s, p.Y * s, p.Z * s); }

        public static DPoint3d operator *(double s, DPoint3d p) { return p * s; }
    }

    public struct DVector3d
    {
        public double X, Y, Z;

        public DVector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public DVector3d(DPoint3d from, DPoint3d to) : this(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        internal double Magnitude { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        internal DVector3d Cross(DVector3d b) { return new DVector3d(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X); }

        public static DVector3d operator *(DVector3d v, double s) { return new DVector3d(v.X * s, v.Y * s, v.Z * s); }

        public static DVector3d operator +(DVector3d a, DVector3d b) { return new DVector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    }

    public struct Angle
    {
        public double Radians { get; private set; }

        public static Angle FromRadians(double radians) { return new Angle { Radians = radians }; }
    }

    /// <summary>A 3x3 matrix kept as its three columns.</summary>
    public struct DMatrix3d
    {
        private DVector3d c0, c1, c2;

        /// <summary>Puts a, b and c in the columns axis, axis+1 and axis+2 (cyclic), so a right-handed frame stays one.</summary>
        internal static DMatrix3d Frame(int axis, DVector3d a, DVector3d b, DVector3d c)
        {
            DVector3d[] cols = new DVector3d[3];
            cols[axis] = a;
            cols[(axis + 1) % 3] = b;
            cols[(axis + 2) % 3] = c;
            return new DMatrix3d { c0 = cols[0], c1 = cols[1], c2 = cols[2] };
        }

        private static DVector3d Unit(int i) { return new DVector3d(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0); }

        public static DMatrix3d Identity { get { return Frame(0, Unit(0), Unit(1), Unit(2)); } }

        /// <summary>Rotation about axis 0 (X), 1 (Y) or 2 (Z), counter-clockwise seen from the axis tip.</summary>
        public static DMatrix3d Rotation(int axis, Angle angle)
        {
            double c = Math.Cos(angle.Radians), s = Math.Sin(angle.Radians);
            DVector3d b = Unit((axis + 1) % 3), n = Unit((axis + 2) % 3);
            return Frame(axis, Unit(axis), b * c + n * s, b * -s + n * c);
        }

        /// <summary>A frame whose column <paramref name="axis"/> lies along v; false for a zero vector.</summary>
        public static bool TryOneVector(DVector3d v, int axis, bool normalize, ref DMatrix3d matrix)
        {
            double length = v.Magnitude;
            if (length == 0)
            {
                return false;
            }
            DVector3d unit = v * (1 / length);
            DVector3d x = (Math.Abs(unit.Z) < 0.9 ? Unit(2) : Unit(0)).Cross(unit);
            x = x * (1 / x.Magnitude);
            matrix = Frame(axis, normalize ? unit : v, x, unit.Cross(x));
            return true;
        }

        public static DVector3d operator *(DMatrix3d m, DVector3d v) { return m.c0 * v.X + m.c1 * v.Y + m.c2 * v.Z; }
    }

    public struct DTransform3d
    {
        private DMatrix3d matrix;

        public DPoint3d Translation { get; set; }

        public static DTransform3d Scale(double x, double y, double z)
        {
            return new DTransform3d { matrix = DMatrix3d.Frame(0, new DVector3d(x, 0, 0), new DVector3d(0, y, 0), new DVector3d(0, 0, z)) };
        }

        /// <summary>Applies the matrix about a point that stays where it is.</summary>
        public static DTransform3d FromMatrixAndFixedPoint(DMatrix3d matrix, DPoint3d point)
        {
            DVector3d moved = matrix * new DVector3d(point.X, point.Y, point.Z);
            return new DTransform3d { matrix = matrix, Translation = new DPoint3d(point.X - moved.X, point.Y - moved.Y, point.Z - moved.Z) };
        }

        internal DPoint3d Multiply(DPoint3d p)
        {
            DVector3d v = matrix * new DVector3d(p.X, p.Y, p.Z);
            return new DPoint3d(v.X + Translation.X, v.Y + Translation.Y, v.Z + Translation.Z);
        }
    }

    public struct DRange3d
    {
        public DPoint3d Low, High;

        internal static DRange3d FromPoints(IEnumerable<DPoint3d> points)
        {
            return new DRange3d
            {
                Low = new DPoint3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                High = new DPoint3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        public bool ContainsXY(DRange3d other)
        {
            return Low.X <= other.Low.X && Low.Y <= other.Low.Y && High.X >= other.High.X && High.Y >= other.High.Y;
        }
    }

    public struct DSegment3d
    {
        internal DPoint3d StartPoint, EndPoint;

        public DSegment3d(DPoint3d start, DPoint3d end)
        {
            StartPoint = start;
            EndPoint = end;
        }
    }

    public struct DEllipse3d
    {
        public DPoint3d Center;
        public DVector3d Vector0, Vector90;

        public static DEllipse3d UnitCircle { get { return new DEllipse3d { Vector0 = new DVector3d(1, 0, 0), Vector90 = new DVector3d(0, 1, 0) }; } }

        /// <summary>The full ellipse as 73 points, the last one closing it.</summary>
        internal IEnumerable<DPoint3d> Stroke()
        {
            for (int i = 0; i <= 72; i++)
            {
                double a = i * Math.PI / 36;
                DVector3d v = Vector0 * Math.Cos(a) + Vector90 * Math.Sin(a);
                yield return new DPoint3d(Center.X + v.X, Center.Y + v.Y, Center.Z + v.Z);
            }
        }
    }

    public class CurvePrimitive
    {
        public enum CurvePrimitiveType { LineString, Arc }

        private readonly CurvePrimitiveType type;
        internal readonly List<DPoint3d> Points;

        private CurvePrimitive(CurvePrimitiveType type, IEnumerable<DPoint3d> points)
        {
            this.type = type;
            Points = points.ToList();
        }

        public static CurvePrimitive CreateLineString(IEnumerable<DPoint3d> points) { return new CurvePrimitive(CurvePrimitiveType.LineString, points); }

        public static CurvePrimitive CreateArc(DEllipse3d arc) { return new CurvePrimitive(CurvePrimitiveType.Arc, arc.Stroke()); }

        /// <summary>
        /// Length adds up the chords between the stored points, so for an arc it measures 72
        /// straight segments rather than the curve, which the host's library measures exactly. For
        /// the unit circle this gives 144 × sin(π/72) ≈ 6.2812 instead of 2π ≈ 6.2832.
        /// </summary>
        public void Length(out double length)
        {
            length = 0;
            for (int i = 0; i + 1 < Points.Count; i++)
            {
                length += Points[i].Distance(Points[i + 1]);
            }
        }

        /// <summary>Adds the points of a line string to the list; false for other curves.</summary>
        public bool TryGetLineString(List<DPoint3d> points)
        {
            if (type == CurvePrimitiveType.LineString)
            {
                points.AddRange(Points);
            }
            return type == CurvePrimitiveType.LineString;
        }

        internal CurvePrimitive Transformed(DTransform3d transform) { return new CurvePrimitive(type, Points.Select(transform.Multiply)); }
    }

    public class CurveVector : IEnumerable<CurvePrimitive>
    {
        public enum BoundaryType { None, Open, Outer, ParityRegion }

        private readonly List<CurvePrimitive> primitives = new List<CurvePrimitive>();
        private BoundaryType type;

        public static CurveVector Create(BoundaryType type) { return new CurveVector { type = type }; }

        public BoundaryType GetBoundaryType() { return type; }

        public void Add(CurvePrimitive primitive) { primitives.Add(primitive); }

        public IEnumerator<CurvePrimitive> GetEnumerator() { return primitives.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
