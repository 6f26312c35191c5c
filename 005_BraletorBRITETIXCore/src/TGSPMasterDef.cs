/*
 * Holds a master-detail link: a master name that defaults to an empty string and an aggregate flag
 * that defaults to false, each a direct get/set over its field.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 主从关系定义
    /// </summary>
    public class TGSPMasterDef
    {
        private string FMasterName = string.Empty;
        private bool FAggregate = false;
        /// <summary>
        /// 主表名
        /// </summary>
        public string MasterName
        {
            get { return FMasterName; }
            set { FMasterName = value; }
        }

        /// <summary>
        /// 是否是聚合关系，如果是，则主、从表的修改被锁定
        /// </summary>
        public bool Aggregate
        {
            get { return FAggregate; }
            set { FAggregate = value; }
        }
    }
}
