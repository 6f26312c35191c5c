/*
 * Registers one handler per element category in the shared HandlerRegistry.Instance, using one
 * registrar type per category and the same constructor sequence in each. Each constructor creates
 * its handler and sets the handler's ElementType to the argType passed in. It stores argType in
 * _argType and then passes the handler to RegisterHandler under that same key. A false result from
 * the registry shows a warning box. An exception raised in the try block is written to the
 * debugger output and to FileLog and is not rethrown. The _registry and _argType fields keep the
 * handler and its type on the instance after construction.
 */
#region Using Directives
using System;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using GeoPool;
using System.Diagnostics;
using System.Windows.Forms;
#endregion
public partial class SwitchDeviceElementRegistrar : IDisposable
{
    /// <summary>
    /// Builds a SwitchDeviceElementHandler and registers it under argType. The caller gets a
    /// constructed registrar even when registration is refused or throws, because both outcomes are
    /// handled inside this constructor and are not passed on.
    /// </summary>
    public SwitchDeviceElementRegistrar(ElementTypeEnum argType)
    {
        try
        {
            _registry = new SwitchDeviceElementHandler();
            // The handler is given its element type before registration, so it already carries
            // argType when RegisterHandler receives it.
            _registry.ElementType = argType;
            _argType = argType;
            bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            // MessageBox.Show is modal, so this constructor blocks until the user clicks OK.
            // DefaultDesktopOnly places the box on the active desktop even though no owner window
            // is passed. The handler stays in _registry whichever way f turns out.
            if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        catch (Exception ex)
        {
            // Exceptions from creating the handler or from registering it end here. The message
            // goes to the debugger output, and FileLog gets it with argType appended: for an enum
            // member named X, the line reads "message,X".
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class DistributionElementRegistrar : IDisposable
{
	/// <summary>
	/// Same sequence with a DistributionElementHandler. The one argType value serves as both the
	/// registry key and the handler's ElementType, so the two always match.
	/// </summary>
	public DistributionElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new DistributionElementHandler();
			_registry.ElementType = argType;
			// _argType is assigned before RegisterHandler runs, so it holds argType even if
			// registration throws. If the handler constructor throws first, neither field is
			// assigned by this constructor.
			_argType = argType;
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Only ex.Message is written, so the exception type and stack trace reach neither the
			// debugger output nor FileLog.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class ElectricalEquipmentElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers an ElectricalEquipmentElementHandler. No result reaches the caller, so the warning
	/// box and the log entries are the only signs of a failed registration.
	/// </summary>
	public ElectricalEquipmentElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new ElectricalEquipmentElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			// f is tested only for false. A true result needs no further step in this constructor.
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Nothing is rethrown after logging, so code that builds this registrar cannot tell
			// from the call alone that registration failed.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class BusPipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a BusPipeElementHandler under argType in HandlerRegistry.Instance, the same
	/// registry object that every registrar in this file writes to.
	/// </summary>
	public BusPipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new BusPipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The bool is the registry's answer for this handler. False leads to the warning on
			// the next line instead of an exception.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The log line is formed by string.Format, with the exception message first and
			// argType after a comma.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}

public partial class LightningProtectionElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a LightningProtectionElementHandler. Each registrar creates its own handler with
	/// new, so two registrars never share one handler object.
	/// </summary>
	public LightningProtectionElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new LightningProtectionElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			// string.Format prints argType by its enum member name, or by its number when the
			// value has no named member.
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class CablePipeLinkElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a CablePipeLinkElementHandler, following the order create, tag, remember,
	/// register.
	/// </summary>
	public CablePipeLinkElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new CablePipeLinkElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// Reordering these steps would change what the registry sees. Registering before
			// setting ElementType would hand over a handler that is not yet tagged with argType.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The catch covers the whole try block, so a failure in any step, from creating the
			// handler to showing the warning box, ends up here.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class ElectricalOtherEntsElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers an ElectricalOtherEntsElementHandler for the given element type. The type is
	/// supplied by the caller, not fixed by this class.
	/// </summary>
	public ElectricalOtherEntsElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new ElectricalOtherEntsElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// Because argType comes from the caller, one registrar class can register its handler
			// kind under any ElementTypeEnum value it is given.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The Debug.WriteLine output appears only when a debug listener is attached.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}

public partial class FireServicePipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireServicePipeElementHandler, following the same construction and failure
	/// handling as the other registrars.
	/// </summary>
	public FireServicePipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireServicePipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The registry receives the handler object that _registry holds, so the registrar
			// keeps a reference to what it registered.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Failures are recorded with argType attached, which tells apart log lines from
			// registrars that share this message format.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireValveElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireValveElementHandler under argType.
	/// </summary>
	public FireValveElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireValveElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// RegisterHandler is the only call here that consults shared state. Every earlier step
			// touches only this instance and its new handler.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// After this line the constructor returns normally, leaving whatever fields were
			// assigned before the failure.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireHydrantElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireHydrantElementHandler under argType, with failures reported and not thrown.
	/// </summary>
	public FireHydrantElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireHydrantElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// Building two registrars with the same argType asks the registry twice for one key,
			// and the result of each request is handled the same way.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// FileLog.Instance is a shared logger, so entries from every registrar go to the same
			// destination.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireSprinklerElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireSprinklerElementHandler, tagging it with argType before it reaches the
	/// registry.
	/// </summary>
	public FireSprinklerElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireSprinklerElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The registry's answer is kept only in the local f and is not stored on the instance.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The log line is written after the debugger line, so a failure while writing debug
			// output would stop the FileLog write.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireAttachmentElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireAttachmentElementHandler using the shared create, tag, store, register
	/// sequence.
	/// </summary>
	public FireAttachmentElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireAttachmentElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// A refusal does not undo the earlier assignments: _registry and _argType keep their
			// values.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The comma in the log format separates the message from the element type. A message
			// that itself contains commas makes that split ambiguous.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireElectPipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireElectPipeElementHandler for the element type passed in.
	/// </summary>
	public FireElectPipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireElectPipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The warning uses Button1 as its default button, and OK is that button, so pressing
			// Enter dismisses it.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Logging happens inside the catch, so a throw from FileLog here would leave this
			// constructor.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireCablePipePipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireCablePipePipeElementHandler. Its class name is used exactly as it stands in
	/// the code.
	/// </summary>
	public FireCablePipePipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireCablePipePipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The handler is registered under argType, the value just stored in both _argType and
			// the handler's ElementType.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// argType is the parameter, not _argType, so it is available for logging even if the
			// failure came before _argType was assigned.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireProtectionElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireProtectionElementHandler under argType.
	/// </summary>
	public FireProtectionElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireProtectionElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The warning title and text are fixed strings plus argType, so duplicate warnings
			// from different registrars differ only in the type name.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The exception is swallowed after this line.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireDeviceElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireDeviceElementHandler, with the same order and handling of a refusal or an
	/// exception.
	/// </summary>
	public FireDeviceElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireDeviceElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The modal box blocks the thread that builds this registrar, so constructing
			// registrars in a loop pauses at each refusal.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The entry pairs the failure message with the element type that was being registered.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FirePipeLinkElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FirePipeLinkElementHandler under argType.
	/// </summary>
	public FirePipeLinkElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FirePipeLinkElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The registry keys handlers by ElementTypeEnum, so the enum value, not the handler
			// class, decides the slot.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The catch does not reset _registry or _argType, so their state after a failure
			// depends on which step threw.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}

public partial class FireDistributionElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireDistributionElementHandler, creating a new handler for each registrar
	/// instance.
	/// </summary>
	public FireDistributionElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireDistributionElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// On a true result the constructor ends without any message.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Entries here follow the same "message,type" layout used throughout this file.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireElectricPipeLinkElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireElectricPipeLinkElementHandler under argType.
	/// </summary>
	public FireElectricPipeLinkElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireElectricPipeLinkElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The handler is passed to the registry directly, with no wrapper or copy made here.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Failures are logged and execution continues, so later registrars can still be
			// constructed.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class FireOtherEntsElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a FireOtherEntsElementHandler for the given element type.
	/// </summary>
	public FireOtherEntsElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new FireOtherEntsElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// A registration attempt is made every time this constructor runs, so each new
			// instance triggers one call to RegisterHandler.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The type name in the entry is the enum value's formatted text.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}

public partial class VentilationPipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentilationPipeElementHandler under argType.
	/// </summary>
	public VentilationPipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentilationPipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// Only the enum value identifies the registration, so two registrar classes given the
			// same argType compete for the same key.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Recording argType alongside the message identifies which registration failed.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentilationWaterPipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentilationWaterPipeElementHandler with the shared construction sequence.
	/// </summary>
	public VentilationWaterPipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentilationWaterPipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The registry call comes last among the assignments, after both fields are set.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The message and argType are joined by one comma with no spaces.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentilationPartsElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentilationPartsElementHandler under argType.
	/// </summary>
	public VentilationPartsElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentilationPartsElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// On a false result the box shows the Asterisk icon with a single OK button.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The catch catches Exception, so every exception type thrown in the try block is
			// absorbed.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentWaterPipePartsElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentWaterPipePartsElementHandler under argType.
	/// </summary>
	public VentWaterPipePartsElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentWaterPipePartsElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The warning text names the element type whose registration returned false.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Because nothing propagates, callers see a successful construction even after this
			// log entry.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentilationDeviceElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentilationDeviceElementHandler for the given element type.
	/// </summary>
	public VentilationDeviceElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentilationDeviceElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The result of this call is the only feedback about registration available inside the
			// constructor.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The same failure is written to two outputs, the debugger stream and the file log.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentPipeLinkElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentPipeLinkElementHandler under argType.
	/// </summary>
	public VentPipeLinkElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentPipeLinkElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The handler's ElementType and the registry key both come from the one parameter, so
			// they match.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The log entry is written after any partial field assignments made in the try block.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class VentilationWaterPipeLinkElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a VentilationWaterPipeLinkElementHandler under argType.
	/// </summary>
	public VentilationWaterPipeLinkElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new VentilationWaterPipeLinkElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// A second registration for an argType already handled is answered by the registry,
			// and this line reacts only to false.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The entry goes to the shared FileLog singleton.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class WindOtherEntsElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a WindOtherEntsElementHandler under argType.
	/// </summary>
	public WindOtherEntsElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new WindOtherEntsElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// The handler becomes reachable through HandlerRegistry.Instance only when this call
			// succeeds without throwing.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// The failure is recorded here and the registrar remains usable as an object.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
public partial class WeakCurrentPipeElementRegistrar : IDisposable
{
	/// <summary>
	/// Registers a WeakCurrentPipeElementHandler, using the same sequence as every other registrar
	/// in this file.
	/// </summary>
	public WeakCurrentPipeElementRegistrar(ElementTypeEnum argType)
	{
		try
		{
			_registry = new WeakCurrentPipeElementHandler();
			_registry.ElementType = argType;
			_argType = argType;
			// Registration is the final step before a possible warning, so the handler is fully
			// set up when the registry receives it.
			bool f = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
			if (!f) MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
			// Logging the type next to the message keeps this registrar's failures apart from
			// those of the others.
			FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
		}
	}
}
