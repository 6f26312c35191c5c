/*
 * Holds every record sharing one index key, all from one table, in ascending RecNo order.
 * AddRecord appends directly when the RecNo exceeds the last one and otherwise inserts where
 * BinSearch points. RemoveRecord locates its target the same way.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    #region Class TGSPSameKeyRecords

    public class TGSPSameKeyRecords : TGSPRecordList
    {
        public void AddRecord(TGSPRecord ARecord)
        {
            if (this.Count == 0)
            {
                this.Add(ARecord);
                return;
            }
            #region 基本检测
            BRITETIXDebug.Assert(ARecord.Table == this[0].Table, "同键值记录包含了不同表的记录");
            #endregion

            #region 快速检测
            if (ARecord.RecNo > this[this.Count - 1].RecNo)
            {
                Add(ARecord);
                return;
            }
            #endregion
            Int32 AIndex;
            if (this.BinSearch(ARecord, out AIndex))
            {
                BRITETIXDebug.Assert(false, "同键索引记录中已经存在当前有效记录");
            }
            this.Insert(AIndex, (IGSPRecord)ARecord);
        }

        /// <summary>
        /// Binary search by RecNo. On a hit AIndex is the match; otherwise it is the insertion
        /// point. Example: with RecNos 2, 5, 9, a search for 7 gives 2 and for 10 gives 3. An empty
        /// list or another table's record returns false with -1.
        /// </summary>
        public Boolean BinSearch(TGSPRecord ARecord, out Int32 AIndex)
        {
            AIndex = -1;
            if (this.Count == 0)
            {
                return false;
            }
            if (this[0].Table != ARecord.Table)
            {
                return false;
            }
            Int32 l = 0;
            Int32 u = this.Count - 1;
            AIndex = u;
            Int32 ARecordRecNo = ARecord.RecNo;
            while (l <= u)
            {
                AIndex = (l + u) / 2;
                if (this[AIndex].RecNo < ARecordRecNo)
                {
                    l = AIndex + 1;
                }
                else if (this[AIndex].RecNo > ARecordRecNo)
                {
                    u = AIndex - 1;
                }
                else
                {
                    return true;
                }
            }
            // The loop can stop one below the insertion point, so the index is moved up when the
            // last probe is still smaller.
            if (this[AIndex].RecNo < ARecordRecNo)
            {
                AIndex = AIndex + 1;
            }
            return false;
        }

        public void RemoveRecord(TGSPRecord ARecord)
        {
            Int32 AIndex;
            if (!this.BinSearch(ARecord, out AIndex))
            {
                BRITETIXDebug.Assert(false, "当前记录不存在");
            }
            this.RemoveAt(AIndex);
        }
    }

    #endregion
}
