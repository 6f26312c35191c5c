/*
 * Builds a 飘窗ElementTypeHandler tagged with argType, stores it in _registry and _argType, and
 * registers it with the HandlerRegistry singleton under argType; a refused registration shows a
 * warning, and exceptions are logged rather than rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class BayWindowHandlerHolder : IDisposable
{
    public BayWindowHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.飘窗ElementTypeHandler handler = new 飘窗ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
                 _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // A false return from RegisterHandler only raises a warning box, so construction
            // continues and _registry still holds the handler.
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
