/*
 * Expands grid rows, either all of them or only the current row, passing ExpandLevel through to
 * the grid. It is enabled whenever the grid has body rows.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.ComponentModel;
    using Braletor.BRITETIX.Core;

    [BRITETIXActionAttribute]
    public class BRITETIXGridExpandAction : BRITETIXGridAction
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(BRITETIXExpandType.getExpandCurRow)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public BRITETIXExpandType ExpandType { get; set; }

        /// <summary>
        /// Passed unchanged to the grid's expand methods; the default is -1.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(-1)]
        [Category("BRITETIX")]
        public int ExpandLevel { get; set; }

        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                return base.EnableState && GridBodyRowCount > 0;
            }
        }

        public BRITETIXGridExpandAction()
        {
            ExpandType = BRITETIXExpandType.getExpandCurRow;
            ExpandLevel = -1;
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // Any other ExpandType value does nothing.
            switch (ExpandType)
            {
                case BRITETIXExpandType.getExpandAll:
                    Grid.ExpandAll(ExpandLevel);
                    break;
                case BRITETIXExpandType.getExpandCurRow:
                    Grid.ExpandCurRow(ExpandLevel);
                    break;
            }
        }
    }
}
