/*
 * Makes a 大开挖土方ElementTypeHandler for argType, records it in _registry and _argType, and registers
 * it with the shared HandlerRegistry under that key; a false return shows a warning, and
 * exceptions are written to debug output and FileLog instead of escaping.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class LargePitEarthworkHandlerHolder : IDisposable
{
    public LargePitEarthworkHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.大开挖土方ElementTypeHandler handler = new 大开挖土方ElementTypeHandler();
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
            // Catching every exception keeps construction from failing, but fields set before the
            // throw stay as they are, so _registry may hold an unregistered handler.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
