/*
 * Groups three lists of pending changes: updated fields, inserted or appended records, and deleted
 * records. The lists are created once and exposed through read-only properties, so callers fill
 * them in place and Clear empties all three together.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 修改缓冲区
    /// </summary>
    public unsafe class TGSPModifyBuffer
    {
        private TGSPFieldObjectList FUpdateFields;
        private TGSPRecordList FInsertRecords;
        private TGSPRecordList FDeleteRecords;
        /// <summary>
        /// 构造函数，构造缓冲区
        /// </summary>
        public TGSPModifyBuffer()
        {
            // The lists are never replaced after construction, so references taken from the
            // properties stay valid across Clear.
            FUpdateFields = new TGSPFieldObjectList();
            FInsertRecords = new TGSPRecordList();
            FDeleteRecords = new TGSPRecordList();
        }

        /// <summary>
        /// 提供字段更新缓冲区
        /// </summary>
        public TGSPFieldObjectList UpdateFields
        {
            get
            {
                return FUpdateFields;
            }
        }
        /// <summary>
        /// 提供插入/追加记录缓冲区
        /// </summary>
        public TGSPRecordList InsertRecords
        {
            get
            {
                return FInsertRecords;
            }
        }
        /// <summary>
        /// 提供提供删除记录缓冲区
        /// </summary>
        public TGSPRecordList DeleteRecords
        {
            get
            {
                return FDeleteRecords;
            }
        }

        /// <summary>
        /// 清除所有的修改缓冲区
        /// </summary>
        public void Clear()
        {
            FUpdateFields.Clear();
            FInsertRecords.Clear();
            FDeleteRecords.Clear();
        }
    }
}
