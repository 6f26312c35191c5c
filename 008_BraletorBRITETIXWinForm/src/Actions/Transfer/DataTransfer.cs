/*
 * Copies records from a source model into a target model by following a transfer rule, one target
 * table at a time, and raises events that let callers veto, redirect or answer each step. Execute
 * protects the target first, with an XML snapshot when running in load mode or a model transaction
 * otherwise, and then runs every table rule that belongs to each target table. ExecuteRule maps
 * nested tables onto their owner records, DoTransferTable walks the source view, and
 * DoInnerTransferTable picks the record level and record rules, then finds or creates a target
 * record and appends to it or overrides it. Each source table keeps TargetRecordLists, indexed by
 * source RecNo, which record the target records a source row produced, and later detail tables
 * resolve their foreign keys through them. Formula assignments are buffered and applied after all
 * tables, and any exception cancels the transfer and is rethrown.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using System.Reflection;

using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer
{
    /// <summary>
    /// 系统级数据导入类
    /// </summary>
    public class DataTransfer
    {
        private const string CLogFileName = "BRITETIXDataTransfer.Log";

        /// <summary>
        /// When set, DoExecuteInsert calls this delegate instead of Table.Insert, and its boolean
        /// result tells DoAppendRecord whether the insert was done. A false result makes
        /// DoAppendRecord fall back to inserting the record itself at index -1.
        /// </summary>
        public DataTransferInsertExecutor InsertExecutor { get; set; }

        /// <summary>
        /// Holds the source tables, target tables and table rules that drive the whole run. Execute
        /// writes both models into it, so it must be assigned before Execute; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public BRITETIXDataTransferRule Rule { get; set; }

        public bool NeedSwitchRuntimeMode { get; private set; }

        /// <summary>
        /// Set by Execute from its last argument. When false, BeginTransfer, CancelTransfer and
        /// EndTransfer do nothing, so an exception leaves whatever was already written in the
        /// target model.
        /// </summary>
        public bool NeedRestoreOnRollBack { get; private set; }

        /// <summary>
        /// Set by Execute. When true, the target is switched to load mode for the whole run, and
        /// the rollback path uses the XML snapshot instead of a model transaction.
        /// </summary>
        public bool NeedLoadModeInTransfer { get; private set; }

        #region 事件定义
        /// <summary>
        /// Raised once per entry in Rule.TargetTables, after all of that table's rules have run,
        /// with the finished count and the total. With three target tables the arguments are (1,3),
        /// (2,3) and (3,3).
        /// </summary>
        public event DataTransferProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raised by DoTransferTable before any record is visited. For nested tables it fires once
        /// per owner record, not once per rule.
        /// </summary>
        public event DataTransferTransferTableEventHandler BeforeTransferTable;

        /// <summary>
        /// Raised only when the whole table pass finished without an exception.
        /// </summary>
        public event DataTransferTransferTableEventHandler AfterTransferTable;

        /// <summary>
        /// The handler receives the filled but not yet inserted record and may set CanInsert to
        /// false, which drops the record and its buffered formula entries.
        /// </summary>
        public event BRITETIXDataTransferBeforeInsertEventHandler BeforeInsert;

        public event BRITETIXDataTransferAfterInsertEventHandler AfterInsert;

        /// <summary>
        /// The handler may set CanOverride to false, which leaves the matched record untouched and
        /// keeps it out of the detail bookkeeping.
        /// </summary>
        public event TGSPDataTransferBeforeOverrideEventHandler BeforeOverride;

        public event TGSPDataTransferAfterOverrideEventHandler AfterOverride;

        /// <summary>
        /// Raised for each buffered formula just before it is written. The handler may replace the
        /// expression text through the event arguments.
        /// </summary>
        public event TGSPDataTransferBeforeUpdateExprFieldEventHandler BeforeUpdateExprField;

        /// <summary>
        /// Raised after Locate has searched the key fields. The handler may swap in a different
        /// matched record, or null, and may clear NeedOverride so that the match is kept without
        /// rewriting it.
        /// </summary>
        public event BRITETIXDataTransferMatchRecordEventHandler MatchRecord;

        /// <summary>
        /// The handler receives the default action and may replace it through HandleType. Without a
        /// handler the default action chosen at the error site applies.
        /// </summary>
        public event TGSPDataTransferErrorEventHandler Error;

        #endregion

        /// <summary>
        /// Message templates filled with string.Format at the error sites and passed to
        /// HandleError. The numbered placeholders must match the argument order used at each call.
        /// </summary>
        private const string SSetFieldValueError = "表{0}字段{1}赋值错误，{1}";
        private const string SMatchExprError = "源表：{0} \r\n目标表：{1}\r\n表达式{2}求值异常，原因：{3}";
        private const string SAsscoRecordNotMatch = "扩展记录没有匹配的主记录";
        private const string SRequiredFieldValue = "表{0}字段{1}没赋值";
        private const string SInvalidForeignKeyValue = "源表{0}非法外键字段值{1}";
        private const string SRecordLevelError = "表{0}记录级别非法";
        private const string SInvalidSourceExpr = "源表{0}表达式{1}求值错误";
        #region 构造方法
        /// <summary>
        /// Leaves Rule null, so the caller must assign Rule or InsertExecutor before calling
        /// Execute.
        /// </summary>
        public DataTransfer()
        {
        }

        /// <summary>
        /// Loads the whole rule set from a file when the object is constructed, so file errors
        /// surface here rather than in Execute.
        /// </summary>
        public DataTransfer(String fileName)
        {
            Rule = new BRITETIXDataTransferRule();
            Rule.LoadFromFile(fileName);
        }

        public DataTransfer(Braletor.Common.Xml.IXMLDocument xmlDoc)
        {
            Rule = new BRITETIXDataTransferRule();
            Rule.LoadFromXML(xmlDoc);
        }

        public DataTransfer(Braletor.Common.Xml.IXMLNode xmlNode)
        {
            Rule = new BRITETIXDataTransferRule();
            Rule.LoadFromXML(xmlNode);
        }

        /// <summary>
        /// Uses the given rule object as it is, without copying it. Execute later overwrites its
        /// SourceModel, TargetModel and DesignState.
        /// </summary>
        public DataTransfer(BRITETIXDataTransferRule rule)
        {
            Rule = rule;
        }

        #endregion

        /// <summary>
        /// Both models are captured at the start of Execute and used by the rollback helpers and
        /// the field-level error contexts.
        /// </summary>
        private IGSPModel _sourceModel;
        private IGSPModel _targetModel;

        //导入结束后或者出错时恢复到这个模式，如果不需要把目标模式设为Load，这个值同targetModel.Mode
        private TGSPMode _originMode;   
        //保存导入前的状态，用于导入赋值引用纪录时出错的情况，后续需要支持其他类型的取消
        private Stream _originData;
        //是否需要把目标模式恢复成原始模式
        private bool _needRuntimeModeOnFinish;

        /// <summary>
        /// Chooses how the target can be restored. A snapshot is taken whenever the run happens in
        /// load mode, whether forced or already so; otherwise a model transaction is opened.
        /// CancelTransfer and EndTransfer test the same condition and must stay in step with this
        /// one.
        /// </summary>
        protected virtual void BeginTransfer()
        {
            if (NeedRestoreOnRollBack)
            {
                if (NeedLoadModeInTransfer || (_originMode == TGSPMode.gmLoad))
                {
                    // A snapshot left over from an earlier run that was cancelled is released
                    // before a new one is taken.
                    if (_originData != null)
                        _originData.Dispose();
                    // The snapshot holds the serialized XML of the entire target model in memory,
                    // so its size grows with the model.
                    _originData = new MemoryStreamEx();
                    BRITETIXModelHelper.SaveModelToXMLStream(_targetModel, _originData, true, true);
                }
                else
                    _targetModel.BeginTransaction();
            }
        }

        /// <summary>
        /// Undoes a failed run by replaying the snapshot into the target or by rolling back the
        /// transaction, depending on the same condition that BeginTransfer used.
        /// </summary>
        protected virtual void CancelTransfer()
        {
            if (NeedRestoreOnRollBack)
            {
                if (NeedLoadModeInTransfer || (_originMode == TGSPMode.gmLoad))
	            {
                    // Writing the snapshot left the stream position after the data, so it is
                    // rewound before reading.
                    _originData.Position = 0;
                    // The snapshot is read back while the target is in load mode, and the mode is
                    // then set to _originMode, which is the mode the target had before Execute
                    // forced anything.
                    _targetModel.Mode = TGSPMode.gmLoad;
                    // Only the reader is disposed here. The snapshot stream stays alive until the
                    // next BeginTransfer replaces it.
                    using (StreamReaderWriter reader = new StreamReaderWriter(_originData, false))
                        BRITETIXModelStreamBuilder.Read(reader, _targetModel, false);
                    _targetModel.Mode = _originMode;
	            }
                else
                    _targetModel.Rollback() ;
            }
        }

        /// <summary>
        /// Commits a successful run: the snapshot is released, or the transaction opened in
        /// BeginTransfer is ended.
        /// </summary>
        protected virtual void EndTransfer()
        {
            if (NeedRestoreOnRollBack)
            {
                if (NeedLoadModeInTransfer || (_originMode == TGSPMode.gmLoad))
                {
                    _originData.Dispose();
                    _originData = null;
                }
                else
                    _targetModel.EndTransaction();
            }
        }

        #region 方法
        /// <summary>
        /// Defaults: the target keeps its current mode during the transfer, is switched to runtime
        /// mode at the end, and is restored if an exception occurs.
        /// </summary>
        public void Execute(IGSPModel sourceModel, IGSPModel targetModel)
        {
            Execute(sourceModel, targetModel, false, true, true);
        }

        public void Execute(IGSPModel sourceModel, IGSPModel targetModel, bool needLoadModeInTransfer)
        {
            Execute(sourceModel, targetModel, needLoadModeInTransfer, true , true);
        }

        public void Execute(IGSPModel sourceModel, IGSPModel targetModel, bool needLoadModeInTransfer, bool needRuntimeModeOnFinish)
        {
            Execute(sourceModel, targetModel, needLoadModeInTransfer, needRuntimeModeOnFinish, true);
        }

        /// <summary>
        /// Runs the whole transfer. The flags choose whether load mode is forced during the run,
        /// whether runtime mode is set at the end, and whether a failure restores the target.
        /// </summary>
        public void Execute(IGSPModel sourceModel, IGSPModel targetModel, bool needLoadModeInTransfer, bool needRuntimeModeOnFinish, bool needRestoreOnRollBack)
        {
            // The rule objects need both models to resolve their tables and fields, and
            // DesignState false marks a real run.
            Rule.SourceModel = sourceModel;
            Rule.TargetModel = targetModel;
            Rule.DesignState = false;
            _sourceModel = sourceModel;
            _targetModel = targetModel;
            // The original mode is captured before load mode is forced, so CancelTransfer can
            // return the target to its state before the run.
            _originMode = targetModel.Mode;
            this.NeedLoadModeInTransfer = needLoadModeInTransfer;
            _needRuntimeModeOnFinish = needRuntimeModeOnFinish;
            this.NeedRestoreOnRollBack = needRestoreOnRollBack;

            // Forcing load mode before BeginTransfer makes BeginTransfer take the snapshot path
            // rather than open a transaction.
            if (NeedLoadModeInTransfer)
                _targetModel.Mode = TGSPMode.gmLoad;
            // Clears formula entries that an earlier failed run may have left behind, because the
            // buffer is only emptied after a full pass.
            _exprFieldBuffer.Clear();
            BeginTransfer();
            try
            {
                // Target tables are processed in Rule.TargetTables order, and each one runs every
                // table rule whose TargetTable is that exact object, in rule order. A master's
                // table must come earlier than its details, because detail foreign keys are
                // resolved through the master source table's TargetRecordLists, which are empty
                // until the master has run.
                for (int ti = 0; ti < Rule.TargetTables.Count; ti++)
                {
                    BRITETIXTargetTable tt = Rule.TargetTables[ti];
                    for (int tri = 0; tri < Rule.TableRules.Count; tri++)
                    {
                        BRITETIXTableRule rule = Rule.TableRules[tri];
                        if (rule.TargetTable == tt)
                            ExecuteRule(rule);
                    }
                    if (ProgressChanged != null)
                        ProgressChanged(this, new DataTransferProgressChangedEventArgs(ti + 1, Rule.TargetTables.Count));
                }
                // Formula values are written only here, after every table has been transferred.
                // Entries whose target field is no longer attached to a record are skipped.
                for (int ei = 0; ei < _exprFieldBuffer.Count; ei++)
                {
                    var exprFieldValue = _exprFieldBuffer[ei];
                    if (exprFieldValue.TargetField.Record != null)
                    {
                        String expr = exprFieldValue.Expr;
                        DoBeforeUpdateExprField(exprFieldValue.SourceField, exprFieldValue.TargetField, ref expr);
                        try
                        {
                            // A failing expression is reported with ignore-field as the default.
                            // The result of HandleError is not checked here, so only a rollback
                            // answer, which throws, stops this loop.
                            exprFieldValue.TargetField.Expression = expr;
                        }
                        catch (Exception ex)
                        {
                            String errorMsg = String.Format(SSetFieldValueError,
                                exprFieldValue.TargetField.Record.Table.FullName, exprFieldValue.TargetField.FieldName, ex.Message);
                            DataTransferContext context = new DataTransferContext();
                            context.SourceField = exprFieldValue.SourceField;
                            context.SourceValue = expr;
                            context.TargetField = exprFieldValue.TargetField;
                            context.State = DataTransferState.dtsTransfer;
                            HandleError(DataTransferErrorType.etInvalidFieldValue, GetBRITETIXErrorCode(ex),
                                errorMsg, null, context, DataTransferErrorAction.htIgnoreField);
                        }
                    }
                }
                // The buffer is emptied before the mode switch, so a failure after this point does
                // not replay old entries.
                _exprFieldBuffer.Clear();
                // The switch to runtime mode happens inside the try block and before EndTransfer,
                // so an exception raised by the mode change still cancels the whole run.
                if (_needRuntimeModeOnFinish && this._targetModel.Mode != TGSPMode.gmRuntime)
                {
                    _targetModel.Mode = TGSPMode.gmRuntime;
                }

                EndTransfer();
            }
            catch
            {
                // Any exception, including the rollback exception thrown by HandleError, restores
                // the target, and the bare throw then rethrows the same exception.
                CancelTransfer();
                throw;
            }
        }

        /// <summary>
        /// Passes the expression by reference so that a handler's replacement text reaches the
        /// caller. Without a handler the expression is left unchanged.
        /// </summary>
        private void DoBeforeUpdateExprField(IGSPField sourceField, IGSPField targetField, ref string expr)
        {
            if (BeforeUpdateExprField != null)
            {
                var eventArgs = new TGSPDataTransferBeforeUpdateExprFieldEventArgs(sourceField, targetField, expr);
                BeforeUpdateExprField(this, eventArgs);
                expr = eventArgs.Expr;
            }
        }

        /// <summary>
        /// Only BRITETIXException carries an error code; every other exception type is reported
        /// with -1.
        /// </summary>
        private int GetBRITETIXErrorCode(Exception ex)
        {
            if (ex is BRITETIXException)
                return ((BRITETIXException)ex).ErrorCode;
            return -1;
        }

        /// <summary>
        /// Returns the action to take. The handler's HandleType wins, and the default comes back
        /// unchanged when nobody is subscribed.
        /// </summary>
        private DataTransferErrorAction DoOnError(DataTransferErrorType errorType, int errorCode, DataTransferErrorAction defaultHandleType, DataTransferContext context)
        {
            if (Error != null)
            {
                var eventArgs = new TGSPDataTransferErrorEventArgs(errorType, errorCode, context, defaultHandleType);
                Error(this, eventArgs);
                return eventArgs.HandleType;
            }
            else
                return defaultHandleType;
        }

        private void BRITETIXRollBackError(String errorMsg)
        {
            BRITETIXRollBackError(errorMsg, -1);
        }

        /// <summary>
        /// The thrown BRITETIXRollbackException leaves through DoTransferTable, which wraps it, and
        /// reaches the catch block in Execute, which cancels the transfer.
        /// </summary>
        private void BRITETIXRollBackError(String errorMsg, int errorCode)
        {
            throw new BRITETIXRollbackException(errorMsg, errorCode);
        }

        #region 处理导入错误
        /// <summary>
        /// Returns true when the caller should go on with the record and false when it should drop
        /// it. Rollback throws BRITETIXRollbackException. Any action other than continue or ignore-field
        /// returns false. When a continued error hits a required field rule, a second
        /// etRequiredFieldNotMatch event is raised, and that answer decides.
        /// </summary>
        private bool HandleError(DataTransferErrorType errorType, int errorCode, String errorMsg, BRITETIXFieldRule fieldRule, DataTransferContext context, DataTransferErrorAction handleType)
        {
            bool result = false;
            // The handler's answer replaces the default passed in by the caller, so it is this
            // answer, not the caller's default, that the switch below acts on.
            handleType = DoOnError(errorType, errorCode, handleType, context);
            switch (handleType)
            {
                case DataTransferErrorAction.htRollback:
                    BRITETIXRollBackError("回滚");
                    break;
                case DataTransferErrorAction.htContinue:
                case DataTransferErrorAction.htIgnoreField:
                    // Worked case: a field-value error on a required rule is answered with
                    // htContinue, so a second etRequiredFieldNotMatch event is raised with
                    // htContinue as its default. If the handler then answers htIgnoreRecord, the
                    // method returns false and the record is dropped. The second check is skipped
                    // when the error already is etRequiredFieldNotMatch, so that event is never
                    // asked twice.
                    if ((errorType != DataTransferErrorType.etRequiredFieldNotMatch) && (fieldRule != null) && fieldRule.IsRequired)
                    {
                        handleType = DoOnError(DataTransferErrorType.etRequiredFieldNotMatch, -1, handleType, context);
                        switch (handleType)
                        {
                            case DataTransferErrorAction.htRollback:
                                BRITETIXRollBackError("回滚");
                                break;
                            case DataTransferErrorAction.htContinue:
                            case DataTransferErrorAction.htIgnoreField:
                                result = true;
                                break;
                        }
                    }
                    else 
                        result = true;
                    break;
            }
            return result;
        }
        #endregion

        #region 处理过程扩展事件
        /// <summary>
        /// Raised once per DoTransferTable call, so for nested targets it can fire many times for a
        /// single table rule.
        /// </summary>
        private void DoBeforeTransferTable(IGSPView sourceView, IGSPTable targetTable)
        {
            if (BeforeTransferTable != null)
            {
                BeforeTransferTable(this, new DataTransferTransferTableEventArgs(sourceView, targetTable));
            }
        }

        private void DoAfterTransferTable(IGSPView sourceView, IGSPTable targetTable)
        {
            if (AfterTransferTable != null)
            {
                AfterTransferTable(this, new DataTransferTransferTableEventArgs(sourceView, targetTable));
            }
        }
        #endregion

        #region 导入逻辑
        /// <summary>
        /// Resolves a table schema to a table that can be iterated. For a nested table this is the
        /// table that owns its owner field, and the nested rows are later reached through each
        /// owner record.
        /// </summary>
        private IGSPTable GetTable(IGSPTableSchema tableSchema)
        {
            //如果是扩展表，取主表
            if (tableSchema.TableKind == TGSPTableKind.tkNestedTable)
                return tableSchema.OwnerFieldSchema.TableSchema.Table;
            else
                return tableSchema.Table;
        }

        /// <summary>
        /// 按表的导入规则导入表
        /// </summary>
        private void ExecuteRule(BRITETIXTableRule rule)
        {
            // Four cases: both tables plain, only the target nested, only the source nested, or
            // both nested. In every nested case the records of the owning table are walked, and
            // each nested table is transferred through DoTransferTable.
            IGSPTable sourceTable = GetTable(rule.SourceTable.TableSchema);
            //如果是扩展表，取得主目标表
            IGSPTable targetTable = GetTable(rule.TargetTable.TableSchema);
            // The two schemas differ only when GetTable climbed from a nested schema to its owner,
            // so this tests whether the target is a nested table.
            if (targetTable.TableSchema != rule.TargetTable.TableSchema)
            {
                // The position of the field inside each target owner record that holds the nested
                // table.
                int targetFieldIndex = rule.TargetTable.TableSchema.OwnerFieldSchema.Index; //目标的引用字段的下标
                if (sourceTable.TableSchema != rule.SourceTable.TableSchema)
                {
                    int sourceFieldIndex = rule.SourceTable.TableSchema.OwnerFieldSchema.Index;
                    // The source owner table's rule entry gives access to the target records that
                    // each source owner row produced.
                    BRITETIXSourceTable sourceExtTable = this.Rule.SourceTables.Find(sourceTable.TableSchema);
                    for (int i = 0; i < sourceTable.RecordCount; i++)
                    {
                        // The lookup is by the source owner's RecNo, so the owner table's rule
                        // must already have run. A null or empty slot means that this owner
                        // produced nothing and its nested rows are skipped.
                        IGSPRecordList targetRecordList = sourceExtTable.TargetRecordLists[sourceTable.GetRecords(i).RecNo];
                        if ((targetRecordList != null) && (targetRecordList.Count != 0))
                        {
                            for (int j = 0; j < targetRecordList.Count; j++)
                            {
                                // One source row can produce records in several target tables, so
                                // only the produced records of this rule's target owner table
                                // receive the nested rows.
                                if (targetRecordList[j].Table.TableSchema == targetTable.TableSchema)
                                {
                                    DoTransferTable(sourceTable.GetRecords(i).GetFields(sourceFieldIndex).AsTable, targetRecordList[j].GetFields(targetFieldIndex).AsTable, rule);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A plain source is transferred into the nested table of every target owner
                    // record, so three owner records mean three passes over the same source.
                    // CheckCanTransferRecord then keeps each source row only under the owner it
                    // references.
                    for (int i = 0; i < targetTable.RecordCount; i++)
                    {
                        DoTransferTable(sourceTable, targetTable.GetRecords(i).GetFields(targetFieldIndex).AsTable, rule);
                    }
                }
            }
            else
            {
                // Here the target is plain and the source is nested, so the nested table of each
                // source owner record is appended into the one target table.
                if (sourceTable.TableSchema != rule.SourceTable.TableSchema)
                {
                    int sourceFieldIndex = rule.SourceTable.TableSchema.OwnerFieldSchema.Index;
                    for (int i = 0; i < sourceTable.RecordCount; i++)
                    {
                        DoTransferTable(sourceTable.GetRecords(i).GetFields(sourceFieldIndex).AsTable, targetTable, rule);
                    }
                }
                else
                    DoTransferTable(sourceTable, targetTable, rule);
            }
        }

        private void DoTransferTable(IGSPTable sourceTable, IGSPTable targetTable, BRITETIXTableRule tableRule)
        {
            // A disabled source table skips the whole pass, including the Before and After table
            // events.
            if (!tableRule.SourceTable.Enabled)
                return;

            IGSPView sourceView;
            // SQL sources supply their own view, and the sourceTable argument is then not read.
            // Other sources are filtered into a static view.
            if (tableRule.SourceTable.IsSQL)
                sourceView = tableRule.SourceTable.SQLTable as IGSPView;
            else
                sourceView = sourceTable.CreateStaticView(tableRule.SourceTable.Filter, null);
            // Grows both bookkeeping lists with null slots so they can be indexed by any RecNo of
            // the view's table. For example, two existing slots and five records add three nulls,
            // and the two lists always keep the same length.
            if (tableRule.SourceTable.TargetRecordLists.Count < sourceView.Table.RecordCount)
            {
                for (int i = tableRule.SourceTable.TargetRecordLists.Count; i < sourceView.Table.RecordCount; i++)
                {
                    tableRule.SourceTable.TargetRecordLists.Add(null);
                    tableRule.SourceTable.TargetRecordListTransferModes.Add(null);
                }
            }
            DoBeforeTransferTable(sourceView, targetTable);

            // When the view's table has a foreign key to its own table, records are visited in the
            // order of the bound BRITETIXDataSource row nodes instead of view order.
            IGSPRecordList parentSourceRecordList = CreateRecordListByParentKey(sourceView);
            // Any exception from the record loop, including a rollback, is rethrown as a plain
            // Exception. Its message names the source and target table, and the original exception
            // is kept as InnerException.
            try
            {
                if (parentSourceRecordList != null)
                {
                    for (int i = 0; i < parentSourceRecordList.Count; i++)
                    {
                        DoInnerTransferTable(parentSourceRecordList[i], sourceTable, targetTable, tableRule);
                    }
                }
                else
                {
                    for (int i = 0; i < sourceView.RecordCount; i++)
                    {
                        DoInnerTransferTable(sourceView.GetRecords(i), sourceTable, targetTable, tableRule);
                    }
                }
                DoAfterTransferTable(sourceView, targetTable);
            }
            catch (Exception e)
            {
                String msg = string.Format("[{0} -> {1} 导入错误\r\n详细信息：{2}", tableRule.SourceTable.FullName, tableRule.TargetTable.FullName, e.Message);
                throw new Exception(msg, e);
            }
        }

        /// <summary>
        /// Copies the handler's matched record, Handled and NeedOverride back through the ref
        /// parameters. Without a handler the values from Locate stay.
        /// </summary>
        private void DoMatchRecord(IGSPRecord sourceRecord, IGSPTable targetTable, ref IGSPRecord matchedRecord, ref bool handled, ref bool needOverride)
        {
            if (MatchRecord != null)
            {
                var eventArgs = new BRITETIXDataTransferMatchRecordEventArgs(null, sourceRecord, targetTable, matchedRecord, handled, needOverride);
                MatchRecord(this, eventArgs);
                matchedRecord = eventArgs.MatchedRecord;
                handled = eventArgs.Handled;
                needOverride = eventArgs.NeedOverride;
            }
        }

        /// <summary>
        /// Looks for a foreign key in the view's table that points at the table itself. When none
        /// exists, null tells DoTransferTable to iterate the view in its own order.
        /// </summary>
        private IGSPRecordList CreateRecordListByParentKey(IGSPView view)
        {
            IGSPForeignKeyFieldSchema parentKeyField = view.Table.TableSchema.FindForeignKey(view.Table.FullName);
            if (parentKeyField == null)
                return null;
            else
            {
                // The data source is bound over the single view, and its row nodes are collected
                // in node order. That order then replaces the view's record order.
                IGSPRecordList result = BRITETIXEngine.Instance().CreateRecordList();
                BRITETIXDataSource ds = new BRITETIXDataSource();
                ds.ViewNodes.Add(view);
                ds.Bind();
                for (int i = 0; i < ds.RowNodes.Count; i++)
                    result.Add(ds.RowNodes[i].RecordIntf);
                return result;
            }
        }

        /// <summary>
        /// Returns true when this source row should be skipped because one of its foreign keys
        /// points at a master row that was imported by override and whose table asks to ignore
        /// details on override. The check is done only when the row's own source table has
        /// AllowIgnore set.
        /// </summary>
        private bool CheckNeedIgnore(IGSPRecord record, BRITETIXTableRule tableRule)
        {
            if (!tableRule.SourceTable.AllowIgnore)
                return false;
            for (int i = 0; i < record.FieldCount; i++)
            {
                IGSPField field = record.GetFields(i);
                //只对主外键字段进行处理
                if (field.FieldKind == TGSPFieldKind.fkForeignKey)
                {
                    if (!field.IsNull)
                    {
                        // Master tables that are not part of the rule return null and do not
                        // affect the decision.
                        BRITETIXSourceTable sourceTable = this.Rule.FindSourceTable(field.MasterRecord.Table.Database.Name, field.MasterRecord.Table.FullName);
                        if ((sourceTable != null) && (sourceTable.TargetRecordLists[field.MasterRecord.RecNo] != null) &&
                            (sourceTable.TargetRecordListTransferModes[field.MasterRecord.RecNo] != null) && (sourceTable.TargetRecordListTransferModes[field.MasterRecord.RecNo].Count > 0))
                        {
                            // Only the first recorded mode of the master row is consulted. For a
                            // master that produced [Override, Append], the detail row is ignored.
                            if ((sourceTable.TargetRecordListTransferModes[field.MasterRecord.RecNo][0] == TGSPTransferMode.gtmOverride) &&
                                sourceTable.IgnoreDetailRecordWhenOverride)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Applies only when a plain source feeds a nested target and the rule lists nested master
        /// tables. A source row passes when any of its listed foreign key fields points at a source
        /// master row that produced the target record owning this nested table. For example, a
        /// detail row whose key leads to master row 2, which produced target T, is copied only into
        /// T's nested table, and every other owner's pass rejects it.
        /// </summary>
        private bool CheckCanTransferRecord(IGSPRecord sourceRecord, IGSPTable sourceTable, IGSPTable targetTable, BRITETIXTableRule tableRule)
        {
            if ((targetTable.TableKind == TGSPTableKind.tkNestedTable) && (sourceTable.TableKind != TGSPTableKind.tkNestedTable) && tableRule.NestedMasterTables.Count > 0)
            {
                for (int i = 0; i < tableRule.NestedMasterTables.Count; i++)
                {
                    for (int j = 0; j < tableRule.NestedFKIndexs[i].Count; j++)
                    {
                        int fkFieldIndex = tableRule.NestedFKIndexs[i][j];
                        IGSPRecord masterRecord = sourceRecord.GetFields(fkFieldIndex).MasterRecord;
                        if (masterRecord != null)
                        {
                            IGSPRecordList targetRecordList = tableRule.NestedMasterTables[i].TargetRecordLists[masterRecord.RecNo];
                            if (targetRecordList != null)
                            {
                                for (int k = 0; k < targetRecordList.Count; k++)
                                {
                                    if (targetRecordList[k] == targetTable.OwnerField.Record)
                                        return true;
                                }
                            }
                        }
                    }
                }
                // No foreign key led to this owner record, so the row is not transferred into this
                // nested table.
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// An empty expression matches every record. An expression that throws while being
        /// evaluated counts as no match and is not reported.
        /// </summary>
        private bool IsMatchRecord(IGSPRecord record, String matchExpr, BRITETIXTableRule tableRule)
        {
            if (string.IsNullOrEmpty(matchExpr))
                return true;
            else
            {
                try
                {
                    return record.EvalExpr(matchExpr).AsBoolean;
                }
                catch (Exception e)
                {
                    string.Format(SMatchExprError,
                        tableRule.SourceTableFullName, tableRule.TargetTable, matchExpr, e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Collects the rules flagged as match keys into a field list joined with ';' and a
        /// matching value array, then searches the target table with Locate. For example, key rules
        /// on Code and Name give "Code;Name" with two values in the same order.
        /// </summary>
        private IGSPRecord FindMatchRecord(IGSPRecord sourceRecord, IGSPTable sourceTable, IGSPTable targetTable, BRITETIXFieldRules fieldRules, ref bool needOverride)
        {
            bool handled = false;
            IGSPRecord matchedRecord = null;
            String matchFieldNames = "";
            ArrayList keyValues = new ArrayList();
            for (int i = 0; i < fieldRules.Count; i++)
            {
                if (fieldRules[i].IsMatchKeyField)
                {
                    if (String.IsNullOrEmpty(matchFieldNames))
                        matchFieldNames = fieldRules[i].TargetFieldName;
                    else
                        matchFieldNames += ';' + fieldRules[i].TargetFieldName;
                    IGSPFieldSchema field = targetTable.TableSchema.FieldSchemas.Find(fieldRules[i].TargetFieldName);
                    // The key value is always evaluated from the rule's source expression first,
                    // so a plain key compares raw source values.
                    object value = sourceRecord.EvalExpr(fieldRules[i].SourceExpr).AsVariant;
                    // When both sides are foreign keys, the source master ID would be meaningless
                    // in the target. The value is therefore replaced by the ID of the target
                    // record that the source master row produced in the destination master table,
                    // when such a record exists.
                    if ((fieldRules[i].SourceFieldIsForeignKey) && (field.FieldKind == TGSPFieldKind.fkForeignKey))
                    {
                        IGSPTableSchema srcMaster = (sourceTable.TableSchema.FieldSchemas[fieldRules[i].SourceFieldIndex] as IGSPForeignKeyFieldSchema).MasterTableSchema;
                        BRITETIXSourceTable sourceMasterTable = Rule.SourceTables.Find(srcMaster.Table.Database.Name, srcMaster.FullName);//源主表
                        if (sourceMasterTable != null)
                        {
                            IGSPRecordList sourceMatchList;
                            if (sourceRecord.GetFields(fieldRules[i].SourceFieldIndex).IsNull)
                                sourceMatchList = null;
                            else
                                sourceMatchList = sourceMasterTable.TargetRecordLists[srcMaster.Table.FindByID(sourceRecord.GetFields(fieldRules[i].SourceFieldIndex).AsInteger).RecNo];
                            IGSPTableSchema dstMaster = (field as IGSPForeignKeyFieldSchema).MasterTableSchema;
                            // When the source key is null or its master produced nothing, the
                            // value from the expression is kept.
                            if (sourceMatchList != null)
                            {
                                for (int j = 0; j < sourceMatchList.Count; j++)
                                {
                                    if (sourceMatchList[j].Table.TableSchema == dstMaster)
                                    {
                                        value = sourceMatchList[j].ID;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Values are converted to the CLR type of the target key field by formatting
                    // them to text and parsing the text again. Date-time keys are parsed as
                    // double, and types not listed are passed on as evaluated.
                    switch (field.DataType)
                    {
                        case TGSPDataType.dtDecimal:
                            value = decimal.Parse(value.ToString());
                            break;
                        case TGSPDataType.dtDateTime:
                            value = double.Parse(value.ToString());
                            break;
                        case TGSPDataType.dtInt64:
                            value = long.Parse(value.ToString());
                            break;
                        case TGSPDataType.dtSmallInt:
                        case TGSPDataType.dtWord:
                            value = short.Parse(value.ToString());
                            break;
                        case TGSPDataType.dtByte:
                            value = byte.Parse(value.ToString());
                            break;
                        case TGSPDataType.dtLongInt:
                            value = int.Parse(value.ToString());
                            break;
                    }
                    keyValues.Add(value);                    
                }
            }
            object[] keyParams = new object[keyValues.Count];
            for (int i = 0; i < keyValues.Count; i++)
                keyParams[i] = keyValues[i];
            matchedRecord = targetTable.Locate(matchFieldNames, keyParams);
            // The handler sees the Locate result and may replace it. A null result leaves the
            // caller without a target record.
            DoMatchRecord(sourceRecord, targetTable, ref matchedRecord, ref handled, ref needOverride);
            return matchedRecord;
        }

        /// <summary>
        /// String members start empty rather than null so that handlers can read them without
        /// checks. Rule-specific details are filled in only when a field rule is given.
        /// </summary>
        private DataTransferContext CreateContext(BRITETIXFieldRule fieldRule, BRITETIXTableRule tableRule, IGSPRecord sourceRecord, IGSPRecord targetRecord, IGSPField sourceField, IGSPField targetField, Object sourceValue)
        {
            DataTransferContext result = new DataTransferContext();
            result.SourceExpr = String.Empty;
            result.TargetFieldName = String.Empty;
            result.ExcelFieldName = String.Empty;
            result.SourceTableName = tableRule.SourceTableFullName;
            result.TargetTableName = tableRule.TargetTableFullName;
            result.SourceRecord = sourceRecord;
            result.TargetRecord = targetRecord;
            result.SourceField = sourceField;
            result.TargetField = targetField;
            result.SourceValue = sourceValue;
            result.State = DataTransferState.dtsTransfer;
            if (fieldRule != null)
            {
                result.SourceExpr = fieldRule.SourceExpr;
                result.TargetFieldName = fieldRule.TargetFieldName;
                // A source field index of -1 means the rule reads an expression, so there is no
                // source column whose display name could be reported.
                if (fieldRule.SourceFieldIndex != -1)
                    result.ExcelFieldName = GetExcelFieldName(sourceRecord, fieldRule.SourceFieldIndex);
            }
            return result;
        }

        private String GetExcelFieldName(IGSPRecord sourceRecord, int fieldIndex)
        {
            return sourceRecord.Table.TableSchema.FieldSchemas[fieldIndex].DisplayName;
        }

        /// <summary>
        /// Returns the record to write and may change transferMode to the mode actually used. It
        /// returns null when an override finds no match, and the caller then skips the rule.
        /// </summary>
        private IGSPRecord GetTargetRecord(IGSPRecord sourceRecord, BRITETIXRecordRule recordRule, IGSPTable sourceTable, IGSPTable targetTable, ref TGSPTransferMode transferMode, ref bool needOverride)
        {
            IGSPRecord targetRecord = null;
            // A property table always writes into its first record, and the mode is forced to
            // override whatever the table rule says.
            if (targetTable.TableKind == TGSPTableKind.tkPropTable)   //取属性表第一个记录
            {
                targetRecord = targetTable.GetRecords(0);
                transferMode = TGSPTransferMode.gtmOverride;
            }
            else
                switch (transferMode)
                {
                    case TGSPTransferMode.gtmAppend:
                        targetRecord = targetTable.NewRecord();
                        break;
                    case TGSPTransferMode.gtmOverride:
                        targetRecord = FindMatchRecord(sourceRecord, sourceTable, targetTable, recordRule.CompiledFieldRules, ref needOverride);
                        break;
                    // Resolves the combined mode into a concrete one. A match becomes override and
                    // a miss appends a new record, so DoTransferRecord receives either gtmAppend
                    // or gtmOverride.
                    case TGSPTransferMode.gtmOverrideAndAppend:
                        targetRecord = FindMatchRecord(sourceRecord, sourceTable, targetTable,recordRule.CompiledFieldRules, ref needOverride);
                        if (targetRecord == null)
                        {
                            targetRecord = targetTable.NewRecord();
                            transferMode = TGSPTransferMode.gtmAppend;
                        }
                        else
                            transferMode = TGSPTransferMode.gtmOverride;
                        break;
                }
            // LastRecord is what extension rules in DoInnerTransferTable write into for the rows
            // that follow, so it only moves forward when a record was found.
            if (targetRecord != null)
                recordRule.LastRecord = targetRecord;
            return targetRecord;
        }

        /// <summary>
        /// Dispatches on the mode and returns whether the record was written. An override with
        /// needOverride cleared counts as success without writing, so the match is still recorded
        /// for the detail tables.
        /// </summary>
        private bool DoTransferRecord(IGSPTable sourceTable, IGSPTable targetTable, BRITETIXTableRule tableRule, IGSPRecord sourceRecord, IGSPRecord targetRecord, BRITETIXFieldRules fieldRules, TGSPTransferMode transferMode, int level, bool needOverride)
        {
            bool result = false;
            switch (transferMode)
            {
                case TGSPTransferMode.gtmAppend:
                    result = DoAppendRecord(sourceTable, targetTable, sourceRecord, targetRecord, fieldRules, tableRule, level);
                    break;
                case TGSPTransferMode.gtmOverride:
                    if (needOverride)
                        result = DoOverrideRecord(sourceTable, targetTable, sourceRecord, targetRecord, fieldRules, tableRule, level);
                    else
                        result = true;
                    break;
                case TGSPTransferMode.gtmOverrideAndAppend:
                    break;
            }
            // Only successful records are recorded, and only when the target table has detail
            // tables, so foreign key lookups for tables without details find null slots.
            if (result)
            {
                //如果有明细表,指示明细表如何处理记录
                if (tableRule.TargetTable.HasDetailTable)
                {
                    IGSPRecordList recordList = tableRule.SourceTable.TargetRecordLists[sourceRecord.RecNo];
                    if (recordList == null)
                    {
                        recordList = BRITETIXEngine.Instance().CreateRecordList();
                        tableRule.SourceTable.TargetRecordLists[sourceRecord.RecNo] = recordList;
                    }
                    // The record and its mode are appended together, so index j in one list
                    // matches index j in the other. DoSetFieldValue relies on this pairing when it
                    // reads the mode for a matched master.
                    recordList.Add(targetRecord);

                    IList<TGSPTransferMode> transferModes = tableRule.SourceTable.TargetRecordListTransferModes[sourceRecord.RecNo];
                    if (transferModes == null)
                    {
                        transferModes = new List<TGSPTransferMode>();
                        tableRule.SourceTable.TargetRecordListTransferModes[sourceRecord.RecNo] = transferModes;
                    }
                    // Several record rules that match the same source row append more entries to
                    // the same slot. For example, source row 4 could end with records [T1, T2] and
                    // modes [Append, Override].
                    transferModes.Add(transferMode);
                }
            }
            return result;
        }

        /// <summary>
        /// Processes one source row. Rows are filtered first by nesting and by the ignore rules,
        /// then a record level is chosen, and then every record rule is applied to the row
        /// independently.
        /// </summary>
        private void DoInnerTransferTable(IGSPRecord record, IGSPTable sourceTable, IGSPTable targetTable, BRITETIXTableRule tableRule)
        {
            if (!CheckCanTransferRecord(record, sourceTable, targetTable, tableRule))
                return;

            if (CheckNeedIgnore(record, tableRule))
                return;

            // The level comes from the first level rule that matches. It stays -1 when no rule
            // matches, which turns off parent-key linking in DoSetFieldValue.
            int level = -1;
            for (int i = 0; i < tableRule.RecordLevelRules.Count; i++)
            {
                if (IsMatchRecord(record, tableRule.RecordLevelRules[i].MatchExpr, tableRule))
                {
                    level = tableRule.RecordLevelRules[i].Level;
                    break;
                }
            }

            for (int i = 0; i < tableRule.RecordRules.Count; i++)
            {
                if (IsMatchRecord(record, tableRule.RecordRules[i].MatchExpr, tableRule))
                {
                    // Copied for each record rule, because GetTargetRecord may change the mode.
                    // The change must not leak into the next rule.
                    TGSPTransferMode tm = tableRule.TargetTable.TransferMode;
                    // Starts true so that a match is rewritten unless the MatchRecord handler
                    // clears the flag.
                    bool needOverride = true;
                    IGSPRecord targetRecord = GetTargetRecord(record, tableRule.RecordRules[i], sourceTable, targetTable, ref tm, ref needOverride);
                    if (targetRecord != null)
                        DoTransferRecord(sourceTable, targetTable, tableRule, record, targetRecord,
                            tableRule.RecordRules[i].CompiledFieldRules, tm, level, needOverride);
                }
                else
                {
                    // A row that does not match the record rule may still continue that rule's
                    // last record through its extension rules. For example, a header row creates
                    // record T, and the next row matches an extension rule, so its fields are
                    // written into T in override mode.
                    IGSPRecord targetRecord = tableRule.RecordRules[i].LastRecord;
                    for (int j = 0; j < tableRule.RecordRules[i].ExtendRecordRules.Count; j++)
                    {
                        BRITETIXRecordRule recordRule = tableRule.RecordRules[i].ExtendRecordRules[j];
                        if (IsMatchRecord(record, recordRule.MatchExpr, tableRule))
                        {
                            if (targetRecord == null)
                            {
                                DataTransferContext context = CreateContext(null, tableRule, record, null, null, null, null);
                                // An extension row with no earlier record is reported with
                                // continue as the default, and the row is then skipped for this
                                // extension rule.
                                HandleError(DataTransferErrorType.etAssocRecordNotMatch, -1, SAsscoRecordNotMatch, null, context, DataTransferErrorAction.htContinue);
                            }
                            else
                                DoTransferRecord(sourceTable, targetTable, tableRule, record, targetRecord,
                                    recordRule.CompiledFieldRules, TGSPTransferMode.gtmOverride, -1, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only CanInsert is read back from the handler, so the index passed in stays unchanged for
        /// the insert.
        /// </summary>
        private void DoBeforeInsert(IGSPRecord record, DataTransferContext context, int index, ref bool canInsert)
        {
            if (BeforeInsert != null)
            {
                var eventArgs = new BRITETIXDataTransferBeforeInsertEventArgs(context, record, index, canInsert);
                BeforeInsert(this, eventArgs);
                canInsert = eventArgs.CanInsert;
            }
        }

        /// <summary>
        /// The inserted flag keeps its incoming false value when no executor is assigned, which
        /// lets the caller insert the record itself.
        /// </summary>
        private void DoExecuteInsert(IGSPRecord record, DataTransferContext context, ref bool inserted)
        {
            if (InsertExecutor != null)
                inserted = InsertExecutor(context, record);
        }

        private void DoAfterInsert(IGSPRecord record, DataTransferContext context)
        {
            if (AfterInsert != null)
                AfterInsert(this, new BRITETIXDataTransferAfterInsertEventArgs(context, record));
        }


        /// <summary>
        /// Holds formula assignments made during field copying until Execute applies them after all
        /// tables. DoAppendRecord removes the entries of records whose insert was vetoed.
        /// </summary>
        private List<ExprFieldValue> _exprFieldBuffer = new List<ExprFieldValue>();

        /// <summary>
        /// Checks the required import fields, fills the new record's fields, offers the record to
        /// BeforeInsert, and then inserts it through the executor or the table. It returns false
        /// whenever the record is dropped.
        /// </summary>
        private bool DoAppendRecord(IGSPTable sourceTable, IGSPTable targetTable, IGSPRecord sourceRecord, IGSPRecord targetRecord,
            BRITETIXFieldRules fieldRules, BRITETIXTableRule tableRule, int level)
        {
            // A blank context is used for the required-field checks, so their error events carry
            // no table or record details.
            DataTransferContext context = new DataTransferContext();
            for (int i = 0; i < fieldRules.Count; i++)
            {
                // The import condition is evaluated against the new, still empty target record,
                // not against the source row.
                if (fieldRules[i].IsImportField)
                    if (!IsMatchRecord(targetRecord, fieldRules[i].ImportCondition, tableRule))
                        if (fieldRules[i].IsRequired)
                        {
                            if (!HandleError(DataTransferErrorType.etRequiredFieldNotMatch, -1,
                                string.Format(SRequiredFieldValue, tableRule.TargetTableFullName, fieldRules[i].TargetFieldName), fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                return false;
                        }
            }

            //引用字段赋值
            if (!DoSetFieldValue(sourceTable, targetTable, sourceRecord, targetRecord, fieldRules, tableRule, level, TGSPTransferMode.gtmAppend))
                return false;

            // An index of -1 is passed both to the event and to Table.Insert.
            bool canInsert = true;
            int index = -1;
            context = CreateContext(null, tableRule, sourceRecord, targetRecord, null, null, null);
            DoBeforeInsert(targetRecord, context, index, ref canInsert);

            if (!canInsert)
            {
                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // visited yet. Entries for other records are kept.
                for (int i = _exprFieldBuffer.Count - 1; i >= 0; i--)
                {
                    if (_exprFieldBuffer[i].TargetField.Record == targetRecord)
                    {
                        _exprFieldBuffer.RemoveAt(i);
                    }
                }
                return false;
            }

            //插入纪录
            try
            {
                bool executed = false;
                DoExecuteInsert(targetRecord, context, ref executed);
                if (!executed)
                    targetRecord.Table.Insert(index, targetRecord);
            }
            catch (Exception e)
            {
                // An insert failure defaults to ignore-record, which makes HandleError return
                // false and rethrows the original exception. A continue or ignore-field answer
                // swallows the failure, and AfterInsert still fires and true is returned.
                if (!HandleError(DataTransferErrorType.etAppendRecord, GetBRITETIXErrorCode(e), e.Message, null, context, DataTransferErrorAction.htIgnoreRecord))
                    throw;
            }
            DoAfterInsert(targetRecord, context);
            return true;
        }

        private void DoBeforeOverride(IGSPRecord targetRecord, DataTransferContext context, ref bool canOverride)
        {
            if (BeforeOverride != null)
            {
                var eventArgs = new TGSPDataTransferBeforeOverrideEventArgs(context, targetRecord, canOverride);
                BeforeOverride(this, eventArgs);
                canOverride = eventArgs.CanOverride;
            }
        }

        private void DoAfterOverride(IGSPRecord targetRecord, DataTransferContext context)
        {
            if (AfterOverride != null)
                AfterOverride(this, new TGSPDataTransferAfterOverrideEventArgs(context, targetRecord));
        }

        /// <summary>
        /// Lets BeforeOverride veto the change first, then checks the required override fields,
        /// then rewrites the fields with DoSetFieldValue. AfterOverride fires only when every step
        /// succeeded.
        /// </summary>
        private bool DoOverrideRecord(IGSPTable sourceTable, IGSPTable targetTable, IGSPRecord sourceRecord, IGSPRecord targetRecord,
            BRITETIXFieldRules fieldRules, BRITETIXTableRule tableRule, int level)
        {
            bool canOverride = true;
            DataTransferContext context = CreateContext(null, tableRule, sourceRecord, targetRecord, null, null, null);
            DoBeforeOverride(targetRecord, context, ref canOverride);
            if (!canOverride)
                return false;
            for (int i = 0; i < fieldRules.Count; i++)
            {
                // The override condition is evaluated against the existing target record, so its
                // current values decide whether the field may be rewritten.
                if (fieldRules[i].IsOverrideField)
                    if (!IsMatchRecord(targetRecord, fieldRules[i].OverrideCondition, tableRule))
                        if (fieldRules[i].IsRequired)
                        {
                            if (!HandleError(DataTransferErrorType.etRequiredFieldNotMatch, -1,
                                String.Format(SRequiredFieldValue, tableRule.TargetTableFullName, fieldRules[i].TargetFieldName), fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                return false;
                        }
            }

            //引用字段赋值
            if (!DoSetFieldValue(sourceTable, targetTable, sourceRecord, targetRecord,
                fieldRules, tableRule, level, TGSPTransferMode.gtmOverride))
            {
                return false;
            }
            DoAfterOverride(targetRecord, context);
            return true;
        }

        /// <summary>
        /// Decides whether a rule writes its field. An append uses the import flag and condition,
        /// an override uses the override flag and condition, and any other mode writes nothing.
        /// Conditions are always evaluated against the target record.
        /// </summary>
        private bool MatchFieldCondition(IGSPRecord sourceRecord, IGSPRecord targetRecord, BRITETIXFieldRule fieldRule, BRITETIXTableRule tableRule, TGSPTransferMode transferMode)
        {
            return ((transferMode == TGSPTransferMode.gtmAppend) && fieldRule.IsImportField && IsMatchRecord(targetRecord, fieldRule.ImportCondition, tableRule)) ||
                ((transferMode == TGSPTransferMode.gtmOverride) && fieldRule.IsOverrideField && IsMatchRecord(targetRecord, fieldRule.OverrideCondition, tableRule));
        }

        /// <summary>
        /// Implements the "?" source expression. It walks this table's own TargetRecordLists
        /// backwards from the current row, including the row itself, and returns the ID of the
        /// first produced record in the wanted master table. For example, header row 0 produced H
        /// with ID 17, and detail rows 1 to 3 produced nothing there, so row 3 checks rows 3, 2 and
        /// 1 and then finds 17 at row 0. Slots are filled only for tables that have detail tables,
        /// and -1 means no record was found.
        /// </summary>
        private int FindOneToNForeignKeyValue(IGSPRecord sourceRecord, BRITETIXTableRule tableRule, BRITETIXFieldRule fieldRule)
        {
            //1:N取从当前往前数的第一个纪录，日后需要添加其他的指定条件
            for (int i = sourceRecord.RecNo; i >= 0; i--)
            {
                IGSPRecordList recordList = tableRule.SourceTable.TargetRecordLists[i];
                if (recordList != null)
                {
                    for (int j = 0; j < recordList.Count; j++)
                    {
                        if (recordList[j].Table.TableSchema == fieldRule.TargetMasterTableSchema)
                        {
                            return recordList[j].ID;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Implements the "??" source expression. The source row is assumed to sit in a nested
        /// table, and its owner's RecNo is looked up in the master source table to find the
        /// produced record of the wanted target master table.
        /// </summary>
        private int FindNestedTableForeignKeyValue(IGSPRecord sourceRecord, BRITETIXTableRule tableRule, BRITETIXFieldRule fieldRule)
        {
            int masterRecNo = sourceRecord.Table.OwnerField.Record.RecNo;
            BRITETIXSourceTable masterSourceTable = tableRule.SourceTable.NestedTableMasterSourceTable;
            if (masterSourceTable == null)
                return -1;
            IGSPRecordList recordList = masterSourceTable.TargetRecordLists[masterRecNo];
            if (recordList == null)
                return -1;
            for (int i = 0; i < recordList.Count; i++)
            {
                if (recordList[i].Table.TableSchema == fieldRule.TargetMasterTableSchema)
                {
                    return recordList[i].ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills the target record in three passes: first it works out every foreign key value,
        /// then it writes those keys, links the parent key by level, and finally assigns the plain
        /// fields. It returns false when the record must be dropped.
        /// </summary>
        private bool DoSetFieldValue(IGSPTable sourceTable, IGSPTable targetTable, IGSPRecord sourceRecord, IGSPRecord targetRecord,
            BRITETIXFieldRules fieldRules, BRITETIXTableRule tableRule, int level, TGSPTransferMode transferMode)
        {
            // These are kept across loop iterations and passes, so an error context can carry the
            // fields of an earlier rule.
            IGSPField sourceField = null;
            IGSPField targetField = null;
            for (int i = 0; i < fieldRules.Count; i++)
            {
                if (MatchFieldCondition(sourceRecord, targetRecord, fieldRules[i], tableRule, transferMode))
                    if (fieldRules[i].TargetFieldIsForeignKey)
                    {
                        // The computed key is stored on the rule object itself,
                        // TargetForeignKeyValue, and the second pass reads it back from there.
                        targetField = targetRecord.GetFields(fieldRules[i].TargetFieldIndex);
                        if (fieldRules[i].SourceFieldIsForeignKey)
                        {
                            sourceField = sourceRecord.GetFields(fieldRules[i].SourceFieldIndex);
                            IGSPRecord masterRecord = sourceField.MasterRecord;
                            // A source row with no master record leads to an empty key.
                            if (masterRecord == null)
                                fieldRules[i].TargetForeignKeyValue = -1;
                            else
                            {
                                BRITETIXSourceTable masterSourceTable = fieldRules[i].SourceMasterTable;//源主表
                                if (masterSourceTable != null)
                                {
                                    // The source master exists but produced no target record.
                                    // Depending on the master table's setting, the detail record
                                    // is either dropped or gets an empty key.
                                    if (masterSourceTable.TargetRecordLists[masterRecord.RecNo] == null)    //未导入源主表
                                    {
                                        if (masterSourceTable.IgnoreDetailRecordWhenNotMatch)
                                            return false;
                                        fieldRules[i].TargetForeignKeyValue = -1;
                                    }
                                    else
                                    {
                                        IGSPRecordList matchMasterRecordList = masterSourceTable.TargetRecordLists[masterRecord.RecNo];//匹配主表的导入列表
                                        IList<TGSPTransferMode> matchMasterTransferModeList = masterSourceTable.TargetRecordListTransferModes[masterRecord.RecNo];
                                        bool found = false;
                                        TGSPTransferMode m = TGSPTransferMode.gtmAppend;
                                        // Takes the first produced master record in the target
                                        // master table, together with the mode stored at the same
                                        // index.
                                        for (int j = 0; j < matchMasterRecordList.Count; j++)
                                        {
                                            if (matchMasterRecordList[j].Table.TableSchema == fieldRules[i].TargetMasterTableSchema)
                                            {
                                                fieldRules[i].TargetForeignKeyValue = matchMasterRecordList[j].ID;
                                                m = matchMasterTransferModeList[j];
                                                found = true;
                                                break;
                                            }
                                        }
                                        if (!found)
                                        {
                                            if (masterSourceTable.IgnoreDetailRecordWhenNotMatch)
                                                return false;
                                            fieldRules[i].TargetForeignKeyValue = -1;
                                        }
                                        else if (m == TGSPTransferMode.gtmOverride &&
                                            masterSourceTable.IgnoreDetailRecordWhenOverride && tableRule.SourceTable.AllowIgnore)
                                            return false;
                                    }
                                }
                                else    //总体目标主表不在关联表规则中
                                {
                                    // The master table is not governed by the rule, so the source
                                    // ID is copied as it is and must exist in the target master
                                    // table. For example, a source key 42 with no record 42 in the
                                    // target master reports an invalid value.
                                    fieldRules[i].TargetForeignKeyValue = sourceRecord.GetFields(fieldRules[i].SourceFieldIndex).AsInteger;
                                    if (fieldRules[i].TargetForeignKeyValue != -1)
                                    {
                                        if (fieldRules[i].TargetMasterTableSchema.Table.FindByID(fieldRules[i].TargetForeignKeyValue) == null)
                                        {
                                            String errorMsg = string.Format(SInvalidForeignKeyValue, tableRule.SourceTableFullName, fieldRules[i].TargetForeignKeyValue);
                                            DataTransferContext context = CreateContext(fieldRules[i], tableRule, sourceRecord, targetRecord, sourceField, targetField, null);
                                            if (!HandleError(DataTransferErrorType.etInvalidFieldValue, -1, errorMsg, fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                                return false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //sourceColumn is invalid，字段名，直接用表达式赋值
                            //实现1:N关系的指定，取当前记录前面指定类型的第一个记录的ID
                            if (fieldRules[i].SourceExpr == "?")
                            {
                                fieldRules[i].TargetForeignKeyValue = FindOneToNForeignKeyValue(sourceRecord, tableRule, fieldRules[i]);
                            }
                            else if (fieldRules[i].SourceExpr == "??")
                            {
                                fieldRules[i].TargetForeignKeyValue = FindNestedTableForeignKeyValue(sourceRecord, tableRule, fieldRules[i]);
                            }
                            else if (fieldRules[i].SourceFieldIndex != -1)
                            {
                                if (sourceRecord.GetFields(fieldRules[i].SourceFieldIndex).IsNull)
                                {
                                    fieldRules[i].TargetForeignKeyValue = -1;
                                }
                                else
                                {
                                    fieldRules[i].TargetForeignKeyValue = sourceRecord.GetFields(fieldRules[i].SourceFieldIndex).AsInteger;
                                }
                            }
                            else
                            {
                                var sourceValue = sourceRecord.EvalExpr(fieldRules[i].SourceExpr);
                                if (sourceValue.IsInvalid || sourceValue.IsNull)
                                    fieldRules[i].TargetForeignKeyValue = -1;
                                else
                                    fieldRules[i].TargetForeignKeyValue = sourceValue.AsInteger;
                            }
                            // Every non-empty key is checked against the target master table, and
                            // a missing ID is reported with ignore-field as the default.
                            if (fieldRules[i].TargetForeignKeyValue != -1)
                            {
                                if (fieldRules[i].TargetMasterTableSchema.Table.FindByID(fieldRules[i].TargetForeignKeyValue) == null)
                                {
                                    String errorMsg = string.Format(SInvalidForeignKeyValue, tableRule.SourceTableFullName, fieldRules[i].TargetForeignKeyValue);
                                    DataTransferContext context = CreateContext(fieldRules[i], tableRule, sourceRecord, targetRecord, sourceField, targetField, null);
                                    if (!HandleError(DataTransferErrorType.etInvalidFieldValue, -1, errorMsg, fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                        return false;
                                }
                            }
                        }
                    }
            }
            //延迟赋引用字段(双方都是主外键字段)
            for (int i = 0; i < fieldRules.Count; i++)
            {
                // Keys are written only after all lookups have succeeded, so an early return above
                // leaves the record's key fields unchanged.
                if (MatchFieldCondition(sourceRecord, targetRecord, fieldRules[i], tableRule, transferMode))
                {
                    targetField = targetRecord.GetFields(fieldRules[i].TargetFieldIndex);
                    if (fieldRules[i].TargetFieldIsForeignKey)
                    {
                        if (fieldRules[i].TargetForeignKeyValue != -1)
                        {
                            targetField.AsInteger = fieldRules[i].TargetForeignKeyValue;
                        }
                        else if (!targetField.FieldSchema.Required)
                        {
                            // An empty key clears only optional fields. A required key field keeps
                            // whatever value it already had.
                            targetField.IsNull = true;
                        }
                    }
                }
            }
            //设置主表与当前记录的关系
            const int NoLevel = 0;

            // Parent linking runs only when the target table has a parent key, that key is still
            // null, and a level was assigned. Level 0 means a top-level record and leaves the
            // parent null.
            int parentKeyFieldIndex = tableRule.TargetTable.ParentKeyFieldIndex;
            if ((parentKeyFieldIndex != -1) && targetRecord.GetFields(parentKeyFieldIndex).IsNull && (level != -1))
            {
                int currentParentRecordID = -1;
                if (level != NoLevel)
                {
                    // Scans the target table backwards. The first record at the same level lends
                    // its parent, a record one level higher becomes the parent, and a record
                    // higher than that stops the scan. For example, existing levels [1, 3] and a
                    // new level-2 record skip the level-3 record and take the level-1 record as
                    // the parent. An appended record is not inserted yet, so only earlier records
                    // are seen.
                    for (int i = targetTable.RecordCount - 1; i >= 0; i--)
                    {
                        IGSPRecord record = targetTable.GetRecords(i);
                        int recordLevel = record.Level(null);
                        if (recordLevel == level)
                        {
                            currentParentRecordID = record.GetFields(parentKeyFieldIndex).AsInteger;
                            break;
                        }
                        else if (recordLevel == level - 1)
                        {
                            currentParentRecordID = record.ID;
                            break;
                        }
                        else if (recordLevel < level - 1)
                        {
                            break;
                        }
                    }

                    // When no parent was found the error defaults to ignore-field, and the parent
                    // key is then cleared below.
                    if (currentParentRecordID == -1)
                    {
                        String errorMsg = String.Format(SRecordLevelError, tableRule.TargetTableFullName);
                        DataTransferContext context = CreateContext(null, tableRule, sourceRecord, targetRecord, sourceField, targetField, null);
                        if (!HandleError(DataTransferErrorType.etInvalidRecordLevel, -1, errorMsg, null, context, DataTransferErrorAction.htIgnoreField))
                            return false;
                    }
                }
                if (currentParentRecordID != -1)
                    targetRecord.GetFields(parentKeyFieldIndex).AsInteger = currentParentRecordID;
                else
                    targetRecord.GetFields(parentKeyFieldIndex).IsNull = true;
            }

            //其他非外键字段赋值
            for (int i = 0; i < fieldRules.Count; i++)
            {

                // Reset for every rule, so an expression failure affects only its own field.
                bool invalidExpr = false;
                Object sourceValue = null;
                if (MatchFieldCondition(sourceRecord, targetRecord, fieldRules[i], tableRule, transferMode))
                    if (!fieldRules[i].TargetFieldIsForeignKey)
                    {
                        targetField = targetRecord.GetFields(fieldRules[i].TargetFieldIndex);
                        // Read-only target fields are skipped silently.
                        if (!targetField.Readonly)
                        {
                            if (fieldRules[i].SourceFieldIndex != -1)
                                sourceField = sourceRecord.GetFields(fieldRules[i].SourceFieldIndex);
                            else
                            {
                                sourceField = null;
                                try
                                {
                                    sourceValue = sourceRecord.EvalExpr(fieldRules[i].SourceExpr).AsVariant;
                                }
                                catch (Exception ex)
                                {
                                    // When the expression fails and the handler answers continue,
                                    // the flag prevents the null sourceValue from being written.
                                    invalidExpr = true;
                                    String errorMsg = string.Format(SInvalidSourceExpr, tableRule.SourceTableFullName, fieldRules[i].SourceExpr);
                                    DataTransferContext context = CreateContext(fieldRules[i], tableRule, sourceRecord, targetRecord, sourceField, targetField, sourceValue);
                                    if (!HandleError(DataTransferErrorType.etEvalSourceExpr, GetBRITETIXErrorCode(ex), errorMsg, fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                        return false;
                                }
                            }
                            try
                            {
                                TGSPBaseDataType baseFieldType = BRITETIXHelper.BaseDataTypeOf(targetField.DataType);
                                if (sourceField != null)
                                {
                                    // A missing source value never clears a required target field;
                                    // the existing value is kept.
                                    if ((sourceField.IsInvalid || sourceField.IsNull) && (targetField.FieldSchema.Required))
                                    {
                                        continue;
                                    }

                                    // Numeric text from a string or text source is
                                    // parsed with double.Parse, so "12.5" becomes 12.5. Formula
                                    // targets take the text as an expression instead.
                                    if ((baseFieldType == TGSPBaseDataType.bdtInteger ||
                                        baseFieldType == TGSPBaseDataType.bdtFloat) &&
                                        (sourceField.DataType == TGSPDataType.dtString || sourceField.DataType == TGSPDataType.dtText)
                                        && !sourceField.IsInvalid)
                                    {
                                        //源字段为文本格式的数字强制转换
                                        if (targetField.FieldKind == TGSPFieldKind.fkCalc)
                                            AddToExprFieldBuffer(sourceField, targetField, sourceField.AsString);
                                        else
                                            targetField.AsFloat = double.Parse(sourceField.AsString);
                                    }
                                    else
                                    {
                                        // A source expression that starts with '&' tells
                                        // AssignFieldValue to copy the source formula text rather
                                        // than its value.
                                        bool assignExpression = !String.IsNullOrEmpty(fieldRules[i].SourceExpr) && (fieldRules[i].SourceExpr[0] == '&');
                                        AssignFieldValue(sourceField, targetField, false, assignExpression);
                                    }
                                }
                                else
                                    if (!invalidExpr)
                                    {
                                        // A null expression result is not written into a required
                                        // field, while optional fields receive the null through
                                        // SetAsVariant.
                                        if (sourceValue == null)
                                        {
                                            if (targetField.FieldSchema.Required)
                                                continue;
                                        }
                                        targetField.SetAsVariant(sourceValue);
                                    }
                            }
                            catch (Exception ex)
                            {
                                // Any conversion or assignment failure in this rule is reported as
                                // an invalid field value, with ignore-field as the default.
                                string errorMsg = String.Format(SSetFieldValueError, tableRule.TargetTableFullName, targetField.FieldName, ex.Message);
                                DataTransferContext context = CreateContext(fieldRules[i], tableRule, sourceRecord, targetRecord, sourceField, targetField, sourceValue);
                                if (!HandleError(DataTransferErrorType.etInvalidFieldValue, GetBRITETIXErrorCode(ex),
                                    errorMsg, fieldRules[i], context, DataTransferErrorAction.htIgnoreField))
                                    return false;
                            }
                        }
                    }
            }
            return true;
        }

        /// <summary>
        /// 对目标字段赋值
        /// </summary>
        /// <param name="sourceField"></param>
        /// <param name="targetField"></param>
        /// <param name="isNegative"></param>
        /// <param name="isAssignExpression">是否赋值表达式(浅绿色&公式)</param>
        public void AssignFieldValue(IGSPField sourceField, IGSPField targetField, bool isNegative, bool isAssignExpression)
        {
            // The checks run in order. A formula source with the expression flag copies its
            // formula text, an invalid source is skipped, and a null plain source under the
            // expression flag clears the target. A null source then nulls the target, a formula
            // target buffers the value as text, and any other target gets a typed copy. Calls in
            // this file pass false for isNegative.
            if (sourceField.FieldKind == TGSPFieldKind.fkCalc)
            {
                //公式源字段
                if (isAssignExpression)
                {
                    if (targetField.FieldKind == TGSPFieldKind.fkCalc)
                        AddToExprFieldBuffer(sourceField, targetField, sourceField.Expression);
                    else
                        targetField.AsString = sourceField.Expression;
                    return;
                }
            }

            if (sourceField.IsInvalid)
                return;

            // When the expression flag is set and the plain source holds no data, a plain target
            // is cleared, so an expression assigned to it earlier does not survive.
            if (isAssignExpression && 
                (sourceField.FieldKind == TGSPFieldKind.fkNormalData) && sourceField.DataIsNull &&
                (targetField.FieldKind == TGSPFieldKind.fkNormalData))
            {
                //clear historical assigned expression here
                targetField.IsNull = true;
                return;
            }

            if (sourceField.IsNull)
            {
                targetField.IsNull = true;
                return;
            }

            // Formula targets receive the value as expression text, which is applied later in
            // Execute. String values are wrapped in single quotes, so a source value abc becomes
            // 'abc'.
            if (targetField.FieldKind == TGSPFieldKind.fkCalc)
            {
                if (targetField.BaseDataType == TGSPBaseDataType.bdtString)
                    AddToExprFieldBuffer(sourceField, targetField, "'" + sourceField.AsString + "'");
                else
                    AddToExprFieldBuffer(sourceField, targetField, sourceField.AsString);
                return;
            }

            switch (targetField.BaseDataType)
            {
                case TGSPBaseDataType.bdtInteger:
                    if (isNegative)
                        targetField.AsInteger = -sourceField.AsInteger;
                    else
                        targetField.AsInteger = sourceField.AsInteger;
                    break;
                case TGSPBaseDataType.bdtFloat:
                    if (isNegative)
                        targetField.AsFloat = -sourceField.AsFloat;
                    else
                        targetField.AsFloat = sourceField.AsFloat;
                    break;
                case TGSPBaseDataType.bdtDatetime:
                    // Date-times are copied as their float value, and negating a date-time throws
                    // with error code 13.
                    if (isNegative)
                        throw new BRITETIXException("表达式结果数据类型非法", 13);
                    targetField.AsFloat = sourceField.AsFloat;
                    break;
                case TGSPBaseDataType.bdtString:
                    // The wide-string accessor is used only when both fields are Unicode;
                    // otherwise the value is copied through AsString.
                    if (targetField.FieldSchema.IsUniCode && sourceField.FieldSchema.IsUniCode)
                        targetField.AsWideString = sourceField.AsWideString;
                    else
                        targetField.AsString = sourceField.AsString;
                    break;
                case TGSPBaseDataType.bdtBoolean:
                    targetField.AsBoolean = sourceField.AsBoolean;
                    break;
                // Base types not listed here leave the target field unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the pair together with its expression text so that Execute can write it later and
        /// DoAppendRecord can find it by target record.
        /// </summary>
        private void AddToExprFieldBuffer(IGSPField sourceField, IGSPField targetField, string expr)
        {
            _exprFieldBuffer.Add(new ExprFieldValue() { SourceField = sourceField, TargetField = targetField, Expr = expr });
        }
        #endregion

        #endregion
    }
}
