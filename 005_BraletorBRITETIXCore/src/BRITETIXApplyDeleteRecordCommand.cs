/*
 * Holds a list of record locators (database, table and record ID) and, when executed, resolves
 * each one against a model and removes all the resolved records with one batch call. A locator
 * that cannot be resolved is reported through the owning collection's DoExcept with code -103. The
 * ExecuteState that DoExcept sets then decides whether the run stops or the record is left out.
 * The locator list is serialized as an int count followed by each locator's own stream form.
 * Loading appends to the existing list rather than replacing it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 删除记录
    /// </summary>
    public class BRITETIXApplyDeleteRecordCommand : BRITETIXApplyUpdateCommand
    {
        /// <summary>
        /// 记录命令的表数据个数
        /// </summary>
        public int RecordInfoCount
        {
            get
            {
                int Result = FRecordInfos.Count;
                return Result;
            }
        }

        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// <param name="AIndex">数据的索引</param>
        /// <returns>返回指定位置的数据信息</returns>
        public BRITETIXRecordCommandInfo GetRecordInfos(int AIndex)
        {
            BRITETIXRecordCommandInfo Result = FRecordInfos[AIndex];
            return Result;
        }

        /// <summary>
        /// Filled by Add while the collection builds commands from a command log, or by
        /// LoadFromStream; the order here is the order records are added to the batch.
        /// </summary>
        private List<BRITETIXRecordCommandInfo> FRecordInfos = new List<BRITETIXRecordCommandInfo>();

        /// <summary>
        /// 返回命令的标识
        /// </summary>
        public override String Identity
        {
            get
            {
                String Result = "删除记录";
                for (int i = 0; i < FRecordInfos.Count; i++)
                {
                    // Each locator appends one bracketed group after the prefix, so a command for
                    // records 5 and 7 of one table yields the prefix followed by two groups,
                    // [db.table.5] and [db.table.7].
                    Result = Result + String.Format("[{0}.{1}.{2}]", FRecordInfos[i].DatabaseName, FRecordInfos[i].TableName, FRecordInfos[i].RecordID);
                }
                return Result;
            }
        }

        /// <summary>
        /// 记录命令的表数据
        /// </summary>
        public List<BRITETIXRecordCommandInfo> RecordInfos
        {
            get
            {
                // Returns the backing list itself, so changes made through it show up in
                // RecordInfoCount, Identity and SaveToStream.
                return FRecordInfos;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public BRITETIXApplyDeleteRecordCommand(BRITETIXApplyUpdateCommands AOwner) : base(AOwner)
        {

        }

        /// <summary>
        /// 返回命令的类型
        /// </summary>
        /// <returns>命令类型</returns>
        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType Result = BRITETIXApplyUpdateCommandType.auctDeleteRecord;
            return Result;
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="ARecordInfo">待添加的记录信息</param>
        public void Add(BRITETIXRecordCommandInfo ARecordInfo)
        {
            FRecordInfos.Add(ARecordInfo);
        }
        

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="AModel">待执行的模型</param>
        public override void Execute(IGSPModel AModel)
        {
            // Resolution runs before the try; an exception that GetRecordList throws with code
            // -103 passes out unchanged.
            IGSPRecordList RecordList = GetRecordList(AModel);
            try
            {
                // When every lookup failed and was ignored, the list is empty and no removal is
                // attempted.
                if (RecordList.Count > 0)
                {
                    try
                    {
                        AModel.BatchRemoveRecord(RecordList);
                    }
                    catch (Exception E)
                    {
                        // DoExcept sets ExecuteState; only gaesExcept rethrows, otherwise the
                        // failed batch is skipped and the command keeps the ignore state.
                        FOwner.DoExcept(this, AModel, E);
                        if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                        {
                            throw E;

                        }
                        
                    }
                }
            }
            finally
            {
                RecordList = null;
            }
        }

        /// <summary>
        /// 获取记录集
        /// </summary>
        /// <param name="AModel">获取记录的模型</param>
        /// <returns>返回批量操作的记录集</returns>
        private IGSPRecordList GetRecordList(IGSPModel AModel)
        {
            IGSPRecordList vResult = BRITETIXEngine.FInstance.CreateRecordList();
            for (int i = 0; i < FRecordInfos.Count; i++)
            {
                try
                {
                    IGSPRecord vRecord = FRecordInfos[i].GetRecord(AModel);
                    vResult.Add(vRecord);
                }
                catch (Exception E)
                {

                    // Code -103 is below -100, so with an Except handler the default is to ignore
                    // and the unresolved record is just left out of the batch; with no handler the
                    // state becomes gaesExcept and this throws.
                    FOwner.DoExcept(this, AModel, E, -103);
                    if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                    {
                        throw new BRITETIXException(E.Message, -103, E);
                    }
                }
            }
            return vResult;
        }

        /// <summary>
        /// 从流中加载
        /// </summary>
        /// <param name="AStream">输入流</param>
        public override void LoadFromStream(Stream AStream)
        {
            int i;
            int vRecordCount = 0;
            // The leading count says how many locators follow; each one reads its own fields from
            // the current stream position.
            BRITETIXHelper.ReadIntFromStream(AStream, ref vRecordCount);
            for (i = 0; i < vRecordCount; i++)
            {
                BRITETIXRecordCommandInfo vInfo = new BRITETIXRecordCommandInfo();
                vInfo.LoadFromStream((AStream));
                FRecordInfos.Add(vInfo);
            }
        }


        /// <summary>
        /// 保存到流中
        /// </summary>
        /// <param name="AStream">输出流</param>
        public override void SaveToStream(Stream AStream)
        {
            // Must write in the same order LoadFromStream reads: the count first, then each
            // locator.
            BRITETIXHelper.WriteIntToStream(AStream, FRecordInfos.Count);
            for (int i = 0; i < FRecordInfos.Count; i++)
            {
                RecordInfos[i].SaveToStream(AStream);
            }
        }
    }
}
