/*
 * Moves the record at the data source cursor down one level through a LevelDownOperator.
 * EnableState and OnExecuteTarget pass the same IsTree and MaxLevel values, and only the operation
 * also gets OrderFieldName. QueryCanLevelDown handlers are attached to the operator itself.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXLevelDownAction : BRITETIXDataSourceOperatorAction
  {
    /// <summary>
    /// Typed access to the LevelDownOperator the constructor stores in the inherited
    /// DataSourceOperator.
    /// </summary>
    private LevelDownOperator Operator
    {
      get
      {
        return DataSourceOperator as LevelDownOperator;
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

        // Receives the operator's hint text through the out parameter; the text is not used here.
        string aHintMsg = string.Empty;
        // Because && short-circuits, CanLevelDown is reached only with a current record and at
        // least two row nodes; a source with a single row is never enabled.
        return base.EnableState && (DataSource.CurrentRecord != null)
          && (DataSource.RowNodes.Count > 1) && (Operator.CanLevelDown(DataSource.Cursor, IsTree, MaxLevel, out aHintMsg));
      }
    }

    public BRITETIXLevelDownAction()
    {
      // Created before any event accessor can forward QueryCanLevelDown to Operator.
      DataSourceOperator = new LevelDownOperator();

      IsTree = true;
      // MaxLevel -1 matches its DefaultValue and is handed to the operator unchanged.
      MaxLevel = -1;
    }

    #region Public Properties

    #region QueryCanLevelDown

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event DSCanLevelDownEventHandler QueryCanLevelDown
    {
      add
      {
        Operator.QueryCanLevelDown += value;
      }
      remove
      {
        Operator.QueryCanLevelDown -= value;
      }
    }
    
    #endregion

    #region IsTree

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("BRITETIX")]
    [DefaultValue(true)]
    public bool IsTree { get; set; }
    
    #endregion

    #region MaxLevel

    [Browsable(true)]
    [Category("BRITETIX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(-1)]
    public int MaxLevel { get; set; }
    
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

      // Acts on the row at DataSource.Cursor, the same row EnableState checked.
      Operator.LevelDown(DataSource.Cursor, IsTree, MaxLevel, OrderFieldName);
    }

    #endregion
  }
}
