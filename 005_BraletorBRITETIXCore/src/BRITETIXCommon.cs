using System;
using System.Collections;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Codes of the macros read in expressions: condition macros "FIELD[condition].Stat" and row
    /// references "Field3" or "Field1:Field5"; plus the checks of reference codes that report
    /// instead of raising.
    /// </summary>
    public static class BRITETIXCommon
    {
        /// <summary>
        /// Checks a code typed into a field (an alias may hold Chinese characters). An empty code,
        /// or one equal to AOldValue, passes.
        /// </summary>
        public static bool CheckRefCodeEx(string AValue, string AOldValue, out string AErrMsg, out int AErrCode)
        {
            AErrMsg = "";
            AErrCode = 0;
            if (string.IsNullOrEmpty(AValue) || AValue == AOldValue)
                return true;
            return BRITETIXHelper.CheckRefCode(AValue, true, out AErrMsg, out AErrCode);
        }

        /// <summary>
        /// The number of key values: the length of an array or list, 0 for null, else 1.
        /// </summary>
        public static int VarArrayLength(object AValues)
        {
            if (AValues == null)
                return 0;
            ICollection list = AValues as ICollection;
            return list != null ? list.Count : 1;
        }

        /// <summary>
        /// "FIELD[condition]" followed by ".Sum", ".Count", ... for a statistic; a list (stNone)
        /// has no suffix.
        /// </summary>
        public static string MergeConditionMacroCode(string AMacroCode, string AFormatString, TGSPStatType AStatType)
        {
            string result = AMacroCode + "[" + AFormatString + "]";
            if (AStatType != TGSPStatType.stNone)
                result += "." + AStatType.ToString().Substring(2);
            return result;
        }

        public static bool ExtractConditionMacroCode(string ACode, out string AMacroCode, out string AFormatString, out TGSPStatType AStatType)
        {
            AMacroCode = "";
            AFormatString = "";
            AStatType = TGSPStatType.stNone;
            if (string.IsNullOrEmpty(ACode))
                return false;
            int open = ACode.IndexOf('[');
            if (open <= 0)
                return false;
            int depth = 0, close = -1;
            char quote = '\0';
            for (int i = open; i < ACode.Length && close < 0; i++)
            {
                char c = ACode[i];
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') depth++;
                else if (c == ']' && --depth == 0) close = i;
            }
            if (close < 0)
                return false;
            string stat = ACode.Substring(close + 1).Trim();
            if (stat.Length > 0)
            {
                if (stat[0] != '.' || !Enum.TryParse("st" + stat.Substring(1).Trim(), true, out AStatType) || AStatType == TGSPStatType.stNone)
                    return false;
            }
            AMacroCode = ACode.Substring(0, open).Trim();
            AFormatString = ACode.Substring(open + 1, close - open - 1);
            return AMacroCode.Length > 0;
        }

        /// <summary>
        /// "Field3" gives Field, 3, 3; "Field1:Field5" gives Field, 1, 5 (both sides name the same
        /// field). False for any other code.
        /// </summary>
        public static bool ExtractRowRefMacroCode(string ACode, out string AFieldName, out int AFromRowNo, out int AToRowNo)
        {
            AFieldName = "";
            AFromRowNo = 0;
            AToRowNo = 0;
            if (string.IsNullOrEmpty(ACode))
                return false;
            string[] parts = ACode.Split(':');
            if (parts.Length > 2)
                return false;
            string toField;
            if (!DoSplitRowRef(parts[0], out AFieldName, out AFromRowNo))
                return false;
            AToRowNo = AFromRowNo;
            if (parts.Length == 2 && (!DoSplitRowRef(parts[1], out toField, out AToRowNo)
                || !string.Equals(toField, AFieldName, StringComparison.OrdinalIgnoreCase)))
                return false;
            return true;
        }

        private static bool DoSplitRowRef(string ACode, out string AFieldName, out int ARowNo)
        {
            string s = ACode.Trim();
            int p = s.Length;
            while (p > 0 && char.IsDigit(s[p - 1]))
                p--;
            AFieldName = s.Substring(0, p);
            ARowNo = 0;
            return p > 0 && p < s.Length && int.TryParse(s.Substring(p), out ARowNo);
        }
    }
}
