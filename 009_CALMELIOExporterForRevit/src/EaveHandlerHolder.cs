/*
 * Creates a 挑檐ElementTypeHandler, sets its ElementType to argType, keeps it in _registry and
 * _argType, and registers it with the HandlerRegistry singleton; a refused registration raises a
 * warning box, and thrown exceptions are logged and swallowed.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class EaveHandlerHolder: IDisposable
{
    public EaveHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.挑檐ElementTypeHandler handler = new 挑檐ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // A false return only warns the user; no exception is raised and the handler remains
            // in _registry.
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
