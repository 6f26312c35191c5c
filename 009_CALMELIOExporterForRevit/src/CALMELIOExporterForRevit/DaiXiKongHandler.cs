/*
 * Declares the empty 带形洞ElementTypeHandler and BandHoleHandlerRelease, which removes the handler
 * registered for _argType from HandlerRegistry.Instance when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //带形洞
    public class 带形洞ElementTypeHandler : ElementHandler
    {
    }
}

public partial class BandHoleHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.带形洞ElementTypeHandler _registry;

    private void UnregisterBandHoleHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterBandHoleHandler();
        }
    }

    /// <summary>
    /// Runs the disposing path first, then GC.SuppressFinalize so the runtime skips any finalizer
    /// for this object.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
