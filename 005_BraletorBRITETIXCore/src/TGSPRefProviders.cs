/*
 * Collects providers and, on disposal, removes from each provider's context graph any vertex for
 * it that has no edges left. Add ignores a provider that is already held. Dispose opens an update
 * on each context that is not already updating, prunes the vertices, and closes those updates in a
 * finally block, so they are ended even when pruning throws.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public sealed class TGSPRefProviders : IDisposable
    {
        private List<TGSPCustomProvider> FRefProviders = new List<TGSPCustomProvider>();

        public TGSPRefProviders()
        {
        }

        public void Add(TGSPCustomProvider AProvider)
        {
            if (!FRefProviders.Contains(AProvider))
                FRefProviders.Add(AProvider);
        }

        public void Dispose()
        {
            List<TGSPContext> updateContexts = new List<TGSPContext>();
            try
            {
                foreach (TGSPCustomProvider provider in FRefProviders)
                {
                    TGSPContext context = provider.Table.Context;
                    // Only contexts with no update in progress are opened here and ended below, so
                    // an update the caller already has open is left alone.
                    if (context.UpdateCount == 0)
                    {
                        context.BeginUpdate();
                        updateContexts.Add(context);
                    }
                    TGSPProviderCenter providerCenter = context.ProviderCenter;
                    TGSPProviderVertice vertice = providerCenter.FindVertice(provider);
                    if (vertice != null)
                    {
                        // A vertex that still has edges stays in the graph.
                        if (vertice.EdgeCount == 0)
                        {
                            providerCenter.RemoveVertice(vertice);
                        }
                    }
                }
                FRefProviders = null;
            }
            finally
            {
                for (int i = 0; i < updateContexts.Count; i++)
                {
                    try
                    {
                        updateContexts[i].EndUpdate();
                    }
                    catch
                    {
                        updateContexts[i].CancelUpdate();
                        throw;
                    }
                }
            }
        }
    }
}
