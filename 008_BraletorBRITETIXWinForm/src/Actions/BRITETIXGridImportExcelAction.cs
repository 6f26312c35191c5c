/*
 * Two designer-configurable grid actions: one imports Excel data into the grid, the other pastes
 * into it. The import action hands the grid and its option flags to GSPDBGridFromExcel.Execute,
 * supplying its own before-insert handler. It calls the model provider's LogCommand only when that
 * call reports success. The paste action owns a PasteOperator created in its constructor, and most
 * of its events forward straight to that operator. Both actions copy their FieldValues pairs into
 * parallel name and value lists and pass them to SetDataSourceFieldValues for each record about to
 * be inserted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braletor.BRITETIX;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
    [BRITETIXActionAttribute]
    public class BRITETIXGridImportExcelAction : BRITETIXGridAction
    {
        /// <summary>
        /// When true, a successful import is followed by LogCommand on the grid's model provider,
        /// provided one exists.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("BRITETIX")]
        public bool AutoFetchCommand { get; set; }

        /// <summary>
        /// IncludeTitle, IncludeTotal, IncludeFixedCol and ShowOptionForm are passed unchanged, in
        /// that order, to GSPDBGridFromExcel.Execute.
        /// </summary>
        [DefaultValue(true)]
        [Category("BRITETIX")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IncludeTitle { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public bool IncludeTotal { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [DefaultValue(false)]
        public bool IncludeFixedCol { get; set; }

        [Category("BRITETIX")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public bool ShowOptionForm { get; set; }

        /// <summary>
        /// Fixed field name and value pairs written onto every imported record before insertion.
        /// The setter is private and the collection is created once in the constructor, so the
        /// designer fills the existing instance (Content serialization) rather than replacing it.
        /// </summary>
        [Category("BRITETIX")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BRITETIXFieldValueCollection FieldValues { get; private set; }

        /// <summary>
        /// These three events are handed to the import call as whatever delegates they hold at
        /// execution time, including null when nothing is subscribed.
        /// </summary>
        public event BRITETIXExecuteUpdateExcelFieldEventHandler ExecuteUpdateField;

        public event BRITETIXExecuteInsertExcelRecordEventHandler ExecuteInsertRecord;

        public event BRITETIXExecuteBeforeImportExcelRecordsEventHandler ExecuteBeforeImport;

        /// <summary>
        /// The assignments match the DefaultValue attributes, so the designer treats a freshly
        /// created action as holding its default values.
        /// </summary>
        public BRITETIXGridImportExcelAction()
        {
            InitializeComponent();
            AutoFetchCommand = true;
            IncludeTitle = true;
            IncludeTotal = false;
            IncludeFixedCol = false;
            ShowOptionForm = false;
            FieldValues = new BRITETIXFieldValueCollection();
        }

        private void InitializeComponent()
        {
            Text = "导入Excel";
            ToolTipText = "导入Excel";
        }

        /// <summary>
        /// False for an empty collection and true once it holds at least one item.
        /// </summary>
        public bool IsFieldValuesStored
        {
            get { return FieldValues.Count > 0; }
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // OnBeforeInsert is always supplied here, so the fixed FieldValues reach each record
            // even when no one subscribes to an event.
            bool imported = GSPDBGridFromExcel.Execute(Grid, this, IncludeTitle, IncludeTotal, IncludeFixedCol, ShowOptionForm,
                ExecuteUpdateField, new BRITETIXBeforeInsertExcelRecordEventHandler(OnBeforeInsert), ExecuteInsertRecord, ExecuteBeforeImport);
            // LogCommand runs only after a true result, and a null ModelProvider skips it instead
            // of throwing.
            if (imported && AutoFetchCommand && Grid.DataSource.ModelProvider != null)
            {
                Grid.DataSource.ModelProvider.LogCommand();
            }
        }

        /// <summary>
        /// The lists are built in collection order, so name i pairs with value i. For example,
        /// items (A,"1"),(B,"2") give ["A","B"] and ["1","2"], and an empty collection passes two
        /// empty lists.
        /// </summary>
        private void OnBeforeInsert(object sender, BRITETIXBeforeInsertExcelRecordEventArgs e)
        {
            List<string> fieldNames = new List<string>();
            List<string> fieldValues = new List<string>();
            for (int i = 0; i < FieldValues.Count; i++)
            {
                fieldNames.Add(FieldValues[i].FieldName);
                fieldValues.Add(FieldValues[i].FieldVal);
            }
            SetDataSourceFieldValues(this, e.Record, fieldNames, fieldValues);
        }
    }

    [BRITETIXActionAttribute]
    public class BRITETIXGridPasteAction : BRITETIXGridOperatorAction
    {
        /// <summary>
        /// This is null whenever DataSourceOperator is not a PasteOperator. The event accessors and
        /// EnableState all dereference it.
        /// </summary>
        private PasteOperator Operator
        {
            get { return DataSourceOperator as PasteOperator; }
        }

        [Browsable(true)]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BRITETIXFieldValueCollection FieldValues { get; private set; }

        /// <summary>
        /// Passed to both CanPaste and Paste to choose the insert position relative to the cursor.
        /// </summary>
        [Browsable(true)]
        [Category("BRITETIX")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Before { get; set; }

        /// <summary>
        /// Used only by the operator paste path in OnExecuteTarget; pasting clipboard text ignores
        /// it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public string OrderFieldName { get; set; }

        /// <summary>
        /// Subscriptions go straight to the PasteOperator that is current at the time of
        /// subscribing, so replacing DataSourceOperator afterwards leaves them on the old operator.
        /// </summary>
        [Category("BRITETIX")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event DSCanPasteEventHandler QueryCanPaste
        {
            add { Operator.QueryCanPaste += value; }
            remove { Operator.QueryCanPaste -= value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public event TGSPAfterBuildDataTransferRuleEventHandler AfterBuildDataTransferRule
        {
            add { Operator.AfterBuildDataTransferRule += value; }
            remove { Operator.AfterBuildDataTransferRule -= value; }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event TGSPBeforePasteFromClipbrdEventHandler BeforePasteFromClipbrd
        {
            add { Operator.BeforePasteFromClipbrd += value; }
            remove { Operator.BeforePasteFromClipbrd -= value; }
        }

        [Category("BRITETIX")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPClipbrdAfterInsertEventHandler ClipbrdAfterInsert
        {
            add { Operator.ClipbrdAfterInsert += value; }
            remove { Operator.ClipbrdAfterInsert -= value; }
        }

        /// <summary>
        /// Unlike the forwarded events, this one belongs to the action. OnClipbrdBeforeInsert
        /// raises it after the fixed field values are applied, so subscribers see those values
        /// already set.
        /// </summary>
        [Browsable(true)]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPClipbrdBeforeInsertEventHandler ClipbrdBeforeInsert;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        public event TGSPMatchRecordEventHandler MatchRecord
        {
            add { Operator.MatchRecord += value; }
            remove { Operator.MatchRecord -= value; }
        }

        /// <summary>
        /// At design time the action is always enabled. At run time the base state must be enabled
        /// and either the clipboard holds text or the operator reports it can paste at the cursor.
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                return base.EnableState && (System.Windows.Forms.Clipboard.ContainsText() || Operator.CanPaste(DataSource.Cursor, Before));
            }
        }

        public BRITETIXGridPasteAction()
        {
            Before = true;
            FieldValues = new BRITETIXFieldValueCollection();
            // The operator must exist before the next line subscribes to it and before any
            // forwarded event accessor is used.
            DataSourceOperator = new PasteOperator();
            Operator.ClipbrdBeforeInsert += new TGSPClipbrdBeforeInsertEventHandler(OnClipbrdBeforeInsert);
        }

        /// <summary>
        /// Applies FieldValues the same way as the import action, then passes the original sender
        /// and arguments on to the action's own event.
        /// </summary>
        private void OnClipbrdBeforeInsert(object sender, TGSPClipbrdBeforeInsertEventArgs e)
        {
            List<string> fieldNames = new List<string>();
            List<string> fieldValues = new List<string>();
            for (int i = 0; i < FieldValues.Count; i++)
            {
                BRITETIXFieldValueItem item = FieldValues[i];
                fieldNames.Add(item.FieldName);
                fieldValues.Add(item.FieldVal);
            }
            SetDataSourceFieldValues(this, e.Record, fieldNames, fieldValues);
            if (ClipbrdBeforeInsert != null)
            {
                ClipbrdBeforeInsert(sender, e);
            }
        }

        /// <summary>
        /// Clipboard text takes priority and goes to the grid, returning early. Only when there is
        /// no text does the operator paste at the cursor using Before and OrderFieldName.
        /// </summary>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            if (System.Windows.Forms.Clipboard.ContainsText())
            {
                Grid.PasteTextFromClipboard();
                return;
            }
            Operator.Paste(Grid.DataSource.Cursor, Before, OrderFieldName);
        }
    }

}
