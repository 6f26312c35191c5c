/*
 * Builds a 基坑土方ElementTypeHandler for argType, stores it in _registry and _argType, and registers
 * it with the shared HandlerRegistry instance under that key; a refused registration shows a
 * warning, and exceptions are logged to debug output and FileLog, not rethrown.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationPitEarthworkHandlerHolder : IDisposable
{
    public FoundationPitEarthworkHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基坑土方ElementTypeHandler handler = new 基坑土方ElementTypeHandler();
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
            // Swallowing the exception keeps construction from failing; fields assigned before the
            // throw keep their values, so _registry may be set without the handler being
            // registered.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
