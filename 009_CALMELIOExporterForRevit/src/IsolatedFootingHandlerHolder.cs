/*
 * Creates a 独基单元ElementTypeHandler, sets its ElementType to argType, keeps it in _registry and
 * _argType, and registers it with HandlerRegistry.Instance; a refused registration raises a
 * warning box, and any exception is logged, not propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class IsolatedFootingHandlerHolder : IDisposable
{
    public IsolatedFootingHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.独基单元ElementTypeHandler handler = new 独基单元ElementTypeHandler();
            _registry = handler;
            // Tagging before registration means the registry never receives this handler without
            // its ElementType set to argType.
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
