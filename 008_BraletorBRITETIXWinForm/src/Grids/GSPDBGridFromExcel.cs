/*
 * Imports rows of an Excel worksheet into the first table bound to a GSPDBGrid, inside one model
 * transaction. The static Execute asks for a file, builds an instance, subscribes the caller's
 * handlers and runs DoImport. DoImport loads the workbook, lets the import form choose the sheet,
 * title row count and Excel column per grid column, and maps each grid column to a table field. It
 * then turns each non-blank row into a new record, linking parent records through an optional
 * level column. Rows that fail get their messages written into an error column of the loaded
 * sheet, which DoReExport can save as a highlighted copy. The user then chooses whether to commit
 * or roll back.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using C1.C1Excel;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;


namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// Holds the grid, the loaded source workbook and the chosen sheet for one import run; Execute
    /// creates a fresh instance for each file.
    /// </summary>
    public class GSPDBGridFromExcel
    {
        #region 属性

        /// <summary>
        /// Upper bound on column indexes when looking for a free error-message column;
        /// GetValidErrorInfoColIndex never returns a value at or above it.
        /// </summary>
        protected const int MaxExcelCol = 256;
        private const string SImportExcelRulePrompt = "导入Excel要求：\r\n1、Excel中的列需要和表格中的列顺序一致才能导入\r\n2、如果存在级别列，则级别列之后的列需要和表格中的列顺序一致\r\n\r\n是否确定继续导入？";
        private GSPDBGrid FGrid;
        private Object FSender;
        /// <summary>
        /// Source workbook; created in the constructor and filled by LoadExcelFile inside DoImport.
        /// </summary>
        private C1XLBook FXLS;
        /// <summary>
        /// Sheet chosen in the import form; LevelCol and GridColToExcelCol read it, so they only
        /// work after DoImport has set it.
        /// </summary>
        private XLSheet FSheet;
        //是否显示参数设定界面
        private bool FShowOptionsForm;
        //是否导入表头
        private bool FIncludeTitle;
        //是否导入合计列
        private bool FIncludeTotal;
        //是否导入固定列
        private bool FIncludeFixedCol;

        /// <summary>
        /// Separate output workbook created at the start of DoImport with one sheet; DoReExport
        /// copies the annotated rows into its first sheet before saving.
        /// </summary>
        public C1XLBook FXLSBook { get; set; }
        /// <summary>
        /// After sheet selection this refers to the same sheet as FSheet, so error text written
        /// through it changes the loaded source data in memory.
        /// </summary>
        public XLSheet FXLSheet { get; set; }

        #endregion
        #region 定义事件集
        //更新字段值事件
        private BRITETIXExecuteUpdateExcelFieldEventHandler FUpdateFieldValue;
        /// <summary>
        /// Each accessor uses a compare-and-swap loop: it builds the combined delegate from the
        /// value it read and retries if another thread replaced the field meanwhile, so no
        /// subscription is lost without a lock.
        /// </summary>
        public event BRITETIXExecuteUpdateExcelFieldEventHandler UpdateFieldValueEvents
        {
            //事件订阅
            add
            {
                // FH is the value the new delegate is built from; OrgFH receives what the field
                // actually held when the swap was tried.
                BRITETIXExecuteUpdateExcelFieldEventHandler FH, OrgFH = this.FUpdateFieldValue;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteUpdateExcelFieldEventHandler Value2 = (BRITETIXExecuteUpdateExcelFieldEventHandler)System.Delegate.Combine(FH, value);
                    // The swap only succeeds when the field still equals FH; otherwise the
                    // returned current value starts the next pass.
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteUpdateExcelFieldEventHandler>(ref this.FUpdateFieldValue, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
            //事件取消
            remove
            {
                // Same retry loop as add, with Delegate.Remove building the reduced delegate.
                BRITETIXExecuteUpdateExcelFieldEventHandler FH, OrgFH = this.FUpdateFieldValue;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteUpdateExcelFieldEventHandler Value2 = (BRITETIXExecuteUpdateExcelFieldEventHandler)System.Delegate.Remove(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteUpdateExcelFieldEventHandler>(ref this.FUpdateFieldValue, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
        }

        //插入记录前事件
        private BRITETIXBeforeInsertExcelRecordEventHandler FBeforeInsertRecord;
        /// <summary>
        /// Same lock-free accessor pattern as UpdateFieldValueEvents.
        /// </summary>
        public event BRITETIXBeforeInsertExcelRecordEventHandler BeforeInsertRecordEvents
        {
            //事件订阅
            add
            {
                BRITETIXBeforeInsertExcelRecordEventHandler FH, OrgFH = this.FBeforeInsertRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXBeforeInsertExcelRecordEventHandler Value2 = (BRITETIXBeforeInsertExcelRecordEventHandler)System.Delegate.Combine(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXBeforeInsertExcelRecordEventHandler>(ref this.FBeforeInsertRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
            //事件取消
            remove
            {
                BRITETIXBeforeInsertExcelRecordEventHandler FH, OrgFH = this.FBeforeInsertRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXBeforeInsertExcelRecordEventHandler Value2 = (BRITETIXBeforeInsertExcelRecordEventHandler)System.Delegate.Remove(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXBeforeInsertExcelRecordEventHandler>(ref this.FBeforeInsertRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
        }

        //执行插入记录事件
        private BRITETIXExecuteInsertExcelRecordEventHandler FExecInsertRecord;
        /// <summary>
        /// Same lock-free accessor pattern as UpdateFieldValueEvents.
        /// </summary>
        public event BRITETIXExecuteInsertExcelRecordEventHandler ExecInsertRecordEvents
        {
            //事件订阅
            add
            {
                BRITETIXExecuteInsertExcelRecordEventHandler FH, OrgFH = this.FExecInsertRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteInsertExcelRecordEventHandler Value2 = (BRITETIXExecuteInsertExcelRecordEventHandler)System.Delegate.Combine(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteInsertExcelRecordEventHandler>(ref this.FExecInsertRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
            //事件取消
            remove
            {
                BRITETIXExecuteInsertExcelRecordEventHandler FH, OrgFH = this.FExecInsertRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteInsertExcelRecordEventHandler Value2 = (BRITETIXExecuteInsertExcelRecordEventHandler)System.Delegate.Remove(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteInsertExcelRecordEventHandler>(ref this.FExecInsertRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
        }

        //导入前事件
        private BRITETIXExecuteBeforeImportExcelRecordsEventHandler FBeforeImportRecord;
        /// <summary>
        /// Same lock-free accessor pattern as UpdateFieldValueEvents.
        /// </summary>
        public event BRITETIXExecuteBeforeImportExcelRecordsEventHandler BeforeImportRecordEvents
        {
            //事件订阅
            add
            {
                BRITETIXExecuteBeforeImportExcelRecordsEventHandler FH, OrgFH = this.FBeforeImportRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteBeforeImportExcelRecordsEventHandler Value2 = (BRITETIXExecuteBeforeImportExcelRecordsEventHandler)System.Delegate.Combine(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteBeforeImportExcelRecordsEventHandler>(ref this.FBeforeImportRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
            //事件取消
            remove
            {
                BRITETIXExecuteBeforeImportExcelRecordsEventHandler FH, OrgFH = this.FBeforeImportRecord;
                do
                {
                    FH = OrgFH;
                    BRITETIXExecuteBeforeImportExcelRecordsEventHandler Value2 = (BRITETIXExecuteBeforeImportExcelRecordsEventHandler)System.Delegate.Remove(FH, value);
                    OrgFH = System.Threading.Interlocked.CompareExchange<BRITETIXExecuteBeforeImportExcelRecordsEventHandler>(ref this.FBeforeImportRecord, Value2, FH);
                }
                while (!Object.ReferenceEquals(FH, OrgFH));
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only stores the grid and an empty workbook; nothing is read until DoImport runs.
        /// </summary>
        public GSPDBGridFromExcel(GSPDBGrid AGird)
        {
            FGrid = AGird;
            FXLS = new C1XLBook();
        }
        #endregion

        #region 事件触发方法
        //更新列值事件
        public Boolean OnUpdateFieldValue(IGSPField AField, GSPDBFieldSetting AFieldSetting, String AFieldValue)
        {
            // With no subscribers it returns false, which makes DoImport fall back to the default
            // conversion of the cell text into the field.
            if (FUpdateFieldValue != null)
            {
                BRITETIXExecuteUpdateExcelFieldEventArgs LE = new BRITETIXExecuteUpdateExcelFieldEventArgs();
                LE.Field = AField;
                LE.FieldSetting = AFieldSetting;
                LE.FieldValue = AFieldValue;
                LE.Handled = false;

                FUpdateFieldValue(this, LE);

                // A handler sets Handled to true when it has written the value itself, so the
                // default conversion is skipped.
                return LE.Handled;
            }
            else
            {
                return false;
            }
        }

        //导入记录前事件
        public Boolean OnBeforeInsertRecord(Int32 AIndex, TGSPExcelRecord AExcelRecord, IGSPRecord ARecord)
        {
            // Without subscribers every record may be inserted.
            if (FBeforeInsertRecord != null)
            {
                BRITETIXBeforeInsertExcelRecordEventArgs LE = new BRITETIXBeforeInsertExcelRecordEventArgs();
                LE.Index = AIndex;
                LE.ExcelRecord = AExcelRecord;
                LE.Record = ARecord;
                LE.CanInsert = true;

                FBeforeInsertRecord(this, LE);

                // Handlers can veto a single record by clearing CanInsert; DoInsertRecord then
                // neither appends nor counts it.
                return LE.CanInsert;
            }
            else
            {
                return true;
            }
        }

        public Boolean OnExecuteInsertRecord(TGSPExcelRecord AExcelRecord, IGSPRecord ARecord)
        {
            // Without subscribers the method returns false, so DoInsertRecord appends the record
            // itself.
            if (FExecInsertRecord != null)
            {
                BRITETIXExecuteInsertExcelRecordEventArgs LE = new BRITETIXExecuteInsertExcelRecordEventArgs();
                LE.ExcelRecord = AExcelRecord;
                LE.Record = ARecord;
                LE.Handled = false;

                FExecInsertRecord(this, LE);

                // True means a handler stored the record, and DoInsertRecord neither appends it
                // nor raises the imported count.
                return LE.Handled;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #region 分析字段信息
        /// <summary>
        /// Resolves a variable code that goes through exactly one foreign key; on success it
        /// records the foreign key field on this table plus the master table, field name and index,
        /// otherwise AFieldInfo is left untouched.
        /// </summary>
        public void DoImport_AnalyzeFieldInfo_SingleForeign(IGSPTableSchema ATableSchema, string AVarCode, ref TGSPFieldInfo AFieldInfo)
        {
            Int32 LIndex;
            IGSPVarInfo LVarInfo;

            LVarInfo = ATableSchema.Table.AnalyzeVarCode(AVarCode);
            if ((LVarInfo != null) && LVarInfo.ForeignKeyCount == 1)
            {
                // The variable's code must exist as a field in the master table, or nothing is
                // recorded.
                LIndex = LVarInfo.GetForeignKeys(0).MasterTableSchema.FieldSchemas.IndexOf(LVarInfo.VarCode);
                if (LIndex != -1)
                {
                    AFieldInfo.FieldIndex = LVarInfo.GetForeignKeys(0).Index;
                    AFieldInfo.IsForeignKey = true;
                    AFieldInfo.MasterTableName = LVarInfo.GetForeignKeys(0).MasterTableName;
                    AFieldInfo.MasterFieldName = LVarInfo.VarCode;
                    AFieldInfo.MasterFieldIndex = LIndex;
                }
            }
        }

        /// <summary>
        /// Parses a display expression or field name into field info: no '~' means a plain field
        /// (after the last part behind the first '&amp;'), one '~' means one foreign hop, more than
        /// one is reduced to a single hop.
        /// </summary>
        public void DoImport_AnalyzeFieldInfo(IGSPTableSchema ATableSchema, string AVarCode, ref TGSPFieldInfo AFieldInfo)
        {
            // Any expression containing "IIF" is treated as empty, so such columns keep FieldIndex
            // -1 and are not imported.
            if (AVarCode != null && AVarCode.Contains("IIF"))
            {
                AVarCode = String.Empty;
            }
            if (!String.IsNullOrEmpty(AVarCode))
            {
                if (AVarCode.IndexOf('~') == -1)
                {
                    if (AVarCode.IndexOf('&') != -1)
                    {
                        // Keeps only the text after the first '&', e.g. "x&Name" is looked up as
                        // "Name".
                        AVarCode = AVarCode.Substring(AVarCode.IndexOf('&') + 1);
                    }
                    AFieldInfo.FieldIndex = ATableSchema.FieldSchemas.IndexOf(AVarCode);
                }
                else if (AVarCode.IndexOf('~') == AVarCode.LastIndexOf('~'))
                {
                    DoImport_AnalyzeFieldInfo_SingleForeign(
                        ATableSchema, AVarCode, ref AFieldInfo);
                }
                else
                {
                    // Example: "a~Dept~Name.x" splits into "a", "Dept" and "Name.x", giving table
                    // "Dept" and field "Name", and "~DeptName" is resolved as a single foreign
                    // hop.
                    String[] LStr = AVarCode.Split('~');
                    String LTableName = LStr[1];
                    String LFName = LStr[2].Split('.')[0];
                    String LSingleStr = String.Concat("~", LTableName, LFName);
                    DoImport_AnalyzeFieldInfo_SingleForeign(
                        ATableSchema, LSingleStr, ref AFieldInfo);
                }
            }
        }
        #endregion
        #region 建立字段信息数组
        /// <summary>
        /// Produces one entry per grid column, fixed columns included, so DoImport indexes the
        /// result by full grid column number; FieldIndex stays -1 where no table field can be
        /// found.
        /// </summary>
        public void DoImport_BuildFieldIndexs(out IList<TGSPFieldInfo> AFieldInfoArray)
        {
            AFieldInfoArray = new List<TGSPFieldInfo>();
            int i;
            GSPDBColSetting LColSetting;
            GSPDBFieldSetting LFieldSetting;
            int LIndex;
            IGSPTableSchema LTableSchema;
            // Only the first table setting of the grid is considered.
            LTableSchema = this.FGrid.GridSetting.TableSettings[0].TableSchema;
            for (i = 0; i < this.FGrid.ColCount; i++)
            {
                LColSetting = this.FGrid.GetColSetting(i);
                // The column setting's Index selects the field setting, so grid column order and
                // field setting order may differ.
                LFieldSetting = this.FGrid.GridSetting.TableSettings[0].FieldSettings[LColSetting.Index];
                string LFieldName;//字段名称
                string LDisplayExpr;//显示表达式
                TGSPFieldInfo LFieldInfo = new TGSPFieldInfo();
                LFieldInfo.FieldName = "";
                LFieldInfo.DisplayExpr = "";
                LFieldInfo.FieldIndex = -1;
                LFieldInfo.IsForeignKey = false;
                LFieldInfo.MasterTableName = "";
                LFieldInfo.MasterFieldName = "";
                LFieldInfo.MasterFieldIndex = -1;
                LFieldInfo.FieldSetting = LFieldSetting;
                LFieldName = ConfigurationHelper.TrimFieldName(LFieldSetting.EditFieldName);
                LDisplayExpr = ConfigurationHelper.TrimExpression(LFieldSetting.DisplayExpr);
                LFieldInfo.FieldName = LFieldName;
                LFieldInfo.DisplayExpr = LDisplayExpr;
                // A column with no edit field name is resolved from its display expression.
                if (String.IsNullOrEmpty(LFieldName))
                {
                    DoImport_AnalyzeFieldInfo(LTableSchema, LDisplayExpr, ref LFieldInfo);
                }
                else
                {
                    LIndex = LTableSchema.FieldSchemas.IndexOf(LFieldName);
                    if (LIndex != -1)
                    {
                        // For calculated fields the display expression is tried first, and the
                        // field's own index is the fallback when the expression resolves to
                        // nothing.
                        if (LTableSchema.FieldSchemas[LIndex].FieldKind == TGSPFieldKind.fkCalc)
                        {
                            if (LDisplayExpr != "")
                            {
                                DoImport_AnalyzeFieldInfo(LTableSchema, LDisplayExpr, ref LFieldInfo);
                            }
                            if (LFieldInfo.FieldIndex == -1)
                            {
                                LFieldInfo.FieldIndex = LIndex;
                            }
                        }
                        else
                        {
                            LFieldInfo.FieldIndex = LIndex;
                        }
                    }
                    else
                    {
                        // A name that is not a field of the table is parsed as an expression, e.g.
                        // a foreign reference.
                        DoImport_AnalyzeFieldInfo(LTableSchema, LFieldName, ref LFieldInfo);
                    }
                }
                AFieldInfoArray.Add(LFieldInfo);
            }
        }
        #endregion
        #region 加载Excel文件
        /// <summary>
        /// Throws when the file is missing; any failure while loading is replaced by one generic
        /// message naming the file, so the original exception text is lost.
        /// </summary>
        public static void LoadExcelFile(C1XLBook FXLS, String fileName)
        {
            string LFileName = Path.GetFileName(fileName);

            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("文件【{0}】不存在.", LFileName));
            }
            else
            {
                try{
                    FXLS.Load(fileName);
                }
                catch
                {
                    throw new Exception(string.Format("文件【{0}】版本太高或格式不正确", LFileName));
                }
            }
        }
        #endregion
        #region 获取错误列号
        /// <summary>
        /// 获取错误信息列号
        /// </summary>
        /// <param name="defaultErrorInfoColIndex">错误信息所在的列，若指定列中已经存在数据会，则循环列的索引。所有列都存在数据会，则定位在末尾</param>
        protected virtual int GetValidErrorInfoColIndex(int titleRowIndex, int defaultErrorInfoColIndex)
        {
            // Requests at or past the limit collapse to the last allowed column, 255.
            if (defaultErrorInfoColIndex >= MaxExcelCol)
            {
                return MaxExcelCol - 1;
            }

            if (FXLSheet == null) return defaultErrorInfoColIndex;

            // Example: a default of 6 with title cells 6 and 7 filled and 8 empty returns 8; if
            // every column up to 255 is filled, 255 is returned.
            for (int i = defaultErrorInfoColIndex; i < MaxExcelCol; i++)
            {
                bool isEmptyCol = FXLSheet[titleRowIndex, i].Value == null || string.IsNullOrEmpty(FXLSheet[titleRowIndex, i].Text);
                if (isEmptyCol)//符合条件的空列
                {
                    return i;
                }
            }
            return MaxExcelCol - 1;
        }
        #endregion

        #region 从Excel文件导入数据
        //从Excel文件导入数据
        private bool DoImport(String AFileName, ref Int32 ARecordCount)
        {
            // Runs the whole import and returns true when it committed or at least one record was
            // counted; ARecordCount is increased for each appended record.
            bool FResult;
            String LText;
            IList<String> LSheetNames; //sheet列表
            IList<TGSPFieldInfo> LFieldInfos; //grid和Table字段映射
            IGSPTable LTable = null;
            IGSPRecord LRecord;
            IGSPField LField;
            IGSPRecordList LRecordList;
            IList<Int32> LLevels = new List<Int32>();
            Int32 LSheetIndex;
            Int32 LTitleRowCount = 1;
            Int32 LCol;
            Int32 LFirstDataRow;
            Int32 LRow;
            Int32 LLevelSeqIndex;
            Int32 LLevelSeq;
            Int32 LFieldIndex;
            Int32 LForeignFieldIndex;
            IGSPForeignKeyFieldSchema LForeignKey;
            TGSPExcelRecord LExcelRecord = null;
            TGSPExcelRecord LExcelRecord1 = null;
            IList<IGSPRecord> LRecordSeqNo = new List<IGSPRecord>();
            Int32 LErrorCount = 0;
            StringBuilder LErrorMessage = new StringBuilder();
            // The fresh output workbook is prepared before the source is loaded so DoReExport has
            // a target sheet.
            FXLSBook = new C1XLBook();
            if (FXLSBook.Sheets.Count == 0)
            {
                FXLSBook.Sheets.Add();
            }
            FXLSheet = FXLSBook.Sheets[0];
            FResult = false;

            LoadExcelFile(FXLS, AFileName); //加载指定的Excel文件

            //建立sheet列表
            LSheetNames = new List<String>();
            Int32 i;
            // Only sheets with rows count toward the check below; the list itself is not used
            // afterwards.
            for (i = 0; i < FXLS.Sheets.Count; i++)
            {
                if (FXLS.Sheets[i].Rows.Count != 0)
                {
                    LSheetNames.Add(FXLS.Sheets[i].Name);
                }
            }

            if (LSheetNames.Count == 0)
            {
                throw new Exception(string.Format("文件[{0}]没有数据，无法导入", AFileName));
            }

            LSheetIndex = 0;
            BRITETIXGirdExcelImportForm LImportForm = new BRITETIXGirdExcelImportForm();
            //建立导入信息

            List<int> fieldCellIndexMap = new List<int>();
            // The import form fills the sheet index, the title row count and fieldCellIndexMap,
            // where entry n is the Excel column for grid column gridColIndex + n and -1 means not
            // imported; cancelling ends the import with false.
            if (!LImportForm.Execute(this.FGrid, FXLS, ref LSheetIndex, ref fieldCellIndexMap, AFileName, ref LTitleRowCount))
            {
                return false;
            }

            FSheet = FXLS.Sheets[LSheetIndex];
            FXLSheet = FSheet;
            // Sorting a copy leaves the mapping intact; -1 entries sort first, so the last element
            // is the highest mapped Excel column.
            List<int> errorInfoColSortedList = new List<int>(fieldCellIndexMap);
            errorInfoColSortedList.Sort();//Excel单元格列序集合
            // Example: a map of [0, 2, -1, 5] sorts to [-1, 0, 2, 5], so the error column search
            // starts at column 6.
            Int32 lastCellColIndex = errorInfoColSortedList[errorInfoColSortedList.Count - 1] + 1;
            Int32 errorInfoColIndex = GetValidErrorInfoColIndex(LTitleRowCount - 1, lastCellColIndex);
            // The header is always written into row 0 of the error column.
            FXLSheet[0, errorInfoColIndex].Value = "错误原因";
            // Grid columns before this index are fixed, non-editable columns and are never read
            // from Excel.
            Int32 gridColIndex = this.FGrid.FixedCols - this.FGrid.FixedEditCols;
            bool hasMaterialOrRMC = false;
            bool hasGuiGeOrQD = false;
            bool hasMachine = false;
            int materialOrMCCellIndex = -1;
            int machineCellIndex = -1;
            int guiGeOrQDCellIndex = -1;
            bool hasTitle;
            // Scans every title row of the grid for the material or concrete name, machine name
            // and specification or strength headings to detect the split layout.
            for (int titleRowIndex = 0; titleRowIndex < this.FGrid.TitleRowCount; titleRowIndex++)
            {
                for (int j = gridColIndex; j < this.FGrid.ColCount; j++)
                {
                    string cellValue = this.FGrid.GetCellValue(j, titleRowIndex);
                    //施工版中文字保存为Excel工程量清单
                    if (string.Equals(cellValue, "材料名称") || string.Equals(cellValue, "商砼名称"))
                    {
                        hasMaterialOrRMC = true;
                        materialOrMCCellIndex = j;
                    }
                    else if (string.Equals(cellValue, "机械设备名称"))
                    {
                        hasMachine = true;
                        machineCellIndex = j;
                    }
                    else if (string.Equals(cellValue, "规格型号") || string.Equals(cellValue, "强度等级"))
                    {
                        hasGuiGeOrQD = true;
                        guiGeOrQDCellIndex = j;
                    }
                }

            }
            // In this layout a name column and a specification column must both be present; the
            // records are then built from those two values instead of from all fields.
            hasTitle = (hasMaterialOrRMC && hasGuiGeOrQD) || (hasMachine && hasGuiGeOrQD);
            this.DoImport_BuildFieldIndexs(out LFieldInfos);
            LTable = FGrid.GridSetting.TableSettings[0].Table;
            LLevelSeq = -1;
            LForeignFieldIndex = -1;
            // LevelCol must run after FSheet is set, since it reads the chosen sheet's first row.
            LLevelSeqIndex = this.LevelCol();
            if (LLevelSeqIndex != -1)
            {
                // The parent link is the foreign key of the table that points at the table itself;
                // without one, levels are ignored.
                LForeignKey = LTable.TableSchema.FindForeignKey(LTable.FullName);
                if (LForeignKey != null)
                {
                    LForeignFieldIndex = LForeignKey.Index;
                }
            }
            LRecordList = BRITETIXEngine.Instance().CreateRecordList();
            DoBeforeImport(FSheet, this.FGrid, fieldCellIndexMap, LTitleRowCount);
            // Observer notifications stay locked and all rows share one transaction so the user
            // can later keep or discard the whole import; the finally block releases the lock.
            LTable.Model.BeginLockObservers();
            LTable.Model.BeginTransaction();
            try
            {
                // Data starts directly after the title rows chosen in the import form.
                for (LRow = LTitleRowCount; LRow < FSheet.Rows.Count; LRow++)
                {
                    try
                    {
                        LRecordSeqNo.Clear();
                        Boolean Lbol = true;
                        LExcelRecord = new TGSPExcelRecord();
                        LExcelRecord1 = new TGSPExcelRecord();
                        LRecord = LTable.NewRecord();
                        // First pass: a row whose mapped cells are all empty is skipped and does
                        // not enter LRecordList or LLevels.
                        for (LCol = gridColIndex; LCol < FGrid.ColCount; LCol++)
                        {

                            // fieldCellIndexMap is indexed relative to gridColIndex, while
                            // LFieldInfos below is indexed by the full grid column.
                            LFirstDataRow = fieldCellIndexMap[LCol - gridColIndex];
                            if (LFirstDataRow != -1)
                            {
                                if (!string.IsNullOrEmpty(FSheet[LRow, LFirstDataRow].Text))
                                {
                                    Lbol = false;
                                    break;
                                }
                            }
                        }
                        if (Lbol) { continue; }
                        for (LCol = gridColIndex; LCol < FGrid.ColCount; LCol++)
                        {
                            LFirstDataRow = fieldCellIndexMap[LCol - gridColIndex];
                            if (LFirstDataRow != -1)
                            {
                                if (string.IsNullOrEmpty(FSheet[LRow, LFirstDataRow].Text))
                                {
                                    LText = string.Empty;
                                }
                                else
                                {

                                    LText = FSheet[LRow, LFirstDataRow].Text;
                                }

                                LFieldIndex = LFieldInfos[LCol].FieldIndex;
                                if (LFieldIndex != -1)
                                {
                                    LField = LRecord.GetFields(LFieldIndex);
                                    // In the split layout the name and specification values are
                                    // collected with ",MC" and ",GGXH" suffixes into a separate
                                    // record for the handlers.
                                    if (hasTitle)
                                    {
                                        TGSPExcelField LExcelField1 = new TGSPExcelField();
                                        LExcelField1.Field = null;
                                        if (LCol == materialOrMCCellIndex || LCol == machineCellIndex)//材料名称，商砼名称，机械设备名称
                                        {
                                            LExcelField1.FieldValue = LText + ",MC";
                                            LExcelRecord1.list.Add(LExcelField1);
                                        }
                                        if (LCol == guiGeOrQDCellIndex)//强度等级
                                        {
                                            LExcelField1.FieldValue = LText + ",GGXH";
                                            LExcelRecord1.list.Add(LExcelField1);
                                        }
                                    }
                                    //不处理合计列
                                    //判断是不是合计列 用字段设置值替掉传过来的值,否则报错
                                    if (FGrid.GridSetting.TableSettings[0].FieldSettings[FGrid.GetColSetting(LCol).Index].EditFieldName != null)
                                    {
                                        try
                                        {
                                            // Handler first; if none handled the value, the helper
                                            // converts the text into the field and may collect
                                            // records into LRecordSeqNo.
                                            if (!OnUpdateFieldValue(LField, LFieldInfos[LCol].FieldSetting, LText))
                                            {
                                                BRITETIXExcelHelper.ExcelValueToFieldValue(LField, LFieldInfos[LCol], LText, LRecordSeqNo);
                                            }
                                            TGSPExcelField LExcelField = new TGSPExcelField();
                                            LExcelField.Field = LField;
                                            LExcelField.FieldValue = LText;
                                            LExcelRecord.list.Add(LExcelField);
                                        }
                                        catch (Exception exp)
                                        {
                                            // Per-cell failures are reported with error code 14000
                                            // and the 1-based row and column; the catch below
                                            // reads the row number back out of this message.
                                            BRITETIXException.BRITETIXError(string.Format("导入Excel发生错误，位置为第{0}行，第{1}列, 详细信息：{2}", LRow + 1, LFirstDataRow + 1, exp.Message), 14000);
                                        }
                                    }

                                }
                            }
                        }
                        // Every record the conversion collected has its Tag reset to 0 before the
                        // next row.
                        for (int k = 0; k < LRecordSeqNo.Count; k++)
                        {
                            LRecordSeqNo[k].Tag = 0;
                        }
                        LRecordSeqNo.Clear();
                        if (LForeignFieldIndex != -1)
                        {
                            if (LLevelSeqIndex != -1)
                            {
                                // An empty level cell counts as level 1.
                                if (FSheet.GetCell(LRow, LLevelSeqIndex) != null && FSheet.GetCell(LRow, LLevelSeqIndex).Value != null)
                                {
                                    LLevelSeq = Convert.ToInt32(FSheet.GetCell(LRow, LLevelSeqIndex).Value);
                                }
                                else
                                {
                                    LLevelSeq = 1;
                                }
                            }
                            else if (FSheet.Rows[LRow] == null)
                            {
                                LLevelSeq = 0;
                            }
                            // Walks back through earlier rows: a row of the same level copies that
                            // row's parent link (sibling), a row of a lower level becomes the
                            // parent. Example: levels 1, 2, 2 give the second row the first row's
                            // ID and the third row the second row's parent.
                            for (int j = LRecordList.Count - 1; j >= 0; j--)
                            {
                                if (LLevels[j] == LLevelSeq)
                                {
                                    LRecord.GetFields(LForeignFieldIndex).Assign(LRecordList[j].GetFields(LForeignFieldIndex));
                                    break;
                                }
                                else if (LLevels[j] < LLevelSeq)
                                {
                                    Object LValue = LRecordList[j].ID;
                                    LRecord.GetFields(LForeignFieldIndex).SetAsVariant(LValue);
                                    break;
                                }
                            }
                        }
                        TGSPExcelField LExcelField2 = new TGSPExcelField();
                        LExcelField2.Field = null;
                        // The 1-based sheet row number is appended last to both records so
                        // handlers can report problem rows.
                        LExcelField2.FieldValue = (LRow + 1).ToString();//记录问题数据的行号
                        LExcelRecord1.list.Add(LExcelField2);
                        LExcelRecord.list.Add(LExcelField2);
                        //判断记录有几个字段
                        //针对施工版，因为它的列是拆开的，所以它应该就三列就保存，
                        //但使用时后三列要合并显示。
                        if (hasTitle)
                        {
                            // In the split layout the record is only inserted when it holds
                            // exactly name, specification and row number.
                            if (LExcelRecord1.list.Count == 3)
                            {
                                this.DoInsertRecord(ref LRecord, LExcelRecord1, ref ARecordCount);
                            }
                        }
                        else
                        {
                            this.DoInsertRecord(ref LRecord, LExcelRecord, ref ARecordCount);
                        }
                        // LRecordList and LLevels grow together for each processed row, even when
                        // no insert happened, so index j matches in both.
                        LRecordList.Add(LRecord);
                        LLevels.Add(LLevelSeq);
                    }
                    catch (BRITETIXException e)
                    {

                        // Errors with code 14000 are collected and the row is marked in the error
                        // column; other BRITETIX errors are rethrown while a transaction is open.
                        if (e.ErrorCode == 14000)
                        {
                            LErrorMessage.AppendLine(e.Message + System.Environment.NewLine);
                            LErrorCount++;
                            // 16 is the length of the fixed prefix before the row number in the
                            // message built above. Example: "...第12行，第3列, 详细信息：bad" yields row 12,
                            // and "bad;" is appended to sheet row 11 in the error column.
                            const Int32 rowindex = 16;
                            int index1;
                            if (e.Message.IndexOf("行，第") == -1)
                            {
                                index1 = e.Message.IndexOf("行，详细信息");
                            }
                            else
                            {
                                index1 = e.Message.IndexOf("行，第");
                            }

                            // A message without a recognizable row part cannot be placed in the
                            // sheet and is rethrown.
                            if (index1 == -1)
                            {
                                throw;
                            }
                            int rowIndex = Convert.ToInt32(e.Message.Substring(rowindex, index1 - rowindex));
                            int index;
                            if (e.Message.IndexOf("列, 详细信息：") == -1)
                            {
                                index = e.Message.IndexOf("行，详细信息：") + "行，详细信息：".Length;
                            }
                            else
                            {
                                index = e.Message.IndexOf("列, 详细信息：") + ("列, 详细信息：").Length;
                            }
                            string s = e.Message.Substring(index) + ";";
                            FXLSheet[rowIndex - 1, errorInfoColIndex].Value = FXLSheet[rowIndex - 1, errorInfoColIndex].Value + s;

                        }
                        else
                        {
                            if (LTable.Model.InTransaction())
                            {
                                throw;
                            }
                        }
                    }
                }
                {
                    FResult = true;
                    if (FResult && LErrorCount > 0)
                    {
                        Int32 LNewRecordCount = LTable.RecordCount;
                        // The total shown is imported records plus error rows; e.g. 8 imported and
                        // 2 errors show 10 records with 2 problems.
                        string LReStr = ExcelInfo.Execute(string.Format("共有记录 {0} 条，其中问题记录 {1} 条。", ARecordCount + LErrorCount, LErrorCount),
                            LErrorMessage.ToString());

                        /*
                         * 存在问题记录，弹出提示界面
                         * 用户选择“保存”时，保留非问题记录
                         * 用户选择“重新导出”时，将非问题记录和错误信息导出到原始excel表
                         * 用户选择“放弃”时，放弃所有记录
                         */
                        while (LReStr == "Ignore")
                        {
                            // "Ignore" saves the annotated sheet and shows the same dialog again
                            // until the user picks another option.
                            DoReExport(FXLSheet, errorInfoColIndex);
                            LReStr = ExcelInfo.Execute(string.Format("共有记录 {0} 条，其中问题记录 {1} 条。", ARecordCount + LErrorCount, LErrorCount),
                            LErrorMessage.ToString());
                        }
                        if (LReStr == "Cancel")
                        {
                            LTable.Model.Rollback();
                        }
                        else if (LReStr == "OK")
                        {
                            LTable.Model.EndTransaction();
                            MsgBox.PromptDlg(String.Format("从Excel文件中导入 {0} 条记录", ARecordCount));
                        }
                        // With errors present, the result only reports whether any record was
                        // counted.
                        FResult = ARecordCount > 0;
                    }
                    else
                    {
                        LTable.Model.EndTransaction();
                        MsgBox.PromptDlg(String.Format("从Excel文件中导入 {0} 条记录", ARecordCount));
                    }
                }
            }
            catch (Exception exp)
            {
                // Any other failure rolls back the whole import and is passed on to the caller.
                FResult = false;
                LTable.Model.Rollback();
                throw exp;
            }
            finally
            {
                LTable.Model.EndLockObservers();
            }
            return FResult;

        }
        /// <summary>
        /// 重新导出Excel文件
        /// </summary>
        public void DoReExport(XLSheet FSheet, int errorInfoColIndex = -1)
        {
            String LFileName = string.Empty;

            errorInfoColIndex = errorInfoColIndex == -1 ? FXLSheet.Columns.Count - 1 : errorInfoColIndex;
            using (SaveFileDialog SaveDialog = new SaveFileDialog())
            {
                SaveDialog.Filter =
                    "Excel文件|*.xls|所有文件|*.*";
                SaveDialog.DefaultExt = ".xls";
                SaveDialog.Title = "导出到Excel文件";
                bool hasSelectedFile = (SaveDialog.ShowDialog() == DialogResult.OK);
                if (hasSelectedFile)
                {
                    LFileName = SaveDialog.FileNames[0];
                }
                else
                {
                    LFileName = string.Empty;
                    return;
                }
                // Values are copied cell by cell into the output workbook, and each non-empty cell
                // is aligned to the top.
                for (int i = 0; i < FXLSheet.Rows.Count; i++)
                {
                    for (int j = 0; j < FXLSheet.Columns.Count; j++)
                    {
                        FXLSBook.Sheets[0][i, j].Value = FXLSheet[i, j].Value;
                        if (FXLSBook.Sheets[0][i, j].Value != null)
                        {
                            if (FXLSBook.Sheets[0][i, j].Style == null)
                            {
                                FXLSBook.Sheets[0][i, j].Style = new XLStyle(FXLSBook);
                            }
                            FXLSBook.Sheets[0][i, j].Style.AlignVert = XLAlignVertEnum.Top;
                        }
                    }
                }
                // A row whose error cell has any text other than the header is painted red across
                // all its columns.
                for (int i = 0; i < FXLSheet.Rows.Count; i++)
                {
                    for (int j = 0; j < FXLSheet.Columns.Count; j++)
                    {
                        if (FXLSBook.Sheets[0][i, j].Style == null)
                        {
                            FXLSBook.Sheets[0][i, j].Style = new XLStyle(FXLSBook);
                        }
                        FXLSBook.Sheets[0][i, j].Style.AlignVert = XLAlignVertEnum.Top;
                        XLCell errorInfoCell = FXLSBook.Sheets[0][i, errorInfoColIndex];
                        if (errorInfoCell != null && !string.IsNullOrEmpty(errorInfoCell.Text.Trim()) && !errorInfoCell.Text.Equals("错误原因"))
                        {
                            FXLSBook.Sheets[0][i, j].Style.BackColor = System.Drawing.Color.Red;
                        }
                    }
                }
                // Widens the last column so the error text is readable.
                FXLSBook.Sheets[0].Columns[FXLSBook.Sheets[0].Columns.Count - 1].Width = 12000;
                //合并列
                C1.C1Excel.XLCellRange titleRowRange = null;
                // Merged ranges are copied as is; among the ranges that start in row 0, the one
                // starting furthest right is kept to size the error header.
                foreach (C1.C1Excel.XLCellRange range in FXLSheet.MergedCells)
                {
                    if (range.RowFrom == 0)
                    {
                        if ((titleRowRange == null) || (titleRowRange.ColumnFrom < range.ColumnFrom))
                        {
                            titleRowRange = range;
                        }
                    }
                    FXLSBook.Sheets[0].MergedCells.Add(new XLCellRange(range.RowFrom, range.RowTo, range.ColumnFrom, range.ColumnTo));
                }
                if (titleRowRange != null)
                {
                    // Merges the last column over the same title rows so the error header spans
                    // the whole title area.
                    FXLSBook.Sheets[0].MergedCells.Add(new XLCellRange(0, titleRowRange.RowTo, FXLSBook.Sheets[0].Columns.Count - 1, FXLSBook.Sheets[0].Columns.Count - 1));
                }
                try
                {
                    FXLSBook.Save(LFileName);
                    MsgBox.PromptDlg("反写Excel文件完成");
                }
                catch
                {
                    throw new Exception("文件无法保存，可能该文件已经被打开，或正在被使用，请先关闭文件，然后重试。");
                }

            }

        }
        #endregion

        #region 导入事件
        /// <summary>
        /// Gives handlers the chosen sheet, grid, column map and title row count once, before the
        /// first row is read and before the transaction starts.
        /// </summary>
        private void DoBeforeImport(XLSheet ASheet, GSPDBGrid AGrid, List<int> AColIndex, int AFirstDataRow)
        {
            if (FBeforeImportRecord != null)
            {
                BRITETIXExecuteBeforeImportExcelRecordsEventArgs LE = new BRITETIXExecuteBeforeImportExcelRecordsEventArgs();
                LE.Sheet = ASheet;
                LE.Grid = AGrid;
                LE.ColIndex = AColIndex;
                LE.LastTitleRow = AFirstDataRow;

                FBeforeImportRecord(this, LE);
            }
        }

        /// <summary>
        /// Inserts one imported record unless a handler vetoes it or stores it itself; ARecordCount
        /// only grows when the record is appended here.
        /// </summary>
        private void DoInsertRecord(ref IGSPRecord ARecord, TGSPExcelRecord AExcelRecord, ref Int32 ARecordCount)
        {
            bool LCanImport = true;//存储所有记录

            // -1 is passed as index, so handlers cannot rely on a row position from this argument.
            LCanImport = OnBeforeInsertRecord(-1, AExcelRecord, ARecord);
            if (LCanImport)
            {
                bool LCanInsert = false;

                LCanInsert = OnExecuteInsertRecord(AExcelRecord, ARecord);
                if (!LCanInsert && ARecord != null)
                {
                    // 如果记录集定义有排序序列的字段"_SeqNo", 新记录排在最后一条记录之后
                    if (ARecord.Table.TableSchema.FindFieldSchema("_SeqNo") != null)
                    {
                        // Example: if the last record has _SeqNo 7, the new one gets 8; an empty
                        // table leaves _SeqNo as it is.
                        Int32 LLastIndex = ARecord.Table.RecordCount - 1;
                        if (LLastIndex >= 0)
                        {
                            Int32 LLastSeqNo = ARecord.Table.GetRecords(LLastIndex).GetAsInteger("_SeqNo");
                            ARecord.SetAsInteger("_SeqNo", LLastSeqNo + 1);
                        }
                    }
                    ARecord.Table.Append(ARecord);
                    ARecordCount++;
                }
            }
        }
        #endregion
        #region 自定义导入
        /// <summary>
        /// Entry point: asks for an .xls or .xlsx file, returns false when the dialog is cancelled,
        /// otherwise configures a new instance, subscribes the given handlers and returns
        /// DoImport's result.
        /// </summary>
        public static Boolean Execute(GSPDBGrid AGird, Object ASender, Boolean AIncludeTitle,
            Boolean AIncludeTotal, Boolean AIncludeFixedCol, Boolean AShowOptionsForm, BRITETIXExecuteUpdateExcelFieldEventHandler AOnExecuteUpdate,
            BRITETIXBeforeInsertExcelRecordEventHandler AOnBeforeInsert, BRITETIXExecuteInsertExcelRecordEventHandler AOnExecuteInsert,
            BRITETIXExecuteBeforeImportExcelRecordsEventHandler AOnBeforeImpoert = null)
        {
            Boolean FResult;
            String LFileName;
            Int32 LRecordCount;

            LRecordCount = 0;
            FResult = false;

            //建立文件对话框，选择xls和xlsx两种扩展
            OpenFileDialog LOpenFileDialog = new OpenFileDialog();
            LOpenFileDialog.Filter =
                "Excel文件(*.xls,*.xlsx)|*.xls;*.xlsx|所有文件(*.*)|*.*";
            LOpenFileDialog.DefaultExt = "*.xls";
            LOpenFileDialog.Title = "从Excel文件导入";
            if (LOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                LFileName = LOpenFileDialog.FileNames[0];
            }
            else
            {
                return FResult;
            }

            GSPDBGridFromExcel LImportExport = new GSPDBGridFromExcel(AGird);

            //设置参数
            LImportExport.FIncludeTitle = AIncludeTitle;
            LImportExport.FIncludeTotal = AIncludeTotal;
            LImportExport.FIncludeFixedCol = AIncludeFixedCol;
            LImportExport.FShowOptionsForm = AShowOptionsForm;
            LImportExport.FSender = ASender;
            // Adding a null handler leaves the event unchanged, so optional handlers can be passed
            // as null.
            LImportExport.UpdateFieldValueEvents += AOnExecuteUpdate;
            LImportExport.BeforeInsertRecordEvents += AOnBeforeInsert;
            LImportExport.BeforeImportRecordEvents += AOnBeforeImpoert;
            LImportExport.ExecInsertRecordEvents += AOnExecuteInsert;

            FResult = LImportExport.DoImport(LFileName, ref LRecordCount);
            return FResult;
        }

        /// <summary>
        /// Maps a grid column to an Excel column, shifting by one when a level column exists and
        /// dropping fixed columns unless they are included. Example: FixedCols 3 and FixedEditCols
        /// 1 give a start of 2; without fixed columns and with a level column, grid column 5 maps
        /// to 4. Indexes past the sheet's columns give -1.
        /// </summary>
        private Int32 GridColToExcelCol(Int32 ACol)
        {
            int excelCol;
            Int32 LStart = this.FGrid.FixedCols - this.FGrid.FixedEditCols;
            Int32 LLevel = this.LevelCol();

            if (this.FIncludeFixedCol)
            {
                if (ACol < LStart)
                {
                    excelCol = ACol;
                }
                else
                {
                    if (LLevel == -1)
                    {
                        excelCol = ACol;
                    }
                    else
                    {
                        excelCol = ACol + 1;
                    }
                }
            }
            else
            {
                if (ACol < LStart)
                {
                    excelCol = -1;
                }
                else
                {
                    if (LLevel == -1)
                    {
                        excelCol = ACol - LStart;
                    }
                    else
                    {
                        excelCol = ACol - LStart + 1;
                    }
                }
            }

            if (excelCol >= this.FSheet.Columns.Count)
            {
                excelCol = -1;
            }
            return excelCol;
        }

        /// <summary>
        /// Returns the index of the first row-0 cell of the chosen sheet whose text equals "级别"
        /// ignoring case, or -1 when titles are not included or no such cell exists.
        /// </summary>
        private Int32 LevelCol()
        {
            Int32 LResult;
            Int32 i;
            Int32 LRow;

            LResult = -1;
            if (this.FIncludeTitle)
            {
                LRow = 0;
                for (i = 0; i < FSheet.Columns.Count; i++)
                {
                    if (this.FSheet[LRow, i] != null && (this.FSheet[LRow, i].Text != null) && String.Compare(this.FSheet[LRow, i].Text, "级别", true) == 0)
                    {
                        LResult = i;
                        return LResult;
                    }
                }
            }
            return LResult;
        }
        #endregion

    }


}
