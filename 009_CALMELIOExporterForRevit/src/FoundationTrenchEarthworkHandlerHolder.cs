/*
 * Builds a 基槽土方ElementTypeHandler, assigns argType as its ElementType, stores it in _registry and
 * _argType, then registers it with the HandlerRegistry singleton; a rejected registration raises a
 * warning, and any exception is logged and swallowed.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class FoundationTrenchEarthworkHandlerHolder : IDisposable
{
    public FoundationTrenchEarthworkHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.基槽土方ElementTypeHandler handler = new 基槽土方ElementTypeHandler();
            _registry = handler;
            // ElementType must be assigned before RegisterHandler, because the registry receives
            // the handler object as it is at that moment.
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
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
