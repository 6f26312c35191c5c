/*
 * Builds a 保温墙单元ElementTypeHandler tagged with argType, saves it in _registry and _argType, and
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

public partial class InsulatedWallHandlerHolder : IDisposable
{
    public InsulatedWallHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.保温墙单元ElementTypeHandler handler = new 保温墙单元ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // A false result only warns the user; nothing is thrown, and _registry still refers to
            // the handler.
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
