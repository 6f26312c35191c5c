/*
 * Declares the empty 雨蓬lElementTypeHandler and CanopyHandlerRelease, whose Dispose unregisters the
 * handler stored under _argType in HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //雨蓬
    public class 雨蓬lElementTypeHandler : ElementHandler
    {
    }
}

public partial class CanopyHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    /// <summary>
    /// Not consulted when unregistering; only _argType selects the entry removed.
    /// </summary>
    protected CALMELIOExporterForRevit.雨蓬lElementTypeHandler _registry;

    private void UnregisterCanopyHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterCanopyHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
