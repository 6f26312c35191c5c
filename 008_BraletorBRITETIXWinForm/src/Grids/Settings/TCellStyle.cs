/*
 * Lists three cell style modes; csFixed is 0, so an unset field holds it.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum TCellStyle
    {
        csFixed,
        csAutoWrap,
        csAutoStretch
    }
}
