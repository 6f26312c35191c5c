/*
 * Event data carrying the sequence of column settings affected, fixed at construction; the
 * sequence is stored as given and not copied here.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 列在界面改变的消息参数
    /// </summary>
    public class ColRefreshedEventArgs:EventArgs
    {
        public IEnumerable<GSPDBColSetting> Cols { get; private set; }
        public ColRefreshedEventArgs(IEnumerable<GSPDBColSetting> cols)
        {
            Cols = cols;
        }
    }
}
