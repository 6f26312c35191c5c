/*
 * Declares the empty 柱墩ElementTypeHandler and ColumnPedestalRegistrar, whose Dispose removes the
 * handler registered for _argType from HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //柱墩
    public class 柱墩ElementTypeHandler : ElementHandler
    {
    }
}

public partial class ColumnPedestalRegistrar : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.柱墩ElementTypeHandler _registry;

    private void UnregisterColumnPierHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Unregisters only when disposing is true; with false the call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterColumnPierHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
