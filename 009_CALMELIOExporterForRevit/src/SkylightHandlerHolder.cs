/*
 * Builds a 天窗ElementTypeHandler tagged with argType, saves it in _registry and _argType, and adds
 * it to HandlerRegistry.Instance under argType; if the registry refuses, a warning box appears,
 * and any exception goes to debug output and FileLog.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class SkylightHandlerHolder: IDisposable
{
    public SkylightHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.天窗ElementTypeHandler handler = new 天窗ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // The code treats a false return as a repeated registration; it only warns, so the
            // constructor finishes and _registry keeps the handler.
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
