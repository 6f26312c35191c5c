/*
 * Returns bool, and with several subscribers only the last handler's result comes back.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using Braletor.BRITETIX.Core;

    public delegate bool BRITETIXMatchRuleEventHandler(object sender, BRITETIXMatchRuleEventArgs e);
}
