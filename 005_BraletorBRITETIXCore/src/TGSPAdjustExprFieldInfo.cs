/*
 * Holds one field's expression change: where the record is (through the owned record command
 * info), the field's name, and the expression text before and after the change. The collection
 * class fills these in Add or LoadFromStream and reads them back when it applies or reverts the
 * change.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 调整公式所需记录的先关信息
    /// </summary>
    public class TGSPAdjustExprFieldInfo
    {
        /// <summary>
        /// 字段名
        /// </summary>
        private string FFieldName = string.Empty;
        /// <summary>
        /// 公式
        /// </summary>
        private string FOldExpr = string.Empty;
        /// <summary>
        /// Expression applied on execute, while OldExpr is the one restored on undo. Both start as
        /// empty strings rather than null.
        /// </summary>
        private string FNewExpr = string.Empty;
        /// <summary>
        /// 定义对象
        /// </summary>
        private TGSPRecordCommandInfo FRecordCommandInfo;

        /// <summary>
        /// 默认的构造函数，实列化类
        /// </summary>
        public TGSPAdjustExprFieldInfo()
        {
            // Created here, so RecordCommandInfo is never null. Callers set its database, table
            // and record id through the getter, because the property has no setter.
            this.FRecordCommandInfo = new TGSPRecordCommandInfo();
        }

        /// <summary>
        /// 获取记录的定义信息
        /// </summary>
        public TGSPRecordCommandInfo RecordCommandInfo
        {
            get
            {
                return this.FRecordCommandInfo;
            }
        }
        /// <summary>
        /// 获取及设置字段的名字
        /// </summary>
        public string FieldName
        {
            get
            {
                return this.FFieldName;
            }
            set
            {
                this.FFieldName = value;
            }
        }

        /// <summary>
        /// 获取与设置数据的旧的表达式的定义
        /// </summary>
        public string OldExpr
        {
            get
            {
                return this.FOldExpr;
            }
            set
            {
                this.FOldExpr = value;
            }
        }
        /// <summary>
        /// 获取及设置新的数据的表达式的定义
        /// </summary>
        public string NewExpr
        {
            get
            {
                return this.FNewExpr;
            }
            set
            {
                this.FNewExpr = value;
            }
        }
    }
}
