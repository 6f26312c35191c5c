/*
 * Makes an action depend on a GSPDBGrid: its enabled and visible states follow the kind of row
 * currently selected in the grid, and subclasses get row counts, the selection kind and the grid's
 * data source. Both state properties map the grid's current row to a row node by subtracting
 * DataRowOffset, then consult EnabledAtTotalRow or VisibleAtTotalRow when that node is a header or
 * total row. In design mode both states are always true, whatever the grid holds. EvalEnableState
 * turns EnableExpr into an evaluable expression and evaluates it against a given record.
 */
using System;
using System.ComponentModel;

using Braletor.BRITETIX.WinForm.Grids;

namespace Braletor.BRITETIX.WinForm.Actions
{
    [BRITETIXAction]
    public class BRITETIXGridAction : BRITETIXAction
    {
        /// <summary>
        /// 是否允许在网格合计行
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public bool EnabledAtTotalRow { get; set; }

        /// <summary>
        /// 是否允许在网格合计行显示
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(true),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public bool VisibleAtTotalRow { get; set; }

        /// <summary>
        /// 网格组件
        /// </summary>
        [Category("BRITETIX"),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public virtual GSPDBGrid Grid { get; set; }

        /// <summary>
        /// 使能态
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (this.DesignMode)
                {
                    return true;
                }

                bool b = base.EnableState;
                // The row check runs only when the base allows enabling and the grid is active,
                // has row nodes and its current row is not above DataRowOffset; e.g. Row 3 with
                // DataRowOffset 1 reads RowNodes[2].
                if (b
                    && Grid != null
                    && Grid.Active
                    && Grid.GridDataSource.RowNodes.Count > 0
                    && Grid.Row >= Grid.DataRowOffset)
                {
                    GSPDBGridRowType rowType = Grid.GridDataSource.RowNodes[Grid.Row - Grid.DataRowOffset].NodeType;
                    // Flags are tested with bitwise AND, so a node that is marked header or total
                    // along with other flags still counts.
                    if ((rowType & GSPDBGridRowType.grtHeader) == GSPDBGridRowType.grtHeader
                        || (rowType & GSPDBGridRowType.grtTotal) == GSPDBGridRowType.grtTotal)
                    {
                        if (!EnabledAtTotalRow)
                        {
                            return false;
                        }
                    }

                    // Any other data row enables the action, as does a header or total row when
                    // EnabledAtTotalRow is set.
                    return true;
                }

                // With no eligible current row, or with a null grid, the base state is returned
                // unchanged.
                return b;
            }
        }

        /// <summary>
        /// 显示态
        /// </summary>
        protected override bool VisibleState
        {
            get
            {
                if (this.DesignMode)
                {
                    return true;
                }
                // Uses the same row mapping as EnableState, but here a hidden header or total row
                // is the only case that overrides the base.
                if (base.VisibleState
                    && Grid != null
                    && Grid.Active
                    && Grid.GridDataSource.RowNodes.Count > 0
                    && Grid.Row >= Grid.DataRowOffset)
                {
                    GSPDBGridRowType rowType = Grid.GridDataSource.RowNodes[Grid.Row - Grid.DataRowOffset].NodeType;
                    if ((rowType & GSPDBGridRowType.grtHeader) == GSPDBGridRowType.grtHeader
                        || (rowType & GSPDBGridRowType.grtTotal) == GSPDBGridRowType.grtTotal)
                    {
                        if (!VisibleAtTotalRow)
                        {
                            return false;
                        }
                    }
                }
                // Otherwise the base visibility decides.
                return base.VisibleState;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXGridAction()
        {
            // These values match the DefaultValue attributes, so the designer treats the initial
            // values as defaults.
            EnabledAtTotalRow = false;
            VisibleAtTotalRow = true;
        }

        /// <summary>
        /// 使能条件表达式，遵照表达式规范
        /// </summary>
        /// <param name="record">Braletor.BRITETIX.Core.IGSPRecord,当前记录</param>
        /// <returns>bool true 使能,false 不使能</returns>
        protected virtual bool EvalEnableState(
            Braletor.BRITETIX.Core.IGSPRecord record)
        {
            // No EnableExpr means enabled, while an expression that translates to empty text means
            // disabled.
            if (string.IsNullOrEmpty(EnableExpr))
            {
                return true;
            }

            using(BRITETIXDataSourceVarHandler handler = new BRITETIXDataSourceVarHandler(this, EnableExpr, null, null, null))
            {
                string expr = handler.TransExpr;

                if (!string.IsNullOrEmpty(expr))
                {
                    // The translated text is evaluated against record and read as a boolean, so
                    // record has to be non-null here.
                    return record.EvalExpr(expr).AsBoolean;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// 表格网格体行数
        /// </summary>
        protected int GridBodyRowCount
        {
            get
            {
                if (Grid == null || !Grid.Active)
                    return 0;
                // The count is 0 for a missing or inactive grid; e.g. RowCount 10, FixedRows 2 and
                // FixedEditRows 1 give 10 - 2 + 1 = 9.
                return Grid.RowCount - Grid.FixedRows + Grid.FixedEditRows;
            }
        }

        public int GridDataRowCount
        {
            get
            {
                if (Grid == null || !Grid.Active)
                {
                    return 0;
                }
                // Counts the row nodes of Grid.DataSource, whereas the state checks above read
                // Grid.GridDataSource.
                return Grid.DataSource.RowNodes.Count;
            }
        }

        /// <summary>
        /// 是否行选择
        /// </summary>
        protected bool IsRowSelection
        {
            get
            {
                // True only for exactly one selection of row type; Grid is dereferenced without a
                // null check, so a grid must be set.
                return Grid.Selections != null
                && Grid.Selections.Count == 1
                && Grid.Selections[0].Type ==
                       TSelectionType.stRowSelection;
            }
        }

        protected GSPDBDataSource DataSource
        {
            get
            {
                return GetDataSource();
            }
        }

        /// <summary>
        /// Null when no grid is set, so DataSource can be null as well.
        /// </summary>
        protected override GSPDBDataSource GetDataSource()
        {
            if (Grid == null)
            {
                return null;
            }
            return Grid.DataSource;
        }
    }
}
