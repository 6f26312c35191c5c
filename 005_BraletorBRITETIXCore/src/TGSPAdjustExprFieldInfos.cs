/*
 * Collects expression changes for record fields and applies or reverts them as one batch. Add or
 * LoadFromStream fills the list. Execute writes each NewExpr and UnExecute writes each OldExpr,
 * both in two passes: first every listed field's expression is blanked, then the target
 * expressions are set, so no field receives its final text while another listed field still holds
 * its earlier one. The model paths wrap both passes in BeginPauseCommand/EndPauseCommand. The
 * table path does so only by handing non-temp tables to the model path. SaveToStream and
 * LoadFromStream share one field order.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// 调整公式所需要用到的辅助类
    /// </summary>
    public class TGSPAdjustExprFieldInfos
    {
        /// <summary>
        /// Items kept in insertion or stream order. Both execute passes and the stream writer walk
        /// them by index in this order.
        /// </summary>
        private List<TGSPAdjustExprFieldInfo> FList;

        /// <summary>
        /// 字段总数
        /// </summary>
        public int Count
        {
            get
            {
                return this.FList.Count;
            }
        }
        /// <summary>
        /// 获取对应下标的字段信息对象
        /// </summary>
        /// <param name="AIndex"></param>
        /// <returns></returns>
        public TGSPAdjustExprFieldInfo this[int AIndex]
        {
            get
            {
                // The valid range is 0 to Count-1.
                BRITETIXDebug.Assert((AIndex >= 0) && (AIndex < this.Count), "");
                return this.FList[AIndex];
            }
        }
        /// <summary>
        /// 构造函数，构造类
        /// </summary>
        public TGSPAdjustExprFieldInfos()
        {
            this.FList = new List<TGSPAdjustExprFieldInfo>();
        }

        /// <summary>
        /// 新增字段的表达式
        /// ADatabaseName : 新增字段所在的数据集名称
        /// ATableName    : 新增字段所在的表名
        /// AFieldName    : 新增字段名 
        /// ARecordID     : 新增字段所在记录的RecID
        /// AOldExpr      : 字段原表达式
        /// ANewExpr      : 字段新表达式
        /// </summary>
        /// <param name="ADatabaseName">数据库的名称</param>
        /// <param name="ATableName">表名称</param>
        /// <param name="AFieldName">字段名称</param>
        /// <param name="ARecordID">记录id</param>
        /// <param name="AOldExpr">旧的表达式</param>
        /// <param name="ANewExpr">新的表达式</param>
        public void Add(string ADatabaseName, string ATableName, string AFieldName,
            int ARecordID, string AOldExpr, string ANewExpr)
        {
            // Each call appends a new entry, even for a field already listed. Duplicates are not
            // merged, so the same field is blanked and set twice, and the later entry's expression
            // wins in the second pass.
            TGSPAdjustExprFieldInfo item = new TGSPAdjustExprFieldInfo();
            item.RecordCommandInfo.DatabaseName = ADatabaseName;
            item.RecordCommandInfo.TableName = ATableName;
            item.RecordCommandInfo.RecordID = ARecordID;
            item.FieldName = AFieldName;
            item.OldExpr = AOldExpr;
            item.NewExpr = ANewExpr;
            this.FList.Add(item);
        }

        /// <summary>
        /// 执行，模型，先清空，然后重新调整公式
        /// </summary>
        /// <param name="AModel">模型对象</param>
        public void Execute(TGSPModel AModel)
        {
            // An empty list returns before the null check and before pausing commands, so calling
            // with no items and a null model does nothing.
            if (this.FList.Count == 0)
                return;

            BRITETIXDebug.Assert(AModel != null, "");

            // The pause is released in finally even when a lookup or assignment throws midway. In
            // that case some fields may already have been blanked.
            AModel.BeginPauseCommand();
            try
            {
                IGSPField field;
                // First pass: every listed field is blanked before any new expression is set.
                for (int i = 0; i < this.Count; i++)
                {
                    field = GetField(AModel, this[i]);
                    ModelIntf2Obj.ImplObjOf(field).DoSetExpression("");
                }

                // Second pass: each record and field is looked up again rather than reused from
                // the first pass.
                for (int i = 0; i < this.Count; i++)
                {
                    field = GetField(AModel, this[i]);
                    ModelIntf2Obj.ImplObjOf(field).DoSetExpression(this[i].NewExpr);
                }
            }
            finally
            {
                AModel.EndPauseCommand();
            }
        }

        /// <summary>
        /// 执行：新表方式的，先清空，然后重新调整公式
        /// </summary>
        /// <param name="ATable">临时表，新表模式的表</param>
        public void Execute(TGSPTable ATable)
        {
            if (this.FList.Count == 0)
                return;

            BRITETIXDebug.Assert(ATable != null, "");

            // Only temp tables are handled directly here, and without pausing commands. Any other
            // table kind is sent to the model path, which pauses commands.
            if (ATable.TableKind != TGSPTableKind.tkTempTable)
            {
                this.Execute(ATable.Model);
                return;
            }

            IGSPField field;
            for (int i = 0; i < this.Count; i++)
            {
                field = GetField(ATable, this[i]);
                ModelIntf2Obj.ImplObjOf(field).DoSetExpression("");
            }

            for (int i = 0; i < this.Count; i++)
            {
                field = GetField(ATable, this[i]);
                ModelIntf2Obj.ImplObjOf(field).DoSetExpression(this[i].NewExpr);
            }
        }

        /// <summary>
        /// 根据指定下标获取字段信息用来调用表达式
        /// </summary>
        /// <param name="AModel"></param>
        /// <param name="AItem"></param>
        /// <returns></returns>
        private IGSPField GetField(TGSPModel AModel, TGSPAdjustExprFieldInfo AItem)
        {
            // Resolves the record from the item's record command info against the model, then
            // picks the field by the stored name.
            IGSPField field;
            TGSPRecord record = AItem.RecordCommandInfo.GetRecord(AModel);
            BRITETIXDebug.Assert(record != null, "");
            field = record.FieldByName(AItem.FieldName);
            return field;
        }
        /// <summary>
        /// 根据指定下标获取字段信息用来调用表达式
        /// </summary>
        /// <param name="ATable"></param>
        /// <param name="AItem"></param>
        /// <returns></returns>
        private IGSPField GetField(TGSPTable ATable, TGSPAdjustExprFieldInfo AItem)
        {
            // Same lookup as the model overload, but the record is resolved against the given
            // table.
            IGSPField field;
            TGSPRecord record = AItem.RecordCommandInfo.GetRecord(ATable);
            BRITETIXDebug.Assert(record != null, "");
            field = record.FieldByName(AItem.FieldName);
            return field;
        }

        /// <summary>
        /// 从流中读取调整公式所需要的信息
        /// </summary>
        /// <param name="AStream"></param>
        public void LoadFromStream(Stream AStream)
        {
            int i;
            int num = 0;
            // Layout: an int count, then for each item the record command info, the field name as
            // a short string, and the old and new expressions as memos. This must match
            // SaveToStream field for field.
            BRITETIXHelper.ReadIntFromStream(AStream, ref num);
            // Existing items are discarded only after the count has been read, so loading replaces
            // the list rather than appending to it.
            this.FList.Clear();
            for (i = 0; i < num; i++)
            {
                TGSPAdjustExprFieldInfo item = new TGSPAdjustExprFieldInfo();
                item.RecordCommandInfo.LoadFromStream(AStream);
                item.FieldName = BRITETIXHelper.ReadStrFromStream(AStream);
                item.OldExpr = BRITETIXHelper.ReadMemoFromStream(AStream);
                item.NewExpr = BRITETIXHelper.ReadMemoFromStream(AStream);
                this.FList.Add(item);
            }
        }
        /// <summary>
        /// 写到流中
        /// </summary>
        /// <param name="AStream"></param>
        public void SaveToStream(Stream AStream)
        {
            BRITETIXHelper.WriteIntToStream(AStream, this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].RecordCommandInfo.SaveToStream(AStream);
                // The field name uses the short-string form, while both expressions use the memo
                // form.
                BRITETIXHelper.WriteShortStringToStream(AStream, this[i].FieldName);
                BRITETIXHelper.WriteMemoToStream(AStream, this[i].OldExpr);
                BRITETIXHelper.WriteMemoToStream(AStream, this[i].NewExpr);
            }
        }
        /// <summary>
        /// 撤销执行
        /// </summary>
        /// <param name="AModel"></param>
        public void UnExecute(TGSPModel AModel)
        {
            // Mirror of Execute(TGSPModel) that restores OldExpr instead of NewExpr. It has the
            // same early return, the same pause pairing and the same two passes.
            if (this.FList.Count == 0)
                return;

            BRITETIXDebug.Assert(AModel != null, "");
            AModel.BeginPauseCommand();
            try
            {
                IGSPField field;
                for (int i = 0; i < this.Count; i++)
                {
                    field = GetField(AModel, this[i]);
                    ModelIntf2Obj.ImplObjOf(field).DoSetExpression("");
                }

                for (int i = 0; i < this.Count; i++)
                {
                    field = GetField(AModel, this[i]);
                    // Puts back the expression each field had before the change.
                    ModelIntf2Obj.ImplObjOf(field).DoSetExpression(this[i].OldExpr);
                }
            }
            finally
            {
                AModel.EndPauseCommand();
            }
        }
    }
}
