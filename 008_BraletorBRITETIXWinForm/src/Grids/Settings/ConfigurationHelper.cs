using System;
using System.Drawing;
using System.Windows.Forms;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using C1.C1Excel;
using Braletor.BRITETIX.GQL;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	#region ConfigurationHelper经常用到的方法
	/// <summary>
	/// Static helpers shared by the grid settings: expression and field-name trimming, checks for
	/// default (empty) settings, type-code conversion and enum string round-trips.
	/// </summary>
	public class ConfigurationHelper
	{
		/// <summary>
		/// 是
		/// </summary>
		public static bool TextIsLabel(string S)
		{
			// A null or empty string counts as a label; only text whose first character is '=' is
			// treated as an expression.
			return string.IsNullOrEmpty(S) || S[0] != '=';
		}


		public static string TrimExpression(string S)
		{
			if (S == null)
			{
				return null;
			}
			else
			{
				string result = S.Trim();
				if (!string.IsNullOrEmpty(result) &&
					result[0] == '=')
				{
					// Strips the '=' from the untrimmed input, so leading whitespace before '='
					// keeps the '=' in place; the final Trim only removes surrounding blanks.
					result = S.Substring(1);
				}
				return result.Trim();
			}
		}


		public static string TrimFieldName(string S)
		{
			if (!string.IsNullOrEmpty(S))
			{
				if (S[0] == '&' || S[0] == '#')
				{
					// Removes only a single leading '&' or '#'; null and empty input are returned
					// unchanged.
					return S.Substring(1);
				}
			}
			return S;
		}


		public static bool IsDefaultCellFormat(GSPDBCellFormat ACellFormat, BRITETIXHorzAlignment ADefHorzAlignment = BRITETIXHorzAlignment.haAuto)
		{
			// Compares against the defaults the cell format constructor sets, but margins, image
			// index and image layout are not checked, so a format differing only there still
			// counts as default.
			bool result =
				ACellFormat.FontName.ToLower().Equals("宋体".ToLower()) &&
				ACellFormat.FontSize == 9 &&

				ACellFormat.ForeColor == GSPDBGridSettingConsts.DefForeColor &&
				ACellFormat.BackColor == GSPDBGridSettingConsts.DefBackColor &&
				ACellFormat.FontStyle == FontStyle.Regular &&
				ACellFormat.LeftLineWidth == 0 &&
				ACellFormat.TopLineWidth == 0 &&
				ACellFormat.RightLineWidth == 0 &&
				ACellFormat.BottomLineWidth == 0 &&
				ACellFormat.DiagonalWidth == 0 &&
				ACellFormat.AntiDiagonalWidth == 0 &&
				ACellFormat.HorzAlignment == ADefHorzAlignment &&
				ACellFormat.VertAlignment == BRITETIXVertAlignment.vaAuto &&
				ACellFormat.FormatStr.ToLower().Equals("".ToLower()) &&
				!ACellFormat.NullIsZero;

			return result;
		}


		public static bool IsNullFieldSetting(GSPDBFieldSetting AFieldSetting)
		{
			// True only when every field is empty or default; an IsNullFieldSetting setting can be
			// skipped when saving or displaying.
			bool result =
				(AFieldSetting.MergeID == 0) &&
				(AFieldSetting.EditFieldName == "") &&
				(AFieldSetting.DisplayExpr == "") &&
				(AFieldSetting.SaveFieldName == "") &&
				(AFieldSetting.SaveRule == "") &&
				(AFieldSetting.NullValDisplayStr == "") &&
				(AFieldSetting.ExtData == "") &&
				(AFieldSetting.EditorName == "") &&
				!AFieldSetting.EditTextIsDisplayText &&
				AFieldSetting.IsDefaultCellIdentity &&
				ConfigurationHelper.IsDefaultCellFormat(AFieldSetting.CellFormat) &&
				(AFieldSetting.ExtPropDefs.Count == 0);

			return result;
		}


		public static bool IsNullFieldSetting(GSPDBRecordFieldSetting AFieldSetting)
		{
			bool result =
				(AFieldSetting.DataSourceID == 0) &&
				(AFieldSetting.MergeID == 0) &&
				(AFieldSetting.EditFieldName == "") &&
				(AFieldSetting.DisplayExpr == "") &&
				(AFieldSetting.SaveFieldName == "") &&
				(AFieldSetting.SaveRule == "") &&
				(AFieldSetting.NullValDisplayStr == "") &&
				(AFieldSetting.VisibleCondition == "") &&
				(AFieldSetting.ExtData == "") &&
				!AFieldSetting.EditTextIsDisplayText &&
				!AFieldSetting.IsPasswordChar &&
				(AFieldSetting.CellIdentity == "") &&
				ConfigurationHelper.IsDefaultCellFormat(AFieldSetting.CellFormat) &&
				(AFieldSetting.ExtPropDefs.Count == 0);

			return result;
		}


		public static bool IsNullExpandFieldSetting(GSPDBExpandRowFieldSetting AFieldSetting)
		{
			bool result =
				(AFieldSetting.MergeID == 0) &&
				(AFieldSetting.Value == "") &&
				ConfigurationHelper.IsDefaultCellFormat(AFieldSetting.CellFormat);

			return result;
		}


		public static bool IsNullTitleCell(GSPDBTitleCell ATitleCell)
		{
			// Title cells default to centred horizontal alignment, so they are checked against
			// haCenter instead of haAuto.
			bool result =
				(ATitleCell.MergeID == 0) &&
				(ATitleCell.Caption == "") &&
				IsDefaultCellFormat(ATitleCell.CellFormat, BRITETIXHorzAlignment.haCenter);

			return result;
		}


		public static bool IsNullFilterCell(GSPDBFilterCell AFilterCell)
		{
			bool result =
				 (AFilterCell.MergeID == 0) &&
				(AFilterCell.Caption == "") &&
				(AFilterCell.EditorName == "") &&
				ConfigurationHelper.IsDefaultCellFormat(AFilterCell.CellFormat);

			return result;
		}


		public static string CellSuitTypeToDisplayName(BRITETIXCellSuitType AType)
		{
			// Indexes the display-name table by enum value, so the table must have one entry per
			// enum member in declaration order.
			string result = GSPDBGridSettingConsts.CCellSuitTypeStrs[(int)AType];
			return result;
		}


		public static BRITETIXCellSuitType DisplayNameToCellSuitType(string AStr)
		{
			// Assumes the enum values run 0..n-1 with no gaps; an unmatched name falls back to
			// value 0.
			for (int i = 0; i < Enum.GetValues(typeof(BRITETIXCellSuitType)).Length; i++)
			{
				if (GSPDBGridSettingConsts.CCellSuitTypeStrs[i].ToLower().Equals(AStr.ToLower()))
				{
					return (BRITETIXCellSuitType)i;
				}
			}

			int index = 0;
			return (BRITETIXCellSuitType)index;
		}


		public static int TransDataType(TGSPDataType ADataType)
		{
			int result;
#if false // 005 has no Guid, NText or XML type
			// A Guid type is mapped before taking the base type, so it yields 12 even if its base
			// type would fall into another case.
			if (ADataType == TGSPDataType.dtGuid)
			{
				result = 12;
			}
			else
			{
#endif
				switch (BRITETIXHelper.BaseDataTypeOf(ADataType))
				{
					case TGSPBaseDataType.bdtString:
						result = 10;
						break;
#if false // 005 has no Guid, NText or XML type
					case TGSPBaseDataType.dtNText:
						result = 17;
						break;
					case TGSPBaseDataType.dtXML:
						result = 11;
						break;
#endif
					case TGSPBaseDataType.bdtDatetime:
						result = 14;
						break;
					case TGSPBaseDataType.bdtBoolean:
						result = 13;
						break;
#if false // 005 has no Guid, NText or XML type
					case TGSPBaseDataType.dtGuid:
						result = 12;
						break;
#endif
					default:
						result = 0;
						break;
				}
#if false // 005 has no Guid, NText or XML type
			}
#endif

			return result;
		}


		/// <summary>
		/// Same mapping as TransDataType but with the field-level codes; dtNText has no case here
		/// and falls to 0.
		/// </summary>
		public static int TransFieldDataType(TGSPDataType ADataType)
		{
			int result;
#if false // 005 has no Guid, NText or XML type
			if (ADataType == TGSPDataType.dtGuid)
			{
				result = 32;
			}
			else
			{
#endif
				switch (BRITETIXHelper.BaseDataTypeOf(ADataType))
				{
					case TGSPBaseDataType.bdtString:
						result = 30;
						break;
#if false // 005 has no Guid, NText or XML type
					case TGSPBaseDataType.dtXML:
						result = 31;
						break;
#endif
					case TGSPBaseDataType.bdtDatetime:
						result = 34;
						break;
					case TGSPBaseDataType.bdtBoolean:
						result = 33;
						break;
#if false // 005 has no Guid, NText or XML type
					case TGSPBaseDataType.dtGuid:
						result = 32;
						break;
#endif
					default:
						result = 0;
						break;
				}
#if false // 005 has no Guid, NText or XML type
			}
#endif
			return result;
		}


		/// <summary>
		/// 提取ExtProp代码
		/// </summary>
		public static string ExtractExtPropCode(string AVarCode)
		{
			string result;
			// Expects the form "ExtProps[code]"; for "ExtProps[Abc]" the result is "Abc". Any
			// other code, a short one included, gives "".
			if (
				"ExtProps[".Length <= AVarCode.Length &&
				AVarCode.Substring(0, "ExtProps[".Length).ToLower().Equals("ExtProps[".ToLower())
				&&
				AVarCode.Substring(AVarCode.Length - ("]".Length)).ToLower().Equals(("]").ToLower())
				)
			{
				result = AVarCode.Substring("ExtProps[".Length, AVarCode.Length - "ExtProps[".Length - "]".Length);
			}
			else
			{
				result = "";
			}
			return result;
		}


		/// <summary>
		/// 判断是否为统计合计表达式
		/// </summary>
		/// <param name="AExpr"></param>
		public static bool IsTotalExpr(string AExpr)
		{
			if (AExpr != null)
			{
				string expr = AExpr.Trim();
				// The length check keeps Substring from throwing on short expressions; the prefix
				// match ignores case.
				if ("GridTotalExpr".Length <= expr.Length)
				{
					return string.Equals(
						expr.Substring(0, "GridTotalExpr".Length),
						"GridTotalExpr",
						StringComparison.OrdinalIgnoreCase
						);
				}
			}
			return false;
		}
		/// <summary>
		/// Splits text of the form prefix_Table.Field_Type: for "X_T.F_Sum" the results are table
		/// "T", field "F" and type "Sum". Without a dot the table name stays empty.
		/// </summary>
		public static void ExtractTotalExpr(string AExpr, out string AStatTableName, out string AStatFieldName, out string AStatType)
		{
			int I = AExpr.IndexOf('_');
			int J = AExpr.LastIndexOf('_');
			AStatType = AExpr.Substring(J + 1);
			AStatTableName = "";
			AStatFieldName = AExpr.Substring((I + 1), (J - I - 1));
			int K = AStatFieldName.LastIndexOf('.');
			if (K > 0)
			{
				AStatTableName = AStatFieldName.Substring(0, K);
				AStatFieldName = AStatFieldName.Substring(K + 1);
			}
		}


		/// <summary>
		/// 把规则类型的整数、字符域示数反序列化成规则类型
		/// </summary>
		public static BRITETIXGridRuleType StrToGridRuleType(string ARuleType)
		{
			int outNum;
			BRITETIXGridRuleType result;
			// An empty string maps to grtFont; digits are cast directly, other text must be an
			// exact enum name or Enum.Parse throws.
			if (ARuleType == "")
			{
				result = BRITETIXGridRuleType.grtFont;
			}
			else
			{
				if (int.TryParse(ARuleType, out outNum))
				{
					result = (BRITETIXGridRuleType)outNum;
				}
				else
				{
					result = (BRITETIXGridRuleType)Enum.Parse(typeof(BRITETIXGridRuleType), ARuleType);
				}
			}
			return result;
		}


		/// <summary>
		/// 把规则类型的整数序列化成字符域
		/// </summary>
		public static string GridRuleTypeToStr(BRITETIXGridRuleType ARuleType)
		{
			string result = Enum.GetName(typeof(BRITETIXGridRuleType), (int)ARuleType);
			return result;
		}


		public static string CellSuitTypeToStr(BRITETIXCellSuitType AType)
		{
			string result = Enum.GetName(typeof(BRITETIXCellSuitType), (int)AType);
			return result;
		}


		public static BRITETIXCellSuitType StrToCellSuitType(string AType)
		{
			int outNum;
			BRITETIXCellSuitType result;
			// An empty string maps to cstFixed; numeric text is cast without a range check.
			if (AType == "")
			{
				result = BRITETIXCellSuitType.cstFixed;
			}
			else
			{
				if (int.TryParse(AType, out outNum))
				{
					result = (BRITETIXCellSuitType)outNum;
				}
				else
				{
					result = (BRITETIXCellSuitType)Enum.Parse(typeof(BRITETIXCellSuitType), AType);
				}
			}
			return result;
		}
	}
	#endregion ConfigurationHelper经常用到的方法
}
