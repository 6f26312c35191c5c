/*
 * Declares the empty 构造柱ElementTypeHandler and StructuralColumnHandlerRelease, which removes the
 * handler stored under _argType in HandlerRegistry.Instance when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //构造柱
    public class 构造柱ElementTypeHandler : ElementHandler
    {
    }
}

public partial class StructuralColumnHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.构造柱ElementTypeHandler _registry;

    private void UnregisterStructuralColumnHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Only disposing == true unregisters; the false path leaves the registry untouched.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStructuralColumnHandler();
        }
    }

    /// <summary>
    /// Public IDisposable entry: unregisters, then suppresses finalization.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
