/*
 * Instantiates a 基槽灰土回填单元ElementTypeHandler, tags it with argType, stores it in _registry and
 * _argType, and adds it to HandlerRegistry.Instance under argType; a refused registration produces
 * a warning, while exceptions go to debug output and FileLog.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationTrenchLimeBackfillUnitHandlerHolder : IDisposable
{
    public FoundationTrenchLimeBackfillUnitHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基槽灰土回填单元ElementTypeHandler handler = new 基槽灰土回填单元ElementTypeHandler();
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
            Debug.WriteLine(ex.Message);
            // The file log line is the exception message followed by a comma and argType, so
            // entries from different holders can be told apart by type.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
