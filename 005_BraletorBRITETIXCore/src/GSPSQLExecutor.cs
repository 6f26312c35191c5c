/*
 * Copies table-level settings from a key/value property list onto a table's schema, and holds
 * message templates for statement errors. Each known key is looked up by name on its own, so the
 * list may carry any subset of keys in any order. A missing key leaves the schema's current value
 * as it was, and keys not listed here are ignored.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.BRITETIX;
    using Braletor.BRITETIX.Core;
    using System;

    public class GSPSQLExecutor
    {
        /// <summary>
        /// Message templates; three of the four carry a {0} placeholder for the name being
        /// reported.
        /// </summary>
        public const string rsVarNotDefined = "变量@{0}不存在";
        public const string rsInvalidForInExpr = "For语句的In表达式不支持";
        public const string rsInvalidForVar = "For语句不支持变量[{0}]";
        public const string rsVarDataTypeNotMatch = "变量@{0}和赋值语句数据类型不匹配";

        public static void SetTablePropDefs(TGSPTable ATable, BRITETIXKeyValueItems ATablePropDefs)
        {
            TGSPKeyValueItem item = ATablePropDefs.Find("AliasName");
            if (item != null)
            {
                ATable.TableSchema.AliasName = item.Value;
            }
            item = ATablePropDefs.Find("DisplayName");
            if (item != null)
            {
                ATable.TableSchema.DisplayName = item.Value;
            }
            item = ATablePropDefs.Find("Catalog");
            if (item != null)
            {
                ATable.TableSchema.Catalog = item.Value;
            }
            item = ATablePropDefs.Find("ExtData");
            if (item != null)
            {
                ATable.TableSchema.ExtData = item.Value;
            }
            item = ATablePropDefs.Find("PrimaryKeyMinVal");
            if (item != null)
            {
                // Text such as "100" gives 100. Text that is not an integer throws
                // FormatException; keys handled above are then already applied and keys below are
                // not.
                ATable.TableSchema.PrimaryKeyMinVal = Convert.ToInt32(item.Value);
            }
            item = ATablePropDefs.Find("CommandEnable");
            if (item != null)
            {
                // Text such as "true" or "False" parses without regard to case. Text such as "yes"
                // or "1" throws FormatException.
                ATable.TableSchema.CommandEnable = Convert.ToBoolean(item.Value);
            }
            item = ATablePropDefs.Find("RowRefEnable");
            if (item != null)
            {
                ATable.TableSchema.RowRefEnable = Convert.ToBoolean(item.Value);
            }
            item = ATablePropDefs.Find("KeyValueMacroFriendTableNames");
            if (item != null)
            {
                ATable.TableSchema.KeyValueMacroFriendTableNames = item.Value;
            }
        }
    }
}
