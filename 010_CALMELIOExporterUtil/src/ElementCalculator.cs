/*
 * Evaluates expressions with the GEP engine through one shared instance that answers the engine's
 * variable type and value queries. Callers set the variables and types with SetExpressionData
 * first, then call Evaluator. The engine asks OnQueryVarDataType for each variable, which also
 * records the name in s_listVar, and then asks OnQueryVarValue, which converts the value to the
 * type chosen earlier. A variable missing from the supplied dictionaries falls back to the
 * elevation of the selected level with that name.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Braletor.GEP.Core;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 构件表达式计算器（单例）：在 GEP 引擎上计算规则条件和属性表达式。
    /// 变量值由 SetExpressionData 给出（长度为毫米）；变量名若是所选楼层的名称，取该楼层的标高（毫米）。
    /// </summary>
    public class ElementCalculator : IGEPQueryVarDataTypeEvent, IGEPQueryVarValueEvent
    {
        /// <summary>
        /// Millimetres per foot, used to convert a Revit level elevation from feet.
        /// </summary>
        private const double FT2MM = 304.8;

        private static readonly ElementCalculator s_pThis = new ElementCalculator();

        /// <summary>
        /// 本次导出所选的楼层
        /// </summary>
        public static List<Level> s_levels = new List<Level>();

        /// <summary>
        /// 计算过的表达式所引用的变量名
        /// </summary>
        public static List<string> s_listVar = new List<string>();

        private Dictionary<string, object> m_variables = new Dictionary<string, object>();
        private Dictionary<string, byte> m_types = new Dictionary<string, byte>();

        /// <summary>
        /// 设置变量值和变量类型（GEP 类型码 10 整数, 11 浮点, 12 字符串, 13 布尔）；类型为 null 时按值推断
        /// </summary>
        public static void SetExpressionData(Dictionary<string, object> variables, Dictionary<string, byte> types)
        {
            // Null dictionaries are replaced with empty ones, so the query callbacks never look up
            // a null map.
            s_pThis.m_variables = variables ?? new Dictionary<string, object>();
            s_pThis.m_types = types ?? new Dictionary<string, byte>();
        }

        /// <summary>
        /// 计算表达式。valueType 为结果的 GEP 类型码（0 不转换）；unitType 1/2/3 把毫米结果换算为 m/m2/m3
        /// </summary>
        public static object Evaluator(string expr, ulong valueType, int unitType)
        {
            IGEPParser parser = TGEPEngineSvr.GEPEngine().CreateParser();
            parser.SetExpression(expr, s_pThis);
            parser.OnQueryVarValue = s_pThis;
            parser.Evaluate(null);
            object result = parser.Result.AsVariant;

            // Only numeric results are scaled: unitType is the power of 1000 to divide by, so
            // 2500000 (mm2) with unitType 2 gives 2.5. Strings and booleans pass through
            // unchanged.
            if (unitType > 0 && (result is double || result is int || result is long))
            {
                result = Convert.ToDouble(result) / Math.Pow(1000.0, unitType);
            }
            // The type conversion runs after scaling, so 1500 with unitType 1 becomes 1.5 and
            // valueType 10 then rounds it to 2 with Convert.ToInt32.
            switch (valueType)
            {
                case 10:
                    return Convert.ToInt32(result);
                case 11:
                    return Convert.ToDouble(result);
                case 12:
                    return Convert.ToString(result);
                case 13:
                    return Convert.ToBoolean(result);
                default:
                    return result;
            }
        }

        /// <summary>
        /// Null and any type not listed fall through to the string code 12, and long is treated as
        /// floating point.
        /// </summary>
        private static byte DataTypeOf(object value)
        {
            if (value is int || value is short || value is byte)
                return 10;
            if (value is double || value is float || value is long || value is decimal)
                return 11;
            if (value is bool)
                return 13;
            return 12;
        }

        private Level FindLevel(string name)
        {
            return s_levels.Find(level => level != null && level.Name == name);
        }

        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo)
        {
            string name = ANode.VarCode;
            // The name is added only once, and this class never clears the list, so names collect
            // across evaluations.
            if (!s_listVar.Contains(name))
                s_listVar.Add(name);

            // The order of precedence is an explicit type, then a type inferred from the value,
            // then floating point for a matching level name; otherwise the code stays 0.
            ADataType = 0;
            if (m_types.ContainsKey(name))
                ADataType = m_types[name];
            else if (m_variables.ContainsKey(name))
                ADataType = DataTypeOf(m_variables[name]);
            else if (FindLevel(name) != null)
                ADataType = 11;
        }

        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
        {
            string name = ANode.VarCode;
            object value = null;
            // A supplied variable wins over a level of the same name, and a level's elevation is
            // converted from feet: 10 ft gives 3048.
            if (m_variables.ContainsKey(name))
                value = m_variables[name];
            else if (FindLevel(name) != null)
                value = FindLevel(name).Elevation * FT2MM;

            // A missing value becomes 0, false or an empty string according to the type chosen
            // earlier, rather than raising an error.
            switch (ANode.DataType)
            {
                case 10:
                    ANode.AsInteger = value == null ? 0 : Convert.ToInt32(value);
                    break;
                case 11:
                    ANode.AsFloat = value == null ? 0 : Convert.ToDouble(value);
                    break;
                case 13:
                    ANode.AsBoolean = value != null && Convert.ToBoolean(value);
                    break;
                default:
                    ANode.AsString = value == null ? "" : value.ToString();
                    break;
            }
        }
    }
}
