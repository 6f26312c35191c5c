/*
 * Inserts a record into a data source view through an InsertOperator, at a position chosen by
 * Kind: at the cursor, appended at the top level, appended among the cursor's siblings, as a
 * child, or as a parent. EnableState makes a CanInsert, CanInsertChild or CanInsertParent check
 * for each Kind, and OnExecuteTarget makes the matching Insert call. Both find the target view
 * through GetInsertView. The operator's BeforeInsert is routed through OnBeforeInsert, which
 * writes the configured FieldValues into the new record and only then raises this action's own
 * BeforeInsert event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using Braletor.BRITETIX.WinForm.Actions.Operators;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXInsertAction : BRITETIXDataSourceOperatorAction
  {
    #region Inner Members

    /// <summary>
    /// Typed access to the inherited DataSourceOperator; the constructor stores an InsertOperator
    /// there, and the as-cast yields null if it ever holds another type.
    /// </summary>
    private InsertOperator Operator
    {
      get
      {
        return DataSourceOperator as InsertOperator;
      }
    }

    #endregion

    public BRITETIXInsertAction()
    {
      // Created first because the subscription below and the forwarding event accessors all
      // dereference Operator.
      DataSourceOperator = new InsertOperator();

      // These four values match the DefaultValue attributes on the properties, so the designer
      // writes them out only when they are changed.
      Kind = BRITETIXInsertKind.gikInsert;
      Before = true;
      IsTree = true;
      Level = -1;

      // Created once here with a private setter, so the designer fills this instance's items as
      // Content instead of replacing the collection.
      FieldValues = new BRITETIXFieldValueCollection();

      // Every record the operator inserts passes through OnBeforeInsert, which is how FieldValues
      // reach new records.
      Operator.BeforeInsert += new TGSPDataSourceBeforeInsertEventHandler(OnBeforeInsert);
    }

    /// <summary>
    /// True once at least one item is configured; with an empty collection OnBeforeInsert passes
    /// two empty lists.
    /// </summary>
    public bool IsFieldValuesStored
    {
      get
      {
        return (FieldValues.Count > 0);
      }
    }

    /// <summary>
    /// Derived from ViewProvider, so it is hidden and not serialized; it is null while no
    /// ViewProvider is assigned.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGSPTable TableIntf
    {
      get
      {
        if (ViewProvider != null)
        {
          return ViewProvider.TableIntf;
        }
        else
        {
          return null;
        }
      }
    }

    #region Pubic Properties

    #region ViewProvider

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public BRITETIXViewProvider ViewProvider { get; set; }

    #endregion

    #region FieldValues

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public BRITETIXFieldValueCollection FieldValues { get; private set; }

    #endregion

    #region Kind

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(BRITETIXInsertKind.gikInsert)]
    public BRITETIXInsertKind Kind { get; set; }
    
    #endregion

    #region Successed

    /// <summary>
    /// Written only by OnExecuteTarget; it keeps its last value until the next execution.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool Successed { get; private set; }
    
    #endregion

    #region Before

    [DefaultValue(true)]
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool Before { get; set; }
    
    #endregion

    #region IsTree

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    [Category("BRITETIX")]
    public bool IsTree { get; set; }
    
    #endregion

    #region Level
    
    [DefaultValue(-1)]
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Level { get; set; }
    
    #endregion

    #region OrderFieldName

    /// <summary>
    /// Passed to every Insert call but to none of the Can checks in EnableState.
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OrderFieldName { get; set; }
    
    #endregion

    #endregion

    #region Events

    #region QueryCanInsert

    /// <summary>
    /// Handlers are stored on the operator, so they take part in the operator's insert checks
    /// without the action keeping them.
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event DSCanInsertEventHandler QueryCanInsert
    {
      add
      {
        Operator.QueryCanInsert += value;
      }
      remove
      {
        Operator.QueryCanInsert -= value;
      }
    }
    
    #endregion

    #region BeforeInsert

    /// <summary>
    /// Unlike the forwarded events, this is a field-like event raised from OnBeforeInsert after the
    /// configured field values have been written.
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TGSPDataSourceBeforeInsertEventHandler BeforeInsert;
    
    #endregion

    #region AfterInsert

    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public event TGSPDataSourceAfterInsertEventHandler AfterInsert
    {
      add
      {
        Operator.AfterInsert += value;
      }
      remove
      {
        Operator.AfterInsert -= value;
      }
    }

    #endregion

    #endregion

    public override bool EnableState
    {
      get
      {
        // In design mode the data source checks are skipped and the action always reports enabled.
        if (DesignMode)
        {
          return true;
        }

        // A missing ViewProvider disables the action before any view lookup or operator query.
        bool aResult = base.EnableState && (ViewProvider != null);
        if (!aResult)
        {
          return aResult;
        }

        // May be null when no entry in DataSource.ViewProviders matches ViewProvider; it is handed
        // to the operator as is.
        IGSPView aView = GetInsertView();
        switch (Kind)
        {
          case BRITETIXInsertKind.gikInsert:
            return Operator.CanInsert(aView, this.DataSource.DataSource.Cursor, Level, Before, IsTree);
          case BRITETIXInsertKind.gikAppend:
            // A row index of -1 asks about adding at the top level instead of at the cursor.
            return Operator.CanInsert(aView, -1, Level, Before, IsTree);
          case BRITETIXInsertKind.gikCurrentLevelAppend:
            // With no current record there are no siblings to append among, so the check falls
            // back to a top-level append.
            if (this.DataSource.CurrentRecord == null)
            {
              return Operator.CanInsert(aView, -1, Level, Before, IsTree);
            }
            else
            {
              // E.g. if the cursor row's node has ParentRowIndex 5, the question becomes whether a
              // child can be added under row 5, with Before forced to false and Level replaced by
              // -1.
              int aParentRowIndex = DataSource.RowNodes[DataSource.Cursor].ParentRowIndex;
              // -1 marks a top-level row, so this case is the same check as gikAppend.
              if (aParentRowIndex == -1)
              {
                return Operator.CanInsert(aView, -1, Level, Before, IsTree);
              }
              else
              {
                return Operator.CanInsertChild(aView, aParentRowIndex, false, IsTree, -1);
              }
            }
          case BRITETIXInsertKind.gikInsertChild:
            return Operator.CanInsertChild(aView, this.DataSource.DataSource.Cursor, Before, IsTree, Level);
          case BRITETIXInsertKind.gikInsertParent:
            return Operator.CanInsertParent(this.DataSource.DataSource.Cursor, Before, IsTree);
        }
        // Reached only for a Kind with no case, and then returns the true left by the base checks.
        return aResult;
      }
    }

    #region Event Processor

    private void OnBeforeInsert(object sender, TGSPDataSourceBeforeOperateEventArgs e)
    {
      // The two lists are parallel: index i of each holds the name and value of FieldValues[i], in
      // collection order.
      List<string> aFieldNames = new List<string>();
      List<string> aFieldVals = new List<string>();
      for (int i = 0; i < FieldValues.Count; ++i)
      {
        BRITETIXFieldValueItem aItem = FieldValues[i];
        aFieldNames.Add(aItem.FieldName);
        aFieldVals.Add(aItem.FieldVal);
      }
      SetDataSourceFieldValues(this, e.Record, aFieldNames, aFieldVals);

      // User handlers run after SetDataSourceFieldValues, so they already see the configured
      // values on e.Record.
      if (BeforeInsert != null)
      {
        BeforeInsert(sender, e);
      }
    }
  
    #endregion

    #region Override

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);

      // Resolved at execution time, so changing ViewProvider between checks and execution targets
      // the new view.
      IGSPView aView = GetInsertView();

      // Stays null if Kind matches no case, which leaves Successed false.
      IGSPRecord aRecord = null;
      switch (Kind)
      {
        case BRITETIXInsertKind.gikInsert:
          aRecord = Operator.Insert(aView, this.DataSource.Cursor, Before, IsTree, Level, OrderFieldName);
          break;
        case BRITETIXInsertKind.gikAppend:
          aRecord = Operator.Insert(aView, -1, Before, IsTree, Level, OrderFieldName);
          break;
        case BRITETIXInsertKind.gikCurrentLevelAppend:
          if (this.DataSource.CurrentRecord == null)
          {
            aRecord = Operator.Insert(aView, -1, Before, IsTree, Level, OrderFieldName);
          }
          else
          {
            int aParentRowIndex = DataSource.RowNodes[DataSource.Cursor].ParentRowIndex;
            if (aParentRowIndex == -1)
            {
              aRecord = Operator.Insert(aView, -1, Before, IsTree, Level, OrderFieldName);
            }
            else
            {
              // Appends under the cursor's parent with Before false and level -1, the same
              // overrides EnableState uses for this case.
              aRecord = Operator.InsertChild(aView, aParentRowIndex, false, IsTree, -1, OrderFieldName);
            }
          }
          break;
        case BRITETIXInsertKind.gikInsertChild:
          aRecord = Operator.InsertChild(aView, this.DataSource.Cursor, Before, IsTree, Level, OrderFieldName);
          break;
        case BRITETIXInsertKind.gikInsertParent:
          aRecord = Operator.InsertParent(this.DataSource.Cursor, Before, IsTree, OrderFieldName);
          break;
      }

      // False when no record came back or when IsAlone() is true for the returned record.
      Successed = (aRecord != null && !aRecord.IsAlone());
    }

    #endregion
    
    #region Private Method

    /// <summary>
    /// Linear search by reference equality on ViewProvider; the first matching entry's View is
    /// returned, and null when nothing matches.
    /// </summary>
    private IGSPView GetInsertView()
    {
      for (int i = 0; i < DataSource.ViewProviders.Count; ++i)
      {
        if (DataSource.ViewProviders[i].ViewProvider == ViewProvider)
        {
          return DataSource.ViewProviders[i].View;
        }
      }

      return null;
    }

    #endregion
  }
}
