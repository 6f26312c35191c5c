/*
 * Describes an append of records with two values: the record number at which the new records
 * begin, and the optimization kind. Both are set by the constructor and can be changed through the
 * setters.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 追加记录专用的优化类
    /// </summary>
    public class TGSPAppendRecordsOptimalInfo
    {
        /// <summary>
        /// 新纪录从第几个记录开始
        /// </summary>
        private int FNewRecordFromRecNo;
        /// <summary>
        /// 优化类型
        /// </summary>
        private TGSPAppendRecordsOptimalType FOptimalType;
        /// <summary>
        /// No range check is made. Any int is stored as given.
        /// </summary>
        public int NewRecordFromRecNo
        {
            get
            {
                return this.FNewRecordFromRecNo;
            }
            set
            {
                this.FNewRecordFromRecNo = value;
            }
        }
        /// <summary>
        /// Stored and returned unchanged. This class does not act on the value itself.
        /// </summary>
        public TGSPAppendRecordsOptimalType OptimalType
        {
            get
            {
                return this.FOptimalType;
            }
            set
            {
                this.FOptimalType = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// ANewRecordFromRecNo   : 新记录从第几个记录开始
        /// AOptimalType          : 优化所属的类型
        /// </summary>
        /// <param name="ANewRecordFromRecNo"></param>
        /// <param name="AOptimalType"></param>
        public TGSPAppendRecordsOptimalInfo(int ANewRecordFromRecNo, TGSPAppendRecordsOptimalType AOptimalType)
        {
            this.FNewRecordFromRecNo = ANewRecordFromRecNo;
            this.FOptimalType = AOptimalType;
        }
    }
}
