/*
 * Creates a 墙裙ElementTypeHandler tagged with argType, keeps it in _registry and _argType, and
 * registers it with the HandlerRegistry singleton under argType; when the registry refuses, a
 * warning box appears, and exceptions are logged, not propagated.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

public partial class WallSkirtHandlerHolder : IDisposable
{
    public WallSkirtHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            CALMELIOExporterForRevit.墙裙ElementTypeHandler handler = new 墙裙ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // A false return only warns the user; nothing is thrown, and the handler stays
            // referenced by _registry.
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
