/*
 * Declares the empty 集水坑ElementTypeHandler and SumpHandlerRelease, whose Dispose removes the
 * handler for _argType from HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //集水坑
    public class 集水坑ElementTypeHandler : ElementHandler
    {
    }
}

public partial class SumpHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.集水坑ElementTypeHandler _registry;

    private void UnregisterSumpHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterSumpHandler();
        }
    }

    /// <summary>
    /// Unregisters via Dispose(true), then calls GC.SuppressFinalize so no finalizer runs for this
    /// instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
