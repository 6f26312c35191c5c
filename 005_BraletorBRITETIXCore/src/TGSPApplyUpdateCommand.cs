using System;
using Braletor.Common.IO;
using Braletor.BRITETIX.Graph;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 增量提交同步事件参数类
    /// </summary>
    public class GSPAUCEventArgs : EventArgs
    {
        /// <summary>
        /// Error codes match the CEAUC constants defined on BRITETIXApplyUpdateCommand.
        /// </summary>
        public GSPAUCExceptResult Result { get; set; }//同步结果
        public int ErrorCode { get; set; }//错误代码
        public string ErrorMessage { get; set; }//错误内容
    }
    /// <summary>
    /// 增量执行时返回的参数
    /// </summary>
    public class BRITETIXExecuteEventArgs : EventArgs
    {
        /// <summary>
        /// 增量执行状态
        /// </summary>
        public GSPAUCExecuteState State { get; set; }
        /// <summary>
        /// 当前索引
        /// </summary>
        public int Index { get; set; }
    }
    /// <summary>
    /// 修改基类
    /// </summary>
    public abstract class BRITETIXApplyUpdateCommand
    {
        //错误代码
        public const int CEAUCBaseErrorCode = -100;
        //同步应用到的服务器端不存在要操作的数据库
        public const int CEAUCDatabaseNotExist = -101;
        //数据库中不存在要操作的表
        public const int CEAUCTableNotExist = -102;
        //表不存在要操作的记录
        public const int CEAUCRecordNotExist = -103;
        //表不存在要操作的字段
        public const int CEAUCFieldNotExist = -104;
        //字段原值不相等
        public const int CEAUCFieldOldVal = -105;

        //数据库名称非法错误信息
        public const string SInvalidDatabaseName = "数据库名[{0}]非法";
        //表名称非法错误信息
        public const string SInvalidTableName = "表名[{0}]非法";
        //字段名称非法错误信息
        public const string SInvalidFieldName = "字段名[{0}]非法";
        //记录ID非法错误信息
        public const string SInvalidRecordID = "记录ID[{0}]非法";
        //嵌套表名非法错误信息
        public const string SInvalidNestedTableName = "嵌套表名[{0}]非法";
        //嵌套表记录ID非法
        public const string SInvalidRecordIDInTableName = "嵌套表名[{0}]中包含的记录ID[{1}]非法";
        //嵌套表中的字段名非法
        public const string SInvalidFieldNameInTableName = "嵌套表名[{0}]中包含的字段名[{1}]非法";
        //字段旧值不匹配
        public const string SInvalidFieldOldVal = "字段[{0}]旧值不等:当前值{{1}},命令旧值{{2}}";
        /// <summary>
        /// 命令类型
        /// </summary>
        /// <returns>返回命令类型</returns>
        public abstract BRITETIXApplyUpdateCommandType ActionType();
        /// <summary>
        /// Identity是操作职的唯一主键，当组合修改命令中存在主键命令时返回该命令作为组合命令的唯一主键，如果不存在则返回一个empty的字符串。
        /// </summary>
        public virtual string Identity
        {
            get
            {
                // Commands that are not key commands leave the Identity as an empty string, which
                // marks that a combined command has no identifying key.
                string result = string.Empty;
                return result;
            }
        }
        /// <summary>
        /// 命令所属的集合
        /// </summary>
        protected BRITETIXApplyUpdateCommands FOwner;
        private bool FEnabled;
        public bool Enabled
        {
            get { return FEnabled; }
            set { FEnabled = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="AOwner"></param>
        public BRITETIXApplyUpdateCommand(BRITETIXApplyUpdateCommands AOwner)
        {
            FOwner = AOwner;
            // New commands start enabled.
            FEnabled = true;
        }
        /// <summary>
        /// 执行修改命令
        /// </summary>
        /// <param name="AModel"></param>
        public abstract void Execute(IGSPModel AModel);
        /// <summary>
        /// 从流中加载命令
        /// </summary>
        /// <param name="AStream"></param>
        public abstract void LoadFromStream(Stream AStream);
        /// <summary>
        /// 保存命令到流中
        /// </summary>
        /// <param name="AStream"></param>
        public abstract void SaveToStream(Stream AStream);

        private GSPAUCExecuteState FExecuteState;
        /// <summary>
        /// 增量执行状态
        /// </summary>
        public GSPAUCExecuteState ExecuteState
        {
            get
            {
                return FExecuteState;
            }
            // Only code in this assembly can change the execution state; callers outside it can
            // only read it.
            internal set
            {
                FExecuteState = value;
            }
        }
    }
}
