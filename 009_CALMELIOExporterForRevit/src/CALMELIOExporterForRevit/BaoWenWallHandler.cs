/*
 * Declares the empty 保温墙lElementTypeHandler, which keeps ElementHandler's behavior as is, and
 * InsulatedWallHandlerRelease, whose Dispose unregisters the HandlerRegistry entry keyed by
 * _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //保温墙
    public class 保温墙lElementTypeHandler : ElementHandler
    {
    }
}

public partial class InsulatedWallHandlerRelease : System.IDisposable
{
    /// <summary>
    /// Key for unregistration; if it is left unassigned, its default enum value is what Dispose
    /// passes on.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.保温墙lElementTypeHandler _registry;

    private void UnregisterInsulatedWallHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterInsulatedWallHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
