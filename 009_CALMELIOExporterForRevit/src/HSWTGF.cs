/*
 * Each constructor here creates one element handler, tags it with the element type it was given
 * and keeps both the handler and the type on the registrar. It then hands the handler to the
 * shared HandlerRegistry singleton under that type. A false result from registration raises a
 * modal warning, and construction goes on. An exception from any step is caught and written to the
 * debug output and the file log, so none of these constructors lets an exception escape. The
 * classes differ only in which handler type they create.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Diagnostics;
using CALMELIOExporterUtil;
using CALMELIOExporterForRevit;
using GeoPool;


public partial class WaterPipeElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a WaterPipeElementHandler under argType. The registrar keeps the handler and the
    /// type whether or not the registry accepts them.
    /// </summary>
    public WaterPipeElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            WaterPipeElementHandler handler = new WaterPipeElementHandler();
            // _registry is assigned before ElementType is set. If the setter throws, _registry
            // already holds the untagged handler, while _argType keeps the value it had before.
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // The handler is tagged with argType before this call, so the registry never receives
            // it without its type. The returned flag is the only sign of whether the type was
            // accepted.
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                // The box is modal, so the constructor waits until the user dismisses it.
                // MessageBoxOptions.DefaultDesktopOnly shows it on the active desktop even though
                // no owner window is passed.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            // The log line is the message and the type joined by a comma. For example, an
            // exception message "Boom" with a type value named Pipe gives "Boom,Pipe", because
            // string.Format writes a defined enum member by its name.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class ValveElementRegistrar : IDisposable
{
    /// <summary>
    /// Follows the same steps with a ValveElementHandler. A rejected registration still leaves that
    /// handler stored in _registry.
    /// </summary>
    public ValveElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            ValveElementHandler handler = new ValveElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // Only a false return triggers the warning below. A duplicate type that the registry
            // accepts produces no message.
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
// 管配件
public partial class PipeAttachmentElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates and registers a PipeAttachmentElementHandler for argType. Warnings and logging
    /// follow the same rules as in the registrars above.
    /// </summary>
    public PipeAttachmentElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            PipeAttachmentElementHandler handler = new PipeAttachmentElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Debug.WriteLine only has an effect in builds where the DEBUG symbol is defined, so
            // the file log is the record that remains in every build.
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class FixtureElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a FixtureElementHandler under the given type. Registration failure does not stop
    /// the object from being constructed.
    /// </summary>
    public FixtureElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            FixtureElementHandler handler = new FixtureElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // This also catches a throw inside the FixtureElementHandler constructor. In that case
            // neither _registry nor _argType is assigned in this constructor.
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class PipeDeviceElementRegistrar : IDisposable
{
    /// <summary>
    /// Same sequence for a PipeDeviceElementHandler: create it, tag it, store it, register it, and
    /// warn on a false result.
    /// </summary>
    public PipeDeviceElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            PipeDeviceElementHandler handler = new PipeDeviceElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class WaterPipeLinkElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a WaterPipeLinkElementHandler. Passing a type that some other registrar already
    /// registered reaches the warning branch only if the registry reports false for it.
    /// </summary>
    public WaterPipeLinkElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            WaterPipeLinkElementHandler handler = new WaterPipeLinkElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class WaterOtherEntsElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a WaterOtherEntsElementHandler and registers it under argType. The handler and type
    /// stay on this registrar even when the warning is shown.
    /// </summary>
    public WaterOtherEntsElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            WaterOtherEntsElementHandler handler = new WaterOtherEntsElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class HeatingPipeElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a HeatingPipesElementHandler, whose name differs from the registrar's by the plural,
    /// and registers it under argType.
    /// </summary>
    public HeatingPipeElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            HeatingPipesElementHandler handler = new HeatingPipesElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
//暖通管道部分
public partial class HeatingValveElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a HeatingValveElementHandler for the given type, with the same warning and logging
    /// behaviour as the registrars above.
    /// </summary>
    public HeatingValveElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            HeatingValveElementHandler handler = new HeatingValveElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class HeatingPipeAttachmentElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates and registers a HeatingPipeAttachmentElementHandler. As with every registrar here,
    /// the outcome shows only through the warning box or the log and never as an exception.
    /// </summary>
    public HeatingPipeAttachmentElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            HeatingPipeAttachmentElementHandler handler = new HeatingPipeAttachmentElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
