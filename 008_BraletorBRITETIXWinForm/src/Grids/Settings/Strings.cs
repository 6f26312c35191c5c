/*
 * Keeps the grid settings' message texts as compile-time constants: three alias the model reader's
 * XML messages, and the rest are format strings whose numbered placeholders are filled in when a
 * message is built.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// Messages of the grid settings. The XML ones are the model reader's (BRITETIXModelXMLBuilder).
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// As a const, the text is copied into each assembly that compiles against it, so a changed
        /// BRITETIXModelXMLBuilder value reaches users of this constant only after they are
        /// rebuilt.
        /// </summary>
        public const string SNeedXMLNode = BRITETIXModelXMLBuilder.SNeedXMLNode;
        public const string SInvalidXMLNode = BRITETIXModelXMLBuilder.SInvalidXMLNode;
        public const string SFileNotExist = BRITETIXModelXMLBuilder.SFileNotExist;
        /// <summary>
        /// Takes no format arguments, like SNotExistVisibleCol.
        /// </summary>
        public const string SNeedRunState = "只有在运行状态下才能执行当前操作";
        public const string SNotExistVisibleCol = "表格中没有可见列";
        public const string SInvalidCode = "变量代码[{0}]非法";
        // {0} table, {1} display expression or save rule
        public const string SInvalidFieldNameMark = "表[{0}]的字段设置[{1}]中的字段名标记非法";
        public const string SInvalidDisplayExpr = "表[{0}]的显示表达式[{1}]非法";
        public const string SInvalidSaveRule = "表[{0}]的保存规则[{1}]非法";
        /// <summary>
        /// Takes the same two arguments as SInvalidSaveRule, {0} the table and {1} the save rule.
        /// </summary>
        public const string SInvalidFieldName = "表[{0}]的保存规则[{1}]中的字段名非法";
        public const string SInvalidSaveFieldName = "表[{0}]的保存规则[{1}]中的保存字段名非法";
        // {0} table, {1} rule name
        public const string SInvalidRule = "表[{0}]的规则[{1}]非法";
        // {0} table, {1} rule name, {2} condition
        public const string SInvalidRuleFieldCondition = "表[{0}]的规则[{1}]的字段条件[{2}]非法";
        public const string SInvalidRuleFieldConditionDataType = "表[{0}]的规则[{1}]的字段条件[{2}]不是布尔表达式";
        public const string SInvalidRuleRecordCondition = "表[{0}]的规则[{1}]的记录条件[{2}]非法";
        public const string SInvalidRuleRecordConditionDataType = "表[{0}]的规则[{1}]的记录条件[{2}]不是布尔表达式";
    }
}
