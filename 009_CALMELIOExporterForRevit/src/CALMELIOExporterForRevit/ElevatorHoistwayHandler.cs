/*
 * Declares the empty 楼梯井ElementTypeHandler and StairWellHandlerRelease, which unregisters the
 * handler for _argType from HandlerRegistry.Instance on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //楼梯井
    public class 楼梯井ElementTypeHandler : ElementHandler
    {
    }
}

public partial class StairWellHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.楼梯井ElementTypeHandler _registry;

    private void UnregisterStairWellHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Passing false, as the standard dispose pattern does from a finalizer, skips unregistering;
    /// only true removes the registry entry.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStairWellHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
