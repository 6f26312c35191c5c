/*
 * Adds a grid action that exports the bound record grid to Excel, with designer-visible export
 * options. It is always enabled in the designer; at run time it is enabled only when the base
 * action is enabled and the grid holds at least one row. Executing it runs the base handling first
 * and then the export.
 */
using System;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.BRITETIX.WinForm.Grids.Actions;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm.Grids.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXRecordGridExportExcelAction : BRITETIXRecordGridAction
  {
    [Category("BRITETIX"), Browsable(true), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IncludeTitle { get; set; }

    [Category("BRITETIX"), Browsable(true), DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IncludeTotal { get; set; }

    [Category("BRITETIX"), Browsable(true), DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IncludeFixedCol { get; set; }

    [Category("BRITETIX"), Browsable(true), DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowOptionForm { get; set; }

    public override bool EnableState
    {
      get
      {
        if (DesignMode) return true;
        return base.EnableState && GridDataRowCount > 0;
      }
    }

    public BRITETIXRecordGridExportExcelAction()
      : base()
    {
      InitializeComponent();
      IncludeFixedCol = false;
    }

    private void InitializeComponent()
    {
      this.Text = "导出Excel";
      this.ToolTipText = "导出Excel";
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);
      GSPDBRecordGridToExcel.Execute(this.Grid, IncludeFixedCol);
    }
  }
}
