/*
 * Gives the vertical alignment choices; vaAuto is 0, so an unset field holds it.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXVertAlignment
    {
        vaAuto,
        vaTopJustify,
        vaBottomJustify,
        vaCenter
    }
}
