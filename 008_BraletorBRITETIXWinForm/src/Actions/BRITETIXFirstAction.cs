/*
 * Moves the bound data source to its first record. The constructor sets the caption and hint from
 * resources, and the action is enabled only when the base checks pass and the data source is not
 * already on the first record.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 第一条记录
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXFirstAction : BRITETIXDataSourceAction
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXFirstAction()
        {
            ToolTipText = Resources.FirstAction_Hint;
            Text = Resources.FirstAction_Caption;
        }

        /// <summary>
        /// 获取Action是否可用状态，判断当前是否是第一条记录
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                // The base check short-circuits first, so IsFirst is only read when DataSource is
                // non-null and active.
                return base.EnableState && !DataSource.IsFirst;
            }
        }


        /// <summary>
        /// 执行指定的动作
        /// </summary>
        /// <param name="sender">触发该事件的对象</param>
        /// <param name="e">该事件的参数</param>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // Runs after the base handler, then moves the cursor with First.
            DataSource.First();
        }
    }
}
