/*
 * Makes a 后浇带lElementTypeHandler tagged with argType, records it in _registry and _argType, and
 * registers it with the HandlerRegistry singleton under argType; if registration is refused a
 * warning appears, and exceptions go to debug output and FileLog.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class PourStripLHandlerHolder: IDisposable
{
    public PourStripLHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.后浇带lElementTypeHandler handler = new 后浇带lElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // A false return only shows a warning box; the constructor continues and _registry
            // still references the handler.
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
