/*
 * Configures the delimiters the expression parser recognises, supplies static scanners for
 * brackets and list constants, and implements the statistic functions Sum, Average, Max, Min and
 * Count. TGEPParser keeps one comment delimiter pair and a packed string of ignore-code pairs, and
 * the base parser reads them through its overrides. For the statistic functions,
 * TGEPStatFunc.Execute evaluates every parameter and then calls DoExecute. In the float and
 * integer variants, DoExecute unpacks scalar and list values and passes each non-null one to
 * HandleParamValue, which folds it into the result. FCount is per-instance state: it counts the
 * values seen in the current call and is reset at the start of each Execute.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Microsoft.VisualBasic;

namespace Braletor.GEP.Core
{
	/// <summary>
	/// Supplies delimiter characters to the base parser through its overrides; the Register and
	/// Unregister methods change them.
	/// </summary>
	public class TGEPParser : TGEPCustomParser, IGEPParser
	{
		/// <summary>
		/// '\0' while no comment delimiter is registered, and UnregisterCommentDelimiter sets it
		/// back to that.
		/// </summary>
		private char FCommentDelimiterPrefix;
		private char FCommentDelimiterPostfix;
		private bool FFuncMatched;

		protected override bool FuncMatched
		{
			get
			{
				var q = FFuncMatched;
				return q;
			}
			set
			{
				FFuncMatched = value;
			}
		}

		/// <summary>
		/// Ignore-code pairs packed two chars per entry: the prefix is at index 2i and the postfix
		/// at 2i+1. Registering '{' '}' and then '&lt;' '&gt;' gives "{}&lt;&gt;", where '&lt;' is
		/// entry 1. The field becomes null after the last pair is unregistered.
		/// </summary>
		private string FIgnoreCodeDelimiters = string.Empty;

		public TGEPParser(IGEPEngine AEngine) : base(AEngine)
		{
		}

		protected override char CommentDelimiterPrefix()
		{
			char q = FCommentDelimiterPrefix;
			return q;
		}

		protected override char CommentDelimiterPostfix()
		{
			char q = FCommentDelimiterPostfix;
			return q;
		}

		/// <summary>
		/// Entry AIndex starts at char AIndex*2 (the shift). AIndex must be below the number of
		/// registered pairs, as returned by IndexOfIgnoreCodeDelimiterPrefix.
		/// </summary>
		protected override char IgnoreCodeDelimiterPrefix(int AIndex)
		{
			char q = FIgnoreCodeDelimiters[AIndex << 1];
			return q;
		}

		protected override char IgnoreCodeDelimiterPostfix(int AIndex)
		{
			char q = FIgnoreCodeDelimiters[(AIndex << 1) + 1];
			return q;
		}

		/// <summary>
		/// Compares only even positions, so a char registered only as a postfix is never found.
		/// Returns the pair index q/2, or -1 when nothing is registered or no prefix matches.
		/// </summary>
		protected override int IndexOfIgnoreCodeDelimiterPrefix(char AChar)
		{
			if (string.IsNullOrEmpty(FIgnoreCodeDelimiters))
			{
				return -1;
			}

			int q = 0;
			for (; q < FIgnoreCodeDelimiters.Length; q = q + 2)
			{
				if (FIgnoreCodeDelimiters[q] == AChar)
				{
					return q >> 1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Only one comment pair is kept, so a later call replaces the earlier one once
		/// CheckDelimiterChar has been given both chars.
		/// </summary>
		public void RegisterCommentDelimiter(char APrefix, char APostfix)
		{
			CheckDelimiterChar(APrefix, APostfix);

			FCommentDelimiterPrefix = APrefix;
			FCommentDelimiterPostfix = APostfix;
		}

		public void RegisterIgnoreCodeDelimiter(char APrefix, char APostfix)
		{
			CheckDelimiterChar(APrefix, APostfix);

			// Prefixes must be unique because lookups go by prefix alone; a duplicate is reported
			// through GEPErrorFmt.
			int q = IndexOfIgnoreCodeDelimiterPrefix(APrefix);
			if (q != -1)
			{
				GEPUtils.GEPErrorFmt("忽略内容分隔符前缀[{0}]已经注册", new object[] {new[] {APrefix}});
			}

			// Null appears here after UnregisterIgnoreCodeDelimiter has removed the last pair.
			if (FIgnoreCodeDelimiters == null)
			{
				FIgnoreCodeDelimiters = new string(new[] {APrefix, APostfix});
			}
			else
			{
				FIgnoreCodeDelimiters = FIgnoreCodeDelimiters + new string(new[] {APrefix, APostfix});
			}
		}

		public void UnregisterCommentDelimiter()
		{
			FCommentDelimiterPrefix = '\0';
			FCommentDelimiterPostfix = '\0';
		}

		/// <summary>
		/// Removes the pair whose prefix is APrefix; an unregistered prefix is reported through
		/// GEPErrorFmt.
		/// </summary>
		public void UnregisterIgnoreCodeDelimiter(char APrefix)
		{
			int q;

			int index = IndexOfIgnoreCodeDelimiterPrefix(APrefix);
			if (index == -1)
			{
				GEPUtils.GEPErrorFmt("忽略内容分隔符前缀[{0}]未注册", new object[] {new[] {APrefix}});
			}

			q = FIgnoreCodeDelimiters.Length;
			// A two-char string holds only this pair, so the whole set is cleared to null.
			if (q == 2)
			{
				FIgnoreCodeDelimiters = null;
			}
			else
			{
				// Converts the pair index to a char offset. For example, removing entry 1 from
				// "{}<>" joins Substring(0, 2) and Substring(4) to give "{}".
				index *= 2;

				FIgnoreCodeDelimiters = FIgnoreCodeDelimiters.Substring(0, index) + FIgnoreCodeDelimiters.Substring(index + 2);
			}
		}
	}

	/// <summary>
	/// Static character sets and scanners used while reading expression text.
	/// </summary>
	public class GEPParser
	{
		/// <summary>
		/// Chars that end a token: both brackets, space and carriage return (char 13).
		/// </summary>
		public static readonly List<char> CFixDelimiters = new List<char>() {'(', ')', ' ', Strings.ChrW(13)};

		public static readonly List<char> CVarChars = new List<char>() {'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_'};

		/// <summary>
		/// Union of CVarChars and CFixDelimiters.
		/// </summary>
		public static readonly List<char> CFixBoundaryChars = new List<char>() {'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_', '(', ')', ' ', Strings.ChrW(13)};

		public static readonly List<char> CNumberChars = new List<char>() {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};

		/// <summary>
		/// True for space and every char with a lower code, including control chars and '\0'.
		/// </summary>
		public static bool IsBlankChar(char AChar)
		{
			var q = AChar <= ' ';
			return q;
		}

		/// <summary>
		/// Expects AStartPos just after an opening '(' (depth starts at 1) and returns the length
		/// up to, but not including, the matching ')'. For "(a(b))x" with AStartPos 1, the depth
		/// goes 2, 1, then 0 at index 5. pos ends at 6, so the result is 6-1-1 = 4, the text
		/// "a(b)". AOffset is used only for the quote scan and error positions.
		/// </summary>
		public static int CalcBracketContentLength(string AExpr, int AStartPos, int AOffset)
		{
			int q;
			int bracketValue = 1;
			int length;
			int pos = AStartPos;
			length = AExpr.Length;
			while (pos < length)
			{
				// Jumps past quoted text by the length CalcQuoteStrLength reports, so brackets
				// inside a string constant don't change the depth.
				if (AExpr[pos] == '\'')
				{
					pos = pos + GEPUtils.CalcQuoteStrLength(AExpr, pos, AOffset) + 1;
				}
				else if (AExpr[pos] == '(')
				{
					bracketValue = bracketValue + 1;
				}
				else if (AExpr[pos] == ')')
				{
					bracketValue = bracketValue - 1;
				}

				pos = pos + 1;
				if (bracketValue == 0)
				{
					break;
				}
			}

			q = pos - AStartPos - 1;
			// If the text runs out before depth 0, the error is reported at (AOffset - 2) +
			// AStartPos.
			if (bracketValue != 0)
			{
				GEPUtils.GEPError("括号不匹配", (AOffset - 2) + AStartPos);
			}

			return q;
		}

		/// <summary>
		/// Expects AStartPos on the '[' and returns the number of chars between it and the first
		/// ']' outside quotes; nested '[' are not tracked. For "[1,2]" at 0, ']' is found at 4,
		/// giving 4-0-1 = 3.
		/// </summary>
		public static int CalcListConstLength(string AExpr, int AStartPos, int AOffset)
		{
			int q;

			int length = AExpr.Length;
			int pos = AStartPos + 1;
			bool complete = false;
			while (pos < length)
			{
				// Skips quoted text so a ']' inside a string constant doesn't close the list.
				if (AExpr[pos] == '\'')
				{
					pos = pos + GEPUtils.CalcQuoteStrLength(AExpr, pos, AOffset) + 2;
				}
				else if (AExpr[pos] == ']')
				{
					complete = true;
					break;
				}
				else
				{
					pos = pos + 1;
				}
			}

			q = pos - AStartPos - 1;
			// Without a closing ']', the error message shows all the text scanned from AStartPos.
			if (complete == false)
			{
				GEPUtils.GEPErrorFmt("非法列表常量{0}", new[] {AExpr.Substring(AStartPos, q + 1)}, (AOffset - 1) + AStartPos);
			}

			return q;
		}
	}

	public abstract class TGEPStatFunc : TGEPCustomFunction
	{
		protected int FCount;

		public override string Catalog
		{
			get
			{
				string q = "统计函数";
				return q;
			}
		}

		public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData  AResult)
		{
			int q;
			// FCount is saved here and restored in finally, so the count held before the call is
			// back afterwards, even if evaluation throws.
			int saveCount = FCount;
			try
			{
				FCount = 0;
				// The result starts null, so a float or integer fold that receives no values
				// leaves it null.
				AResult.IsNull = true;

				// Every parameter is evaluated before DoExecute. The first invalid one marks the
				// result invalid and returns, so later parameters are never evaluated.
				for (q = 0; q < AParamCount; q++)
				{
					AParams[q].Evaluate();
					if (AParams[q].IsInvalid)
					{
						AResult.IsInvalid = true;
						return;
					}
				}

				DoExecute(AParamCount, AParams, AResult);
			}
			finally
			{
				FCount = saveCount;
			}
		}
	}

	/// <summary>
	/// Float statistic base: DoExecute passes each value to HandleParamValue as a double.
	/// </summary>
	public abstract class TGEPStatFFunc : TGEPStatFunc
	{
		/// <summary>
		/// 逐个处理参数值
		/// 衍生类中实现统计功能
		/// </summary>
		protected abstract void HandleParamValue(IGEPData  AResult, double AValue);

		public override byte ResultDataType
		{
			get
			{
				byte q = 11;
				return q;
			}
		}

		/// <summary>
		/// Zero parameters never match. Each parameter is tried against code 11, then 21. One that
		/// fails both makes the match dmtNone; otherwise any dmtAssign gives dmtAssign, and if all
		/// are exact the result is dmtExact.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType q = TGEPDataMatchType.dmtNone;
			if (AParamCount == 0)
			{
				return q;
			}

			int q1;
			TGEPDataMatchType w;
			var q2 = false;

			for (q1 = 0; q1 < AParamCount; q1++)
			{
				w = DataTypeCenter.MatchDataType(AParams[q1].DataType, 11);
				if (w == TGEPDataMatchType.dmtNone)
				{
					w = DataTypeCenter.MatchDataType(AParams[q1].DataType, 21);
				}

				switch (w)
				{
					case TGEPDataMatchType.dmtNone:
						return q;
					case TGEPDataMatchType.dmtExact:
						continue;
					case TGEPDataMatchType.dmtAssign:
						q2 = true;
						break;
				}
			}

			if (q2)
			{
				q = TGEPDataMatchType.dmtAssign;
			}
			else
			{
				q = TGEPDataMatchType.dmtExact;
			}

			return q;
		}

		public override string ParamProposal()
		{
			string q = "n1: Float, n2: Float, ...";
			return q;
		}

		/// <summary>
		/// Skips null parameters, passes scalars as AsFloat, and unpacks lists item by item,
		/// skipping null items. For example, (1, null, [2, null, 3]) calls the handler with 1, 2
		/// and 3.
		/// </summary>
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData  AResult)
		{
			int q;

			for (q = 0; q < AParamCount; q++)
			{
				if (AParams[q].IsNull == false)
				{
					int w;
					var q1 = AParams[q].Data;

					if (q1 is IGEPListData == false)
					{
						HandleParamValue(AResult, q1.AsFloat);
					}
					else
					{
						var q2 = ((IGEPListData)q1);
						for (w = 0; w < q2.Count; w++)
						{
							if (q2.GetNullValues(w) == false)
							{
								HandleParamValue(AResult, q2.GetFloatValues(w));
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Integer counterpart of TGEPStatFFunc: it tries codes 10 then 20 and passes values as
	/// AsInteger.
	/// </summary>
	public abstract class TGEPStatIFunc : TGEPStatFunc
	{
		/// <summary>
		/// 逐个处理参数值
		/// 衍生类中实现统计功能
		/// </summary>
		protected abstract void HandleParamValue(IGEPData  AResult, int AValue);

		public override byte ResultDataType
		{
			get
			{
				byte q = 10;
				return q;
			}
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType q = TGEPDataMatchType.dmtNone;
			if (AParamCount == 0)
			{
				return q;
			}

			int q1;
			TGEPDataMatchType w;
			var q2 = false;
			for (q1 = 0; q1 < AParamCount; q1++)
			{
				w = DataTypeCenter.MatchDataType(AParams[q1].DataType, 10);
				if (w == TGEPDataMatchType.dmtNone)
				{
					w = DataTypeCenter.MatchDataType(AParams[q1].DataType, 20);
				}

				switch (w)
				{
					case TGEPDataMatchType.dmtNone:
						return q;
					case TGEPDataMatchType.dmtExact:
						continue;
					case TGEPDataMatchType.dmtAssign:
						q2 = true;
						break;
				}
			}

			if (q2)
			{
				q = TGEPDataMatchType.dmtAssign;
			}
			else
			{
				q = TGEPDataMatchType.dmtExact;
			}

			return q;
		}

		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData  AResult)
		{
			int q;

			for (q = 0; q < AParamCount; q++)
			{
				if (AParams[q].IsNull == false)
				{
					int w;
					var q1 = AParams[q].Data;

					if (q1 is IGEPListData == false)
					{
						HandleParamValue(AResult, q1.AsInteger);
					}
					else
					{
						var q2 = (IGEPListData)q1;
						for (w = 0; w < q2.Count; w++)
						{
							if (q2.GetNullValues(w) == false)
							{
								HandleParamValue(AResult, q2.GetIntegerValues(w));
							}
						}
					}
				}
			}
		}

		public override string ParamProposal()
		{
			string q = "n1: Integer, n2: Integer, ...";
			return q;
		}
	}

	public class TGEPSumStatFFunc : TGEPStatFFunc
	{
		public override string Name
		{
			get
			{
				string q = "Sum";
				return q;
			}
		}

		protected override void HandleParamValue(IGEPData  AResult, double AValue)
		{
			// The first value replaces the result, which started null; later values are added with
			// GrandSysUtils.DoubleAdd.
			if (FCount == 0)
			{
				AResult.AsFloat = AValue;
			}
			else
			{
				AResult.AsFloat = GrandSysUtils.DoubleAdd(AResult.AsFloat, AValue);
			}

			FCount = FCount + 1;
		}
	}

	public class TGEPSumStatIFunc : TGEPStatIFunc
	{
		public override string Name
		{
			get
			{
				string q = "Sum";
				return q;
			}
		}

		protected override void HandleParamValue(IGEPData  AResult, int AValue)
		{
			// The first value replaces the result; later values use plain int addition.
			if (FCount == 0)
			{
				AResult.AsInteger = AValue;
			}
			else
			{
				AResult.AsInteger = AResult.AsInteger + AValue;
			}

			FCount = FCount + 1;
		}
	}


	public class TGEPAverageStatFunc : TGEPStatFFunc
	{
		/// <summary>
		/// Sums through HandleParamValue, then divides by the number of values.
		/// </summary>
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);

			// With no values, FCount is 0 and the division is skipped, so the result stays null.
			// Average(2, [4, 6]) sums to 12 over 3 values, giving 4.
			if (FCount > 0)
			{
				AResult.AsFloat = AResult.AsFloat / FCount;
			}
		}

		public override string Name
		{
			get
			{
				string q = "Average";
				return q;
			}
		}

		protected override void HandleParamValue(IGEPData  AResult, double AValue)
		{
			if (FCount == 0)
			{
				AResult.AsFloat = AValue;
			}
			else
			{
				AResult.AsFloat = AResult.AsFloat + AValue;
			}

			FCount = FCount + 1;
		}
	}

	public class TGEPMaxStatFFunc : TGEPStatFFunc
	{
		public override string Name
		{
			get
			{
				string q = "Max";
				return q;
			}
		}

		/// <summary>
		/// The first value seeds the maximum because the result had no value yet.
		/// </summary>
		protected override void HandleParamValue(IGEPData  AResult, double AValue)
		{
			if (FCount == 0)
			{
				AResult.AsFloat = AValue;
			}
			else
			{
				AResult.AsFloat = Math.Max(AValue, AResult.AsFloat);
			}

			FCount = FCount + 1;
		}
	}

	public class TGEPMaxStatIFunc : TGEPStatIFunc
	{
		public override string Name
		{
			get
			{
				string q = "Max";
				return q;
			}
		}

		protected override void HandleParamValue(IGEPData  AResult, int AValue)
		{
			if (FCount == 0)
			{
				AResult.AsInteger = AValue;
			}
			else
			{
				AResult.AsInteger = Math.Max(AValue, AResult.AsInteger);
			}

			FCount = FCount + 1;
		}
	}


	public class TGEPMinStatFFunc : TGEPStatFFunc
	{
		public override string Name
		{
			get
			{
				string q = "Min";
				return q;
			}
		}

		/// <summary>
		/// The first value seeds the minimum because the result had no value yet.
		/// </summary>
		protected override void HandleParamValue(IGEPData  AResult, double AValue)
		{
			if (FCount == 0)
			{
				AResult.AsFloat = AValue;
			}
			else
			{
				AResult.AsFloat = Math.Min(AValue, AResult.AsFloat);
			}

			FCount = FCount + 1;
		}
	}

	public class TGEPMinStatIFunc : TGEPStatIFunc
	{
		public override string Name
		{
			get
			{
				string q = "Min";
				return q;
			}
		}

		protected override void HandleParamValue(IGEPData  AResult, int AValue)
		{
			if (FCount == 0)
			{
				AResult.AsInteger = AValue;
			}
			else
			{
				AResult.AsInteger = Math.Min(AValue, AResult.AsInteger);
			}

			FCount = FCount + 1;
		}
	}


	/// <summary>
	/// Counts values instead of folding them, so it has no HandleParamValue and accepts any
	/// parameter list.
	/// </summary>
	public class TGEPCountStatFunc : TGEPStatFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);

			int q, w;
			bool q1;

			// q1 decides whether nulls are skipped. It is true unless CheckAnsiNulls is off, there
			// are at least two parameters and the last one matches code 13. In that case the last
			// parameter's AsBoolean decides, and that parameter is left out of the count.
			if (CheckAnsiNulls)    // 不支持参数标记Null
			{
				q1 = true;
			}
			else if (AParamCount == 1)    // 无参数标记Null
			{
				q1 = true;
			}
			else if (DataTypeCenter.MatchDataType(AParams[AParamCount - 1].DataType, 13) ==
				TGEPDataMatchType.dmtNone)    // 不适合参数标记null
			{
				q1 = true;
			}
			else
			{
				q1 = AParams[AParamCount - 1].Data.AsBoolean;
				AParamCount = AParamCount - 1;
			}

			// When q1 is true, null scalars and null list items are skipped. Otherwise every
			// scalar counts once and a list adds its full Count. With x null, (x, [1, null], true)
			// gives 0+1 = 1 and (x, [1, null], false) gives 1+2 = 3.
			if (q1)
			{
				for (q = 0; q < AParamCount; q++)
				{
					if (AParams[q].Data.IsNull == false)
					{
						if (AParams[q].Data is IGEPListData)
						{
							var q2 = ((IGEPListData)AParams[q].Data);
							for (w = 0; w < q2.Count; w++)
							{
								if (q2.GetNullValues(w) == false)
								{
									FCount = FCount + 1;
								}
							}
						}
						else
						{
							FCount = FCount + 1;
						}
					}
				}
			}
			else
			{
				for (q = 0; q < AParamCount; q++)
				{
					if (AParams[q].Data is IGEPListData)
					{
						FCount = FCount + ((IGEPListData)AParams[q].Data).Count;
					}
					else
					{
						FCount = FCount + 1;
					}
				}
			}

			// FCount was reset to 0 in Execute, so it holds only this call's count.
			AResult.AsInteger = FCount;
		}

		public override string Name
		{
			get
			{
				string q = "Count";
				return q;
			}
		}

		public override string ParamProposal()
		{
			string q = "p1, p2, ..";
			return q;
		}

		public override byte ResultDataType
		{
			get
			{
				byte q = 10;
				return q;
			}
		}

		#region IGEPFunction成员

		/// <summary>
		/// Any parameter list, even an empty one, is an exact match.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType q = TGEPDataMatchType.dmtExact;
			return q;
		}

		#endregion
	}
}
