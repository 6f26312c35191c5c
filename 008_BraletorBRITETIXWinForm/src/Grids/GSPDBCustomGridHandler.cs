/*
 * Abstract base for grid cell handlers: subclasses supply the field setting, cell format, rules
 * and record for a (column, row) cell, and the base builds field lookup, tree queries and table
 * access on top of GetRecord and GetFieldSetting. Most virtual members return a "nothing here"
 * answer (null, false or -1), so a subclass overrides only the kinds of rows it has. GetField
 * first sends filter-row cells to GetFilterField, then resolves a field name from the cell's
 * setting and looks it up in the cell's record.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public abstract class GSPDBCustomGridHandler
    {
        public abstract String GetInvalidValueLabel();
        public abstract GSPDBCustomFieldSetting GetFieldSetting(Int32 ACol, Int32 ARow);
        public abstract GSPDBCellFormat GetCellFormat(Int32 ACol, Int32 ARow);
        public abstract GSPDBCustomGridRules GetGridRules(Int32 ACol, Int32 ARow);
        public abstract IGSPRecord GetRecord(Int32 ACol, Int32 ARow);

        public virtual GSPDBColSetting GetColSetting(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        /// <summary>
        /// Filter cells skip field settings entirely. For edit access the edit field name is used;
        /// for any other type the save field name is preferred, falling back to the edit name when
        /// the save name is empty. A cell with no field setting yields null.
        /// </summary>
        public IGSPField GetField(Int32 ACol, Int32 ARow, GSPDBFieldSettingType AType = GSPDBFieldSettingType.gftEdit)
        {
            if (GetIsFilter(ACol, ARow))
                return GetFilterField(ACol);

            GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(ACol, ARow);
            String name = String.Empty;

            if (fieldSetting == null)
                return null;

            if (AType == GSPDBFieldSettingType.gftEdit)
                name = fieldSetting.EditFieldName;
            else
            {
                if (String.IsNullOrEmpty(fieldSetting.SaveFieldName))
                    name = fieldSetting.EditFieldName;
                else
                    name = fieldSetting.SaveFieldName;
            }
            return GetField(ACol, ARow, name);
        }

        public IGSPField GetField(Int32 ACol, Int32 ARow, String AFieldName)
        {
            IGSPRecord record;

            if (String.IsNullOrEmpty(AFieldName))
                return null;

            // A single leading '&' or '#' is stripped before the lookup, so "#Amount" finds the
            // field "Amount"; an empty name or a cell without a record gives null.
            if (AFieldName[0].Equals('&') || AFieldName[0].Equals('#'))
                AFieldName = AFieldName.Substring(1, AFieldName.Length - 1);

            record = GetRecord(ACol, ARow);
            if (record == null)
                return null;

            return record.FindField(AFieldName);
        }

        public virtual IGSPRecord GetHeaderRowAssocRecord(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        public virtual Int32 GetHeaderRowAssocRecordRow(Int32 ACol, Int32 ARow)
        {
            return -1;
        }

        public virtual GSPDBHeaderRowFieldSetting GetHeaderRowFieldSetting(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        public virtual Boolean GetIsHeader(Int32 ACol, Int32 ARow)
        {
            return false;
        }

        public virtual Boolean GetIsLabel(Int32 ACol, Int32 ARow)
        {
            return false;
        }

        /// <summary>
        /// Leaf, root and level queries all ask the cell's record with an empty argument; a cell
        /// with no record gives false, or -1 for the level.
        /// </summary>
        public virtual Boolean GetIsLeaf(Int32 ACol, Int32 ARow)
        {
            IGSPRecord ARecord = GetRecord(ACol, ARow);
            if (ARecord == null)
                return false;
            return ARecord.IsLeaf("");
        }

        public virtual Boolean GetIsFilter(Int32 ACol, Int32 ARow)
        {
            return false;
        }

        public virtual Boolean GetIsRoot(Int32 ACol, Int32 ARow)
        {
            IGSPRecord ARecord = GetRecord(ACol, ARow);
            if (ARecord == null)
                return false;
            return ARecord.IsRoot("");
        }

        public virtual Boolean GetIsTitle(Int32 ACol, Int32 ARow)
        {
            return false;
        }

        public virtual Boolean GetIsTotal(Int32 ACol, Int32 ARow)
        {
            return false;
        }

        public virtual Int32 GetLevel(Int32 ACol, Int32 ARow)
        {
            IGSPRecord ARecord = GetRecord(ACol, ARow);
            if (ARecord == null)
                return -1;
            return ARecord.Level("");
        }

        public virtual IGSPField GetFilterField(Int32 ACol)
        {
            return null;
        }

        /// <summary>
        /// The table is taken from the cell's record, so cells without a record, such as header or
        /// total rows in subclasses, get null unless this is overridden.
        /// </summary>
        public virtual IGSPTable GetTable(Int32 ACol, Int32 ARow)
        {
            IGSPRecord ARecord = GetRecord(ACol, ARow);
            if (ARecord == null)
                return null;
            else
                return ARecord.Table;
        }

        public virtual IList<String> GetTitle(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        public virtual GSPDBTitleCell GetTitleCell(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        public virtual IGSPRecord GetTotalRowAssocRecord(Int32 ACol, Int32 ARow)
        {
            return null;
        }

        public virtual Int32 GetTotalRowAssocRecordRow(Int32 ACol, Int32 ARow)
        {
            return -1;
        }

        public virtual GSPDBTotalRowFieldSetting GetTotalRowFieldSetting(Int32 ACol, Int32 ARow)
        {
            return null;
        }
    }
}
