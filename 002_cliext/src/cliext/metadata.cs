/*
 * Supplies helper types for a map keyed by ulong whose values are lists of Geo objects, and Geo
 * wrappers that expose raw native geometry, matrix and affine pointers. Geo downcasts itself to
 * GeoInstance or GeoObject. GeoObject and GeoInstance call their release helpers from Dispose only
 * when disposing is false. MapCore keeps a key comparer and orders map pairs by their first
 * element alone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC.StlClr;
using GeoPool;

namespace cliext
{
    internal class NullTagBv
    {
        public NullTagBv()
        {
        }
    }

    internal class NullTagBw
    {
        public NullTagBw()
        {
        }
    }

    internal class NullTagBx
    {
        public NullTagBx()
        {
        }
    }

    internal class NullTagBz
    {
        public NullTagBz()
        {
        }
    }

    internal class ComparerHolder
    {
        /// <summary>
        /// Stored exactly as passed; the constructor does not check for null.
        /// </summary>
        internal IComparer _Mycomp;

        public ComparerHolder(IComparer _Comp)
        {
            this._Mycomp = _Comp;
        }
    }
}

namespace GeoPool
{
    public class Geo
    {
        public GeoInstance AsGeoInstance()
        {
            // The as cast yields null when this object is not a GeoInstance, so callers must check
            // the result; AsGeoObject behaves the same way.
            return this as GeoInstance;
        }

        public GeoObject AsGeoObject()
        {
            return this as GeoObject;
        }
    }

    public partial class GeoObject : Geo
    {
        private unsafe ggp.CGeometry* m_geo;
        private unsafe ggp.di* m_mat;

        public unsafe void* GeometryData()
        {
            // Returns the stored pointer itself, so the caller shares it and must not free it
            // while this object still holds it.
            return (void*) this.m_geo;
        }

        public unsafe void* GetMatrix()
        {
            return (void*) this.m_mat;
        }

        public unsafe ggp.CGeometry* GetGeometryData()
        {
            return this.m_geo;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Release runs only when disposing is false; a call with true leaves the native matrix
            // in place.
            if (!disposing)
            {
                this.ReleaseMatrix();
            }
        }
    }

    public partial class GeoInstance : Geo
    {
        private ulong m_symbolId;
        private unsafe ggp.di* m_affine;

        private unsafe void ReleaseAffineMatrix()
        {
            // The pointer is copied, deleted once and the field set to null, so a second call
            // finds null and does not delete again.
            ggp.di* affine = this.m_affine;
            if (affine != null)
            {
                Module1.delete((void*) affine);
                this.m_affine = null;
            }
        }

        public ulong SymbolId()
        {
            return this.m_symbolId;
        }

        public unsafe void* AffineMatrix()
        {
            return (void*) this.m_affine;
        }

        public unsafe ggp.di* GetAffineMatrix()
        {
            return this.m_affine;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                // Runs only when disposing is false, as in GeoObject.Dispose.
                this.ReleaseAffineMatrix();
            }
        }
    }
}

namespace cliext
{
    internal struct FalseFlag
    {
        public static bool value = false;
    }

    internal struct TrueFlag
    {
        public static bool value = true;
    }
}

namespace cliext.impl
{
    internal class MapCore
    {
        internal BinaryDelegate<ulong, ulong, bool> comp;
        internal bool _Multi;

        public MapCore(BinaryDelegate<ulong, ulong, bool> _Pred)
        {
            this.comp = _Pred;
            this._Multi = false;
        }

        public MapCore()
        {
            // Without a predicate, keys are ordered by Module1.IsLessULong.
            this.comp = new BinaryDelegate<ulong, ulong, bool>(Module1.IsLessULong);
            this._Multi = false;
        }

        public BinaryDelegate<ulong, ulong, bool> key_comp()
        {
            return this.comp;
        }

        public BinaryDelegate<GenericPair<ulong, List<Geo>>, GenericPair<ulong, List<Geo>>, bool> value_comp()
        {
            // Wraps _Value_compare, so pairs are ordered by key only and the List<Geo> payload
            // never affects ordering.
            return new BinaryDelegate<GenericPair<ulong, List<Geo>>, GenericPair<ulong, List<Geo>>, bool>(this._Value_compare);
        }

        public static ulong get_key(ref GenericPair<ulong, List<Geo>> _Val)
        {
            return _Val.first;
        }

        /// <summary>
        /// The body is empty, so nothing is cleaned up when a value is unmade.
        /// </summary>
        public static void unmake_value(ref GenericPair<ulong, List<Geo>> _Val)
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool _Value_compare(GenericPair<ulong, List<Geo>> _Left, GenericPair<ulong, List<Geo>> _Right)
        {
            // Only the keys are compared: for pairs with keys 3 and 7 this returns comp(3, 7).
            return this.comp.Invoke(_Left.first, _Right.first);
        }
    }
}
