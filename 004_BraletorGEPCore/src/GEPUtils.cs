/*
 * Lexing and constant helpers for the GEP expression parser. Errors always surface as an EGEPError
 * whose ErrPos marks the spot in the caller's text. Quoted strings and datetime constants are
 * measured by one scanner in which a doubled quote stays inside the text, and ReadListConstItem
 * uses those lengths to step over quoted commas while it counts bracket depth. The Is*Const tests
 * match the Null names ignoring case and parse numbers with the invariant culture. The bracket
 * helpers are string extensions that trim first and ignore brackets inside quotes.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 解析器公用函数: errors, quote and list lexing, constant recognition and comparison.
    /// Positions are 0-based string indices; AOffset shifts error positions into the caller's text.
    /// </summary>
    public static class GEPUtils
    {
        public const string SQuoteNotMatch = "引号不匹配";

        /// <summary>
        /// Always throws, so it never returns; a caller that must produce a value follows it with a
        /// dummy return, as CalcQuotedLength does.
        /// </summary>
        public static void GEPError(string AMsg, int APos = 0)
        {
            throw new EGEPError(AMsg) { ErrPos = APos };
        }

        public static void GEPErrorFmt(string AFmt, params object[] AArgs)
        {
            GEPError(string.Format(AFmt, AArgs));
        }

        public static void GEPErrorFmt(string AFmt, object[] AArgs, int APos)
        {
            GEPError(string.Format(AFmt, AArgs), APos);
        }

        /// <summary>
        /// Length of the text between the quote at APos and its closing quote; a doubled quote
        /// stands for one quote inside, so 'it''s' gives 5.
        /// </summary>
        public static int CalcQuoteStrLength(string AExpr, int APos, int AOffset)
        {
            return CalcQuotedLength(AExpr, APos, AOffset, GEPConsts.cStringQuote);
        }

        public static int CalcDatetimeConstLength(string AExpr, int APos, int AOffset)
        {
            return CalcQuotedLength(AExpr, APos, AOffset, GEPConsts.cDatetimeQuote);
        }

        private static int CalcQuotedLength(string AExpr, int APos, int AOffset, char AQuote)
        {
            int I = APos + 1;
            while (I < AExpr.Length)
            {
                if (AExpr[I] == AQuote)
                {
                    // The bound check makes a quote in the last position a closing quote rather
                    // than half of a doubled pair.
                    if (I + 1 < AExpr.Length && AExpr[I + 1] == AQuote)
                        I = I + 2;
                    else
                        return I - APos - 1;
                }
                else
                    I = I + 1;
            }
            // Reached only when the text ends before a closing quote; the position is the opening
            // quote shifted by AOffset - 1, so AOffset 1 with APos 4 reports 4.
            GEPError(SQuoteNotMatch, AOffset - 1 + APos);
            // GEPError always throws, so this return only satisfies the compiler.
            return 0;
        }

        /// <summary>
        /// Reads the list item that starts at APos up to the next comma outside quotes and
        /// brackets. AEnd gets the position of that comma, or the text length.
        /// </summary>
        public static string ReadListConstItem(string S, int APos, out int AEnd, int AOffset)
        {
            int I = APos;
            int Level = 0;
            // A comma ends the item only at level 0; commas inside round brackets, list brackets
            // or quotes belong to the item.
            while (I < S.Length && (S[I] != ',' || Level > 0))
            {
                if (S[I] == GEPConsts.cStringQuote)
                    I = I + CalcQuoteStrLength(S, I, AOffset) + 1;
                else if (S[I] == GEPConsts.cDatetimeQuote)
                    I = I + CalcDatetimeConstLength(S, I, AOffset) + 1;
                else if (S[I] == '(' || S[I] == GEPConsts.cListConstPrefix)
                    Level = Level + 1;
                else if (S[I] == ')' || S[I] == GEPConsts.cListConstPostfix)
                    Level = Level - 1;
                I = I + 1;
            }
            AEnd = I;
            // The item comes back trimmed while AEnd stays on the comma itself, so a caller
            // resumes at AEnd + 1; at the end of the text AEnd equals S.Length.
            return S.Substring(APos, Math.Min(I, S.Length) - APos).Trim();
        }

        public static int LeftSpace(string S)
        {
            return GrandStrUtils.LeftSpace(S);
        }

        /// <summary>
        /// The Null names compare ordinally ignoring case, so null, NULL and Null all match, but
        /// text with surrounding blanks does not.
        /// </summary>
        public static bool IsNullConst(string S) { return SameText(S, "Null"); }
        public static bool IsNullIntegerConst(string S) { return SameText(S, "NullInteger"); }
        public static bool IsNullInt64Const(string S) { return SameText(S, "NullInt64"); }
        public static bool IsNullFloatConst(string S) { return SameText(S, "NullFloat"); }
        public static bool IsNullBooleanConst(string S) { return SameText(S, "NullBoolean"); }
        public static bool IsNullDatetimeConst(string S) { return SameText(S, "NullDatetime"); }
        public static bool IsNullStringConst(string S) { return SameText(S, "NullString"); }

        private static bool SameText(string S1, string S2)
        {
            return string.Equals(S1, S2, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsQuoted(string S, char AQuote)
        {
            return S.Length >= 2 && S[0] == AQuote && S[S.Length - 1] == AQuote;
        }

        public static bool IsStringConst(string S)
        {
            return IsNullStringConst(S) || IsQuoted(S, GEPConsts.cStringQuote);
        }

        public static bool IsStringConst(string S, IGEPEngine AEngine, out string AValue, out bool AIsNull)
        {
            AIsNull = IsNullStringConst(S);
            // AValue is empty both for NullString and for text that is no string constant; only
            // quoted text is dequoted.
            AValue = AIsNull || !IsStringConst(S) ? "" : GrandStrUtils.DequotedStr(S, GEPConsts.cStringQuote);
            return IsStringConst(S);
        }

        public static bool IsListConst(string S, out bool AIsNull)
        {
            bool Result = S.Length >= 2 && S[0] == GEPConsts.cListConstPrefix && S[S.Length - 1] == GEPConsts.cListConstPostfix;
            AIsNull = Result && S.Substring(1, S.Length - 2).Trim() == "";
            return Result;
        }

        public static bool IsDatetimeConst(string S)
        {
            return IsNullDatetimeConst(S) || IsQuoted(S, GEPConsts.cDatetimeQuote);
        }

        /// <summary>
        /// An unreadable date between the quotes raises the FormatException of ChsStrToDateTime.
        /// </summary>
        public static bool IsDatetimeConst(string S, out DateTime AValue, out bool AIsNull)
        {
            AIsNull = IsNullDatetimeConst(S);
            // Substring drops both datetime quotes before conversion; NullDatetime or non-date
            // text leaves DateTime.MinValue.
            AValue = AIsNull || !IsDatetimeConst(S) ? DateTime.MinValue : GrandStrUtils.ChsStrToDateTime(S.Substring(1, S.Length - 2));
            return IsDatetimeConst(S);
        }

        public static bool IsBooleanConst(string S)
        {
            bool AValue, AIsNull;
            return IsBooleanConst(S, out AValue, out AIsNull);
        }

        public static bool IsBooleanConst(string S, out bool AValue, out bool AIsNull)
        {
            AIsNull = IsNullBooleanConst(S);
            AValue = SameText(S, "True");
            // AValue is true only for True; False and NullBoolean both return true with AValue
            // false, and AIsNull tells them apart.
            return AIsNull || AValue || SameText(S, "False");
        }

        private static bool IsNumberText(string S)
        {
            // Gate before parsing: the first character must be a digit, '.', '-' or '+', so a
            // leading blank is refused even where the float style would accept it.
            return S.Length > 0 && (char.IsDigit(S[0]) || S[0] == '.' || S[0] == '-' || S[0] == '+');
        }

        public static bool IsIntegerConst(string S)
        {
            int AValue; bool AIsNull;
            return IsIntegerConst(S, out AValue, out AIsNull);
        }

        public static bool IsIntegerConst(string S, out int AValue, out bool AIsNull)
        {
            AIsNull = IsNullIntegerConst(S);
            AValue = 0;
            // AllowLeadingSign only: 1,000, 1.0 and blanks fail, and 3000000000 fails here though
            // IsInt64Const accepts it. NullInteger leaves AValue at 0.
            return AIsNull || IsNumberText(S) && int.TryParse(S, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out AValue);
        }

        public static bool IsInt64Const(string S)
        {
            long AValue; bool AIsNull;
            return IsInt64Const(S, out AValue, out AIsNull);
        }

        public static bool IsInt64Const(string S, out long AValue, out bool AIsNull)
        {
            AIsNull = IsNullInt64Const(S);
            AValue = 0;
            return AIsNull || IsNumberText(S) && long.TryParse(S, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out AValue);
        }

        public static bool IsFloatConst(string S)
        {
            double AValue; bool AIsNull;
            return IsFloatConst(S, out AValue, out AIsNull);
        }

        public static bool IsFloatConst(string S, out double AValue, out bool AIsNull)
        {
            AIsNull = IsNullFloatConst(S);
            AValue = 0;
            // NumberStyles.Float with the invariant culture takes a '.' decimal point and an
            // exponent, so 1e3 gives 1000 and .5 gives 0.5; a thousands separator fails.
            return AIsNull || IsNumberText(S) && double.TryParse(S, NumberStyles.Float, CultureInfo.InvariantCulture, out AValue);
        }

        public static TCompareResult CompareValue(double A, double B)
        {
            return (TCompareResult)GrandSysUtils.CompareValue(A, B);
        }

        public static TCompareResult CompareValue(long A, long B)
        {
            return (TCompareResult)A.CompareTo(B);
        }

        public static TCompareResult CompareValue(int A, int B)
        {
            return (TCompareResult)A.CompareTo(B);
        }

        /// <summary>
        /// Boxed numbers compare by value; other objects by IComparable, else by identity.
        /// </summary>
        public static TCompareResult CompareValue(object A, object B)
        {
            // A double on either side converts both sides to double, so a boxed int 3 against 2.5
            // compares as greater.
            if (A is double || B is double)
                return CompareValue(Convert.ToDouble(A), Convert.ToDouble(B));
            // Needs the same runtime type: a boxed int against a boxed long, neither a double,
            // skips this branch and falls to the identity comparison below. Math.Sign reduces
            // CompareTo to -1, 0 or 1.
            if (A is IComparable && A.GetType() == B.GetType())
                return (TCompareResult)Math.Sign(((IComparable)A).CompareTo(B));
            // RuntimeHelpers.GetHashCode ignores any overridden GetHashCode, so this order depends
            // on object identity, not on content.
            return (TCompareResult)Math.Sign(RuntimeHelpers.GetHashCode(A).CompareTo(RuntimeHelpers.GetHashCode(B)));
        }

        public static string Indent(int AIndent)
        {
            return GrandStrUtils.Indent(AIndent);
        }

        /// <summary>
        /// True when the text from AStartPos up to AEndPos is a whole name (letters, digits and
        /// underscore, Chinese characters too, not starting with a digit), not part of a quoted text.
        /// </summary>
        public static bool IsValidToken(string AText, int AStartPos, int AEndPos)
        {
            // AEndPos is exclusive. For a_1+b the range 0 to 3 gives true and 0 to 4 gives false
            // because of '+'; an empty range or one starting with a digit gives false.
            if (AStartPos < 0 || AEndPos > AText.Length || AEndPos <= AStartPos || char.IsDigit(AText[AStartPos]))
                return false;
            for (int i = AStartPos; i < AEndPos; i++)
                if (AText[i] != '_' && !char.IsLetterOrDigit(AText[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// True when the text is one bracket pair "( ... )" whose opening bracket closes at the end.
        /// </summary>
        public static bool IsBracketPair(this string AText)
        {
            return IsPair(AText, '(', ')');
        }

        public static bool IsSquareBracketPair(this string AText)
        {
            return IsPair(AText, '[', ']');
        }

        private static bool IsPair(string AText, char AOpen, char AClose)
        {
            // Null counts as empty text and surrounding blanks are ignored.
            string s = (AText ?? "").Trim();
            if (s.Length < 2 || s[0] != AOpen || s[s.Length - 1] != AClose)
                return false;
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // Inside single or double quotes nothing counts until the same quote recurs, so a
                // closing bracket in a quoted text does not end the pair.
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == AOpen) depth++;
                else if (c == AClose && --depth == 0 && i < s.Length - 1) return false;
            }
            // Unbalanced text such as ((a) ends at depth 1 and fails.
            return depth == 0;
        }

        public static string ExcludeBracketPair(this string AText)
        {
            string s = (AText ?? "").Trim();
            // Removes a single layer: ((a)) gives (a).
            return IsBracketPair(s) ? s.Substring(1, s.Length - 2).Trim() : s;
        }

        public static string IncludeBracketPair(this string AText)
        {
            string s = (AText ?? "").Trim();
            // Text that is not one pair is wrapped whole: (a)+(b) becomes ((a)+(b)).
            return IsBracketPair(s) ? s : "(" + s + ")";
        }

        public static string ExcludeSquareBracketPair(this string AText)
        {
            string s = (AText ?? "").Trim();
            // Checks only the first and last characters and leaves the inner text untrimmed, so
            // [a]+[b] gives a]+[b.
            return s.Length >= 2 && s[0] == '[' && s[s.Length - 1] == ']' ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>
        /// The text without the semicolons (and blanks) that end it.
        /// </summary>
        public static string TrimRightSemicolon(this string AText)
        {
            // Blanks and semicolons are stripped in any mix, so x; ; followed by a line break
            // gives x.
            return (AText ?? "").TrimEnd(' ', '\t', '\r', '\n', ';');
        }
    }
}
