/*
 * Collapses grouped rows of the action's grid when executed, either across the grid or at the
 * current row, passing CollapseLevel to the grid. It is enabled only when the inherited grid
 * checks pass and the grid body has at least one row, and it is always enabled in design mode.
 */
using System;
using Braletor.BRITETIX.WinForm.Grids;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// BRITETIXGrid折叠按钮，根据折叠类型，可选当前行、选中行及所有分组的父节点行即所有行
    /// </summary>
    [BRITETIXAction]
    public class BRITETIXGridCollapseAction : BRITETIXGridAction
    {
        /// <summary>
        /// 获取或设置折叠类型
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(BRITETIXCollapseType.getCollapseCurRow),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public BRITETIXCollapseType CollapseType { get; set; }

        /// <summary>
        /// 折叠的最小级别
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(-1),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public int CollapseLevel { get; set; }

        /// <summary>
        /// 使能态
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (this.DesignMode)
                {
                    return true;
                }

                // GridBodyRowCount is 0 for a missing or inactive grid, so that case disables the
                // action too.
                return base.EnableState && GridBodyRowCount > 0;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXGridCollapseAction()
        {
            // Matches the DefaultValue attributes on CollapseType and CollapseLevel.
            this.CollapseType = BRITETIXCollapseType.getCollapseCurRow;
            this.CollapseLevel = -1;
        }


        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            // The base handler runs before the collapse.
            base.OnExecuteTarget(sender, e);
            // A CollapseType other than the two handled values does nothing.
            switch (CollapseType)
            {
                case BRITETIXCollapseType.getCollapseAll:
                    // CollapseLevel is passed as it stands, including the default -1.
                    Grid.CollapseAll(CollapseLevel);
                    break;

                case BRITETIXCollapseType.getCollapseCurRow:
                    Grid.CollapseCurRow(CollapseLevel);
                    break;
            }
        }
    }
}
