/*
 * Event data holding one GSPDBTitleCell, set once in the constructor and read-only afterwards.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class TitleCellRefreshedEventArgs:EventArgs
    {
        public GSPDBTitleCell Cell { get; private set; }
        public TitleCellRefreshedEventArgs(GSPDBTitleCell cell)
        {
            Cell = cell;
        }
    }
}
