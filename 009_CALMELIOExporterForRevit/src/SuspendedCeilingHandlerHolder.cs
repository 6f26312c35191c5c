/*
 * Creates a 吊顶ElementTypeHandler, assigns argType as its ElementType, keeps it in _registry and
 * _argType, then registers it with the HandlerRegistry singleton; a refused registration raises a
 * warning, and exceptions are logged rather than propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class SuspendedCeilingHandlerHolder: IDisposable
{
    public SuspendedCeilingHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.吊顶ElementTypeHandler handler = new 吊顶ElementTypeHandler();
            _registry = handler;
            // ElementType is set before RegisterHandler, so the registry receives a handler
            // already tagged with argType.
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
