/*
 * Declares the empty 垫层ElementTypeHandler and BeddingLayerRegistrar, an IDisposable whose Dispose
 * removes the HandlerRegistry entry for _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //垫层
    public class 垫层ElementTypeHandler : ElementHandler
    {
    }
}

public partial class BeddingLayerRegistrar : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.垫层ElementTypeHandler _registry;

    private void UnregisterCushionLayerHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// Virtual, so subclasses can override it; only the disposing branch reaches
    /// UnregisterCushionLayerHandler, and a false argument leaves the registry untouched.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterCushionLayerHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
