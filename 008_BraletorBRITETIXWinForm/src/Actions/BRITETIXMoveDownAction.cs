/*
 * Moves the record at the data source cursor down among its rows through a MoveDownOperator.
 * EnableState asks CanMoveDown with the same IsTree and IncludeChild values that OnExecuteTarget
 * later passes to MoveDown, along with OrderFieldName. The QueryCanMoveDown and QueryForeignKeyVal
 * events store their handlers on the operator, so the operator raises them during its own checks
 * and moves.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXMoveDownAction : BRITETIXDataSourceOperatorAction
  {
    /// <summary>
    /// Typed access to the MoveDownOperator the constructor stores in the inherited
    /// DataSourceOperator.
    /// </summary>
    private MoveDownOperator Operator
    {
      get
      {
        return DataSourceOperator as MoveDownOperator;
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

        // && short-circuits, so CanMoveDown runs only with a current record and at least two row
        // nodes; one row alone cannot move.
        return base.EnableState && (DataSource.CurrentRecord != null)
          && (DataSource.RowNodes.Count > 1) && (Operator.CanMoveDown(DataSource.Cursor, IsTree, IncludeChild));
      }
    }

    public BRITETIXMoveDownAction()
    {
      // Created first because both forwarding event accessors dereference Operator.
      DataSourceOperator = new MoveDownOperator();

      IsTree = true;
      // Defaults match the DefaultValue attributes, so they are serialized only when changed.
      IncludeChild = true;
    }

    #region Public Properties

    #region QueryCanMoveDown

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event DSCanMoveDownEventHandler QueryCanMoveDown
    {
      add
      {
        Operator.QueryCanMoveDown += value;
      }
      remove
      {
        Operator.QueryCanMoveDown -= value;
      }
    }
    
    #endregion

    #region QueryForeignKeyVal

    /// <summary>
    /// Forwarded to the operator like QueryCanMoveDown; subscribing before the operator exists
    /// would fail, which the constructor prevents.
    /// </summary>
    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
    
    #endregion

    #region IsTree

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    public bool IsTree { get; set; }
    
    #endregion

    #region IncludeChild

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    public bool IncludeChild { get; set; }
    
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

    #region Override

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);
      // Acts on the row at DataSource.Cursor with the same IsTree and IncludeChild that
      // EnableState checked, plus OrderFieldName.
      Operator.MoveDown(DataSource.Cursor, IsTree, IncludeChild, OrderFieldName);
    }

    #endregion
  }
}
