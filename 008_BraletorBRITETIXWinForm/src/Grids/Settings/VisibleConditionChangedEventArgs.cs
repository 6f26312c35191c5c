/*
 * Event data wrapping one GSPDBGridSettingParser, set once in the constructor, such as the
 * visibility condition parser a record field setting compiles.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 条件改变的消息参数
    /// </summary>
    public class VisibleConditionChangedEventArgs:EventArgs
    {
        public GSPDBGridSettingParser Parser { get; private set; }
        public VisibleConditionChangedEventArgs(GSPDBGridSettingParser parser)
        {
            Parser = parser;
        }
    }
}
