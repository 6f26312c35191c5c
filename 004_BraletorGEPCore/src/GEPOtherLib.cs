/*
 * Provides the general-purpose expression functions: null and invalid tests, plain type casts, a
 * function that only evaluates its arguments, Coalesce in one variant per result type, and
 * CastInteger and CastFloat, which can also narrow or round. The tests, Dummy and Coalesce
 * override Execute and call Evaluate on each parameter node before reading its IsNull and
 * IsInvalid flags. The casts instead override DoExecute and call the base version first. Several
 * of these functions match on parameter count alone and ignore the operand types.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.GEP.Core {
    //判断一个参数是不是Null
    public class TGEPIsNullFunc : TGEPCustomFunction {
        public override string Catalog {
            get { return "其它类型函数"; }
        }

        /// <summary>
        /// Evaluates its single parameter itself. An invalid parameter makes the result invalid
        /// rather than false; otherwise the result is true exactly when the value is null.
        /// </summary>
        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            AParams[0].Evaluate();
            if (AParams[0].IsInvalid) {
                AResult.IsInvalid = true;
                return;
            }
            AResult.AsBoolean = AParams[0].IsNull;
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            //不需要判断类型
            return AParamCount == 1 ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string Name {
            get { return "IsNull"; }
        }

        public override string ParamProposal() {
            return "AItem";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtBoolean; }
        }
    }

    //判断一个参数是不是Invalid
    public class TGEPIsInvalidFunc : TGEPCustomFunction {
        public override string Catalog {
            get { return "其它类型函数"; }
        }

        /// <summary>
        /// Never marks its own result invalid: it reports the parameter's invalid flag as a
        /// boolean, so an invalid argument yields true.
        /// </summary>
        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            AParams[0].Evaluate();
            AResult.AsBoolean = AParams[0].IsInvalid;
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            //不需要判断类型
            return AParamCount == 1 ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string Name {
            get { return "IsInvalid"; }
        }

        public override string ParamProposal() {
            return "AItem";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtBoolean; }
        }
    }

    public abstract class TGEPTypeCastCustomFunc : TGEPCustomFunction {
        public override string Catalog {
            get { return "其它类型函数"; }
        }

        /// <summary>
        /// Any single parameter of any type matches exactly. The conversion itself is left to the
        /// As... accessor of the parameter node.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            return AParamCount == 1 ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string ParamProposal() {
            return "AItem";
        }
    }

    //Integer强制类型转换
    public class TGEPIntegerCastFunc : TGEPTypeCastCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsInteger = AParams[0].AsInteger;
            // The null flag is copied after the value, so a null source leaves the result null
            // instead of only holding the converted value.
            AResult.IsNull = AParams[0].IsNull;
        }

        public override string Name {
            get { return "Integer"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }
    }

    //Float强制类型转换
    public class TGEPFloatCastFunc : TGEPTypeCastCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsFloat = AParams[0].AsFloat;
            // Same order as the integer cast: the value first, then the source's null flag.
            AResult.IsNull = AParams[0].IsNull;
        }

        public override string Name {
            get { return "Float"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtFloat; }
        }
    }

    //String强制类型转换
    public class TGEPStringCastFunc : TGEPTypeCastCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsString = AParams[0].AsString;
            AResult.IsNull = AParams[0].IsNull;
        }

        public override string Name {
            get { return "String"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtString; }
        }
    }

    //Boolean强制类型转换
    public class TGEPBooleanCastFunc : TGEPTypeCastCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsBoolean = AParams[0].AsBoolean;
            AResult.IsNull = AParams[0].IsNull;
        }

        public override string Name {
            get { return "Boolean"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtBoolean; }
        }
    }

    //DateTime强制类型转换
    public class TGEPDatetimeCastFunc : TGEPTypeCastCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Date-times are carried as float values here. The parameter's AsFloat is copied, and
            // only ResultDataType marks the result as dtDateTime.
            AResult.AsFloat = AParams[0].AsFloat;
            AResult.IsNull = AParams[0].IsNull;
        }

        public override string Name {
            get { return "Datetime"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtDateTime; }
        }
    }

    //Dummy函数
    public class TGEPDummyFunc : TGEPCustomFunction {
        public override string Catalog {
            get { return "其它类型函数"; }
        }

        /// <summary>
        /// Evaluates every parameter in order for its side effects and never writes to AResult.
        /// </summary>
        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            for (var i = 0; i < AParamCount; i++) {
                AParams[i].Evaluate();
            }
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            // Accepts any number of parameters, including zero, of any types.
            return TGEPDataMatchType.dmtExact;
        }

        public override string Name {
            get { return "Dummy"; }
        }

        public override string ParamProposal() {
            return "AParam1, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtString; }
        }
    }

    //第一个非NULL参数
    public abstract class TGEPCoalesceFunc : TGEPCustomFunction {
        public override string Catalog {
            get { return "其它类型函数"; }
        }

        /// <summary>
        /// Works in two passes. First every parameter is evaluated, and the first invalid one stops
        /// the loop with an invalid result, leaving later parameters unevaluated. Then the result
        /// takes the value of the first non-null parameter, so Coalesce(Null, 3, 5) gives 3.
        /// </summary>
        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            //首先对参数进行求值
            for (var i = 0; i < AParamCount; i++) {
                AParams[i].Evaluate();
                if (AParams[i].IsInvalid) {
                    AResult.IsInvalid = true;
                    return;
                }
            }
            // Set before the scan so that when every parameter is null the loop falls through and
            // the result stays null.
            AResult.IsNull = true;
            for (var i = 0; i < AParamCount; i++) {
                if (!AParams[i].IsNull) {
                    AResult.AsVariant = AParams[i].AsVariant;
                    return;
                }
            }
        }

        /// <summary>
        /// Zero parameters never match. Each parameter is matched against the subclass's
        /// ResultDataType: any dmtNone rejects the whole call, and one or more dmtAssign turn the
        /// answer from dmtExact into dmtAssign.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            var result = TGEPDataMatchType.dmtNone;
            //参数不可以为0
            if (AParamCount == 0) {
                return result;
            }
            var needAssign = false;
            for (var i = 0; i < AParamCount; i++) {
                TGEPDataMatchType tempMatchType = DataTypeCenter.MatchDataType(AParams[i].DataType, ResultDataType);
                switch (tempMatchType) {
                    case TGEPDataMatchType.dmtNone:
                        return result;
                    case TGEPDataMatchType.dmtAssign:
                        needAssign = true;
                        break;
                }
            }
            result = needAssign ? TGEPDataMatchType.dmtAssign : TGEPDataMatchType.dmtExact;
            return result;
        }

        public override string Name {
            // All five subclasses share this name and differ only in ResultDataType, which
            // MatchParam checks the arguments against.
            get { return "Coalesce"; }
        }
    }

    //Integer版本
    public class TGEPCoalesceIFunc : TGEPCoalesceFunc {
        public override string ParamProposal() {
            return "AItem1: Integer, AItem2: Integer, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }
    }

    //Float版本
    public class TGEPCoalesceFFunc : TGEPCoalesceFunc {
        public override string ParamProposal() {
            return "AItem1: Float, AItem2: Float, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtFloat; }
        }
    }

    //String版本
    public class TGEPCoalesceSFunc : TGEPCoalesceFunc {
        public override string ParamProposal() {
            return "AItem1: string, AItem2: string, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtString; }
        }
    }

    //Boolean版本
    public class TGEPCoalesceBFunc : TGEPCoalesceFunc {
        public override string ParamProposal() {
            return "AItem1: Boolean, AItem2: Boolean, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtBoolean; }
        }
    }

    //DateTime版本
    public class TGEPCoalesceDFunc : TGEPCoalesceFunc {
        public override string ParamProposal() {
            return "AItem1: Datetime, AItem2: Datetime, ...";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtDateTime; }
        }
    }

    /// <summary>
    /// Base for the casts that take an optional length. A null value short-circuits to a null
    /// result; otherwise the subclass writes the value in DoSetResult.
    /// </summary>
    public abstract class TGEPCastFunc : TGEPCustomFunction {

        public override string Catalog {
            get { return "其它类型函数"; }
        }

        protected override bool CheckAnsiNulls {
            // Overridden to false; DoExecute below checks the first parameter for null itself.
            get {
                return false;
            }
        }

        protected abstract void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult);

        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Only the first parameter is checked here. A null length parameter is handled in the
            // subclasses, which then skip the length step.
            if (AParams[0].IsNull) {
                AResult.IsNull = true;
                return;
            }
            DoSetResult(AParamCount, AParams, AResult);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            // && binds tighter than ||, so this reads: count 1, or count 2 with the second type
            // exactly dtInteger. The first parameter's type is never checked, and the second is
            // compared by equality rather than through DataTypeCenter.
            return AParamCount == 1 ||
                AParamCount == 2 && AParams[1].DataType == TGEPDataType.dtInteger ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string ParamProposal() {
            return "AValue, [ALength: Integer]";
        }
    }

    public class TGEPCastIntegerFunc : TGEPCastFunc {
        protected override void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            AResult.AsInteger = AParams[0].AsInteger;
            // A null length behaves like no length. Otherwise the length is a byte count: 1 keeps
            // the low 8 bits, so 0x1234 becomes 0x34 and -1 becomes 255; 2 keeps the low 16 bits,
            // so -1 becomes 65535.
            if (AParamCount == 2 && !AParams[1].IsNull) {
                int digits = AParams[1].AsInteger;
                switch (digits) {
                    case 0:
                        break;
                    case 1:
                        AResult.AsInteger = AResult.AsInteger & 0xFF;
                        break;
                    case 2:
                        AResult.AsInteger = AResult.AsInteger & 0xFFFF;
                        break;
                    case 4:
                        // This mask spans all 32 bits, so the cast back to int returns the value
                        // unchanged; -1 stays -1.
                        AResult.AsInteger = (int) (AResult.AsInteger & 0xFFFFFFFF);
                        break;
                    default:
                        // Any other length, such as 3 or 8, goes to GEPUtils.GEPError with the
                        // length as its argument.
                        GEPUtils.GEPError("非法整数长度[{0}]", digits);
                        break;
                }
            }
        }

        public override string Name {
            get {
                return "CastInteger";
            }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }

    }

    public class TGEPCastFloatFunc : TGEPCastFunc {
        protected override void DoSetResult(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            // With a non-null second parameter, the value is rounded to that many decimal places
            // by GrandSysUtils.Round; here the count is not limited to 0..8 as it is in FRound.
            // Without a second parameter, the float is copied as is.
            if (AParamCount == 2 && !AParams[1].IsNull) {
                AResult.AsFloat = GrandSysUtils.Round(AParams[0].AsFloat, AParams[1].AsInteger);
            } else {
                AResult.AsFloat = AParams[0].AsFloat;
            }
        }

        public override string Name {
            get {
                return "CastFloat";
            }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtFloat; }
        }
    }

}
