/*
 * Instantiates a 预埋件ElementTypeHandler, tags it with argType, stores it in _registry and _argType,
 * and adds it to the HandlerRegistry singleton under argType; if the registry refuses, a warning
 * is shown, and exceptions are logged rather than rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class EmbeddedPartHandlerHolder: IDisposable
{
    public EmbeddedPartHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.预埋件ElementTypeHandler handler = new 预埋件ElementTypeHandler();
            _registry = handler;
            // Tagging happens before registration so the handler passed to RegisterHandler already
            // reports argType.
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
