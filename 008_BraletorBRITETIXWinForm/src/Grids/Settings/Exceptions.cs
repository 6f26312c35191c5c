/*
 * Defines the exception types for invalid grid settings, grouped by what they point to.
 * GSPDBFieldSettingException and its subclasses carry a table index and a column. The grid-rule
 * exceptions carry a table index and a rule index. GSPDBTableSettingException carries only a table
 * index, and GSPDBColSettingException only a message. A handler can catch a base type to take a
 * whole family and read the indexes from it. The grid-rule branch derives from
 * GSPDBGridRuleInternalException, the type GSPDBGridRule.Compile throws, so one handler can take
 * both the located and the unlocated form.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    #region GSP数据库的配置错误
    /// <summary>
    /// 字典表字段设置错误
    /// </summary>
    public class GSPDBFieldSettingException : BRITETIXConfigurationException
    {
        /// <summary>
        /// Both indexes are set once by the constructor and exposed read-only. They are stored as
        /// given, with no range check, so a negative or out-of-range value reaches the handler
        /// unchanged.
        /// </summary>
        private int _col;
        private int _tableIndex;

        public int Col { get { return _col; } }
        public int TableIndex { get { return _tableIndex; } }

        /// <summary>
        /// The constructor takes the table index before the column, the reverse of the field
        /// declarations. Every subclass passes them through in this same order.
        /// </summary>
        public GSPDBFieldSettingException(string message, int tableIndex, int col)
            : base(message)
        {
            _tableIndex = tableIndex;
            _col = col;
        }
    }

    /// <summary>
    /// 字典配置错误
    /// </summary>
    public class GSPDBDisplayExprException : GSPDBFieldSettingException
    {
        public GSPDBDisplayExprException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 字段名错误
    /// </summary>
    public class GSPDBFieldNameException : GSPDBFieldSettingException
    {
        public GSPDBFieldNameException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 字典表的单元格外观规则设置错误
    /// </summary>
    public class GSPDBGridRuleException : GSPDBGridRuleInternalException
    {
        /// <summary>
        /// Read-only after construction; both constructor overloads set the same pair of indexes.
        /// </summary>
        private int _ruleIndex;
        private int _tableIndex;
        public int RuleIndex { get { return _ruleIndex; } }
        public int TableIndex { get { return _tableIndex; } }

        public GSPDBGridRuleException(string message, int tableIndex, int ruleIndex)
            : base(message)
        {
            _tableIndex = tableIndex;
            _ruleIndex = ruleIndex;
        }

        /// <summary>
        /// This overload keeps the caught exception as InnerException, for callers that wrap a
        /// lower-level error while adding the table and rule location.
        /// </summary>
        public GSPDBGridRuleException(string message, int tableIndex, int ruleIndex, Exception innerex)
            : base(message, innerex)
        {
            _tableIndex = tableIndex;
            _ruleIndex = ruleIndex;
        }
    }

    /// <summary>
    /// 字典表的单元格外观规则字段条件设置错误
    /// </summary>
    public class GSPDBGridRuleFieldConditionException : GSPDBGridRuleException
    {
        public GSPDBGridRuleFieldConditionException(string message, int tableIndex, int ruleIndex)
            : base(message, tableIndex, ruleIndex)
        {
        }
    }

    /// <summary>
    /// 单元格外观规则记录条件设置错误
    /// </summary>
    public class GSPDBGridRuleRecordConditionException : GSPDBGridRuleException
    {
        public GSPDBGridRuleRecordConditionException(string message, int tableIndex, int ruleIndex)
            : base(message, tableIndex, ruleIndex)
        {
        }
    }

    /// <summary>
    /// 表头表达式错误
    /// </summary>
    public class GSPDBHeaderRowExprException : GSPDBFieldSettingException
    {
        public GSPDBHeaderRowExprException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 保存字段错误
    /// </summary>
    public class GSPDBSaveFieldNameException : GSPDBFieldSettingException
    {
        public GSPDBSaveFieldNameException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 保存规则设置错误
    /// </summary>
    public class GSPDBSaveRuleException : GSPDBFieldSettingException
    {
        public GSPDBSaveRuleException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 字典表列设置错误
    /// </summary>
    public class GSPDBTableSettingException : BRITETIXConfigurationException
    {
        /// <summary>
        /// Carries only the table index, for errors that concern a table as a whole rather than one
        /// column of it.
        /// </summary>
        private int _tableIndex;

        public int TableIndex { get { return _tableIndex; } }

        public GSPDBTableSettingException(string message, int tableIndex)
            :
            base(message)
        {
            _tableIndex = tableIndex;
        }
    }

    /// <summary>
    /// 统计表达式错误
    /// </summary>
    public class GSPDBTotalRowExprException : GSPDBFieldSettingException
    {
        public GSPDBTotalRowExprException(string message, int tableIndex, int col)
            : base(message, tableIndex, col)
        {
        }
    }

    /// <summary>
    /// 字典表列设置错误
    /// </summary>
    public class GSPDBColSettingException : BRITETIXConfigurationException
    {
        /// <summary>
        /// Carries no index at all, so the message must hold any location the handler needs.
        /// </summary>
        public GSPDBColSettingException(string message)
            : base(message)
        {
        }
    }
    #endregion GSP数据库的配置错误
}
