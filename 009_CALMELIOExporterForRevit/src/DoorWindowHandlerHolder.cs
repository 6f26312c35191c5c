/*
 * Makes a 门联窗ElementTypeHandler for the given argType, records it in _registry and _argType, and
 * registers it in the shared HandlerRegistry instance; a false result shows a warning, while
 * exceptions go to debug output and FileLog instead of escaping.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class DoorWindowHandlerHolder : IDisposable
{
    public DoorWindowHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.门联窗ElementTypeHandler handler = new 门联窗ElementTypeHandler();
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
            // Because the exception is swallowed here, the holder is still constructed even when
            // creating or registering the handler fails.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
