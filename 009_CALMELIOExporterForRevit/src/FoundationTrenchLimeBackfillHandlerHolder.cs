/*
 * Creates a 基槽灰土回填ElementTypeHandler for argType, keeps it in _registry and _argType, and
 * registers it with the shared HandlerRegistry under that key; if the registry returns false a
 * warning box is shown, and exceptions are logged, never rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationTrenchLimeBackfillHandlerHolder: IDisposable
{
    public FoundationTrenchLimeBackfillHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基槽灰土回填ElementTypeHandler handler = new 基槽灰土回填ElementTypeHandler();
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
            // No exception leaves the constructor; a failure in creation, tagging or registration
            // is only recorded in debug output and FileLog, so the holder object still exists.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
