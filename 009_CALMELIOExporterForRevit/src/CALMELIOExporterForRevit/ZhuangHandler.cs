/*
 * Declares the empty 桩ElementTypeHandler and PileHandlerRelease, which unregisters the handler
 * keyed by _argType from HandlerRegistry.Instance on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //桩
    public class 桩ElementTypeHandler : ElementHandler
    {
    }
}

public partial class PileHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.桩ElementTypeHandler _registry;

    private void UnregisterPileHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterPileHandler();
        }
    }

    /// <summary>
    /// Runs Dispose(true), which unregisters, then suppresses finalization of this object.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
