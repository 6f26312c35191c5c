/*
 * Declares the empty 连梁ElementHandler plus two disposable holders: BeamHandlerRegistration, typed
 * to 梁ElementHandler, and CoupledBeamHandlerRegistration, typed to 连梁ElementHandler. Each one
 * removes the HandlerRegistry.Instance entry for its _argType when disposed.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    /// <summary>
    /// Adds no members, so it behaves exactly as ElementHandler.
    /// </summary>
    public class 连梁ElementHandler : ElementHandler
    {
    }
}

public partial class BeamHandlerRegistration : System.IDisposable
{
    /// <summary>
    /// The only key passed to UnregisterHandler; if it is never assigned, the enum's default value
    /// is what gets removed.
    /// </summary>
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.梁ElementHandler _registry;

    private void UnregisterBeamHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterBeamHandler();
        }
    }

    /// <summary>
    /// Public entry: Dispose(true) unregisters, then GC.SuppressFinalize tells the runtime not to
    /// finalize this object.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Same release pattern as BeamHandlerRegistration, keyed only by _argType; _registry plays no part in
/// unregistering.
/// </summary>
public partial class CoupledBeamHandlerRegistration : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.连梁ElementHandler _registry;

    private void UnregisterCouplingBeamHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterCouplingBeamHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
