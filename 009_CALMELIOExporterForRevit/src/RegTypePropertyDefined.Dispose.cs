/*
 * Nine IDisposable registration classes, one for each handler type from CALMELIOExporterForRevit,
 * remove an entry from the shared HandlerRegistry.Instance when disposed. The key they remove is
 * each class's _argType field, and the _registry field sets which handler type the class is paired
 * with. Dispose() calls Dispose(true), which does the unregistering, and then suppresses
 * finalization. A call to Dispose(false) removes nothing.
 */
using System;
using GeoPool;
using CALMELIOExporterForRevit;


using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

    public partial class WallHandlerRegistration : IDisposable
    {
		/// <summary>
		/// Key passed to UnregisterHandler on disposal. If nothing assigns it, it holds the enum's
		/// default value, zero.
		/// </summary>
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.墙ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Only the true branch touches the registry, so a finalizer-style call with false leaves
		/// the registry entry in place.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        /// <summary>
        /// Nothing records an earlier disposal, so each call sends another UnregisterHandler for
        /// the same key.
        /// </summary>
        public void Dispose() {
			Dispose(true);
			// Runs after Dispose(true), so the runtime skips any finalizer for this object once
			// the entry is gone.
			GC.SuppressFinalize(this);
        }

    }

    public partial class CastInPlaceSlabHandlerRegistration : IDisposable
    {
		/// <summary>
		/// Plays the same role as in WallHandlerRegistration: it is the value removed from
		/// HandlerRegistry.Instance when this object is disposed.
		/// </summary>
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.现浇板ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Protected virtual, so a subclass can override it. An override that skips this base call
		/// leaves the entry registered.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class PrecastSlabHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.预制板ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        /// <summary>
        /// Disposing twice repeats the unregister call. What happens then is up to HandlerRegistry.
        /// </summary>
        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class SpiralSlabHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.螺旋板ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Unregisters _argType from the singleton registry. The handler in _registry is not
		/// disposed or cleared here.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class SlabOpeningHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.板洞ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// The flag separates explicit disposal (true) from finalization (false). Only the explicit
		/// path changes shared registry state.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class ColumnCapHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.柱帽ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// With true, the key removed is whatever _argType holds at this moment, so changing it
		/// earlier changes which entry goes.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class SlabStripHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.板带ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Same as the other registrations: true removes _argType from the registry, and false does
		/// nothing.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class CastHoleCoreFormHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.成孔芯模ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Registry removal happens here and not in Dispose(), so subclasses overriding this method
		/// still run it through the base call.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }

    public partial class WallOpeningHandlerRegistration : IDisposable
    {
		protected ElementTypeEnum _argType;
		protected CALMELIOExporterForRevit.墙洞ElementHandler _registry;

		private void Unregister(){
            HandlerRegistry.Instance.UnregisterHandler(_argType);
		}

		/// <summary>
		/// Removes the wall-opening entry keyed by _argType when called with true.
		/// </summary>
		protected virtual void Dispose(Boolean _enumDisposeFlag) {
			if (_enumDisposeFlag)
            {
                HandlerRegistry.Instance.UnregisterHandler(_argType);
            }
		}

        /// <summary>
        /// Calling this is the only shown path that passes true, so the entry is removed only on
        /// explicit disposal.
        /// </summary>
        public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

    }
