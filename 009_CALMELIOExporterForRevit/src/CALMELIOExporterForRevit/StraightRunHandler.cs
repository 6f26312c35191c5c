/*
 * Declares the empty 直形梯段ElementTypeHandler and StraightStairHandlerRelease, which unregisters the
 * handler keyed by _argType when Dispose is called.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //直形梯段
    public class 直形梯段ElementTypeHandler : ElementHandler
    {
    }
}

public partial class StraightStairHandlerRelease : System.IDisposable
{
    /// <summary>
    /// Whatever this holds at Dispose time is the key removed from HandlerRegistry.Instance.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.直形梯段ElementTypeHandler _registry;

    private void UnregisterStraightStairHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStraightStairHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
