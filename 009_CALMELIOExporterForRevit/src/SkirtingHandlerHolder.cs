/*
 * Instantiates a 踢脚ElementTypeHandler, stamps it with argType, stores it in _registry and
 * _argType, and registers it with the HandlerRegistry singleton under argType; a refused
 * registration shows a warning box, and exceptions are logged, never rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class SkirtingHandlerHolder : IDisposable
{
    public SkirtingHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.踢脚ElementTypeHandler handler = new 踢脚ElementTypeHandler();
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
            // Each entry written to FileLog is the exception message, a comma, then argType,
            // identifying which element type's setup failed.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
