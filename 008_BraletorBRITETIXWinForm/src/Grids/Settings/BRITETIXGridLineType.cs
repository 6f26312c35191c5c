/*
 * Names grid line positions, from gwtNone at 0 through gwtAll at 9, and serialized data keeps
 * those numbers.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXGridLineType
    {
        gwtNone,
        gwtLeft,
        gwtRight,
        gwtTop,
        gwtBottom,
        gwtDiagonal,
        gwtAntiDiagonal,
        gwtInner,
        gwtOutner,
        gwtAll
    }
}
