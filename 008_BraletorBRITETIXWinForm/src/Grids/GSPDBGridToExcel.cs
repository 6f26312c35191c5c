using Braletor.GEP.Core;
using Braletor.Common;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using C1.C1Excel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridToExcel
    {
        // Fields
        private C1XLBook _xlBook;
        private IList<Rect> FMergeRectAry;
        private bool FShowOptionsForm;
        private bool FIncludeTotal;
        private bool FIsGroupByLevel;
        private Boolean FIncludeTitile = true;
        private Boolean FIncludeFixedCol = true;

        /// <summary>
        /// 导出单个GSPDBGrid
        /// </summary>
        public GSPDBGridToExcel(GSPDBGrid AGird)
        {
            this._xlBook = new C1XLBook();
            if (this._xlBook.Sheets.Count == 0)
            {
                this._xlBook.Sheets.Add();
            }
        }


        /// <summary>
        /// 导出多个GSPDBGrid
        /// </summary>
        public GSPDBGridToExcel(GSPDBGridToExcelRec[] AGrids)
        {
            this._xlBook = new C1XLBook();
            while (this._xlBook.Sheets.Count < AGrids.Length)
            {
                this._xlBook.Sheets.Add();
            }

            for (int i = AGrids.GetLowerBound(0); i <= AGrids.GetUpperBound(0); i++)
            {
                _xlBook.Sheets[i].Name = AGrids[i].SheetName;
            }
        }

        /// <summary>
        /// Grid columns, plus one for the level column in a tree grid, minus the non-editable fixed
        /// columns when those are left out. For example, 10 columns, tree, FixedCols 3 and
        /// FixedEditCols 1 with fixed columns left out gives 10 + 1 - 2 = 9.
        /// </summary>
        private int ExcelColCount(GSPDBGrid AGrid)
        {
            int result = AGrid.ColCount;
            if (this.ShowAsTree(AGrid))
            {
                result++;
            }

            if (!FIncludeFixedCol)
            {
                result = result - (AGrid.FixedCols - AGrid.FixedEditCols);
            }
            return result;
        }

        /// <summary>
        /// Maps a sheet column to a grid column, or returns -1 for the added level column. With
        /// FixedCols 3 and FixedEditCols 1 (so num2 = 2), fixed columns included and a tree grid,
        /// sheet columns 0 and 1 map to grid 0 and 1, sheet 2 is the level column (-1), and sheet 3
        /// maps to grid 2. With fixed columns left out, sheet 0 is the level column and sheet 1
        /// maps to grid 2.
        /// </summary>
        private int ExcelColToGridCol(GSPDBGrid AGrid, int ACol)
        {
            int result;
            int num2 = AGrid.FixedCols - AGrid.FixedEditCols;
            if (!FIncludeFixedCol)
            {
                if (!this.ShowAsTree(AGrid))
                {
                    result = ACol + num2;
                }
                else if (ACol == 0)
                {
                    result = -1;
                }
                else
                    result = ACol + num2 - 1;
            }
            else if (ACol < num2)
            {
                result = ACol;
            }
            else if (!this.ShowAsTree(AGrid))
            {
                result = ACol;
            }
            else if (ACol == num2)
            {
                result = -1;
            }
            else
                result = ACol - 1;
            return result;
        }

        /// <summary>
        /// Row count expected on the sheet: filter rows are never exported, title rows only with
        /// FIncludeTitile, and non-record nodes only with FIncludeTotal.
        /// </summary>
        private int ExcelRowCount(GSPDBGrid AGrid)
        {
            int result = AGrid.RowCount - AGrid.FilterRowCount;
            if (!FIncludeTitile)
            {
                result -= AGrid.TitleRowCount;
            }
            if (!FIncludeTotal)
            {
                for (int i = 0; i < AGrid.GridDataSource.RowNodes.Count; i++)
                {
                    if (AGrid.GridDataSource.RowNodes[i].NodeType != GSPDBGridRowType.grtRecord)
                    {
                        result--;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 生成多个GSPDBGrid的时候会在Excel弹出目录选择框,单个则不会.弹出时,如果用户在目录选择框中点击取消,则不会弹出导出文件完成提示对话框
        /// </summary>
        public static bool Execute(GSPDBGridToExcelRec[] AGrids, bool AIncludeTitle = true, bool AIncludeTotal = false, bool AIncludeFixedCol = false, bool AShowOptionsForm = false, bool AIsGroupByLevel = true)
        {
            bool result = false;
            string saveFileName = "";

            //获得目录名
            saveFileName = GetSaveFileName();

            if (string.IsNullOrEmpty(saveFileName))
                return result;

            GSPDBGridToExcel convert = new GSPDBGridToExcel(AGrids);
            convert.FIncludeTitile = AIncludeTitle;
            convert.FIncludeTotal = AIncludeTotal;
            convert.FIncludeFixedCol = AIncludeFixedCol;
            convert.FShowOptionsForm = AShowOptionsForm;
            convert.FIsGroupByLevel = AIsGroupByLevel;

            //根据目录导出Excel
            for (int i = AGrids.GetLowerBound(0); i <= AGrids.GetUpperBound(0); i++)
            {
                convert.DoExport(convert._xlBook.Sheets[i], AGrids[i].Grid);
            }

            try
            {
                convert._xlBook.Save(saveFileName);
                result = true;
                MsgBox.PromptDlg("导出到Excel文件完成");
            }
            catch
            {
                throw new Exception(string.Format("文件无法保存，可能该文件已经被打开，或正在被使用，请先关闭文件，然后重试。", new object[0]));
            }
            return result;
        }

        /// <summary>
        /// 生成只有一个GSPDBGrid的Excel,不会弹出目录选择框
        /// </summary>
        public static bool Execute(GSPDBGrid AGrid, bool AIncludeTitle = true, bool AIncludeTotal = false, bool AIncludeFixedCol = false, bool AShowOptionsForm = false, bool AIsGroupByLevel = true)
        {
            bool result = false;
            string saveFileName = "";

            //获得目录名
            saveFileName = GetSaveFileName();

            if (string.IsNullOrEmpty(saveFileName))
                return result;

            GSPDBGridToExcel convert = new GSPDBGridToExcel(AGrid);
            try
            {
                AGrid.Cursor = Cursors.WaitCursor;
                convert.FIncludeTitile = AIncludeTitle;
                convert.FIncludeTotal = AIncludeTotal;
                convert.FIncludeFixedCol = AIncludeFixedCol;
                convert.FShowOptionsForm = AShowOptionsForm;
                convert.FIsGroupByLevel = AIsGroupByLevel;

                //导出Excel
                convert.DoExport(convert._xlBook.Sheets[0], AGrid);

                try
                {
                    convert._xlBook.Save(saveFileName);
                    result = true;
                    MsgBox.PromptDlg("导出到Excel文件完成");
                }
                catch
                {
                    throw new Exception("文件无法保存，可能该文件已经被打开，或正在被使用，请先关闭文件，然后重试。");
                }
            }
            finally
            {
                AGrid.Cursor = Cursors.Default;
            }
            return result;
        }

        /// <summary>
        /// 弹出选择保存文件的对话框
        /// </summary>
        /// <returns>保存路径</returns>
        public static string GetSaveFileName()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.OverwritePrompt = true;
            dlg.Filter = "Excel文件|*.xls|所有文件|*.*";
            dlg.DefaultExt = "*.xls";
            dlg.Title = "导出到Excel文件";
            // With OverwritePrompt the user has already agreed to replace an existing file before
            // a path is returned.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                //返回选择的文件路径
                return dlg.FileNames[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 转换Grid列号到Excel列号
        /// </summary>
        protected int GridColToExcelCol(GSPDBGrid AGrid, int ACol)
        {
            int result = -1;
            int num2 = AGrid.FixedCols - AGrid.FixedEditCols;
            if (ACol < num2)
            {
                if (!FIncludeFixedCol)
                {
                    result = -1;
                }
                else
                    result = ACol;
            }
            else
            {
                if (FIncludeFixedCol)
                {
                    result = ACol;
                }
                else
                    result = ACol - num2;
                if (this.ShowAsTree(AGrid))
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// 如果为需要导出为树形，那么返回true
        /// </summary>
        private bool ShowAsTree(GSPDBGrid AGrid)
        {
            return AGrid.GridSetting.ShowAsTree;
        }


        /// <summary>
        /// 真正实现逻辑的地方
        /// </summary>
        private bool DoExport(XLSheet ASheet, GSPDBGrid AGrid)
        {
            FMergeRectAry = new List<Rect>();

            this.InitSheet(ASheet, AGrid);

            string cellValue;
            int index;
            int i;
            int lCol;
            IList<Int32> levels = new List<Int32>();
            i = 0;
            for (index = 0; index < AGrid.RowCount; index++)
            {
                // A row is written only if it passes every filter: titles and headers need
                // FIncludeTitile, filter rows are never written, and totals need FIncludeTotal.
                if ((AGrid.GetNodeType(index) != GSPDBGridRowType.grtTitle) || this.FIncludeTitile)
                {
                    if (AGrid.GetNodeType(index) != GSPDBGridRowType.grtFilter)
                    {
                        if ((AGrid.GetNodeType(index) != GSPDBGridRowType.grtHeader) || this.FIncludeTitile)
                        {
                            if ((AGrid.GetNodeType(index) != GSPDBGridRowType.grtTotal) || this.FIncludeTotal)
                            {
                                for (int colIndex = 0; colIndex < this.ExcelColCount(AGrid); colIndex++)
                                {
                                    if (colIndex == this.LevelCol(AGrid))
                                    {
                                        if (AGrid.GetNodeType(index) == GSPDBGridRowType.grtTitle)
                                        {
                                            //如果包含标题行,那么在EXCEL的级别会有一列，会填 ”级别” 字样
                                            ASheet[i, colIndex].Value = "级别";
                                        }
                                        else
                                        {
                                            //填入行的级别
                                            ASheet[i, colIndex].Value = AGrid.GridDataSource.RowNodes[index - AGrid.DataRowOffset].DisplayLevel + 1;
                                            if (FIsGroupByLevel)
                                            {
                                                // The outline level is zero-based, so root rows stay
                                                // ungrouped. OutlinesBelow false puts the expand
                                                // button on the parent row above its children.
                                                ASheet.Rows[i].OutlineLevel = AGrid.GridDataSource.RowNodes[index - AGrid.DataRowOffset].DisplayLevel;
                                                ASheet.OutlinesBelow = false;
                                            }
                                        }
                                        // Only the level column of a written row gets centred
                                        // here; merges never include this column because it has no
                                        // grid column.
                                        if (ASheet[i,colIndex].Value != null)
                                        {
                                            if (ASheet[i, colIndex].Style == null)
                                            {
                                                ASheet[i, colIndex].Style = new XLStyle(_xlBook);
                                            }
                                            ASheet[i, colIndex].Style.AlignHorz = XLAlignHorzEnum.Center;
                                        }
                                    }
                                    else
                                    {
                                        lCol = this.ExcelColToGridCol(AGrid, colIndex);
                                        // Cells covered by another cell's merged area are left
                                        // empty, so only the area's top-left cell carries the
                                        // value.
                                        if (this.IsTopLeftCell(AGrid, lCol, index, colIndex, i))
                                        {
                                            cellValue = AGrid.GetCellValue(lCol, index);
                                            GSPDBCustomFieldSetting fieldSetting = AGrid.GetFieldSetting(lCol, index);
                                            // Text that parses as a number is written as a number
                                            // so that Excel can calculate with it. Empty text or
                                            // cells without a field setting are written as text.
                                            if((fieldSetting!=null)&&!(string.IsNullOrEmpty(cellValue)))
                                            {
                                                switch (fieldSetting.DisplayExprDataType)
                                                {
                                                    case TGEPDataType.dtInteger:
#if false // the GEP types have one integer and one float type
                                                    case (int)TDataType.dtBigInt:
#endif
                                                        if (GrandStrUtils.IsInteger(cellValue))
                                                        {
                                                            ASheet[i, colIndex].Value = Convert.ToInt32(cellValue);
                                                        }
                                                        else
                                                        {
                                                            ASheet[i, colIndex].Value = cellValue;
                                                        }

                                                        break;
                                                    case TGEPDataType.dtFloat:
#if false // the GEP types have one integer and one float type
                                                    case (int)TDataType.dtDecimal:
#endif
                                                        if (GrandStrUtils.IsNumeric(cellValue))
                                                        {
                                                            ASheet[i, colIndex].Value = Convert.ToDouble(cellValue);
                                                        }
                                                        else
                                                        {
                                                            ASheet[i, colIndex].Value = cellValue;
                                                        }
                                                        break;
                                                    case TGEPDataType.dtBoolean:
                                                    case TGEPDataType.dtString:
                                                        ASheet[i, colIndex].Value = cellValue;
                                                        break;
                                                    default:
                                                        ASheet[i, colIndex].Value = cellValue;
                                                        break;
                                                }
                                            }                                            
                                            else
                                            {
                                                ASheet[i, colIndex].Value = cellValue;
                                            }
                                            ICellAttribute cellAttr= AGrid.GetCellAttr(lCol, index, TCellAttributes.caFontName |
                                                TCellAttributes.caFontSize |
                                                TCellAttributes.caFontStyles |
                                                TCellAttributes.caHorzAlign |
                                                TCellAttributes.caVertAlign);
                                            // A style is created for each cell that gets a value.
                                            // MergeSheet relies on this when it reads the style of
                                            // each merged area's top-left cell.
                                            if(ASheet[i,colIndex].Style==null)
                                            {
                                                ASheet[i, colIndex].Style = new XLStyle(_xlBook);
                                            }
                                            switch(cellAttr.HorzAlign)
                                            {
                                                case THorzAlignment.haCenter:
                                                    ASheet[i, colIndex].Style.AlignHorz = XLAlignHorzEnum.Center;
                                                    break;
                                                case THorzAlignment.haLeftJustify:
                                                    ASheet[i, colIndex].Style.AlignHorz = XLAlignHorzEnum.Left;
                                                    break;
                                                case THorzAlignment.haRightJustify:
                                                    ASheet[i, colIndex].Style.AlignHorz = XLAlignHorzEnum.Right;
                                                    break;
                                                // haDefault maps to Undefined so Excel applies its
                                                // own alignment for the value type.
                                                case THorzAlignment.haDefault:
                                                    ASheet[i, colIndex].Style.AlignHorz = XLAlignHorzEnum.Undefined;
                                                    break;
                                            }
                                            switch (cellAttr.VertAlign)
                                            {
                                                case TVertAlignment.vaCenter:
                                                    ASheet[i, colIndex].Style.AlignVert = XLAlignVertEnum.Center;
                                                    break;
                                                case TVertAlignment.vaTopJustify:
                                                    ASheet[i, colIndex].Style.AlignVert = XLAlignVertEnum.Top;
                                                    break;
                                                case TVertAlignment.vaBottomJustify:
                                                    ASheet[i, colIndex].Style.AlignVert = XLAlignVertEnum.Bottom;
                                                    break;
                                                case TVertAlignment.vaDefault:
                                                    ASheet[i, colIndex].Style.AlignVert = XLAlignVertEnum.Undefined;
                                                    break;
                                            }
                                        }
                                    }
                                }
                                //记录每一行的级别，标题行为0
                                if (AGrid.GetNodeType(index) == GSPDBGridRowType.grtTitle)
                                {
                                    levels.Add(0);
                                }
                                else
                                {
                                    levels.Add(AGrid.GridDataSource.RowNodes[index - AGrid.DataRowOffset].DisplayLevel);
                                }
                                    
                                i++;
                            }
                        }
                    }
                }
            }

            //合并
            this.MergeSheet(ASheet);
            return true;
        }

        /// <summary>
        /// 初始化XLSheet的行数
        /// </summary>
        private void InitSheet(XLSheet ASheet, GSPDBGrid AGrid)
        {
            int rowCount = ExcelRowCount(AGrid);

            ASheet.Rows.Clear();
            ASheet.Columns.Clear();

            int i;
            int num3 = 0;
            for (i = 0; i < AGrid.RowCount; i++)
            {
                switch (AGrid.GetNodeType(i))
                {
                    // Filter rows never get a sheet row.
                    case GSPDBGridRowType.grtFilter:
                        continue;

                    case GSPDBGridRowType.grtTitle:
                        //如果不显示标题那么不会在工作表上建立标题的行
                        if (!FIncludeTitile)
                        {
                            continue;
                        }
                        else
                        {
                            AGrid.GetRowHeights(i);
                            break;
                        }

                    case GSPDBGridRowType.grtHeader:
                    case GSPDBGridRowType.grtTotal:
                        if (!FIncludeTotal)
                        {
                            continue;
                        }
                        else
                        {
                            AGrid.GetRowHeights(i);
                            break;
                        }
                    case GSPDBGridRowType.grtRecord:
                        AGrid.GetRowHeights(i);
                        break;
                }
                // Reached only for rows that were not skipped by a continue above.
                ASheet.Rows.Add();
                num3++;
            }
            for (i = 0; i < ExcelColCount(AGrid); i++)
            {
                ASheet.Columns.Add();
            }
        }

        /// <summary>
        /// 返回指定位置是否在矩形区域内.
        /// </summary>
        public bool IsTopLeftCell_InRect(int ATop, int ALeft, Rect ARect)
        {
            return ((ATop >= ARect.Top) && (ATop <= ARect.Bottom) && (ALeft >= ARect.Left) && (ALeft <= ARect.Right));
        }


        /// <summary>
        /// 返回指定表格的单元格是否为 合并的左上角单元格.
        /// </summary>
        private bool IsTopLeftCell(GSPDBGrid AGrid, int ACol, int ARow, int AExcelCol, int AExcelRow)
        {
            //坐标
            Rect rect;
            bool result = true;
            //获得单元格合并属性
            ICellAttribute attr = AGrid.GetCellAttr(ACol,ARow,TCellAttributes.caMergeID);
            uint nmID = attr.MergeID;
            //如果不需要合并直接返回
            if (nmID == 0)
                return result;
            //找到左边的单元格
            if((ACol>0))
            {
                attr = AGrid.GetCellAttr(ACol - 1, ARow, TCellAttributes.caMergeID);
                //如果ID等于当前单元格ID
                if (attr.MergeID == nmID)
                {
                    //遍历已有的合并区域
                    for (int i = FMergeRectAry.Count - 1; i >= 0;i--)
                    {
                        //找左边单元格在“EXCEL”中所属的合并区域
                        if (IsTopLeftCell_InRect(AExcelRow, AExcelCol-1, FMergeRectAry[i]))
                        {
                            //修改右边界
                            FMergeRectAry[i].Right = AExcelCol;
                            //返回，外部会跳过当前元素，渲染下一个元素
                            result = false;
                            return result;
                        }
                    }
                }
            }
            //找上方的单元格
            if (ARow > 0)
            {
                attr = AGrid.GetCellAttr(ACol, ARow-1, TCellAttributes.caMergeID);
                //如果ID等于当前单元格ID
                if (attr.MergeID == nmID)
                {
                    //遍历已有的合并区域
                    for (int i = FMergeRectAry.Count - 1; i >= 0; i--)
                    {
                        //找上边单元格在“EXCEL”中所属的合并区域
                        if (IsTopLeftCell_InRect(AExcelRow-1, AExcelCol, FMergeRectAry[i]))
                        {
                            // Rect is a reference type, so setting Bottom on this variable updates
                            // the area held in the list.
                            rect = FMergeRectAry[i];
                            //修改下边界
                            rect.Bottom = AExcelRow;
                            //返回，外部会跳过当前元素，渲染下一个元素
                            result = false;
                            return result;
                        }
                    }
                }
            }
            // The new area is added before its bounds are set. This works because the list holds
            // the same object.
            rect = new Rect();  //创建新的合并区域
            FMergeRectAry.Add(rect);
            rect.Top = AExcelRow;
            rect.Bottom = AExcelRow;
            rect.Left = AExcelCol;
            rect.Right = AExcelCol;
            return result;
        }


        /// <summary>
        /// 返回导出后的Excel中级别所在的列,如果不是树形表格返回-1
        /// </summary>
        private int LevelCol(GSPDBGrid AGrid)
        {
            int result;
            //如果不是树形表格,那么级别列是 -1
            if (!this.ShowAsTree(AGrid))
            {
                result = -1;
            }
            //如果在导出到Excel时将固定列也导出,那么级别列返回固定列列数,因为会有一列固定的列来显示级别.
            else if (FIncludeFixedCol)
            {
                result = AGrid.FixedCols - AGrid.FixedEditCols;
            }
            //否则默认的级别列是 0
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// 调整工作表的MergeCell  ,Excel的单元格合并格式
        /// </summary>
        private void MergeSheet(XLSheet ASheet)
        {
            for (int i = 0; i < FMergeRectAry.Count; i++)
            {
                XLCellRange range = new XLCellRange(FMergeRectAry[i].Top, FMergeRectAry[i].Bottom, FMergeRectAry[i].Left, FMergeRectAry[i].Right);
                
                ASheet.MergedCells.Add(range);
                //只有在合并多列的情况下才会让内容水平居中显示.
                if (FMergeRectAry[i].Right > FMergeRectAry[i].Left)
                {
                    ASheet.GetCell(FMergeRectAry[i].Top, FMergeRectAry[i].Left).Style.AlignHorz = XLAlignHorzEnum.Center;
                }
                // Merged cells are always centred vertically, whatever the grid said.
                ASheet.GetCell(FMergeRectAry[i].Top, FMergeRectAry[i].Left).Style.AlignVert = XLAlignVertEnum.Center;
            }
            ASheet.ShowGridLines = true;
        }
    }
}
