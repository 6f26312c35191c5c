/*
 * Gives the horizontal alignment choices; haAuto is 0, so an unset field holds it.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXHorzAlignment
    {
        haAuto,
        haLeftJustify,
        haRightJustify,
        haCenter
    }
}
