/*
 * Implements the string functions. Each one reads its parameters as AsString or AsInteger after
 * calling the base DoExecute, then writes a single value into AResult. TGEPStringCustomFunc sets
 * the catalog and the default result type code 12; functions that write AsBoolean or AsInteger
 * override it with 13 or 10. Single-string functions inherit from TGEP1StrParamCustomFunc, which
 * accepts exactly one parameter matched against code 12. Copy, Replace and Pos check their
 * parameter lists through DoMatchParams instead.
 */
using System;
using Braletor.Common;

namespace Braletor.GEP.Core
{
	public abstract class TGEPStringCustomFunc : TGEPCustomFunction
	{
		public override string Catalog
		{
			get
			{
				string q = "字符串函数";
				return q;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte q = 12;
				return q;
			}
		}
	}

	public abstract class TGEP1StrParamCustomFunc : TGEPStringCustomFunc
	{
		public override string ParamProposal()
		{
			string q = "s: string";
			return q;
		}

		/// <summary>
		/// Any count other than one gives dmtNone; otherwise the result is DataTypeCenter's match
		/// of the parameter against code 12.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType q;

			if (AParamCount != 1)
			{
				q = TGEPDataMatchType.dmtNone;
			}
			else
			{
				q = DataTypeCenter.MatchDataType(AParams[0].DataType, 12);
			}

			return q;
		}
	}

	public class TGEPIsIntegerFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			int q;
			base.DoExecute(AParamCount, AParams, AResult);
			// Int32.TryParse with its default integer style accepts an optional sign and
			// surrounding whitespace. "1.5" or a value outside the Int32 range gives false, and
			// the parsed number is discarded.
			AResult.AsBoolean = Int32.TryParse(AParams[0].AsString, out q);
		}

		public override string Name
		{
			get
			{
				string q = "IsInteger";
				return q;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte q = 13;
				return q;
			}
		}
	}

	public class TGEPIsNumericFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsBoolean = GrandStrUtils.IsNumeric(AParams[0].AsString);
		}

		public override string Name
		{
			get
			{
				string q = "IsNumeric";
				return q;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte q = 13;
				return q;
			}
		}
	}

	public class TGEPUpperCaseFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// ToUpper, and ToLower in the next function, use the current culture.
			AResult.AsString = AParams[0].AsString.ToUpper();
		}

		public override string Name
		{
			get
			{
				string q = "UpperCase";
				return q;
			}
		}
	}

	public class TGEPLowerCaseFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsString = AParams[0].AsString.ToLower();
		}

		public override string Name
		{
			get
			{
				string q = "LowerCase";
				return q;
			}
		}
	}

	public class TGEPTrimLeftFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// TrimStart here and TrimEnd below remove white space from one end only.
			AResult.AsString = AParams[0].AsString.TrimStart();
		}

		public override string Name
		{
			get
			{
				string q = "TrimLeft";
				return q;
			}
		}
	}

	public class TGEPTrimRightFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsString = AParams[0].AsString.TrimEnd();
		}

		public override string Name
		{
			get
			{
				string q = "TrimRight";
				return q;
			}
		}
	}

	/// <summary>
	/// 去除首尾空格
	/// </summary>
	public class TGEPTrimFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// A null string becomes "" rather than being trimmed.
			AResult.AsString = AParams[0].AsString == null ? "" : AParams[0].AsString.Trim();
		}

		public override string Name
		{
			get
			{
				string q = "Trim";
				return q;
			}
		}
	}

	public class TGEPGetHZPYFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			AResult.AsString = GrandStrUtils.GetHZPY(AParams[0].AsString);
		}

		public override string Name
		{
			get
			{
				string q = "GetHZPY";
				return q;
			}
		}
	}

	public class TGEPReverseFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Reverses UTF-16 code units one by one, so "abc" gives "cba".
			char[] q = AParams[0].AsString.ToCharArray();
			Array.Reverse(q);

			AResult.AsString = new string(q);
		}

		public override string Name
		{
			get
			{
				string q = "Reverse";
				return q;
			}
		}
	}

	/// <summary>
	/// Substring with a 1-based start: Copy(s, Index, Count).
	/// </summary>
	public class TGEPCopyFunc : TGEPStringCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			string str = AParams[0].AsString;
			// Null or empty input is returned unchanged, and Index and Count are never read.
			if (String.IsNullOrEmpty(str) == false)
			{
				// substr的功能是截取字符串,Start表示开始的位置,Length表示要截取的字符串长度
				int index = Math.Min(Math.Max(AParams[1].AsInteger - 1, 0), str.Length);
				// Index is made 0-based and clamped to 0..Length, and Count to 0..chars remaining,
				// so both stay within the string. Copy("hello", 2, 3) gives index 1, count 3,
				// "ell"; Copy("hi", 0, 5) gives index 0, count 2, "hi"; Copy("hi", 5, 1) gives
				// index 2, count 0, "".
				int count = Math.Max(Math.Min(AParams[2].AsInteger, str.Length - index), 0);
				str = str.Substring(index, count);
			}

			AResult.AsString = str;
		}

		#region IGEPFunction成员

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			// The parameters must match codes 12, 10 and 10 in that order, as checked by
			// DoMatchParams.
			TGEPDataMatchType q = DoMatchParams(new byte[] {12, 10, 10}, AParamCount,
				AParams);
			return q;
		}

		public override string Name
		{
			get
			{
				string q = "Copy";
				return q;
			}
		}

		public override string ParamProposal()
		{
			string q = "s: string, Index: Integer, Count: Integer";
			return q;
		}

		#endregion
	}

	public class TGEPReplaceFunc : TGEPStringCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// String.Replace swaps every ordinal occurrence; an empty OldPattern makes it throw
			// ArgumentException.
			AResult.AsString = AParams[0].AsString.Replace(AParams[1].AsString, AParams[2].AsString);
		}

		#region IGEPFunction成员

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType q = DoMatchParams(new byte[] {12, 12, 12}, AParamCount,
				AParams);
			return q;
		}

		public override string Name
		{
			get
			{
				string q = "Replace";
				return q;
			}
		}

		public override string ParamProposal()
		{
			string q = "s: string, OldPattern: string, NewPattern: string";
			return q;
		}

		#endregion
	}

	/// <summary>
	/// 求字符串长度
	/// </summary>
	public class TGEPLengthFunc : TGEP1StrParamCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Null and empty both give 0.
			if (String.IsNullOrEmpty(AParams[0].AsString))
			{
				AResult.AsInteger = 0;
			}
			else
			{
				AResult.AsInteger = AParams[0].AsString.Length;
			}
		}

		public override string Name
		{
			get
			{
				string q = "Length";
				return q;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte q = 10;
				return q;
			}
		}
	}

	public class TGEPPosFunc : TGEPStringCustomFunc
	{
		protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData  AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Finds the first parameter inside the second, ignoring case in the current culture,
			// and turns IndexOf's 0-based result into a 1-based position, so not found gives 0.
			// Pos("LL", "hello") is 3, and an empty substring gives 1.
			AResult.AsInteger = AParams[1].AsString.IndexOf(AParams[0].AsString, StringComparison.CurrentCultureIgnoreCase) + 1;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType q = DoMatchParams(new byte[] {12, 12}, AParamCount, AParams);
			return q;
		}

		public override string Name
		{
			get
			{
				string q = "Pos";
				return q;
			}
		}

		public override string ParamProposal()
		{
			string q = "substr: string, str: string";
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
	}
}
