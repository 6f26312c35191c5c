/*
 * Declares the empty 地沟ElementTypeHandler and TrenchHandlerRelease, an IDisposable that
 * unregisters the _argType handler from HandlerRegistry.Instance.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //地沟
    public class 地沟ElementTypeHandler : ElementHandler
    {
    }
}

public partial class TrenchHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.地沟ElementTypeHandler _registry;

    private void UnregisterTrenchHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Only the disposing path unregisters; a false argument returns without side effects.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterTrenchHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
