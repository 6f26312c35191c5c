/*
 * Declares the empty 柱ElementHandler and ColumnHandlerRegistration, which removes the
 * HandlerRegistry.Instance entry for _argType when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //柱
    public class 柱ElementHandler : ElementHandler
    {
    }
}

public partial class ColumnHandlerRegistration : System.IDisposable
{
    /// <summary>
    /// The registry key; if it was never set, Dispose unregisters the enum's default value.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.柱ElementHandler _registry;

    private void UnregisterColumnHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterColumnHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
