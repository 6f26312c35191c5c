/*
 * Provides arithmetic functions for expressions, grouped under one catalog, with base classes that
 * fix the usual argument check and result type. By default a function reports code 11 as its
 * result. The one-argument base accepts exactly one argument matching that code, and the
 * two-argument base asks DoMatchParams for two. Concrete classes call the base DoExecute first,
 * then read arguments through AsFloat or AsInteger and write AResult. Classes that write integers
 * also override ResultDataType, and some override MatchParam with code 10.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.GEP.Core
{
	public abstract class TGEPMathCustomFunc : TGEPCustomFunction
	{
		public override byte ResultDataType
		{
			get
			{
				byte result = 11;
				return result;
			}
		}

		public override string Catalog
		{
			get
			{
				string result = "数学函数";
				return result;
			}
		}
	}

	// 1参数数学函数
	public abstract class TGEP1ParamMathCustomFunc : TGEPMathCustomFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			// A count other than one is rejected with dmtNone before AParams is indexed, so
			// AParams[0] is read only when exactly one argument was given.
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
			string result = "X: Float";
			return result;
		}
	}

	// 2参数数学函数
	public abstract class TGEP2ParamMathCustomFunc : TGEPMathCustomFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			// Subclasses needing other types replace this whole method, as TGEPRandomRangeFunc
			// does.
			TGEPDataMatchType result = DoMatchParams(new byte[] { 11, 11 }, AParamCount, AParams);
			return result;
		}
	}


	/*
	 * 从AFrom到ATo之间的随机值
	 */
	public class TGEPRandomRangeFunc : TGEP2ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// A new Random instance is created on every execution.
			Random R = new Random();
			// Random.Next includes the lower bound and excludes the upper. RandomRange(1, 6)
			// returns 1 to 5, and RandomRange(4, 4) returns 4. An AFrom greater than ATo throws
			// ArgumentOutOfRangeException.
			AResult.AsInteger = R.Next(AParams[0].AsInteger, AParams[1].AsInteger);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			// Replaces the inherited pair with code 10 for both arguments, matching the AsInteger
			// reads in DoExecute and the ResultDataType of 10.
			TGEPDataMatchType result = DoMatchParams(new byte[] { 10, 10 }, AParamCount, AParams);
			return result;
		}

		public override string Name
		{
			get
			{
				string result = "RandomRange";
				return result;
			}
		}

		public override string ParamProposal()
		{
			string result = "AFrom: Integer, ATo: Integer";
			return result;
		}

		public override byte ResultDataType
		{
			get { return 10; }
		}
	}

	/* 绝对值
	 */
	public class TGEPAbsFunc : TGEP1ParamMathCustomFunc
	{
		/// <summary>
		/// Both TGEPAbsIFunc and TGEPAbsFFunc report this name; they differ in argument check,
		/// result type and arithmetic.
		/// </summary>
		public override string Name
		{
			get
			{
				string result = "Abs";
				return result;
			}
		}
	}

	public class TGEPAbsIFunc : TGEPAbsFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Example: -5 gives 5 and 5 gives 5. For int.MinValue, negation wraps back to
			// int.MinValue under C#'s default unchecked arithmetic, or throws OverflowException if
			// overflow checking is enabled.
			if (AParams[0].AsInteger < 0)
			{
				AResult.AsInteger = -AParams[0].AsInteger;
			}
			else
			{
				AResult.AsInteger = AParams[0].AsInteger;
			}
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result;
			if (AParamCount != 1)
			{
				result = TGEPDataMatchType.dmtNone;
			}
			else
			{
				// Same shape as the one-argument base check but with code 10, matching the integer
				// result this class reports.
				result = DataTypeCenter.MatchDataType(AParams[0].DataType, 10);
			}
			return result;
		}

		public override string ParamProposal()
		{
			string result = "X: Integer";
			return result;
		}

		public override byte ResultDataType
		{
			get
			{
				byte result = 10;
				return result;
			}
		}
	}

	public class TGEPAbsFFunc : TGEPAbsFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Relies on the inherited one-argument check and the result code 11 from
			// TGEPMathCustomFunc.
			AResult.AsFloat = Math.Abs(AParams[0].AsFloat);
		}
	}

	public class TGEPExpFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Large inputs overflow to PositiveInfinity; for example, Exp(1000) is infinite.
			AResult.AsFloat = Math.Exp(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Exp";
				return result;
			}
		}
	}

	public class TGEPLnFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Math.Log here is the natural logarithm: Ln(0) gives NegativeInfinity and a negative
			// input gives NaN.
			AResult.AsFloat = Math.Log(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Ln";
				return result;
			}
		}
	}

	public class TGEPLogFunc : TGEP2ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The first argument is the value and the second is the base, so Log(8, 2) gives 3. A
			// base of 1, or a negative base, gives NaN.
			AResult.AsFloat = Math.Log(AParams[0].AsFloat, AParams[1].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Log";
				return result;
			}
		}

		public override string ParamProposal()
		{
			string result = "X: Float, Base: Float";
			return result;
		}
	}

	public class TGEPFracFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The result keeps the Float result code 11, unlike Ceil, Floor and Round.
			AResult.AsFloat = GrandSysUtils.Frac(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Frac";
				return result;
			}
		}
	}

	public class TGEPIntFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Truncate cuts toward zero, so 2.7 gives 2 and -2.7 gives -2. The result stays a
			// Float, unlike Floor, which gives -3 for -2.7.
			AResult.AsFloat = Math.Truncate(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Int";
				return result;
			}
		}
	}

	public class TGEPCeilFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Ceiling rounds up, so 2.1 gives 3 and -2.1 gives -2. The value is then cast to int
			// to match ResultDataType 10.
			AResult.AsInteger = (int)Math.Ceiling(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Ceil";
				return result;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte result = 10;
				return result;
			}
		}
	}

	public class TGEPFloorFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Floor rounds down, so 2.9 gives 2 and -2.1 gives -3, before the int cast.
			AResult.AsInteger = (int)Math.Floor(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Floor";
				return result;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte result = 10;
				return result;
			}
		}
	}

	public class TGEPRoundFunc : TGEP1ParamMathCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The rounding rule comes from GrandSysUtils.Round; this method only casts its result
			// to int so it fits ResultDataType 10.
			AResult.AsInteger = (int)GrandSysUtils.Round(AParams[0].AsFloat);
		}

		public override string Name
		{
			get
			{
				string result = "Round";
				return result;
			}
		}

		public override byte ResultDataType
		{
			get
			{
				byte result = 10;
				return result;
			}
		}
	}
}
