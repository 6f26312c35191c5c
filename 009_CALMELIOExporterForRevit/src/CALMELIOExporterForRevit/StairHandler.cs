/*
 * Declares the empty 楼梯ElementTypeHandler and StairHandlerRelease, an IDisposable that removes the
 * HandlerRegistry.Instance entry for _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //楼梯
    public class 楼梯ElementTypeHandler : ElementHandler
    {
    }

}

public partial class StairHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.楼梯ElementTypeHandler _registry;

    private void UnregisterStairHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// The disposing flag gates unregistration: true removes the entry, while false returns without
    /// touching the registry.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStairHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
