/*
 * Declares the void callback signature that takes BRITETIXGetGridRecordVarValueEventArgs.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using Braletor.BRITETIX.Core;

    public delegate void BRITETIXGetGridRecordVarValueEventHandler(object sender, BRITETIXGetGridRecordVarValueEventArgs e);
}
