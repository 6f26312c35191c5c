/*
 * Declares the empty 桩承台ElementTypeHandler and PileCapHandlerRelease, an IDisposable whose Dispose
 * removes the handler for _argType from HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //桩承台
    public class 桩承台ElementTypeHandler : ElementHandler
    {
    }
}

public partial class PileCapHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.桩承台ElementTypeHandler _registry;

    private void UnregisterPileCapHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Only a true argument unregisters; false leaves the registry as it is.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterPileCapHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
