/*
 * Declares the empty 圈梁ElementTypeHandler and RingBeamTypeHandlerRegistration, which unregisters
 * the handler keyed by _argType from HandlerRegistry.Instance when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    public class 圈梁ElementTypeHandler : ElementHandler
    {
    }
}

public partial class RingBeamTypeHandlerRegistration : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.圈梁ElementTypeHandler _registry;

    private void UnregisterRingBeamHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// With disposing false nothing happens; with true the _argType entry is removed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterRingBeamHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
