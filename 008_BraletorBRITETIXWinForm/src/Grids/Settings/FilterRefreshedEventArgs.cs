/*
 * Event data holding one GSPDBFilterCell, set once in the constructor and read-only to handlers
 * afterwards.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 筛选规则在界面改变的消息参数
    /// </summary>
    public class FilterRefreshedEventArgs:EventArgs
    {
        public GSPDBFilterCell Cell { get; private set; }
        public FilterRefreshedEventArgs(GSPDBFilterCell cell)
        {
            Cell = cell;
        }
    }
}
