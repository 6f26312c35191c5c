/*
 * Repaints grid cells when a watched field value changes. The constructor subscribes the trigger
 * to its field schema's after-update list, and OnAfterUpdateField finds the affected grid rows and
 * invalidates this column's cell in each. A plain field matches rows by the changed record. A
 * field reached through foreign keys (ARefMasterField) matches every row whose row node belongs to
 * the view at _ViewIndex. GSPDBGridCol holds these triggers and disposes them, and Dispose
 * detaches the subscription made here.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class BRITETIXCellFieldTrigger : IGSPAfterUpdateFieldEvent, IDisposable
    {
        public BRITETIXCellFieldTrigger(GSPDBGridCol AOwner, int AViewIndex, IGSPFieldSchema AFieldSchema, bool ARefMasterField)
        {
            _Owner = AOwner;
            _ViewIndex = AViewIndex;
            _FieldSchema = AFieldSchema;
            _RefMasterField = ARefMasterField;
            // Dispose performs the matching Detach, so each trigger must be disposed before its
            // column is dropped or re-registered.
            _FieldSchema.FieldEventContainer.AfterUpdateEventList.Attach(this, "来自GSPDBGrid", false);
        }

        public void Dispose()
        {
            _FieldSchema.FieldEventContainer.AfterUpdateEventList.Detach(this);
            _FieldSchema = null;
        }

        private GSPDBGridCol _Owner;
        private int _ViewIndex;
        private bool _RefMasterField;
        private IGSPFieldSchema _FieldSchema;

        public GSPDBGrid Grid { get { return _Owner.Grid; } }

        public void OnAfterUpdateField(IGSPField AField, bool AIsExprUpdate)
        {
            int i;
            IList<int> Rows = null;
            int DataRowOffset = Grid.DataRowOffset;
            // Nothing is invalidated while the native grid has no window handle or the grid is
            // waiting for a rebuild.
            if (!Grid.NativeGrid.HandleAllocated)
                return;
            if (Grid.NeedRebuild)
                return;
            IGSPRecord FldRecord = AField.Record;

            if (!_RefMasterField)
            {
                // FindRows matches rows by the same record object. It returns null for a null
                // record, so the field is expected to have a record here.
                Rows = Grid.GridRows.FindRows(FldRecord);
            }
            else
            {
                Rows = new List<int>();
                int RowNodeCount = Grid.GridDataSource.RowNodes.Count;
                for (i = 0; i < Grid.GridRows.Count; i++)
                {
                    int Row = Grid.GridRows[i].Row;
                    // Grid row numbers include the DataRowOffset rows above the data, so
                    // subtracting the offset gives the row-node index; for example, with offset 1,
                    // row 1 maps to node 0 and row 0 gives -1 and is skipped. Rows past the last
                    // node are skipped as well.
                    if ((Row - DataRowOffset >= 0) && (Row - DataRowOffset < RowNodeCount) &&
                        (Grid.GridDataSource.ViewNodes.IndexOf(Grid.GridDataSource.RowNodes[Row - DataRowOffset].ViewNode) == _ViewIndex))
                    {
                        Rows.Add(Row);
                    }
                } // for i
            } // else _RefMasterField

            // Each matched row is repainted in this trigger's own column only.
            for (i = 0; i < Rows.Count; i++)
                Grid.InvalidateCell(_Owner.Col, Rows[i]);
        }
    }
}
