using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace GeoPool
{
    /// <summary>
    /// An object to create Geo objects from Revit's GeometryObject.
    /// </summary>
    public partial class GeoBuilder
    {
        /// <summary>
        ///   Mask value to import all kinds of geometry.
        /// </summary>
        public static int GEO_ALL = -1;

        /// <summary>
        ///  Mask value to import solid faces.
        /// </summary>
        public static int GEOMASK_SOLID = 512;

        /// <summary>
        ///  Mask value to import profiles.
        /// </summary>
        public static int GEOMASK_PROFILE = 256;

        /// <summary>
        ///  Mask value to import Polylines.
        /// </summary>
        public static int GEOMASK_POLYLINE = 128;

        /// <summary>
        /// Mask value to import Points.
        /// </summary>
        public static int GEOMASK_POINT = 64;

        /// <summary>
        /// Mask value to import Mesh.
        /// </summary>
        public static int GEOMASK_MESH = 32;

        /// <summary>
        /// Mask value to import instances.
        /// </summary>
        public static int GEOMASK_GEOMETRYINSTANCE = 16;

        /// <summary>
        /// Mask value to import elements.
        /// </summary>
        public static int GEOMASK_GEOMETRYELEMENT = 8;

        /// <summary>
        /// Mask value to import faces.
        /// </summary>
        public static int GEOMASK_FACE = 4;

        /// <summary>
        /// Mask value to import edges.
        /// </summary>
        public static int GEOMASK_EDGE = 2;

        /// <summary>
        /// Mask value to import curves.
        /// </summary>
        public static int GEOMASK_CURVE = 1;

        /// <summary>
        /// Keyed by element id, so a cache stored for an element is found again by any Element
        /// object carrying the same id. Entries are never removed here; a later set for the same id
        /// replaces the earlier one.
        /// </summary>
        private static readonly Dictionary<ElementId, ElementGeometryCache> m_elementToBody = new Dictionary<ElementId, ElementGeometryCache>();

        /// <summary>
        /// A static variable that can be set to the Element that
        /// contains the GeometryObjects to be converted.
        /// It is used to construct geometrys containing an Element id.
        /// </summary>
        public static Element CurElement = null;

        /// <summary>
        /// Timing totals in seconds; nothing in this class updates them.
        /// </summary>
        public static double secondsElapasedBrep = 0.0;
        public static double secondsElapasedPolyHygon = 0.0;
        /// <summary>
        /// Starts at the smallest positive normal double and the minimum at double.MaxValue, so the
        /// first recorded triangulation time replaces both.
        /// </summary>
        public static double secondsMaxTimeTriangulate = 2.2250738585072014e-308;
        public static double secondsMinTimeTriangulate = double.MaxValue;

        /// <summary>
        ///   Create a Geo object from a geometry instance, solid or mesh, as allowed by the mask.
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="element"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static Geo CreateGeometry(GeometryObject geo, Element element, int mask)
        {
            // Set before any conversion so the Module1 helpers can read the current element; it
            // stays set after this call returns, even when null is returned.
            CurElement = element;

            // Order matters: an instance is tried first, then a solid, then a mesh. A type whose
            // mask bit is clear falls through to the later checks and ends in null.
            GeometryInstance instance = geo as GeometryInstance;
            if (null != instance && ((mask & GEOMASK_GEOMETRYINSTANCE) != 0))
                return Module1.CreateGeometryInstance(instance, mask);

            Solid solid = geo as Solid;
            Mesh mesh = geo as Mesh;
            // Solids with zero or negative volume are skipped even when the solid bit is set, so
            // empty solids give null. With mask GEO_ALL (-1) every bit test passes.
            if (null != solid && solid.Volume > 0 && ((mask & GEOMASK_SOLID) != 0))
                return Module1.CreateSolid(solid);
            if (null != mesh && ((mask & GEOMASK_MESH) != 0))
                return Module1.CreateMesh(mesh);

            // Null means the object was filtered out by the mask, has no volume, or is of another
            // geometry type; callers must handle it.
            return null;
        }

        /// <summary>
        /// Return the element geometry cache of the given element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementGeometryCache GetElementGeometryCache(Element element)
        {
            // A null element throws here when its Id is read. An element that has never been
            // cached gives null, not an empty cache.
            if (m_elementToBody.ContainsKey(element.Id))
                return m_elementToBody[element.Id];
            return null;
        }

        /// <summary>
        /// Cache the element geometry cache.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="bodies"></param>
        public static void SetElementGeometryCache(Element element, ElementGeometryCache bodies)
        {
            // The indexer adds or overwrites, so setting the same element twice keeps only the
            // last cache. A null cache is stored as given.
            m_elementToBody[element.Id] = bodies;
        }

        //---------------                  AUX axis     
        /// <summary>
        /// A Multi Segment Grid obtained from the Element class.
        /// </summary>
        /// <param name="mGrid"></param>
        public static byte[] CreateAuxMAxis(MultiSegmentGrid mGrid)
        {
            // A null grid gives null, and so does any other grid.
            if (null == mGrid)
                return null;

            return null;            
        }
    }
}
