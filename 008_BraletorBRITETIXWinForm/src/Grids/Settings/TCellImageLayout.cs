/*
 * Sets which side of a cell the image sits on; clImageLeft is 0, so an unset field holds it.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum TCellImageLayout
    {
        clImageLeft,
        clImageRight,
        clImageTop,
        clImageBottom
    }
}
