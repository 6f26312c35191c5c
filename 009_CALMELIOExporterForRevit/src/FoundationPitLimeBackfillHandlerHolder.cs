/*
 * Creates a 基坑灰土回填ElementTypeHandler, stamps it with argType, keeps it in _registry and _argType,
 * and registers it with the HandlerRegistry singleton under argType; when registration is refused
 * a warning box appears, and exceptions are logged rather than propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationPitLimeBackfillHandlerHolder : IDisposable
{
    public FoundationPitLimeBackfillHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基坑灰土回填ElementTypeHandler handler = new 基坑灰土回填ElementTypeHandler();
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
            // Each log entry joins the exception message and argType with a comma, tying the
            // failure to the element type whose handler was being set up.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
