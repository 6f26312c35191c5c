/*
 * Groups providers under keys. The table holds one node per key, and each node keeps an ordered
 * list of providers.
 */
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
using System.Collections.Generic;
namespace Braletor.BRITETIX.Core
{
    public class TGSPProviderHashTable : BraletorHashtable
    {
        public TGSPProviderHashNode Find(object key)
        {
            // Returns null both when the key is absent and when its value is not a node.
            if (ContainsKey(key))
            {
                return this[key] as TGSPProviderHashNode;
            }
            return null;
        }
    }

    public class TGSPProviderHashNode
    {
        private List<TGSPProvider> FList = new List<TGSPProvider>();

        public int ProviderCount
        {
            get
            {
                return FList.Count;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect the node.
        /// </summary>
        public List<TGSPProvider> Providers
        {
            get
            {
                return FList;
            }
        }

        public TGSPProvider GetProviders(int AIndex)
        {
            return FList[AIndex];
        }

        public void Add(TGSPProvider AProvider)
        {
            // Duplicates are kept. Remove drops only the first match and ignores a provider that
            // is not in the list.
            FList.Add(AProvider);
        }

        public TGSPProviderHashNode()
        {
            FList = new List<TGSPProvider>();
        }

        public void Remove(TGSPProvider AProvider)
        {
            int I = FList.IndexOf(AProvider);
            if (I == -1)
            {
                return;
            }
            FList.RemoveAt(I);
        }
    }
}
