/*
 * Declares 筏板基础ElementTypeHandler, a LayerBasedElementHandler subclass with no members of its own,
 * and RaftFoundationHandlerRelease, whose Dispose unregisters the handler for _argType from
 * HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //筏板基础
    public class 筏板基础ElementTypeHandler : LayerBasedElementHandler
    {
    }
}

public partial class RaftFoundationHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    /// <summary>
    /// Typed to the raft handler but not read when unregistering.
    /// </summary>
    protected CALMELIOExporterForRevit.筏板基础ElementTypeHandler _registry;

    private void UnregisterRaftFoundationHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterRaftFoundationHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
