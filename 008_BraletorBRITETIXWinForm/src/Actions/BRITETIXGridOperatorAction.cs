/*
 * Base for grid actions that delegate their work to an AbstractOperator. The operator's DataSource
 * is synced whenever the grid is set, whenever the action checks as enabled, and on each
 * execution. Selected grid rows are mapped to record indexes in the data source. The operator's
 * LogCommand events are forwarded to the model provider while AutoFetchCommand is on.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Braletor.BRITETIX.WinForm.Actions.Operators;
    using Braletor.BRITETIX.WinForm.Grids;

    public class BRITETIXGridOperatorAction : BRITETIXGridAction
    {
        private AbstractOperator _dataSourceOperator;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        public bool AutoFetchCommand { get; set; }

        /// <summary>
        /// Setting the grid resyncs the operator's DataSource immediately.
        /// </summary>
        public override GSPDBGrid Grid
        {
            get { return base.Grid; }
            set
            {
                base.Grid = value;
                SetOperatorDataSource();
            }
        }

        /// <summary>
        /// Moves the LogCommand subscription from the old operator to the new one. It expects a
        /// non-null value, since it subscribes unconditionally, and assigning the same instance
        /// does nothing.
        /// </summary>
        protected AbstractOperator DataSourceOperator 
        {
            get 
            { 
                return _dataSourceOperator; 
            }
            set
            {
                if(value == _dataSourceOperator)
                {
                    return;
                }
                if (_dataSourceOperator != null)
                {
                    _dataSourceOperator.LogCommand -= OnLogCommand;
                }
                _dataSourceOperator = value;
                _dataSourceOperator.LogCommand += OnLogCommand;
            }
        }

        /// <summary>
        /// Returns null without an active grid and data source. Otherwise it skips rows below
        /// DataRowOffset and non-record nodes. Example: with offset 1 and rows 0, 2 and 3 selected,
        /// row 0 is skipped, row 2 maps to node 1 (a record at IndexInDataSource 5), and row 3 maps
        /// to a non-record node, giving [5].
        /// </summary>
        protected int[] GetSelectedRecordRows()
        {
            if (Grid == null || !Grid.Active || Grid.DataSource == null)
            {
                return null;
            }
            IList<int> rows = Grid.GetSelectedRows(false);
            List<int> result = new List<int>();
            foreach (int index in rows)
            {
                if (index >= Grid.DataRowOffset &&
                    Grid.GridDataSource.RowNodes[index - Grid.DataRowOffset].NodeType == GSPDBGridRowType.grtRecord)
                {
                    result.Add(((GSPDBGridRecordRowNode)Grid.GridDataSource.RowNodes[index - Grid.DataRowOffset]).IndexInDataSource);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The operator is resynced only when the action is enabled, so the later enablement checks
        /// see the current data source.
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                bool state = base.EnableState;
                if (state)
                {
                    SetOperatorDataSource();
                }
                return state;
            }
        }

        public BRITETIXGridOperatorAction()
        {
            AutoFetchCommand = true;
        }

        /// <summary>
        /// Forwarded only when AutoFetchCommand is on and both the data source and its model
        /// provider exist.
        /// </summary>
        private void OnLogCommand(object sender, DSLogCommandEventArgs e)
        {
            if (AutoFetchCommand &&
                DataSource != null && DataSource.ModelProvider != null)
            {
                DataSource.ModelProvider.LogCommand();
            }
        }

        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            SetOperatorDataSource();
        }

        /// <summary>
        /// The operator receives the inner DataSource of the action's DataSource, or null when the
        /// action has none.
        /// </summary>
        private void SetOperatorDataSource()
        {
            if (DataSource == null)
            {
                DataSourceOperator.DataSource = null;
            }
            else
            {
                DataSourceOperator.DataSource = DataSource.DataSource;
            }
        }
    }
}
