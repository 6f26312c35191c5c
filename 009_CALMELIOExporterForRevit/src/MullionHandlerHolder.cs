/*
 * Instantiates a 竖挺ElementTypeHandler, assigns argType as its ElementType, stores it in _registry
 * and _argType, then registers it with the HandlerRegistry singleton; a refused registration shows
 * a warning, and exceptions are logged and swallowed.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class MullionHandlerHolder: IDisposable
{
    public MullionHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.竖挺ElementTypeHandler handler = new 竖挺ElementTypeHandler();
            _registry = handler;
            // ElementType is set before RegisterHandler, so the registered handler already carries
            // argType when the registry receives it.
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
