using System.Drawing;

namespace Braletor.BRITETIX.WinForm.Properties
{
    /// <summary>
    /// The pictures of the message boxes (MsgBox): the system's information, error and warning
    /// icons.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap info
        {
            get { return SystemIcons.Information.ToBitmap(); }
        }

        internal static Bitmap error
        {
            get { return SystemIcons.Error.ToBitmap(); }
        }

        internal static Bitmap warning
        {
            get { return SystemIcons.Warning.ToBitmap(); }
        }
    }
}
