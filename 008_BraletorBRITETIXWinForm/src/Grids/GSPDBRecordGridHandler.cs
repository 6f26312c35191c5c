/*
 * Answers cell queries for a record grid in which every cell has its own field setting, read from
 * GridSetting.Cells within the ColCount by RowCount bounds. The record, record setting and rules
 * of a cell all come from that per-cell setting, cast to GSPDBRecordFieldSetting. Label cells are
 * those whose setting has IsLabel set, and a cell's title is the displayed value of the cell to
 * its left.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBRecordGridHandler : GSPDBCustomGridHandler
    {
        private GSPDBRecordGrid _Owner;

        public GSPDBRecordGridHandler(GSPDBRecordGrid AOwner)
            : base()
        {
            _Owner = AOwner;
        }

        public GSPDBRecordGridSetting GridSetting
        {
            get { return _Owner.GridSetting; }
        }

        public GSPDBRecordGrid Owner
        {
            get { return _Owner; }
        }

        /// <summary>
        /// Out-of-range cells get no format; with automatic alignment a field whose edit name
        /// starts with '&amp;' or '#' is left-justified.
        /// </summary>
        public override GSPDBCellFormat GetCellFormat(Int32 ACol, Int32 ARow)
        {
            GSPDBCellFormat result = null;
            GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(ACol, ARow);
            if (fieldSetting != null)
                result = fieldSetting.CellFormat;
            else
                result = null;
            if (result != null && result.HorzAlignment == BRITETIXHorzAlignment.haAuto)
            {
                if (!string.IsNullOrEmpty(fieldSetting.EditFieldName))
                    if (fieldSetting.EditFieldName[0] == '&' || fieldSetting.EditFieldName[0] == '#')
                        result.HorzAlignment = BRITETIXHorzAlignment.haLeftJustify;
            }
            return result;
        }

        public override GSPDBCustomFieldSetting GetFieldSetting(Int32 ACol, Int32 ARow)
        {

            // Any column or row outside the setting's bounds, or a missing grid setting, yields
            // null.
            if ((GridSetting != null) && (ACol >= 0) && (ACol < GridSetting.ColCount) && (ARow >= 0) && (ARow < GridSetting.RowCount))
                return GridSetting.Cells(ACol, ARow);
            else
                return null;
        }

        public override GSPDBCustomGridRules GetGridRules(Int32 ACol, Int32 ARow)
        {
            GSPDBRecordSetting recordSetting = GetRecordSetting(ACol, ARow);
            if (recordSetting == null)
                return null;
            return recordSetting.Rules;
        }

        public override String GetInvalidValueLabel()
        {
            if (GridSetting == null)
                return string.Empty;

            return GridSetting.InvalidValueLabel;
        }

        /// <summary>
        /// The bounds are checked before the cast so an out-of-range cell returns false instead of
        /// reading IsLabel from a null setting.
        /// </summary>
        public override Boolean GetIsLabel(Int32 ACol, Int32 ARow)
        {

            return (GridSetting != null) && (ACol >= 0) && (ACol < GridSetting.ColCount) && (ARow >= 0) && (ARow < GridSetting.RowCount) && 
                   ((GSPDBRecordFieldSetting)GetFieldSetting(ACol, ARow)).IsLabel;
        }

        public override IGSPRecord GetRecord(Int32 ACol, Int32 ARow)
        {
            GSPDBRecordFieldSetting fieldSetting = (GSPDBRecordFieldSetting)GetFieldSetting(ACol, ARow);
            if (fieldSetting == null)
                return null;
            return fieldSetting.BRITETIXRecord;
        }

        public GSPDBRecordSetting GetRecordSetting(Int32 ACol, Int32 ARow)
        {
            GSPDBRecordFieldSetting fieldSetting = (GSPDBRecordFieldSetting)GetFieldSetting(ACol, ARow);
            if (fieldSetting == null)
                return null;
            return fieldSetting.RecordSetting;
        }

        /// <summary>
        /// The title is the displayed value one column to the left in the same row, so cell (3, 2)
        /// takes the value at (2, 2); column 0 gets an empty list.
        /// </summary>
        public override IList<String> GetTitle(Int32 ACol, Int32 ARow)
        {

            IList<String> result = new List<String>();
            if (ACol > 0)
                result.Add(this.Owner.GetCellValue(ACol - 1, ARow));
            return result;
        }
    }
}
