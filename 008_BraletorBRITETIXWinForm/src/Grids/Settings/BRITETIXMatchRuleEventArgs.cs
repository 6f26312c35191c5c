/*
 * Event data holding one GSPDBGridRule, set once in the constructor and read-only to handlers
 * afterwards.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 匹配规则的消息参数
    /// </summary>
    public class BRITETIXMatchRuleEventArgs:EventArgs
    {
        public GSPDBGridRule Rule { get; private set; }

        public BRITETIXMatchRuleEventArgs(GSPDBGridRule rule)
        {
            Rule = rule;
        }
    }
}
