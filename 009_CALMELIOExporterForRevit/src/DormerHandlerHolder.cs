/*
 * Builds a 老虎窗ElementTypeHandler tagged with argType, saves it in _registry and _argType, and
 * registers it with HandlerRegistry.Instance under argType; a rejected registration pops up a
 * warning, and exceptions are logged, never propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class DormerHandlerHolder : IDisposable
{
    public DormerHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.老虎窗ElementTypeHandler handler = new 老虎窗ElementTypeHandler();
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
            Debug.WriteLine(ex.Message);
            // The logged line is the exception message, a comma, then argType, so each failure can
            // be traced to its element type.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
