/*
 * Keeps a GeoPool element type and a handler reference. Disposing calls UnregisterHandler on the
 * shared HandlerRegistry singleton for that type.
 */
using System;
using System.Runtime.InteropServices;

public partial class ApronHandlerRegistrar : global::System.IDisposable
{
	protected global::GeoPool.ElementTypeEnum _argType;
	protected global::CALMELIOExporterForRevit.散水ElementTypeHandler _registry;
	private void UnregisterSprinklerHandler()
	{
		global::CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
	}
	/// <summary>
	/// With disposing false nothing is unregistered; only the public Dispose passes true.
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
