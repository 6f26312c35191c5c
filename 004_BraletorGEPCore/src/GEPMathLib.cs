/*
 * Defines the math functions that expressions can call. Each one is a class that pairs a Name with
 * a DoExecute body, which reads typed values from its parameter nodes and writes the answer into
 * AResult. Every DoExecute calls the base DoExecute before it reads any parameter. Most classes
 * leave parameter matching to their base class, and the ones that override MatchParam fix their
 * own count or types. GEPMathFunctions.RegisterTypes wraps each class in a TGEPFunctionFactory and
 * hands it to TGEPFunctionFactoryCenter, so a class here becomes callable only once it is listed
 * there.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.GEP.Core {
    //取指定小数位的实数
    public class TGEPFRoundFunc : TGEPMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
          int tempDigits = AParams[1].AsInteger;
          // The digit count must lie in 0..8 inclusive, so FRound(x, 9) or FRound(x, -1) reaches
          // GEPUtils.GEPError. The message text is the same as GEPMathFunctions.SDecimalOverflow.
          if (tempDigits < 0 || tempDigits > 8)
            {
              GEPUtils.GEPError("小数位数必须在0-8之间", 0);
            }
            // The float value and the checked digit count go to GrandSysUtils.Round, and the
            // result is written as a float even though the second parameter is an integer.
            AResult.AsFloat = GrandSysUtils.Round(AParams[0].AsFloat, tempDigits);
        }

        /// <summary>
        /// Passes the expected types Float then Integer to DoMatchParams, which decides whether
        /// this call's two-parameter list fits.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            return DoMatchParams(new[] { TGEPDataType.dtFloat, TGEPDataType.dtInteger }, AParamCount, AParams);
        }

        public override string Name {
            get { return "FRound"; }
        }

        /// <summary>
        /// Hint text for the expected parameters; MatchParam above does not use it.
        /// </summary>
        public override string ParamProposal() {
            return "X: Float, Decimal: Integer";
        }
    }

    //求平方
    public class TGEPSqrFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Squares through Math.Pow with exponent 2, so -3 gives 9, and the result is always
            // written as a float.
            AResult.AsFloat = Math.Pow(AParams[0].AsFloat, 2);
        }

        public override string Name {
            get { return "Sqr"; }
        }
    }

    //求平方根
    public class TGEPSqrtFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            double tempSqrValue = AParams[0].AsFloat;
            // A negative input is rejected with an exception instead of letting Math.Sqrt return
            // NaN. This relies on CompareValue returning -1 when the first value is the smaller,
            // as with -4 against 0.
            if (GrandSysUtils.CompareValue(tempSqrValue, 0) == -1) {
                throw new Exception("Invalid floating point operation");
            }
            AResult.AsFloat = Math.Sqrt(tempSqrValue);
        }

        public override string Name {
            get { return "Sqrt"; }
        }

    }

    //取整数
    public class TGEPTruncFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Math.Truncate drops the fraction toward zero, so 2.7 gives 2 and -2.7 gives -2.
            // Convert.ToInt32 then throws OverflowException for NaN or values outside the int
            // range.
            AResult.AsInteger = Convert.ToInt32(Math.Truncate(AParams[0].AsFloat));
        }

        public override string Name {
            get { return "Trunc"; }
        }

        /// <summary>
        /// Overridden to integer because DoExecute writes AsInteger rather than AsFloat.
        /// </summary>
        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }
    }

    //随机数
    public class TGEPRandomIFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            int tempRange = AParams[0].AsInteger;
            // Random.Next(n) returns 0..n-1, so Random(6) gives 0 to 5. A range of 0 or below
            // returns 0 without calling Next, which throws on a negative bound. A new Random is
            // created on every call rather than kept in a field.
            AResult.AsInteger = tempRange > 0 ? new Random().Next(tempRange) : 0;
        }

        /// <summary>
        /// Accepts exactly one parameter, whose type DataTypeCenter matches against integer; any
        /// other count gives dmtNone. Because TGEPRandomFFunc accepts only zero parameters, the
        /// parameter count is what separates the two classes registered under the same name Random.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            return AParamCount == 1 ? 
                DataTypeCenter.MatchDataType(AParams[0].DataType, TGEPDataType.dtInteger) : TGEPDataMatchType.dmtNone;
        }

        public override string Name {
            get { return "Random"; }
        }

        public override string ParamProposal() {
            return "ARange: Integer";
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }
    }

    //取正弦值
    public class TGEPSinFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // The argument is in radians, as Math.Sin expects, so Sin(DegToRad(90)) gives 1.
            AResult.AsFloat = Math.Sin(AParams[0].AsFloat);
        }

        public override string Name {
            get { return "Sin"; }
        }
    }

    //取余弦值
    public class TGEPCosFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Also works in radians: Cos(Pi) gives -1.
            AResult.AsFloat = Math.Cos(AParams[0].AsFloat);
        }

        public override string Name {
            get { return "Cos"; }
        }
    }

    //取正切值
    public class TGEPTanFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Radians; near odd multiples of π/2, Math.Tan returns values of very large magnitude
            // instead of failing.
            AResult.AsFloat = Math.Tan(AParams[0].AsFloat);
        }

        public override string Name {
            get { return "Tan"; }
        }
    }

    //取反正弦值
    public class TGEPArcSinFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Math.Asin returns radians in [-π/2, π/2] and NaN for inputs outside [-1, 1], such as
            // ArcSin(2). Unlike Sqrt, no check here turns that into an error.
            AResult.AsFloat = Math.Asin(AParams[0].AsFloat);
        }

        public override string Name {
            get {  return "ArcSin"; }
        }
    }

    //取反余弦值
    public class TGEPArcCosFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Math.Acos returns radians in [0, π] and NaN outside [-1, 1]; ArcCos(-1) gives π.
            AResult.AsFloat = Math.Acos(AParams[0].AsFloat);
        }

        public override string Name {
            get {   return "ArcCos"; }
        }
    }

    //取反余切值
    public class TGEPArcTanFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Math.Atan accepts any float and returns radians in (-π/2, π/2), so ArcTan(1) is π/4,
            // about 0.7854.
            AResult.AsFloat = Math.Atan(AParams[0].AsFloat);
        }

        public override string Name {
            get { return  "ArcTan"; }
        }
    }

    //取圆周率的值
    public class TGEPPiFunc : TGEPMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsFloat = Math.PI;
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            // Pi takes no arguments: an empty list gives dmtExact and any parameter gives dmtNone.
            return AParamCount == 0 ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string Name {
            get { return "Pi"; }
        }
    }

    //取随机数
    public class TGEPRandomFFunc : TGEPMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // NextDouble yields a float in [0, 1). As in the integer Random, a fresh Random is
            // built on every call.
            AResult.AsFloat = new Random().NextDouble();
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
            // Zero parameters only, so Random() with no argument matches this class and Random(n)
            // matches TGEPRandomIFunc.
            return AParamCount == 0 ? TGEPDataMatchType.dmtExact : TGEPDataMatchType.dmtNone;
        }

        public override string Name {
            get { return "Random"; }
        }
    }

    //将弧度数转换为度数
    public class TGEPRadToDegFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Multiplies by 180/π, so π gives 180 and 1 radian gives about 57.2958.
            AResult.AsFloat = AParams[0].AsFloat * (180 / Math.PI);
        }

        public override string Name {
            get { return "RadToDeg"; }
        }
    }

    //将度数转换为弧度数
    public class TGEPDegToRadFunc : TGEP1ParamMathCustomFunc {
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Multiplies by π/180, so 90 gives about 1.5708 (π/2).
            AResult.AsFloat = AParams[0].AsFloat * (Math.PI / 180);
        }

        public override string Name {
            get { return "DegToRad"; }
        }
    }

    public class GEPMathFunctions {
        public const string SMathFuncCatalog = "数学函数";
        public const string SDecimalOverflow = "小数位数必须在0-8之间";
        /// <summary>
        /// Registers classes in the order listed. Both classes named Random are registered, and
        /// they differ only in the parameter count they accept.
        /// </summary>
        public static void RegisterTypes() {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAbsFFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAbsIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPExpFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLnFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLogFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFracFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIntFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCeilFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFloorFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRoundFunc>());
            //取指定几位小数
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFRoundFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSqrFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSqrtFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTruncFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSinFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCosFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTanFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPArcSinFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPArcCosFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPArcTanFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPiFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRadToDegFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDegToRadFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRandomIFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRandomFFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRandomRangeFunc>());

        }
    }
}
