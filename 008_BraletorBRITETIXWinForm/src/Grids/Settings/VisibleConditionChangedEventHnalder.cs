/*
 * Declares the void callback signature that takes VisibleConditionChangedEventArgs.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public delegate void VisibleConditionChangedEventHnalder(object sender, VisibleConditionChangedEventArgs e);
}
