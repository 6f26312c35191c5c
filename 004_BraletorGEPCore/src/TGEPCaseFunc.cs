/*
 * Implements a CASE-style selector: the first argument is compared against a run of candidate
 * values, and the argument paired with the first matching candidate is returned, or the last
 * argument when none match. TGEPCaseFunc holds the shared selection walk, the null handling and
 * the type check. The intermediate abstract classes fix the result type code and how the chosen
 * argument is copied into the result. Each concrete class fixes the condition type code and the
 * equality test used by DoMatchCond. MatchParam accepts only an even argument count of at least 4,
 * and Execute's indexing relies on that layout while it evaluates arguments lazily from left to
 * right.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// Argument layout: index 0 is the tested value, then pairs of (candidate at an odd index,
    /// result at the following even index), and the last argument is the default. With 6 arguments,
    /// 1/2 and 3/4 are the pairs and 5 is the default. Subclasses supply CondDataType, DoMatchCond,
    /// DoEvaluate and ResultDataType.
    /// </summary>
    public abstract class TGEPCaseFunc : TGEPCustomFunction
    {

        // Name
        override public string Name
        {
            get
            {
                string Result = "Case";
                return Result;
            }
        }

        /// <summary>
        /// Every function class in these files returns this same category string.
        /// </summary>
        override public string Catalog
        {
            get
            {
                string Result = "逻辑函数";
                return Result;
            }
        }

        /// <summary>
        /// Decides whether the tested value equals one candidate, and settles nulls here so that
        /// DoMatchCond is only reached with two non-null nodes.
        /// </summary>
        public bool Execute_MatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result;
            // With CheckAnsiNulls set, a null on either side is no match, so a null tested value
            // never selects a pair, not even one whose candidate is also null.
            if (CheckAnsiNulls)
            {
                if (ACondNode.IsNull || ACondValueNode.IsNull)
                {
                    Result = false;
                }
                else
                {
                    Result = DoMatchCond(ACondNode, ACondValueNode);
                }
            }
            else
            {
                // Without CheckAnsiNulls, null matches only null: null against null gives true,
                // and null against a value gives false in either order.
                if (ACondNode.IsNull)
                {
                    Result = ACondValueNode.IsNull;
                }
                else
                {
                    if (ACondValueNode.IsNull)
                    {
                        Result = false;
                    }
                    else
                    {
                        Result = DoMatchCond(ACondNode, ACondValueNode);
                    }
                }
            }
            return Result;
        }

        public override void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            // An invalid tested value makes the whole result invalid before any candidate is
            // evaluated.
            AParams[0].Evaluate();
            if (AParams[0].IsInvalid)
            {
                AResult.IsInvalid = true;
                return;
            }
            // Only the first candidate is evaluated here; each later candidate is evaluated by the
            // I+3 step in the else branch of the previous pass, before its check at the top of the
            // loop.
            AParams[1].Evaluate();
            int I = 0;
            while (true)
            {
                // An invalid candidate makes the result invalid, and candidates after it are not
                // reached.
                if (AParams[I + 1].IsInvalid)
                {
                    AResult.IsInvalid = true;
                    return;
                }
                // The first match wins: if two candidates are equal, the result paired with the
                // earlier one is returned.
                if (Execute_MatchCond(AParams[0], AParams[I + 1]))
                {
                    AParams[I + 2].Evaluate();
                    if (AParams[I + 2].IsInvalid)
                    {
                        AResult.IsInvalid = true;
                        return;
                    }
                    // A null chosen result yields a null function result without calling
                    // DoEvaluate, so subclasses only copy non-null, valid, evaluated values.
                    if (AParams[I + 2].IsNull)
                    {
                        AResult.IsNull = true;
                        return;
                    }
                    DoEvaluate(AResult, AParams[I + 2]);
                    return;
                }
                else
                {
                    AParams[I + 3].Evaluate();
                    if (I + 3 == AParamCount - 1)
                    {
                        if (AParams[I + 3].IsInvalid)
                        {
                            AResult.IsInvalid = true;
                            return;
                        }
                        if (AParams[I + 3].IsNull)
                        {
                            AResult.IsNull = true;
                            return;
                        }
                        DoEvaluate(AResult, AParams[I + 3]);
                        return;
                    }
                }
                I = I + 2;
            }
        }

        /// <summary>
        /// Returns dmtNone when the count is odd or below 4, or when any argument fails its type
        /// check. Otherwise it returns dmtAssign if at least one check needed an assignment, and
        /// dmtExact if every check matched exactly.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            bool Z_CanAssign = false;
            // The count must be even: one tested value, at least one candidate/result pair, and
            // one default, as in 4 = 1 + 2 + 1.
            if (AParamCount < 4 || (AParamCount % 2 != 0))
            {
                return Result;
            }
            {
                // The tested value must fit the condition type code of the concrete class.
                TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[0].DataType, CondDataType());
                switch (Z_Match)
                {
                    case TGEPDataMatchType.dmtNone:
                        return Result;
                    case TGEPDataMatchType.dmtExact:
                        break;
                    case TGEPDataMatchType.dmtAssign:
                        Z_CanAssign = true;
                        break;
                }
            }
            {
                int
                    for_1 = 1, for_2 = AParamCount - 3;
                var for_3 = 2;
                // Visits the odd indices 1, 3, ..., AParamCount-3, which are the candidates. With
                // 6 arguments that is 1 and 3. The descending branch of the loop test is not
                // taken, because for_3 is 2.
                for (int I = for_1; for_3 < 0 ? I >= for_2 : I <= for_2; I = I + (for_3))
                {
                    TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[I].DataType, CondDataType());
                    switch (Z_Match)
                    {
                        case TGEPDataMatchType.dmtNone:
                            return Result;
                        case TGEPDataMatchType.dmtExact:
                            break;
                        case TGEPDataMatchType.dmtAssign:
                            Z_CanAssign = true;
                            break;
                    }
                }
            }
            {
                // The default, the last argument, must fit ResultDataType.
                TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[AParamCount - 1].DataType, ResultDataType);
                switch (Z_Match)
                {
                    case TGEPDataMatchType.dmtNone:
                        return Result;
                    case TGEPDataMatchType.dmtExact:
                        break;
                    case TGEPDataMatchType.dmtAssign:
                        Z_CanAssign = true;
                        break;
                }
            }
            {
                int
                    for_4 = 2, for_5 = AParamCount - 2;
                var for_6 = 2;
                // Visits the even indices 2, 4, ..., AParamCount-2, which are the pair results.
                // With 6 arguments that is 2 and 4.
                for (int I = for_4; for_6 < 0 ? I >= for_5 : I <= for_5; I = I + (for_6))
                {
                    TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[I].DataType, ResultDataType);
                    switch (Z_Match)
                    {
                        case TGEPDataMatchType.dmtNone:
                            return Result;
                        case TGEPDataMatchType.dmtExact:
                            break;
                        case TGEPDataMatchType.dmtAssign:
                            Z_CanAssign = true;
                            break;
                    }
                }
            }
            // A single assignable match anywhere, whether on the condition side or the result
            // side, makes the whole call dmtAssign.
            if (Z_CanAssign)
            {
                Result = TGEPDataMatchType.dmtAssign;
            }
            else
            {
                Result = TGEPDataMatchType.dmtExact;
            }
            return Result;
        }

        /// <summary>
        /// Receives the chosen node already evaluated, non-null and not invalid, and writes its
        /// value into AResult.
        /// </summary>
        protected abstract void DoEvaluate(IGEPData AResult, IGEPNode AValueParam);
        /// <summary>
        /// The type code that the tested value and every candidate are checked against in
        /// MatchParam.
        /// </summary>
        protected abstract byte CondDataType();
        /// <summary>
        /// Execute_MatchCond calls this only when both nodes are non-null.
        /// </summary>
        protected abstract bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode);
        protected TGEPCaseFunc() : base()
        {
        }
    }


    /// <summary>
    /// Result type code 10, with the chosen argument copied through AsInteger. Each concrete
    /// subclass below differs only in its condition type code and its comparison.
    /// </summary>
    public abstract class TGEPCaseIFunc : TGEPCaseFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsInteger = AValueParam.AsInteger;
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
        protected TGEPCaseIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 10; candidates are compared by integer equality of AsInteger.
    /// </summary>
    public class TGEPCaseIIFunc : TGEPCaseIFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 10;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsInteger == ACondValueNode.AsInteger;
            return Result;
        }
        public TGEPCaseIIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 11; the AsFloat values are compared by GrandSysUtils.SameValue, not by
    /// ==.
    /// </summary>
    public class TGEPCaseFIFunc : TGEPCaseIFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 11;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameValue(ACondNode.AsFloat, ACondValueNode.AsFloat);
            return Result;
        }
        public TGEPCaseFIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 12.
    /// </summary>
    public class TGEPCaseSIFunc : TGEPCaseIFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 12;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            // Both strings are lower-cased with the current culture before Equals, so "ABC"
            // matches "abc".
            bool Result = ACondNode.AsString.ToLower().Equals(ACondValueNode.AsString.ToLower());
            return Result;
        }
        public TGEPCaseSIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 13; the AsBoolean values are compared with ==.
    /// </summary>
    public class TGEPCaseBIFunc : TGEPCaseIFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 13;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsBoolean == ACondValueNode.AsBoolean;
            return Result;
        }
        public TGEPCaseBIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 14.
    /// </summary>
    public class TGEPCaseDIFunc : TGEPCaseIFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 14;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            // Both float values are turned into DateTime by DateTime.FromOADate, which throws
            // ArgumentException outside the OLE Automation date range. Equality is then decided by
            // GrandSysUtils.SameDateTime.
            bool Result = GrandSysUtils.SameDateTime(DateTime.FromOADate(ACondNode.AsFloat), DateTime.FromOADate(ACondValueNode.AsFloat));
            return Result;
        }
        public TGEPCaseDIFunc() : base()
        {
        }
    }


    /// <summary>
    /// Result type code 11, with the chosen argument copied through AsFloat. Subclasses vary only
    /// the condition side.
    /// </summary>
    public abstract class TGEPCaseFFunc : TGEPCaseFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsFloat = AValueParam.AsFloat;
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
        protected TGEPCaseFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 10, using integer equality.
    /// </summary>
    public class TGEPCaseIFFunc : TGEPCaseFFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 10;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsInteger == ACondValueNode.AsInteger;
            return Result;
        }
        public TGEPCaseIFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 11, compared through GrandSysUtils.SameValue.
    /// </summary>
    public class TGEPCaseFFFunc : TGEPCaseFFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 11;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameValue(ACondNode.AsFloat, ACondValueNode.AsFloat);
            return Result;
        }
        public TGEPCaseFFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 12, using a lower-cased string comparison.
    /// </summary>
    public class TGEPCaseSFFunc : TGEPCaseFFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 12;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsString.ToLower().Equals(ACondValueNode.AsString.ToLower());
            return Result;
        }
        public TGEPCaseSFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 13, using boolean equality.
    /// </summary>
    public class TGEPCaseBFFunc : TGEPCaseFFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 13;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsBoolean == ACondValueNode.AsBoolean;
            return Result;
        }
        public TGEPCaseBFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 14; FromOADate throws for out-of-range floats before SameDateTime is
    /// reached.
    /// </summary>
    public class TGEPCaseDFFunc : TGEPCaseFFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 14;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameDateTime(DateTime.FromOADate(ACondNode.AsFloat), DateTime.FromOADate(ACondValueNode.AsFloat));
            return Result;
        }
        public TGEPCaseDFFunc() : base()
        {
        }
    }


    /// <summary>
    /// Result type code 14. Like TGEPCaseFFunc, it copies the chosen argument through AsFloat, but
    /// its type check on the result side is stricter.
    /// </summary>
    public abstract class TGEPCaseDFunc : TGEPCaseFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsFloat = AValueParam.AsFloat;
        }
        /// <summary>
        /// Checks the tested value and the candidates exactly as the base MatchParam does. The
        /// results and the default must instead match type code 14 exactly, and an assignable
        /// result gives dmtNone. A dmtAssign outcome can therefore come only from the condition
        /// side.
        /// </summary>
        override public TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            bool Z_CanAssign = false;
            if (AParamCount < 4 || (AParamCount % 2 != 0))
            {
                return Result;
            }
            {
                TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[0].DataType, CondDataType());
                switch (Z_Match)
                {
                    case TGEPDataMatchType.dmtNone:
                        return Result;
                    case TGEPDataMatchType.dmtExact:
                        break;
                    case TGEPDataMatchType.dmtAssign:
                        Z_CanAssign = true;
                        break;
                }
            }
            {
                int
                    for_1 = 1, for_2 = AParamCount - 3;
                var for_3 = 2;
                for (int I = for_1; for_3 < 0 ? I >= for_2 : I <= for_2; I = I + (for_3))
                {
                    TGEPDataMatchType Z_Match = DataTypeCenter.MatchDataType(AParams[I].DataType, CondDataType());
                    switch (Z_Match)
                    {
                        case TGEPDataMatchType.dmtNone:
                            return Result;
                        case TGEPDataMatchType.dmtExact:
                            break;
                        case TGEPDataMatchType.dmtAssign:
                            Z_CanAssign = true;
                            break;
                    }
                }
            }
            // The default must match type code 14 exactly.
            if (DataTypeCenter.MatchDataType(AParams[AParamCount - 1].DataType, 14) != TGEPDataMatchType.dmtExact)
            {
                return Result;
            }
            {
                int
                    for_4 = 2, for_5 = AParamCount - 2;
                var for_6 = 2;
                // Each pair result at an even index, 2 through AParamCount-2, must match type code
                // 14 exactly.
                for (int I = for_4; for_6 < 0 ? I >= for_5 : I <= for_5; I = I + (for_6))
                {
                    if (DataTypeCenter.MatchDataType(AParams[I].DataType, 14) != TGEPDataMatchType.dmtExact)
                    {
                        return Result;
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
        protected TGEPCaseDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 10, using integer equality.
    /// </summary>
    public class TGEPCaseIDFunc : TGEPCaseDFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 10;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsInteger == ACondValueNode.AsInteger;
            return Result;
        }
        public TGEPCaseIDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 11, compared through GrandSysUtils.SameValue.
    /// </summary>
    public class TGEPCaseFDFunc : TGEPCaseDFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 11;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameValue(ACondNode.AsFloat, ACondValueNode.AsFloat);
            return Result;
        }
        public TGEPCaseFDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 12, using a lower-cased string comparison.
    /// </summary>
    public class TGEPCaseSDFunc : TGEPCaseDFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 12;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsString.ToLower().Equals(ACondValueNode.AsString.ToLower());
            return Result;
        }
        public TGEPCaseSDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 13, using boolean equality.
    /// </summary>
    public class TGEPCaseBDFunc : TGEPCaseDFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 13;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsBoolean == ACondValueNode.AsBoolean;
            return Result;
        }
        public TGEPCaseBDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 14, compared via FromOADate and SameDateTime.
    /// </summary>
    public class TGEPCaseDDFunc : TGEPCaseDFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 14;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameDateTime(DateTime.FromOADate(ACondNode.AsFloat), DateTime.FromOADate(ACondValueNode.AsFloat));
            return Result;
        }
        public TGEPCaseDDFunc() : base()
        {
        }
    }


    /// <summary>
    /// Result type code 12, with the chosen argument copied through AsString.
    /// </summary>
    public abstract class TGEPCaseSFunc : TGEPCaseFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsString = AValueParam.AsString;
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
        protected TGEPCaseSFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 10, using integer equality.
    /// </summary>
    public class TGEPCaseISFunc : TGEPCaseSFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 10;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsInteger == ACondValueNode.AsInteger;
            return Result;
        }
        public TGEPCaseISFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 11, compared through GrandSysUtils.SameValue.
    /// </summary>
    public class TGEPCaseFSFunc : TGEPCaseSFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 11;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameValue(ACondNode.AsFloat, ACondValueNode.AsFloat);
            return Result;
        }
        public TGEPCaseFSFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 12, so "Yes" and "YES" select the same pair.
    /// </summary>
    public class TGEPCaseSSFunc : TGEPCaseSFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 12;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsString.ToLower().Equals(ACondValueNode.AsString.ToLower());
            return Result;
        }
        public TGEPCaseSSFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 13, using boolean equality.
    /// </summary>
    public class TGEPCaseBSFunc : TGEPCaseSFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 13;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsBoolean == ACondValueNode.AsBoolean;
            return Result;
        }
        public TGEPCaseBSFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 14, compared via FromOADate and SameDateTime.
    /// </summary>
    public class TGEPCaseDSFunc : TGEPCaseSFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 14;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameDateTime(DateTime.FromOADate(ACondNode.AsFloat), DateTime.FromOADate(ACondValueNode.AsFloat));
            return Result;
        }
        public TGEPCaseDSFunc() : base()
        {
        }
    }


    /// <summary>
    /// Result type code 13, with the chosen argument copied through AsBoolean.
    /// </summary>
    public abstract class TGEPCaseBFunc : TGEPCaseFunc
    {
        override protected void DoEvaluate(IGEPData AResult, IGEPNode AValueParam)
        {
            AResult.AsBoolean = AValueParam.AsBoolean;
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
        protected TGEPCaseBFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 10, using integer equality.
    /// </summary>
    public class TGEPCaseIBFunc : TGEPCaseBFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 10;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsInteger == ACondValueNode.AsInteger;
            return Result;
        }
        public TGEPCaseIBFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 11, compared through GrandSysUtils.SameValue.
    /// </summary>
    public class TGEPCaseFBFunc : TGEPCaseBFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 11;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameValue(ACondNode.AsFloat, ACondValueNode.AsFloat);
            return Result;
        }
        public TGEPCaseFBFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 12, using a lower-cased string comparison.
    /// </summary>
    public class TGEPCaseSBFunc : TGEPCaseBFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 12;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsString.ToLower().Equals(ACondValueNode.AsString.ToLower());
            return Result;
        }
        public TGEPCaseSBFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 13, so both the tested value and the result are read through AsBoolean.
    /// </summary>
    public class TGEPCaseBBFunc : TGEPCaseBFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 13;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = ACondNode.AsBoolean == ACondValueNode.AsBoolean;
            return Result;
        }
        public TGEPCaseBBFunc() : base()
        {
        }
    }


    /// <summary>
    /// Condition type code 14; FromOADate throws for out-of-range floats, and SameDateTime decides
    /// equality.
    /// </summary>
    public class TGEPCaseDBFunc : TGEPCaseBFunc
    {
        override protected byte CondDataType()
        {
            byte Result = 14;
            return Result;
        }
        override protected bool DoMatchCond(IGEPNode ACondNode, IGEPNode ACondValueNode)
        {
            bool Result = GrandSysUtils.SameDateTime(DateTime.FromOADate(ACondNode.AsFloat), DateTime.FromOADate(ACondValueNode.AsFloat));
            return Result;
        }
        public TGEPCaseDBFunc() : base()
        {
        }
    }
}
