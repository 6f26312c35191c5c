/*
 * Orders the entries of a map keyed by GeoPool.ElementTypeEnum with ElementHandler values, using a
 * single key predicate. Pair comparison and key extraction both look only at the key, so handlers
 * never affect ordering, and value cleanup is a no-op.
 */
using Microsoft.VisualC.StlClr;
using CALMELIOExporterForRevit;

namespace cliext.impl
{
    internal class MapComparer
    {
        internal BinaryDelegate<GeoPool.ElementTypeEnum, GeoPool.ElementTypeEnum, bool> comp;
        /// <summary>
        /// Set to false by the constructor and not changed anywhere in this class.
        /// </summary>
        internal bool _Multi;

        public MapComparer(BinaryDelegate<GeoPool.ElementTypeEnum, GeoPool.ElementTypeEnum, bool> _Pred)
        {   // construct from key comparator
            comp = _Pred;
            _Multi = false;
        }

        /// <summary>
        /// Defaults to the key ordering supplied by Module1.less.
        /// </summary>
        public MapComparer()
            : this(new BinaryDelegate<GeoPool.ElementTypeEnum, GeoPool.ElementTypeEnum, bool>(Module1.less))
        {
        }

        public BinaryDelegate<GeoPool.ElementTypeEnum, GeoPool.ElementTypeEnum, bool> key_comp()
        {   // return comparator object
            return this.comp;
        }

        /// <summary>
        /// Wraps _Value_compare, so pairs are ordered by their keys alone.
        /// </summary>
        public BinaryDelegate<GenericPair<GeoPool.ElementTypeEnum, ElementHandler>, GenericPair<GeoPool.ElementTypeEnum, ElementHandler>, bool> value_comp()
        {   // return comparator object
            return new BinaryDelegate<GenericPair<GeoPool.ElementTypeEnum, ElementHandler>, GenericPair<GeoPool.ElementTypeEnum, ElementHandler>, bool>(_Value_compare);
        }

        public static GeoPool.ElementTypeEnum get_key(ref GenericPair<GeoPool.ElementTypeEnum, ElementHandler> _Val)
        {   // extract key from element value
            return _Val.first;
        }

        /// <summary>
        /// Does nothing for these pairs.
        /// </summary>
        public static void unmake_value(ref GenericPair<GeoPool.ElementTypeEnum, ElementHandler> _Val)
        {
        }

        internal bool _Value_compare(GenericPair<GeoPool.ElementTypeEnum, ElementHandler> _Left, GenericPair<GeoPool.ElementTypeEnum, ElementHandler> _Right)
        {   // test if _Left precedes _Right by comparing just keys
            // Delegates to comp, which is Module1.less when the parameterless constructor is used.
            return comp(_Left.first, _Right.first);
        }
    }
}
