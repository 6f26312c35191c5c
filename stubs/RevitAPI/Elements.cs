// Stand-in for the Revit host API (Autodesk.Revit.DB and its discipline namespaces): the element
// classes the add-in tests for or reads, with the members it calls. A type-valued property (WallType,
// Symbol, ...) is the element's type (GetTypeId) looked up in its document; lists of member ids and
// the other values are set by the host program that builds the document (stand-in's own setters).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element { }

    public class View : Element { }

    public class Level : Element
    {
        public double ProjectElevation { get; set; }

        /// <summary>The stand-in project has no base point apart from its origin.</summary>
        public double Elevation => ProjectElevation;
    }

    public class Material : Element { }

    public abstract class Location { }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) => Curve = curve;

        public Curve Curve { get; set; }
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) => Point = point;

        public XYZ Point { get; set; }
    }

    public class ElementType : Element { }

    public class GridType : ElementType { }

    public class HostObjAttributes : ElementType
    {
        private CompoundStructure m_structure;

        public CompoundStructure GetCompoundStructure() => m_structure;

        public void SetCompoundStructure(CompoundStructure structure) => m_structure = structure;
    }

    public class WallType : HostObjAttributes { }

    public class FloorType : HostObjAttributes { }

    public class RoofType : HostObjAttributes { }

    public class ContFootingType : HostObjAttributes { }

    public class SlabEdgeType : HostObjAttributes { }

    /// <summary>
    /// Revit's MaterialFunctionAssignment also has StructuralDeck, which this stub lacks.
    /// </summary>
    public enum MaterialFunctionAssignment { None, Structure, Substrate, Insulation, Finish1, Finish2, Membrane }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; }

        public MaterialFunctionAssignment Function { get; }

        public ElementId MaterialId { get; }
    }

    /// <summary>
    /// The layers of a wall, floor or roof type, outside first; widths in feet.
    /// </summary>
    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> m_layers;

        /// <summary>Stand-in's own.</summary>
        public CompoundStructure(IList<CompoundStructureLayer> layers) => m_layers = new List<CompoundStructureLayer>(layers);

        public int LayerCount => m_layers.Count;

        public MaterialFunctionAssignment GetLayerFunction(int layerIdx) => m_layers[layerIdx].Function;

        public double GetLayerWidth(int layerIdx) => m_layers[layerIdx].Width;

        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>(m_layers);
    }

    public class Family : Element
    {
        internal readonly FamilySymbolSet m_symbols = new FamilySymbolSet();

        public FamilySymbolSet Symbols => m_symbols;

        /// <summary>
        /// Stand-in's own: the parameters every new instance of the family gets (copies).
        /// </summary>
        public List<Parameter> InstanceParameters { get; } = new List<Parameter>();
    }

    public class FamilySymbolSet : ItemSet<FamilySymbol> { }

    public class FamilySymbol : ElementType
    {
        /// <summary>Stand-in's own: a new type of the family.</summary>
        public FamilySymbol(Family family)
        {
            Family = family;
            family.m_symbols.Insert(this);
        }

        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol => Document?.GetElement(GetTypeId()) as FamilySymbol;

        /// <summary>The stand-in host builds no nested family instances.</summary>
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();
    }

    public class Panel : FamilyInstance { }

    public class HostObject : Element { }

    public class Wall : HostObject
    {
        public WallType WallType => Document?.GetElement(GetTypeId()) as WallType;

        /// <summary>The exterior direction.</summary>
        public XYZ Orientation { get; set; }

        public double Width { get; set; }

        public CurtainGrid CurtainGrid { get; set; }
    }

    public class CurtainGrid
    {
        private readonly List<ElementId> m_panelIds;
        private readonly List<ElementId> m_uGridLineIds;
        private readonly List<ElementId> m_vGridLineIds;

        /// <summary>Stand-in's own.</summary>
        public CurtainGrid(IEnumerable<ElementId> panelIds, IEnumerable<ElementId> uGridLineIds, IEnumerable<ElementId> vGridLineIds)
        {
            m_panelIds = new List<ElementId>(panelIds);
            m_uGridLineIds = new List<ElementId>(uGridLineIds);
            m_vGridLineIds = new List<ElementId>(vGridLineIds);
        }

        public ICollection<ElementId> GetPanelIds() => new List<ElementId>(m_panelIds);

        public ICollection<ElementId> GetUGridLineIds() => new List<ElementId>(m_uGridLineIds);

        public ICollection<ElementId> GetVGridLineIds() => new List<ElementId>(m_vGridLineIds);
    }

    public class CurtainGridLine : Element { }

    public class Floor : HostObject
    {
        public FloorType FloorType => Document?.GetElement(GetTypeId()) as FloorType;
    }

    public class RoofBase : HostObject { }

    public class FootPrintRoof : RoofBase
    {
        public RoofType RoofType => Document?.GetElement(GetTypeId()) as RoofType;
    }

    public class ContFooting : HostObject
    {
        public ContFootingType FootingType => Document?.GetElement(GetTypeId()) as ContFootingType;
    }

    public class HostedSweep : HostObject { }

    public class SlabEdge : HostedSweep
    {
        public SlabEdgeType SlabEdgeType => Document?.GetElement(GetTypeId()) as SlabEdgeType;
    }

    public class WallSweep : Element { }

    public class ModelText : Element { }

    public class CombinableElement : Element { }

    public class CombinableElementArray : ItemSet<CombinableElement>
    {
        internal CombinableElementArray(IEnumerable<CombinableElement> items) : base(items) { }
    }

    public class GeomCombinationSet : ItemSet<GeomCombination>
    {
        internal GeomCombinationSet(IEnumerable<GeomCombination> items) : base(items) { }
    }

    public class Extrusion : CombinableElement
    {
        /// <summary>The combinations of the document that hold this extrusion.</summary>
        public GeomCombinationSet Combinations => new GeomCombinationSet(Document.Elements.OfType<GeomCombination>().Where(c => c.m_members.Contains(this)));
    }

    public class Sweep : CombinableElement { }

    public class GeomCombination : CombinableElement
    {
        internal readonly List<CombinableElement> m_members;

        /// <summary>Stand-in's own: the combination of the members (its geometry is set apart).</summary>
        public GeomCombination(IEnumerable<CombinableElement> members) => m_members = new List<CombinableElement>(members);

        public CombinableElementArray AllMembers => new CombinableElementArray(m_members);
    }

    public class Group : Element
    {
        private readonly List<ElementId> m_memberIds;

        /// <summary>Stand-in's own.</summary>
        public Group(IEnumerable<ElementId> memberIds) => m_memberIds = new List<ElementId>(memberIds);

        public IList<ElementId> GetMemberIds() => new List<ElementId>(m_memberIds);
    }

    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> m_memberIds;

        /// <summary>Stand-in's own.</summary>
        public AssemblyInstance(IEnumerable<ElementId> memberIds) => m_memberIds = new List<ElementId>(memberIds);

        public ICollection<ElementId> GetMemberIds() => new List<ElementId>(m_memberIds);
    }

    public class Grid : Element
    {
        public Curve Curve { get; set; }
    }

    public class MultiSegmentGrid : Element
    {
        private readonly List<ElementId> m_gridIds;

        /// <summary>Stand-in's own: the grids that are the segments.</summary>
        public MultiSegmentGrid(IEnumerable<ElementId> gridIds) => m_gridIds = new List<ElementId>(gridIds);

        public ICollection<ElementId> GetGridIds() => new List<ElementId>(m_gridIds);
    }

    /// <summary>
    /// Revit's ConnectorProfileType also has Invalid, which this stub lacks.
    /// </summary>
    public enum ConnectorProfileType { Round, Rectangular, Oval }

    public class Connector
    {
        /// <summary>Stand-in's own.</summary>
        public Connector(ConnectorProfileType shape) => Shape = shape;

        public ConnectorProfileType Shape { get; }
    }

    public class ConnectorSet : ItemSet<Connector> { }

    public class ConnectorManager
    {
        public ConnectorSet Connectors { get; } = new ConnectorSet();
    }

    public class MEPCurve : HostObject
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Stairs : Element { }

    public class StairsType : ElementType { }

    public class Railing : Element
    {
        public ElementId TopRail { get; set; } = ElementId.InvalidElementId;
    }

    public class RailingType : ElementType { }

    public class TopRail : Element { }

    public class BuildingPad : HostObject { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve { }

    public class CableTrayType : ElementType { }

    public class Conduit : MEPCurve { }

    public class ConduitType : ElementType { }

    public class Wire : MEPCurve { }

    public class WireType : ElementType { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public DuctType DuctType => Document?.GetElement(GetTypeId()) as DuctType;
    }

    public class DuctType : ElementType { }

    public class FlexDuct : MEPCurve
    {
        public FlexDuctType FlexDuctType => Document?.GetElement(GetTypeId()) as FlexDuctType;
    }

    public class FlexDuctType : ElementType { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeType PipeType => Document?.GetElement(GetTypeId()) as PipeType;
    }

    public class PipeType : ElementType { }

    public class FlexPipe : MEPCurve
    {
        public FlexPipeType FlexPipeType => Document?.GetElement(GetTypeId()) as FlexPipeType;
    }

    public class FlexPipeType : ElementType { }

    public class PipeInsulation : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Only NonStructural is defined here, while Revit's StructuralType also has Beam, Brace,
    /// Column, Footing and UnknownFraming.
    /// </summary>
    public enum StructuralType { NonStructural }
}
