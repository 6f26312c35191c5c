/*
 * Expression functions that convert, compare, format and join strings. Each class supplies a Name
 * and a ResultDataType built from the GEPConsts codes (10 integer, 11 float, 12 string, 13
 * boolean, 14 datetime). MatchParam returns dmtNone when the argument count or types do not fit.
 * DoExecute calls the base first, then reads the argument nodes and writes into AResult. Datetime
 * arguments are read through AsFloat as OLE Automation dates, as the CHNDatetime code shows.
 * RegisterTypes hands a factory for each function to TGEPFunctionFactoryCenter.
 */
using Braletor.Common;
using System;
using System.Runtime.CompilerServices;

namespace Braletor.GEP.Core
{
	/// <summary>
	/// Parses the single string argument as an integer; the IsInteger check comes before
	/// Convert.ToInt32, so a malformed string such as "12a" is reported through GEPErrorFmt with
	/// the text itself.
	/// </summary>
	public class TGEPStrToIntFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "StrToInt";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 10;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			if (!GrandStrUtils.IsInteger(asString))
			{
				GEPUtils.GEPErrorFmt("{0} 不是合法的整数", new object[]
				{
					asString
				});
			}
			AResult.AsInteger = Convert.ToInt32(asString);
		}
	}
	/// <summary>
	/// Parses the single string argument as a float after removing grouping commas.
	/// </summary>
	public class TGEPStrToFloatFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "StrToFloat";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 11;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			// Commas are stripped before validation, so grouped input such as "1,234.5" checks and
			// converts as 1234.5.
			asString = asString.Replace(",", string.Empty);
			if (!GrandStrUtils.IsNumeric(asString))
			{
				GEPUtils.GEPErrorFmt("{0} 不是合法的数字", new object[]
				{
					asString
				});
			}
			AResult.AsFloat = Convert.ToDouble(asString);
		}
	}
	public class TGEPIntToStrFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "IntToStr";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsString = AParams[0].AsInteger.ToString();
		}

		/// <summary>
		/// Accepts exactly one argument whose type matches the integer code 10; any other count is
		/// rejected with dmtNone.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 10);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "Value: Integer";
		}
	}
	public class TGEPFloatToStrFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "FloatToStr";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Convert.ToString formats the double with the current culture, so the decimal
			// separator follows the thread's settings.
			AResult.AsString = Convert.ToString(AParams[0].AsFloat);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 11);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "Value: Float";
		}
	}
	public class TGEPSameTextFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "SameText";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 13;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// string.Compare with ignoreCase true is culture-aware, so "abc" and "ABC" give true;
			// the result uses the boolean code 13 declared above.
			AResult.AsBoolean = (string.Compare(AParams[0].AsString, AParams[1].AsString, true) == 0);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			return this.DoMatchParams(new byte[]
			{
				12,
				12
			}, AParamCount, AParams);
		}

		public override string ParamProposal()
		{
			return "s1: string, s2: string";
		}
	}
	public class TGEPOrdFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "Ord";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 10;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			// Returns the first UTF-16 code unit, so "Abc" gives 65; an empty string skips the
			// assignment and goes to GEPError with the same text as SOrdParamIsEmpty.
			if (asString != "")
			{
				AResult.AsInteger = (int)asString[0];
				return;
			}
			GEPUtils.GEPError("Ord函数参数不能为空", 0);
		}
	}
	public class TGEPChrFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "Chr";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The integer is cast to char, which keeps its low 16 bits in an unchecked context, so
			// 65 yields "A" and 65601 also yields "A".
			AResult.AsString = new string((char)AParams[0].AsInteger, 1);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 10);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "X: Integer";
		}
	}
	public class TGEPCHNNumFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "CHNNum";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The float goes straight to Num2ChsNum; MatchParam below admits one argument matching
			// the float code 11.
			AResult.AsString = GrandStrUtils.Num2ChsNum(AParams[0].AsFloat);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 11);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "X: Float";
		}
	}
	public class TGEPCHNDatetimeFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "CHNDatetime";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The argument is an OLE Automation date: whole days from the OLE epoch, with the time
			// of day as the fraction. Each FromOADate call below rebuilds this same value.
			DateTime dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			int year = dateTime.Year;
			// The year is spelled digit by digit: 2023 becomes separate calls for 2, 0, 2 and 3,
			// so it reads as four digits rather than one number, while month and day go through as
			// whole numbers.
			string text = GrandStrUtils.Num2ChsNum((double)(year / 1000)) + GrandStrUtils.Num2ChsNum((double)(year % 1000 / 100)) + GrandStrUtils.Num2ChsNum((double)(year % 100 / 10)) + GrandStrUtils.Num2ChsNum((double)(year % 10 / 1));
			dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			string text2 = GrandStrUtils.Num2ChsNum((double)dateTime.Month);
			dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			string text3 = GrandStrUtils.Num2ChsNum((double)dateTime.Day);
			AResult.AsString = string.Format("{0}年{1}月{2}日", text, text2, text3);
			// A value with no fractional part, such as 45000, stops with the date only; 45000.5 is
			// noon of that day and also appends hour 12, minute 0 and second 0.
			if (GrandSysUtils.IsZero(GrandSysUtils.Frac(AParams[0].AsFloat)))
			{
				return;
			}
			dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			string text4 = GrandStrUtils.Num2ChsNum((double)dateTime.Hour);
			dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			string text5 = GrandStrUtils.Num2ChsNum((double)dateTime.Minute);
			dateTime = DateTime.FromOADate(AParams[0].AsFloat);
			string text6 = GrandStrUtils.Num2ChsNum((double)dateTime.Second);
			// The time parts are appended to the date text already in AResult.AsString, so the
			// result is the date followed by the hour, minute and second markers.
			AResult.AsString = string.Format("{0}{1}时{2}分{3}秒", new object[]
			{
				AResult.AsString,
				text4,
				text5,
				text6
			});
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 14);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "Value: Datetime";
		}
	}
	public class TGEPRMBNumFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "RMBNum";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The float goes to CurrToChnNum as is; MatchParam below admits one argument matching
			// the float code 11.
			AResult.AsString = GrandStrUtils.CurrToChnNum(AParams[0].AsFloat);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 11);
			}
			return result;
		}

		public override string ParamProposal()
		{
			return "X: Float";
		}
	}
	public class TGEPFormatFloatFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "FormatFloat";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The format string comes first and the value second, matching the {12, 11} codes in
			// MatchParam, and GrandStrUtils.FormatFloat receives them in that same order.
			AResult.AsString = GrandStrUtils.FormatFloat(AParams[0].AsString, AParams[1].AsFloat);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			return this.DoMatchParams(new byte[]
			{
				12,
				11
			}, AParamCount, AParams);
		}

		public override string ParamProposal()
		{
			return "Format: string, Value: Float";
		}
	}
	public class TGEPFormatDatetimeFunc2 : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "FormatDatetime";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The datetime argument is read as its float OLE date value and handed to
			// FormatDateTime after the format string.
			AResult.AsString = GrandStrUtils.FormatDateTime(AParams[0].AsString, AParams[1].AsFloat);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			return this.DoMatchParams(new byte[]
			{
				12,
				14
			}, AParamCount, AParams);
		}

		public override string ParamProposal()
		{
			return "Format: string, Value: Datetime";
		}
	}
	public class TGEPConcatFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "Concat";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			string text = "";
			// Every item from index 1 on is appended as delimiter plus value, and a list item
			// contributes each element the same way, so Concat(",", "a", [b, c]) builds ",a,b,c".
			for (int i = 1; i < AParamCount; i++)
			{
				IGEPData data = AParams[i].Data;
				if (!(data is IGEPListData))
				{
					text = text + asString + data.AsString;
				}
				else
				{
					IGEPListData iGEPListData = (IGEPListData)data;
					for (int j = 0; j < iGEPListData.Count; j++)
					{
						text = text + asString + iGEPListData.GetStringValues(j);
					}
				}
			}
			// Dropping the leading delimiter turns ",a,b,c" into "a,b,c"; with an empty delimiter
			// or no text there is nothing to drop. Empty items still count, so (",", "", "") gives
			// ",".
			if (asString == "" || text == "")
			{
				AResult.AsString = text;
				return;
			}
			AResult.AsString = text.Substring(asString.Length);
		}

		/// <summary>
		/// Needs the delimiter plus at least one item and type-checks only the delimiter against
		/// the string code. Items of any type are accepted, and a fit reports dmtExact even when
		/// the delimiter match was not exact.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
			if (AParamCount < 2)
			{
				return result;
			}
			if (DataTypeCenter.MatchDataType(AParams[0].DataType, 12) == TGEPDataMatchType.dmtNone)
			{
				return result;
			}
			return TGEPDataMatchType.dmtExact;
		}

		public override string ParamProposal()
		{
			return "ADelimiter: string, AItem1, ...";
		}
	}
	public class TGEPConcatExFunc : TGEPStringCustomFunc
	{
		public override string Name
		{
			get
			{
				return "ConcatEx";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			string text = "";
			// With AIgnoreNull true, null scalar items are skipped together with their delimiter,
			// so ("-", true, "a", null, "b") gives "a-b"; items start at index 2.
			bool asBoolean = AParams[1].AsBoolean;
			for (int i = 2; i < AParamCount; i++)
			{
				IGEPData data = AParams[i].Data;
				if (!asBoolean || !data.IsNull)
				{
					if (!(data is IGEPListData))
					{
						text = text + asString + data.AsString;
					}
					else
					{
						IGEPListData iGEPListData = (IGEPListData)data;
						for (int j = 0; j < iGEPListData.Count; j++)
						{
							// Within a list, nulls are judged per element with GetNullValues, so
							// [a, null, b] contributes only a and b when AIgnoreNull is true.
							if (!asBoolean || !iGEPListData.GetNullValues(j))
							{
								text = text + asString + iGEPListData.GetStringValues(j);
							}
						}
					}
				}
			}
			if (asString == "" || text == "")
			{
				AResult.AsString = text;
				return;
			}
			AResult.AsString = text.Substring(asString.Length);
		}

		/// <summary>
		/// Requires a delimiter, a flag and at least one item; only the first two are type-checked,
		/// against the string and boolean codes.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
			if (AParamCount < 3)
			{
				return result;
			}
			if (DataTypeCenter.MatchDataType(AParams[0].DataType, 12) == TGEPDataMatchType.dmtNone)
			{
				return result;
			}
			if (DataTypeCenter.MatchDataType(AParams[1].DataType, 13) == TGEPDataMatchType.dmtNone)
			{
				return result;
			}
			return TGEPDataMatchType.dmtExact;
		}

		public override string ParamProposal()
		{
			return "ADelimiter: string, AIgnoreNull: Boolean, AItem1, ...";
		}
	}
	public class TGEPExtractNumericFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "ExtractNumeric";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 11;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string asString = AParams[0].AsString;
			// Blank input yields 0 and fully numeric input converts directly; otherwise the loop
			// below keeps the longest leading numeric prefix.
			asString = asString.Trim();
			if (asString == "")
			{
				AResult.AsFloat = 0.0;
				return;
			}
			if (GrandStrUtils.IsNumeric(asString))
			{
				AResult.AsFloat = Convert.ToDouble(asString);
				return;
			}
			int num = 0;
			int i;
			// The 1-based index i stops at the first character that is not a sign in first
			// position, not in GEPParser.CNumberChars, and not the first '.'. If the loop runs off
			// the end, i is Length + 1 and the whole string is kept.
			for (i = 1; i <= asString.Length; i++)
			{
				if (((asString[i - 1] != '-' && asString[i - 1] != '+') || i != 1) && !GEPParser.CNumberChars.Contains(asString[i - 1]))
				{
					if (asString[i - 1] != '.' || num != 0)
					{
						break;
					}
					num++;
				}
			}
			// With digits in CNumberChars, "12.5kg" keeps "12.5" and "-3.2.1" stops at the second
			// dot to keep "-3.2". A prefix that is empty, a lone "-" or still not numeric gives 0,
			// as "abc" does.
			asString = asString.Substring(0, i - 1);
			if (string.IsNullOrEmpty(asString) || asString == "-" || !GrandStrUtils.IsNumeric(asString))
			{
				AResult.AsFloat = 0.0;
				return;
			}
			AResult.AsFloat = Convert.ToDouble(asString);
		}
	}
	public class TGEPAnsiStrToUniStrFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "AnsiStrToUniStr";
			}
		}

		public override byte ResultDataType
		{
			get
			{
				return 12;
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Converts through GrandStrUtils.AnsiStrToUniStr; the result is declared with the
			// string code 12 above.
			AResult.AsString = GrandStrUtils.AnsiStrToUniStr(AParams[0].AsString);
		}
	}
	public class TGEPUniStrToAnsiStrFunc : TGEP1StrParamCustomFunc
	{
		public override string Name
		{
			get
			{
				return "UniStrToAnsiStr";
			}
		}

		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsString = GrandStrUtils.UniStrToAnsiStr(AParams[0].AsString);
		}

		/// <summary>
		/// Requires exactly one argument matching the string code 12. ResultDataType is left to the
		/// base class here, unlike in AnsiStrToUniStr.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 12);
			}
			return result;
		}
	}
	public class GEPStringFunctions
	{
		/// <summary>
		/// Catalog names and the Ord error text; SOrdParamIsEmpty holds the same text that
		/// TGEPOrdFunc passes as a literal, so changing one leaves the other as it was.
		/// </summary>
		public const string SStringOperatorCatalog = "字符串运算符";

		public const string SStringFuncCatalog = "字符串函数";

		public const string SOrdParamIsEmpty = "Ord函数参数不能为空";

		/// <summary>
		/// Wraps each listed class in a TGEPFunctionFactory&lt;T&gt; and passes it to
		/// TGEPFunctionFactoryCenter.Register. A new function class needs its own line here before
		/// this method registers it.
		/// </summary>
		public static void RegisterTypes()
		{
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPConcatOperator>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPUpperCaseFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLowerCaseFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTrimLeftFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTrimRightFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTrimFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCopyFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPReverseFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPReplaceFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPosFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLengthFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIntToStrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFloatToStrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPStrToIntFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPStrToFloatFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSameTextFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPOrdFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPChrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFormatFloatFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFormatDatetimeFunc2>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCHNNumFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCHNDatetimeFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRMBNumFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsIntegerFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsNumericFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPConcatFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPConcatExFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetHZPYFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPExtractNumericFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAnsiStrToUniStrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPUniStrToAnsiStrFunc>());
		}
	}
}
