/*
 * Keeps record-grid cells in step with the data they show. Each cell trigger subscribes to one
 * source when it is built and answers by invalidating its own cell on the grid's native grid. The
 * three sources are a field schema's after-update list, an expression evaluator, and a field
 * setting's visible-condition parser. A repaint is skipped while there is no allocated handle or a
 * rebuild is pending, and Dispose ends the subscription. The data source types hold the grid's
 * list of sources, addressed by position.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// One data source of a GSPDBRecordGrid; a field setting's DataSourceID is its index.
    /// </summary>
    public class DataSourceItem
    {
        public DataSourceItem(GSPDBDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public GSPDBDataSource DataSource { get; set; }
    }

    /// <summary>
    /// The data sources of a GSPDBRecordGrid (DataSourceList).
    /// </summary>
    public class DataSourceCollection : List<DataSourceItem>
    {
        /// <summary>
        /// Returns the new wrapper so the caller can keep it. Duplicates are not checked, so adding
        /// the same source twice gives it two positions.
        /// </summary>
        public DataSourceItem Add(GSPDBDataSource dataSource)
        {
            DataSourceItem item = new DataSourceItem(dataSource);
            Add(item);
            return item;
        }
    }

    /// <summary>
    /// Repaints a record-grid cell when a field it shows is updated.
    /// </summary>
    public class BRITETIXRecordCellFieldTrigger : IGSPAfterUpdateFieldEvent, IDisposable
    {
        /// <summary>
        /// Column and row are fixed at construction, and the trigger repaints only that cell.
        /// </summary>
        private GSPDBRecordGrid _Grid;
        private int _Col;
        private int _Row;
        private IGSPFieldSchema _FieldSchema;

        public BRITETIXRecordCellFieldTrigger(GSPDBRecordGrid AGrid, int ACol, int ARow, IGSPFieldSchema AFieldSchema, bool ARefMasterField)
        {
            _Grid = AGrid;
            _Col = ACol;
            _Row = ARow;
            _FieldSchema = AFieldSchema;
            _FieldSchema.FieldEventContainer.AfterUpdateEventList.Attach(this, "来自GSPDBRecordGrid", false);
        }

        public void Dispose()
        {
            if (_FieldSchema != null)
                _FieldSchema.FieldEventContainer.AfterUpdateEventList.Detach(this);
            _FieldSchema = null;
        }

        public void OnAfterUpdateField(IGSPField AField, bool AIsExprUpdate)
        {
            // Without a native grid or an allocated handle there is nothing to invalidate, and
            // while NeedRebuild is set the repaint is skipped as well.
            if (_Grid.NativeGrid == null || !_Grid.NativeGrid.HandleAllocated || _Grid.NeedRebuild)
                return;
            _Grid.NativeGrid.InvalidateCell(_Col, _Row);
        }
    }

    /// <summary>
    /// Repaints a record-grid cell when an expression it shows changes value.
    /// </summary>
    public class BRITETIXRecordCellEvaluatorTrigger : IGSPEvaluatorRefreshValueEvent, IDisposable
    {
        private GSPDBRecordGrid _Grid;
        private int _Col;
        private int _Row;
        private IGSPExprEvaluator _ExprEvaluator;

        public BRITETIXRecordCellEvaluatorTrigger(GSPDBRecordGrid AGrid, int ACol, int ARow, IGSPExprEvaluator AEvaluator)
        {
            _Grid = AGrid;
            _Col = ACol;
            _Row = ARow;
            _ExprEvaluator = AEvaluator;
            AEvaluator.AttathRefreshValueEvent(this, false);
        }

        /// <summary>
        /// Disposes the evaluator itself instead of detaching from it, so the trigger owns it. A
        /// second Dispose does nothing because the field is cleared.
        /// </summary>
        public void Dispose()
        {
            if (_ExprEvaluator != null)
                GrandSysUtils.DisposeObject(_ExprEvaluator, true);
            _ExprEvaluator = null;
        }

        public void OnEvaluatorRefreshValue(IGSPExprEvaluator AEvaluator)
        {
            // Same guard as the field trigger, plus a check that the grid itself is not disposed.
            if (_Grid.IsDisposed || _Grid.NativeGrid == null || !_Grid.NativeGrid.HandleAllocated || _Grid.NeedRebuild)
                return;
            _Grid.NativeGrid.InvalidateCell(_Col, _Row);
        }
    }

    /// <summary>
    /// Shows or hides a record-grid cell by its field setting's visible condition.
    /// </summary>
    public class BRITETIXRecordCellVislbleTrigger : IDisposable
    {
        private GSPDBRecordGrid _Grid;
        private GSPDBRecordFieldSetting _FieldSetting;

        public BRITETIXRecordCellVislbleTrigger(GSPDBRecordGrid AGrid, GSPDBRecordFieldSetting AFieldSetting)
        {
            _Grid = AGrid;
            _FieldSetting = AFieldSetting;
            // Without a visible condition the trigger subscribes to nothing and leaves Visible
            // unchanged. Refresh relies on this, because it uses the parser without a null check.
            if (_FieldSetting.VisibleConditionParser != null)
            {
                _FieldSetting.VisibleConditionParser.RefreshValue += DoRefreshValue;
                // Evaluates once now, so Visible is correct before the first change arrives.
                Refresh();
            }
        }

        private void DoRefreshValue(object sender, RefreshValueEventArgs e)
        {
            // Visible is updated even when there is no handle; only the repaint needs the native
            // grid.
            Refresh();
            if (_Grid.NativeGrid != null && _Grid.NativeGrid.HandleAllocated)
                _Grid.NativeGrid.InvalidateCell(_FieldSetting.ColNo, _FieldSetting.RowNo);
        }

        private void Refresh()
        {
            GSPDBGridSettingParser parser = _FieldSetting.VisibleConditionParser;
            parser.Evaluate(_FieldSetting.RowNo, _FieldSetting.ColNo, _FieldSetting.BRITETIXRecord);
            // A missing or invalid result shows the cell, and only a valid false hides it. For
            // example, a false result gives Visible false, while an invalid result gives Visible
            // true.
            _FieldSetting.Visible = parser.Parser.Result == null || parser.Parser.Result.IsInvalid || parser.Parser.Result.AsBoolean;
        }

        public void Dispose()
        {
            if (_FieldSetting != null && _FieldSetting.VisibleConditionParser != null)
                _FieldSetting.VisibleConditionParser.RefreshValue -= DoRefreshValue;
            _FieldSetting = null;
        }
    }
}
