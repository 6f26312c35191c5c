/*
 * Pastes clipboard content at the data source cursor through a PasteOperator, before or after the
 * cursor row depending on Before. EnableState asks CanPaste with the same cursor and Before values
 * that OnExecuteTarget passes to Paste together with OrderFieldName. Most events forward their
 * handlers to the operator. The operator's ClipbrdBeforeInsert goes through OnClipbrdBeforeInsert
 * instead, which writes the configured FieldValues into each pasted record before raising this
 * action's own ClipbrdBeforeInsert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXPasteAction : BRITETIXDataSourceOperatorAction
  {
    /// <summary>
    /// Typed access to the PasteOperator the constructor stores in the inherited
    /// DataSourceOperator.
    /// </summary>
    private PasteOperator Operator
    {
      get
      {
        return DataSourceOperator as PasteOperator;
      }
    }

    public BRITETIXPasteAction()
    {
      // Created first because the subscription below and every forwarding event accessor
      // dereference Operator.
      DataSourceOperator = new PasteOperator();
      // Matches the DefaultValue of true, so the designer writes Before only when it is false.
      Before = true;
      // Each record the operator inserts while pasting passes through OnClipbrdBeforeInsert, which
      // is how FieldValues reach pasted records.
      Operator.ClipbrdBeforeInsert += new TGSPClipbrdBeforeInsertEventHandler(OnClipbrdBeforeInsert);

      // As in the insert action, FieldValues is serialized as Content, so its items are written
      // out by the designer.
      FieldValues = new BRITETIXFieldValueCollection();
    }

    #region Public Properties

    #region FieldValues

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public BRITETIXFieldValueCollection FieldValues { get; private set; }
    
    #endregion

    #region Before

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    public bool Before { get; set; }
    
    #endregion

    #region OrderFieldName

    /// <summary>
    /// 当前操作若影响顺序的话，受影响的同级记录应该重排其次序。此属性指定重排序时所用的参照字段名
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OrderFieldName { get; set; }
    
    #endregion

    #endregion

    #region Public Events

    #region QueryCanPaste

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event DSCanPasteEventHandler QueryCanPaste
    {
      add
      {
        Operator.QueryCanPaste += value;
      }
      remove
      {
        Operator.QueryCanPaste -= value;
      }
    }
    
    #endregion

    #region AfterBuildDataTransferRule

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPAfterBuildDataTransferRuleEventHandler AfterBuildDataTransferRule
    {
      add
      {
        Operator.AfterBuildDataTransferRule += value;
      }
      remove
      {
        Operator.AfterBuildDataTransferRule -= value;
      }
    }
    
    #endregion

    #region BeforePasteFromClipbrd

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPBeforePasteFromClipbrdEventHandler BeforePasteFromClipbrd
    {
      add
      {
        Operator.BeforePasteFromClipbrd += value;
      }
      remove
      {
        Operator.BeforePasteFromClipbrd -= value;
      }
    }
    
    #endregion

    #region ClipbrdAfterInsert

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPClipbrdAfterInsertEventHandler ClipbrdAfterInsert
    {
      add
      {
        Operator.ClipbrdAfterInsert += value;
      }
      remove
      {
        Operator.ClipbrdAfterInsert -= value;
      }
    }
    
    #endregion

    #region ClipbrdBeforeInsert

    /// <summary>
    /// Field-like event, raised from OnClipbrdBeforeInsert only after the configured field values
    /// are on the record.
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPClipbrdBeforeInsertEventHandler ClipbrdBeforeInsert;
    
    #endregion

    #region MatchRecord

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPMatchRecordEventHandler MatchRecord
    {
      add
      {
        Operator.MatchRecord += value;
      }
      remove
      {
        Operator.MatchRecord -= value;
      }
    }
    
    #endregion

    #region Override

    public override bool EnableState
    {
      get
      {
        if (DesignMode)
        {
          // In design mode the clipboard and cursor checks are skipped and the action always
          // reports enabled.
          return true;
        }

        // Unlike the move and level actions, no current-record or row-count test is made here; the
        // operator alone decides from the cursor and Before.
        return base.EnableState && Operator.CanPaste(DataSource.Cursor, Before);
      }
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);

      // Same cursor and Before as the EnableState check, plus OrderFieldName for the operator.
      Operator.Paste(DataSource.Cursor, Before, OrderFieldName);
    }

    #endregion

    #endregion

    #region Private Method

    private void OnClipbrdBeforeInsert(object sender, TGSPClipbrdBeforeInsertEventArgs e)
    {
      // Parallel lists: index i of each holds the name and value of FieldValues[i]; an empty
      // collection gives two empty lists.
      List<string> aFieldNames = new List<string>();
      List<string> aFieldVals = new List<string>();
      for (int i = 0; i < FieldValues.Count; ++i)
      {
        BRITETIXFieldValueItem aItem = FieldValues[i];
        aFieldNames.Add(aItem.FieldName);
        aFieldVals.Add(aItem.FieldVal);
      }
      SetDataSourceFieldValues(this, e.Record, aFieldNames, aFieldVals);

      // User handlers run after SetDataSourceFieldValues, so they see the configured values
      // already on e.Record.
      if (ClipbrdBeforeInsert != null)
      {
        ClipbrdBeforeInsert(sender, e);
      }
    }

    #endregion
  }
}
