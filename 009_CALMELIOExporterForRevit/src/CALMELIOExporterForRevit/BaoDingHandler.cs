/*
 * Declares 压顶ElementTypeHandler, an ElementHandler subclass that adds nothing, and
 * CopingHandlerRelease. On Dispose, CopingHandlerRelease removes whatever handler
 * HandlerRegistry.Instance holds for _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //压顶
    public class 压顶ElementTypeHandler : ElementHandler
    {
    }
}

public partial class CopingHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.压顶ElementTypeHandler _registry;

    private void UnregisterCopingHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Unregistering happens only when disposing is true; a call with false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterCopingHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
