/*
 * Holds the constants and defaults shared by the database grid settings: merge ID ranges,
 * expression marks and delimiters, indexes of field variables, parallel arrays of variable codes
 * with their captions and type codes, and defaults for fonts, lines, alignment, margins, sizes and
 * colors. The arrays are read by index, so entries at the same position belong together.
 */
using System.Drawing;

using Braletor.Common;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings {
	/// <summary>
	/// 数据库表格设置常量。
	/// </summary>
	public class GSPDBGridSettingConsts {
		public const string CGridTotalExprPrefix = "GridTotalExpr";
		public const string CGSPGridSettingVersion = "2.2.5";
		public const string CDefFixedColDisplayExpr = "=@RowNo";
		public const int CDefFixedColWidth = 25;
		public const int CDefMinColWidth = 20;
		public const int CDefMinRowHeight = 20;
		/// <summary>
		/// Merge IDs fall into ranges that do not overlap: 1–10 for system use, 11–100 for title
		/// rows and 101–200 for data rows. The system range holds the fixed-column IDs 1, 2 and 3
		/// of the title, header and total rows.
		/// </summary>
		public const int CSysMergeIDLowBound = 1;
		public const int CSysMergeIDHighBound = 10;
		public const int CDefTitleRowFixedColMergeID = 1;
		public const int CDefHeaderRowFixedColMergeID = 2;
		public const int CDefTotalRowFixedColMergeID = 3;
		public const int CTitleRowMergeIDLowBound = 11;
		public const int CTitleRowMergeIDHighBound = 100;
		public const int CDataRowMergeIDLowBound = 101;
		public const int CDataRowMergeIDHighBound = 200;
		/// <summary>
		/// The data-row range, 101 through 200, spans exactly this segment size of 100 IDs.
		/// </summary>
		public const int CDataRowMergeIDSegment = 100;
		public const string CDelimiter = "*##*";
		public const string CTitleCaptionDelimiter = "||";
		public const string CEditText = "@EditText";
		/// <summary>
		/// The parser strips either mark from the start of a variable code before it looks the
		/// field up, and then types the variable as a string. For example, '#Name' is looked up as
		/// 'Name'.
		/// </summary>
		public const char CExpressionMark = '&';
		public const char CLookupMark = '#';
		/// <summary>
		/// Indexes 0 to 18 match positions in CFieldVarCodes, CFieldVarCodeCaptions and CDataTypes,
		/// which each hold 19 entries. For example, fvColNo (11) selects 'ColNo'.
		/// </summary>
		public const int fvFieldName = 0;
		public const int fvAliasName = 1;
		public const int fvFieldKind = 2;
		public const int fvDataType = 3;
		public const int fvReadonly = 4;
		public const int fvIsCalcField = 5;
		public const int fvIsExprField = 6;
		public const int fvIsNull = 7;
		public const int fvDataIsNull = 8;
		public const int fvIsInvalid = 9;
		public const int fvExtStatus = 10;
		public const int fvColNo = 11;
		public const int fvIsLabel = 12;
		public const int fvTitleName = 13;
		public const int fvEditFieldName = 14;
		public const int fvDisplayExpr = 15;
		public const int fvExtData = 16;
		public const int fvColIdentity = 17;
		public const int fvCellIdentity = 18;
		public const int CFieldVarTypeOffset = 1000;
		/// <summary>
		/// The prefix and postfix wrap a property name, so 'Color' becomes 'ExtProps[Color]'.
		/// </summary>
		public const string CExtPropsPreFix = "ExtProps[";
		public const string CExtPropsPostFix = "]";
		/// <summary>
		/// The parser gives a node bound to an expression field this same tag, -100.
		/// </summary>
		public const int CExtPropsTag = -100;
		public const int CMergeIDDelta = 100000;
		public const string CDefFontName = "宋体";
		public const int CDefFontSize = 9;
		public const FontStyle CDefFontStyles = System.Drawing.FontStyle.Regular;
		public const BRITETIXEditStyle CDefEditStyle = BRITETIXEditStyle.gesAuto;
		public const int CDefRightLine = 0;
		public const int CDefBottomLine = 0;
		public const int CDefDiagonal = 0;
		public const int CDefAntiDiagonal = 0;
		public const TCellStyle CDefCellStyle = TCellStyle.csFixed;
		public const BRITETIXHorzAlignment CDefHorzAlignment = BRITETIXHorzAlignment.haAuto;
		public const BRITETIXVertAlignment CDefVertAlignment = BRITETIXVertAlignment.vaCenter;
		public const int CDefHorzMargin = 2;
		public const int CDefVertMargin = 2;
		public const bool CDefHandleSymbol = false;
		public const int CDefImageIndex = -1;
		public const TCellImageLayout CDefImageLayout = TCellImageLayout.clImageLeft;
		public const bool CDefShowComment = false;
		public const string CDefComment = "";
		public const bool CDefReadonly = true;
		public const bool CDefCanFocus = true;
		public const bool CDefVisible = true;
		public const int CDefDisplayWidth = 80;
		public const int CDefTitleRowHeight = 20;
		public const int CDefFilterRowHeight = 20;
		public const int CDefRowHeight = 18;
		public const int CDefFixedCols = 1;
		public const int CDefFixedEditRows = 0;
		public const int CDefFixedEditCols = 0;
		public const int CDefCellHorzMargin = 2;
		public const int CDefCellVertMargin = 2;
		public const int CDefGridLineWidth = 1;
		public const string CDefInvalidValueLabel = "!非法值";
		/// <summary>
		/// A second set of defaults follows. Most values equal the C-prefixed ones, but vertical
		/// alignment is vaAuto rather than vaCenter, and the back color is the window color rather
		/// than the button face color.
		/// </summary>
		public const string DefFontName = "宋体";
		public const int DefFontSize = 9;
		public const FontStyle DefFontStyle = System.Drawing.FontStyle.Regular;
		public const int DefLeftLineWidth = 0;
		public const int DefTopLineWidth = 0;
		public const int DefRightLineWidth = 0;
		public const int DefBottomLineWidth = 0;
		public const int DefDiagonalWidth = 0;
		public const int DefAntiDiagonalWidth = 0;
		public const BRITETIXHorzAlignment DefHorzAlignment = BRITETIXHorzAlignment.haAuto;
		public const BRITETIXVertAlignment DefVertAlignment = BRITETIXVertAlignment.vaAuto;
		public const string DefFormatStr = "";
		public const bool DefNullIsZero = false;
		public const BRITETIXHorzAlignment DefTitleHorzAlignment = BRITETIXHorzAlignment.haCenter;
		public const int DefHorzMargin = 2;
		public const int DefVertMargin = 2;
		public const int DefImageIndex = -1;
		public const TCellImageLayout DefImageLayout = TCellImageLayout.clImageLeft;
		public const int CMinColWidth = 20;
		public static string[] CCellSuitTypeStrs = new string[] {"固定尺寸", "自动行高", "自动列宽", "合适列宽"};
		public static string[] CFieldVarCodes = new string[] {"FieldName", "AliasName", "FieldKind", "DataType", "Readonly", "IsCalcField", "IsExprField", "IsNull", "DataIsNull", "IsInvalid", "ExtStatus", "ColNo", "IsLabel", "TitleName", "EditFieldName", "DisplayExpr", "ExtData", "ColIdentity", "CellIdentity"};
		public static string[] CFieldVarCodeCaptions = new string[] {"字段名称", "字段别名", "字段类型", "数据类型", "是否只读字段", "是否计算字段", "是否表达式字段", "是否为空", "原始值是否为空", "是否非法", "字段扩展状态", "列号", "是否标签", "标题名称", "编辑字段名称", "显示表达式", "扩展数据", "列标识符", "单元格标识符"};
		/// <summary>
		/// Each byte is the type code of the field variable at the same index in CFieldVarCodes.
		/// </summary>
		public static byte[] CDataTypes = new byte[] {12, 12, 10, 10, 13, 13, 13, 13, 13, 13, 13, 10, 13, 12, 12, 12, 12, 12, 12};
		public static string[] CRecordVarCodes = new string[] {"@Level", "@RowNo", "@ColNo", "@OrderNo", "@IsRoot", "@IsLeaf", "@IsTotal", "@IsLabel", "@CellValue", "@CurrentRowNo"};
		public static string[] CRecordVarCodeCaptions = new string[] {"记录级别", "行号", "列号", "顺序号", "是否根节点", "是否叶节点", "是否合计行", "是否标签", "单元格内容", "当前选中行"};
		public static int[] CRecordVarCodeDataTypes = new int[] {10, 10, 10, 10, 13, 13, 13, 13, 12, 10};
		/// <summary>
		/// Colors are static readonly rather than const, because C# cannot hold a Color struct as a
		/// constant.
		/// </summary>
		public static readonly Color CDefFontColor = System.Drawing.Color.Black;
		public static readonly Color CDefBackColor = System.Drawing.SystemColors.ButtonFace;
		public static readonly Color CDefGridLineColor = System.Drawing.Color.Silver;
		public static readonly Color CDefGridColor = System.Drawing.SystemColors.Window;
		public static readonly Color CDefBoundLineColor = System.Drawing.Color.Black;
		public static readonly Color DefForeColor = System.Drawing.Color.Black;
		public static readonly Color DefBackColor = System.Drawing.SystemColors.Window;
	}
}
