/*
 * Keeps a doubly linked order over a table's record numbers, built as 0 to n-1 at construction, so
 * deleted records can be skipped by following the next links.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// 记录链类
    /// </summary>
    public class TGSPRecordLink
    {
        private List<int> FPrevRecNos = new List<int>();
        private List<int> FNextRecNos = new List<int>();

        public TGSPRecordLink(TGSPTable ATable)
        {
            // For 3 records, prev is -1, 0, 1 and next is 1, 2, -1, where -1 marks either end. An
            // empty table gives empty lists.
            if (ATable.RecordCount != 0)
            {
                for (int i = 0; i < ATable.RecordCount; i++)
                {
                    this.FPrevRecNos.Add(i - 1);
                    this.FNextRecNos.Add(i + 1);
                }
                this.FNextRecNos[ATable.RecordCount - 1] = -1;
            }
        }
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="ARecNo"></param>
        public void DeleteRecord(int ARecNo)
        {
            // Unlinks ARecNo by joining its neighbours. Its own entries are left unchanged, so
            // NextRecNo on a deleted number still returns its old successor.
            int num = this.FPrevRecNos[ARecNo];
            int num2 = this.FNextRecNos[ARecNo];
            if (num2 != -1)
            {
                this.FPrevRecNos[num2] = num;
            }
            if (num != -1)
            {
                this.FNextRecNos[num] = num2;
            }
        }

        /// <summary>
        /// 下一条记录
        /// </summary>
        /// <param name="ARecNo"></param>
        /// <returns></returns>
        public int NextRecNo(int ARecNo)
        {
            return this.FNextRecNos[ARecNo];
        }
    }
}
