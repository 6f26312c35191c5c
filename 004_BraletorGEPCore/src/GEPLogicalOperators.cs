/*
 * Implements the Boolean operators And, Or, Xor and Not for expression nodes and registers them
 * with the same factory center as the functions. And and Or override Execute so they can evaluate
 * the left node first and skip the right node when the left already decides the answer. When
 * CheckAnsiNulls is set, they also apply three-valued null handling. Xor and Not override
 * DoExecute instead: they call the base first and then compute from AsBoolean. Both binary
 * operators take their type check and result type from TGEPCustomLogicalOperator.
 */
using Braletor.GEP.Core;

namespace Braletor.GEP.Core
{
    public class TGEPAndOperator : TGEPCustomLogicalOperator
    {
        /// <summary>
        /// The left node is always evaluated first. An invalid left marks the result invalid
        /// without touching the right node.
        /// </summary>
        public override void Execute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            ALeftParam.Evaluate();
            if (ALeftParam.IsInvalid)
            {
                AResult.IsInvalid = true;
            }
            else if (!CheckAnsiNulls)
            {
                // Short circuit: a false left gives false and ARightParam is never evaluated, so
                // nothing in the right subtree runs.
                if (!ALeftParam.AsBoolean)
                {
                    AResult.AsBoolean = false;
                }
                else
                {
                    ARightParam.Evaluate();
                    if (ARightParam.IsInvalid)
                    {
                        AResult.IsInvalid = true;
                    }
                    else
                    {
                        AResult.AsBoolean = ARightParam.AsBoolean;
                    }
                }
            }
            else if (!ALeftParam.IsNull)
            {
                if (!ALeftParam.AsBoolean)
                {
                    AResult.AsBoolean = false;
                }
                else
                {
                    ARightParam.Evaluate();
                    if (ARightParam.IsInvalid)
                    {
                        AResult.IsInvalid = true;
                    }
                    else if (ARightParam.IsNull)
                    {
                        AResult.IsNull = true;
                    }
                    else
                    {
                        AResult.AsBoolean = ARightParam.AsBoolean;
                    }
                }
            }
            else
            {
                // With a null left, the right must still be evaluated because a false right
                // decides the result. Traces: null AND false gives false, null AND null gives
                // null, and null AND true gives null in the final branch.
                ARightParam.Evaluate();
                if (ARightParam.IsInvalid)
                {
                    AResult.IsInvalid = true;
                }
                else if (ARightParam.IsNull)
                {
                    AResult.IsNull = true;
                }
                else if (!ARightParam.AsBoolean)
                {
                    AResult.AsBoolean = false;
                }
                else
                {
                    AResult.IsNull = true;
                }
            }
        }

        public override string Name
        {
            get { return "And"; }
        }

        public override byte Priority
        {
            // And's value differs from Or and Xor, which both use 20, so changing any of these
            // changes how the operators rank against each other.
            get { return 40; }
        }
    }

    public class TGEPOrOperator : TGEPCustomLogicalOperator
    {
        public override void Execute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            ALeftParam.Evaluate();
            if (ALeftParam.IsInvalid)
            {
                AResult.IsInvalid = true;
            }
            else if (!CheckAnsiNulls)
            {
                // Short circuit: a true left gives true without evaluating ARightParam.
                if (ALeftParam.AsBoolean)
                {
                    AResult.AsBoolean = true;
                }
                else
                {
                    ARightParam.Evaluate();
                    if (ARightParam.IsInvalid)
                    {
                        AResult.IsInvalid = true;
                    }
                    else
                    {
                        AResult.AsBoolean = ARightParam.AsBoolean;
                    }
                }
            }
            else if (!ALeftParam.IsNull)
            {
                if (ALeftParam.AsBoolean)
                {
                    AResult.AsBoolean = true;
                }
                else
                {
                    ARightParam.Evaluate();
                    if (ARightParam.IsInvalid)
                    {
                        AResult.IsInvalid = true;
                    }
                    else if (ARightParam.IsNull)
                    {
                        AResult.IsNull = true;
                    }
                    else
                    {
                        AResult.AsBoolean = ARightParam.AsBoolean;
                    }
                }
            }
            else
            {
                // With a null left, only a true right can decide the result. So null OR true gives
                // true, while null OR false and null OR null both give null.
                ARightParam.Evaluate();
                if (ARightParam.IsInvalid)
                {
                    AResult.IsInvalid = true;
                }
                else if (ARightParam.IsNull)
                {
                    AResult.IsNull = true;
                }
                else if (ARightParam.AsBoolean)
                {
                    AResult.AsBoolean = true;
                }
                else
                {
                    AResult.IsNull = true;
                }
            }
        }

        public override string Name
        {
            get { return "Or"; }
        }

        public override byte Priority
        {
            get { return 20; }
        }
    }

    public class TGEPXorOperator : TGEPCustomLogicalOperator
    {
        /// <summary>
        /// This class adds no short-circuit or null branch of its own; both operands' AsBoolean
        /// values are combined after base.DoExecute. Example: true Xor true gives false, and true
        /// Xor false gives true.
        /// </summary>
        protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData AResult)
        {
            base.DoExecute(ALeftParam, ARightParam, AResult);
            AResult.AsBoolean = ALeftParam.AsBoolean ^ ARightParam.AsBoolean;
        }

        public override string Name
        {
            get { return "Xor"; }
        }

        public override byte Priority
        {
            // Shares Or's value, so Xor and Or rank equally against each other.
            get { return 20; }
        }
    }

    public class TGEPNotOperator : TGEPCustomRightParamUnaryOperator
    {
        /// <summary>
        /// Negates AsBoolean after base.DoExecute runs. No null or invalid check is made in this
        /// method.
        /// </summary>
        protected override void DoExecute(IGEPNode AParam, IGEPData AResult)
        {
            base.DoExecute(AParam, AResult);
            AResult.AsBoolean = !AParam.AsBoolean;
        }

        public override TGEPDataMatchType MatchParam(IGEPNode AParam)
        {
            // Checks the single operand against code 13. This is the code the class reports as
            // ResultDataType, and the code TGEPCustomLogicalOperator requires on both sides.
            TGEPDataMatchType result = DataTypeCenter.MatchDataType(AParam.DataType, 13);
            return result;
        }

        public override string Name
        {
            get { return "Not"; }
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }

        public override string Catalog
        {
            get
            {
                // This text is a separate literal equal to SLogicalOperatorCatalog and
                // TGEPCustomLogicalOperator.Catalog, so the three must change together.
                return "逻辑运算符";
            }
        }
    }

    public abstract class TGEPCustomLogicalOperator : TGEPCustomBinaryOperator
    {
        /// <summary>
        /// Both operands are checked against the same code that ResultDataType reports, so operand
        /// and result types share one code.
        /// </summary>
        public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            TGEPDataMatchType result = DoMatchParams(13, 13,
                ALeftParam, ARightParam);
            return result;
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }

        public override string Catalog
        {
            get { return "逻辑运算符"; }
        }
    }

    public class GEPLogicalOperators
    {
        public const string SLogicalOperatorCatalog = "逻辑运算符";

        public static void RegisterTypes()
        {
            // Every concrete operator class in this file is registered here.
            // TGEPCustomLogicalOperator is abstract and has no line.
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAndOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPOrOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNotOperator>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPXorOperator>());
        }
    }
}
