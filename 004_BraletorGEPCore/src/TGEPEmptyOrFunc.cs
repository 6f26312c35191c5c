/*
 * Defines boolean comparison functions for the expression engine. Each function yields true when
 * its first argument is null, false when only the second is null, and otherwise the result of a
 * typed comparison. TGEPNullOrCustomFunc holds that null-first rule in DoExecute and hands the
 * non-null case to an abstract DoCompare. Each abstract family class fixes a shared Name such as
 * NullOrEqual or NullOrInList. Its concrete subclasses fix the argument types through MatchParam
 * and do the actual comparison. Date arguments are read as floats and turned into DateTime with
 * DateTime.FromOADate before comparing, except in NullOrEqual's date variant.
 */
using Braletor.Common;
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// Base for every function here: it fixes the catalog label, the boolean result type and the
    /// null handling, and leaves only the typed two-argument comparison to subclasses.
    /// </summary>
    public abstract class TGEPNullOrCustomFunc : TGEPCustomFunction
    {
        /// <summary>
        /// Fixed catalog label that every function in this file inherits, so they are all listed
        /// under the same catalog group.
        /// </summary>
        public override string Catalog
        {
            get
            {
                string result = "逻辑函数";
                return result;
            }

        }
        /// <summary>
        /// Returns false, so the base class's ANSI-null check is not what decides null results;
        /// DoExecute below handles null arguments explicitly instead.
        /// </summary>
        protected override bool CheckAnsiNulls
        {
            get
            {
                bool result = false;
                return result;
            }
        }
        /// <summary>
        /// Reads AParams[0] and AParams[1] directly, so there must be at least two parameters; the
        /// typed MatchParam overrides in subclasses all declare exactly two.
        /// </summary>
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            // The base class runs first; the checks below then overwrite AResult.AsBoolean
            // whatever the base call left in it.
            base.DoExecute(AParamCount, AParams, AResult);
            // The first argument is checked before the second, so when both are null the result is
            // true. For example, NullOrGreaterThan(null, 5) gives true without any comparison.
            if (AParams[0].IsNull)
            {
                AResult.AsBoolean = true;
                return;
            }

            // Only reached when the first argument is non-null, so NullOrGreaterThan(3, null)
            // gives false, and DoCompare is never handed a null second argument.
            if (AParams[1].IsNull)
            {
                AResult.AsBoolean = false;
                return;
            }

            // Both arguments are non-null here, so subclasses can read AsInteger, AsFloat,
            // AsString or Data without guarding against null.
            AResult.AsBoolean = DoCompare(AParams[0], AParams[1]);
        }

        /// <summary>
        /// Typed comparison supplied by each subclass; it is only called after both null checks in
        /// DoExecute have passed.
        /// </summary>
        protected abstract bool DoCompare(IGEPNode AParam1, IGEPNode AParam2);
        /// <summary>
        /// Every function in the file reports a boolean result, whatever its argument types.
        /// </summary>
        public override byte ResultDataType => TGEPDataType.dtBoolean;
    }
    #region NullOrEqual
    /// <summary>
    /// 空权等
    /// </summary>
    public abstract class TGEPNullOrEqualFunc : TGEPNullOrCustomFunc
    {
        /// <summary>
        /// The same Name is shared by every NullOrEqual type variant below; they are told apart
        /// only by the argument types their MatchParam accepts.
        /// </summary>
        public override string Name
        {
            get
            {
                string result = "NullOrEqual";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrEqual for two integers.
    /// </summary>
    public class TGEPNullOrEqualIFunc : TGEPNullOrEqualFunc
    {
        /// <summary>
        /// DoMatchParams checks the call's arguments against the listed types, here integer then
        /// integer; the other variants differ only in this array.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// Exact integer equality: for (4, 4) the result is true and for (4, 5) it is false.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = AParam1.AsInteger == AParam2.AsInteger;
            return result;
        }

        /// <summary>
        /// Hint text naming the two parameters and their types for callers composing an expression.
        /// </summary>
        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    /// <summary>
    /// NullOrEqual for two booleans.
    /// </summary>
    public class TGEPNullOrEqualBFunc : TGEPNullOrEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtBoolean,
                TGEPDataType.dtBoolean }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// True when both flags match, including when both are false.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = AParam1.AsBoolean == AParam2.AsBoolean;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Boolean, AValue: Boolean";
            return result;
        }
    }
    /// <summary>
    /// NullOrEqual for two floats.
    /// </summary>
    public class TGEPNullOrEqualFFunc : TGEPNullOrEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// Equality is delegated to GrandSysUtils.SameValue rather than the == operator.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = GrandSysUtils.SameValue(AParam1.AsFloat, AParam2.AsFloat);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }
    /// <summary>
    /// NullOrEqual for two date-time values.
    /// </summary>
    public class TGEPNullOrEqualDFunc : TGEPNullOrEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// Compares the raw float values of the two dates with == and no conversion, so two dates
        /// are equal here only when their stored floats are exactly equal.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = AParam1.AsFloat == AParam2.AsFloat;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }
    /// <summary>
    /// NullOrEqual for two strings.
    /// </summary>
    public class TGEPNullOrEqualSFunc : TGEPNullOrEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtString,
                TGEPDataType.dtString }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// C# string == is an ordinal, case-sensitive comparison, so "abc" and "ABC" give false.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = AParam1.AsString == AParam2.AsString;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: String, AValue: String";
            return result;
        }
    }

    #endregion
    #region NullOrNotEqual
    /// <summary>
    /// Shared Name for the NullOrNotEqual variants; each subclass negates or inverts the matching
    /// equality test.
    /// </summary>
    public abstract class TGEPNullOrNotEqualFunc : TGEPNullOrCustomFunc
    {
        public override string Name
        {
            get
            {
                string result = "NullOrNotEqual";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrNotEqual for two booleans.
    /// </summary>
    public class TGEPNullOrNotEqualBFunc : TGEPNullOrNotEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtBoolean,
                TGEPDataType.dtBoolean }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // True when the two flags differ, e.g. (true, false).
            bool result = AParam1.AsBoolean != AParam2.AsBoolean;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Boolean, AValue: Boolean";
            return result;
        }
    }

    /// <summary>
    /// NullOrNotEqual for two date-time values.
    /// </summary>
    public class TGEPNullOrNotEqualDFunc : TGEPNullOrNotEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        /// <summary>
        /// Both floats are turned into DateTime through DateTime.FromOADate, which throws
        /// ArgumentException for values outside the OLE Automation date range. The result is the
        /// negation of GrandSysUtils.SameDateTime.
        /// </summary>
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result = !GrandSysUtils.SameDateTime(DateTime.FromOADate(AParam1.AsFloat), DateTime.FromOADate(AParam2.AsFloat));
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotEqual for two floats.
    /// </summary>
    public class TGEPNullOrNotEqualFFunc : TGEPNullOrNotEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Exactly the negation of the SameValue test used by NullOrEqual's float variant, so
            // for the same two non-null floats the two functions always give opposite results.
            bool result = !GrandSysUtils.SameValue(AParam1.AsFloat, AParam2.AsFloat);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotEqual for two integers.
    /// </summary>
    public class TGEPNullOrNotEqualIFunc : TGEPNullOrNotEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Plain integer inequality: (4, 5) gives true, (4, 4) gives false.
            bool result = AParam1.AsInteger != AParam2.AsInteger;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotEqual for two strings.
    /// </summary>
    public class TGEPNullOrNotEqualSFunc : TGEPNullOrNotEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtString,
                TGEPDataType.dtString }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Ordinal, case-sensitive inequality, the exact inverse of the string variant of
            // NullOrEqual.
            bool result = AParam1.AsString != AParam2.AsString;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: String, AValue: String";
            return result;
        }
    }
    #endregion

    #region NullOrGreaterThan
    /// <summary>
    /// Shared Name for the NullOrGreaterThan variants, which exist here only for integer, float and
    /// date-time arguments.
    /// </summary>
    public abstract class TGEPNullOrGreaterThanFunc : TGEPNullOrCustomFunc
    {
        public override string Name
        {
            get
            {
                string result = "NullOrGreaterThan";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrGreaterThan for two integers.
    /// </summary>
    public class TGEPNullOrGreaterThanIFunc : TGEPNullOrGreaterThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // True only when the first argument is strictly larger: (7, 5) gives true, (5, 5)
            // gives false.
            bool result = AParam1.AsInteger > AParam2.AsInteger;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    /// <summary>
    /// NullOrGreaterThan for two floats.
    /// </summary>
    public class TGEPNullOrGreaterThanFFunc : TGEPNullOrGreaterThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Only a CompareValue return of exactly 1 counts as greater; 0 or any other value
            // gives false.
            bool result = GrandSysUtils.CompareValue(AParam1.AsFloat, AParam2.AsFloat) == 1;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }
    /// <summary>
    /// NullOrGreaterThan for two date-time values.
    /// </summary>
    public class TGEPNullOrGreaterThanDFunc : TGEPNullOrGreaterThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Both floats go through DateTime.FromOADate before comparing, and the result is true
            // only when CompareValue returns exactly 1.
            bool result = GrandSysUtils.CompareValue(DateTime.FromOADate(AParam1.AsFloat), DateTime.FromOADate(AParam2.AsFloat)) == 1;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }

    #endregion
    #region NullOrGreaterEqual
    /// <summary>
    /// Shared Name for the NullOrGreaterEqual variants, provided for date-time, float and integer
    /// arguments.
    /// </summary>
    public abstract class TGEPNullOrGreaterEqualFunc : TGEPNullOrCustomFunc
    {
        public override string Name
        {
            get
            {
                string result = "NullOrGreaterEqual";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrGreaterEqual for two date-time values.
    /// </summary>
    public class TGEPNullOrGreaterEqualDFunc : TGEPNullOrGreaterEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // The floats are converted with DateTime.FromOADate, then compared with CompareValue.
            int result = GrandSysUtils.CompareValue(DateTime.FromOADate(AParam1.AsFloat), DateTime.FromOADate(AParam2.AsFloat));
            // A nonzero result is true only if it is exactly 1. A result of 0 means the dates are
            // equal and falls through to true.
            if (result != 0)
                return result == 1;
            return true;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }
    /// <summary>
    /// NullOrGreaterEqual for two floats.
    /// </summary>
    public class TGEPNullOrGreaterEqualFFunc : TGEPNullOrGreaterEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // A CompareValue result of 0 gives true through the final return. Example: (2.0, 2.0)
            // gives 0, so true, while (1.0, 2.0) gives a nonzero result that is not 1, so false.
            int result = GrandSysUtils.CompareValue(AParam1.AsFloat, AParam2.AsFloat);
            if (result != 0)
                return result == 1;
            return true;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }
    /// <summary>
    /// NullOrGreaterEqual for two integers.
    /// </summary>
    public class TGEPNullOrGreaterEqualIFunc : TGEPNullOrGreaterEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Uses >= directly instead of CompareValue: (5, 5) and (6, 5) give true, (4, 5) gives
            // false.
            bool result = AParam1.AsInteger >= AParam2.AsInteger;

            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    #endregion

    #region NullOrLessThan
    /// <summary>
    /// Shared Name for the NullOrLessThan variants, provided for date-time, float and integer
    /// arguments.
    /// </summary>
    public abstract class TGEPNullOrLessThanFunc : TGEPNullOrCustomFunc
    {
        public override string Name
        {
            get
            {
                string result = "NullOrLessThan";
                return result;
            }
        }
    }

    /// <summary>
    /// NullOrLessThan for two date-time values.
    /// </summary>
    public class TGEPNullOrLessThanDFunc : TGEPNullOrLessThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Converted with DateTime.FromOADate; only a CompareValue result of exactly -1 counts
            // as less, so equal dates give false.
            bool result = GrandSysUtils.CompareValue(DateTime.FromOADate(AParam1.AsFloat), DateTime.FromOADate(AParam2.AsFloat)) == -1;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }

    /// <summary>
    /// NullOrLessThan for two floats.
    /// </summary>
    public class TGEPNullOrLessThanFFunc : TGEPNullOrLessThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // True only when CompareValue returns exactly -1; (1.0, 2.0) is true if CompareValue
            // reports -1 for it, and (2.0, 2.0) is false.
            bool result = GrandSysUtils.CompareValue(AParam1.AsFloat, AParam2.AsFloat) == -1;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }

    /// <summary>
    /// NullOrLessThan for two integers.
    /// </summary>
    public class TGEPNullOrLessThanIFunc : TGEPNullOrLessThanFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Strictly smaller: (3, 5) gives true, (5, 5) gives false.
            bool result = AParam1.AsInteger < AParam2.AsInteger;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    #endregion
    #region NullOrLessEqual
    /// <summary>
    /// Shared Name for the NullOrLessEqual variants, provided for date-time, float and integer
    /// arguments.
    /// </summary>
    public abstract class TGEPNullOrLessEqualFunc : TGEPNullOrCustomFunc
    {
        public override string Name
        {
            get
            {
                string result = "NullOrLessEqual";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrLessEqual for two date-time values.
    /// </summary>
    public class TGEPNullOrLessEqualDFunc : TGEPNullOrLessEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result;
            // Both floats are converted with DateTime.FromOADate before CompareValue compares
            // them.
            int resultValue = GrandSysUtils.CompareValue(DateTime.FromOADate(AParam1.AsFloat), DateTime.FromOADate(AParam2.AsFloat));
            // A nonzero result counts only when it is exactly -1. Zero means the dates are equal,
            // which the else branch turns into true.
            if (resultValue != 0)
                result = resultValue == -1;
            else
                result = true;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Datetime, AValue: Datetime";
            return result;
        }
    }
    /// <summary>
    /// NullOrLessEqual for two floats.
    /// </summary>
    public class TGEPNullOrLessEqualFFunc : TGEPNullOrLessEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result;
            // Same branch shape as the date variant: 0 gives true, -1 gives true, any other
            // nonzero value gives false.
            int resultValue = GrandSysUtils.CompareValue(AParam1.AsFloat, AParam2.AsFloat);
            if (resultValue != 0)
                result = resultValue == -1;
            else
                result = true;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Float, AValue: Float";
            return result;
        }
    }

    /// <summary>
    /// NullOrLessEqual for two integers.
    /// </summary>
    public class TGEPNullOrLessEqualIFunc : TGEPNullOrLessEqualFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtInteger }, AParamCount, AParams);
            return result;
        }

        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            // Uses <= directly: (5, 5) and (4, 5) give true, (6, 5) gives false.
            bool result = AParam1.AsInteger <= AParam2.AsInteger;
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "ANullValue: Integer, AValue: Integer";
            return result;
        }
    }
    #endregion
    #region NullOrInList
    /// <summary>
    /// Membership test shared by all NullOrInList variants: the item comes first and the list
    /// second. A null item therefore gives true and a null list gives false.
    /// </summary>
    public abstract class TGEPNullOrInListFunc : TGEPNullOrCustomFunc
    {
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result;
            // Casts the second argument's Data to IGEPListData; a node whose data is not a list
            // makes this cast throw InvalidCastException.
            IGEPListData list = (IGEPListData)AParam2.Data;
            // Sets the Sorted flag on the list object held by the argument node itself, so the
            // change stays with that data after this call returns.
            list.Sorted = true;
            // The item is passed as a variant, so the same lookup serves every element type; the
            // subclasses only fix which item and list types are accepted.
            result = list.ValueExisted(AParam1.AsVariant);

            return result;
        }

        public override string Name
        {
            get
            {
                string result = "NullOrInList";
                return result;
            }
        }
    }
    /// <summary>
    /// NullOrInList for an integer item and an integer list.
    /// </summary>
    public class TGEPNullOrInListIFunc : TGEPNullOrInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtIntegerList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Integer, AList: IntegerList";
            return result;
        }
    }

    /// <summary>
    /// NullOrInList for a boolean item and a boolean list.
    /// </summary>
    public class TGEPNullOrInListBFunc : TGEPNullOrInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtBoolean,
                TGEPDataType.dtBooleanList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Boolean, AList: BooleanList";
            return result;
        }
    }

    /// <summary>
    /// NullOrInList for a float item and a float list.
    /// </summary>
    public class TGEPNullOrInListFFunc : TGEPNullOrInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloatList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Float, AList: FloatList";
            return result;
        }
    }
    /// <summary>
    /// NullOrInList for a string item and a string list.
    /// </summary>
    public class TGEPNullOrInListSFunc : TGEPNullOrInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtString,
                TGEPDataType.dtStringList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: String, AList: StringList";
            return result;
        }
    }
    /// <summary>
    /// NullOrInList for a date-time item and a date-time list; the item is looked up through
    /// AsVariant like the other types.
    /// </summary>
    public class TGEPNullOrInListDFunc : TGEPNullOrInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTimeList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Datetime, AList: DatetimeList";
            return result;
        }
    }
    #endregion
    #region NullOrNotInList
    /// <summary>
    /// Inverse of NullOrInList with the same argument order. A null item still gives true, and a
    /// null list gives false rather than the negation of a lookup.
    /// </summary>
    public abstract class TGEPNullOrNotInListFunc : TGEPNullOrCustomFunc
    {
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result;
            IGEPListData list = (IGEPListData)AParam2.Data;
            // Sets Sorted on the list held by the second argument before the lookup, leaving that
            // flag set afterwards, as NullOrInList does.
            list.Sorted = true;  
            // Negates the lookup, so an item absent from the list gives true; both null checks in
            // DoExecute are applied first and are not negated.
            result = !list.ValueExisted(AParam1.AsVariant);

            return result;
        }

        public override string Name
        {
            get
            {
                string result = "NullOrNotInList";
                return result;
            }
        }
    }

    /// <summary>
    /// NullOrNotInList for a boolean item and a boolean list.
    /// </summary>
    public class TGEPNullOrNotInListBFunc : TGEPNullOrNotInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtBoolean,
                TGEPDataType.dtBooleanList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Boolean, AList: BooleanList";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotInList for a date-time item and a date-time list.
    /// </summary>
    public class TGEPNullOrNotInListDFunc : TGEPNullOrNotInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTime,
                TGEPDataType.dtDateTimeList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Datetime, AList: DatetimeList";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotInList for a float item and a float list.
    /// </summary>
    public class TGEPNullOrNotInListFFunc : TGEPNullOrNotInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloat,
                TGEPDataType.dtFloatList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Float, AList: FloatList";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotInList for an integer item and an integer list.
    /// </summary>
    public class TGEPNullOrNotInListIFunc : TGEPNullOrNotInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtInteger,
                TGEPDataType.dtIntegerList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: Integer, AList: IntegerList";
            return result;
        }
    }
    /// <summary>
    /// NullOrNotInList for a string item and a string list.
    /// </summary>
    public class TGEPNullOrNotInListSFunc : TGEPNullOrNotInListFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtString,
                TGEPDataType.dtStringList }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AItem: String, AList: StringList";
            return result;
        }
    }
    #endregion
    #region NullOrInclude
    /// <summary>
    /// Same lookup as NullOrInList with the argument order swapped: the list comes first and the
    /// item second. So a null list gives true and a null item gives false.
    /// </summary>
    public abstract class TGEPNullOrIncludeFunc : TGEPNullOrCustomFunc
    {
        protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
        {
            bool result;
            // Casts the first argument's Data to IGEPListData, the reverse of NullOrInList; a
            // non-list first argument makes the cast throw.
            IGEPListData list = (IGEPListData)AParam1.Data; 
            list.Sorted = true;
            // Looks up the second argument's variant value in the list that the line above marked
            // Sorted.
            result = list.ValueExisted(AParam2.AsVariant);

            return result;
        }

        public override string Name
        {
            get
            {
                string result = "NullOrInclude";
                return result;
            }
        }
    }

    /// <summary>
    /// NullOrInclude for a boolean list followed by a boolean item; the types array lists the list
    /// type first to match the order DoCompare reads them in.
    /// </summary>
    public class TGEPNullOrIncludeBFunc : TGEPNullOrIncludeFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtBooleanList,
                TGEPDataType.dtBoolean }, AParamCount, AParams);
            return result;
        }
        public override string ParamProposal()
        {
            const string result = "AList: BooleanList, AItem: Boolean";
            return result;
        }
    }
    /// <summary>
    /// NullOrInclude for a date-time list followed by a date-time item.
    /// </summary>
    public class TGEPNullOrIncludeDFunc : TGEPNullOrIncludeFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtDateTimeList,
                TGEPDataType.dtDateTime }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AList: DatetimeList, AItem: Datetime";
            return result;
        }
    } 
    /// <summary>
    /// NullOrInclude for a float list followed by a float item; this family is provided only for
    /// boolean, date-time and float types.
    /// </summary>
    public class TGEPNullOrIncludeFFunc : TGEPNullOrIncludeFunc
    {
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType result = DoMatchParams(new byte[] {
                TGEPDataType.dtFloatList,
                TGEPDataType.dtFloat }, AParamCount, AParams);
            return result;
        }

        public override string ParamProposal()
        {
            const string result = "AList: FloatList, AItem: Float";
            return result;
        }
    }

    #endregion

}
