/*
 * Creates one element handler per element-type value and passes it to the shared HandlerRegistry
 * singleton, keyed by that type. All five classes follow the same constructor path: build their
 * own handler kind, keep it in _registry, tag it with argType, then register it. A false result
 * from RegisterHandler is shown to the user in a message box. Any exception is written to the
 * debug output and the file log instead of being thrown, so a finished object may hold no
 * registered handler.
 */
using System;
using System.Diagnostics;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using GeoPool;

#region 弱委托

//管道弱委托
public partial class CableElementRegistration : IDisposable
{
    /// <summary>
    /// Building an instance is what registers the pipe handler; argType is both the handler's tag
    /// and the registry key.
    /// </summary>
    public CableElementRegistration(ElementTypeEnum argType)
    {
        try
        {
            // Each instance creates its own handler, so two registration objects never share one
            // handler object.
            WeakCurrentCablePipeElementHandler handler = new WeakCurrentCablePipeElementHandler();
            this._registry = handler;
            // The tag is set before RegisterHandler runs, so the handler already carries its type
            // when the registry receives it.
            handler.ElementType = argType;
            this._argType = argType;
            // A failed registration comes back as false rather than an exception, and the message
            // text calls it a repeated registration. The handler stays in _registry either way.
            if (false == HandlerRegistry.Instance.RegisterHandler(argType, this._registry))
            {
                // DefaultDesktopOnly shows the box on the active desktop with no owner window, and
                // the constructor waits until the user closes it.
                System.Windows.Forms.MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Nothing is rethrown, so the caller gets an object even when creation or registration
            // failed. The log line pairs the message with the type, which shows which registration
            // broke.
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

//便器弱委托
public partial class UtensilElementRegistration : IDisposable
{
    public UtensilElementRegistration(ElementTypeEnum argType)
    {
        try
        {
            // This follows the pipe registration step for step, with the utensil handler in place
            // of the pipe handler.
            WeakCurrentUtensilElementHandler handler = new WeakCurrentUtensilElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            if (false == HandlerRegistry.Instance.RegisterHandler(argType, this._registry))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

//设备弱委托
public partial class DeviceElementRegistration : IDisposable
{
    public DeviceElementRegistration(ElementTypeEnum argType)
    {
        try
        {
            // This has the same order of create, tag, key and register, using the device handler.
            WeakCurrentDeviceElementHandler handler = new WeakCurrentDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            if (false == HandlerRegistry.Instance.RegisterHandler(argType, this._registry))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

//管道连接件弱委托
public partial class PipeLinkElementRegistration : IDisposable
{
    public PipeLinkElementRegistration(ElementTypeEnum argType)
    {
        try
        {
            // This has the same order of create, tag, key and register, using the pipe-link
            // handler.
            WeakCurrentPipeLinkElementHandler handler = new WeakCurrentPipeLinkElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            if (false == HandlerRegistry.Instance.RegisterHandler(argType, this._registry))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

//四通弱委托
public partial class DistributionElementRegistration : IDisposable
{
    public DistributionElementRegistration(ElementTypeEnum argType)
    {
        try
        {
            // These are the same steps with the distribution handler, whose class name is used as
            // it stands.
            WeakDistributionElementHandler handler = new WeakDistributionElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            if (false == HandlerRegistry.Instance.RegisterHandler(argType, this._registry))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            // A failure here reaches only the debug output and the file log. Only the false-return
            // case shows the user a box.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

#endregion
