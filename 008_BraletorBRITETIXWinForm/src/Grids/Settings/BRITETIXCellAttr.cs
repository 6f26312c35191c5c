/*
 * Numbers sixteen cell attributes by position, from gcaFontName as 0 to gcaDataSourceID as 15.
 * Inserting a member renumbers every later one.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    [Serializable]
    public enum BRITETIXCellAttr
    {
        gcaFontName,
        gcaFontSize,
        gcaIsBold,
        gcaIsItalic,
        gcaIsUnderLine,
        gcaForeColor,
        gcaBackColor,
        gcaHorzAlignment,
        gcaVertAlignment,
        gcaLeftLineWidth,
        gcaTopLineWidth,
        gcaRightLineWidth,
        gcaBottomLineWidth,
        gcaDiagonalWidth,
        gcaAntiDiagonalWidth,
        gcaDataSourceID
    }
}
