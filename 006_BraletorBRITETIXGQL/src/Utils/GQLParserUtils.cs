/*
 * Shared helpers for the GQL statement parsers: raising EGQLException with a source offset,
 * checking names, converting data types, holding the keyword tables and a few text and path
 * utilities. Every Check* method returns normally only when its input passes, because GQLError
 * always throws. Data type names and enum values are linked only by position: StrToGQLDataType
 * casts an index into conDataTypes to TGQLDataType, and GQLDataTypeToStr indexes the array with
 * the enum, so both need the array to follow the enum's order. GQLStatementClasses is shared
 * mutable state that starts empty and is filled from outside this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.Utils
{
    /// <summary>
    /// GQL解析公用函数: error raising, name checks, data type names and the keyword tables of the
    /// statement parsers.
    /// </summary>
    public static class GQLParserUtils
    {
        /// <summary>数据类型名称, indexed by TGQLDataType.</summary>
        public static readonly string[] conDataTypes = new string[] {
            "Integer", "Int64", "String", "Char", "Float", "Decimal", "Boolean", "Datetime", "Currency",
            "Text", "Blob", "TimeStamp", "Table", "Symbol",
            "IntegerList", "Int64List", "StringList", "CharList", "FloatList", "DecimalList", "BooleanList",
            "DatetimeList", "CurrencyList" };

        /// <summary>语句类型到语句类, filled by TGQLStatement.DoRegister.</summary>
        public static readonly Dictionary<TGQLType, Type> GQLStatementClasses = new Dictionary<TGQLType, Type>();

        /// <summary>Select语句的子句关键字.</summary>
        public static readonly Dictionary<string, string> GSelectIdents = Idents("SELECT", "DISTINCT", "TOP", "FROM", "AS",
            "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "JOIN", "LEFT", "RIGHT", "INNER", "FULL", "CROSS", "ON");

        /// <summary>Get语句的子句关键字.</summary>
        public static readonly Dictionary<string, string> GGetIdents = Idents("GET", "DISTINCT", "TOP", "FROM", "INTO", ":",
            "AS", "WHERE", "ORDER", "FILTER", "INTERSECTION", "DISPLAYNAME", "PRIMARYKEYMINVAL", "NOT", "COMMANDENABLE",
            "APPLYUPDATEENABLE", "ISPROPTABLE");

        /// <summary>Get语句字段的内置属性名; other keys are extended properties.</summary>
        public static readonly Dictionary<string, string> GQLFieldPropNames = Idents("Aggregate", "AliasName", "CalcExpr",
            "CaseSensitive", "Constraint", "ConstraintErrMsg", "DataType", "DefaultExpr", "DisplayName", "EnumNames",
            "FieldKind", "IgnoreZero", "IsIndexField", "IsNewField", "IsUnique", "IsUniqueErrMsg", "LookupCondition",
            "LookupDescription", "LookupKind", "LookupList", "LookupNullStr", "LookupResult", "LookupSQL",
            "LookupTableName", "MasterTableName", "NullExpr", "Precision", "ReadonlyExpr", "Relationship", "Required",
            "RequiredErrMsg", "StrLength", "TrimSpace");

        /// <summary>
        /// Maps each keyword to itself in a case-insensitive dictionary, so a lookup with any
        /// casing returns the canonical spelling; a repeated keyword overwrites its entry instead
        /// of throwing.
        /// </summary>
        private static Dictionary<string, string> Idents(params string[] AIdents)
        {
            // OrdinalIgnoreCase makes "select" find the "SELECT" entry and return "SELECT".
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string ident in AIdents)
                result[ident] = ident;
            return result;
        }

        #region 错误
        /// <summary>
        /// Always throws, so code after a call runs only when the check passed; APos is the offset
        /// in the statement text that is carried by the exception.
        /// </summary>
        public static void GQLError(string AMsg, int APos = 0)
        {
            throw new EGQLException(AMsg, APos);
        }

        /// <summary>
        /// Takes explicit arguments so that a position can follow them; the params overload below
        /// always reports position 0.
        /// </summary>
        public static void GQLErrorFmt(string AFmt, object[] AArgs, int APos = 0)
        {
            GQLError(string.Format(AFmt, AArgs), APos);
        }

        public static void GQLErrorFmt(string AFmt, params object[] AArgs)
        {
            GQLError(string.Format(AFmt, AArgs));
        }
        #endregion

        #region 名称检查
        /// <summary>
        /// Digits are rejected only in the first position, so "a1" and "_1" pass and "1a" fails;
        /// any character above 0x7f counts as a name character.
        /// </summary>
        private static bool IsNameChar(char ch, bool AFirst)
        {
            return ch == '_' || char.IsLetter(ch) || ch > 0x7f || (!AFirst && char.IsDigit(ch));
        }

        /// <summary>An identifier: a letter, '_' or a non-ASCII character, then also digits; or any text in [].</summary>
        private static bool IsSimpleName(string AName)
        {
            if (string.IsNullOrEmpty(AName))
                return false;
            // A bracketed name needs at least one character inside and no ']' before the last one:
            // "[my table]" passes, but "[a]b]" fails because its first ']' is at index 2.
            if (AName.Length > 2 && AName[0] == '[' && AName[AName.Length - 1] == ']')
                return AName.IndexOf(']') == AName.Length - 1;
            for (int i = 0; i < AName.Length; i++)
            {
                if (!IsNameChar(AName[i], i == 0))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The empty case is reported as missing before the name is checked, so the "illegal name"
        /// message always shows a non-empty name.
        /// </summary>
        public static void CheckSimpleName(string AName, string ACaption, int AOffset)
        {
            if (string.IsNullOrEmpty(AName))
                GQLErrorFmt("缺{0}", new object[] { ACaption }, AOffset);
            if (!IsSimpleName(AName))
                GQLErrorFmt("非法{0}[{1}]", new object[] { ACaption, AName }, AOffset);
        }

        public static void CheckDatabaseName(string AName, int AOffset)
        {
            CheckSimpleName(AName, "数据库名", AOffset);
        }

        public static void CheckFuncName(string AName, int AOffset)
        {
            CheckSimpleName(AName, "函数名", AOffset);
        }

        /// <summary>
        /// A table name: a simple name; where allowed also "#name" (temporary table) or "@name"
        /// (table variable), "prefix.name", "$name" (macro) and "name(args)" (table function).
        /// </summary>
        public static void CheckTableName(string AName, int AOffset, bool AAllowLocal = true, bool AAllowPrefix = true,
            bool AAllowMacro = false, bool AAllowFunc = false)
        {
            // Whitespace-only input passes this test, but after trimming it splits into one empty
            // part, which IsSimpleName rejects.
            if (string.IsNullOrEmpty(AName))
                GQLError("缺表名", AOffset);
            string name = AName.Trim();
            int bracket = name.IndexOf('(');
            // Text containing '(' stays valid only for a table function that also ends with ')';
            // for example, "f(1)" fails unless AAllowFunc is set.
            bool ok = bracket < 0 || (AAllowFunc && name.EndsWith(")"));
            // A '(' at index 0 leaves the name untouched, so a name like "(x)" still fails on the
            // part check.
            if (bracket > 0)
                name = name.Substring(0, bracket).TrimEnd();
            // Each leading mark is stripped only when its option allows it; otherwise it stays and
            // makes the name fail, so "#tmp" passes only with AAllowLocal.
            if (name.Length > 0 && (((name[0] == '#' || name[0] == '@') && AAllowLocal) || (name[0] == '$' && AAllowMacro)))
                name = name.Substring(1);
            // For example, "dbo.T(1)" with AAllowFunc becomes "dbo.T", which splits into two
            // simple parts and passes when a prefix is allowed; three parts never pass.
            string[] parts = name.Split('.');
            ok = ok && (parts.Length == 1 || (parts.Length == 2 && AAllowPrefix));
            foreach (string part in parts)
                ok = ok && IsSimpleName(part);
            if (!ok)
                GQLErrorFmt("非法表名[{0}]", new object[] { AName }, AOffset);
        }

        public static bool IsWildCardFieldName(string AName)
        {
            // Matches "*" and qualified forms such as "t.*".
            return !string.IsNullOrEmpty(AName) && (AName == "*" || AName.EndsWith(".*"));
        }

        public static void CheckFieldName(TGQLObject AOwner, string AName, int AOffset, bool AAllowWildCard = false)
        {
            if (string.IsNullOrEmpty(AName))
                GQLError("缺字段名", AOffset);
            if (IsWildCardFieldName(AName))
            {
                if (!AAllowWildCard)
                    GQLErrorFmt("此处不允许使用通配符字段[{0}]", new object[] { AName }, AOffset);
                return;
            }
            // Accepts a simple name or '@' followed by a simple name; a qualified name such as
            // "t.a" is rejected. AName[0] is safe here because empty input threw above.
            if (!IsSimpleName(AName) && !(AName[0] == '@' && IsSimpleName(AName.Substring(1))))
                GQLErrorFmt("非法字段名[{0}]", new object[] { AName }, AOffset);
        }

        /// <summary>A variable code is '@' followed by a simple name.</summary>
        public static void CheckVarCode(string AVarCode, int AOffset)
        {
            // A lone "@" leaves an empty code, which VerifyVarCode rejects, so it fails just like
            // a missing '@'.
            if (string.IsNullOrEmpty(AVarCode) || AVarCode[0] != '@' || VerifyVarCode(AVarCode.Substring(1), "变量名") != "")
                GQLErrorFmt("非法变量名[{0}]", new object[] { AVarCode }, AOffset);
        }

        /// <summary>
        /// Empty when the code is a simple name, else the error text naming it with ACaption.
        /// </summary>
        public static string VerifyVarCode(string AVarCode, string ACaption)
        {
            // Callers test the result against "" to decide validity.
            return IsSimpleName(AVarCode) ? "" : string.Format("非法{0}[{1}]", ACaption, AVarCode);
        }

        /// <summary>
        /// "~FK.Field" refers through the foreign key FK; ARefFieldName gets FK, or "" when the
        /// expression is no such reference.
        /// </summary>
        public static bool ParseRefForeignKeyFieldExpr(string AExpr, out string ARefFieldName)
        {
            ARefFieldName = "";
            string code = (AExpr ?? "").Trim();
            // A bare mark with nothing after it fails here without any further check.
            if (code.Length < 2 || code[0] != BRITETIXConst.cRefForeignKeyMark)
                return false;
            int dot = code.IndexOf('.');
            // Takes the text between the mark and the first dot, or the whole rest when there is
            // no dot: mark+"FK.Name" gives "FK". A dot right after the mark gives "", which fails
            // the name check.
            ARefFieldName = (dot < 0 ? code.Substring(1) : code.Substring(1, dot - 1));
            if (!IsSimpleName(ARefFieldName))
                ARefFieldName = "";
            return ARefFieldName != "";
        }

        /// <summary>A field name that the GEP parser reads as one variable.</summary>
        public static bool IsSimpleFieldName(string AExpr, IGEPEngine AEngine)
        {
            // Any exception thrown while parsing yields false rather than reaching the caller.
            try
            {
                IGEPParser parser = AEngine.CreateParser();
                parser.SetExpression(AExpr);
                // True only when the parse root is a single variable node; a null root or any
                // other node type gives false.
                return parser.Root != null && parser.Root.NodeType == TGEPNodeType.ntVar;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>A macro parameter of an integer type, looked up from the object's scope.</summary>
        public static bool IsIntMacroParam(TGQLObject AObject, string AToken)
        {
            // An unknown token gives null and therefore false; only Integer and Int64 parameters
            // count.
            TGQLFuncParam param = AObject.QueryMacroParam(AToken);
            return param != null && (param.DataType == TGQLDataType.gdtInteger || param.DataType == TGQLDataType.gdtInt64);
        }

        /// <summary>Whether the text uses a macro: a symbol starting with '$' outside strings and comments.</summary>
        public static bool QueryHasRefMacro(string AText)
        {
            // The IndexOf test avoids tokenizing text that has no '$' at all.
            if (string.IsNullOrEmpty(AText) || AText.IndexOf('$') < 0)
                return false;
            // tpoSkipComment makes the tokenizer pass over comments, so a '$' inside a comment is
            // never seen as a token.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(AText, TGTPOption.tpoSkipComment);
            string token = parser.ReadNext();
            // The first token is read before the loop, and each later one at the end of the body,
            // so TokenKind always describes the token held in token.
            while (parser.TokenKind != TGTPTokenKind.tkEof)
            {
                // Only symbol tokens count; a '$' inside a token of another kind does not make
                // this true.
                if (parser.TokenKind == TGTPTokenKind.tkSymbol && token.StartsWith("$"))
                    return true;
                token = parser.ReadNext();
            }
            return false;
        }
        #endregion

        #region 数据类型
        public static bool IsListDataType(TGQLDataType ADataType)
        {
            // Relies on every list type coming after all scalar types in the enum, as IntegerList
            // follows Symbol in conDataTypes.
            return ADataType >= TGQLDataType.gdtIntegerList;
        }

        public static TGQLDataType StrToGQLDataType(string AStr)
        {
            return DoStrToGQLDataType(AStr, 0);
        }

        public static TGQLDataType DoStrToGQLDataType(string AStr, int AOffset)
        {
            // The input is trimmed and compared without case, so " string " finds index 2; a null
            // input becomes "" and matches nothing.
            int index = Array.FindIndex(conDataTypes, s => string.Equals(s, (AStr ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                GQLErrorFmt("非法数据类型[{0}]", new object[] { AStr }, AOffset);
            // Reached only on a match, because GQLError throws for index -1.
            return (TGQLDataType)index;
        }

        public static string GQLDataTypeToStr(TGQLDataType ADataType, int AExtInfo)
        {
            // String with 50 gives "String(50)"; an extension of 0 or less gives just "String".
            return AExtInfo > 0 ? conDataTypes[(int)ADataType] + "(" + AExtInfo + ")" : conDataTypes[(int)ADataType];
        }

        /// <summary>
        /// The extension is a length for String and Char (up to 4000) and a scale for Decimal (up
        /// to 38); other types take none. 0 means not given.
        /// </summary>
        public static void CheckDataTypeExtInfo(TGQLDataType ADataType, int AExtInfo, int AOffset = 0)
        {
            // max is the largest extension allowed; 0 for the other types means any non-zero value
            // fails.
            int max;
            switch (ADataType)
            {
                case TGQLDataType.gdtString:
                case TGQLDataType.gdtChar:
                case TGQLDataType.gdtStringList:
                case TGQLDataType.gdtCharList:
                    max = 4000;
                    break;
                case TGQLDataType.gdtDecimal:
                case TGQLDataType.gdtDecimalList:
                    max = 38;
                    break;
                default:
                    max = 0;
                    break;
            }
            // For example, String(4000) passes, Decimal(39) fails and Integer(1) fails because max
            // is 0.
            if (AExtInfo < 0 || AExtInfo > max)
                GQLErrorFmt("数据类型[{0}]扩展信息非法", new object[] { conDataTypes[(int)ADataType] + "(" + AExtInfo + ")" }, AOffset);
        }

        /// <summary>The GEP data type code of a GQL data type.</summary>
        public static byte GQLDataTypeToGEPDataType(TGQLDataType ADataType)
        {
            // Several GQL types share one GEP code: Char and Text map to string, Decimal and
            // Currency to float, TimeStamp to datetime. Symbol and any type not listed give
            // Unknown.
            switch (ADataType)
            {
                case TGQLDataType.gdtInteger: return (byte)GEPDataType.gdInteger;
                case TGQLDataType.gdtInt64: return (byte)GEPDataType.gdInt64;
                case TGQLDataType.gdtString:
                case TGQLDataType.gdtChar:
                case TGQLDataType.gdtText: return (byte)GEPDataType.gdString;
                case TGQLDataType.gdtFloat:
                case TGQLDataType.gdtDecimal:
                case TGQLDataType.gdtCurrency: return (byte)GEPDataType.dtFloat;
                case TGQLDataType.gdtBoolean: return (byte)GEPDataType.dtBoolean;
                case TGQLDataType.gdtDatetime:
                case TGQLDataType.gdtTimeStamp: return (byte)GEPDataType.dtDatetime;
                // Blob takes its code from GEPConsts instead of GEPDataType.
                case TGQLDataType.gdtBlob: return (byte)GEPConsts.edtBlob;
                case TGQLDataType.gdtTable: return (byte)GEPDataType.gdTable;
                case TGQLDataType.gdtIntegerList: return (byte)GEPDataType.gdIntegerList;
                case TGQLDataType.gdtInt64List: return (byte)GEPDataType.gdInt64List;
                case TGQLDataType.gdtStringList:
                case TGQLDataType.gdtCharList: return (byte)GEPDataType.gdStringList;
                case TGQLDataType.gdtFloatList:
                case TGQLDataType.gdtDecimalList:
                case TGQLDataType.gdtCurrencyList: return (byte)GEPDataType.gdFloatList;
                case TGQLDataType.gdtBooleanList: return (byte)GEPDataType.gdBooleanList;
                case TGQLDataType.gdtDatetimeList: return (byte)GEPDataType.dtDatetimeList;
                default: return (byte)GEPDataType.Unknown;
            }
        }
        #endregion

        #region 其它
        /// <summary>Creates the object; an error of its constructor reaches the caller unwrapped.</summary>
        public static TGQLObject CreateGQLObjectInstance(Type AClass, params object[] AArgs)
        {
            try
            {
                // The "as" cast gives null when AClass does not derive from TGQLObject.
                return Activator.CreateInstance(AClass, AArgs) as TGQLObject;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Rethrows the constructor's own exception with its original stack trace, so
                // callers can catch EGQLException directly instead of the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // Never reached at runtime; it only satisfies the compiler's rule that every path
                // returns or throws.
                throw;
            }
        }

        /// <summary>
        /// Joins the lines of a formatted text into one indented line, unless the result would be
        /// longer than AMaxLength (0: no limit); then the text is returned unchanged.
        /// </summary>
        public static string ForceOneLine(string AText, int AIndent, int AMaxLength = 80)
        {
            // RemoveEmptyEntries drops only empty lines; whitespace-only lines are skipped by the
            // Trim test below.
            string[] lines = AText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder result = new StringBuilder();
            foreach (string line in lines)
            {
                if (line.Trim() != "")
                    result.Append(result.Length == 0 ? "" : " ").Append(line.Trim());
            }
            // For example, "SELECT a\r\n  FROM t" becomes the indent followed by "SELECT a FROM
            // t".
            string oneLine = GEPUtils.Indent(AIndent) + result.ToString();
            // The length limit counts the indent too; when it is exceeded, the original multi-line
            // text comes back unchanged.
            return (AMaxLength > 0 && oneLine.Length > AMaxLength) ? AText : oneLine;
        }

        /// <summary>
        /// Finds a referenced file: as given when rooted, else under ABaseDir, else under each
        /// search path in turn. Returns the path under ABaseDir when it is found nowhere.
        /// </summary>
        public static string GetFullPathFile(string ABaseDir, string AFileName, List<string> ASearchPaths)
        {
            string fileName = (AFileName ?? "").Trim();
            // Removes one pair of matching quotes, so "'a.gql'" becomes a.gql; mismatched quotes
            // are kept.
            if (fileName.Length > 1 && (fileName[0] == '\'' || fileName[0] == '"') && fileName[fileName.Length - 1] == fileName[0])
                fileName = fileName.Substring(1, fileName.Length - 2);
            // A rooted path is returned without checking that the file exists.
            if (Path.IsPathRooted(fileName))
                return Path.GetFullPath(fileName);
            string result = Path.GetFullPath(Path.Combine(ABaseDir ?? "", fileName));
            // The search paths are tried only when the file is missing under ABaseDir, and the
            // first path where it exists wins.
            if (!File.Exists(result) && ASearchPaths != null)
            {
                foreach (string path in ASearchPaths)
                {
                    string candidate = Path.GetFullPath(Path.Combine(path, fileName));
                    if (File.Exists(candidate))
                        return candidate;
                }
            }
            // With no match anywhere, the ABaseDir path is returned even though the file does not
            // exist; a null ABaseDir resolves against the current directory.
            return result;
        }
        #endregion
    }
}
