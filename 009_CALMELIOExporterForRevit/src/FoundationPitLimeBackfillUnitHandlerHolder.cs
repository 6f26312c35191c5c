/*
 * Makes a 基坑灰土回填单元ElementTypeHandler tagged with argType, records it in _registry and _argType,
 * and registers it in HandlerRegistry.Instance under argType; a false result from the registry
 * triggers a warning, and exceptions are written to logs instead of escaping.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationPitLimeBackfillUnitHandlerHolder: IDisposable
{
    public FoundationPitLimeBackfillUnitHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基坑灰土回填单元ElementTypeHandler handler = new 基坑灰土回填单元ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // The code treats a false return as a repeated registration; it only warns, so
            // construction carries on with the handler kept in _registry.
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
