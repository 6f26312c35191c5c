/*
 * Holds a GeoPool element type and a handler field; disposal drops the registry's handler for that
 * type via HandlerRegistry.Instance.
 */
using System;
using System.Runtime.InteropServices;

public partial class TerrainHandlerHolder : global::System.IDisposable
{
	protected global::GeoPool.ElementTypeEnum _argType;
	protected global::CALMELIOExporterForRevit.地形ElementTypeHandler _registry;
	private void UnregisterTerrainHandler()
	{
		global::CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
	}
	/// <summary>
	/// Unregistering happens only when disposing is true, as passed by the public Dispose.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
			global::CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
	}
	public void Dispose()
	{
		Dispose(true);
		global::System.GC.SuppressFinalize(this);
	}
}
