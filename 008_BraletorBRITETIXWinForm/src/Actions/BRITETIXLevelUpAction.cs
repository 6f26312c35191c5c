/*
 * Moves the record at the data source cursor up one level through a LevelUpOperator. EnableState
 * and OnExecuteTarget pass the same FixedPos and IsTree values, and only the operation also gets
 * OrderFieldName. QueryCanLevelUp handlers are attached to the operator itself.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXLevelUpAction : BRITETIXDataSourceOperatorAction
  {
    /// <summary>
    /// Typed access to the LevelUpOperator the constructor stores in the inherited
    /// DataSourceOperator.
    /// </summary>
    private LevelUpOperator Operator
    {
      get
      {
        return DataSourceOperator as LevelUpOperator;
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

        // With && short-circuiting, CanLevelUp is asked only when a current record exists and
        // there are at least two row nodes.
        return base.EnableState && (DataSource.CurrentRecord != null)
          && (DataSource.RowNodes.Count > 1) && (Operator.CanLevelUp(DataSource.Cursor, FixedPos, IsTree));
      }
    }

    public BRITETIXLevelUpAction()
    {
      // Created first because the QueryCanLevelUp accessors forward straight to Operator.
      DataSourceOperator = new LevelUpOperator();

      IsTree = true;
      // Both defaults match the DefaultValue attributes, so the designer serializes them only when
      // changed.
      FixedPos = true;
    }

    #region Pblic Properties

    #region QueryCanLevelUp

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event DSCanLevelUpEventHandler QueryCanLevelUp
    {
      add
      {
        Operator.QueryCanLevelUp += value;
      }
      remove
      {
        Operator.QueryCanLevelUp -= value;
      }
    }
    
    #endregion

    #region IsTree

    [Browsable(true)]
    [Category("BRITETIX")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IsTree { get; set; }

    #endregion

    #region FixedPos

    [Category("BRITETIX")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    public bool FixedPos { get; set; }
    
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

      // Acts on the row at DataSource.Cursor with the same FixedPos and IsTree that EnableState
      // checked.
      Operator.LevelUp(DataSource.Cursor, FixedPos, IsTree, OrderFieldName);
    }

    #endregion
  }
}
