/*
 * Event data holding one GSPDBGridRule, assigned once in the constructor and read-only to handlers
 * afterwards.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 规则在界面改变的的消息参数
    /// </summary>
    public class RuleRefreshedEventArgs:EventArgs
    {
        public GSPDBGridRule Rule { get; private set; }
        public RuleRefreshedEventArgs(GSPDBGridRule rule)
        {
            Rule = rule;
        }
    }
}
