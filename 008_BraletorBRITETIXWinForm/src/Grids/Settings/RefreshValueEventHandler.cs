/*
 * Declares the void callback signature that takes RefreshValueEventArgs.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using Braletor.BRITETIX.Core;

    public delegate void RefreshValueEventHandler(object sender, RefreshValueEventArgs e);
}
