/*
 * Four cell sizing modes numbered 0 to 3 by position, with cstFixed as 0.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    [Serializable]
    public enum BRITETIXCellSuitType
    {
        cstFixed,
        cstSuitRowHeight,
        cstSuitColWidth,
        cstFitColWidth
    }
}
