// Stand-in for the Revit host API (Autodesk.Revit.DB): a document that holds its elements in memory,
// keyed by ElementId, with parameters, collectors, filters, transactions and worksets. Only the
// members the add-in (009, 010) and GeoPool call, plus the constructors and setters a host program
// needs to build a document (marked "stand-in's own").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Id of an element in its document; two ids with the same value are equal.
    /// </summary>
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id) => IntegerValue = id;

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(ElementId a, ElementId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// The collections of the API (ParameterSet, FaceArray, EdgeArray, ...): a list with Size.
    /// </summary>
    public class ItemSet<T> : IEnumerable<T>
    {
        internal readonly List<T> m_items;

        public ItemSet() => m_items = new List<T>();

        internal ItemSet(IEnumerable<T> items) => m_items = new List<T>(items);

        public int Size => m_items.Count;

        public bool Insert(T item)
        {
            if (m_items.Contains(item))
                return false;
            m_items.Add(item);
            return true;
        }

        public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet : ItemSet<Element> { }

    public class ParameterSet : ItemSet<Parameter>
    {
        internal ParameterSet(IEnumerable<Parameter> items) : base(items) { }
    }

    public class Element
    {
        private readonly List<Parameter> m_parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> m_entities = new Dictionary<Guid, Entity>();
        private GeometryElement m_geometry;
        private ElementId m_typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public Document Document { get; internal set; }

        /// <summary>
        /// False before the element is added to a document and after a rollback removed it.
        /// </summary>
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public string Name { get; set; } = "";

        public Category Category { get; set; }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public Location Location { get; set; }

        public bool ViewSpecific { get; set; }

        public ParameterSet Parameters => new ParameterSet(m_parameters);

        public Parameter get_Parameter(string name) => m_parameters.FirstOrDefault(p => p.Definition.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.INVALID)
                return null;
            return m_parameters.FirstOrDefault(p => ((InternalDefinition)p.Definition).BuiltInParameter == parameterId);
        }

        public Parameter get_Parameter(Guid guid) => m_parameters.FirstOrDefault(p => p.GUID == guid);

        public ElementId GetTypeId() => m_typeId;

        /// <summary>
        /// The model bounding box of the element's geometry; null for an element without geometry.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => m_geometry?.GetBoundingBox();

        /// <summary>
        /// The geometry the host gave the element (the options do not change it).
        /// </summary>
        public GeometryElement get_Geometry(Options options) => m_geometry;

        /// <summary>The stand-in host hides no element in a view.</summary>
        public bool IsHidden(View view) => false;

        /// <summary>
        /// A copy of the entity of the schema stored on the element, or null.
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            Entity entity;
            return m_entities.TryGetValue(schema.GUID, out entity) ? new Entity(entity) : null;
        }

        public void SetEntity(Entity entity)
        {
            Guid guid = entity.Schema.GUID;
            Entity old;
            bool had = m_entities.TryGetValue(guid, out old);
            m_entities[guid] = new Entity(entity);
            Document?.Record(() => { if (had) m_entities[guid] = old; else m_entities.Remove(guid); });
        }

        // ---- stand-in's own: what a host program sets to build an element ----

        public void AddParameter(Parameter parameter) => m_parameters.Add(parameter);

        public void ChangeTypeId(ElementId typeId) => m_typeId = typeId;

        public void SetGeometry(GeometryElement geometry) => m_geometry = geometry;
    }

    public class Category
    {
        internal readonly BuiltInCategory m_builtInCategory;

        /// <summary>
        /// Stand-in's own: a category with its display name.
        /// </summary>
        public Category(string name, BuiltInCategory builtInCategory)
        {
            Name = name;
            m_builtInCategory = builtInCategory;
        }

        public string Name { get; }

        /// <summary>The stand-in host hides no category in a view.</summary>
        public bool get_Visible(View view) => true;
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Stairs,
        OST_Ramps,
        OST_DuctCurves,
        OST_Topography,
        OST_StairsRailingBaluster,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_FAMILY_NAME,
        ELEM_PARTITION_PARAM,
        HOST_VOLUME_COMPUTED,
        RBS_PIPE_INNER_DIAM_PARAM,
        RBS_PIPE_OUTER_DIAMETER,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_CONSTRUCTION,
        PG_GEOMETRY,
        PG_MATERIALS,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ParameterType { Invalid, Length, Area, Volume }

    public abstract class Definition
    {
        protected Definition(string name, BuiltInParameterGroup parameterGroup)
        {
            Name = name;
            ParameterGroup = parameterGroup;
        }

        public string Name { get; }

        public BuiltInParameterGroup ParameterGroup { get; }

        /// <summary>
        /// Stand-in's own setter: the kind of a double value (Length in ft, Area in ft², Volume in
        /// ft³); Invalid when not given.
        /// </summary>
        public ParameterType ParameterType { get; set; }
    }

    public class InternalDefinition : Definition
    {
        /// <summary>
        /// Stand-in's own. A built-in parameter's name also becomes its label (LabelUtils).
        /// </summary>
        public InternalDefinition(string name, BuiltInParameterGroup parameterGroup, BuiltInParameter builtInParameter = BuiltInParameter.INVALID, bool visible = true)
            : base(name, parameterGroup)
        {
            BuiltInParameter = builtInParameter;
            Visible = visible;
            if (builtInParameter != BuiltInParameter.INVALID)
                LabelUtils.s_labels[builtInParameter] = name;
        }

        public BuiltInParameter BuiltInParameter { get; }

        public bool Visible { get; }
    }

    public class Parameter
    {
        private readonly object m_value;
        private readonly string m_valueString;
        private readonly Document m_document;

        /// <summary>
        /// Stand-in's own. The storage type follows the value: string, int, double, ElementId or
        /// null (None). valueString is the formatted value (AsValueString) when the host has one.
        /// </summary>
        public Parameter(InternalDefinition definition, object value, string valueString = null, Document document = null)
        {
            Definition = definition;
            m_value = value;
            m_valueString = valueString;
            m_document = document;
            StorageType = value is string ? StorageType.String : value is int ? StorageType.Integer
                : value is double ? StorageType.Double : value is ElementId ? StorageType.ElementId : StorageType.None;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        /// <summary>
        /// Stand-in's own setter: the GUID of a shared parameter (Element.get_Parameter(Guid)).
        /// </summary>
        public Guid GUID { get; set; }

        public double AsDouble() => StorageType == StorageType.Double ? (double)m_value : 0;

        public int AsInteger() => StorageType == StorageType.Integer ? (int)m_value : 0;

        public string AsString() => StorageType == StorageType.String ? (string)m_value : null;

        /// <summary>
        /// The formatted value: the host's text when given; else a number as text, or the name of
        /// the element an id refers to; null for a text or empty parameter.
        /// </summary>
        public string AsValueString()
        {
            if (m_valueString != null)
                return m_valueString;
            switch (StorageType)
            {
                case StorageType.Integer:
                case StorageType.Double:
                    return Convert.ToString(m_value);
                case StorageType.ElementId:
                    return m_document?.GetElement((ElementId)m_value)?.Name;
                default:
                    return null;
            }
        }

        internal Parameter Copy(Document document) => new Parameter((InternalDefinition)Definition, m_value, m_valueString, document) { GUID = GUID };
    }

    public static class LabelUtils
    {
        internal static readonly Dictionary<BuiltInParameter, string> s_labels = new Dictionary<BuiltInParameter, string>();

        public static string GetLabelFor(BuiltInParameter parameter)
        {
            string label;
            return s_labels.TryGetValue(parameter, out label) ? label : parameter.ToString();
        }
    }

    public class Document
    {
        private readonly Dictionary<ElementId, Element> m_elements = new Dictionary<ElementId, Element>();
        private readonly List<Element> m_order = new List<Element>();
        private readonly WorksetTable m_worksetTable = new WorksetTable();
        private int m_nextId = 1;
        internal List<Action> m_undo;

        /// <summary>
        /// Stand-in's own: an empty project document.
        /// </summary>
        public Document(string title, string pathName)
        {
            Title = title;
            PathName = pathName;
            Create = new Creation.Document(this);
            ProjectInformation = AddElement(new ProjectInfo());
        }

        public string Title { get; }

        public string PathName { get; }

        public View ActiveView { get; set; }

        public ProjectInfo ProjectInformation { get; }

        public Creation.Document Create { get; }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public Element GetElement(ElementId id)
        {
            Element element;
            return id != null && m_elements.TryGetValue(id, out element) ? element : null;
        }

        public WorksetTable GetWorksetTable() => m_worksetTable;

        /// <summary>
        /// The stand-in host has no family files: nothing is loaded, and the result is false.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            return false;
        }

        // ---- stand-in's own ----

        /// <summary>
        /// Adds an element (a family with its symbols) and gives it the next id. Inside a
        /// transaction, a rollback removes it again.
        /// </summary>
        public T AddElement<T>(T element) where T : Element
        {
            if (element.IsValidObject && element.Document == this)
                return element;
            element.Document = this;
            element.Id = new ElementId(m_nextId++);
            m_elements[element.Id] = element;
            m_order.Add(element);
            Record(() => { m_elements.Remove(element.Id); m_order.Remove(element); });
            Family family = element as Family;
            if (family != null)
            {
                foreach (FamilySymbol symbol in family.Symbols)
                    AddElement(symbol);
            }
            return element;
        }

        /// <summary>
        /// Closes the document: raises DocumentClosing.
        /// </summary>
        public void Close() => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs());

        internal IEnumerable<Element> Elements => m_order;

        internal void Record(Action undo) => m_undo?.Add(undo);
    }

    public class Transaction
    {
        private readonly Document m_document;
        private bool m_started;
        private bool m_ended;

        public Transaction(Document document, string name) => m_document = document;

        public void Start()
        {
            if (m_started || m_document.m_undo != null)
                throw new InvalidOperationException("A transaction is already started.");
            m_document.m_undo = new List<Action>();
            m_started = true;
        }

        public void Commit() => End();

        /// <summary>
        /// Undoes every change made to the document since Start.
        /// </summary>
        public void RollBack()
        {
            List<Action> undo = m_document.m_undo;
            End();
            for (int i = undo.Count - 1; i >= 0; i--)
                undo[i]();
        }

        public bool HasStarted() => m_started;

        public bool HasEnded() => m_ended;

        private void End()
        {
            if (!m_started || m_ended)
                throw new InvalidOperationException("The transaction is not running.");
            m_document.m_undo = null;
            m_ended = true;
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>
    /// Passes the elements of the class and of its subclasses.
    /// </summary>
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type m_type;

        public ElementClassFilter(Type type) => m_type = type;

        internal override bool Passes(Element element) => m_type.IsInstanceOfType(element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory m_category;

        public ElementCategoryFilter(BuiltInCategory category) => m_category = category;

        internal override bool Passes(Element element) => element.Category != null && element.Category.m_builtInCategory == m_category;
    }

    /// <summary>
    /// Stand-in's own: passes the elements that are not types (WhereElementIsNotElementType).
    /// </summary>
    internal class ElementIsNotElementTypeFilter : ElementFilter
    {
        internal override bool Passes(Element element) => !(element is ElementType);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> m_filters;

        public LogicalOrFilter(IList<ElementFilter> filters) => m_filters = new List<ElementFilter>(filters);

        internal override bool Passes(Element element) => m_filters.Any(f => f.Passes(element));
    }

    /// <summary>
    /// The elements of a document that pass every filter applied so far. Over a view: only the
    /// elements shown in it (with a category, not a type, family or view, not hidden in it).
    /// </summary>
    public class FilteredElementCollector
    {
        private readonly Document m_document;
        private readonly View m_view;
        private readonly List<ElementFilter> m_filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) => m_document = document;

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            m_document = document;
            m_view = (View)document.GetElement(viewId);
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsNotElementTypeFilter());

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            m_filters.Add(filter);
            return this;
        }

        public IList<Element> ToElements() => m_document.Elements.Where(e => (m_view == null || IsShownIn(e, m_view)) && m_filters.All(f => f.Passes(e))).ToList();

        private static bool IsShownIn(Element element, View view) => element.Category != null && !(element is ElementType) && !(element is Family) && !(element is View) && !element.IsHidden(view);
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }

        public ViewDetailLevel DetailLevel { get; set; }

        public View View { get; set; }
    }

    public enum ViewDetailLevel { Fine }

    public class WorksetId
    {
        public WorksetId(int id) => IntegerValue = id;

        /// <summary>Stand-in's own reader.</summary>
        public int IntegerValue { get; }
    }

    public class Workset
    {
        /// <summary>Stand-in's own: a workset with its id number.</summary>
        public Workset(int id) => Id = new WorksetId(id);

        public WorksetId Id { get; }

        public bool IsOpen { get; set; }

        public bool IsVisibleByDefault { get; set; }
    }

    /// <summary>
    /// The worksets of a document: empty unless the host adds some (a document without worksharing).
    /// </summary>
    public class WorksetTable
    {
        private readonly Dictionary<int, Workset> m_worksets = new Dictionary<int, Workset>();

        public Workset GetWorkset(WorksetId id)
        {
            Workset workset;
            return m_worksets.TryGetValue(id.IntegerValue, out workset) ? workset : null;
        }

        /// <summary>Stand-in's own.</summary>
        public void Add(Workset workset) => m_worksets[workset.Id.IntegerValue] = workset;
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    public class Document
    {
        private readonly DB.Document m_document;

        internal Document(DB.Document document) => m_document = document;

        /// <summary>
        /// Places an instance of the symbol at the point: it takes the family's instance parameters
        /// and shows the symbol's geometry moved to the point.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            FamilyInstance instance = new FamilyInstance { Name = symbol.Name, Category = symbol.Category, Location = new LocationPoint(location) };
            instance.ChangeTypeId(symbol.Id);
            foreach (Parameter parameter in symbol.Family.InstanceParameters)
                instance.AddParameter(parameter.Copy(m_document));
            Transform transform = Transform.Identity;
            transform.Origin = location;
            instance.SetGeometry(new GeometryElement(new GeometryObject[] { new GeometryInstance(symbol, transform) }));
            return m_document.AddElement(instance);
        }
    }
}
