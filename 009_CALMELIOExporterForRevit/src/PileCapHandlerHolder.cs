/*
 * Creates a 桩承台单元ElementTypeHandler, tags it with argType, keeps it in _registry and _argType, and
 * adds it to HandlerRegistry.Instance under argType; a refused registration pops up a warning, and
 * exceptions are logged, not propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class PileCapHandlerHolder : IDisposable
{
    public PileCapHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.桩承台单元ElementTypeHandler handler = new 桩承台单元ElementTypeHandler();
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
            // The log line pairs the exception message with argType, separated by a comma, so each
            // failure can be traced to its element type.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
