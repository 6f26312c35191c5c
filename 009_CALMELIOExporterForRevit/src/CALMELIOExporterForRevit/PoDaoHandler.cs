/*
 * Declares the empty 坡道lElementTypeHandler and RampHandlerRelease, which unregisters the
 * HandlerRegistry.Instance handler for _argType on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //坡道
    public class 坡道lElementTypeHandler : ElementHandler
    {
    }
}

public partial class RampHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.坡道lElementTypeHandler _registry;

    private void UnregisterRampHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterRampHandler();
        }
    }

    /// <summary>
    /// Dispose(true) does the unregistering; GC.SuppressFinalize afterwards tells the runtime not
    /// to finalize this object.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
