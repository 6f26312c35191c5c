using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Base form of the library's own windows.
    /// </summary>
    public class BRITETIXForm : Form
    {
    }

    public partial class MsgBox
    {
        /// <summary>
        /// Marks a window that GetFrontEndWindow passes over, such as a dropdown, so message boxes
        /// are not parented to it.
        /// </summary>
        public interface IFontIgnoreWindow
        {
        }
    }
}
