/*
 * Answers cell queries for a row-based grid whose rows are laid out as title rows, then filter
 * rows, then data rows starting at the owner's DataRowOffset. Each data row maps to an entry of
 * the data source's RowNodes; the node's type (record, header or total) chooses which setting
 * applies, and its view node's position in ViewNodes chooses the table setting. Visual columns are
 * translated to column setting indexes through the owner's GetColSettingIndex before any setting
 * list is indexed. Header and total rows find their associated record by walking sibling rows that
 * belong to the same view.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridHandler : GSPDBCustomGridHandler
    {
        private GSPDBGrid _Owner;

        public GSPDBGridHandler(GSPDBGrid AOwner)
            : base()
        {
            _Owner = AOwner;
        }

        public GSPDBGridDataSource GridDataSource
        {
            get { return Owner.GridDataSource; }
        }

        public GSPDBGridSetting GridSetting
        {
            get { return _Owner.GridSetting; }
        }

        public GSPDBGrid Owner
        {
            get { return _Owner; }
        }

        /// <summary>
        /// Number of data rows; 0 when there is no data source, so every data-row check fails.
        /// </summary>
        private Int32 GetDataRowCount()
        {
            if (GridDataSource == null)
                return 0;

            return GridDataSource.RowNodes.Count;
        }

        /// <summary>
        /// Title rows are checked first, then filter rows, then data rows. Filter row settings are
        /// indexed from the first filter row, so with 2 title rows grid row 3 uses FilterRows[1].
        /// </summary>
        public override GSPDBCellFormat GetCellFormat(Int32 ACol, Int32 ARow)
        {
            GSPDBCustomFieldSetting fieldSetting;
            GSPDBHeaderRowFieldSetting headerRowFieldSetting;
            if (GridSetting == null)
                return null;
            if (GetIsTitle(ACol, ARow))
                return GridSetting.TitleRows[ARow][_Owner.GetColSettingIndex(ACol)].CellFormat;
            if (GetIsFilter(ACol, ARow))
                return GridSetting.FilterRows[ARow - _Owner.TitleRowCount][_Owner.GetColSettingIndex(ACol)].CellFormat;
            // Negative rows and rows past the last data row get no format.
            if (ARow < 0 || ARow - _Owner.DataRowOffset >= GetDataRowCount())
                return null;
            switch (GridDataSource.RowNodes[ARow - _Owner.DataRowOffset].NodeType)
            {
                case GSPDBGridRowType.grtRecord:
                    fieldSetting = GetFieldSetting(ACol, ARow);
                    if (fieldSetting == null)
                        return null;
                    GSPDBCellFormat result = fieldSetting.CellFormat;
                    // With automatic alignment, a field whose edit name starts with '&' or '#' is
                    // given left justification.
                    if (result.HorzAlignment == BRITETIXHorzAlignment.haAuto)
                    {
                        if (!string.IsNullOrEmpty(fieldSetting.EditFieldName))
                            if (fieldSetting.EditFieldName[0] == '&' || fieldSetting.EditFieldName[0] == '#')
                                result.HorzAlignment = BRITETIXHorzAlignment.haLeftJustify;
                    }
                    return result;
                case GSPDBGridRowType.grtHeader:
                    headerRowFieldSetting = GetHeaderRowFieldSetting(ACol, ARow);
                    if (headerRowFieldSetting == null)
                        return null;
                    return headerRowFieldSetting.CellFormat;
                case GSPDBGridRowType.grtTotal:
                    GSPDBTotalRowFieldSetting totalRowFieldSetting = GetTotalRowFieldSetting(ACol, ARow);
                    if (totalRowFieldSetting == null)
                        return null;
                    return totalRowFieldSetting.CellFormat;
                default:
                    return null;
            }
        }

        /// <summary>
        /// GetColSettingIndex returning -1 means the column has no setting, which yields null.
        /// </summary>
        public override GSPDBColSetting GetColSetting(Int32 ACol, Int32 ARow)
        {
            if (GridSetting == null)
                return null;

            int colIndex = Owner.GetColSettingIndex(ACol);
            if (colIndex == -1)
                return null;
            return GridSetting.ColSettings[colIndex];
        }

        /// <summary>
        /// The table setting comes from the row's view, so non-data rows give null; a column
        /// outside 0 to ColCount - 1 also gives null.
        /// </summary>
        public override GSPDBCustomFieldSetting GetFieldSetting(Int32 ACol, Int32 ARow)
        {
            GSPDBTableSetting tableSetting = GetTableSetting(ARow);
            if (tableSetting != null)
            {
                if (ACol >= 0 && ACol < _Owner.ColCount)
                    return tableSetting.FieldSettings[Owner.GetColSettingIndex(ACol)];
            }
            return null;
        }

        public override GSPDBCustomGridRules GetGridRules(Int32 ACol, Int32 ARow)
        {
            GSPDBTableSetting tableSetting = GetTableSetting(ARow);
            if (tableSetting != null)
                return tableSetting.Rules;
            return null;
        }

        public override IGSPRecord GetHeaderRowAssocRecord(Int32 ACol, Int32 ARow)
        {
            Int32 rowIndex = GetHeaderRowAssocRecordRow(ACol, ARow);
            if (rowIndex == -1)
                return null;
            return GetRecord(ACol, rowIndex);
        }

        /// <summary>
        /// Follows next siblings past further header rows in the same view. Returns a negative
        /// value when there is no sibling and -1 when the view differs or the sibling holds no
        /// record.
        /// </summary>
        public override Int32 GetHeaderRowAssocRecordRow(Int32 ACol, Int32 ARow)
        {
            IGSPView AView;

            Int32 rowIndex = Owner.GetNextSiblingRow(ARow);
            if (rowIndex < 0)
                return rowIndex;
            AView = GetView(ACol, ARow);
            // The walk stops with -1 as soon as the sibling belongs to a different view.
            if (AView != GetView(ACol, rowIndex))
                return -1;
            // Consecutive header rows recurse onward, so header A, header B, record R all resolve
            // to R's row.
            if (GetIsHeader(ACol, rowIndex))
                return GetHeaderRowAssocRecordRow(ACol, rowIndex);
            if (GetRecord(ACol, rowIndex) == null)
                return -1;
            return rowIndex;
        }

        public override GSPDBHeaderRowFieldSetting GetHeaderRowFieldSetting(Int32 ACol, Int32 ARow)
        {
            GSPDBHeaderRowFieldSettings headerRowFieldSettings = GetHeaderRowSetting(ARow);
            if (headerRowFieldSettings != null)
                return headerRowFieldSettings[Owner.GetColSettingIndex(ACol)];
            return null;
        }

        /// <summary>
        /// The view node's index picks the table setting and the node's ExpandRowIndex picks which
        /// of that table's header rows applies.
        /// </summary>
        public GSPDBHeaderRowFieldSettings GetHeaderRowSetting(Int32 ARow)
        {
            int viewNodeIndex;

            if ((GridSetting == null) || (GridDataSource == null))
                return null;

            ARow -= _Owner.DataRowOffset;
            if ((ARow >= 0) && (ARow < GridDataSource.RowNodes.Count))
            {
                // IndexOf gives -1 when the row's view node is not in ViewNodes, which is reported
                // as no setting.
                viewNodeIndex = GridDataSource.ViewNodes.IndexOf(GridDataSource.RowNodes[ARow].ViewNode);
                if (viewNodeIndex == -1)
                    return null;
                return GridSetting.TableSettings[viewNodeIndex].HeaderRows[GridDataSource.RowNodes[ARow].ExpandRowIndex];
            }
            else
                return null;
        }

        public override String GetInvalidValueLabel()
        {
            if (GridSetting == null)
                return String.Empty;

            return GridSetting.InvalidValueLabel;
        }

        public override Boolean GetIsHeader(Int32 ACol, Int32 ARow)
        {
            if ((GridSetting == null) || (GridDataSource == null))
                return false;

            ARow -= _Owner.DataRowOffset;
            return
                (ARow >= 0) && (ARow < GridDataSource.RowNodes.Count) && (GridDataSource.RowNodes[ARow].NodeType == GSPDBGridRowType.grtHeader);
        }

        /// <summary>
        /// Filter rows are rows TitleRowCount through TitleRowCount + FilterRowCount - 1; with 1
        /// title row and 1 filter row only row 1 qualifies. No filter row settings means no filter
        /// rows at all.
        /// </summary>
        public override Boolean GetIsFilter(Int32 ACol, Int32 ARow)
        {
            if (_Owner.GridSetting == null || _Owner.GridSetting.FilterRows.Count <= 0)
                return false;
            return (ARow >= _Owner.TitleRowCount) && (ARow < (_Owner.TitleRowCount + _Owner.FilterRowCount));
        }

        /// <summary>
        /// Title rows are rows 0 to TitleRowCount - 1 and do not depend on the data source.
        /// </summary>
        public override Boolean GetIsTitle(Int32 ACol, Int32 ARow)
        {
            if (GridSetting == null)
                return false;

            return
                (ARow >= 0) && (ARow < _Owner.TitleRowCount);
        }

        public override Boolean GetIsTotal(Int32 ACol, Int32 ARow)
        {
            if ((GridSetting == null) || (GridDataSource == null))
                return false;

            ARow -= _Owner.DataRowOffset;
            return
                (ARow >= 0) && (ARow < GridDataSource.RowNodes.Count) && (GridDataSource.RowNodes[ARow].NodeType == GSPDBGridRowType.grtTotal);
        }

        /// <summary>
        /// Filter cells read the filter data source's working record; null until its model has been
        /// built.
        /// </summary>
        public override IGSPField GetFilterField(Int32 ACol)
        {
            if (_Owner.FilterDataSource == null || _Owner.FilterDataSource.FilterModel == null)
                return null;

            return _Owner.FilterDataSource.GetField(ACol);
        }

        /// <summary>
        /// Header and total rows carry no record and return null, as do rows outside the data area.
        /// </summary>
        public override IGSPRecord GetRecord(Int32 ACol, Int32 ARow)
        {
            if ((GridSetting == null) || (GridDataSource == null))
                return null;

            ARow -= _Owner.DataRowOffset;
            if ((GridDataSource.RowNodes.Count == 0) || (ARow < 0) || (ARow >= GridDataSource.RowNodes.Count))
                return null;

            ArrayList filterTypes = new ArrayList();
            filterTypes.Add(GSPDBGridRowType.grtHeader);
            filterTypes.Add(GSPDBGridRowType.grtTotal);

            if (filterTypes.Contains(GridDataSource.RowNodes[ARow].NodeType))
                return null;

            return GridDataSource.RowNodes[ARow].RecordIntf;
        }

        /// <summary>
        /// The table comes from the row's view rather than its record, so header and total rows
        /// still have a table.
        /// </summary>
        public override IGSPTable GetTable(Int32 ACol, Int32 ARow)
        {
            IGSPView AView;

            AView = GetView(ACol, ARow);
            if (AView != null)
                return AView.Table;
            else
                return null;
        }

        public GSPDBTableSetting GetTableSetting(Int32 ARow)
        {
            Int32 viewNodeIndex;

            if ((GridSetting == null) || (GridDataSource == null))
                return null;

            ARow -= _Owner.DataRowOffset;
            if ((ARow >= 0) && (ARow < GridDataSource.RowNodes.Count))
            {
                viewNodeIndex = GridDataSource.ViewNodes.IndexOf(GridDataSource.RowNodes[ARow].ViewNode);
                if (viewNodeIndex == -1)
                    return null;
                return GridSetting.TableSettings[viewNodeIndex];
            }

            return null;
        }

        /// <summary>
        /// Collects the column's caption from each title row, top to bottom; the row argument is
        /// not used.
        /// </summary>
        public override IList<String> GetTitle(Int32 ACol, Int32 ARow)
        {
            Int32 colIndex;

            if (GridSetting == null)
                return null;

            colIndex = Owner.GetColSettingIndex(ACol);
            IList<String> result = new List<String>();
            for (Int32 i = 0; i < _Owner.TitleRowCount; i++)
            {
                result.Add(GridSetting.TitleRows[i].Cells[colIndex].Caption);
            }
            return result;
        }

        public override GSPDBTitleCell GetTitleCell(Int32 ACol, Int32 ARow)
        {
            Int32 colIndex;

            if (GetIsTitle(ACol, ARow))
            {
                colIndex = Owner.GetColSettingIndex(ACol);
                return GridSetting.TitleRows[ARow].Cells[colIndex];
            }
            else
                return null;
        }

        public override IGSPRecord GetTotalRowAssocRecord(Int32 ACol, Int32 ARow)
        {
            Int32 rowIndex = GetTotalRowAssocRecordRow(ACol, ARow);
            if (rowIndex == -1)
                return null;
            return GetRecord(ACol, rowIndex);
        }

        /// <summary>
        /// Only total rows start the walk, which goes backward through previous siblings, skips
        /// consecutive total rows by recursion, and gives -1 when a sibling is in another view or
        /// holds no record. A negative result from GetPrevSiblingRow is returned as is.
        /// </summary>
        public override Int32 GetTotalRowAssocRecordRow(Int32 ACol, Int32 ARow)
        {
            IGSPView AView;

            if (!GetIsTotal(ACol, ARow))
                return -1;
            Int32 rowIndex = Owner.GetPrevSiblingRow(ARow);
            if (rowIndex < 0)
                return rowIndex;
            AView = GetView(ACol, ARow);
            if (AView != GetView(ACol, rowIndex))
                return -1;
            if (GetIsTotal(ACol, rowIndex))
                return GetTotalRowAssocRecordRow(ACol, rowIndex);
            if (GetRecord(ACol, rowIndex) == null)
                return -1;
            return rowIndex;
        }

        public override GSPDBTotalRowFieldSetting GetTotalRowFieldSetting(Int32 ACol, Int32 ARow)
        {

            if (!GetIsTotal(ACol, ARow))
                return null;
            GSPDBTotalRowFieldSettings totalRowFieldSettings = GetTotalRowSetting(ARow);
            if (totalRowFieldSettings != null)
                return totalRowFieldSettings[Owner.GetColSettingIndex(ACol)];
            return null;
        }

        /// <summary>
        /// The total check passes column -1 because only the row matters; the node's ExpandRowIndex
        /// then selects which of the table's total row settings applies.
        /// </summary>
        public GSPDBTotalRowFieldSettings GetTotalRowSetting(Int32 ARow)
        {
            Int32 viewNodeIndex;
            if ((GridSetting == null) || (GridDataSource == null))
                return null;
            if (!GetIsTotal(-1, ARow))
                return null;

            ARow -= _Owner.DataRowOffset;
            if ((ARow >= 0) && (ARow < GridDataSource.RowNodes.Count))
            {
                viewNodeIndex = GridDataSource.ViewNodes.IndexOf(GridDataSource.RowNodes[ARow].ViewNode);
                if (viewNodeIndex == -1)
                    return null;
                return GridSetting.TableSettings[viewNodeIndex].TotalRows[GridDataSource.RowNodes[ARow].ExpandRowIndex];
            }
            else
                return null;
        }

        /// <summary>
        /// The view is read from the row's view node as found in ViewNodes; rows outside the data
        /// area give null.
        /// </summary>
        public IGSPView GetView(Int32 ACol, Int32 ARow)
        {

            if ((GridSetting == null) || (GridDataSource == null))
                return null;

            ARow -= _Owner.DataRowOffset;
            if ((ARow < 0) || (ARow >= GridDataSource.RowNodes.Count))
                return null;
            return GridDataSource.ViewNodes[GridDataSource.ViewNodes.IndexOf(GridDataSource.RowNodes[ARow].ViewNode)].ViewIntf;
        }
    }
}
