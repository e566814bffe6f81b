// Stand-in for the CAD host's platform API (Bentley.DgnPlatformNET and its Elements). Not the
// host's code: a plain stand-in that lets the library run. Elements live in an in-memory model
// store; a design file is a small text file of "model NAME" lines and "attach PATH" lines, each
// attaching another file (relative to this one) to the model above it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET
{
    public enum StatusInt { Success = 0, Error = 32768 }

    public enum MsdFillMode { NotFilled = 0, Filled = 1 }

    public enum DgnFileOpenMode { ReadOnly }

    public enum DgnFileFormatType { V8 }

    public enum DgnSaveReason { WorkingSetCommandComplete }

    public enum ModelId { kInvalidModelId = -2 }

    public enum LevelCacheErrorCode { None }

    public class TransformInfo
    {
        internal readonly DTransform3d Transform;

        public TransformInfo(DTransform3d transform) { Transform = transform; }
    }

    public class ElementAgenda
    {
        internal readonly List<Element> Elements = new List<Element>();

        public void Insert(Element element, bool atHead) { Elements.Insert(atHead ? 0 : Elements.Count, element); }
    }

    public class ElementPropertiesGetter : IDisposable
    {
        private readonly Element element;

        public ElementPropertiesGetter(Element element) { this.element = element; }

        public LevelId Level { get { return element.Level; } }

        public uint Color { get { return element.Color; } }

        public uint Weight { get { return element.Weight; } }

        public int LineStyle { get { return element.Style; } }

        public void Dispose() { }
    }

    public class ElementPropertiesSetter : IDisposable
    {
        private uint? color, weight;
        private int? style;
        private LevelId? level;

        public void SetColor(uint value) { color = value; }

        public void SetWeight(uint value) { weight = value; }

        /// <summary>
        /// The parameters argument is ignored here, so only the style number is applied; the host
        /// also applies the given line style parameters.
        /// </summary>
        public void SetLinestyle(int value, object parameters) { style = value; }

        public void SetLevel(LevelId value) { level = value; }

        /// <summary>Writes what was set to the element in memory; false for an element without geometry.</summary>
        public bool Apply(Element element)
        {
            if (!element.IsValid)
            {
                return false;
            }
            element.Color = color ?? element.Color;
            element.Weight = weight ?? element.Weight;
            element.Style = style ?? element.Style;
            element.Level = level ?? element.Level;
            return true;
        }

        public void Dispose() { }
    }

    /// <summary>Level 0 is the file's "Default" level.</summary>
    public struct LevelId
    {
        internal readonly int Value;

        internal LevelId(int value) { Value = value; }
    }

    public class LevelDefinitionColor
    {
        internal LevelDefinitionColor(uint color) { Color = color; }

        public uint Color { get; private set; }
    }

    public class LevelDefinitionLineStyle
    {
        internal LevelDefinitionLineStyle(int style) { Style = style; }

        public int Style { get; private set; }
    }

    /// <summary>A level; one with no name is the invalid handle that lookups give when nothing is found.</summary>
    public class LevelHandle
    {
        internal uint ByLevelColor;
        internal int ByLevelStyle;

        public string Name { get; internal set; }

        public LevelId LevelId { get; internal set; }

        public bool IsValid { get { return Name != null; } }

        public uint ByLevelWeight { get; set; }

        public LevelDefinitionColor GetByLevelColor() { return new LevelDefinitionColor(ByLevelColor); }

        public LevelDefinitionLineStyle GetByLevelLineStyle() { return new LevelDefinitionLineStyle(ByLevelStyle); }
    }

    public class EditLevelHandle : LevelHandle
    {
        public bool Display { get; set; }

        public void SetByLevelColor(uint color) { ByLevelColor = color; }

        public void SetByLevelLineStyle(int style) { ByLevelStyle = style; }
    }

    public class LevelCache
    {
        internal readonly List<LevelHandle> Levels = new List<LevelHandle> { new EditLevelHandle { Name = "Default" } };

        public LevelHandle GetLevel(LevelId id) { return Levels.Find(l => l.LevelId.Equals(id)); }

        public LevelHandle GetLevelByName(string name) { return Levels.Find(l => l.Name == name) ?? new LevelHandle(); }
    }

    /// <summary>The file's levels; a created level is live at once, so Write has nothing left to fail on.</summary>
    public class FileLevelCache : LevelCache
    {
        public LevelHandle GetLevelByName(string name, bool includeLibraries) { return GetLevelByName(name); }

        /// <summary>An invalid handle when the name is empty or taken.</summary>
        public EditLevelHandle CreateLevel(string name)
        {
            EditLevelHandle level = new EditLevelHandle();
            if (!string.IsNullOrEmpty(name) && !GetLevelByName(name).IsValid)
            {
                level.Name = name;
                level.LevelId = new LevelId(Levels.Count);
                Levels.Add(level);
            }
            return level;
        }

        public LevelCacheErrorCode Write() { return LevelCacheErrorCode.None; }
    }

    public class ModelInfo
    {
        /// <summary>
        /// The value is fixed at 10000 for every model in this stub, while the host derives it from
        /// each model's unit settings.
        /// </summary>
        public double UorPerMeter { get { return 10000; } }
    }

    public class ModelIndex
    {
        internal ModelIndex(int id) { Id = id; }

        public int Id { get; private set; }
    }

    public class DgnModel
    {
        private readonly DgnFile file;
        internal readonly int Id;
        internal readonly List<DgnAttachment> Attachments = new List<DgnAttachment>();

        internal DgnModel(DgnFile file, string name, int id)
        {
            this.file = file;
            ModelName = name;
            Id = id;
        }

        public string ModelName { get; private set; }

        public ModelInfo GetModelInfo() { return new ModelInfo(); }

        public LevelCache GetLevelCache() { return file.GetLevelCache(); }

        public IEnumerable<DgnAttachment> GetDgnAttachments() { return Attachments; }

        /// <summary>Copies of the elements that the model holds.</summary>
        public IEnumerable<Element> GetGraphicElements() { return Element.InModel(this); }
    }

    public class DgnAttachment
    {
        private readonly string folder;
        internal readonly string Written;

        internal DgnAttachment(string folder, string written)
        {
            this.folder = folder;
            Written = written;
        }

        /// <summary>The attached file, loaded once per path; null when it cannot be loaded.</summary>
        public DgnFile GetDgnFile() { return DgnFile.Open(Path.GetFullPath(Path.Combine(folder, Written))); }
    }

    public class DgnDocument
    {
        internal string FileName;

        public static DgnDocument CreateForLocalFile(string fileName) { return new DgnDocument { FileName = Path.GetFullPath(fileName) }; }
    }

    public class DgnFileOwner
    {
        internal DgnFileOwner(DgnFile file) { DgnFile = file; }

        public DgnFile DgnFile { get; private set; }
    }

    public class DgnFile
    {
        private static readonly Dictionary<string, DgnFile> loaded = new Dictionary<string, DgnFile>();
        private readonly string path;
        private readonly List<DgnModel> models = new List<DgnModel>();
        private readonly FileLevelCache levels = new FileLevelCache();

        internal DgnFile(string path, params string[] modelNames)
        {
            this.path = path;
            foreach (string name in modelNames)
            {
                models.Add(new DgnModel(this, name, models.Count));
            }
        }

        public static DgnFileOwner Create(DgnDocument document, DgnFileOpenMode mode) { return new DgnFileOwner(new DgnFile(document.FileName)); }

        internal static DgnFile Open(string path)
        {
            DgnFile file;
            if (!loaded.TryGetValue(path, out file))
            {
                StatusInt status;
                file = new DgnFile(path);
                file.LoadDgnFile(out status);
                if (status != StatusInt.Success)
                {
                    return null;
                }
                loaded[path] = file;
            }
            return file;
        }

        /// <summary>Reads the models and attachments; Error for a missing file or a line of another kind.</summary>
        public void LoadDgnFile(out StatusInt status)
        {
            status = StatusInt.Error;
            models.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                if (words.Length == 2 && words[0] == "model")
                {
                    models.Add(new DgnModel(this, words[1].Trim(), models.Count));
                }
                else if (words.Length == 2 && words[0] == "attach" && models.Count > 0)
                {
                    models[models.Count - 1].Attachments.Add(new DgnAttachment(Path.GetDirectoryName(path), words[1].Trim()));
                }
                else if (words[0].Length > 0)
                {
                    return;
                }
            }
            status = StatusInt.Success;
        }

        /// <summary>The stand-in has no dictionary model to fill.</summary>
        public void FillDictionaryModel() { }

        /// <summary>The stand-in applies every change at once, so nothing is pending.</summary>
        public void ProcessChanges(DgnSaveReason reason) { }

        public void Release() { models.Clear(); }

        public string GetFileName() { return path; }

        public IEnumerable<ModelIndex> GetModelIndexCollection() { return models.Select(m => new ModelIndex(m.Id)); }

        public DgnModel LoadRootModelById(out StatusInt status, ModelId id)
        {
            DgnModel model = models.Find(m => m.Id == (int)id);
            status = model == null ? StatusInt.Error : StatusInt.Success;
            return model;
        }

        public ModelId DefaultModelId { get { return models.Count > 0 ? (ModelId)models[0].Id : ModelId.kInvalidModelId; } }

        public ModelId FindModelIdByName(string name)
        {
            DgnModel model = models.Find(m => m.ModelName == name);
            return model == null ? ModelId.kInvalidModelId : (ModelId)model.Id;
        }

        public StatusInt DoSaveTo(string newName, DgnFileFormatType format)
        {
            try
            {
                File.WriteAllLines(newName, models.SelectMany(m => new[] { "model " + m.ModelName }.Concat(m.Attachments.Select(a => "attach " + a.Written))));
                return StatusInt.Success;
            }
            catch (IOException)
            {
                return StatusInt.Error;
            }
        }

        public FileLevelCache GetLevelCache() { return levels; }
    }
}

namespace Bentley.DgnPlatformNET.Elements
{
    /// <summary>An element: its curves, transform origin and symbology. Models keep copies, found by element id.</summary>
    public abstract class Element
    {
        private static readonly SortedDictionary<long, Element> store = new SortedDictionary<long, Element>();
        private static long lastId;
        internal CurveVector Geometry;
        internal DPoint3d Origin;
        internal uint Color, Weight;
        internal uint? Fill;
        internal int Style;
        internal LevelId Level;

        internal Element(DgnModel model, CurveVector geometry, DPoint3d origin)
        {
            DgnModel = model;
            Geometry = geometry;
            Origin = origin;
        }

        public DgnModel DgnModel { get; private set; }

        public long ElementId { get; private set; }

        public bool IsValid { get { return Geometry.Any(); } }

        internal static IEnumerable<Element> InModel(DgnModel model) { return store.Values.Where(e => e.DgnModel == model).Select(e => e.Copy()); }

        public StatusInt AddToModel()
        {
            if (DgnModel == null || !IsValid)
            {
                return StatusInt.Error;
            }
            ElementId = ++lastId;
            store[ElementId] = Copy();
            return StatusInt.Success;
        }

        /// <summary>Zero when the element is not in a model.</summary>
        public IntPtr GetNativeElementRef() { return store.ContainsKey(ElementId) ? new IntPtr(ElementId) : IntPtr.Zero; }

        /// <summary>A fresh copy of what the model holds; null for a zero ref.</summary>
        public static Element GetFromElementRef(IntPtr elementRef)
        {
            Element stored;
            return store.TryGetValue(elementRef.ToInt64(), out stored) ? stored.Copy() : null;
        }

        public StatusInt ReplaceInModel(Element oldElement)
        {
            if (oldElement == null || !store.ContainsKey(oldElement.ElementId))
            {
                return StatusInt.Error;
            }
            ElementId = oldElement.ElementId;
            store[ElementId] = Copy();
            return StatusInt.Success;
        }

        public void ApplyTransform(TransformInfo info)
        {
            CurveVector moved = CurveVector.Create(Geometry.GetBoundaryType());
            foreach (CurvePrimitive primitive in Geometry)
            {
                moved.Add(primitive.Transformed(info.Transform));
            }
            Geometry = moved;
            Origin = info.Transform.Multiply(Origin);
        }

        /// <summary>An unpersisted copy, with geometry and symbology, for the given model.</summary>
        public Element Clone(DgnModel model)
        {
            Element copy = Copy();
            copy.DgnModel = model;
            copy.ElementId = 0;
            return copy;
        }

        private Element Copy() { return (Element)MemberwiseClone(); }
    }

    public class DisplayableElement : Element
    {
        internal DisplayableElement(DgnModel model, CurveVector geometry, DPoint3d origin) : base(model, geometry, origin) { }

        internal static CurveVector Curve(CurveVector.BoundaryType type, IEnumerable<CurvePrimitive> primitives)
        {
            CurveVector curve = CurveVector.Create(type);
            foreach (CurvePrimitive primitive in primitives)
            {
                curve.Add(primitive);
            }
            return curve;
        }

        public StatusInt CalcElementRange(out DRange3d range)
        {
            range = IsValid ? DRange3d.FromPoints(Geometry.SelectMany(p => p.Points)) : new DRange3d();
            return IsValid ? StatusInt.Success : StatusInt.Error;
        }

        public void GetTransformOrigin(out DPoint3d origin) { origin = Origin; }

        /// <summary>
        /// The alwaysFilled flag is ignored here; in the host it keeps the fill shown even when
        /// fill display is switched off.
        /// </summary>
        public void AddSolidFill(uint fillColor, bool alwaysFilled) { Fill = fillColor; }

        /// <summary>False when the element has no solid fill.</summary>
        public bool GetSolidFill(out uint fillColor)
        {
            fillColor = Fill ?? 0;
            return Fill.HasValue;
        }
    }

    public class LineElement : DisplayableElement
    {
        /// <summary>
        /// The template argument is ignored here, as in every element constructor in this stub, so
        /// new elements get default symbology; the host copies symbology from the template element.
        /// </summary>
        public LineElement(DgnModel model, Element template, DSegment3d segment)
            : base(model, Curve(CurveVector.BoundaryType.Open, new[] { CurvePrimitive.CreateLineString(new[] { segment.StartPoint, segment.EndPoint }) }), segment.StartPoint) { }
    }

    public class LineStringElement : DisplayableElement
    {
        public LineStringElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, Curve(CurveVector.BoundaryType.Open, new[] { CurvePrimitive.CreateLineString(points) }), points.FirstOrDefault()) { }
    }

    public class ShapeElement : DisplayableElement
    {
        public ShapeElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, Curve(CurveVector.BoundaryType.Outer, new[] { CurvePrimitive.CreateLineString(points.Concat(points.Take(1))) }), points.FirstOrDefault()) { }
    }

    public class EllipseElement : DisplayableElement
    {
        public EllipseElement(DgnModel model, Element template, DEllipse3d ellipse)
            : base(model, Curve(CurveVector.BoundaryType.Outer, new[] { CurvePrimitive.CreateArc(ellipse) }), ellipse.Center) { }
    }

    public class ComplexShapeElement : DisplayableElement
    {
        public ComplexShapeElement(DgnModel model, Element template) : base(model, CurveVector.Create(CurveVector.BoundaryType.Outer), DPoint3d.Zero) { }

        public void AddComponentElement(Element component) { Geometry = Curve(CurveVector.BoundaryType.Outer, Geometry.Concat(component.Geometry)); }

        /// <summary>Ends the component list; the shape's origin is its first point.</summary>
        public void AddComponentComplete() { Origin = Geometry.Select(p => p.Points[0]).FirstOrDefault(); }
    }

    public class GroupedHoleElement : DisplayableElement
    {
        public GroupedHoleElement(DgnModel model, Element solid, ElementAgenda holes)
            : base(model, Curve(CurveVector.BoundaryType.ParityRegion, solid.Geometry.Concat(holes.Elements.SelectMany(h => h.Geometry))), solid.Origin) { }
    }

    public class CellHeaderElement : DisplayableElement
    {
        public CellHeaderElement(DgnModel model, DPoint3d origin, IEnumerable<Element> children)
            : base(model, Curve(CurveVector.BoundaryType.None, children.SelectMany(c => c.Geometry)), origin) { }
    }

    public static class CellQuery
    {
        public static CellHeaderElement GetAsCellQuery(Element element) { return element as CellHeaderElement; }
    }

    public static class CurvePathQuery
    {
        /// <summary>Null for a cell or an element without curves.</summary>
        public static CurveVector ElementToCurveVector(Element element)
        {
            return element.IsValid && !(element is CellHeaderElement) ? element.Geometry : null;
        }
    }

    public static class DraftingElementSchema
    {
        public static DisplayableElement ToElement(DgnModel model, CurveVector curves, Element template)
        {
            // The stub always returns a plain displayable element and ignores the template. The
            // host returns the element type that fits the curves, such as a line, line string,
            // shape or complex shape.
            return new DisplayableElement(model, curves, curves.Select(p => p.Points[0]).FirstOrDefault());
        }
    }
}
