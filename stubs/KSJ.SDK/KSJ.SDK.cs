// Replacement for the maker's KSJ SDK (KSJ.SDK.*), written from the library's calls: station text,
// point sampling of civil geometry, a number check, INI reading and element helpers, over the host
// stand-in in stubs/Bentley.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace KSJ.SDK.CivilSystem.Factory
{
    /// <summary>Station text such as K1+200.5 or DK12+345.678: letters, kilometres, "+", metres.</summary>
    public class CivilFormatFactory
    {
        private static readonly CivilFormatFactory instance = new CivilFormatFactory();

        public static CivilFormatFactory Instance { get { return instance; } }

        /// <summary>The absolute station in metres; FormatException for other text.</summary>
        public double ParseStation(string text, StationingEntity stationing)
        {
            Match m = Regex.Match(text.Trim(), @"^[A-Za-z]*(\d+)\+(\d+(?:\.\d+)?)$");
            if (!m.Success)
            {
                throw new FormatException("Not a station: " + text);
            }
            return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * 1000 + double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>The station StartStation + dis, as K1+200.000.</summary>
        public string FormattedStationByDistance(double dis, LinearEntity2dInPlan road)
        {
            double station = Math.Round(road.StationingEntity.StartStation + dis, 3);
            double km = Math.Floor(station / 1000);
            return string.Format(CultureInfo.InvariantCulture, "K{0}+{1:000.000}", km, station - km * 1000);
        }
    }
}

namespace KSJ.SDK.CivilSystem.Util
{
    public static class KSJCifUpdater
    {
        /// <summary>The element's vertices (each component change), each with its distance along in XY.</summary>
        public static LinearPointCollection GetLinearPointCollectionBySelection(LinearElement element, PointSelectionOption option, double spacing, double stroking)
        {
            List<DPoint3d> vertices = new List<DPoint3d>();
            foreach (CurvePrimitive primitive in element.GetCurveVector())
            {
                primitive.TryGetLineString(vertices);
            }
            LinearPointCollection points = new LinearPointCollection();
            double along = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                along += i > 0 ? vertices[i - 1].DistanceXY(vertices[i]) : 0;
                if (i == 0 || !vertices[i].Equals(vertices[i - 1]))
                {
                    points.Add(new LinearPoint { Coordinates = vertices[i], DistanceAlong = along });
                }
            }
            return points;
        }
    }
}

namespace KSJ.SDK.PlatformNET.Helper
{
    public static class KSJMathHelper
    {
        public static bool DoubleIsZero(double value, double tolerance) { return Math.Abs(value) < tolerance; }
    }
}

namespace KSJ.SDK.PlatformNET.Extension
{
    /// <summary>An INI file read as UTF-8; section and key names ignore case.</summary>
    public class KSJIniFile
    {
        private readonly string path;

        public KSJIniFile(string path) { this.path = path; }

        /// <summary>The value text, empty when the file, section or key is absent.</summary>
        public string ReadValue(string section, string key)
        {
            string current = null;
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}

namespace KSJ.SDK.MstnNet
{
    public static class KSJCell
    {
        public static void GetCellOrigin(Element cell, ref DPoint3d origin) { ((DisplayableElement)cell).GetTransformOrigin(out origin); }
    }

    public static class KSJElement
    {
        /// <summary>An element with no model is replaced by a copy in the active model.</summary>
        public static void FixMissingModelRefElement(ref Element element)
        {
            if (element.DgnModel == null)
            {
                element = element.Clone(Session.Instance.GetActiveDgnModel());
            }
        }
    }

    /// <summary>Element builders: metres in, UOR geometry in the active model.</summary>
    public static class KSJApplication
    {
        private static DgnModel Model { get { return Session.Instance.GetActiveDgnModel(); } }

        private static double Uor { get { return Model.GetModelInfo().UorPerMeter; } }

        public static Element CreateCircleElement1(DPoint3d centre, double radius, DMatrix3d rotation, MsdFillMode fill)
        {
            DEllipse3d circle = DEllipse3d.UnitCircle;
            circle.Center = centre * Uor;
            circle.Vector0 = rotation * new DVector3d(radius * Uor, 0, 0);
            circle.Vector90 = rotation * new DVector3d(0, radius * Uor, 0);
            EllipseElement element = new EllipseElement(Model, null, circle);
            if (fill == MsdFillMode.Filled)
            {
                element.AddSolidFill((uint)Settings.Color, true);
            }
            return element;
        }

        public static Element CreateLineElement1(List<DPoint3d> points) { return new LineStringElement(Model, null, points.Select(p => p * Uor).ToArray()); }

        /// <summary>
        /// The solid is kept as the profile copied to each vertex of the path; null when the path has
        /// fewer than two points. The profile is expected at the path's start.
        /// </summary>
        public static Element SweepProfileAlongPath3(Element profile, Element path)
        {
            List<DPoint3d> points = new List<DPoint3d>();
            CurveVector pathCurve = CurvePathQuery.ElementToCurveVector(path);
            foreach (CurvePrimitive primitive in pathCurve ?? CurveVector.Create(CurveVector.BoundaryType.Open))
            {
                primitive.TryGetLineString(points);
            }
            if (profile == null || points.Count < 2)
            {
                return null;
            }
            CurveVector solid = CurveVector.Create(CurveVector.BoundaryType.None);
            foreach (DPoint3d p in points)
            {
                Element ring = profile.Clone(profile.DgnModel);
                DTransform3d move = DTransform3d.Scale(1, 1, 1);
                move.Translation = new DPoint3d(p.X - points[0].X, p.Y - points[0].Y, p.Z - points[0].Z);
                ring.ApplyTransform(new TransformInfo(move));
                foreach (CurvePrimitive primitive in CurvePathQuery.ElementToCurveVector(ring))
                {
                    solid.Add(primitive);
                }
            }
            return DraftingElementSchema.ToElement(profile.DgnModel, solid, null);
        }
    }
}
