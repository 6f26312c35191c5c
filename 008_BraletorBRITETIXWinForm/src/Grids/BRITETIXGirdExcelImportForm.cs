/*
 * Lets the user map each importable column of a GSPDBGrid to a column of a C1 Excel sheet before
 * an import. Execute builds one composite title per grid column from the grid's title rows. It
 * then copies merged-cell text across each merged range of the chosen sheet and builds composite
 * titles for the sheet's columns over the chosen title rows, pre-matching equal titles. The
 * mapping lives in FExcelFields, one Excel column index per grid column or -1, which the virtual
 * grid gvgColRelation shows and edits through its query and drop-down events. Changing the sheet
 * or the title-row range rebuilds the Excel titles and resets the mapping to the automatic
 * matches.
 */
namespace Braletor.BRITETIX.WinForm.Grids
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using Braletor.BRITETIX.Core;
    using System.Data;
    using Braletor.BRITETIX.GQL;
    using System.Collections;

    public class BRITETIXGirdExcelImportForm : Form
    {
        /// <summary>
        /// Composite title of each importable grid column, in grid order; index i stands for grid
        /// column FFixedColCount + i.
        /// </summary>
        protected List<string> FSystemFields = new List<string>();
        /// <summary>
        /// Parallel to FSystemFields: the zero-based Excel column chosen for each system field, or
        /// -1 when none. Execute hands this same list object to the caller, so later edits in the
        /// dialog show through it.
        /// </summary>
        protected List<int> FExcelFields = new List<int>();
        protected C1.C1Excel.C1XLBook FXlS;
        protected C1.C1Excel.XLSheet FSheet;
        /// <summary>
        /// Excel titles that appeared on more than one column; only the first such column is
        /// entered in FDropDownFields.
        /// </summary>
        protected List<string> FDuplicateColTitle = new List<string>();
        protected GSPDBGrid FGrid;
        protected IGSPModel FModel;
        protected bool FShowFirstRowCol;
        protected List<string> FImportFields = new List<string>();
        protected List<string> FDisplayExprs = new List<string>();
        protected List<string> FMatchKeys = new List<string>();
        protected bool FCanAppendImportRecord;
        protected IGSPRecordList FImportedRecords;
        /// <summary>
        /// Drop-down entries: Excel column title mapped to its zero-based column index, plus the
        /// empty entry mapped to -1. Being a SortedList, keys are listed in sorted key order, not
        /// column order.
        /// </summary>
        protected SortedList<string, object> FDropDownFields = new SortedList<string, object>();
        protected string FTableName;
        protected List<bool> FRequiredFields = new List<bool>();
        /// <summary>
        /// Number of leading grid columns that are not offered for mapping, set in Execute.
        /// </summary>
        protected int FFixedColCount;
        protected bool FNeedLockObservers;
        protected IGSPView FImportView;
        private IContainer components = null;
        private Panel pnlClient;
        private GrandViewGrid gvgColRelation;
        private ComboBox cbSheets;
        private TextBox edtFileName;
        private Label label1;
        private Label label2;
        private Panel pnlTop;
        private Button btnImportAndClose;
        private Button btnClose;
        private Panel pnlBottem;
        private Label label3;
        private Label label4;
        private NumericUpDown edtFirstTitleRow;
        private NumericUpDown edtLastTitleRow;

        public BRITETIXGirdExcelImportForm()
        {
            this.InitializeComponent();
            // Replaces the single goShowRowNo option set in InitializeComponent with a full set
            // that includes goEditing, which the drop-down in column 2 needs.
            this.gvgColRelation.Options = ((((((((((((((TGridOptions.goFixedVertLine | TGridOptions.goFixedHorzLine) | TGridOptions.goVertLine) | TGridOptions.goHorzLine) | TGridOptions.goRangeSelect) | TGridOptions.goColSizing) | TGridOptions.goColMoving) | TGridOptions.goEditing) | TGridOptions.goTabs) | TGridOptions.goThumbTracking) | TGridOptions.goColDblClickMaxWidth) | TGridOptions.goCellMerge) | TGridOptions.goShowRowNo) | TGridOptions.goAutoThemeAdapt) | TGridOptions.goAllowCheckBoxGrayed) | TGridOptions.goBoolClickBoxSwitch;
            this.gvgColRelation.ReadOnly = false;
            this.gvgColRelation.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        public BRITETIXGirdExcelImportForm(Form AOwner)
            : this()
        {
            this.Owner = AOwner;
            this.FXlS = new C1.C1Excel.C1XLBook();
            this.FSystemFields = new List<string>();
            this.FExcelFields = new List<int>();
            this.FDropDownFields = new SortedList<string, object>();
            this.FImportFields = new List<string>();
            this.FDisplayExprs = new List<string>();
            this.FMatchKeys = new List<string>();
            this.FCanAppendImportRecord = true;
            this.FRequiredFields = new List<bool>();
            // OnInitialize runs before the relation grid is sized, so a subclass may fill
            // FSystemFields there. The row count is one header row plus one row per system field,
            // and FExcelFields gets -1 for each field.
            this.OnInitialize();
            this.gvgColRelation.ColCount = 3;
            this.gvgColRelation.RowCount = this.FSystemFields.Count + 1;
            this.gvgColRelation.SetColWidths(1, 0xe4);
            this.gvgColRelation.SetColWidths(2, 0xe4);
            this.FExcelFields.Clear();
            for (int item = 0; item <= (this.FSystemFields.Count - 1); item++)
            {
                this.FExcelFields.Add(-1);
            }
        }

        /// <summary>
        /// Runs the mapping dialog modally for AGrid and the workbook AFXLS and returns false if it
        /// ends with Cancel. On OK, ASheetIndex gets the chosen sheet and AFirstDataRow the last
        /// title row, which as a zero-based index is the first row after the title block: title
        /// rows 1 to 2 give data from index 2.
        /// </summary>
        public bool Execute(GSPDBGrid AGrid, C1.C1Excel.C1XLBook AFXLS, ref int ASheetIndex, ref List<int> AExcelField, string AFileName, ref int AFirstDataRow)
        {
            this.FXlS = AFXLS;
            this.FGrid = AGrid;
            this.cbSheets.Items.Clear();
            FFixedColCount = AGrid.FixedCols - AGrid.FixedEditCols;
            for (int i = 0; i < this.FXlS.Sheets.Count; i++)
            {
                this.cbSheets.Items.Add(this.FXlS.Sheets[i].Name);
            }
            this.BuildSystemField(AGrid);
            // Items were just cleared, so selecting index 0 raises SelectedIndexChanged, which
            // already loads the first sheet. The following lines repeat that work after the
            // title-row editors are set from the grid.
            cbSheets.SelectedIndex = 0;
            this.FSheet = this.FXlS.Sheets[cbSheets.SelectedIndex];
            this.edtFileName.Text = AFileName;

            // Setting the editors raises their ValueChanged handlers, which may rebuild the Excel
            // titles from FSheet, so FSheet must be assigned before this call.
            this.SetTitleRowInfo();

            // Stored before the dialog so the ref argument holds a value even when the dialog is
            // cancelled.
            AFirstDataRow = Convert.ToInt32(edtLastTitleRow.Value);

            this.ProcessMergedCell();
            BuildExcelFields();

            // The caller's reference now points at the same list that BuildExcelFields and the
            // drop-down handler clear and refill, so it holds the final choices after the dialog
            // closes.
            AExcelField = this.FExcelFields;

            gvgColRelation.RowCount = this.FSystemFields.Count + 1;
            gvgColRelation.ColCount = 3;
            this.gvgColRelation.SetColWidths(1, 230);
            this.gvgColRelation.SetColWidths(2, 230);

            // The cancel button and closing the window both give Cancel. The import button keeps
            // the form open by setting None when its checks fail.
            if (this.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }

            AFirstDataRow = Convert.ToInt32(edtLastTitleRow.Value);
            ASheetIndex = cbSheets.SelectedIndex;

            return true;
        }

        /// <summary>
        /// Defaults the title block to rows 1 through the grid's own title-row count, assuming the
        /// sheet header is as tall as the grid header.
        /// </summary>
        protected void SetTitleRowInfo()
        {
            edtFirstTitleRow.Value = 1;
            edtLastTitleRow.Value = this.FGrid.TitleRowCount;
            edtFirstTitleRow.Minimum = 1;
            edtLastTitleRow.Minimum = 1;
        }

        /// <summary>
        /// Builds each composite title by removing CR and LF from every title cell, keeping the
        /// first occurrence of each distinct text across title rows and joining them with '/'.
        /// Title rows 'Price' and 'Unit' give 'Price/Unit', and 'Name' repeated in both rows gives
        /// 'Name'. Unlike BuildExcelFields, empty cell texts are kept as parts here.
        /// </summary>
        protected void BuildSystemField(GSPDBGrid AGrid)
        {
            this.FSystemFields.Clear();
            for (int i = this.FFixedColCount; i < AGrid.ColCount; i++)
            {
                string str = string.Empty;
                List<string> list = new List<string>();
                for (int j = 0; j < AGrid.TitleRowCount; j++)
                {
                    string[] strArray = AGrid.GetCellValue(i, j).Split(new char[] { '\r', '\n' });
                    string item = string.Empty;
                    for (int k = 0; k < strArray.Length; k++)
                    {
                        item = item + strArray[k];
                    }
                    if (!list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
                for (int l = 0; l < list.Count; l++)
                {
                    str = str + "/" + list[l];
                }
                // The loop prefixes every part with '/', so the leading one is dropped.
                if (str.IndexOf("/") == 0)
                {
                    str = str.Substring(1);
                }
                this.FSystemFields.Add(str);
            }
            // FExcelFields is cleared and rebuilt by BuildExcelFields, which Execute calls
            // afterwards.
            for (int m = 0; m < this.FSystemFields.Count; m++)
            {
                this.FExcelFields.Add(-1);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Validates the mapping before closing with OK; setting DialogResult to None keeps the
        /// modal form open.
        /// </summary>
        private void btnImportAndClose_Click(object sender, EventArgs e)
        {
            // Duplicate Excel titles only warn: the user may go on, and each such title then maps
            // to its first column.
            if (this.FDuplicateColTitle.Count > 0)
            {
                string message = string.Empty;
                for (int i = 0; i < this.FDuplicateColTitle.Count; i++)
                {
                    message = message + "[" + this.FDuplicateColTitle[i] + "]\r\n";
                }
                DialogResult resultA=MsgBox.ConfirmDlgYesNo("有如下列名重复，请核对修改后再行导入，否则将分别选到第一列进行导入:\r\n" + message + "是否继续导入？");
                if (resultA == DialogResult.No)
                {
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }
            bool isCheck = false; //判断是否进行规范性验证
            bool hasName = false; //判断是否已正确选择名称
            bool hasEqui=false;   //是否存在机械设备
            bool hasEquiTitle=false;     //是否存在规格型号

            bool hasNameSelected = false; //导入的excel文件中是否选中对应名称
            bool hasEquiNameSelected = false; //导入的excel文件中是否选中对应机械设备名称
            bool hasTypeSelected = false; //导入的excel文件中是否选中对应规格型号
            int nameIndex = -1; //名称列索引号
            int equiNameIndex = -1;  //机械设备名称列索引号
            int typeIndex = -1; //规格型号列索引号
            // Scans every title cell of the importable grid columns for three kinds of title:
            // material or ready-mixed concrete name, machinery name, and specification or strength
            // grade. A column's mapping sits at index colIndex - FFixedColCount in FExcelFields.
            // When a title occurs more than once, the last cell found decides.
            for (int rowIndex = 0; rowIndex < this.FGrid.TitleRowCount; rowIndex++)
            {
                for (int colIndex = FFixedColCount; colIndex < this.FGrid.ColCount; colIndex++)
                {
                    string title = this.FGrid.GetCellValue(colIndex, rowIndex);
                    if (string.Equals(title, "材料名称") || string.Equals(title, "商砼名称"))
                    {
                        hasName = true;
                        nameIndex = colIndex;
                        hasNameSelected = this.FExcelFields[nameIndex - FFixedColCount] != -1;
                    }
                    if(string.Equals(title,"机械设备名称"))
                    {
                        hasEqui=true;
                        equiNameIndex=colIndex;
                        hasEquiNameSelected = this.FExcelFields[equiNameIndex - FFixedColCount] != -1;
                    }
                    if (string.Equals(title, "规格型号")||string.Equals(title, "强度等级"))
                    {
                        hasEquiTitle = true;
                        typeIndex = colIndex;
                        hasTypeSelected = this.FExcelFields[typeIndex - FFixedColCount] != -1;
                    }
                }
            }

            // && binds tighter than ||, so checking applies when a type column exists together
            // with either a name column or a machinery column.
            isCheck = hasName && hasEquiTitle||hasEqui && hasEquiTitle;
            if (isCheck)
            {
                // The nested tests reject unless the type column is mapped along with the name or
                // the machinery name. For example, type and machinery name mapped with material
                // name unmapped passes.
                if (!hasNameSelected || !hasTypeSelected)
                {
                    if (!hasEquiNameSelected || !hasTypeSelected)
                    {
                        MsgBox.PromptDlg("名称和规格型号(强度等级)为必填字段");
                        this.DialogResult = DialogResult.None;
                        return;
                    }
                }
                try
                {
                    // Setting DialogResult on a modal form closes it and makes ShowDialog in
                    // Execute return OK.
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception e1)
                {

                    this.DialogResult = DialogResult.Cancel;
                    throw e1;
                }
            }
            else
            {
                try
                {
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception e2)
                {

                    this.DialogResult = DialogResult.Cancel;
                    throw e2;
                }
            }
            
            
        }

        /// <summary>
        /// Switching sheets unmerges the new sheet and rebuilds its titles, discarding manual
        /// choices made for the previous sheet.
        /// </summary>
        private void cbSheets_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.FSheet = this.FXlS.Sheets[cbSheets.SelectedIndex];
            this.ProcessMergedCell();
            this.SetSheet(this.FSheet);
        }

        protected void SetSheet(C1.C1Excel.XLSheet ASheet)
        {
            BuildExcelFields();
           
        }

        /// <summary>
        /// Hook for subclasses, called from the owner constructor before the relation grid is
        /// sized.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// 处理Excel的合并单元格。
        /// </summary>
        protected void ProcessMergedCell()
        {
            // MergedCells is read through reflection: any field of type List<XLCellRange> on it is
            // taken as the range list. If several exist the last wins, and if none exist the sheet
            // is left as is.
            FieldInfo[] fields = this.FSheet.MergedCells.GetType().GetFields(
BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase);

            List<C1.C1Excel.XLCellRange> cellRangeList = new List<C1.C1Excel.XLCellRange>();
            foreach (FieldInfo fi in fields)
            {
                if (fi.FieldType == typeof(List<C1.C1Excel.XLCellRange>))
                {
                    cellRangeList = (List<C1.C1Excel.XLCellRange>)fi.GetValue(this.FSheet.MergedCells);
                }
            }
            // Copies the top-left cell's text into every cell of each merged range, so a header
            // spanning several columns gives each column the same title part. The change is made
            // in the workbook object passed to Execute.
            for (int i = 0; i < cellRangeList.Count; i++)
            {
                C1.C1Excel.XLCellRange item = cellRangeList[i];
                Rect r = new Rect();
                r.Left = item.ColumnFrom;
                r.Right = item.ColumnTo;
                r.Top = item.RowFrom;
                r.Bottom = item.RowTo;
                string cellValue = string.Empty;
                // An empty or valueless anchor cell still overwrites the whole range with an empty
                // string.
                if (this.FSheet.GetCell(r.Top,r.Left)!=null&&this.FSheet.GetCell(r.Top,r.Left).Value!=null)
                {
                    cellValue = this.FSheet.GetCell(r.Top, r.Left).Text;
                }
                SetMegedCellValue(r, cellValue);
            }
        }

        /// <summary>
        /// Bounds are inclusive on both axes; rows and columns are zero-based sheet indexes.
        /// </summary>
        protected void SetMegedCellValue(Rect ARect, string ACellValue)
        {
            for (int i = ARect.Top; i <= ARect.Bottom; i++)
            {
                for (int j = ARect.Left; j <= ARect.Right; j++)
                {
                    this.FSheet[i, j].Value = ACellValue;
                }
            }
        }

        /// <summary>
        /// Rebuilds the drop-down list and the automatic mapping from the title rows set in the two
        /// editors, which are one-based and converted to zero-based sheet rows. Titles are built as
        /// in BuildSystemField, except that cell texts are trimmed and empty parts skipped. A
        /// column with no text is not offered.
        /// </summary>
        protected void BuildExcelFields()
        {
            int num = Convert.ToInt32(edtFirstTitleRow.Value);
            int num2 = Convert.ToInt32(edtLastTitleRow.Value);
            FDropDownFields.Clear();
            FExcelFields.Clear();
            FDuplicateColTitle.Clear();
            this.FDropDownFields.Add("[空]", -1);
            // With no columns even the empty entry is removed, so the drop-down is empty and every
            // field stays at -1.
            if (this.FSheet.Columns.Count == 0)
            {
                this.FDropDownFields.Clear();
                for (int i = 0; i < this.FSystemFields.Count; i++)
                {
                    this.FExcelFields.Add(-1);
                }
                gvgColRelation.RowCount = this.FSystemFields.Count + 1;
                gvgColRelation.ColCount = 3;
                this.gvgColRelation.Refresh();
                gvgColRelation.Invalidate();
                return;
            }
            List<string> DropDownFieldNameList = new List<string>(); //用于对下拉列表中存储的字段名称进行重复性比较
            
            for (int i = 0; i <= this.FSheet.Columns.Count - 1; i++)
            {
                List<string> list = new List<string>();
                string title = string.Empty;
                for (int j = num - 1; j <= num2 - 1; j++)
                {
                    string strText;
                    if (this.FSheet.GetCell(j, i) != null && this.FSheet.GetCell(j, i).Value != null)
                    {
                        strText = this.FSheet.GetCell(j, i).Text.Trim();

                    }
                    else
                    {
                       strText = string.Empty;
                    }
                    
                    
                    string[] strArray = strText.Split(new char[] { '\n', '\r' });
                    string item = string.Empty;
                    for (int k = 0; k <= (strArray.Length - 1); k++)
                    {
                        item = item + strArray[k];
                    }
                    if ((!list.Contains(item)) && !string.IsNullOrEmpty(item))
                    {
                        list.Add(item);
                    }
                }
                for (int m = 0; m <= (list.Count - 1); m++)
                {
                    title = title + "/" + list[m];
                }
                if (title.IndexOf("/") == 0)
                {
                    title = title.Substring(1);
                }
                if (!((title == string.Empty) || (title == "")))
                {
                    // SortedList.Add throws on a repeated key, so repeats go only to
                    // FDuplicateColTitle and the first column keeps the title.
                    if (DropDownFieldNameList.Contains(title))
                    {
                        if (!this.FDuplicateColTitle.Contains(title))
                        {
                            FDuplicateColTitle.Add(title);
                        }
                    }
                    else
                    {
                        DropDownFieldNameList.Add(title);
                        FDropDownFields.Add(title, i);
                    }
                }
            }
            for (int count = 0; count < this.FSystemFields.Count; count++)
            {
                this.FExcelFields.Add(-1);
            }
            // Automatic match: a system field gets the Excel column whose composite title is
            // exactly equal. For example, grid title 'Price/Unit' matches an Excel column built
            // from 'Price' over 'Unit'.
            for (int i = 0; i < this.FSystemFields.Count; i++)
            {
                if (this.FDropDownFields.ContainsKey(this.FSystemFields[i]))
                {
                    this.FExcelFields[i] = Convert.ToInt32(this.FDropDownFields.Values[this.FDropDownFields.IndexOfKey(this.FSystemFields[i])]);
                }
            }
            // The relation grid holds no data of its own; refreshing makes it query the rebuilt
            // lists again.
            gvgColRelation.RowCount = this.FSystemFields.Count + 1;
            gvgColRelation.ColCount = 3;
            this.gvgColRelation.Refresh();
            gvgColRelation.Invalidate();
        }

        /// <summary>
        /// Grid row 0 is the header, so row r edits FExcelFields[r - 1]. The chosen title is turned
        /// back into its column index, or -1 for the empty entry.
        /// </summary>
        private void gvgColRelation_OnDropDownListSelected(object sender, TOnDropDownListSelectedEventArgs e)
        {
            if (e.SelItem == "[空]")
            {
                this.FExcelFields[e.Row - 1] = -1;
                return;
            }
            this.FExcelFields[e.Row - 1] = Convert.ToInt32(this.FDropDownFields.Values[this.FDropDownFields.IndexOfKey(e.SelItem)]);
        }

        /// <summary>
        /// Entries are offered in the SortedList's key order.
        /// </summary>
        private void gvgColRelation_OnGetDropDownList(object sender, TOnGetDropDownListEventArgs e)
        {
            for (int i = 0; i <= this.FDropDownFields.Count - 1; i++)
            {
                e.Items.Add(this.FDropDownFields.Keys[i].ToString());
            }
        }

        /// <summary>
        /// Only column 2, the Excel column, gets an editor; column 1 shows the system field and
        /// column 0 the row number.
        /// </summary>
        private void gvgColRelation_OnQueryEditorMode(object sender, TOnQueryEditorModeEventArgs e)
        {
            if (e.Col == 2)
            {
                e.CanShow = true;
            }
        }

        private void gvgColRelation_OnQueryEditStyle(object sender, TOnQueryEditStyleEventArgs e)
        {
            if (e.Col == 2)
            {
                e.EditStyle = TEditStyle.esDropDownList;
            }
        }

        /// <summary>
        /// The grid is virtual: every cell text is supplied here on demand. For column 2 the stored
        /// column index is looked up back to its title; column indexes are unique values in
        /// FDropDownFields, so the reverse lookup finds one title.
        /// </summary>
        private void gvgColRelation_OnQueryCellValue(object sender, TOnQueryCellValueEventArgs e)
        {
            if (e.Row == 0)
            {
                switch (e.Col)
                {
                    case 1:
                        e.Value = "系统字段";
                        return;

                    case 2:
                        e.Value = "Excel字段";
                        return;
                }
            }
            else
            {
                switch (e.Col)
                {
                    case 1:
                        e.Value = this.FSystemFields[e.Row - 1];
                        return;

                    case 2:
                        if ((this.FExcelFields.Count > 0) && (this.FExcelFields[e.Row - 1] != -1))
                        {
                            e.Value = this.FDropDownFields.Keys[this.FDropDownFields.IndexOfValue(this.FExcelFields[e.Row - 1])];
                            break;
                        }
                        e.Value = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Shades the system-field column with the system Info color, converted to an OLE color
        /// value.
        /// </summary>
        private void gvgColRelation_OnQueryCellAttribute(object sender, TOnQueryCellAttributeEventArgs e)
        {
            if (e.Col == 1)
            {
                e.CellAttribute.BackColor = ColorTranslator.ToOle(SystemColors.Info);
            }
        }

        /// <summary>
        /// Keeps first &lt;= last. Raising the first above the last pushes the last up, and that
        /// handler then rebuilds once; otherwise this handler rebuilds directly.
        /// </summary>
        private void edtFirstTitleRow_ValueChanged(object sender, EventArgs e)
        {
            if (this.edtFirstTitleRow.Value > this.edtLastTitleRow.Value)
            {
                this.edtLastTitleRow.Value = this.edtFirstTitleRow.Value;
            }
            else
            {
                this.BuildExcelFields();
            }
        }

        /// <summary>
        /// Mirror of the first-row handler: lowering the last below the first pulls the first down,
        /// and that handler does the rebuild.
        /// </summary>
        private void edtLastTitleRow_ValueChanged(object sender, EventArgs e)
        {
            if (this.edtLastTitleRow.Value < this.edtFirstTitleRow.Value)
            {
                this.edtFirstTitleRow.Value = this.edtLastTitleRow.Value;
            }
            else
            {
                this.BuildExcelFields();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each ValueChanged handler is attached after its editor's starting value
        /// is set, so no rebuild runs while FSheet is still unset. The grid options set here are
        /// replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlClient = new Panel();
            this.cbSheets = new ComboBox();
            this.edtFileName = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.pnlTop = new Panel();
            this.btnImportAndClose = new Button();
            this.btnClose = new Button();
            this.pnlBottem = new Panel();
            this.label3 = new Label();
            this.label4 = new Label();
            this.edtFirstTitleRow = new NumericUpDown();
            this.edtLastTitleRow = new NumericUpDown();
            this.gvgColRelation = new GrandViewGrid();
            this.pnlClient.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.pnlBottem.SuspendLayout();
            this.edtFirstTitleRow.BeginInit();
            this.edtLastTitleRow.BeginInit();
            base.SuspendLayout();
           
            this.pnlClient.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlClient.AutoScroll = true;
            this.pnlClient.Controls.Add(this.gvgColRelation);
            this.pnlClient.Location = new System.Drawing.Point(0, 0x43);
            this.pnlClient.Name = "pnlClient";
            this.pnlClient.Size = new Size(543, 0x126);
            this.pnlClient.TabIndex = 2;
            this.cbSheets.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbSheets.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSheets.FormattingEnabled = true;
            this.cbSheets.Location = new System.Drawing.Point(0x53, 0x21);
            this.cbSheets.Name = "cbSheets";
            this.cbSheets.Size = new Size(270, 20);
            this.cbSheets.TabIndex = 3;
            this.cbSheets.SelectedIndexChanged += new EventHandler(this.cbSheets_SelectedIndexChanged);
            this.edtFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.edtFileName.Location = new System.Drawing.Point(0x53, 10);
            this.edtFileName.Name = "edtFileName";
            this.edtFileName.ReadOnly = true;
            this.edtFileName.Size = new Size(0x1c0, 0x15);
            this.edtFileName.TabIndex = 2;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Excel文件:";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 0x25);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x41, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "Excel页签:";
            this.pnlTop.Controls.Add(this.edtLastTitleRow);
            this.pnlTop.Controls.Add(this.edtFirstTitleRow);
            this.pnlTop.Controls.Add(this.label4);
            this.pnlTop.Controls.Add(this.label3);
            this.pnlTop.Controls.Add(this.label2);
            this.pnlTop.Controls.Add(this.label1);
            this.pnlTop.Controls.Add(this.edtFileName);
            this.pnlTop.Controls.Add(this.cbSheets);
            this.pnlTop.Dock = DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new Size(0x21f, 0x43);
            this.pnlTop.TabIndex = 4;
            this.btnImportAndClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnImportAndClose.Location = new System.Drawing.Point(0x170, 10);
            this.btnImportAndClose.Name = "btnImportAndClose";
            this.btnImportAndClose.Size = new Size(0x53, 0x1b);
            this.btnImportAndClose.TabIndex = 1;
            this.btnImportAndClose.Text = "导入";
            this.btnImportAndClose.UseVisualStyleBackColor = true;
            this.btnImportAndClose.Click += new EventHandler(this.btnImportAndClose_Click);
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(0x1c9, 10);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(0x4b, 0x1b);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "取消";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.pnlBottem.Controls.Add(this.btnClose);
            this.pnlBottem.Controls.Add(this.btnImportAndClose);
            this.pnlBottem.Dock = DockStyle.Bottom;
            this.pnlBottem.Location = new System.Drawing.Point(0, 0x16b);
            this.pnlBottem.Name = "pnlBottem";
            this.pnlBottem.Size = new Size(0x21f, 0x2d);
            this.pnlBottem.TabIndex = 1;
            this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0x16a, 0x26);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x3b, 12);
            this.label3.TabIndex = 7;
            this.label3.Text = "标题行从:";
            this.label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(0x1d3, 0x26);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x11, 12);
            this.label4.TabIndex = 8;
            this.label4.Text = "到";
            this.edtFirstTitleRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.edtFirstTitleRow.AutoSize = true;
            this.edtFirstTitleRow.BackColor = SystemColors.Window;
            this.edtFirstTitleRow.Location = new System.Drawing.Point(0x1a5, 0x22);
            this.edtFirstTitleRow.Name = "edtFirstTitleRow";
            this.edtFirstTitleRow.Size = new Size(0x27, 0x15);
            this.edtFirstTitleRow.TabIndex = 9;
            this.edtFirstTitleRow.TextAlign = HorizontalAlignment.Center;
            NumericUpDown nud1 = this.edtFirstTitleRow;
            int[] bits;
            bits = new int[4];
            bits[0] = 1;
            nud1.Value = new decimal(bits);
            this.edtFirstTitleRow.ValueChanged += new EventHandler(this.edtFirstTitleRow_ValueChanged);
            this.edtLastTitleRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.edtLastTitleRow.AutoSize = true;
            this.edtLastTitleRow.Location = new System.Drawing.Point(0x1ec, 0x22);
            NumericUpDown nud2 = this.edtLastTitleRow;
            int[] numArray2;
            numArray2 = new int[4];
            numArray2[0] = 1;
            nud2.Minimum = new decimal(numArray2);
            this.edtLastTitleRow.Name = "edtLastTitleRow";
            this.edtLastTitleRow.Size = new Size(0x27, 0x15);
            this.edtLastTitleRow.TabIndex = 10;
            this.edtLastTitleRow.TextAlign = HorizontalAlignment.Center;
            NumericUpDown nud = this.edtLastTitleRow;
            int[] numArray;
            numArray = new int[4];
            numArray[0] = 1;
            nud.Value = new decimal(numArray);
            this.edtLastTitleRow.ValueChanged += new EventHandler(this.edtLastTitleRow_ValueChanged);
            this.gvgColRelation.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gvgColRelation.Col = 1;
            this.gvgColRelation.ColCount = 3;
            this.gvgColRelation.FixedCols = 1;
            this.gvgColRelation.FixedRows = 1;
            this.gvgColRelation.Flat = false;
            this.gvgColRelation.ImageList = null;
            this.gvgColRelation.Location = new System.Drawing.Point(12, 12);
            this.gvgColRelation.Name = "gvgColRelation";
            this.gvgColRelation.Options = TGridOptions.goShowRowNo;
            this.gvgColRelation.ReadOnly = false;
            this.gvgColRelation.Row = 1;
            this.gvgColRelation.Size = new Size(519, 271);
            this.gvgColRelation.TabIndex = 10;
            this.gvgColRelation.OnQueryCellValue += new TOnQueryCellValue(this.gvgColRelation_OnQueryCellValue);
            this.gvgColRelation.OnQueryCellAttribute += new TOnQueryCellAttribute(this.gvgColRelation_OnQueryCellAttribute);
            this.gvgColRelation.OnQueryEditStyle += new TOnQueryEditStyle(this.gvgColRelation_OnQueryEditStyle);
            this.gvgColRelation.OnQueryEditorMode += new TOnQueryEditMode(this.gvgColRelation_OnQueryEditorMode);
            this.gvgColRelation.OnGetDropDownList += new TOnGetDropDownList(this.gvgColRelation_OnGetDropDownList);
            this.gvgColRelation.OnDropDownListSelected += new TOnDropDownListSelected(this.gvgColRelation_OnDropDownListSelected);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x21f, 0x198);
            base.Controls.Add(this.pnlBottem);
            base.Controls.Add(this.pnlClient);
            base.Controls.Add(this.pnlTop);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "BRITETIXGirdExcelImportForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "导入Excel数据";
            this.pnlClient.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlBottem.ResumeLayout(false);
            this.edtFirstTitleRow.EndInit();
            this.edtLastTitleRow.EndInit();
            base.ResumeLayout(false);
        }
    }
}
