/*
 * Declares the empty 壁龛ElementTypeHandler and NicheHandlerRelease, an IDisposable that removes the
 * _argType entry from HandlerRegistry.Instance when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //壁凹
    public class 壁龛ElementTypeHandler : ElementHandler
    {
    }
}

public partial class NicheHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.壁龛ElementTypeHandler _registry;

    private void UnregisterNicheHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Only the true branch unregisters, so an override that skips the base call also skips
    /// unregistering.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterNicheHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
