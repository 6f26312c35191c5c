/*
 * Declares the empty 过梁ElementTypeHandler, which inherits all ElementHandler behavior, and
 * LintelHandlerRelease, whose Dispose unregisters the handler for _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //过梁
    public class 过梁ElementTypeHandler : ElementHandler
    {
    }
}

public partial class LintelHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    /// <summary>
    /// Not used by unregistration, which depends on _argType alone.
    /// </summary>
    protected CALMELIOExporterForRevit.过梁ElementTypeHandler _registry;

    private void UnregisterLintelHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterLintelHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
