///<summary>Condition 表达式分析</summary>
namespace Braletor.BRITETIX.Core {
    using System;
    using Braletor.Common;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Graph;

    /// <summary>BRITETIX Conditon表达式分析类</summary>
    public class BRITETIXConditionParser {

        /// <summary>从参数数组中取值赋至数据</summary>
        /// <param name="AData">数据</param>
        /// <param name="AParamValues">参数数组</param>
        /// <param name="AIndex">索引</param>
        public static void GetDataFromParamValues(IGEPData AData, object[] AParamValues, int AIndex) {
            // An index below zero or past the end, or a null entry, marks the data null and
            // returns before the data type is looked at; this also covers a string entry that is
            // null.
            if ((AIndex < 0) || (AIndex >= AParamValues.Length) || (AParamValues[AIndex] == null)) {
                AData.IsNull = true;
                return;
            }
            // Each branch unboxes with a direct cast, so the boxed value must be exactly the
            // expected type: a boxed long given to integer data, or a boxed int given to float
            // data, throws InvalidCastException.
            switch (AData.DataType) {
                case TGEPBaseDataType.bdtInteger:
                    AData.AsInteger = (int)AParamValues[AIndex];
                    break;
                case TGEPBaseDataType.bdtFloat:
                // Datetimes travel as the same boxed double as floats and are stored through
                // AsFloat.
                case TGEPBaseDataType.bdtDatetime: {
                        AData.AsFloat = (double)AParamValues[AIndex];
                        break;
                    }
                case TGEPBaseDataType.bdtBoolean:
                    // A boolean arrives boxed as an int and is true only when it equals 1.
                    AData.AsBoolean = (int)AParamValues[AIndex] == 1;
                    break;
                // The "as" cast gives null instead of throwing when the entry is not a string, so
                // a boxed number stored in string data becomes a null string.
                case TGEPBaseDataType.bdtString:
                    if (AParamValues[AIndex] != null)
                        AData.AsString = AParamValues[AIndex] as string;
                    else
                        AData.AsString = "";
                    break;
                // Any other data type fails the debug assertion and leaves the data untouched.
                default: {
                        BRITETIXDebug.Assert(false, "");
                        break;
                    }
            }
        }

        /// <summary>释放参数数组</summary>
        /// <param name="AParser">结合池Parser</param>
        /// <param name="AParamValues">参数数组</param>
        public static void FreeParamValues(TGSPMacroConditionParser AParser, object[] AParamValues) {

        }

        /// <summary>将变量引用转化为token</summary>
        /// <param name="ARefInfo">引用</param>
        /// <param name="AVariableRegister">变量注册器</param>
        /// <returns>返回转换后的token</returns>
        public static string DoTransVariableToToken(TGSPRefVariableInfo ARefInfo, TGSPVariableRegister AVariableRegister) {
            // The literal token text "Null" is returned when the variable is not registered, when
            // a named record field does not exist, or when no branch below sets a value.
            string result = "Null";

            IGSPVariable aVariable = AVariableRegister.Find(ARefInfo.VarCode);
            if (aVariable == null) {
                result = "Null";
            } else if (!string.IsNullOrEmpty(ARefInfo.ExtCode)) {
                // A non-empty extension code names a field inside a record held as the variable's
                // interface value; the cast below throws InvalidCastException if that value is not
                // a TGSPRecord.
                BRITETIXDebug.Assert(aVariable.DataType == TGEPBaseDataType.bdtInterface, "");
                IGSPField field = ((TGSPRecord)aVariable.Value.AsInterface).FindField(ARefInfo.ExtCode);
                if (field == null) {
                    result = "Null";
                    return result;
                }
                switch (field.BaseDataType) {
                    case TGSPBaseDataType.bdtString:
                        // String values become single-quoted literals through QuotedStr.
                        result = GrandStrUtils.QuotedStr(field.AsString, '\'');
                        break;
                    case TGSPBaseDataType.bdtInteger:
                        result = field.AsInteger.ToString();
                        break;
                    case TGSPBaseDataType.bdtInt64:
                        // Int64 is handled only for record fields; a plain variable has no Int64
                        // case and keeps "Null".
                        result = field.AsInt64.ToString();
                        break;
                    case TGSPBaseDataType.bdtFloat:
                        // The invariant culture keeps '.' as the decimal separator, so 3.5 becomes
                        // "3.5" even under a culture that writes "3,5".
                        result = Convert.ToString(field.AsFloat, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case TGSPBaseDataType.bdtDatetime:
                        // The double is read as an OLE Automation date, so 0.5 is 1899-12-30
                        // 12:00; the formatted text is wrapped in double quotes rather than the
                        // single quotes used for strings.
                        result = '"' + GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(field.AsFloat)) + '"';
                        break;
                    case TGSPBaseDataType.bdtBoolean:
                        // bool.ToString yields "True" or "False".
                        result = field.AsBoolean.ToString();
                        break;
                    default: {
                            BRITETIXDebug.Assert(false, "");
                            break;
                        }
                }
            } else {
                // Interface values and database object or object array variables cannot be written
                // as a token and raise an exception.
                if (aVariable.Value.IsInterface)
                    throw new Exception("不支持的类型");
                // Both range checks depend on the numeric order of TGSPDataTypes; any member whose
                // value lies between the bounds is rejected as well.
                if ((aVariable.DataType >= TGSPDataTypes.gdModel && aVariable.DataType <= TGSPDataTypes.gdView) ||
                (aVariable.DataType >= TGSPDataTypes.gdDBs && aVariable.DataType <= TGSPDataTypes.gdRecords))
                    throw new Exception("不支持的类型");

                // This switch reads the base type of the stored value, not aVariable.DataType; a
                // type not listed falls to the default branch without an assertion and returns
                // "Null".
                switch (aVariable.Value.DataType) {
                    case TGEPBaseDataType.bdtString:
                        result = GrandStrUtils.QuotedStr(aVariable.Value.AsString, '\'');
                        break;
                    case TGEPBaseDataType.bdtInteger:
                        result = aVariable.Value.AsInteger.ToString();
                        break;
                    case TGEPBaseDataType.bdtFloat:
                        result = Convert.ToString(aVariable.Value.AsFloat, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case TGEPBaseDataType.bdtDatetime:
                        result = '"' + GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(aVariable.Value.AsFloat)) + '"';
                        break;
                    case TGEPBaseDataType.bdtBoolean:
                        result = aVariable.Value.AsBoolean.ToString();
                        break;
                    default: {
                            break;
                        }
                }
            }
            return result;
        }
    }

}
