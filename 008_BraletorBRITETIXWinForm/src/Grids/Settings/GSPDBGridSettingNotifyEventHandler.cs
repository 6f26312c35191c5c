/*
 * Delegate shaped like EventHandler: a sender and plain EventArgs.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public delegate void GSPDBGridSettingNotifyEventHandler(object sender, EventArgs e);
}
