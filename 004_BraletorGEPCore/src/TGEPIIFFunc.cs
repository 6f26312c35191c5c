/*
 * Implements a chained if/else selector: arguments alternate condition and value, and the value
 * after the first condition that reads true is returned, otherwise the last argument. TGEPIIFFunc
 * holds the evaluation walk and the type check. Each concrete class sets the result type code and
 * how the chosen argument is copied into the result. The list-result classes copy element by
 * element and drop partial output when an element is invalid. MatchParam accepts an odd argument
 * count of at least 3, and Execute relies on that layout while evaluating only the arguments it
 * needs.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
namespace Braletor.GEP.Core
{
    /// <summary>
    /// Argument layout: conditions at even indices, each followed by its value at the next odd
    /// index, with the last argument as the default. For example IIF(c0, v1, c2, v3, d4).
    /// </summary>
    public abstract class TGEPIIFFunc : TGEPCustomFunction
    {

        // Name
        override public string Name
        {
            get
            {
                string Result = "IIF";
                return Result;
            }
        }

        override public string Catalog
        {
            get
            {
                string Result = "逻辑函数";
                return Result;
            }
        }

        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            AParams[0].Evaluate();
            int I = 0;
            while (true)
            {
                // An invalid condition makes the result invalid, and later conditions are not
                // evaluated.
                if (AParams[I].IsInvalid)
                {
                    AResult.IsInvalid = true;
                    return;
                }
                // The first condition that reads true wins, even if a later condition is also
                // true.
                if (AParams[I].AsBoolean)
                {
                    AParams[I + 1].Evaluate();
                    if (AParams[I + 1].IsInvalid)
                    {
                        AResult.IsInvalid = true;
                        return;
                    }
                    // A null chosen value yields a null result without calling DoEvaluate.
                    if (AParams[I + 1].IsNull)
                    {
                        AResult.IsNull = true;
                        return;
                    }
                    DoEvaluate(AResult, AParams[I + 1]);
                    return;
                }
                else
                {
                    // Index I+2 is either the next condition or, when it is the last argument, the
                    // default. Evaluating it here is how each condition after the first gets
                    // evaluated.
                    AParams[I + 2].Evaluate();
                    if (I + 2 == AParamCount - 1)
                    {
                        if (AParams[I + 2].IsInvalid)
                        {
                            AResult.IsInvalid = true;
                            return;
                        }
                        if (AParams[I + 2].IsNull)
                        {
                            AResult.IsNull = true;
                            return;
                        }
                        DoEvaluate(AResult, AParams[I + 2]);
                        return;
                    }
                }
                I = I + 2;
            }
        }

        /// <summary>
        /// Returns dmtNone for an even count, a count below 3, or any failed check. Otherwise it
        /// returns dmtAssign if any value needed an assignment, and dmtExact if none did.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            if (AParamCount < 3 || (AParamCount % 2 != 1))
            {
                return Result;
            }
            {
                int
                    for_1 = 0, for_2 = AParamCount - 3;
                var for_3 = -2;
                for (int I = for_2; for_3 < 0 ? I >= for_1 : I <= for_1; I = I + (for_3))
                {
                    if (DataTypeCenter.MatchDataType(AParams[I].DataType, 13) == TGEPDataMatchType.dmtNone)
                    {
                        return Result;
                    }
                }
            }
            {
                // ResultDataType is virtual, so each concrete class's own type code is the one
                // checked here.
                byte Z_ResultDataType = this.ResultDataType;
                TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[AParamCount - 1].DataType, Z_ResultDataType);
                if (Z_Match == TGEPDataMatchType.dmtNone)
                {
                    return Result;
                }
                bool Z_CanAssign = Z_Match == TGEPDataMatchType.dmtAssign;
                {
                    int
                        for_4 = 1, for_5 = AParamCount - 2;
                    var for_6 = -2;
                    // Walks the odd indices from AParamCount-2 down to 1, which are the values;
                    // with 5 arguments it visits 3, then 1.
                    for (int I = for_5; for_6 < 0 ? I >= for_4 : I <= for_4; I = I + (for_6))
                    {
                        Z_Match = DataTypeCenter.MatchDataType(AParams[I].DataType, Z_ResultDataType);
                        if (Z_Match == TGEPDataMatchType.dmtNone)
                        {
                            return Result;
                        }
                        if (Z_Match == TGEPDataMatchType.dmtAssign)
                        {
                            Z_CanAssign = true;
                        }
                    }
                }
                if (Z_CanAssign)
                {
                    Result = TGEPDataMatchType.dmtAssign;
                }
                else
                {
                    Result = TGEPDataMatchType.dmtExact;
                }
            }
            return Result;
        }
        /// <summary>
        /// Receives the chosen node already evaluated, non-null and not invalid.
        /// </summary>
        protected abstract void DoEvaluate(IGEPData AResult, IGEPNode AValueParam);
        protected TGEPIIFFunc() : base()
        {
        }


    }



    /// <summary>
    /// Result type code 10, with the chosen value copied through AsInteger.
    /// </summary>
    public class TGEPIIFIFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsInteger = AValueParam.AsInteger;
        }
        /// <summary>
        /// The text returned here only describes the expected arguments; MatchParam does the actual
        /// checking.
        /// </summary>
        override public string ParamProposal()
        {
            string Result = "Condition1: Boolean, Value1: Integer, ValueN: Integer";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 10;
                return Result;
            }
        }
        public TGEPIIFIFunc() : base()
        {
        }


    }



    /// <summary>
    /// Result type code 11, with the chosen value copied through AsFloat.
    /// </summary>
    public class TGEPIIFFFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsFloat = AValueParam.AsFloat;
        }
        override public string ParamProposal()
        {
            string Result = "Condition1: Boolean, Value1: Float, ValueN: Float";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 11;
                return Result;
            }
        }
        public TGEPIIFFFunc() : base()
        {
        }


    }



    /// <summary>
    /// Result type code 12, with the chosen value copied through AsString.
    /// </summary>
    public class TGEPIIFSFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsString = AValueParam.AsString;
        }
        override public string ParamProposal()
        {
            string Result = "Condition1: Boolean, Value1: string, ValueN: string";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 12;
                return Result;
            }
        }
        public TGEPIIFSFunc() : base()
        {
        }


    }



    /// <summary>
    /// Result type code 13, with the chosen value copied through AsBoolean.
    /// </summary>
    public class TGEPIIFBFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsBoolean = AValueParam.AsBoolean;
        }
        override public string ParamProposal()
        {
            string Result = "Condition1: Boolean, Value1: Boolean, ValueN: Boolean";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 13;
                return Result;
            }
        }
        public TGEPIIFBFunc() : base()
        {
        }


    }



    /// <summary>
    /// Result type code 14, with the chosen value copied through AsFloat.
    /// </summary>
    public class TGEPIIFDFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsFloat = AValueParam.AsFloat;
        }
        /// <summary>
        /// Conditions are checked as in the base class, but every value and the default must match
        /// type code 14 exactly. This method therefore returns only dmtExact or dmtNone.
        /// </summary>
        override public TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            if (AParamCount < 3 || (AParamCount % 2 != 1))
            {
                return Result;
            }
            {
                int
                    for_1 = 0, for_2 = AParamCount - 3;
                var for_3 = -2;
                for (int I = for_2; for_3 < 0 ? I >= for_1 : I <= for_1; I = I + (for_3))
                {
                    if (DataTypeCenter.MatchDataType(AParams[I].DataType, 13) == TGEPDataMatchType.dmtNone)
                    {
                        return Result;
                    }
                }
            }
            if (DataTypeCenter.MatchDataType(AParams[AParamCount - 1].DataType, 14) != TGEPDataMatchType.dmtExact)
            {
                return Result;
            }
            {
                int
                    for_4 = 1, for_5 = AParamCount - 2;
                var for_6 = -2;
                for (int I = for_5; for_6 < 0 ? I >= for_4 : I <= for_4; I = I + (for_6))
                {
                    if (DataTypeCenter.MatchDataType(AParams[I].DataType, 14) != TGEPDataMatchType.dmtExact)
                    {
                        return Result;
                    }
                }
            }
            Result = TGEPDataMatchType.dmtExact;
            return Result;
        }
        override public string ParamProposal()
        {
            string Result = "Condition1: Boolean, Value1: Datetime, ValueN: Datetime";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 14;
                return Result;
            }
        }
        public TGEPIIFDFunc() : base()
        {
        }


    }


    /// <summary>
    /// Result type code 20; the inherited MatchParam checks each value argument against it.
    /// </summary>
    public class TGEPIIFListIFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            // Both casts throw InvalidCastException if the chosen node's Data or the result is not
            // an IGEPListData.
            IGEPListData AValues = ((IGEPListData)(AValueParam.Data));
            IGEPListData vR = ((IGEPListData)(AResult));
            // The result is emptied first, so entries from an earlier evaluation of the same
            // result object are not kept.
            vR.Clear();
            {
                int
                    for_1 = 0, for_2 = AValues.Count - 1;

                for (int I = for_1; I <= for_2; I = I + 1)
                {
                    // One invalid element makes the whole result invalid and empties it,
                    // discarding the elements already copied.
                    if (AValues.GetInvalidValues(I))
                    {
                        AResult.IsInvalid = true;
                        vR.Clear();
                        return;
                    }
                    // Null elements are kept as null entries, so element positions match the
                    // source list.
                    if (AValues.GetNullValues(I))
                    {
                        vR.Add(null);
                    }
                    else
                    {
                        vR.Add(AValues.GetIntegerValues(I));
                    }
                }
            }
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 20;
                return Result;
            }
        }
        public TGEPIIFListIFunc() : base()
        {
        }


    }



    /// <summary>
    /// Same element-by-element copy as TGEPIIFListIFunc, read through GetFloatValues, with result
    /// type code 21.
    /// </summary>
    public class TGEPIIFListFFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            IGEPListData AValues = ((IGEPListData)(AValueParam.Data));
            IGEPListData vR = ((IGEPListData)(AResult));
            vR.Clear();
            {
                int
                    for_1 = 0, for_2 = AValues.Count - 1;

                for (int I = for_1; I <= for_2; I = I + 1)
                {
                    if (AValues.GetInvalidValues(I))
                    {
                        AResult.IsInvalid = true;
                        vR.Clear();
                        return;
                    }
                    if (AValues.GetNullValues(I))
                    {
                        vR.Add(null);
                    }
                    else
                    {
                        vR.Add(AValues.GetFloatValues(I));
                    }
                }
            }
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 21;
                return Result;
            }
        }
        public TGEPIIFListFFunc() : base()
        {
        }


    }



    /// <summary>
    /// Copies elements through GetFloatValues, like TGEPIIFListFFunc, but declares result type code
    /// 24.
    /// </summary>
    public class TGEPIIFListDFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            IGEPListData AValues = ((IGEPListData)(AValueParam.Data));
            IGEPListData vR = ((IGEPListData)(AResult));
            vR.Clear();
            {
                int
                    for_1 = 0, for_2 = AValues.Count - 1;

                for (int I = for_1; I <= for_2; I = I + 1)
                {
                    if (AValues.GetInvalidValues(I))
                    {
                        AResult.IsInvalid = true;
                        vR.Clear();
                        return;
                    }
                    if (AValues.GetNullValues(I))
                    {
                        vR.Add(null);
                    }
                    else
                    {
                        vR.Add(AValues.GetFloatValues(I));
                    }
                }
            }
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 24;
                return Result;
            }
        }
        public TGEPIIFListDFunc() : base()
        {
        }


    }



    /// <summary>
    /// Copies elements through GetStringValues, with result type code 22; invalid and null elements
    /// are handled as in the other list classes.
    /// </summary>
    public class TGEPIIFListSFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            IGEPListData AValues = ((IGEPListData)(AValueParam.Data));
            IGEPListData vR = ((IGEPListData)(AResult));
            vR.Clear();
            {
                int
                    for_1 = 0, for_2 = AValues.Count - 1;

                for (int I = for_1; I <= for_2; I = I + 1)
                {
                    if (AValues.GetInvalidValues(I))
                    {
                        AResult.IsInvalid = true;
                        vR.Clear();
                        return;
                    }
                    if (AValues.GetNullValues(I))
                    {
                        vR.Add(null);
                    }
                    else
                    {
                        vR.Add(AValues.GetStringValues(I));
                    }
                }
            }
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 22;
                return Result;
            }
        }
        public TGEPIIFListSFunc() : base()
        {
        }


    }



    /// <summary>
    /// Copies elements through GetBooleanValues, with result type code 23.
    /// </summary>
    public class TGEPIIFListBFunc : TGEPIIFFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            IGEPListData AValues = ((IGEPListData)(AValueParam.Data));
            IGEPListData vR = ((IGEPListData)(AResult));
            vR.Clear();
            {
                int
                    for_1 = 0, for_2 = AValues.Count - 1;

                for (int I = for_1; I <= for_2; I = I + 1)
                {
                    if (AValues.GetInvalidValues(I))
                    {
                        AResult.IsInvalid = true;
                        vR.Clear();
                        return;
                    }
                    if (AValues.GetNullValues(I))
                    {
                        vR.Add(null);
                    }
                    else
                    {
                        vR.Add(AValues.GetBooleanValues(I));
                    }
                }
            }
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 23;
                return Result;
            }
        }
        public TGEPIIFListBFunc() : base()
        {
        }


    }
}
