/*
 * Base for actions that work on a GSPDBRecordGrid, adding designer options for the total row,
 * row-count helpers and an evaluator that checks the enable expression against one record. The
 * counts return zero while no grid is assigned or the grid is inactive, and the data source is
 * fetched anew on each access.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.WinForm.Actions;

namespace Braletor.BRITETIX.WinForm.Grids.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXRecordGridAction : BRITETIXAction
  {
    [Category("BRITETIX"), Browsable(true), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool EnabledAtTotalRow { get; set; }

    [Category("BRITETIX"), Browsable(true), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool VisibleAtTotalRow { get; set; }

    [Category("BRITETIX"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual GSPDBRecordGrid Grid { get; set; }

    public override bool EnableState
    {
      get
      {
        if (DesignMode) return true;
        bool result = base.EnableState;
        if (result && (Grid != null) && Grid.Active)
        {
          if (Grid.RowCount > 0)
          {
            if (Grid.Row >= Grid.DataRowOffset)
            {
              return true;
            }
          }
        }
        return result;
      }
    }

    protected override bool VisibleState
    {
      get { return base.VisibleState; }
    }

    public BRITETIXRecordGridAction()
    {
      // These match the DefaultValue attributes, so the designer does not serialize unchanged
      // values.
      EnabledAtTotalRow = false;
      VisibleAtTotalRow = true;
    }

    protected virtual bool EvalEnableState(IGSPRecord record)
    {
      // An empty expression always enables. Otherwise the expression is translated through the
      // data-source variable handler and evaluated on the record as a boolean, with an empty
      // translation meaning disabled. The handler is disposed once evaluation ends.
      if (string.IsNullOrEmpty(EnableExpr)) return true;
      using (BRITETIXDataSourceVarHandler handler = new BRITETIXDataSourceVarHandler(this, EnableExpr, null, null, null))
      {
        if (!string.IsNullOrEmpty(handler.TransExpr))
          return record.EvalExpr(handler.TransExpr).AsBoolean;
      }
      return false;
    }

    protected int GridBodyRowCount
    {
      get
      {
        if ((Grid == null) || !Grid.Active) return 0;
        // Row count minus fixed rows plus fixed edit rows; for example, 10 rows with 1 fixed row
        // and 0 fixed edit rows gives 9.
        return Grid.RowCount - Grid.FixedRows + Grid.FixedEditRows;
      }
    }

    public int GridDataRowCount
    {
      get
      {
        if ((Grid == null) || !Grid.Active) return 0;
        return Grid.RowCount;
      }
    }

    protected bool IsRowSelection
    {
      // True only when there is exactly one selection and it is a row selection. Grid must be
      // assigned, as it is read without a null check.
      get { return (Grid.Selections != null) && (Grid.Selections.Count == 1) && (Grid.Selections[0].Type == TSelectionType.stRowSelection); }
    }

    protected GSPDBDataSource DataSource
    {
      get { return GetDataSource(); }
    }
  }
}
