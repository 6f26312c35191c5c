/*
 * Collects timing counters for opening table data, one TGSPOpenTickCountInfo per table plus a
 * running total. Entry 0 of the list holds the total, because the constructor and Clear both put
 * it there before any table entry. The Add methods add to the table's own entry and to entry 0.
 * GetInfo finds a table's entry through a dictionary from table to list position and appends a new
 * entry the first time a table is seen. The counts are plain ints in whatever unit the caller
 * passes; nothing here measures time.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 加载数据计时信息
    /// </summary>
    public class TGSPOpenTickCountInfo
    {
        /// <summary>
        /// Null in the total entry at index 0; set once for each per-table entry when GetInfo
        /// creates it.
        /// </summary>
        public TGSPTable Table; 

        /// <summary>
        /// 编译所用时间
        /// </summary>
        public int CompileTickCount;
        /// <summary>
        /// 加载数据所用时间
        /// </summary>
        public int LoadDataTickCount;
        /// <summary>
        /// 检查数据合法性所用时间
        /// </summary>
        public int CheckValidatyTickCount;
        /// <summary>
        /// 构建索引文件所用时间
        /// </summary>
        public int BuildIndexFileTickCount;
        /// <summary>
        /// 设置主记录时间
        /// </summary>
        public int SetMasterRecordTickCount;
        /// <summary>
        /// 构建数据计算器时间
        /// </summary>
        public int BuildExprParserTickCount;

        /// <summary>
        /// 计算字段加载耗时
        /// </summary>
        public int EvaluateFieldTickCount;
        /// <summary>
        /// 计算字段数量
        /// </summary>
        public int EvaluateFieldCount;
    }

    /// <summary>
    /// 加载数据计时信息列表
    /// </summary>
    public class TGSPOpenTickCountInfos
    {
        /// <summary>
        /// Maps each table to its position in FList; positions stay valid because entries are only
        /// appended, and Clear empties both together.
        /// </summary>
        private Dictionary<TGSPTable, int> FHash;
        private List<TGSPOpenTickCountInfo> FList;

        public int Count
        {
            get { return this.FList.Count; }
        }

        /// <summary>
        /// No range check: an index outside 0..Count-1 throws ArgumentOutOfRangeException from
        /// List. Count includes the total entry, so it is one more than the number of tables seen.
        /// </summary>
        public TGSPOpenTickCountInfo this[int AIndex]
        {
            get { return this.FList[AIndex]; }
        }

        //+ ----------------------------------------------------------------------
        // 累计计时信息
        // + ----------------------------------------------------------------------

        public void AddBuildExprParserTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.BuildExprParserTickCount += ATickCount;
            // Entry 0 is the total across tables, so the same ticks are added there. Example: 30
            // for table A then 20 for table B leaves A at 30, B at 20 and entry 0 at 50.
            this[0].BuildExprParserTickCount += ATickCount;
        }

        public void AddBuildIndexFileTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.BuildIndexFileTickCount += ATickCount;
            this[0].BuildIndexFileTickCount += ATickCount;
        }

        public void AddCheckValidatyTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.CheckValidatyTickCount += ATickCount;
            this[0].CheckValidatyTickCount += ATickCount;
        }

        public void AddCompileTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.CompileTickCount += ATickCount;
            this[0].CompileTickCount += ATickCount;
        }

        public void AddLoadDataTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.LoadDataTickCount += ATickCount;
            this[0].LoadDataTickCount += ATickCount;
        }

        public void AddSetMasterRecordTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.SetMasterRecordTickCount += ATickCount;
            this[0].SetMasterRecordTickCount += ATickCount;
        }

        //+----------------------------------------------------------------------
        // 其他操作
        //+----------------------------------------------------------------------

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            this.FHash.Clear();
            this.FList.Clear();
            // Re-adding the total keeps this[0] present for the Add methods, which would otherwise
            // fail on an empty list.
            this.FList.Add(new TGSPOpenTickCountInfo());
        }

        public TGSPOpenTickCountInfos()
        {
            this.FHash = new Dictionary<TGSPTable, int>();
            this.FList = new List<TGSPOpenTickCountInfo>();
            this.FList.Add(new TGSPOpenTickCountInfo()); // first for sum
        }

        public void AddEvaluateFieldTickCount(TGSPTable ATable, int ATickCount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.EvaluateFieldTickCount += ATickCount;
            // For a null table GetInfo returns this[0] itself; the check keeps the ticks from
            // being added to the total twice in that case.
            if (info != this[0])
            {
                this[0].EvaluateFieldTickCount += ATickCount;
            }
        }
        public void AddEvaluateFieldCount(TGSPTable ATable, int ACount)
        {
            TGSPOpenTickCountInfo info = this.GetInfo(ATable);
            info.EvaluateFieldCount += ACount;
            // Same guard as above, for the field count.
            if (info != this[0])
            {
                this[0].EvaluateFieldCount += ACount;
            }
        }

        private TGSPOpenTickCountInfo GetInfo(TGSPTable ATable)
        {
            TGSPOpenTickCountInfo result;
            // A null table maps to the total entry, so its counts land in entry 0 only.
            if (ATable == null)
            {
                result = this[0];
            }
            else
            {
                if (this.FHash.ContainsKey(ATable))
                {
                    // A table seen before returns its existing entry; no new entry is made.
                    return this[this.FHash[ATable]];
                }
                else
                {
                    result = new TGSPOpenTickCountInfo();
                    result.Table = ATable;

                    this.FList.Add(result);

                    // The new entry's position is Count - 1 after the append. Example: in a fresh
                    // instance the total sits at 0, the first table gets 1 and the second 2; the
                    // ContainsKey check above means this Add never meets a duplicate key.
                    FHash.Add(ATable, this.FList.Count - 1);
                }
            }
            return result;
        }
    }
}
