/*
 * Builds a 带行窗ElementTypeHandler, sets its ElementType to argType, stores it in _registry and
 * _argType, and registers it with HandlerRegistry.Instance; a refused registration raises a
 * warning, and any exception is logged rather than rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class RibbonWindowHandlerHolder : IDisposable
{
    public RibbonWindowHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.带行窗ElementTypeHandler handler = new 带行窗ElementTypeHandler();
            _registry = handler;
            // Tagging before registration ensures the handler given to RegisterHandler already
            // reports argType as its ElementType.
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
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
