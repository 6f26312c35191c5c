/*
 * Defines three cast functions for the expression engine and a routine that registers a wider set
 * of functions. Each cast class writes its result into the supplied IGEPData in DoSetResult, and
 * reports its name and result data type. CastBoolean and CastDatetime accept a call only when it
 * has exactly one argument. RegisterTypes wraps each of eighteen function classes, these three
 * included, in a generic factory and passes it to TGEPFunctionFactoryCenter in the listed order.
 */
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    #region 类型转换函数

    #region CastString函数
    public class TGEPCastStringFunc : TGEPCastFunc
    {
        /// <summary>
        /// With two arguments and a non-null second one, the result is the first AsInteger
        /// characters of the first argument's text: "abcdef" with 3 gives "abc". String.Substring
        /// throws ArgumentOutOfRangeException when that length is negative or longer than the text.
        /// In every other case, including a null second argument, the text is copied whole.
        /// </summary>
        protected override void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            if ((AParamCount == 2) && (!AParams[1].IsNull))
            {
                AResult.AsString = AParams[0].AsString.Substring(0, AParams[1].AsInteger);
            }
            else
            {
                AResult.AsString = AParams[0].AsString;
            }
        }

        public override string Name
        {
            get
            {
                return "CastString";
            }
        }

        public override byte ResultDataType
        {
            get
            {
                return TGEPDataType.dtString;
            }
        }
    }
    #endregion

    #region CastBoolean函数
    public class TGEPCastBooleanFunc : TGEPCastFunc
    {
        protected override void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            AResult.AsBoolean = AParams[0].AsBoolean;
        }

        /// <summary>
        /// Accepts exactly one argument as an exact match and rejects any other count. The
        /// argument's type is not examined here.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            if (AParamCount == 1)
            {
                return TGEPDataMatchType.dmtExact;
            }
            else
            {
                return TGEPDataMatchType.dmtNone;
            }
        }

        public override string Name
        {
            get
            {
                return "CastBoolean";
            }
        }

        public override string ParamProposal()
        {
            return "AValue";
        }

        public override byte ResultDataType
        {
            get
            {
                return TGEPDataType.dtBoolean;
            }
        }
    }
    #endregion

    #region CastDatetime函数
    public class TGEPCastDatetimeFunc : TGEPCastFunc
    {
        /// <summary>
        /// The value is carried through the float accessors while the declared result type is
        /// dtDateTime, so the date is moved as whatever number AsFloat yields on the argument.
        /// </summary>
        protected override void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            AResult.AsFloat = AParams[0].AsFloat;
        }

        /// <summary>
        /// Same arity rule as CastBoolean: one argument only.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            if (AParamCount == 1)
            {
                return TGEPDataMatchType.dmtExact;
            }
            else
            {
                return TGEPDataMatchType.dmtNone;
            }
        }    
        public override string Name
        {
            get
            {
                return "CastDatetime";
            }
        }

        public override string ParamProposal()
        {
            return "AValue";
        }

        public override byte ResultDataType
        {
            get
            {
                return TGEPDataType.dtDateTime;
            }
        }
    }

    #endregion

    #endregion

    public class GEPMiscFunctions
    {
        public const string SMiscFunctionCatalog = "其它类型函数";
        /// <summary>
        /// Each call wraps a function class in TGEPFunctionFactory&lt;T&gt; and hands it to
        /// TGEPFunctionFactoryCenter.Register. The last five entries are the Cast functions, which
        /// include the three classes above. The ...CastFunc classes earlier in the list are
        /// separate types.
        /// </summary>
        public static void RegisterTypes()
        {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsNullFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsInvalidFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIntegerCastFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFloatCastFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPStringCastFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBooleanCastFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDatetimeCastFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDummyFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCoalesceIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCoalesceSFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCoalesceBFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCoalesceDFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCoalesceFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCastIntegerFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCastFloatFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCastStringFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCastBooleanFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCastDatetimeFunc>());
        }
    }
}
