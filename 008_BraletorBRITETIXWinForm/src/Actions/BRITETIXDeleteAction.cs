/*
 * Deletes the current record of the bound data source through a DeleteOperator, as a tree when
 * IsTree is true, which is the default. The action is enabled when the base checks pass, a current
 * record exists and the operator reports CanDelete for the cursor. On execute, the base call
 * re-syncs the operator's data source. With an empty ConfirmMsg the record is deleted at once;
 * otherwise a Yes/No dialog is shown and the delete happens only on Yes. The four events forward
 * their subscriptions to the operator.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 删除数据源当前记录
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXDeleteAction : BRITETIXDataSourceOperatorAction
    {
        /// <summary>
        /// 返回数据源操作删除类对象
        /// </summary>
        private DeleteOperator Operator
        {
            get
            {
                // The as-cast yields null if the operator in place is not a DeleteOperator.
                return DataSourceOperator as DeleteOperator;
            }
        }

        /// <summary>
        /// 是否以树的结构进行删除
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public bool IsTree { get; set; }

        /// <summary>
        /// 获取或着是设置当前删除操作是，提示信息
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ConfirmMsg { get; set; }


        /// <summary>
        /// 删除动作前事件，当数据源操作对象执行删除动作前触发。
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPDataSourceBeforeDeleteEventHandler BeforeDelete
        {
            add
            {
                // Handlers attach to the operator created in the constructor.
                Operator.BeforeDelete += value;
            }
            remove
            {
                Operator.BeforeDelete -= value;
            }
        }

        /// <summary>
        /// 删除动作后事件，当数据源操作对象执行删除动作后触发。
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPDataSourceAfterDeleteEventHandler AfterDelete
        {
            add
            {
                Operator.AfterDelete += value;
            }
            remove
            {
                Operator.AfterDelete -= value;
            }
        }

        /// <summary>
        /// 数据源结构能否被删除询问事件
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event DSCanDeleteEventHandler QueryCanDelete
        {
            add
            {
                Operator.QueryCanDelete += value;
            }
            remove
            {
                Operator.QueryCanDelete -= value;
            }
        }

        /// <summary>
        /// 删除动作外键询问事件，当删除动作发生时询问外键值
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPDataSourceQueryForeignKeyValEventHandler QueryForeignKeyVal
        {
            add
            {
                Operator.QueryForeignKeyVal += value;
            }
            remove
            {
                Operator.QueryForeignKeyVal -= value;
            }
        }

        /// <summary>
        /// 获取Action是否可用状态，判断该数据源操作动作的可用状态，覆写该属性
        /// </summary>
        [Browsable(false), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                // The base check short-circuits first and guarantees a non-null, active DataSource
                // before CurrentRecord and Cursor are read.
                return base.EnableState && DataSource.CurrentRecord != null && Operator.CanDelete(DataSource.Cursor, IsTree);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXDeleteAction()
        {
            // The operator is assigned before any DataSource can be set, as SetOperatorDataSource
            // requires; IsTree is set to match its DefaultValue attribute.
            DataSourceOperator = new DeleteOperator();
            IsTree = true;
        }

        /// <summary>
        /// 执行指定的动作
        /// </summary>
        /// <param name="sender">W:触发该事件的对象</param>
        /// <param name="e">W:该事件的参数</param>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // The base call runs before the dialog, so the operator is re-synced even when the
            // user answers No. For example, a null ConfirmMsg deletes without a prompt, while
            // "Delete?" answered with No deletes nothing.
            if (String.IsNullOrEmpty(ConfirmMsg) ||
                MsgBox.ConfirmDlgYesNo(ConfirmMsg) == DialogResult.Yes)
            {
                Operator.Delete(DataSource.Cursor, IsTree);
            }
        }

    }
}
