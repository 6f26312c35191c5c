using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ggp
{
    /// <summary>
    /// 4x4 double matrix (128 bytes), row-major, applied to column vectors (x, y, z, 1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 128)]
    public unsafe struct di
    {
        public fixed double m[16];
    }

    /// <summary>
    /// Geometry of the native kernel; opaque, the kernel is not rebuilt.
    /// </summary>
    public struct CGeometry
    {
    }
}

namespace GeoPool
{
    public partial class GeoObject
    {
        private readonly double[] m_vertices;
        private readonly int[] m_triangles;

        /// <summary>
        /// A triangle mesh: vertices as x, y, z triples, triangles as three vertex indices each.
        /// </summary>
        public GeoObject(double[] vertices, int[] triangles)
        {
            m_vertices = vertices;
            m_triangles = triangles;
        }

        ~GeoObject()
        {
            Dispose(false);
        }

        public double[] Vertices()
        {
            return m_vertices;
        }

        public int[] Triangles()
        {
            return m_triangles;
        }

        private unsafe void ReleaseMatrix()
        {
            if (m_mat != null)
            {
                Module1.delete((void*)m_mat);
                m_mat = null;
            }
        }
    }

    public partial class GeoInstance
    {
        private readonly List<Geo> m_symbolGeometry;

        /// <summary>
        /// A placement of a symbol: its element id, its converted geometry (shared by all its
        /// instances) and the 16 numbers of its transform (see ggp.di).
        /// </summary>
        public unsafe GeoInstance(ulong symbolId, List<Geo> symbolGeometry, double[] affine)
        {
            m_symbolId = symbolId;
            m_symbolGeometry = symbolGeometry;
            m_affine = (ggp.di*)Marshal.AllocHGlobal(sizeof(ggp.di));
            for (int i = 0; i < 16; i++)
                m_affine->m[i] = affine[i];
        }

        ~GeoInstance()
        {
            Dispose(false);
        }

        public List<Geo> SymbolGeometry()
        {
            return m_symbolGeometry;
        }
    }
}
