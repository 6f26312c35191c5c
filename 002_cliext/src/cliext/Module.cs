using System.Collections.Generic;

namespace cliext
{
    /// <summary>
    /// Releases a stored ulong key; there is nothing to release.
    /// </summary>
    internal class UInt64Unmaker
    {
        /// <summary>
        /// Keys are plain values, so releasing one does nothing.
        /// </summary>
        public static void unmake_value(ref ulong _Pair_val_ref)
        {
        }
    }

    /// <summary>
    /// Releases a stored geometry list; there is nothing to release.
    /// </summary>
    internal class GeoListUnmaker
    {
        /// <summary>
        /// Nothing is released, so the list and its Geo objects stay reachable from anyone who
        /// still holds them.
        /// </summary>
        public static void unmake_value(ref List<GeoPool.Geo> _Pair_val_ref)
        {
        }
    }
}
