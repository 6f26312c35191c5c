/*
 * Declares an empty ElementHandler subclass and a disposable lease class; disposing the lease
 * unregisters the handler kept under _argType in the shared HandlerRegistry.
 */
using System;

using RevitAPI = Autodesk.Revit;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    public class 门ElementTypeHandler : ElementHandler
    {
    }
}

public partial class DoorHandlerLease : IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.门ElementTypeHandler _registry;

    /// <summary>
    /// Uses the value _argType has when disposal happens as the registry key.
    /// </summary>
    private void UnregisterElementType()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterElementType();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
