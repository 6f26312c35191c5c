/*
 * Cuts the selected records with the copy action's rule machinery, but through a CutOperator
 * supplied by overriding CreateOperator. Enablement requires the copy checks to pass, then always
 * loads the rule and asks the operator whether the rows can be cut, whatever the selection type.
 * Execution optionally asks for confirmation and then cuts with ClipbrdRule as it stands, without
 * reloading it.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.ComponentModel;
    using Braletor.BRITETIX.WinForm.Actions.Clipboard;
    using Braletor.BRITETIX.WinForm.Actions.Operators;

    [BRITETIXActionAttribute]
    public class BRITETIXGridCutAction : BRITETIXGridCopyAction
    {
        private CutOperator Operator
        {
            get
            {
                return DataSourceOperator as CutOperator;
            }
        }

        /// <summary>
        /// Passed unchanged to both CanCut and Cut.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        public bool IsTree { get; set; }

        /// <summary>
        /// Null or empty skips the confirmation dialog; otherwise only a Yes answer proceeds.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public string ConfirmMsg { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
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
        /// Unlike the copy action, the rule is loaded and checked for every selection type, and a
        /// missing rule disables the action.
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                if (!base.EnableState)
                {
                    return false;
                }

                int[] rows = GetSelectedRecordRows();
                if (rows == null || rows.Length == 0)
                {
                    return false;
                }

                TryLoadClipbrdRule();
                return ClipbrdRule != null && Operator.CanCut(rows, ClipbrdRule, IsTree);
            }
        }

        public BRITETIXGridCutAction() : base()
        {
            IsTree = true;
        }

        /// <summary>
        /// Runs during the base constructor, so the base stores a CutOperator as
        /// DataSourceOperator.
        /// </summary>
        protected override AbstractOperator CreateOperator()
        {
            return new CutOperator();
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            base.OnExecute(sender, e);

            int[] rows = GetSelectedRecordRows();
            if (rows == null || rows.Length == 0)
            {
                return;
            }

            // Either no confirmation text is set or the user must answer Yes.
            if (String.IsNullOrEmpty(ConfirmMsg) ||
                MsgBox.ConfirmDlgYesNo(ConfirmMsg) == System.Windows.Forms.DialogResult.Yes)
            {
                Operator.Cut(rows, ClipbrdRule, IsTree);
            }
        }
    }
}
