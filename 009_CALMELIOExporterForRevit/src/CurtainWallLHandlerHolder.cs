/*
 * Creates a 幕墙lElementTypeHandler, stamps it with argType, keeps it in _registry and _argType,
 * then hands it to the HandlerRegistry singleton under that key; if registration is refused a
 * warning appears, and any exception is logged, not thrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class CurtainWallLHandlerHolder: IDisposable
{
    public CurtainWallLHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.幕墙lElementTypeHandler handler = new 幕墙lElementTypeHandler();
            _registry = handler;
            // ElementType is set before RegisterHandler, so the registry receives a handler that
            // already carries argType.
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
