/*
 * Each constructor here builds one element-type handler, sets its ElementType to the given enum
 * value, keeps the handler and the value in fields, and registers the handler with the
 * HandlerRegistry singleton under that value. When RegisterHandler returns false, a warning box
 * naming the value is shown. Any exception is written to debug output and the file log and is not
 * rethrown, so the constructor still returns normally.
 */
using System;
using GeoPool;
using CALMELIOExporterForRevit;

public partial class DoorHandlerHolder : IDisposable
{
    public DoorHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            _registry = new 天棚ElementTypeHandler();
            // The handler gets the same value it is registered under below, so the handler and its
            // registry key match.
            _registry.ElementType = argType;

            _argType = argType;

            // Registration comes after both fields are set, so if it throws, the fields keep their
            // values but the registry does not hold the handler.
            bool isRegisted = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!isRegisted)
            {
                // DefaultDesktopOnly shows the box on the active desktop, and the call blocks
                // until OK is pressed.
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1,
                    System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);

            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Debug.WriteLine(e.Message);
            // The log line is the exception message, a comma, then the enum value that failed.
            CALMELIOExporterUtil.FileLog.Instance.WriteLine(string.Format("{0},{1}",e.Message,argType));
        }
    }
}

public partial class DoorHandlerLease : IDisposable
{
    public DoorHandlerLease(ElementTypeEnum argType)
    {
        try
        {
            // This follows the same steps as DoorHandlerHolder, but with a 门ElementTypeHandler.
            _registry = new 门ElementTypeHandler();
            _registry.ElementType = argType;

            _argType = argType;


            bool isRegisted = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!isRegisted)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1,
                    System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);

            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Debug.WriteLine(e.Message);
            CALMELIOExporterUtil.FileLog.Instance.WriteLine(string.Format("{0},{1}", e.Message, argType));


        }
    }
}

public partial class WindowHandlerHolder : IDisposable
{
    public WindowHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            // The same sequence again, this time with a 窗ElementTypeHandler; the three
            // constructors differ only in the handler class they create.
            _registry = new 窗ElementTypeHandler();
            _registry.ElementType = argType;

            _argType = argType;


            bool isRegisted = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!isRegisted)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1,
                    System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);

            }
        }
        catch (Exception e)
        {
            System.Diagnostics.Debug.WriteLine(e.Message);
            // As above, the caller gets no exception, so this log line is the only record of the
            // failure.
            CALMELIOExporterUtil.FileLog.Instance.WriteLine(string.Format("{0},{1}", e.Message, argType));
        }
    }
}
