// Stand-in for ComponentOne C1Excel (C1.C1Excel), handing on to NPOI: the book. Save writes the sheets held
// in memory to an .xls file (NPOI HSSF); Load reads an .xls or .xlsx file (NPOI WorkbookFactory) into them.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace C1.C1Excel
{
    public class C1XLBook
    {
        /// <summary>Twips in the width of one character of the default font (7 pixels of 15 twips).</summary>
        internal const int TwipsPerChar = 105;

        public C1XLBook()
        {
            Sheets = new XLSheetCollection();
            Sheets.Add();
        }

        public XLSheetCollection Sheets { get; }

        /// <summary>Replaces the sheets with those of the file: cell values, row heights and outline levels,
        /// column widths and merged ranges.</summary>
        public void Load(string AFileName)
        {
            IWorkbook LWorkbook;
            using (FileStream LStream = File.OpenRead(AFileName))
            {
                LWorkbook = WorkbookFactory.Create(LStream);
            }
            Sheets.Clear();
            for (int i = 0; i < LWorkbook.NumberOfSheets; i++)
            {
                ISheet LSource = LWorkbook.GetSheetAt(i);
                XLSheet LSheet = Sheets.Add(new XLSheet(LSource.SheetName));
                LSheet.ShowGridLines = LSource.DisplayGridlines;
                LSheet.OutlinesBelow = LSource.RowSumsBelow;
                LSheet.DefaultRowHeight = LSource.DefaultRowHeight;
                LSheet.DefaultColumnWidth = (int)(LSource.DefaultColumnWidth * TwipsPerChar);
                int LColCount = 0;
                if (LSource.PhysicalNumberOfRows > 0)
                {
                    for (int r = 0; r <= LSource.LastRowNum; r++)
                    {
                        XLRow LRow = LSheet.Rows.Add();
                        IRow LSourceRow = LSource.GetRow(r);
                        if (LSourceRow == null) continue;
                        LRow.Height = LSourceRow.Height;
                        LRow.OutlineLevel = LSourceRow.OutlineLevel;
                        LColCount = Math.Max(LColCount, LSourceRow.LastCellNum);
                        foreach (ICell LSourceCell in LSourceRow)
                        {
                            object LValue = ReadValue(LSourceCell);
                            if (LValue != null) LSheet[r, LSourceCell.ColumnIndex].Value = LValue;
                        }
                    }
                }
                for (int c = LSheet.Columns.Count; c < LColCount; c++) LSheet.Columns.Add();
                for (int c = 0; c < LSheet.Columns.Count; c++)
                {
                    LSheet.Columns[c].Width = (int)(LSource.GetColumnWidth(c) * TwipsPerChar / 256);
                }
                for (int m = 0; m < LSource.NumMergedRegions; m++)
                {
                    CellRangeAddress LRange = LSource.GetMergedRegion(m);
                    LSheet.MergedCells.Add(new XLCellRange(LRange.FirstRow, LRange.LastRow, LRange.FirstColumn, LRange.LastColumn));
                }
            }
        }

        private static object ReadValue(ICell ACell)
        {
            CellType LType = ACell.CellType == CellType.Formula ? ACell.CachedFormulaResultType : ACell.CellType;
            switch (LType)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(ACell)) return ACell.DateCellValue;
                    return ACell.NumericCellValue;
                case CellType.String:
                    return ACell.StringCellValue;
                case CellType.Boolean:
                    return ACell.BooleanCellValue;
                default:
                    return null;
            }
        }

        /// <summary>Writes the sheets to an .xls file.</summary>
        public void Save(string AFileName)
        {
            HSSFWorkbook LWorkbook = new HSSFWorkbook();
            Dictionary<string, ICellStyle> LStyles = new Dictionary<string, ICellStyle>();
            for (int i = 0; i < Sheets.Count; i++)
            {
                XLSheet LSheet = Sheets[i];
                ISheet LTarget = LWorkbook.CreateSheet(LSheet.Name);
                LTarget.DisplayGridlines = LSheet.ShowGridLines;
                LTarget.RowSumsBelow = LSheet.OutlinesBelow;
                for (int c = 0; c < LSheet.Columns.Count; c++)
                {
                    if (LSheet.Columns[c].Width >= 0)
                    {
                        LTarget.SetColumnWidth(c, Math.Min(255 * 256, LSheet.Columns[c].Width * 256 / TwipsPerChar));
                    }
                }
                int LMaxLevel = 0;
                for (int r = 0; r < LSheet.Rows.Count; r++)
                {
                    XLRow LRow = LSheet.Rows[r];
                    IRow LTargetRow = LTarget.CreateRow(r);
                    if (LRow.Height >= 0) LTargetRow.Height = (short)LRow.Height;
                    LMaxLevel = Math.Max(LMaxLevel, LRow.OutlineLevel);
                    for (int c = 0; c < LRow.FCells.Count; c++)
                    {
                        XLCell LCell = LRow.FCells[c];
                        if (LCell != null && (LCell.Value != null || LCell.Style != null))
                        {
                            WriteCell(LWorkbook, LStyles, LTargetRow.CreateCell(c), LCell);
                        }
                    }
                }
                // Each run of rows at or above a level is grouped once per level, so every row ends on its own level.
                for (int LLevel = 1; LLevel <= LMaxLevel; LLevel++)
                {
                    for (int r = 0; r < LSheet.Rows.Count; r++)
                    {
                        if (LSheet.Rows[r].OutlineLevel < LLevel) continue;
                        int LFirst = r;
                        while (r + 1 < LSheet.Rows.Count && LSheet.Rows[r + 1].OutlineLevel >= LLevel) r++;
                        LTarget.GroupRow(LFirst, r);
                    }
                }
                foreach (XLCellRange LRange in LSheet.MergedCells)
                {
                    // A range of one cell merges nothing, and Excel takes none.
                    if (LRange.RowTo > LRange.RowFrom || LRange.ColumnTo > LRange.ColumnFrom)
                    {
                        LTarget.AddMergedRegion(new CellRangeAddress(LRange.RowFrom, LRange.RowTo, LRange.ColumnFrom, LRange.ColumnTo));
                    }
                }
            }
            using (FileStream LStream = File.Create(AFileName))
            {
                LWorkbook.Write(LStream);
            }
        }

        private static void WriteCell(HSSFWorkbook AWorkbook, Dictionary<string, ICellStyle> AStyles, ICell ATarget, XLCell ACell)
        {
            object LValue = ACell.Value;
            TypeCode LCode = LValue == null ? TypeCode.Empty : Type.GetTypeCode(LValue.GetType());
            if (LCode == TypeCode.Boolean) ATarget.SetCellValue((bool)LValue);
            else if (LCode >= TypeCode.SByte && LCode <= TypeCode.Decimal) ATarget.SetCellValue(Convert.ToDouble(LValue));
            else if (LCode == TypeCode.DateTime) ATarget.SetCellValue((DateTime)LValue);
            else if (LValue != null) ATarget.SetCellValue(LValue.ToString());

            // Only horizontal and vertical alignment and back colour are taken from a style, plus
            // a date format for DateTime values, and the colour is mapped to the nearest palette
            // colour. C1Excel also writes a style's font, borders and number format.
            XLStyle LStyle = ACell.Style;
            if (LStyle == null && LCode != TypeCode.DateTime) return;
            XLAlignHorzEnum LHorz = LStyle?.AlignHorz ?? XLAlignHorzEnum.Undefined;
            XLAlignVertEnum LVert = LStyle?.AlignVert ?? XLAlignVertEnum.Undefined;
            System.Drawing.Color LBack = LStyle?.BackColor ?? System.Drawing.Color.Empty;
            string LKey = string.Format("{0}|{1}|{2}|{3}", LHorz, LVert, LBack.IsEmpty ? 0 : LBack.ToArgb(), LCode == TypeCode.DateTime);
            ICellStyle LTargetStyle;
            if (!AStyles.TryGetValue(LKey, out LTargetStyle))
            {
                LTargetStyle = AWorkbook.CreateCellStyle();
                switch (LHorz)
                {
                    case XLAlignHorzEnum.Left: LTargetStyle.Alignment = HorizontalAlignment.Left; break;
                    case XLAlignHorzEnum.Center: LTargetStyle.Alignment = HorizontalAlignment.Center; break;
                    case XLAlignHorzEnum.Right: LTargetStyle.Alignment = HorizontalAlignment.Right; break;
                }
                switch (LVert)
                {
                    case XLAlignVertEnum.Top: LTargetStyle.VerticalAlignment = VerticalAlignment.Top; break;
                    case XLAlignVertEnum.Center: LTargetStyle.VerticalAlignment = VerticalAlignment.Center; break;
                    case XLAlignVertEnum.Bottom: LTargetStyle.VerticalAlignment = VerticalAlignment.Bottom; break;
                }
                if (!LBack.IsEmpty)
                {
                    LTargetStyle.FillForegroundColor = AWorkbook.GetCustomPalette().FindSimilarColor(LBack.R, LBack.G, LBack.B).Indexed;
                    LTargetStyle.FillPattern = FillPattern.SolidForeground;
                }
                if (LCode == TypeCode.DateTime) LTargetStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy h:mm");
                AStyles.Add(LKey, LTargetStyle);
            }
            ATarget.CellStyle = LTargetStyle;
        }
    }
}
