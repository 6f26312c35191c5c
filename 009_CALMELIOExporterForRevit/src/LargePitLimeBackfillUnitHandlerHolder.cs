/*
 * Creates a 大开挖灰土回填单元ElementTypeHandler tagged with argType, keeps it in _registry and _argType,
 * and registers it in HandlerRegistry.Instance under argType; if the registry refuses, a warning
 * box appears, and exceptions are logged to debug output and FileLog.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class LargePitLimeBackfillUnitHandlerHolder : IDisposable
{
    public LargePitLimeBackfillUnitHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.大开挖灰土回填单元ElementTypeHandler handler = new 大开挖灰土回填单元ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // The code treats a false return as a repeated registration; it only warns the user,
            // so the constructor finishes normally with the handler kept in _registry.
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
