/*
 * Declares the empty 墙垛ElementTypeHandler and WallPierHandlerRelease, whose Dispose removes the
 * handler registered for _argType from HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //墙垛
    public class 墙垛ElementTypeHandler : ElementHandler
    {
    }
}

public partial class WallPierHandlerRelease : System.IDisposable
{
    /// <summary>
    /// Must hold the key the handler was registered under before Dispose runs, since it is the only
    /// value passed to UnregisterHandler.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.墙垛ElementTypeHandler _registry;

    private void UnregisterWallPierHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterWallPierHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
