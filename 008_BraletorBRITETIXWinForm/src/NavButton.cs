using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// A button of a record navigator, the sender's argument of ENavClickEventHandler.
    /// </summary>
    public class NavButton : Button
    {
    }
}
