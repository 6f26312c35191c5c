/*
 * Wraps the writer library's IW calls and converts Revit geometry into Geo bodies for
 * CALMELIOWriter. Model, file, floor group and floor handles are _IW_STRUCT pointers on this side
 * and ulong values in IW, and each wrapper casts between the two so a handle round-trips
 * unchanged. Solids and meshes become GeoObject triangle meshes, with vertices as x, y, z triples
 * and triangles as three vertex indices each. Family instances become GeoInstance references whose
 * symbol geometry is cached by symbol element id in s_symbolGeometry.
 * CALMELIOWriter.OpenCALMELIOFile empties that cache when it starts a new model.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using CALMELIOWriterNative;
using GeoPool;

/// <summary>
/// The module functions that the live code calls: the writer library (iw*, handed on to its stand-in),
/// the CRT/Win32 helpers, and the conversion of Revit geometry to Geo bodies (triangle meshes; the
/// native geometry kernel is not rebuilt).
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Converted geometry of each symbol, by symbol element id, so a symbol is converted once.
    /// </summary>
    private static readonly Dictionary<ulong, List<Geo>> s_symbolGeometry = new Dictionary<ulong, List<Geo>>();

    /// <summary>
    /// Marshal.FreeHGlobal frees only blocks from Marshal.AllocHGlobal, such as the matrix a
    /// GeoInstance allocates, so other pointers must not come here.
    /// </summary>
    internal static unsafe void delete(void* p0)
    {
        Marshal.FreeHGlobal((IntPtr)p0);
    }

    internal static bool IsLessULong(ulong _Left, ulong _Right)
    {
        return _Left < _Right;
    }

    /// <summary>
    /// pin_ptr of a string: managed strings are handed on as they are.
    /// </summary>
    internal static string PIN_PTR(ref string s)
    {
        return s;
    }

    /// <summary>
    /// Returns false when nothing exists at the path and true after deleting it; an IO error such
    /// as a locked file comes out of File.Delete as an exception, not as false.
    /// </summary>
    internal static bool DeleteFileW(string path)
    {
        if (!System.IO.File.Exists(path))
            return false;
        System.IO.File.Delete(path);
        return true;
    }

    internal static unsafe _IW_STRUCT* iwCreateModel()
    {
        return (_IW_STRUCT*)IW.iwCreateModel();
    }

    internal static unsafe void iwReleaseModel(_IW_STRUCT* model)
    {
        IW.iwReleaseModel((ulong)model);
    }

    internal static unsafe _IW_STRUCT* iwCreateFile(_IW_STRUCT* model, string path)
    {
        return (_IW_STRUCT*)IW.iwCreateFile((ulong)model, path);
    }

    internal static unsafe bool iwSaveFile(_IW_STRUCT* file)
    {
        return IW.iwSaveFile((ulong)file);
    }

    internal static unsafe _IW_STRUCT* iwCreateFloorGroup(_IW_STRUCT* model)
    {
        return (_IW_STRUCT*)IW.iwCreateFloorGroup((ulong)model);
    }

    internal static unsafe void iwFloorGroupSet(_IW_STRUCT* building, string name, int flags)
    {
        IW.iwFloorGroupSet((ulong)building, name, flags);
    }

    internal static unsafe _IW_STRUCT* iwCreateFloor(_IW_STRUCT* model)
    {
        return (_IW_STRUCT*)IW.iwCreateFloor((ulong)model);
    }

    internal static unsafe void iwFloorSet(_IW_STRUCT* floor, string name, int flags, double structuralElevation,
        double architecturalElevation, double height, bool isFirst, ulong building)
    {
        IW.iwFloorSet((ulong)floor, name, flags, structuralElevation, architecturalElevation, height, isFirst, building);
    }

    internal static unsafe ulong iwCreateEDO(_IW_STRUCT* model, string name, int type, ulong floor, int flags)
    {
        return IW.iwCreateEDO((ulong)model, name, type, floor, flags);
    }

    internal static void iwSetExtensionData(ulong element, string name, string value)
    {
        IW.iwSetExtensionData(element, name, value);
    }

    /// <summary>
    /// The enum is cast to int, so the library receives the codes 10 to 13 declared in I_ValueType.
    /// </summary>
    internal static void iwEDOSetAttribute(ulong edo, string name, string displayName, string category,
        I_ValueType valueType, string value, string unit, bool isDisplay, int displayIndex)
    {
        IW.iwEDOSetAttribute(edo, name, displayName, category, (int)valueType, value, unit, isDisplay, displayIndex);
    }

    internal static bool iwAddElementEDO(ulong element, ulong edo)
    {
        return IW.iwAddElementEDO(element, edo);
    }

    internal static void iwEDOSetParent(ulong child, ulong parent)
    {
        IW.iwEDOSetParent(child, parent);
    }

    internal static unsafe ulong iwCreateSymbol(_IW_STRUCT* model, string name)
    {
        return IW.iwCreateSymbol((ulong)model, name);
    }

    internal static ulong iwAddMesh(ulong owner, double[] vertices, int[] triangles, double[] matrix)
    {
        return IW.iwAddMesh(owner, vertices, triangles, matrix);
    }

    internal static ulong iwAddSymbolRef(ulong owner, ulong symbol, double[] matrix)
    {
        return IW.iwAddSymbolRef(owner, symbol, matrix);
    }

    internal static ulong iwAddAuxAxis(ulong edo, string name, byte[] axis)
    {
        return IW.iwAddAuxAxis(edo, name, axis);
    }

    /// <summary>
    /// Forgets the converted symbols, so a new export converts them again.
    /// </summary>
    internal static void ClearSymbolGeometry()
    {
        // Runs together with the writer clearing m_symbolIds, so the cached geometry and the
        // per-file symbol table start each export empty together.
        s_symbolGeometry.Clear();
    }

    /// <summary>
    /// A solid as one triangle mesh of all its faces.
    /// </summary>
    internal static Geo CreateSolid(Solid solid)
    {
        // The faces share one vertex list with no merging, so a vertex on an edge between two
        // faces is stored once for each face.
        List<double> vertices = new List<double>();
        List<int> triangles = new List<int>();
        foreach (Face face in solid.Faces)
            AppendMesh(face.Triangulate(), vertices, triangles);
        return new GeoObject(vertices.ToArray(), triangles.ToArray());
    }

    internal static Geo CreateMesh(Mesh mesh)
    {
        List<double> vertices = new List<double>();
        List<int> triangles = new List<int>();
        AppendMesh(mesh, vertices, triangles);
        return new GeoObject(vertices.ToArray(), triangles.ToArray());
    }

    private static void AppendMesh(Mesh mesh, List<double> vertices, List<int> triangles)
    {
        // Offset of this mesh's first vertex in the shared list. For example, after one face with
        // 4 vertices the list holds 12 doubles, first is 4, and the next face's index 0 is written
        // as 4.
        int first = vertices.Count / 3;
        foreach (XYZ p in mesh.Vertices)
        {
            vertices.Add(p.X);
            vertices.Add(p.Y);
            vertices.Add(p.Z);
        }
        for (int i = 0; i < mesh.NumTriangles; i++)
        {
            MeshTriangle triangle = mesh.get_Triangle(i);
            for (int k = 0; k < 3; k++)
                triangles.Add(first + (int)triangle.get_Index(k));
        }
    }

    /// <summary>
    /// An instance as a reference to its symbol's geometry (converted once, with the same mask) and
    /// its transform; null when the symbol gives no geometry.
    /// </summary>
    internal static Geo CreateGeometryInstance(GeometryInstance instance, int mask)
    {
        ulong symbolId = (ulong)instance.Symbol.Id.IntegerValue;
        List<Geo> symbol;
        // The first instance of a symbol converts its geometry with the mask it passes; later
        // instances of that symbol reuse the stored list whatever mask they pass.
        if (!s_symbolGeometry.TryGetValue(symbolId, out symbol))
        {
            // The symbol's geometry objects are converted with the element currently being
            // exported in GeoBuilder, not the symbol itself.
            Element element = GeoBuilder.CurElement;
            symbol = new List<Geo>();
            foreach (GeometryObject obj in instance.GetSymbolGeometry())
            {
                Geo geo = GeoBuilder.CreateGeometry(obj, element, mask);
                if (geo != null)
                    symbol.Add(geo);
            }
            // An empty list is stored as well, so a symbol with no geometry is not converted again
            // and each of its instances returns null below.
            s_symbolGeometry[symbolId] = symbol;
        }
        if (symbol.Count == 0)
            return null;

        Transform t = instance.Transform;
        // Row-major 4x4 matrix in the layout of ggp.di: multiplying the column vector (x, y, z, 1)
        // gives Origin + x·BasisX + y·BasisY + z·BasisZ. For example, unit basis vectors with
        // origin (5, 0, 0) map (1, 2, 3) to (6, 2, 3).
        double[] affine =
        {
            t.BasisX.X, t.BasisY.X, t.BasisZ.X, t.Origin.X,
            t.BasisX.Y, t.BasisY.Y, t.BasisZ.Y, t.Origin.Y,
            t.BasisX.Z, t.BasisY.Z, t.BasisZ.Z, t.Origin.Z,
            0, 0, 0, 1
        };
        // The constructor copies the 16 values into memory from Marshal.AllocHGlobal, and
        // GeoObject.ReleaseMatrix frees such a block through delete.
        return new GeoInstance(symbolId, symbol, affine);
    }
}
