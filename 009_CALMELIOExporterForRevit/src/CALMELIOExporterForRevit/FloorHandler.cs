/*
 * Declares two LayerBasedElementHandler subclasses with no members, 楼地面ElementTypeHandler and
 * 天棚ElementTypeHandler, plus FloorHandlerRelease. FloorHandlerRelease unregisters the _argType
 * handler on Dispose, and its field is typed only to 楼地面ElementTypeHandler.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //楼地面
    public class 楼地面ElementTypeHandler : LayerBasedElementHandler
    {
        
    }

    //天棚
    public class 天棚ElementTypeHandler : LayerBasedElementHandler
    {

    }

}

public partial class FloorHandlerRelease : System.IDisposable
{
    /// <summary>
    /// Unregistration is keyed by this value alone, whichever handler class was registered under
    /// it.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.楼地面ElementTypeHandler _registry;

    private void UnregisterFloorHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterFloorHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
