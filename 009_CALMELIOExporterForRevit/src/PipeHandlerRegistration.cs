/*
 * Removes the handler entry keyed by _argType from the shared HandlerRegistry instance on
 * disposal, following the standard Dispose(bool) pattern.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using GeoPool;
using CALMELIOExporterForRevit;

public partial class PipeHandlerRegistration : IDisposable
{
    private void ReleaseHandler()
    {
        HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected CALMELIOExporterForRevit.WaterPipeElementHandler _registry;

    protected GeoPool.ElementTypeEnum _argType;

    protected virtual void Dispose(bool disposing)
    {
        // A false flag skips unregistering, so the registry entry for _argType stays in place.
        if (disposing)
        {
            HandlerRegistry.Instance.UnregisterHandler(_argType);
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
