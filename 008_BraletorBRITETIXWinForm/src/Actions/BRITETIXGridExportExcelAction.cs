/*
 * Exports the grid to Excel through GSPDBGridToExcel, using four option flags from the designer.
 * The action is enabled only while the grid has data rows.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.ComponentModel;
    using Braletor.BRITETIX.WinForm;
    using Braletor.BRITETIX.WinForm.Grids;

    [BRITETIXActionAttribute]
    public class BRITETIXGridExportExcelAction : BRITETIXGridAction
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public bool IncludeTitle { get; set; }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public bool IncludeTotal { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public bool IncludeFixedCol { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public bool ShowOptionForm { get; set; }

        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                return base.EnableState &&
                       GridDataRowCount > 0;
            }
        }

        public BRITETIXGridExportExcelAction()
        {
            InitializeComponent();
            IncludeTitle = true;
            IncludeTotal = false;
            IncludeFixedCol = false;
            ShowOptionForm = false;
        }

        /// <summary>
        /// Caption and tooltip get the same text.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "导出Excel";
            ToolTipText = "导出Excel"; 
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // The last argument is always true and is not exposed as a property.
            GSPDBGridToExcel.Execute(Grid, IncludeTitle,
                  IncludeTotal, IncludeFixedCol, ShowOptionForm, true);
        }
    }
}
