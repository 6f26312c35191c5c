/*
 * Declares the empty 基础梁ElementTypeHandler and FoundationBeamTypeHandlerRegistration, whose
 * Dispose removes the HandlerRegistry.Instance entry for _argType.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //基础梁
    public class 基础梁ElementTypeHandler : ElementHandler
    {
    }
}

public partial class FoundationBeamTypeHandlerRegistration : System.IDisposable
{
    /// <summary>
    /// The enum key handed to UnregisterHandler; if nothing assigns it, the enum's default value is
    /// what gets unregistered.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.基础梁ElementTypeHandler _registry;

    private void UnregisterFoundationBeamHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterFoundationBeamHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
