// Stand-in for the CAD host's civil API (Bentley.CifNET.*: linear geometry, geometric model,
// objects, feature definitions and corridors). Not the host's code: a plain in-memory stand-in.
// Linear elements are polylines measured in XY (Z is interpolated); a positive offset lies right
// of the direction of travel. Corridors are not processed: their feature lines are given to them.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bentley.CifNET.ContentManagementModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.CifNET.TerrainModel;
using Bentley.GeometryNET;

namespace Bentley.CifNET.LinearGeometry
{
    public enum PointSelectionOption { ComponentChange }

    public static class Helpers
    {
        /// <summary>Chord tolerance (m) for stroking curves; the stand-in's curves are point strings already.</summary>
        public static double DefaultCurveStroking { get { return 0.01; } }
    }

    public class LinearPoint
    {
        public DPoint3d Coordinates { get; set; }

        public double DistanceAlong { get; set; }

        public double Offset { get; set; }
    }

    public class LinearPointCollection : List<LinearPoint>
    {
        public IEnumerable<DPoint3d> GetVertices() { return this.Select(p => p.Coordinates); }
    }

    public abstract class LinearElement
    {
        internal abstract List<DPoint3d> Vertices { get; }

        /// <summary>One primitive gives a LineString, several a LinearComplex.</summary>
        public static LinearElement CreateFromCurveVector(CurveVector curves, bool stroke)
        {
            // The stroke flag is ignored here, and every primitive becomes a line string through
            // its points; the host keeps arcs and spirals as their own linear element types.
            LinearElement[] parts = curves.Select(p => (LinearElement)new LineString(p.Points.ToArray())).ToArray();
            return parts.Length == 1 ? parts[0] : new LinearComplex(parts);
        }

        public CurveVector GetCurveVector()
        {
            CurveVector curves = CurveVector.Create(CurveVector.BoundaryType.Open);
            LinearComplex complex = this as LinearComplex;
            foreach (LinearElement part in complex != null ? complex.GetSubLinearElements() : new[] { this })
            {
                curves.Add(CurvePrimitive.CreateLineString(part.Vertices));
            }
            return curves;
        }

        /// <summary>The point at <paramref name="along"/> on segment i, moved right by offset.</summary>
        private LinearPoint At(int i, double start, double along, double offset)
        {
            DPoint3d a = Vertices[i], b = Vertices[i + 1];
            double length = a.DistanceXY(b), t = along / length;
            double dx = (b.X - a.X) / length, dy = (b.Y - a.Y) / length;
            DPoint3d p = new DPoint3d(a.X + (b.X - a.X) * t + dy * offset, a.Y + (b.Y - a.Y) * t - dx * offset, a.Z + (b.Z - a.Z) * t);
            return new LinearPoint { Coordinates = p, DistanceAlong = start + along, Offset = offset };
        }

        public LinearPoint GetPointAtDistanceOffset(double distance, double offset)
        {
            double start = 0;
            int i = 0;
            for (; i + 2 < Vertices.Count && start + Vertices[i].DistanceXY(Vertices[i + 1]) < distance; i++)
            {
                start += Vertices[i].DistanceXY(Vertices[i + 1]);
            }
            return At(i, start, distance - start, offset);
        }

        /// <summary>The nearest point on the element, with the signed distance to it as Offset.</summary>
        public LinearPoint ProjectPointOnPerpendicular(DPoint3d point, double tolerance)
        {
            LinearPoint best = null;
            double start = 0;
            for (int i = 0; i + 1 < Vertices.Count; start += Vertices[i].DistanceXY(Vertices[i + 1]), i++)
            {
                DPoint3d a = Vertices[i], b = Vertices[i + 1];
                double length = a.DistanceXY(b);
                double along = ((point.X - a.X) * (b.X - a.X) + (point.Y - a.Y) * (b.Y - a.Y)) / length;
                LinearPoint foot = At(i, start, System.Math.Max(0, System.Math.Min(length, along)), 0);
                double side = (point.X - a.X) * (b.Y - a.Y) - (point.Y - a.Y) * (b.X - a.X) >= 0 ? 1 : -1;
                foot.Offset = side * foot.Coordinates.DistanceXY(point);
                if (best == null || System.Math.Abs(foot.Offset) < System.Math.Abs(best.Offset))
                {
                    best = foot;
                }
            }
            return best;
        }

        /// <summary>The points where the two elements cross in XY, on this element.</summary>
        public LinearPointCollection Intersect(LinearElement other)
        {
            LinearPointCollection hits = new LinearPointCollection();
            double start = 0;
            for (int i = 0; i + 1 < Vertices.Count; start += Vertices[i].DistanceXY(Vertices[i + 1]), i++)
            {
                for (int j = 0; j + 1 < other.Vertices.Count; j++)
                {
                    DPoint3d a = Vertices[i], b = Vertices[i + 1], c = other.Vertices[j], d = other.Vertices[j + 1];
                    double den = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
                    double t = ((c.X - a.X) * (d.Y - c.Y) - (c.Y - a.Y) * (d.X - c.X)) / den;
                    double u = ((c.X - a.X) * (b.Y - a.Y) - (c.Y - a.Y) * (b.X - a.X)) / den;
                    if (den == 0 || t < 0 || t > 1 || u < 0 || u > 1)
                    {
                        continue;
                    }
                    LinearPoint hit = At(i, start, t * a.DistanceXY(b), 0);
                    if (!hits.Any(h => h.Coordinates.DistanceXY(hit.Coordinates) < 1e-9))
                    {
                        hits.Add(hit);
                    }
                }
            }
            return hits;
        }
    }

    public class LineString : LinearElement
    {
        private readonly List<DPoint3d> vertices;

        public LineString(DPoint3d[] points) { vertices = points.ToList(); }

        internal override List<DPoint3d> Vertices { get { return vertices; } }
    }

    public class LinearComplex : LinearElement
    {
        private readonly LinearElement[] parts;
        private readonly List<DPoint3d> vertices = new List<DPoint3d>();

        /// <summary>The parts' points are joined once, each shared joint kept once.</summary>
        public LinearComplex(LinearElement[] parts)
        {
            this.parts = parts;
            foreach (DPoint3d p in parts.SelectMany(part => part.Vertices))
            {
                if (vertices.Count == 0 || !vertices[vertices.Count - 1].Equals(p))
                {
                    vertices.Add(p);
                }
            }
        }

        public LinearElement[] GetSubLinearElements() { return parts; }

        internal override List<DPoint3d> Vertices { get { return vertices; } }
    }

    /// <summary>A profile: points with X the distance along and Y the elevation.</summary>
    public class ProfileElement
    {
        private readonly DPoint3d[] points;

        internal ProfileElement(DPoint3d[] points) { this.points = points; }

        /// <summary>Linear interpolation, extended along the end segments.</summary>
        public double GetYAtX(double x)
        {
            int i = 0;
            while (i + 2 < points.Length && x > points[i + 1].X)
            {
                i++;
            }
            if (points.Length < 2 || points[i + 1].X == points[i].X)
            {
                return points[i].Y;
            }
            return points[i].Y + (points[i + 1].Y - points[i].Y) * (x - points[i].X) / (points[i + 1].X - points[i].X);
        }
    }

    public class ProfileLineString : ProfileElement
    {
        public ProfileLineString(DPoint3d[] points) : base(points) { }
    }
}

namespace Bentley.CifNET.Objects
{
    public interface IObjectSpace
    {
        void MarkForDeletion(object item);

        void PersistChanges(object item);
    }

    /// <summary>An object that its model can let go of.</summary>
    internal interface IOwnedObject
    {
        void RemoveFromOwner();
    }
}

namespace Bentley.CifNET.Model
{
    /// <summary>The object space: new objects are live at once; PersistChanges removes what was marked for deletion.</summary>
    public class ObjectSpace : IObjectSpace
    {
        private readonly HashSet<object> marked = new HashSet<object>();
        internal readonly HashSet<string> FeatureDefinitions = new HashSet<string>();

        /// <summary>Makes a feature definition known, as the host's content library does.</summary>
        public void AddFeatureDefinition(string name) { FeatureDefinitions.Add(name); }

        public void MarkForDeletion(object item) { marked.Add(item); }

        public void PersistChanges(object item)
        {
            IOwnedObject owned = item as IOwnedObject;
            if (marked.Remove(item) && owned != null)
            {
                owned.RemoveFromOwner();
            }
        }
    }
}

namespace Bentley.CifNET.ContentManagementModel
{
    public class ObjectSettings
    {
        internal ObjectSettings(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class DefaultFeatureFactory
    {
        public ObjectSettings ObjectSettings { get; set; }
    }

    public static class ContentManagementModel
    {
        /// <summary>Finds a feature definition that the object space knows.</summary>
        public static bool TryGetObjectSettingsByName(IObjectSpace space, string name, out ObjectSettings settings)
        {
            ObjectSpace known = space as ObjectSpace;
            settings = known != null && known.FeatureDefinitions.Contains(name) ? new ObjectSettings(name) : null;
            return settings != null;
        }
    }
}

namespace Bentley.CifNET.GeometryModel
{
    public class GeometricModel
    {
        private readonly List<GeometricModel> references = new List<GeometricModel>();

        public GeometricModel()
        {
            ThreeDSpace = new ThreeDSpace();
            LinearEntityNameSet = new LinearEntityNameSet();
            PlanSpace = new PlanSpace(LinearEntityNameSet.Entities);
            CorridorSet = new CorridorSet();
        }

        public ThreeDSpace ThreeDSpace { get; set; }

        public PlanSpace PlanSpace { get; private set; }

        public LinearEntityNameSet LinearEntityNameSet { get; private set; }

        public CorridorSet CorridorSet { get; private set; }

        public IEnumerable<GeometricModel> GetReferenceModels() { return references; }

        /// <summary>Adds a reference model, as the host does when a file is referenced.</summary>
        public void AddReferenceModel(GeometricModel model) { references.Add(model); }

        public Corridor AddCorridor(string name, LinearEntity baseAlignment, Corridor.CorridorType type, Corridor.CorridorSubType subType)
        {
            Corridor corridor = new Corridor(name, baseAlignment, CorridorSet.List);
            CorridorSet.List.Add(corridor);
            return corridor;
        }
    }

    public class LinearEntity : IOwnedObject
    {
        internal List<LinearEntity> Owner;

        public string Name { get; set; }

        void IOwnedObject.RemoveFromOwner() { Owner.Remove(this); }
    }

    public class LinearEntity3d : LinearEntity
    {
    }

    public class StationingEntity
    {
        public double StartStation { get; set; }
    }

    public class ProfileEntity
    {
        public ProfileElement BaseProfileGeometry { get; internal set; }
    }

    public class LinearEntity2dInPlan : LinearEntity
    {
        internal LinearEntity2dInPlan() { StationingEntity = new StationingEntity(); }

        public LinearElement BaseGeometry { get; internal set; }

        public StationingEntity StationingEntity { get; private set; }

        public ProfileEntity ActiveProfileEntity { get; private set; }

        public LongSectionSpace LongSectionSpace { get; internal set; }

        public void SetActiveProfileEntityByFactory(ProfileEntity profile, ILinearEntity3dFactory factory) { ActiveProfileEntity = profile; }
    }

    public class LinearEntityNameSet
    {
        internal readonly List<LinearEntity> Entities = new List<LinearEntity>();

        public IEnumerable<LinearEntity> GetEntities() { return Entities; }

        /// <summary>The name itself when free, else the name followed by the first free number.</summary>
        public string GetNextAvailableName(string name, object exclude)
        {
            string next = name;
            for (int n = 1; Entities.Any(e => e.Name == next); n++)
            {
                next = name + n;
            }
            return next;
        }
    }

    public class PlanSpace
    {
        private readonly List<LinearEntity> entities;

        internal PlanSpace(List<LinearEntity> entities) { this.entities = entities; }

        /// <summary>
        /// The feature argument is ignored here, so created alignments carry no feature definition,
        /// unlike the host's featurized factory, which applies it.
        /// </summary>
        public LinearEntity2dInPlanFactory GetFeaturizedLinearEntity2dInPlanFactory(string name, DefaultFeatureFactory feature) { return new LinearEntity2dInPlanFactory(entities, name); }
    }

    public class LinearEntity2dInPlanFactory
    {
        private readonly List<LinearEntity> entities;
        private readonly string name;

        internal LinearEntity2dInPlanFactory(List<LinearEntity> entities, string name)
        {
            this.entities = entities;
            this.name = name;
        }

        public LinearEntity2dInPlan CreateLinearEntity2d(LinearElement geometry)
        {
            LinearEntity2dInPlan entity = new LinearEntity2dInPlan { Name = name, BaseGeometry = geometry, Owner = entities };
            entities.Add(entity);
            return entity;
        }
    }

    public class LongSectionSpace
    {
        public static LongSectionSpace CreateInstance(IObjectSpace space, LinearEntity2dInPlan alignment)
        {
            alignment.LongSectionSpace = new LongSectionSpace();
            return alignment.LongSectionSpace;
        }

        /// <summary>
        /// As in the plan space factory, the feature argument is ignored here, so profiles get no
        /// feature definition, unlike in the host.
        /// </summary>
        public ProfileEntityFactory GetFeaturizedProfileEntityFactory(string name, DefaultFeatureFactory feature) { return new ProfileEntityFactory(); }
    }

    public class ProfileEntityFactory
    {
        public ProfileEntity CreateProfileEntity(ProfileElement geometry) { return new ProfileEntity { BaseProfileGeometry = geometry }; }
    }

    public interface ILinearEntity3dFactory
    {
    }

    public class ThreeDSpace : ILinearEntity3dFactory
    {
        public DTMEntity DefaultDTMEntity { get; set; }

        public ILinearEntity3dFactory GetLinearEntity3dFactory() { return this; }
    }

    public class CorridorSet
    {
        internal readonly List<Corridor> List = new List<Corridor>();

        public IEnumerable<Corridor> Corridors { get { return List; } }
    }
}

namespace Bentley.CifNET.GeometryModel.RoadwayDesigner
{
    public class Corridor : IOwnedObject
    {
        public enum CorridorType { RoadBase }

        public enum CorridorSubType { Default }

        private readonly List<Corridor> owner;
        private readonly List<LinearEntity3d> featureLines = new List<LinearEntity3d>();

        internal Corridor(string name, LinearEntity baseAlignment, List<Corridor> owner)
        {
            Name = name;
            BaseRule = new CorridorRule { TrueBaseHorizontal = baseAlignment };
            this.owner = owner;
        }

        public string Name { get; private set; }

        public CorridorRule BaseRule { get; private set; }

        public IEnumerable<LinearEntity3d> GetFinalLinearEntities() { return featureLines; }

        /// <summary>Adds a feature line, as the host's corridor processing would.</summary>
        public void AddFinalLinearEntity(LinearEntity3d featureLine) { featureLines.Add(featureLine); }

        void IOwnedObject.RemoveFromOwner() { owner.Remove(this); }
    }

    public class CorridorRule
    {
        public LinearEntity TrueBaseHorizontal { get; internal set; }
    }

    public class Template
    {
        /// <summary>Takes the XML of one template element; its name is the "name" attribute.</summary>
        public Template(string xml, bool isGenerationSurfaceValid) { Name = (string)XElement.Parse(xml).Attribute("name"); }

        public string Name { get; private set; }

        public string LibraryPath { get; set; }
    }

    public static class TemplateHelpers
    {
        /// <summary>
        /// A library is XML of nested Folder elements holding Template elements, each with a name
        /// attribute; the path "Folder\Name" picks one. A missing file or template throws.
        /// </summary>
        public static string GetTemplateXml(string libraryPath, string templatePath, ref bool isGenerationSurfaceValid, bool readOnly)
        {
            XElement node = XDocument.Load(libraryPath).Root;
            string[] names = templatePath.Split('\\');
            for (int i = 0; i < names.Length; i++)
            {
                node = node.Elements(i + 1 < names.Length ? "Folder" : "Template").First(e => (string)e.Attribute("name") == names[i]);
            }
            return node.ToString();
        }
    }
}
