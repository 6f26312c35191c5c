using System;
using System.IO;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Braletor.Common.IO;
using Braletor.BRITETIX.WinForm.Actions.Transfer;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
using Braletor.BRITETIX.WinForm.Actions.Operators;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class TGSPClipbrdExecuter
    {
        public const string CClipBrdFormat = "BRITETIX_{0}_{1}";						//格式化字符串

        private IGSPTable _curTransferTable;
        private int _curInsertIndex;
        private BRITETIXClipbrdRule _curClipbrdRule;                                 //复制粘贴过程中的Rule
        private IGSPTable _curPasteTable;
        private DataTransfer _dataTransfer;

        private IGSPView iBRITETIXView;
        public event TGSPQueryClipbrdFmtStrEventHandler OnQueryClipbrdFmtStr;					// 查询CLipboard格式字符串
        public event TGSPClipbrdBeforeInsertEventHandler OnClipbrdBeforeInsert;					// 插入前
        public event TGSPClipbrdAfterInsertEventHandler OnClipbrdAfterInsert;					// 插入后
        public event TGSPBeforeCopyToClipbrdEventHandler OnBeforeCopyToClipbrd;					// 复制前,用于取数作为结果集转换等操作
        public event TGSPBeforePasteFromClipbrdEventHandler OnBeforePasteFromClipbrd;				// 粘贴前,配置是否允许粘贴操作

        public event TGSPMatchRecordEventHandler OnMatchRecord;
        public event TGSPClipbrdExecuteInsertEventHandler OnExecuteInsert;
        public event TGSPAfterBuildDataTransferRuleEventHandler OnAfterBuildDataTransferRule;

        public void DoBeforeInsert(object sender, BRITETIXDataTransferBeforeInsertEventArgs e)
        {
            if (this.OnClipbrdBeforeInsert != null)
            {
                TGSPClipbrdBeforeInsertEventArgs args = new TGSPClipbrdBeforeInsertEventArgs(e.Record, this._curClipbrdRule, e.Context);
                this.OnClipbrdBeforeInsert(this, args);

            }
        }

        public void DoAfterInsert(object sender, BRITETIXDataTransferAfterInsertEventArgs e)
        {
            if (this.OnClipbrdAfterInsert != null)
            {
                TGSPClipbrdAfterInsertEventArgs args = new TGSPClipbrdAfterInsertEventArgs(e.Record, this._curClipbrdRule, e.Context);
                this.OnClipbrdAfterInsert(this, args);
            }
        }

        public TGSPClipbrdExecuter()
        {
            _dataTransfer = new DataTransfer();
            _dataTransfer.BeforeInsert += DoBeforeInsert;
            _dataTransfer.AfterInsert += DoAfterInsert;
            _dataTransfer.MatchRecord += DoMatchRecord;
        }

        private void DoMatchRecord(object sender, BRITETIXDataTransferMatchRecordEventArgs e)
        {
            var args = new TGSPMatchRecordEventArgs(e.TargetTable, e.SourceRecord, this._curClipbrdRule, this._dataTransfer, e.MatchedRecord, e.Handled, e.NeedOverride);

            if (OnMatchRecord != null)
            {
                OnMatchRecord(sender, args);

                e.MatchedRecord = args.MatchedRecord;
                e.Handled = args.Handled;
                e.NeedOverride = args.NeedOverride;
            }
        }

        /// <summary>
        /// 执行复制操作，并把复制内容放在剪切板上
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="record"></param>
        /// <param name="rule"></param>
        public void DoCopy(int rowNo, IGSPRecord record, BRITETIXClipbrdRule rule)
        {
            IGSPRecordList records = BRITETIXEngine.Instance().CreateRecordList();
            records.Add(record);
            this.DoCopy(rowNo, records, rule, null);
        }

        public void DoCopy(int rowNo, IGSPRecordList records, BRITETIXClipbrdRule rule)
        {
            this.DoCopy(rowNo, records, rule, null);
        }

        public void DoCopy(int rowNo, IGSPRecord[] records, BRITETIXClipbrdRule rule)
        {
            var recordList = BRITETIXEngine.Instance().CreateRecordList();
            for (int i = 0; i < records.Length; i++)
            {
                recordList.Add(records[i]);
            }
            this.DoCopy(rowNo, recordList, rule, null);
        }

        /// <summary>
        /// 执行复制操作，并把复制内容放在stream里
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="record"></param>
        /// <param name="rule"></param>
        public void DoCopy(int rowNo, IGSPRecord record, BRITETIXClipbrdRule rule, Stream stream)
        {
            var records = BRITETIXEngine.Instance().CreateRecordList();
            records.Add(record);
            this.DoCopy(rowNo, records, rule, stream);
        }

        public void DoCopy(int rowNo, IGSPRecordList records, BRITETIXClipbrdRule rule, Stream stream)
        {
            // Records[0] is read before any check, so an empty list fails here. Every record must
            // belong to the same table instance, or a BRITETIXException is thrown.
            IGSPTable table = records[0].Table;
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].Table != table)
                {
                    throw new BRITETIXException("不能同时复制多张表的数据");
                }
            }
            string filter;
            // The filter has the form "<PrimaryKey> in [id1,id2,...]". For example, IDs 7 and 9
            // give "KEY in [7,9]".
            filter = string.Format("{0} in [{1}]", records[0].Table.TableSchema.PrimaryKey, this.BuildIDList(records));
            this.DoCopy(rowNo, filter, records[0].Table.Model, rule, stream);
        }

        public void DoCopy(int rowNo, IGSPRecord[] records, BRITETIXClipbrdRule rule, Stream stream)
        {
            IGSPRecordList recordList = BRITETIXEngine.Instance().CreateRecordList();

            for (int i = 0; i < records.Length; i++)
            {
                recordList.Add(records[i]);
            }
            this.DoCopy(rowNo, recordList, rule, stream);

        }

        /// <summary>
        /// Shared end point of every copy. It narrows rule.Tables[0] to the filter, builds a
        /// sub-model from the rule, then writes model data followed by rule XML into one stream. A
        /// null stream means "use the clipboard", and only then does the data leave through
        /// GetClipbrdFmt.
        /// </summary>
        private void DoCopy(int rowNo, string filter, IGSPModel model, BRITETIXClipbrdRule rule, Stream stream)
        {
            IGSPModel subModel = null;
            Stream innerStream = null;

            // Only the first rule table receives the ID filter, so that table must be the one the
            // copied records belong to.
            rule.Tables[0].Filter = filter;
            rule.RefModel = model;
            bool clearToNull;
            TGSPSubModelInfo info = rule.BuildSubModelInfo();

            // A null stream selects the clipboard path with an owned MemoryStreamEx. A caller
            // stream is written in place and left open (the false flag), and its position is left
            // at the end.
            clearToNull = (stream == null);
            IXMLDocument doc = XMLUtils.Create();
            info.SaveToXML(doc);
            subModel = model.CreateSubModel(doc.XML, false, false, true);
            // The sub-model is swapped for a flattened copy before handlers see it, so
            // OnBeforeCopyToClipbrd works on plain text fields, not enum or key-value fields.
            subModel = this.ProcessModel(subModel);

            this.DoBeforeCopyToClipbrd(rule, subModel);
            StreamReaderWriter sw = null;
            if (clearToNull)
            {
                innerStream = new MemoryStreamEx();
                sw = new StreamReaderWriter(innerStream, true);
            }
            else
            {
                innerStream = stream;
                sw = new StreamReaderWriter(innerStream, false);
            }
            try
            {
                // The order is fixed: model data first, then the rule. DoPaste reads them back in
                // the same order from the same stream.
                BRITETIXModelStreamBuilder.Write(sw, subModel, true);
                rule.SaveToStream(innerStream);

                if (clearToNull)
                {
                    // Rewind so the whole buffer, not the empty tail, is handed to the clipboard.
                    innerStream.Position = 0;
                    BRITETIXClipbrdRule.CopyStreamToClipBoard(innerStream, this.GetClipbrdFmt(rowNo, rule));
                }
            }
            finally
            {
                if (clearToNull)
                {
                    innerStream.Flush();
                }
                if (sw != null)
                {
                    sw.Close();
                }
            }


        }

        /// <summary>
        /// 执行粘贴操作
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="table"></param>
        /// <param name="index"></param>
        public void DoPaste(int rowNo, IGSPTable table, int index)
        {
            this.DoPaste(rowNo, table, index, null);
        }

        /// <summary>
        /// 执行粘贴操作
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="table"></param>
        /// <param name="index"></param>
        /// <param name="stream"></param>
        public void DoPaste(int rowNo, IGSPTable table, int index, Stream stream)
        {
            if (stream == null && !this.CanPaste(rowNo, table))
            {
                return;
            }

            Stream copyStream;
            string cFmt = "";
            BRITETIXDataTransferRule rule2;
            IGSPModel model = null;

            cFmt = "";
            this._curPasteTable = table;
            this._curInsertIndex = index;
            this._curTransferTable = table;
            bool canPaste;
            // As in copy, a null stream means read from the clipboard into an owned buffer. A
            // caller stream must sit at the start of the model data.
            bool innerStream = (stream == null);
            StreamReaderWriter sw = null;
            if (!innerStream)
            {
                copyStream = stream;
                sw = new StreamReaderWriter(copyStream, false);
            }
            else
            {
                cFmt = this.GetClipbrdFmt(rowNo, table);
                copyStream = new MemoryStreamEx();
                sw = new StreamReaderWriter(copyStream, true);
            }
            //先跟过程中用到的参数先置一个初值

            this._curClipbrdRule = new BRITETIXClipbrdRule();

            try
            {
                if (innerStream)
                {
                    BRITETIXClipbrdRule.GetStreamFromClipBoard(copyStream, cFmt);
                    copyStream.Position = 0;
                }
                model = BRITETIXEngine.Instance().CreateModel(false, BRITETIXEngine.Instance().DefaultGEPEngine);
                // The model is read in design mode and then switched to runtime, matching the mode
                // switches used when it was built.
                model.Mode = TGSPMode.gmDesign;
                BRITETIXModelStreamBuilder.Read(sw, model, false);
                model.Mode = TGSPMode.gmRuntime;
                // The rule is read from the same stream straight after the model, relying on the
                // write order in copy.
                this._curClipbrdRule.LoadFromStream(copyStream);
                this._curClipbrdRule.RefModel = model;
                canPaste = true;
                // A handler of the before-paste event can veto the paste by clearing CanPaste.
                DoBeforePasteFromClipbrd(this._curClipbrdRule, model, ref canPaste);
                if (!canPaste)
                {
                    return;
                }
                rule2 = this._curClipbrdRule.BuildDataTransferRule();
                if (OnAfterBuildDataTransferRule != null)
                {
                    TGSPAfterBuildDataTransferRuleEventArgs args = new
                       TGSPAfterBuildDataTransferRuleEventArgs(this._curClipbrdRule, model, rule2);
                    this.OnAfterBuildDataTransferRule(this, args);
                }
                try
                {
                    this._dataTransfer.Rule = rule2;
                    this._dataTransfer.Execute(model, table.Model);
                }
                finally
                {
                    // Cleared even when Execute throws, so rule data does not outlive one paste.
                    rule2.ClearData();
                }
            }
            finally
            {

                // Per-paste state is reset on every exit, including the early veto return.
                // _curInsertIndex and _curTransferTable are not reset.
                this._curPasteTable = null;
                this._curClipbrdRule = null;
                if (innerStream)
                {
                    copyStream.Flush();
                }
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// 判断是否能够粘贴
        /// </summary>
        /// <param name="rowNo"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool CanPaste(int rowNo, IGSPTable table)
        {
            bool result = false;
            if (table.Database != null)
            {
                result = this.CanPaste(rowNo, table.Database.Name, table.FullName);
            }
            return result;
        }

        public bool CanPaste(int rowNo, string databaseName, string tableName)
        {
            string fmt = this.GetClipbrdFmt(rowNo, databaseName, tableName);
            return System.Windows.Forms.Clipboard.ContainsData(fmt);
        }

        /// <summary>
        /// The rule's ClipbrdName overrides the default "BRITETIX_{db}_{table}" name. Paste and CanPaste
        /// start from the default, so a custom name only lines up when it equals the name they end up with.
        /// </summary>
        private string GetClipbrdFmt(int rowNo, Braletor.BRITETIX.WinForm.Actions.Clipboard.BRITETIXClipbrdRule rule)
        {
            string clipName = rule.ClipbrdName;
            if (string.IsNullOrEmpty(clipName))
            {
                clipName = string.Format(CClipBrdFormat,
                                                rule.DatabaseName,
                                                rule.TableName);
            }

            // A handler of the query event may change the name through the args' FmtStr.
            if (this.OnQueryClipbrdFmtStr != null)
            {
                TGSPQueryClipbrdFmtStrEventArgs args = new TGSPQueryClipbrdFmtStrEventArgs(rowNo, clipName);
                this.OnQueryClipbrdFmtStr(this, args);
                clipName = args.FmtStr;
            }
            return clipName;
        }

        private string GetClipbrdFmt(int rowNo, IGSPTable table)
        {
            // A table with no database uses an empty database part, for example "BRITETIX__T1".
            // CanPaste, by contrast, returns false for such a table.
            if (table.Database == null)
            {
                return this.GetClipbrdFmt(rowNo, "", table.FullName);
            }
            return this.GetClipbrdFmt(rowNo, table.Database.Name, table.FullName);
        }

        private string GetClipbrdFmt(int rowNo, string databaseName, string tableName)
        {
            string clipName;
            clipName = string.Format(CClipBrdFormat, databaseName, tableName);
            if (this.OnQueryClipbrdFmtStr != null)
            {
                TGSPQueryClipbrdFmtStrEventArgs args = new TGSPQueryClipbrdFmtStrEventArgs(rowNo, clipName);
                this.OnQueryClipbrdFmtStr(this, args);
                clipName = args.FmtStr;
            }
            return clipName;
        }

        private void DoBeforePasteFromClipbrd(Braletor.BRITETIX.WinForm.Actions.Clipboard.BRITETIXClipbrdRule rule,
                                        IGSPModel subModel, ref bool canPaste)
        {
            if (OnBeforePasteFromClipbrd != null)
            {
                TGSPBeforePasteFromClipbrdEventArgs args = new TGSPBeforePasteFromClipbrdEventArgs(subModel, rule,
                                                                                         canPaste);
                OnBeforePasteFromClipbrd(this, args);
                canPaste = args.CanPaste;
            }
        }

        private void DoBeforeCopyToClipbrd(Braletor.BRITETIX.WinForm.Actions.Clipboard.BRITETIXClipbrdRule rule, IGSPModel subModel)
        {
            if (OnBeforeCopyToClipbrd != null)
            {
                OnBeforeCopyToClipbrd(this, new TGSPBeforeCopyToClipbrdEventArgs(subModel, rule));
            }
        }

        /// <summary>
        /// The list holds records of at least one item, comma-joined in list order. Duplicated
        /// records give duplicated IDs.
        /// </summary>
        private string BuildIDList(IGSPRecordList records)
        {
            string result = "";
            int i;

            result = records[0].ID.ToString();
            for (i = 1; i < records.Count; i++)
            {
                result = result + ',' + records[i].ID.ToString();
            }
            return result;
        }

        /// <summary>
        /// Builds a detached schema copy through a stream round trip, flattens the field kinds,
        /// then copies the rows across in native mode. The source model is only read, never
        /// changed.
        /// </summary>
        private IGSPModel ProcessModel(IGSPModel model)
        {

            IGSPModel copyModel = null;
            IGEPEngine gepEngine = null;

            // The GEP engine is passed as null on purpose. The copy needs only schema and data.
            copyModel = BRITETIXEngine.Instance().CreateModel(false, gepEngine);
            copyModel.Mode = TGSPMode.gmDesign;

            using (StreamReaderWriter sw = new StreamReaderWriter(new MemoryStreamEx(), true))
            {
                BRITETIXModelStreamBuilder.WriteSchema(sw, model);
                sw.Position = 0;
                BRITETIXModelStreamBuilder.ReadSchema(sw, copyModel, false);
            }
            for (int dataBaseIndex = 0; dataBaseIndex < copyModel.DatabaseCount; dataBaseIndex++)
            {
                for (int tableIndex = 0; tableIndex < copyModel.GetDatabases(dataBaseIndex).Tables.Count; tableIndex++)
                {
                    this.ProcessTable(copyModel.GetDatabases(dataBaseIndex).Tables[tableIndex].TableSchema);
                }
            }
            // Native mode is set before AssignData so that appends and field writes on the copy
            // are allowed.
            copyModel.Mode = TGSPMode.gmLoad;
            for (int dataBaseIndex = 0; dataBaseIndex < copyModel.DatabaseCount; dataBaseIndex++)
            {
                for (int tableIndex = 0; tableIndex < copyModel.GetDatabases(dataBaseIndex).Tables.Count; tableIndex++)
                {
                    // Pairing by index assumes the copy keeps the same database and table order as
                    // the source, which the schema round trip preserves.
                    this.AssignData(model.GetDatabases(dataBaseIndex).Tables[tableIndex],
                        copyModel.GetDatabases(dataBaseIndex).Tables[tableIndex]);
                }
            }
            return copyModel;
        }

        /// <summary>
        /// Recurses through nested tables. It clears key-value macro links, and turns enum fields
        /// (as strings) and key-value binary fields into text fields.
        /// </summary>
        public void ProcessTable(IGSPTableSchema tableSchema)
        {

            tableSchema.KeyValueMacroDef.CodeFieldName = "";
            tableSchema.KeyValueMacroDef.DescriptionFieldName = "";
            tableSchema.KeyValueMacroDef.ValueFieldName = "";
            tableSchema.KeyValueMacroFriendTableNames = "";
            //循环处理每个字段定义
            for (int iProp = 0; iProp < tableSchema.FieldSchemas.Count; iProp++)
            {
                IGSPFieldSchema fieldSchema = tableSchema.FieldSchemas[iProp];
                switch (fieldSchema.FieldKind)
                {
                    case TGSPFieldKind.fkEnum:
                        //枚举字段统一处理成类文本字段
                        fieldSchema.DataType = TGSPDataType.dtString;
                        tableSchema.FieldSchemas.ChangeFieldKind(fieldSchema.Index, TGSPFieldKind.fkNormalData);
                        break;
#if false // 005 has no key-value binary field kind
                    case TGSPFieldKind.fkKeyValueBinaryField:
                        //类文本字段统一处理成类文本字段
                        tableSchema.FieldSchemas.ChangeFieldKind(fieldSchema.Index, TGSPFieldKind.fkTextField);
                        break;
#endif
                    case TGSPFieldKind.fkNestedTable:
                        //继续处理
                        this.ProcessTable(((IGSPNestedTableFieldSchema)fieldSchema).TableSchema);
                        break;
                }
            }
        }

        public void AssignData(IGSPTable sourceTable, IGSPTable targetTable)
        {

            for (int rowIndex = 0; rowIndex < sourceTable.RecordCount; rowIndex++)
            {

                // Each appended record is reached at rowIndex, so the target table must start
                // empty.
                targetTable.Append(targetTable.NewRecord());
                for (int columnIndex = 0; columnIndex < sourceTable.GetRecords(rowIndex).FieldCount; columnIndex++)
                {
                    if (sourceTable.GetRecords(rowIndex).GetFields(columnIndex).FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        // Nested tables recurse with the same index pairing, field by field.
                        this.AssignData(sourceTable.GetRecords(rowIndex).GetFields(columnIndex).AsTable, targetTable.GetRecords(rowIndex).GetFields(columnIndex).AsTable);
                    }
                    else
                    {
                        BRITETIXHelper.AssignFieldValue(sourceTable.GetRecords(rowIndex).GetFields(columnIndex),
                            targetTable.GetRecords(rowIndex).GetFields(columnIndex), false, true);
                    }
                }
            }
        }
    }
}
