/*
 * Shared constants and static helpers for building query text. The helpers escape identifiers that
 * match reserved words, split condition macros of the form field[condition].stat, and map
 * statistic names to enum values. They also reset variable info, merge reference lists by code,
 * detect table.* wildcards, quote literals and qualify comma-separated field lists. Several change
 * their arguments: EmptyVarInfo may replace the reference it is given, and both merge methods
 * append into their first list and return it.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLTransfer {
	/// <summary>
	/// Name fragments and length limits used when rewriting query text; the members are internal,
	/// so only this assembly sees them.
	/// </summary>
	public class TransferConst {
		/// <summary>
		///  用于替换子名（SST）
		/// </summary>
		internal const string CSubSelectTableName = "_SST_";

		/// <summary>
		///  用于替换统计子表
		/// </summary>
		internal const string CStatTableName = "MT_";

		/// <summary>
		///  用于替换类名后缀（alias）
		/// </summary>
		internal const string CAliasTableName = "_TABLE";

		/// <summary>
		///  用于替换select后面字段的表名的长度
		/// </summary>
		internal const int CSelectTokenLen = 7;

		/// <summary>
		///  过滤选择列表中的“表名.*”时，如果新生成的选择字段字符总长度比较长，则换行，这是换时字段字符最大长度
		/// </summary>
		internal const int CMaxSelectFieldsLen = 120;

		/// <summary>
		///  JT的常量：用于ST名
		/// </summary>
		internal const string CJoinTableAliasNamePrefix = "JT_";
	}

    /// <summary>
    /// Stateless helpers; the keyword list is private and only read, so the methods can be called
    /// in any order.
    /// </summary>
    public class TransferUtils
    {
        /// <summary>
        /// Identifiers that Bracket wraps; it looks up the upper-cased identifier in this list with
        /// List.Contains, which is ordinal and case-sensitive.
        /// </summary>
        private static List<string> GQLKeyWords = new List<string>(new string[]{
			"APPLICATION" , "FETCH", "OPTCCVAL", "CALL", "FETCHBUFFER", "OPTION", "CLOSE", "FOUND",
		    "QUERYTIME", "CONCURRENCY", "GET", "READONLY", "CONNECT", "HOST", "SCROLLOPTION", "CONNECTION" ,
		    "IMMEDIATE", "SECTION", "CUR_BROWSE", "INCLUDE", "SQLCA", "CUR_STANDARD", "INDICATOR" , "SQLDA" , 
			"CURRENT", "KEYSET", "SQLERROR", "CURSOR", "LOCKCC", "SQLWARNING", "CURSORTYPE", "LOGINTIME", "USER", 
			"DESCRIBE", "MIXED", "USING", "DESCRIPTOR", "NOT", "WHENEVER", "DISCONNECT", "OF", "WORK", "DYNAMIC" ,
            "OPEN" , "Identity" , "FORWARD" , "OPTCC" , "ADD" , "PRINT"
        });

        public static string Bracket(string S)
        {
            // Null or empty input is returned as is; otherwise a match gives, for example, "user"
            // -> "[user]", while "Name" comes back unchanged.
            return (!string.IsNullOrEmpty(S) && GQLKeyWords.Contains(S.ToUpper())) ? "[" + S + "]" : S;
        }

        /// <summary>
        /// Splits a macro of the form field[condition].stat. Example "Qty[Status=1].Sum": '[' is at
        /// 3 and the last ']' at 12, so condition is "Status=1". The next char is '.', so the stat
        /// text is "Sum" and the field is "Qty". The method then returns true with the type that
        /// StrToGQLStatType maps "Sum" to.
        /// </summary>
        public static bool ParserCondMacroCode(string macroCode, out string fieldName, out string condition, out Braletor.BRITETIX.GQL.GQLType.TGQLStatType statType, int offset = 0)
        {
            bool Result = false;

            int Index = macroCode.IndexOf('[');
            if (Index < 0)
            {
                fieldName = condition = string.Empty;
                statType = Braletor.BRITETIX.GQL.GQLType.TGQLStatType.stNone;
                return false;
            }

            // The first '[' and the last ']' are paired, so nested brackets stay inside the
            // condition: "A[x[1]]" gives condition "x[1]".
            int EndIndex = macroCode.LastIndexOf(']');
            if (EndIndex < Index)
            {
                fieldName = condition = string.Empty;
                statType = Braletor.BRITETIX.GQL.GQLType.TGQLStatType.stNone;
                return Result;
            }

            condition = macroCode.Substring(Index + 1, EndIndex - Index - 1).Trim();

            string str;
            // A macro ending at ']' has no statistic part, so the type becomes stNone.
            if (EndIndex == macroCode.Length - 1)
            {
                str = string.Empty;
            }
            else
            {
                // Anything other than '.' after ']' rejects the macro; condition has already been
                // filled at this point and keeps the bracket text.
                if (macroCode[EndIndex + 1] != '.')
                {
                    fieldName = string.Empty;
                    statType = Braletor.BRITETIX.GQL.GQLType.TGQLStatType.stNone;
                    return Result;
                }

                str = macroCode.Substring(EndIndex + 2).Trim();
            }

            // The field name is everything before '[', trimmed, and may be empty, as in "[x>0]".
            fieldName = macroCode.Substring(0, Index).Trim();
            statType = StrToGQLStatType(str, offset);
            Result = true;
            return Result;
        }

        private static Braletor.BRITETIX.GQL.GQLType.TGQLStatType StrToGQLStatType(string sStatType, int offset)
        {
            // Null or empty text means no statistic.
            if (string.IsNullOrEmpty(sStatType))
            {
                return Braletor.BRITETIX.GQL.GQLType.TGQLStatType.stNone;
            }
            // Names are paired with enum values only by position: values[i] matches the i-th entry
            // of Enum.GetValues, which orders by underlying value. Case is ignored, so "sum" and
            // "SUM" both pick the second value. Text matching no name throws GQLTransferException.
            List<string> values = new List<string>(new string[]{"", "Sum", "Average", "Max", "Min", "Count", 
                "Exist", "Distinct", "First" , "DistinctSum" , "DistinctCount" , "DistinctAverage"});
            Braletor.BRITETIX.GQL.GQLType.TGQLStatType[] types = (Braletor.BRITETIX.GQL.GQLType.TGQLStatType[])System.Enum.GetValues(typeof(Braletor.BRITETIX.GQL.GQLType.TGQLStatType));
            for (int i = 0; i < types.Length; i++)
            {
                if (string.Equals(values[i], sStatType, System.StringComparison.OrdinalIgnoreCase))
                {
                    return types[i];
                }
            }

            throw new Braletor.BRITETIX.GQL.GQLException.GQLTransferException();
        }

        #region 设置类型和值
        public static void EmptyVarInfo(ref GQLVarInfo varInfo)
        {
            // Passed by ref so that a null variable is replaced with a fresh instance the caller
            // then sees.
            if (varInfo == null)
            {
                varInfo = new GQLVarInfo();
            }

            varInfo.DataType = Braletor.BRITETIX.Core.GEPDataType.Unknown;
            varInfo.VarCode = string.Empty;
            // Unlike the constructor, which creates an empty list, this leaves RefPaths null, so
            // later readers get null rather than an empty list.
            varInfo.RefPaths = null;
            varInfo.TableSchema = null;
            // -1 is the reset value, outside any valid list index.
            varInfo.FieldIndex = -1;
        }
        #endregion

        #region bool类型
        // 是否是boolean数据类型
        public static bool IsBooleanDataType(byte ADataType)
        {
            // True for the Boolean and TreeNodeState codes, compared as bytes, so the argument is
            // the enum's underlying value cast to byte.
            return ADataType == (byte)Braletor.BRITETIX.Core.GEPDataType.Boolean || ADataType == (byte)Braletor.BRITETIX.Core.GEPDataType.TreeNodeState;
        }
        #endregion

        #region MasterRefFieldInfo类型

        // 叛断某子名是否在
        public static bool RefCodeExists(string ARefCode, System.Collections.Generic.List<GQLMasterRefParserInfo> ARefInfos)
        {
            // Linear scan comparing OrgCode without regard to case, so "abc" finds an entry coded
            // "ABC".
            for (int i = 0; i < ARefInfos.Count; i++)
            {
                if (string.Equals(ARefInfos[i].OrgCode, ARefCode, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // 合并ARefInfos2到ARefInfos1
        public static System.Collections.Generic.List<GQLMasterRefParserInfo> MergeRefMasterFieldInfos(System.Collections.Generic.List<GQLMasterRefParserInfo> ARefInfos1,
            System.Collections.Generic.List<GQLMasterRefParserInfo> ARefInfos2)
        {
            // A null first list becomes a new list, so callers must use the return value rather
            // than their argument.
            if (ARefInfos1 == null)
            {
                ARefInfos1 = new System.Collections.Generic.List<GQLMasterRefParserInfo>();
            }

            if (ARefInfos2 == null)
            {
                return ARefInfos1;
            }
            // Each candidate is checked against the growing first list, so duplicates within
            // ARefInfos2 are added once and entries already present win. New items are appended in
            // their original order.
            for (int i = 0; i < ARefInfos2.Count; i++)
            {
                if (!RefCodeExists(ARefInfos2[i].OrgCode, ARefInfos1))
                {
                    ARefInfos1.Add(ARefInfos2[i]);
                }
            }
            return ARefInfos1;
        }
        #endregion

        #region RefFieldInfo类型
        // 判断某子名是否在列表中
        public static bool RefCodeExists(string ARefCode, System.Collections.Generic.List<GQLRefParserInfo> ARefInfos)
        {
            foreach (GQLRefParserInfo info in ARefInfos)
            {
                if (string.Equals(info.OrgCode, ARefCode, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // 合并ARefInfos2到ARefInfos1，重复的将不合并
        public static System.Collections.Generic.List<GQLRefParserInfo> MergeRefFieldInfos(System.Collections.Generic.List<GQLRefParserInfo> ARefInfos1,
            System.Collections.Generic.List<GQLRefParserInfo> ARefInfos2)
        {
            // Same merge as the master-ref version but without null handling, so both lists must
            // be non-null; ARefInfos1 is changed in place and returned.
            for (int i = 0; i < ARefInfos2.Count; i++)
            {
                if (!RefCodeExists(ARefInfos2[i].OrgCode, ARefInfos1))
                {
                    ARefInfos1.Add(ARefInfos2[i]);
                }
            }
            return ARefInfos1;
        }
        #endregion

        #region 解析SelectAs语句

        
        //解析SelectAs语句
        public static bool ExtractWildCard(string AExpr, out string ATableName, List<string> AExcludeFieldNames)
        {
            bool result = false;

            // ATableName stays empty unless a table-qualified wildcard is found.
            ATableName = "";
            if (AExpr == "")
            {
                return result;
            }
            // An expression starting with '*' is handed whole to ExtractMatchAllFieldNames, whose
            // result becomes the return value; no table name is set.
            if (AExpr[0] == '*')
            {
                result = Braletor.BRITETIX.Core.BRITETIXHelper.ExtractMatchAllFieldNames(AExpr, AExcludeFieldNames);
            }
            else
            {
                // The last '.' splits table from field, so "A.B.*" gives table "A.B"; Index <= 0
                // rejects text with no dot or with a leading dot.
                int Index = AExpr.LastIndexOf('.');
                if (Index <= 0)
                {
                    return result;
                }

                string Strvar = AExpr.Substring(Index + 1);
                result = Strvar[0] == '*';
                if (!result)
                {
                    return result;
                }

                // For "Orders.*": Index is 6, Strvar is "*" and the table is "Orders"; only the
                // part after the dot goes to the helper.
                ATableName = AExpr.Substring(0, Index);
                result = Braletor.BRITETIX.Core.BRITETIXHelper.ExtractMatchAllFieldNames(Strvar, AExcludeFieldNames);
            }

            return result;
        }
        #endregion

        #region 转换特殊字符

        // 转换特殊字符，如where ProdCode='APP-MOW-200~201' and ValCode ='0.7-56%'中的特殊字符'
        public static string QuotedStr(string str, char ch = '\'')
        {
            if (str == null)
            {
                return null;
            }
            else
            {
                // Each occurrence of ch is doubled, then the text is wrapped: "O'Neil" ->
                // "'O''Neil'", and an empty string gives "''".
                return ch + str.Replace(ch.ToString(), ch.ToString() + ch) + ch;

            }
        }
        #endregion 

        #region ExtProp
        public static void AddExtPropDef(Braletor.BRITETIX.Core.IGSPExtPropDefs AExtPropDefs, string APropName, string APropValue)
        {
            // Upsert by name: an existing definition keeps its entry and only its Value is
            // overwritten.
            Braletor.BRITETIX.Core.IGSPExtPropDef LExtPropDef = AExtPropDefs.Find(APropName);
            if (LExtPropDef == null)
            {
                LExtPropDef = AExtPropDefs.Add();
                LExtPropDef.Code = APropName;
            }
            LExtPropDef.Value = APropValue;
        }

        #endregion

        #region MTGQLRef

        // 通过FieldName得到带[]字符的字段名，如'ProdCode'->'[Prodcode]'。
        public static string CreateBracketedFieldNames(string ATableName, string AFieldnames)
        {
            // Unqualified names get the bracketed table as prefix, while names already containing
            // '.' pass through. With table "User" and "Code,T.Qty", "User" is a keyword, giving
            // "[User].Code,T.Qty".
            List<string> LFieldNames = Braletor.BRITETIX.Core.BRITETIXHelper.ExtractDelimitedStrings(AFieldnames, ',');
            for (int i = 0; i <= LFieldNames.Count - 1; i++)
            {
                if (LFieldNames[i].IndexOf('.') < 0)
                {
                    LFieldNames[i] = Bracket(ATableName) + '.' + Bracket(LFieldNames[i].ToString());
                }
            }
            // Every item is prefixed with a comma, and Substring(1) drops the leading one.
            AFieldnames = "";
            for (int i = 0; i <= LFieldNames.Count - 1; i++)
            {
                AFieldnames = AFieldnames + ',' + LFieldNames[i];
            }
            return AFieldnames.Substring(1);
        }
        #endregion
    }
}
