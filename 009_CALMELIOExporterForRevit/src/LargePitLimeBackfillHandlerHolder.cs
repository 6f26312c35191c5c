/*
 * Builds a 大开挖灰土回填ElementTypeHandler, stamps it with argType, stores it in _registry and _argType,
 * and registers it with the HandlerRegistry singleton under argType; a refused registration raises
 * a warning, and exceptions are logged rather than rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class LargePitLimeBackfillHandlerHolder : IDisposable
{
    public LargePitLimeBackfillHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.大开挖灰土回填ElementTypeHandler handler = new 大开挖灰土回填ElementTypeHandler();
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
            // Each log entry is the exception message, a comma, and argType, linking the failure
            // to the element type being set up.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
