/*
 * Holds filter triggers keyed by record, and on Clear or Dispose removes their provider vertices
 * from the context's provider center in one batch before emptying the table.
 */
using System;
using System.Collections;
using Braletor.Common;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class TGSPViewFilterTriggers : BraletorHashtable, IDisposable
    {
        public void Clear()
        {
            TGSPContext lContext = null;
            TGSPViewFilterTrigger lFilter;
            TGSPProviderVerticeObjectList lVertices = new TGSPProviderVerticeObjectList();
            try
            {
                foreach (DictionaryEntry item in this)
                {
                    lFilter = item.Value as TGSPViewFilterTrigger;
                    // The context comes from the first entry's key, cast to TGSPRecord, and is
                    // reused for all later entries.
                    if (lContext == null)
                        lContext = ((TGSPRecord)item.Key).Context;
                    if (lContext != null)
                    {
                        TGSPProviderVertice lVertice = lContext.ProviderCenter.FindVertice(lFilter);
                        // Triggers that have no vertex in the provider center are skipped.
                        if ((object)lVertice != null)
                            lVertices.Add(lVertice);
                    }
                }
                if (lContext != null && lVertices.Count > 0)
                    lContext.ProviderCenter.BatchRemoveProviders(lVertices);
            }
            finally
            {
                // The table is emptied in finally, so entries are dropped even if a lookup or the
                // batch removal throws.
                base.Clear();
            }

        }
        #region IDisposable Members

        public void Dispose()
        {
            Clear();
        }

        #endregion
    }
}
