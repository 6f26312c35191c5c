/*
 * An empty ElementHandler subclass and a disposable holder whose Dispose removes the handler
 * stored under _argType from the shared HandlerRegistry.
 */
using System;

using Autodesk.Revit.DB;
using RevitAPI = Autodesk.Revit;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    public class 墙裙ElementTypeHandler : ElementHandler
    {
    }
}

public partial class WallSkirtHandlerHolder : IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.墙裙ElementTypeHandler _registry;

    private void UnregisterElementType()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// The disposing flag decides everything here: true unregisters, false leaves the registration
    /// in place.
    /// </summary>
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
