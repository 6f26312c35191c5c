/*
 * Pairs the empty 栏板ElementTypeHandler with ParapetHandlerRelease. The public Dispose of
 * ParapetHandlerRelease runs Dispose(true) to unregister the _argType handler, then suppresses
 * finalization.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //栏板
    public class 栏板ElementTypeHandler : ElementHandler
    {
    }
}

public partial class ParapetHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    /// <summary>
    /// Held alongside _argType but not used when unregistering; the key alone decides what is
    /// removed.
    /// </summary>
    protected CALMELIOExporterForRevit.栏板ElementTypeHandler _registry;

    private void UnregisterParapetHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterParapetHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
