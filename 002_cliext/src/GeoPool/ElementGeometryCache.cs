/*
 * Stores Geo lists keyed by a ulong layer id in a SortedDictionary, so layer ids come back in
 * ascending order; callers fill it with SetLayeredGeometries and read by id, and Dispose just
 * empties it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace GeoPool
{
    public class ElementGeometryCache : IDisposable
    {
        private readonly SortedDictionary<ulong /* layerid */, List<Geo> /* geos */ > m_layeredGeometries = new SortedDictionary<ulong, List<Geo>>();

        public List<Geo> GetLayeredGeometries(ulong layerid)
        {
            List<Geo> geos;
            // A missing layer yields null rather than an empty list, so callers must check for
            // null.
            if (m_layeredGeometries.TryGetValue(layerid, out geos))
            {
                // This is the stored list itself, so caller edits change the cached contents.
                return geos;
            }
            return null;
        }

        public void SetLayeredGeometries(ulong layerid, List<Geo> geos)
        {
            // The indexer replaces any list already stored under that id instead of throwing on a
            // duplicate.
            m_layeredGeometries[layerid] = geos;
        }

        public List<ulong> GetLayerIds()
        {
            // A new list is built on each call, so later changes to the cache don't alter it.
            List<ulong> ids = new List<ulong>();
            foreach (KeyValuePair<ulong, List<Geo>> cp in m_layeredGeometries)
            {
                ids.Add(cp.Key);
            }

            return ids;
        }

        public void Clear()
        {
            m_layeredGeometries.Clear();
        }

        public int LayerCount
        {
            get
            {
                return m_layeredGeometries.Count;
            }
        }

        // Public implementation of Dispose pattern callable by consumers. 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            // The map is only cleared when Dispose is called explicitly.
            if (disposing)
            {
                Clear();
            }
        }
    }
}
