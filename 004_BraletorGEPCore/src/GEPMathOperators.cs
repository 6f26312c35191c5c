/*
 * Defines the power operator and the integer bit operators. Each binary operator class supplies a
 * DoExecute that reads both operand nodes and writes the result, a MatchParam that accepts or
 * rejects the operand types, a Name used as the operator token and a Priority for binding
 * strength. The binary ones take their catalog from TGEPMathCustomOperator. The unary Not derives
 * from a right-operand unary base and repeats the catalog text itself.
 * GEPMathOperators.RegisterTypes hands every operator class to TGEPFunctionFactoryCenter.
 */
using System;

namespace Braletor.GEP.Core {
    /// <summary>
    /// Base for the binary math operators. It only fixes the catalog name, which is the same text
    /// as GEPMathOperators.SMathOperatorCatalog.
    /// </summary>
    public abstract class TGEPMathCustomOperator : TGEPCustomBinaryOperator {
        public override string Catalog {
            get { return "数学运算符"; }
        }
    }

    //乘幂
    public class TGEPPowerOperator : TGEPMathCustomOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // Both operands are read as floats, so 2 ^ 10 gives 1024 as a float. A negative base
            // with a fractional exponent gives NaN from Math.Pow.
            AResult.AsFloat = Math.Pow(ALeftParam.AsFloat, ARightParam.AsFloat);
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam) {
            return DoMatchParams(TGEPDataType.dtFloat, TGEPDataType.dtFloat, ALeftParam, ARightParam);
        }

        public override string Name {
            get { return "^"; }
        }

        /// <summary>
        /// Fixed at 60, a plain number rather than one of the GEPConsts priorities that the bit
        /// operators use.
        /// </summary>
        public override byte Priority {
            get { return 60; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtFloat; }
        }
    }

    /// <summary>
    /// Base for the two-operand bit operators: the result type is always integer, and the operands
    /// are matched against integer.
    /// </summary>
    public abstract class TGEPBitOperator : TGEPMathCustomOperator {
        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }

        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam) {
            // When both operands have type dtNone the operator is rejected outright. Otherwise
            // DoMatchParams checks each side against integer.
            return ALeftParam.DataType == TGEPDataType.dtNone && ARightParam.DataType == TGEPDataType.dtNone ? 
                TGEPDataMatchType.dmtNone : DoMatchParams(TGEPDataType.dtInteger, TGEPDataType.dtInteger, ALeftParam, ARightParam);
        }
    }

    //按位AND
    public class TGEPBitAndOperator : TGEPBitOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // For example, 12 And 10 is 8 (1100 & 1010 = 1000).
            AResult.AsInteger = ALeftParam.AsInteger & ARightParam.AsInteger;
        }

        public override string Name {
            get { return "And"; }
        }

        /// <summary>
        /// The bitwise operators share the priorities of their logical namesakes: And, Shl and Shr
        /// bind as the logical And, tighter than Or and Xor.
        /// </summary>
        public override byte Priority {
            get { return (byte)GEPConsts.fpAnd; }
        }
    }

    //按位OR
    public class TGEPBitOrOperator : TGEPBitOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // For example, 12 Or 10 is 14 (1100 | 1010 = 1110).
            AResult.AsInteger = ALeftParam.AsInteger | ARightParam.AsInteger;
        }

        public override string Name {
            get { return "Or"; }
        }

        public override byte Priority {
            get { return (byte)GEPConsts.fpOr; }
        }
    }

    //按位XOR
    public class TGEPBitXorOperator : TGEPBitOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // For example, 12 Xor 10 is 6 (1100 ^ 1010 = 0110).
            AResult.AsInteger = ALeftParam.AsInteger ^ ARightParam.AsInteger;
        }

        public override string Name {
            get { return "Xor"; }
        }

        public override byte Priority {
            // Xor takes the same priority as Or.
            get { return (byte)GEPConsts.fpOr; }
        }
    }

    //按位NOT
    public class TGEPBitNotOperator : TGEPCustomRightParamUnaryOperator {
        public override string Catalog {
            get { return "数学运算符"; }
        }

        protected override void DoExecute(IGEPNode AParam, IGEPData AResult) {
            base.DoExecute(AParam, AResult);
            // Two's-complement inversion: Not 5 gives -6 and Not 0 gives -1.
            AResult.AsInteger = ~AParam.AsInteger;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode AParam) {
            // An untyped operand (dtNone) is rejected; any other type is matched against integer
            // by DataTypeCenter.
            return AParam.DataType == TGEPDataType.dtNone ? 
                TGEPDataMatchType.dmtNone : DataTypeCenter.MatchDataType(AParam.DataType, TGEPDataType.dtInteger);
        }

        public override string Name {
            get { return "Not"; }
        }

        public override byte ResultDataType {
            get { return TGEPDataType.dtInteger; }
        }
    }

    public class TGEPBitShlOperator : TGEPBitOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // For int, C# uses only the low five bits of the shift count, so 1 Shl 33 gives 2.
            // Bits shifted past bit 31 are lost, so 1 Shl 31 gives int.MinValue.
            AResult.AsInteger = ALeftParam.AsInteger << ARightParam.AsInteger;
        }

        public override string Name {
            get { return "Shl"; }
        }

        public override byte Priority {
            get { return (byte)GEPConsts.fpAnd; }
        }
    }

    public class TGEPBitShrOperator : TGEPBitOperator {
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult) {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            // An arithmetic shift on a signed int keeps the sign: -8 Shr 1 gives -4, and 8 Shr 1
            // gives 4.
            AResult.AsInteger = ALeftParam.AsInteger >> ARightParam.AsInteger;
        }

        public override string Name {
            get { return "Shr"; }
        }

        public override byte Priority {
            get { return (byte)GEPConsts.fpAnd; }
        }
    }

    public class GEPMathOperators {
        public const string SMathOperatorCatalog = "数学运算符";
        /// <summary>
        /// Registers all seven operator classes, including the unary Not, through the same factory
        /// type that the functions use.
        /// </summary>
        public static void RegisterTypes() {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPPowerOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitAndOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitOrOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitXorOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitNotOperator>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitShlOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPBitShrOperator>());
        }
    }

}
