/*
 * Deletes the selected records through a DeleteOperator, optionally after a Yes/No confirmation.
 * Per-record permission is routed through OnQueryCanDelete, which combines the action's own
 * EvalEnableState with any QueryCanDelete handlers. The other events are forwarded straight to the
 * operator. IsTree and CheckAll are passed through unchanged to both the enablement check and the
 * delete itself.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms.Design;
    using Braletor.BRITETIX.WinForm.Actions.Operators;
    using Braletor.BRITETIX.Core;

    [BRITETIXActionAttribute]
    public class BRITETIXGridDeleteAction : BRITETIXGridOperatorAction
    {
        /// <summary>
        /// The action subscribes its own handler once, so every permission request from the
        /// operator passes through OnQueryCanDelete.
        /// </summary>
        public BRITETIXGridDeleteAction()
        {
            IsTree = true;
            CheckAll = false;
            DataSourceOperator = new DeleteOperator();
            Operator.QueryCanDelete += OnQueryCanDelete;
        }

        private DeleteOperator Operator
        {
            get
            {
                return DataSourceOperator as DeleteOperator;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        public bool IsTree { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [DefaultValue(false)]
        public bool CheckAll { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public string ConfirmMsg { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event TGSPDataSourceBeforeDeleteEventHandler BeforeDelete
        {
            add
            {
                Operator.BeforeDelete += value;
            }
            remove
            {
                Operator.BeforeDelete -= value;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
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
        /// Kept on the action rather than forwarded, so handlers run only after the action's own
        /// check has allowed the record.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event DSCanDeleteEventHandler QueryCanDelete;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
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
        /// IsAllow is overwritten with the action's own verdict first. Handlers are called only
        /// when it is true and receive the same arguments, so they can still refuse.
        /// </summary>
        private void OnQueryCanDelete(object sender, DSCanOperateEventArgs<IGSPRecord> e)
        {
            e.IsAllow = EvalEnableState(e.Target);
            if (e.IsAllow && QueryCanDelete != null)
            {
                QueryCanDelete(sender, e);
            }
        }

        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                bool state = base.EnableState && GridBodyRowCount > 0;
                if(!state)
                {
                    return false;
                }

                int[] rows = GetSelectedRecordRows();
                if (rows == null || rows.Length == 0)
                {
                    return false;
                }

                // The operator decides using the record indexes, IsTree and CheckAll.
                return Operator.CanDelete(rows, IsTree, CheckAll);
            }
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            base.OnExecuteTarget(sender, e);

            int[] rows = GetSelectedRecordRows();
            if (rows == null || rows.Length == 0)
            {
                return;
            }

            // Without confirmation text the delete runs at once; otherwise only a Yes answer
            // proceeds.
            if (String.IsNullOrEmpty(ConfirmMsg) ||
                MsgBox.ConfirmDlgYesNo(ConfirmMsg) == System.Windows.Forms.DialogResult.Yes)
            {
                Operator.Delete(rows, IsTree, CheckAll);
            }
        }
    }
}
