/*
 * Builds a 门ElementTypeHandler for the given element type and registers it with the shared
 * HandlerRegistry instance, keeping the handler and the type on this registrar.
 */
using System;
using System.Windows.Forms;
using GeoPool;
using CALMELIOExporterForRevit;

/// <summary>
/// 注册门ElementTypeHandler
/// </summary>
public partial class DoorHandlerRegistrar : IDisposable {
    public DoorHandlerRegistrar(ElementTypeEnum argType) {
        try {
            门ElementTypeHandler handler = new 门ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // A false result only brings up a warning box naming argType; the handler stays in
            // _registry either way.
            bool flag = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if(!flag) {
                MessageBox.Show(
                    string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        } catch(Exception e) {
            // Any exception from the steps above is caught and logged as "message,argType" and is
            // not rethrown, so the constructor still completes.
            System.Diagnostics.Debug.WriteLine(e.Message);
            CALMELIOExporterUtil.FileLog.Instance.WriteLine(string.Format("{0},{1}", e.Message, argType));
        }
    }
}
