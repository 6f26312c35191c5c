using System;
using System.Collections.Generic;
using System.Linq;
using C1.C1Excel;
using System.Windows.Forms;
using Braletor.GEP.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// 用于把绑定GSPDBRecordGrid类型的网格数据导出到Excel文件中
    /// </summary>
    public class GSPDBRecordGridToExcel
    {
        #region 字段
        private C1XLBook _xlBook;
        /// <summary>
        /// 容纳Excel中合并区域的容器
        /// </summary>
        private IList<Rect> FMergeRectAry;
        /// <summary>
        /// 是否包含固定列。
        /// </summary>
        private Boolean FIncludeFixedCol = true;
        #endregion 字段

        #region constructor
        /// <summary>
        /// 构造器
        /// </summary>
        public GSPDBRecordGridToExcel(GSPDBRecordGrid AGird)
        {
            _xlBook = new C1XLBook();
            // A new book may already contain a sheet. One is added only when it has none, so
            // Sheets[0] always exists.
            if (_xlBook.Sheets.Count == 0)
            {
                _xlBook.Sheets.Add();
            }
        }

        /// <summary>
        /// 构造器
        /// </summary>
        public GSPDBRecordGridToExcel(GSPDBRecordGridToExcelRec[] AGrids)
        {
            _xlBook = new C1XLBook();
            // Sheets are added until there is one per grid entry. Sheet i is named after entry i
            // and later receives grid i.
            while (_xlBook.Sheets.Count < AGrids.Length)
            {
                _xlBook.Sheets.Add();
            }
            for (Int32 i = AGrids.GetLowerBound(0); i <= AGrids.GetUpperBound(0); i++)
            {
                _xlBook.Sheets[i].Name = AGrids[i].SheetName;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// 返回导出Excel的保存文件名，存储用户选择的保存的Excel文件的完整路径名，
        /// 如果用户取消了对话框，则返回为Null
        /// </summary>
        /// <returns>存储用户选择的保存的Excel文件的完整路径名，如果用户取消了对话框，则返回为Null</returns>
        public static String GetSaveFileName()
        {
            SaveFileDialog LSaveDialog = new SaveFileDialog();
            LSaveDialog.OverwritePrompt = true;
            LSaveDialog.Filter = "Excel文件|*.xls|所有文件|*.*";
            LSaveDialog.DefaultExt = "*.xls";
            LSaveDialog.Title = "导出到Excel文件";
            if(LSaveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The save dialog allows a single selection, so the first name is the chosen path.
                return LSaveDialog.FileNames[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 判断是否是以树形表方式显示
        /// </summary>
        private Boolean ShowAsTree(GSPDBRecordGrid AGrid)
        {
            // Tree display adds one Excel column that is not mapped to any grid column.
            return AGrid.GridSetting.ShowAsTree;
        }

        /// <summary>
        /// 根据当前是否包含固定列标志某个Excel表格列对应的网格列的编号，不包括树形表情况下的树形列
        /// </summary>
        /// <param name="AGrid"></param>
        /// <param name="ACol">Excel表格列编号</param>
        /// <returns>如果这一列是树形列，返回-1，否则，返回网格列编号</returns>
        private Int32 ExcelColToGridCol(GSPDBRecordGrid AGrid, Int32 ACol)
        {
            Int32 LGridCol;
            // Fixed columns that are not edit columns are the ones that can be left out of the
            // export.
            Int32 LFixedCol = AGrid.FixedCols - AGrid.FixedEditCols;
            if (!FIncludeFixedCol)
            {
                if (!ShowAsTree(AGrid))
                {
                    // Without fixed columns and without a tree, Excel column 0 maps to the first
                    // non-fixed grid column. Example: with 2 such fixed columns, Excel column 0
                    // becomes grid column 2.
                    LGridCol = ACol + LFixedCol;
                }
                else
                {
                    if (ACol == 0)
                    {
                        // In tree display, Excel column 0 is the tree column, which has no grid
                        // column, so -1 is returned.
                        LGridCol = -1;
                    }
                    else
                    {
                        // The tree column takes one Excel column, so the grid index is shifted
                        // back by one. Example: with 2 fixed columns, Excel column 1 becomes grid
                        // column 2.
                        LGridCol = ACol + LFixedCol - 1;
                    }
                }
            }
            else
            {
                if (ACol < LFixedCol)
                {
                    LGridCol = ACol;
                }
                else
                {
                    if (!ShowAsTree(AGrid))
                    {
                        LGridCol = ACol;
                    }
                    else
                    {
                        // With fixed columns included, the tree column sits right after the fixed
                        // columns in Excel.
                        if (ACol == LFixedCol)
                        {
                            LGridCol = -1;
                        }
                        else
                        {
                            LGridCol = ACol - 1;
                        }
                    }
                }
            }
            return LGridCol;
        }

        /// <summary>
        /// 执行网格数据的导出的过程
        /// </summary>
        /// <param name="ASheet">第一个表格指针</param>
        private Boolean DoExport(XLSheet ASheet, GSPDBRecordGrid AGrid)
        {
            // The merge list is rebuilt for each sheet, so rectangles from one grid never carry
            // over to the next sheet.
            FMergeRectAry = new List<Rect>();
            InitSheet(ASheet, AGrid);
            Int32 LExcelRow = 0;
            for (Int32 LRow = 0; LRow < AGrid.RowCount; LRow++)
            {
                // Excel columns cover the exported grid columns plus the tree column, and each
                // one is mapped back to a grid column through ExcelColToGridCol.
                for (Int32 LExcelCol = 0; LExcelCol < ExcelColCount(AGrid); LExcelCol++)
                {
                    Boolean LStrField = false;
                    Int32 LGridCol = ExcelColToGridCol(AGrid, LExcelCol);

                    // Only the top-left cell of a merged block gets a value and style; the other
                    // cells of the block only widen or lengthen a rectangle that already exists,
                    // so Excel keeps one value per merged area.
                    if (IsTopLeftCell(AGrid, LGridCol, LRow, LExcelCol, LExcelRow))
                    {
                        String LValue = AGrid.GetCellValue(LGridCol, LRow);
                        //Excel中int和double类型可以和其它类型混合放置，所以主要考虑数据类型为文本的情况
                        GSPDBCustomFieldSetting LFieldSetting = AGrid.GetFieldSetting(LGridCol, LRow);
                        if ((LFieldSetting != null) && (!String.IsNullOrEmpty(LValue)))
                        {
                            switch (LFieldSetting.DisplayExprDataType)
                            {
                                case TGEPDataType.dtString://文本类型
#if false // the GEP types have one string and one float type
                                case BRITETIXDataType.gsText:
#endif
                                    LStrField = true;
                                    // Text that reads as an integer is written as a number so that
                                    // Excel stores it as numeric. Convert.ToInt32 throws for
                                    // values outside the Int32 range.
                                    if (Braletor.Common.GrandStrUtils.IsInteger(LValue))
                                    {
                                        ASheet[LExcelRow, LExcelCol].Value = Convert.ToInt32(LValue);
                                    }
                                    else
                                    {
                                        ASheet[LExcelRow, LExcelCol].Value = LValue;
                                    }
                                    break;
                                case TGEPDataType.dtFloat://double类型
#if false // the GEP types have one string and one float type
                                case BRITETIXDataType.gsCurrency:
#endif
                                    // Double and currency values that do not parse are kept as
                                    // text and marked as text, which changes their default
                                    // alignment below.
                                    if (Braletor.Common.GrandStrUtils.IsNumeric(LValue))
                                    {
                                        ASheet[LExcelRow, LExcelCol].Value = Convert.ToDouble(LValue);
                                    }
                                    else
                                    {
                                        LStrField = true;
                                        ASheet[LExcelRow, LExcelCol].Value = LValue;
                                    }
                                    break;
                                // Date-time values are written as their display text, not as Excel
                                // dates.
                                case TGEPDataType.dtDateTime://TDateTime类型
                                    ASheet[LExcelRow, LExcelCol].Value = LValue;
                                    break;
                                default:
                                    ASheet[LExcelRow, LExcelCol].Value = LValue;
                                    break;
                            }
                        }
                        else
                        {
                            ASheet[LExcelRow, LExcelCol].Value = LValue;
                        }
                        //设置单元格的属性
                        ICellAttribute LCellAttr = AGrid.GetCellAttr(LGridCol, LRow, TCellAttributes.caFontName | TCellAttributes.caFontSize | TCellAttributes.caFontStyles | TCellAttributes.caHorzAlign | TCellAttributes.caVertAlign);
                        // Each cell needs its own style object before alignment can be set on it.
                        if (ASheet[LExcelRow, LExcelCol].Style == null)
                        {
                            ASheet[LExcelRow, LExcelCol].Style = new C1.C1Excel.XLStyle(_xlBook);
                        }
                        switch (LCellAttr.HorzAlign)
                        {
                            case THorzAlignment.haCenter:
                                ASheet[LExcelRow, LExcelCol].Style.AlignHorz = XLAlignHorzEnum.Center;
                                break;
                            case THorzAlignment.haLeftJustify:
                                ASheet[LExcelRow, LExcelCol].Style.AlignHorz = XLAlignHorzEnum.Left;
                                break;
                            case THorzAlignment.haRightJustify:
                                ASheet[LExcelRow, LExcelCol].Style.AlignHorz = XLAlignHorzEnum.Right;
                                break;
                            case THorzAlignment.haDefault:
                                // With default alignment, text cells are aligned right and centred
                                // vertically. Other cells are left Undefined so that Excel applies
                                // its own default.
                                if (LStrField)
                                {
                                    ASheet[LExcelRow, LExcelCol].Style.AlignHorz = XLAlignHorzEnum.Right;
                                }
                                else
                                {
                                    ASheet[LExcelRow, LExcelCol].Style.AlignHorz = XLAlignHorzEnum.Undefined;
                                }
                                break;
                        }
                        switch (LCellAttr.VertAlign)
                        {
                            case TVertAlignment.vaCenter:
                                ASheet[LExcelRow, LExcelCol].Style.AlignVert = XLAlignVertEnum.Center;
                                break;
                            case TVertAlignment.vaTopJustify:
                                ASheet[LExcelRow, LExcelCol].Style.AlignVert = XLAlignVertEnum.Top;
                                break;
                            case TVertAlignment.vaBottomJustify:
                                ASheet[LExcelRow, LExcelCol].Style.AlignVert = XLAlignVertEnum.Bottom;
                                break;
                            case TVertAlignment.vaDefault:
                                if (LStrField)
                                {
                                    ASheet[LExcelRow, LExcelCol].Style.AlignVert = XLAlignVertEnum.Center; ;
                                }
                                else
                                {
                                    ASheet[LExcelRow, LExcelCol].Style.AlignVert = XLAlignVertEnum.Undefined;
                                }
                                break;
                        }
                    }
                }
                LExcelRow++;
            }
            // Merging has to wait until every cell is scanned, because the rectangles only reach
            // their full size at the end.
            MergeSheet(ASheet);
            return true;
        }

        /// <summary>
        /// 返回Excel列数
        /// </summary>
        private Int32 ExcelColCount(GSPDBRecordGrid AGrid)
        {
            Int32 LCount = AGrid.ColCount;
            if (!FIncludeFixedCol)
            {
                LCount -= AGrid.FixedCols - AGrid.FixedEditCols;
            }
            if (ShowAsTree(AGrid))
            {
                LCount++;
            }
            return LCount;
        }

        /// <summary>
        /// 获取Excel行数
        /// </summary>
        private Int32 ExcelRowCount(GSPDBRecordGrid AGrid)
        {
            return AGrid.RowCount;
        }


        /// <summary>
        /// 初始化Excel页面，设置行列数量
        /// </summary>
        private void InitSheet(XLSheet ASheet, GSPDBRecordGrid AGrid)
        {
            Int32 LRecordCount = ExcelRowCount(AGrid);
            // The sheet is cleared first, so rows and columns always match the grid's counts
            // exactly.
            ASheet.Rows.Clear();
            ASheet.Columns.Clear();

            Int32 LRow = 0;
            for (Int32 i = 0; i < AGrid.RowCount; i++)
            {
                ASheet.Rows.Add();
                LRow++;
            }
            for (Int32 i = 0; i < ExcelColCount(AGrid); i++)
            {
                ASheet.Columns.Add();
            }
        }

        /// <summary>
        /// 指定的行列是否在矩形区域内
        /// </summary>
        /// <param name="ATop">指定的行</param>
        /// <param name="ALeft">指定的列</param>
        /// <param name="ARect">指定的矩形区域</param>
        public bool IsTopLeftCell_InRect(Int32 ATop, Int32 ALeft, Rect ARect)
        {
            return ((ATop >= ARect.Top)
                && (ATop <= ARect.Bottom)
                && (ALeft >= ARect.Left)
                && (ALeft <= ARect.Right));
        }

        /// <summary>
        /// 该单元格是否为单元格的左上角，
        /// 即该单元格拥有与之相邻的左边和上边的相同的MergeRow/MergeCol属性值而且没有合并该单元格
        /// </summary>
        /// <param name="AGrid">目标网格</param>
        /// <param name="ACol">目标判断单元格列</param>
        /// <param name="ARow">目标判断单元格行</param>
        /// <param name="AExcelCol">目标判断单元格在Excel中的对应列</param>
        /// <param name="AExcelRow">目标判断单元格在Excel中的对应行</param>
        private Boolean IsTopLeftCell(GSPDBRecordGrid AGrid, Int32 ACol, Int32 ARow, Int32 AExcelCol, Int32 AExcelRow)
        {
            Boolean result = true;
            ICellAttribute LCellAttr;
            // A MergeID of zero means the cell is not merged. Equal non-zero IDs in adjacent cells
            // mean they belong to the same merged block.
            LCellAttr = AGrid.GetCellAttr(ACol, ARow, TCellAttributes.caMergeID);
            UInt32 LMergeID = LCellAttr.MergeID;
            //非合并单元格，可以输出
            if (LMergeID == 0)
            {
                return result;
            }
            //横向检查
            if (ACol > 0)
            {
                LCellAttr = AGrid.GetCellAttr(ACol - 1, ARow, TCellAttributes.caMergeID);
                if (LCellAttr.MergeID == LMergeID)
                {
                    // The search goes from the newest rectangle back, because the rectangle that
                    // holds the left neighbour is usually the most recently added one.
                    for (Int32 i = FMergeRectAry.Count - 1; i >= 0; i--)
                    {
                        if (IsTopLeftCell_InRect(AExcelRow, AExcelCol - 1, FMergeRectAry[i]))
                        {
                            // Growing Right to the current Excel column stretches the block one
                            // column at a time. Example: a block starting at column 2 that covers
                            // grid columns 2, 3 and 4 ends with Right = 4.
                            FMergeRectAry[i].Right = AExcelCol;
                            return false;
                        }
                    }
                }
            }
            //纵向检查
            if (ARow > 0)
            {
                LCellAttr = AGrid.GetCellAttr(ACol, ARow - 1, TCellAttributes.caMergeID);
                if (LCellAttr.MergeID == LMergeID)
                {
                    // Vertical growth only applies when no rectangle held the left neighbour. A
                    // block that spans several rows and columns grows downward through its first
                    // column, and the later columns in each row then land inside it on the
                    // horizontal check.
                    for (Int32 i = FMergeRectAry.Count - 1; i >= 0; i--)
                    {
                        if (IsTopLeftCell_InRect(AExcelRow - 1, AExcelCol, FMergeRectAry[i]))
                        {
                            // Setting Bottom to the current row stretches the rectangle downward
                            // as rows are scanned top to bottom. Row-by-row order is what makes
                            // this work.
                            FMergeRectAry[i].Bottom = AExcelRow;
                            return false;
                        }
                    }
                }
            }
            //需要加入新矩形区域了
            Rect rect = new Rect();
            FMergeRectAry.Add(rect);
            rect.Top = AExcelRow;
            rect.Bottom = AExcelRow;
            rect.Left = AExcelCol;
            rect.Right = AExcelCol;
            return result;
        }

        /// <summary>
        /// 合并Excel工作单内的所有合并区域
        /// </summary>
        /// <param name="ASheet">需要被合并的工作表</param>
        private void MergeSheet(XLSheet ASheet)
        {
            for (Int32 i = 0; i < FMergeRectAry.Count; i++)
            {
                XLCellRange LRange = new XLCellRange(FMergeRectAry[i].Top, FMergeRectAry[i].Bottom, FMergeRectAry[i].Left, FMergeRectAry[i].Right);
                ASheet.MergedCells.Add(LRange);
                // Horizontal centring is applied only to blocks wider than one column. Every
                // merged block is centred vertically.
                if (FMergeRectAry[i].Right > FMergeRectAry[i].Left)
                {
                ASheet.GetCell(FMergeRectAry[i].Top, FMergeRectAry[i].Left).Style.AlignHorz = XLAlignHorzEnum.Center;
                }
                ASheet.GetCell(FMergeRectAry[i].Top, FMergeRectAry[i].Left).Style.AlignVert = XLAlignVertEnum.Center;
            }
            ASheet.ShowGridLines = true;
        }
        #endregion
 
        #region public methods
        /// <summary>
        /// 导出到Excel文件，弹出用户选择Excel文件保存对话框，结合当前的网格数据，组装Excel文件，导出。
        /// </summary>
        /// <returns></returns>
        public static Boolean Execute(GSPDBRecordGridToExcelRec[] AGrids, Boolean AIncludeFixedCol = false)
        {
            Boolean Result = false;
            String LFileName = GetSaveFileName();
            if (String.IsNullOrEmpty(LFileName))
            {
                return Result;
            }
            GSPDBRecordGridToExcel LToExcel = new GSPDBRecordGridToExcel(AGrids);
            // FIncludeFixedCol has to be set before DoExport, because the column mapping reads it.
            LToExcel.FIncludeFixedCol = AIncludeFixedCol;
            for (Int32 i = AGrids.GetLowerBound(0); i <= AGrids.GetUpperBound(0); i++)
            {
                LToExcel.DoExport(LToExcel._xlBook.Sheets[i], AGrids[i].Grid);
            }
            try
            {
                // Any save failure is reported as a new exception with a fixed message, and the
                // original cause is dropped.
                LToExcel._xlBook.Save(LFileName);
                Result = true;
                Braletor.BRITETIX.WinForm.MsgBox.PromptDlg("导出到Excel文件完成");
            }
            catch
            {
                throw new Exception("文件无法保存，可能该文件已经被打开，或正在被使用，请先关闭文件，然后重试。");
            }
            return Result;
        }

        /// <summary>
        /// 设置Excel表格的高宽与网格高宽相同。
        /// </summary>
        private static void SetExcelHightAndWidth(XLSheet ASheet, GSPDBRecordGrid AGrid)
        {
            // Rows and columns are reset to the sheet defaults, not to the grid sizes.
            // ASheet.Rows.Count is only the row count when the sheet has rows.
            for (Int32 i = 0; i < ASheet.Rows.Count; i++)
            {
                ASheet.Rows[i].Height = ASheet.DefaultRowHeight;
            }
            for (Int32 i = 0; i < ASheet.Columns.Count; i++)
            {
                ASheet.Columns[i].Width = ASheet.DefaultColumnWidth;
            }
        }

        /// <summary>
        /// 导出到MS Excel文件，弹出用户选择文件保存对话框，结合当前的网格数据，组装Excel文件。
        /// </summary>
        /// <returns>导出成功返回为True，否则为False。</returns>
        public static Boolean Execute(GSPDBRecordGrid AGrid, Boolean AIncludeFixedCol = false)
        {
            Boolean Result = false;
            String LFileName = GetSaveFileName();
            if (String.IsNullOrEmpty(LFileName))
            {
                return Result;
            }
            GSPDBRecordGridToExcel LToExcel = new GSPDBRecordGridToExcel(AGrid);
            try
            {
                // The wait cursor is restored in finally, even when the export or the save throws.
                AGrid.Cursor = Cursors.WaitCursor;
                LToExcel.FIncludeFixedCol = AIncludeFixedCol;
                LToExcel.DoExport(LToExcel._xlBook.Sheets[0], AGrid);
                try
                {
                    LToExcel._xlBook.Save(LFileName);
                    Result = true;
                    Braletor.BRITETIX.WinForm.MsgBox.PromptDlg("导出到Excel文件完成！");
                }
                catch
                {
                    throw new Exception("文件无法保存，可能该文件已经被打开，或正在被使用，请先关闭文件，然后重试。");
                }
            }
            catch
            {
                throw new Exception("导出到Excel文件失败！");
            }
            finally
            {
                AGrid.Cursor = Cursors.Default;
            }
            return Result;
        }
        #endregion
    }
}
