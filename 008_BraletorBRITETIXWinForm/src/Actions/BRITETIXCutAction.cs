using System;
using System.ComponentModel;
using System.Windows.Forms;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 剪切数据源当前记录
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXCutAction : BRITETIXCopyAction
    {
        /// <summary>
        /// 剪切操作对象
        /// </summary>
        private CutOperator Operator
        {
            get
            {
                // The base constructor builds the operator through the overridden CreateOperator,
                // so this cast yields a CutOperator.
                return DataSourceOperator as CutOperator;
            }
        }


        /// <summary>
        /// 是否以树的结构进行剪切
        /// </summary>
        [DefaultValue(true), Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsTree { get; set; }

        /// <summary>
        /// 确认信息
        /// </summary>  
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ConfirmMsg { get; set; }
        
        /// <summary>
        /// 数据源操作对象能否进行剪切操作之前询问事件
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event DSCanCutEventHandler QueryCanCut
        {
            add
            {
                Operator.QueryCanCut += value;
            }
            remove
            {
                Operator.QueryCanCut -= value;
            }
        }

        /// <summary>
        /// 获取该Action是否可用，属性覆盖
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                // Adds the cut check to the copy checks, including the current-record requirement.
                return base.EnableState && Operator.CanCut(DataSource.Cursor, ClipbrdRule, IsTree);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXCutAction()
        {
            IsTree = true;
        }

        /// <summary>
        /// 构建数据源操作对象
        /// </summary>
        /// <returns>剪切操作对象</returns>
        override protected AbstractOperator CreateOperator()
        {
            return new CutOperator();
        }

        /// <summary>
        /// 执行动作
        /// </summary>
        /// <param name="sender">触发该事件的对象</param>
        /// <param name="e">该事件的参数</param>
        override protected void OnExecuteTarget(object sender, EventArgs e)
        {
            // An empty confirmation message skips the dialog; otherwise only a Yes answer copies
            // and cuts, so a No leaves the clipboard as it was.
            if (String.IsNullOrEmpty(ConfirmMsg) ||
                MsgBox.ConfirmDlgYesNo(ConfirmMsg) == DialogResult.Yes)
            {
                base.OnExecuteTarget(sender, e);
                // IsTree decides whether the cut acts as a tree.
                Operator.Cut(DataSource.Cursor, ClipbrdRule, IsTree);
            }
        }
    }
}
