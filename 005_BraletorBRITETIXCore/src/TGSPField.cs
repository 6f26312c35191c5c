/*
 * Implements one field of a record: typed getters read straight from the owning record's storage,
 * and typed setters all funnel into one write path. Each public setter first calls
 * CheckReadonlyMode, then a DoSet method that checks and converts the type. While the table is
 * loading or the record is not placed (RecNo == -1) the value goes directly into storage;
 * otherwise DoSetData runs size, uniqueness and constraint checks, the record's before and after
 * hooks, index upkeep, observer notification and an update command inside a command-center
 * transaction. Pick lists, read-only rules, default values and formula dependency links are also
 * derived here from the field schema.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;
using Braletor.Common.IO;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// TGSPField类，字段对象的抽象基类
    /// </summary>
    public abstract class TGSPField : TGSPProvider, IGSPField
    {

        /// <summary>
        /// Schema this field takes its name, type, index and rules from; set by SetFieldSchema from
        /// the constructor, and left null when the field is built without an owner record.
        /// </summary>
        internal TGSPFieldSchema FFieldSchema;
        /// <summary>
        /// Value captured by SetDefaultValue after the default expression is written; stays null
        /// when there is no default parser or its result is invalid or null.
        /// </summary>
        private object _defaultValue;

        /// <summary>
        /// Resolved through the record and its table on every read, so it needs Owner to be set.
        /// </summary>
        public override TGSPDatabase Database
        {
            get
            {
                return Owner.Owner.Database;
            }
        }
        public string FieldName
        {
            get
            {
                return FFieldSchema.FieldName;
            }
        }
        public string AliasName
        {
            get
            {
                return FFieldSchema.AliasName;
            }
        }
        /// <summary>
        /// Position of the field in the table schema; the same schema index selects the field's
        /// data slot in Owner.FieldsData and its index file.
        /// </summary>
        public byte Index
        {
            get
            {
                return FFieldSchema.Index;
            }
        }
        public override TGSPDataType DataType
        {
            get
            {
                return FFieldSchema.DataType;
            }
        }
        /// <summary>
        /// Coarser grouping of DataType that most setters and checks switch on; DataType is still
        /// used where the exact declared type matters, such as string versus text or blob.
        /// </summary>
        public TGSPBaseDataType BaseDataType
        {
            get
            {
                return FFieldSchema.BaseDataType;
            }
        }
        public override string AsString
        {
            get
            {
                // The record formats the stored value as text; the setter instead parses text
                // according to the exact DataType through DoSetAsString.
                return Owner.GetStringVal(FFieldSchema);
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsString(value);
            }
        }
        public override int AsInteger
        {
            get
            {
                // BRITETIXFieldError may return instead of throwing. In that case the getter falls
                // through and returns 0.
                int result = 0;
                // Readable only for integer base types, so an Int64 field read here raises 7005
                // even when its value would fit in an int.
                if (BaseDataType == TGSPBaseDataType.bdtInteger)
                {
                    result = Owner.GetIntegerVal(FFieldSchema);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this, 7005);
                }
                return result;
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsInteger(value);
            }
        }
        public override System.Int64 AsInt64
        {
            get
            {
                System.Int64 result = 0;
                // Readable only when the base type is Int64; integer fields raise 7005 here and
                // must be read through AsInteger.
                if (BaseDataType == TGSPBaseDataType.bdtInt64)
                {
                    result = Owner.GetInt64Val(FFieldSchema);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this, 7005);
                }
                return result;
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsInt64(value);
            }
        }
        public System.DateTime AsDateTime
        {
            get
            {
                System.DateTime result = default(System.DateTime);
                // Readable only for datetime fields; the setter goes through DoSetAsDateTime,
                // which passes the DateTime itself on instead of an OLE Automation number.
                if (BaseDataType == TGSPBaseDataType.bdtDatetime)
                {
                    result = Owner.GetDateTimeVal(FFieldSchema);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型错误", this, 7005);
                }
                return result;
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsDateTime(value);
            }
        }
        public override double AsFloat
        {
            get
            {
                double result = 0;
                // Widening read: integer and Int64 values become doubles and a datetime is
                // returned as its OLE Automation date number, so callers can do arithmetic on all
                // of them; string, boolean and table fields raise 7005 and yield 0 if the error
                // returns.
                switch (BaseDataType)
                {
                    case TGSPBaseDataType.bdtInteger:
                        result = Owner.GetIntegerVal(FFieldSchema);
                        break;
                    case TGSPBaseDataType.bdtInt64:
                        result = Owner.GetInt64Val(FFieldSchema);
                        break;
                    case TGSPBaseDataType.bdtFloat:
                        result = Owner.GetFloatVal(FFieldSchema);
                        break;
                    case TGSPBaseDataType.bdtDatetime:
                        result = Owner.GetDateTimeVal(FFieldSchema).ToOADate();
                        break;
                    default:
                        BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this, 7005);
                        break;
                }
                return result;
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsFloat(value);
            }
        }
        public override bool AsBoolean
        {
            get
            {
                bool result = false;
                // Checks the exact DataType rather than BaseDataType, so only fields declared
                // dtBoolean qualify.
                if (DataType == TGSPDataType.dtBoolean)
                {
                    result = Owner.GetBooleanVal(FFieldSchema);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this, 7005);
                }
                return result;
            }
            set
            {
                CheckReadonlyMode();
                DoSetAsBoolean(value);
            }
        }
        public override string Expression
        {
            get
            {
                // The base field has no expression: reading raises 7019, and writing is routed to
                // DoSetExpression, which raises 42 unless a subclass overrides it.
                BRITETIXException.BRITETIXFieldError("当前字段类型不允许该操作", this, 7019);
                return "";
            }
            set
            {
                CheckReadonlyMode();
                DoSetExpression(value);
            }
        }
        public override object Value
        {
            get
            {
                object result = null;
                // Boxed value from the record's variant accessor; nested-table fields cannot be
                // read this way and raise 7005.
                if (DataType != TGSPDataType.dtTable)
                {
                    result = Owner.GetVariantVal(FFieldSchema);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this, 7005);
                }
                return result;
            }
            set
            {
                object LValue;
                // Null-like inputs as judged by VarIsNullEx are turned into a real null so
                // DoSetAsVariant takes its DoSetIsNull branch.
                if (BRITETIXHelper.VarIsNullEx(value))
                {
                    LValue = null;
                }
                else
                {
                    LValue = value;
                }
                CheckReadonlyMode();
                DoSetAsVariant(LValue);
            }
        }
        public override bool IsNull
        {
            get
            {
                return Owner.GetNullVal(FFieldSchema);
            }
            set
            {
                // A non-null state is reached only by writing a value, so false is refused with
                // 7011 and the method returns without touching storage.
                if (!value)
                {
                    BRITETIXException.BRITETIXFieldError("不允许设置为非空", this, 7011);
                    return;
                }
                CheckReadonlyMode();
                DoSetIsNull();
            }
        }
        public bool ExtStatus
        {
            get
            {
                // Flag bit fdsExtStatus in the field's data slot; unlike the value setters,
                // changing it touches only the status word, with no validation, command or
                // notification.
                return (DataStatus & TGSPFieldDataStatus.fdsExtStatus) == TGSPFieldDataStatus.fdsExtStatus;
            }
            set
            {
                CheckReadonlyMode();
                if (value)
                {
                    IncludeDataStatus(TGSPFieldDataStatus.fdsExtStatus);
                }
                else
                {
                    ExcludeDataStatus(TGSPFieldDataStatus.fdsExtStatus);
                }
            }
        }
        /// <summary>
        /// Record holding this field's storage; nearly every member dereferences it, while
        /// IsInvalid, Table and Context return a fallback when it is null.
        /// </summary>
        public TGSPRecord Owner
        {
            get;
            set;
        }
        /// <summary>
        /// Concrete schema view used for the rule, lookup and constraint settings that
        /// IGSPFieldSchema does not expose; it is the same object as FFieldSchema.
        /// </summary>
        internal TGSPFieldSchema TFieldSchema
        {
            get
            {
                return FieldSchema as TGSPFieldSchema;
            }
        }
        public IGSPFieldSchema FieldSchema
        {
            get
            {
                return FFieldSchema;
            }
        }
        /// <summary>
        /// CheckConstraint tests this property to skip nested-table fields, while MasterRecord
        /// tests the schema's FieldKind instead.
        /// </summary>
        public TGSPFieldKind FieldKind
        {
            get;
            set;
        }
        public bool Readonly
        {
            get
            {
                string LErrMsg;
                // Evaluates the read-only formula and rules on each read through DoGetReadonly and
                // drops the rule message that CheckWritable would report.
                return DoGetReadonly(out LErrMsg);
            }
        }
        public virtual TGSPRecord MasterRecord
        {
            get
            {
                // Only foreign-key fields have a master record; other kinds throw a
                // BRITETIXException directly instead of going through BRITETIXFieldError.
                if (FFieldSchema.FieldKind != TGSPFieldKind.fkForeignKey)
                {
                    throw new BRITETIXException("外键字段的FieldKind必需为fkForeignKey");
                }
                // The owner record looks the master record up from the foreign-key field schema.
                return Owner.GetMasterRecordObj((IGSPForeignKeyFieldSchema)(TGSPForeignKeyFieldSchema)FFieldSchema);
            }
            set
            {
                if (FFieldSchema.FieldKind != TGSPFieldKind.fkForeignKey)
                {
                    throw new BRITETIXException("外键字段的FieldKind必需为fkForeignKey");
                }
            }
        }
        public string AsWideString
        {
            get
            {
                // Passes AsString through GrandStrUtils.AnsiStrToUniStr on read and
                // UniStrToAnsiStr on write; the write then goes through the AsString setter and
                // its checks.
                return GrandStrUtils.AnsiStrToUniStr(AsString);
            }
            set
            {
                CheckReadonlyMode();
                AsString = GrandStrUtils.UniStrToAnsiStr(value);
            }
        }
        public virtual TGSPTable AsTable
        {
            get
            {
                // Base fields hold no nested table and return null; DoAssignData(TGSPField) relies
                // on this virtual member for bdtTable fields.
                return null;
            }
        }
        public bool DataIsNull
        {
            get
            {
                return Owner.GetDataIsNullVal(FFieldSchema);
            }
            set
            {
                if (!value)
                {
                    // Clearing the null-data flag is allowed only while the table is not in
                    // runtime mode or the record is not placed; it then writes the flag directly,
                    // skipping the readonly check and DoSetData.
                    if ((Owner.Table.Mode == TGSPMode.gmRuntime) && (Owner.RecNo != -1))
                    {
                        BRITETIXException.BRITETIXFieldError("不允许设置为非空", this, 7011);
                        return;
                    }
                    Owner.SetDataIsNullVal(TFieldSchema, false);
                    return;
                }
                // Setting true follows the same path as IsNull = true through DoSetDataIsNull,
                // which subclasses may override.
                CheckReadonlyMode();
                DoSetDataIsNull();
            }
        }
        public override bool IsInvalid
        {
            get
            {
                // A field detached from any record counts as invalid; otherwise the fdsInvalid bit
                // of the data slot decides. The setter writes through the owner, because
                // IncludeDataStatus refuses this bit.
                if (Owner == null)
                {
                    return true;
                }
                return (DataStatus & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid;
            }
            set
            {
                CheckReadonlyMode();
                Owner.SetInvalidVal(FFieldSchema, value);
            }
        }
        public bool IgnoreConstraint
        {
            get
            {
                // Per-field status bit; CheckConstraint passes it to DoCheckConstraint, where it
                // lets a required field stay empty when the field has no default expression.
                return (DataStatus & TGSPFieldDataStatus.fdsIgnoreConstraint) == TGSPFieldDataStatus.fdsIgnoreConstraint;
            }
        }
        public override TGSPContext Context
        {
            get
            {
                // Null for a detached field; members that call Context directly, such as
                // DoSetData, need an attached field.
                if (Table == null)
                {
                    return null;
                }
                return Table.Context;
            }
        }
        public override TGSPTable Table
        {
            get
            {
                if (Owner == null)
                {
                    return null;
                }
                return Owner.Owner;
            }
        }
        public override string Identity
        {
            get
            {
                // Path-style name: table Orders, record ID 5 and field Qty give #Orders.5.Qty;
                // inside a nested table the outer table, outer record ID and nested-table field
                // come first, as in #Orders.5.Lines.12.Qty.
                if (Owner.Owner.OwnerField != null)
                {
                    return string.Format("#{0}.{1}.{2}.{3}.{4}", Table.OwnerField.Table.Name, Table.OwnerField.Owner.ID, Table.OwnerField.FieldName, Owner.ID, FieldName);
                }
                return string.Format("#{0}.{1}.{2}", Table.Name, Owner.ID, FieldName);
            }
        }
        public override string Code
        {
            get
            {
                // Identifies the field by its schema name alone, with none of the table or record
                // prefix that Identity carries.
                return FieldName;
            }
        }

        /// <summary>
        /// TGSPField构造器
        /// </summary>
        /// <param name="AOwner"></param>TGSPRecord对象
        /// <param name="AIndex"></param>byte
        /// <summary>
        /// AOwner：记录对象
        /// AIndex：下标
        /// </summary>
        public TGSPField(TGSPRecord AOwner, byte AIndex)
        {
            ProviderType = TGSPProviderType.ptField;
            Owner = AOwner;
            // With an owner the schema is taken from the owner's table schema at AIndex; without
            // one the field stays without a schema until SetFieldSchema is called.
            if (Owner != null)
            {
                SetFieldSchema(Owner.Owner.TableSchema.FieldSchemas[AIndex]);
            }
        }
        /// <summary>
        /// 添加命令
        /// </summary>
        /// <param name="AOldFieldMemento"></param>字段数据流
        public void AddCommand(Stream AOldFieldMemento)
        {
            // Builds the update command for one field change: OldValue is copied from the memento
            // taken before the write, starting at position 0, and NewValue is serialized from the
            // field now, so this must run after the new value is stored. When the table does not
            // log commands the command is still added but flagged UnUsed.
            TGSPUpdateFieldCommand LCommand = new TGSPUpdateFieldCommand(Table.Model);
            LCommand.UnUsed = !Table.LogCommand();
            LCommand.RecordCommandInfo.DatabaseName = Database.Name;//数据库名
            LCommand.RecordCommandInfo.TableName = Owner.Table.FullNameEx();//表名
            LCommand.RecordCommandInfo.RecordID = Owner.ID;//记录编号
            LCommand.FieldName = FieldName;//字段名
            using (MemoryStreamEx LStream2 = new MemoryStreamEx())
            {
                LStream2.CopyFrom(AOldFieldMemento, 0);
                LCommand.OldValue = LStream2.ToArray();
            }
            using (MemoryStreamEx LStream = new MemoryStreamEx())
            {
                TGSPFieldStreamBuilder.Write(LStream, this, true);
                LCommand.NewValue = LStream.ToArray();
            }
            Context.CommandCenter.AddCommand(LCommand);
        }
        /// <summary>
        /// 公共赋值方法
        /// </summary>
        /// <param name="AField"></param>IGSPField类型
        public void Assign(IGSPField AField)
        {
            CheckReadonlyMode();
            // Unwraps the interface to its TGSPField implementation so DoAssignData(TGSPField) can
            // copy nested tables and the null or invalid state.
            DoAssignData(ModelIntf2Obj.ImplObjOf(AField));
        }
        /// <summary>
        /// 赋值方法
        /// </summary>
        /// <param name="AData"></param>IGEPData类型
        public void Assign(IGEPData AData)
        {
            CheckReadonlyMode();
            // Converts an expression result by this field's base type; see DoAssignData(IGEPData).
            DoAssignData(AData);
        }
        internal virtual void CheckConstraint(bool ACheckForeignKeyValue)
        {
            string LErrMsg;
            int LErrCode;
            // Re-validates the value already stored, rather than one being written, using the
            // record's fdsIgnoreConstraint bit; nested-table fields and values marked invalid are
            // skipped, and a failure reports the message and code DoCheckConstraint returned.
            if (FieldKind != TGSPFieldKind.fkNestedTable)
            {
                if (!Owner.GetInvalidVal(FFieldSchema))
                {
                    if (!DoCheckConstraint(Owner.GetVariantVal(FFieldSchema), ACheckForeignKeyValue, BRITETIXHelper.DataStatusContains(DataStatus, TGSPFieldDataStatus.fdsIgnoreConstraint), out LErrMsg, out LErrCode))
                    {
                        BRITETIXException.BRITETIXFieldError(LErrMsg, this, LErrCode, null);
                    }
                }
            }
        }
        /// <summary>
        /// 检查是否只读模式
        /// </summary>
        protected void CheckReadonlyMode()
        {
            // Raises error 62 only when all three hold: the record is placed in its table, the
            // table is in runtime mode and the record itself is read-only. Field-level read-only
            // formulas are checked separately by CheckWritable inside DoSetData.
            if ((Owner.RecNo != -1) && (Owner.Owner.Mode == TGSPMode.gmRuntime) && Owner.Readonly)
            {
                BRITETIXException.BRITETIXFieldError("当前操作不允许在只读模式下执行", this, 62);
            }
        }
        internal void CheckUnique()
        {
            // Post-write check on a placed record: the index node for the stored value includes
            // this record, so it must exist, and a count above one means another record shares the
            // value. The fallback message shows RecNo + 1 as a one-based row number; the error
            // code is 6003.
            BRITETIXDebug.Assert(Owner.RecNo != -1, "");
            if ((!TFieldSchema.IsUnique) || IsNull)
            {
                return;
            }
            TGSPIndexFile LIndexFile = BRITETIXModelUtils.FindIndexFile(Table, Index);
            BRITETIXDebug.Assert(LIndexFile != null, "");

            TGSPIndexRecordNode LIndexNode = LIndexFile.VarFind(Value);
            BRITETIXDebug.Assert((LIndexNode != null), "");
            if (LIndexNode.RecordCount > 1)
            {
                if (!string.IsNullOrEmpty(TFieldSchema.IsUniqueErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(TFieldSchema.IsUniqueErrMsg, this, 6003);
                }
                else if (!string.IsNullOrEmpty(TFieldSchema.DisplayName))
                {
                    BRITETIXException.BRITETIXFieldError(string.Format("{0}值不能重复", TFieldSchema.DisplayName), this, 6003);
                }
                else
                {
                    Owner.RaiseSetValException(TFieldSchema, string.Format("表[{0}]第{1}条记录字段[{2}]值不唯一", Table.Name, Owner.RecNo + 1, FieldName), 6003);
                }
            }
        }
        /// <summary>
        /// 检查当前状态是否可写
        /// </summary>
        protected void CheckWritable()
        {
            string LErrMsg;
            // Raises 7008 with a generic message when the field's own formula made it read-only,
            // or the firing rule's ConstraintErrMsg when a read-only rule did.
            if (DoGetReadonly(out LErrMsg))
            {
                if (string.IsNullOrEmpty(LErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(string.Format("当前字段[{0}]内容不能修改", FieldName), this, 7008);
                }
                else
                {
                    BRITETIXException.BRITETIXFieldError(LErrMsg, this);
                }
            }
        }
        protected virtual void CleanUp()
        {
        }
        /// <summary>
        /// 命令启用状态
        /// </summary>
        /// <returns></returns>是否启用命令
        protected bool CommandEnable()
        {
            // Delegates to the table; DoSetData uses it to decide whether to take a memento and
            // record an update command.
            bool result = Owner.Owner.CommandEnable();
            return result;
        }
        /// <summary>
        /// 比较字段对象
        /// </summary>
        /// <param name="AField"></param>字段对象
        /// <returns></returns>返回字段对象比较结果
        public TGSPCompareResult Compare(IGSPField AField)
        {
            // Unwraps to TGSPField and compares through the owner record, so the two fields may
            // belong to different records and use different schemas.
            TGSPCompareResult result = Compare(ModelIntf2Obj.ImplObjOf(AField));
            return result;
        }
        /// <summary>
        /// 比较对象
        /// </summary>
        /// <param name="AField"></param>字段对象
        /// <returns></returns>比较结果
        public TGSPCompareResult Compare(TGSPField AField)
        {
            TGSPCompareResult result = Owner.CompareFieldVal(AField.Owner, FFieldSchema, AField.FFieldSchema);
            return result;
        }
        /// <summary>
        /// 比较数据
        /// </summary>
        /// <param name="AData"></param>IGEPData类型对象
        /// <returns></returns>比较结果
        public TGSPCompareResult Compare(Braletor.GEP.Core.IGEPData AData)
        {
            // Compares the stored value with an expression result through the owner record.
            TGSPCompareResult result = Owner.CompareFieldVal(FFieldSchema, AData);
            return result;
        }
        public TGSPCompareResult Compare(object AValue)
        {
            TGSPCompareResult result;
            object LValue;
            // Null-like inputs are normalized to null first, as the Value setter does.
            if (BRITETIXHelper.VarIsNullEx(AValue))
            {
                LValue = null;
            }
            else
            {
                LValue = AValue;
            }
            result = Owner.CompareFieldVal(FFieldSchema, LValue);
            return result;
        }
        public Stream CreateMemento()
        {
            // Returns a new stream with the field's serialized state, which the caller owns;
            // DoSetData takes one before changing the value so AddCommand can record the old
            // state.
            Stream result = new MemoryStreamEx();
            TGSPFieldStreamBuilder.Write(result, this, true);
            return result;
        }
        public virtual void DoAssignData(TGSPField AField)
        {
            // Invalid sources leave this field untouched, null sources clear it, nested-table
            // fields copy table data, and any other value is passed boxed to DoSetAsVariant, which
            // parses it by this field's base type.
            if (AField.IsInvalid)
            {
                return;
            }
            if (AField.IsNull)
            {
                DoSetIsNull();
                return;
            }
            switch (BaseDataType)
            {
                case TGSPBaseDataType.bdtTable:
                    AsTable.AssignData(AField.AsTable);
                    break;
                default:
                    DoSetAsVariant(AField.Value);
                    break;
            }
        }
        public virtual void DoAssignData(IGEPData AData)
        {
            // Reads the source through the accessor matching this field's base type, so the
            // source's own conversion rules apply. Datetime fields take the source's float form;
            // DoSetData turns that OLE Automation number back into a DateTime for dtDateTime
            // fields.
            if (AData.IsInvalid)
            {
                return;
            }
            if (AData.IsNull)
            {
                DoSetIsNull();
                return;
            }
            switch (BaseDataType)
            {
                case TGSPBaseDataType.bdtFloat:
                    DoSetAsFloat(AData.AsFloat);
                    break;
                case TGSPBaseDataType.bdtString:
                    DoSetAsString(AData.AsString);
                    break;
                case TGSPBaseDataType.bdtInteger:
                    DoSetAsInteger(AData.AsInteger);
                    break;
                case TGSPBaseDataType.bdtInt64:
                    DoSetAsInt64(AData.AsInt64);
                    break;
                case TGSPBaseDataType.bdtBoolean:
                    DoSetAsBoolean(AData.AsBoolean);
                    break;
                case TGSPBaseDataType.bdtDatetime:
                    DoSetAsFloat(AData.AsFloat);
                    break;
                case TGSPBaseDataType.bdtTable:
                    BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
        }
        protected virtual void DoSetAsBoolean(bool AValue)
        {
            // Shape shared by the typed setters: check the type, then write storage directly while
            // loading or when the record is unplaced (no validation, command or notification),
            // otherwise go through DoSetData.
            if (DataType != TGSPDataType.dtBoolean)
            {
                Owner.RaiseSetValException(FFieldSchema, "当前数据类型不允许该操作", 7005);
                return;
            }
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetBooleanVal(FFieldSchema, AValue);
            }
            else
            {
                DoSetData(AValue);
            }

        }
        protected virtual void DoSetAsDateTime(System.DateTime AValue)
        {
            // Passes the DateTime itself to DoSetData, whereas the float route passes an OLE
            // Automation number that DoSetData converts back.
            if (TGSPBaseDataType.bdtDatetime != BaseDataType)
            {
                Owner.RaiseSetValException(FFieldSchema, "当前数据类型错误", 7005);
                return;
            }

            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetDateTimeVal(FFieldSchema, AValue);
            }
            else
            {
                DoSetData(AValue);
            }
        }
        protected virtual void DoSetAsFloat(double AValue, int precision = -1)
        {
            // Accepts float and datetime fields. The optional precision, supplied by the string
            // parser, rounds the value with GrandSysUtils.Round before DoSetData; the direct load
            // or unplaced write does not apply it.
            if ((BaseDataType != TGSPBaseDataType.bdtFloat) && (BaseDataType != TGSPBaseDataType.bdtDatetime))
            {
                Owner.RaiseSetValException(FFieldSchema, "当前数据类型不允许该操作", 7005);
                return;
            }
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetFloatVal(FFieldSchema, AValue, true);
                return;
            }
            if (precision != -1)
            {
                AValue = GrandSysUtils.Round(AValue, precision);
            }
            DoSetData(AValue);
        }
        protected virtual void DoSetAsInteger(int AValue)
        {
            // Widens by target: float and datetime fields go through DoSetAsFloat, Int64 fields
            // store the int as Int64 when writing directly, and string, boolean or table fields
            // raise 7005.
            switch (BaseDataType)
            {
                case TGSPBaseDataType.bdtFloat:
                    DoSetAsFloat(AValue);
                    break;
                case TGSPBaseDataType.bdtInteger:
                    if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
                    {
                        Owner.SetIntegerVal(FFieldSchema, AValue);
                    }
                    else
                    {
                        DoSetData(AValue);
                    }
                    break;
                case TGSPBaseDataType.bdtInt64:
                    if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
                    {
                        Owner.SetInt64Val(FFieldSchema, AValue);
                    }
                    else
                    {
                        DoSetData(AValue);
                    }
                    break;
                case TGSPBaseDataType.bdtDatetime:
                    DoSetAsFloat(AValue);
                    break;
                default:
                    Owner.RaiseSetValException(FFieldSchema, "当前数据类型不允许该操作", 7005);
                    break;
            }
        }
        protected virtual void DoSetAsInt64(System.Int64 AValue)
        {
            // Same routing as DoSetAsInteger except that integer fields are not listed, so an
            // Int64 is never narrowed and an integer field raises 7005.
            switch (BaseDataType)
            {
                case TGSPBaseDataType.bdtFloat:
                    DoSetAsFloat(AValue);
                    break;
                case TGSPBaseDataType.bdtInt64:
                    if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
                    {
                        Owner.SetInt64Val(FFieldSchema, AValue);
                    }
                    else
                    {
                        DoSetData(AValue);
                    }
                    break;
                case TGSPBaseDataType.bdtDatetime:
                    DoSetAsFloat(AValue);
                    break;
                default:
                    Owner.RaiseSetValException(FFieldSchema, "当前数据类型不允许该操作", 7005);
                    break;
            }
        }
        public void DoSetAsString_SetAsString_Boolean(string AValue)
        {
            // Trims and upper-cases, so ' true ' and 't' both become true; accepted texts are T,
            // TRUE, 1 and F, FALSE, 0, empty text clears the field, and anything else raises 30.
            AValue = (AValue == null) ? "" : AValue.Trim().ToUpper();
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
            }
            else if ((AValue.Equals("T", StringComparison.OrdinalIgnoreCase))
                || (AValue.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                || (AValue.Equals("1", StringComparison.OrdinalIgnoreCase)))
            {
                DoSetAsBoolean(true);
            }
            else if ((AValue.Equals("F", StringComparison.OrdinalIgnoreCase))
                || (AValue.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                || (AValue.Equals("0", StringComparison.OrdinalIgnoreCase)))
            {
                DoSetAsBoolean(false);
            }
            else
            {
                Owner.RaiseSetValException(FFieldSchema, string.Format("非法布尔值[{0}]", AValue), 30);
            }
        }
        public void DoSetAsString_SetAsString_Integer(string AValue)
        {
            // Parses through Int64 first so out-of-range text is told apart from malformed text:
            // '3000000000' parses but exceeds int.MaxValue 2147483647 and raises 8, while 'abc'
            // raises 26 with the conversion message appended.
            AValue = (AValue == null) ? "" : AValue.Trim();
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
                return;
            }
            System.Int64 LValue;
            try
            {
                LValue = Convert.ToInt64(AValue);
            }
            catch (Exception LException)
            {
                LValue = 0;
                Owner.RaiseSetValException(FFieldSchema, string.Format("非法整数值[{0}]" + LException.Message, AValue), 26, LException);
            }
            if ((LValue < int.MinValue) || (LValue > int.MaxValue))
            {
                Owner.RaiseSetValException(FFieldSchema, string.Format("数值越界，范围必须在[{0}, {1}]之间", int.MinValue, int.MaxValue), 8);
            }
            DoSetAsInteger((int)LValue);
        }
        public void DoSetAsString_SetAsString_Int64(string AValue)
        {
            // Same flow as the integer parser without the range check, since the target is already
            // Int64.
            AValue = (AValue == null) ? "" : AValue.Trim();
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
                return;
            }
            System.Int64 LValue;
            try
            {
                LValue = Convert.ToInt64(AValue);
            }
            catch (Exception LException)
            {
                LValue = 0;
                Owner.RaiseSetValException(FFieldSchema, string.Format("非法整数值[{0}]" + LException.Message, AValue), 26, LException);
            }
            DoSetAsInt64(LValue);
        }
        public void DoSetAsString_SetAsString_Float(string AValue)
        {
            AValue = (AValue == null) ? "" : AValue.Trim();
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
                return;
            }
            double LValue;
            // Uses double.TryParse with the current culture; a malformed number raises 28 and
            // nothing is written.
            if (!double.TryParse(AValue, out LValue))
            {
                Owner.RaiseSetValException(FFieldSchema, string.Format("非法数值[{0}]", AValue), 28);
                return;
            }
            // Counts digits after the decimal point to keep the typed precision: '12.345' has
            // length 6 and '.' at 2, giving 6 - 2 - 1 = 3. Without a point IndexOf is -1, so '42'
            // gives 2 - (-1) - 1 = 2, which leaves a whole number unchanged.
            int precision = AValue.Length - AValue.IndexOf('.') - 1;
            DoSetAsFloat(LValue, precision);
        }
        public void DoSetAsString_SetAsString_Datetime(string AValue)
        {
            // Whitespace-only text clears the field; otherwise ChsStrToDateTime parses it, and any
            // failure in the try block, including one raised by DoSetAsDateTime, is reported as
            // code 29 with the inner exception attached.
            if (AValue == null || string.IsNullOrEmpty(AValue.Trim()))
            {
                DoSetIsNull();
                return;
            }
            try
            {
                DateTime LValue = GrandStrUtils.ChsStrToDateTime(AValue);
                DoSetAsDateTime(LValue);
            }
            catch (Exception LException)
            {
                Owner.RaiseSetValException(FFieldSchema, string.Format("非法日期格式[{0}]" + LException.Message, AValue), 29, LException);
            }
        }
        public void DoSetAsString_SetAsString_String(string AValue)
        {
            // Trims only when the schema's TrimSpace is set; an empty result clears the field, so
            // '' and null end up stored alike.
            if (TFieldSchema.TrimSpace && AValue != null)
            {
                AValue = AValue.Trim();
            }
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
                return;
            }
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetStringVal(FFieldSchema, AValue);
            }
            else
            {
                DoSetData(AValue);
            }
        }
        public void DoSetAsString_SetAsString_Memo(string AValue)
        {
            // Text fields are never trimmed here and are written with SetTextVal when storing
            // directly.
            if (string.IsNullOrEmpty(AValue))
            {
                DoSetIsNull();
                return;
            }
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetTextVal(FFieldSchema, AValue);
            }
            else
            {
                DoSetData(AValue);
            }
        }
        public void DoSetAsBlob(string AValue)
        {
            // Converts text to bytes with BRITETIXHelper.StringToBlob and stores them through the
            // byte overload.
            DoSetAsBlob(BRITETIXHelper.StringToBlob(AValue, false));
        }
        public void DoSetAsBlob(byte[] AValue)
        {
            // Null or zero-length arrays clear the field instead of storing an empty blob.
            if ((AValue == null) || (AValue.Length == 0))
            {
                DoSetIsNull();
                return;
            }
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetBlobVal(FFieldSchema, AValue);
            }
            else
            {
                DoSetData(AValue);
            }
        }
        protected virtual void DoSetAsString(string AValue)
        {
            // Dispatches on the exact DataType: the five small integer types share the parser with
            // the int range check, dtDouble and dtDecimal share the float parser, and dtString and
            // dtText differ in trimming. Other types, such as nested tables, only hit a debug
            // assertion.
            switch (DataType)
            {
                case TGSPDataType.dtBoolean:
                    DoSetAsString_SetAsString_Boolean(AValue);
                    break;
                case TGSPDataType.dtLongInt:
                case TGSPDataType.dtShortInt:
                case TGSPDataType.dtByte:
                case TGSPDataType.dtSmallInt:
                case TGSPDataType.dtWord:
                    DoSetAsString_SetAsString_Integer(AValue);
                    break;
                case TGSPDataType.dtInt64:
                    DoSetAsString_SetAsString_Int64(AValue);
                    break;
                case TGSPDataType.dtDouble:
                case TGSPDataType.dtDecimal:
                    DoSetAsString_SetAsString_Float(AValue);
                    break;
                case TGSPDataType.dtDateTime:
                    DoSetAsString_SetAsString_Datetime(AValue);
                    break;
                case TGSPDataType.dtString:
                    DoSetAsString_SetAsString_String(AValue);
                    break;
                case TGSPDataType.dtText:
                    DoSetAsString_SetAsString_Memo(AValue);
                    break;
                case TGSPDataType.dtBlob:
                    DoSetAsBlob(AValue);
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }

        }
        public string DoSetAsVariant_VariantToString(object AValue)
        {
            // Non-array values use ToString; arrays get a comma after each element, so an array of
            // 1 and 2 gives '1,2,', and null gives an empty string.
            if (AValue == null)
            {
                return "";
            }
            if (!(AValue is Array))
            {
                return AValue.ToString();
            }
            Array LArray = (Array)AValue;
            StringBuilder LBuilder = new StringBuilder();
            foreach (object LValue in LArray)
            {
                LBuilder.Append(LValue.ToString());
                LBuilder.Append(",");
            }
            return LBuilder.ToString();
        }
        protected virtual void DoSetAsVariant(object AValue)
        {
            // Converts a boxed value by this field's type; parsing goes through ToString, so a
            // numeric string and a number are handled the same way.
            if (AValue == null)
            {
                DoSetIsNull();
                return;
            }
            // Blob fields take byte arrays as they are; other values are turned into text and then
            // into bytes through DoSetAsString.
            if (DataType == TGSPDataType.dtBlob)
            {
                if (AValue is byte[])
                {
                    DoSetAsBlob((byte[])AValue);
                    return;
                }
                else
                {
                    DoSetAsString(DoSetAsVariant_VariantToString(AValue));
                    return;
                }
            }
            // The catch below wraps every failure in this block, both parse errors and errors
            // raised by the setters and DoSetData, as 7020 with the original message appended.
            try
            {
                switch (BaseDataType)
                {
                    case TGSPBaseDataType.bdtFloat:
                    case TGSPBaseDataType.bdtDatetime:
                        // A DateTime becomes its OLE Automation number; anything else is parsed as
                        // a double from its text.
                        if (AValue is System.DateTime)
                        {
                            DoSetAsFloat(((System.DateTime)AValue).ToOADate());
                        }
                        else
                        {
                            DoSetAsFloat(double.Parse(AValue.ToString()));
                        }
                        break;
                    case TGSPBaseDataType.bdtString:
                        DoSetAsString(AValue.ToString());
                        break;
                    case TGSPBaseDataType.bdtInteger:
                        DoSetAsInteger(int.Parse(AValue.ToString()));
                        break;
                    case TGSPBaseDataType.bdtInt64:
                        DoSetAsInt64(System.Int64.Parse(AValue.ToString()));
                        break;
                    case TGSPBaseDataType.bdtBoolean:
                        // Boxed ints map 0 to false and any other value to true; all other inputs
                        // go through Boolean.Parse, so 'True' works but the text '1' fails.
                        if (AValue is int)
                        {
                            if (((int)AValue) == 0)
                            {
                                DoSetAsBoolean(false);
                            }
                            else
                            {
                                DoSetAsBoolean(true);
                            }

                        }
                        else
                            DoSetAsBoolean(Boolean.Parse(AValue.ToString()));
                        break;
                    default:
                        BRITETIXException.BRITETIXFieldError("嵌套表字段不能直接赋值", this, 7020);
                        break;
                }
            }
            catch (Exception AException)
            {
                BRITETIXException.BRITETIXFieldError("未处理异常" + AException.Message, this, 7020, AException);
            }

        }
        protected void DoCheckUnique(object AValue, bool AIgnoreConstraint)
        {
            // Pre-write check: it runs before DoSetVariantValue, so the index still files this
            // record under its old value. A node for the new value holding two or more records, or
            // one record other than this owner, means the value is taken and raises 6004; no node
            // means the value is free.
            if (AIgnoreConstraint || (!TFieldSchema.IsUnique) || (AValue == null))
            {
                return;
            }
            TGSPIndexFile LIndexFile = BRITETIXModelUtils.FindIndexFile(Table, FFieldSchema.Index);
            BRITETIXDebug.Assert(LIndexFile != null, "");

            TGSPIndexRecordNode LIndexNode = LIndexFile.VarFind(AValue);
            if (LIndexNode == null)
            {
                return;
            }
            bool CheckResult;
            if (LIndexNode.RecordCount > 1)
            {
                CheckResult = false;
            }
            else
            {
                CheckResult = object.ReferenceEquals(LIndexNode.GetRecords(0), this.Owner);
            }
            if (!CheckResult)
            {
                if (!string.IsNullOrEmpty(FFieldSchema.IsUniqueErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(FFieldSchema.IsUniqueErrMsg, this, 6004);
                }
                else if (!string.IsNullOrEmpty(FFieldSchema.DisplayName))
                {
                    BRITETIXException.BRITETIXFieldError(string.Format("{0}值不能重复", FFieldSchema.DisplayName), this, 6004);
                }
                else
                {
                    Owner.RaiseSetValException(FFieldSchema, string.Format("表[{0}]字段[{1}]值不唯一", Owner.Owner.FullName, FieldName), 6004);
                }
            }
        }
        public void DoSetData_DoCheckValueSize(object AValue)
        {
            if (AValue == null)
                return;
            string LStr;
            // Integer fields are checked against the range of their exact DataType by
            // DoCheckIntRange. String fields are trimmed per the schema and must fit both 255 ANSI
            // bytes (code 27) and StrLength characters, where a StrLength of 0 means 255 (code
            // 7006). Text fields are limited only when StrLength is non-zero.
            if (TFieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger)
            {
                string LErrMsg;
                int LErrCode;
                if (!BRITETIXModelUtils.DoCheckIntRange(TFieldSchema.DataType, (int)AValue, out LErrMsg, out LErrCode))
                {
                    Owner.RaiseSetValException(FFieldSchema, LErrMsg, LErrCode);
                }
            }
            else if (TFieldSchema.DataType == TGSPDataType.dtString)
            {
                LStr = BRITETIXModelUtils.DoTrimString(TFieldSchema, AValue as string);
                if (BRITETIXHelper.GetAnsiStringLength(LStr) > 255)
                {
                    Owner.RaiseSetValException(FFieldSchema, "字符串长度必须<=255", 27);
                }
                int LMaxLen = TFieldSchema.StrLength;
                if (LMaxLen == 0)
                {
                    LMaxLen = 255;
                }
                if (LStr.Length > LMaxLen)
                {
                    Owner.RaiseSetValException(FFieldSchema, string.Format("字符串长度超出定义值[{0}]", LMaxLen.ToString()), 7006);
                }
                if (string.IsNullOrEmpty(LStr))
                {
                    AValue = null;
                }
                else
                {
                    AValue = LStr;
                }
            }
            else if (TFieldSchema.DataType == TGSPDataType.dtText)
            {
                LStr = BRITETIXModelUtils.DoTrimString(TFieldSchema, AValue as string);
                if (TFieldSchema.StrLength != 0 && LStr.Length > TFieldSchema.StrLength)
                {
                    Owner.RaiseSetValException(FFieldSchema, string.Format("字符串长度超出定义值[{0}]", TFieldSchema.StrLength), 7006);
                }
                if (string.IsNullOrEmpty(LStr))
                {
                    AValue = null;
                }
                else
                {
                    AValue = LStr;
                }
            }
        }

        protected virtual void DoSetData(object AValue)
        {
            object OldValue;
            Stream LMemento = null;
            TGSPTable LTable = Owner.Owner;
            // Runtime write path shared by the typed setters, entered only for a placed record in
            // a runtime table as the assertion expects. It returns early when nothing changes,
            // validates, then applies the change inside an observer lock and a command-center
            // transaction.
            BRITETIXDebug.Assert(LTable.Mode == TGSPMode.gmRuntime, "");
            // Field-level read-only formula and rules are checked before anything else is read.
            CheckWritable();
            // The old value feeds the no-change test, the key-value macro usage check and
            // DoAfterDataFieldChanged; a blob's old value is taken in string form.
            if (DataIsNull)
            {
                OldValue = null;
            }
            else if (FFieldSchema.DataType == TGSPDataType.dtBlob)
            {
                OldValue = Owner.GetStringVal(FFieldSchema);
            }
            else
            {
                OldValue = Owner.GetVariantVal(FFieldSchema);
            }
            // The float route delivers datetimes as OLE Automation numbers; turning them back into
            // DateTime lets the comparison and storage see the declared type.
            if ((FFieldSchema.DataType == TGSPDataType.dtDateTime) && (AValue is double))
            {
                AValue = System.DateTime.FromOADate((double)AValue);
            }

            // String-based types, blobs among them, are normalized before comparing, so writing ''
            // over a null value is treated as no change.
            if (FFieldSchema.BaseDataType == TGSPBaseDataType.bdtString)
            {
                bool BValue;
                if (FFieldSchema.DataType == TGSPDataType.dtBlob && AValue is byte[])
                {
                    BValue = ((byte[])AValue) == null || ((byte[])AValue).Length == 0;
                }
                else
                {
                    BValue = string.IsNullOrEmpty((string)AValue);
                }
                if (BValue)//往字符串或大字段里设置值时如果new出一个空字符串或零长度的byte数组,就当设置为null
                {
                    AValue = null;
                }

                //如果是字符串
                if (object.Equals(OldValue, AValue))//值没发生改变直接退出
                {
                    return;
                }
            }
            else
            {
                // Float comparison: both null is no change; a non-null new value is rounded with
                // DoRoundFloatVal and compared with SameValue, so a difference that rounding
                // removes is no change, and the rounded value is what gets stored.
                if (FFieldSchema.BaseDataType == TGSPBaseDataType.bdtFloat)
                {
                    if (OldValue == null)
                    {
                        if (AValue == null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (AValue != null)
                        {
                            double oldAValue = (double)OldValue;
                            double AValueN = Owner.DoRoundFloatVal(FFieldSchema, (double)AValue);
                            if (GrandSysUtils.SameValue(oldAValue, AValueN))//值没发生改变直接退出
                            {
                                return;
                            }
                            AValue = AValueN;
                        }
                    }
                }
                else
                {
                    if (object.Equals(OldValue, AValue))//值没发生改变直接退出
                    {
                        return;
                    }
                }
            }

            // Validation comes before any state is touched: size first, then uniqueness, then the
            // schema constraints.
            DoSetData_DoCheckValueSize(AValue);
            // Context-wide flag read once so the checks here and the registration at the end
            // agree.
            bool LInIgnoreFieldConstraint = Context.InIgnoreFieldConstraint;
            DoCheckUnique(AValue, LInIgnoreFieldConstraint);

            string LErrMsg;
            int LErrCode;
            if (!DoCheckConstraint(AValue, true, LInIgnoreFieldConstraint, out LErrMsg, out LErrCode))
            {
                BRITETIXException.BRITETIXFieldError(LErrMsg, this, LErrCode);
            }
            // Clearing a key-value macro code is refused with code 31 while the table reports the
            // old code as in use.
            if ((TFieldSchema.IsKeyValueMacroCode) && (AValue == null) && LTable.KeyValueMacroCodeUsed((string)OldValue))
            {
                Owner.RaiseSetValException(TFieldSchema, string.Format("表[{0}]键值宏[{1}]被使用", LTable.FullName, OldValue), 31);
            }

            // Observers stay locked for the whole change and are released in the outer finally,
            // even when the transaction is rolled back.
            Context.BeginLockObservers();
            try
            {
                Context.CommandCenter.BeginTransaction();
                try
                {
                    // The record's before-change hook can veto; the transaction is then closed
                    // normally and nothing is written.
                    if (!Owner.DoBeforeDataFieldChanged(this, AValue))
                    {
                        Context.CommandCenter.EndTransaction();
                        return;
                    }
                    // The memento is taken before the value changes, so it captures the old state
                    // that AddCommand copies into OldValue.
                    if (CommandEnable())
                    {
                        LMemento = CreateMemento();
                    }
                    else
                    {
                        if (LMemento != null)
                        {
                            LMemento.Dispose();
                            LMemento = null;
                        }
                    }
                    // Opens a context update that EndUpdate closes after the notifications below.
                    Context.BeginUpdate();
                    // The record is removed from this field's index before the value changes and
                    // re-added in the finally block, so it is filed under its new key and stays
                    // indexed even if the write throws.
                    TGSPIndexFile LIndexFile = BRITETIXModelUtils.FindIndexFile(Owner.Owner, TFieldSchema.Index);
                    if (LIndexFile != null)
                    {
                        LIndexFile.RemoveRecord(Owner);
                    }
                    try
                    {
                        DoSetVariantValue(AValue);
                    }
                    finally
                    {
                        if (LIndexFile != null)
                        {
                            LIndexFile.AddRecord(Owner);
                        }
                    }

                    // Runs after the index is rebuilt and receives the old value.
                    Owner.DoAfterDataFieldChanged(this, OldValue);
                    //通知观察员
                    NotifyUpdateField();
                    // Recording the command after the store lets AddCommand serialize the new
                    // value; clearing LMemento keeps the finally block from disposing it.
                    if (LMemento != null)
                    {
                        AddCommand(LMemento);
                        LMemento = null;
                    }
                    try
                    {
                        // If closing the update fails it is cancelled and the exception reaches
                        // the catch below, which rolls the command transaction back.
                        Context.EndUpdate();
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        throw;
                    }
                    Context.CommandCenter.EndTransaction();
                    // When constraints were being ignored, a field whose skipped rules matter
                    // (required without a default expression, or unique) is registered with the
                    // context.
                    if (LInIgnoreFieldConstraint && ((FFieldSchema.Required && string.IsNullOrEmpty(FFieldSchema.DefaultExpr)) || FFieldSchema.IsUnique))
                    {
                        Context.AddIgnoreConstraintField(this);
                    }
                }
                catch
                {
                    // Any exception inside the transaction rolls the command center back before
                    // being rethrown.
                    Context.CommandCenter.Rollback();
                    throw;
                }
            }
            finally
            {
                // Disposes a memento that was taken but not handed to AddCommand.
                if (LMemento != null)
                {
                    LMemento.Dispose();
                }
                Context.EndLockObservers();
            }

        }
        public virtual void DoSetExpression(string AValue)
        {
            // Base fields reject expressions with code 42; the Expression setter ends here.
            BRITETIXException.BRITETIXFieldError("不允许该操作", this, 42);
        }
        protected virtual void DoSetIsNull()
        {
            // Clears directly while loading or for an unplaced record; otherwise null goes through
            // DoSetData, so the required-field check, update command and notifications apply.
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                Owner.SetNullVal(FFieldSchema, true);
            }
            else
            {
                DoSetData(null);
            }

        }
        protected virtual void DoSetDataIsNull()
        {
            // Hook behind DataIsNull = true; by default it is the same as clearing the value.
            DoSetIsNull();
        }
        /// <summary>
        /// 排除数据状态
        /// </summary>
        /// <param name="AStatus"></param>数据状态
        public void ExcludeDataStatus(TGSPFieldDataStatus AStatus)
        {
            // fdsInvalid and fdsNull are changed through the owner's SetInvalidVal and SetNullVal,
            // so they are refused here with a debug assertion.
            if ((AStatus == TGSPFieldDataStatus.fdsInvalid) || (AStatus == TGSPFieldDataStatus.fdsNull))
            {
                BRITETIXDebug.Assert(false, "");
                return;
            }
            if (IsDataStatus(AStatus))
            {
                // XOR only clears here because the bit is known to be set: with Status
                // fdsExtStatus | fdsIgnoreConstraint and AStatus fdsExtStatus, only
                // fdsIgnoreConstraint remains.
                FieldDataRec.Status = FieldDataRec.Status ^ AStatus;
            }
        }
        public bool IsDataStatus(TGSPFieldDataStatus statu)
        {
            // True only when every bit of statu is set, so a combined mask needs all of its flags.
            return (FieldDataRec.Status & statu) == statu;
        }
        /// <summary>
        /// 字段存储数据状态
        /// </summary>
        public TGSPFieldDataStatus DataStatus
        {
            get
            {
                // Read from the field's slot in Owner.FieldsData on each access.
                return FieldDataRec.Status;
            }
        }
        /// <summary>
        /// 为Null值的Field添加为空的数据
        /// </summary>
        /// <param name="result"></param>BRITETIXPickItemList类对象
        public void GetPickList_AddNullStrToPickList(BRITETIXPickItemList result)
        {
            IGEPData LData;
            // Adds a leading empty-choice item only for optional fields with a LookupNullStr; the
            // displayed text comes from LookupNullStrParser when there is one, evaluated on the
            // owner record, and an invalid or null result drops the item. Its PickResult is an
            // empty string.
            string LNullStr = TFieldSchema.LookupNullStr;
            if (!this.TFieldSchema.Required && !string.IsNullOrEmpty(LNullStr))
            {
                if (TFieldSchema.LookupNullStrParser != null)
                {
                    Owner.Evaluate(TFieldSchema.LookupNullStrParser);
                    LData = TFieldSchema.LookupNullStrParser.ResultData;
                    if (LData.IsInvalid || LData.IsNull)
                    {
                        return;
                    }
                    LNullStr = LData.AsString;
                }
                TGSPPickItem LPickItem = new TGSPPickItem();
                LPickItem.DisplayText = LNullStr;
                LPickItem.PickResult = string.Empty;
                result.Add(LPickItem);
            }
        }
        /// <summary>
        /// 得到查询表的值列表
        /// </summary>
        /// <param name="result"></param>BRITETIXPickItemList类对象
        public void GetPickList_GetLookupTablePickList(BRITETIXPickItemList result)
        {
            // Table lookup: the referenced table is resolved from LookupTableName through the
            // table schema's reference path.
            GetPickList_AddNullStrToPickList(result);//添加空值
            TGSPRecordList LRecordList;
            string LCondition;
            int i;
            TGSPRefProviders LRefProviders;
            TGSPTable ReferenceTable;
            //得构查询表的目标对象
            TGSPRefInfo LRefPath = Owner.Owner.TableSchema.GetRefPath(TFieldSchema.LookupTableName);
            BRITETIXDebug.Assert(LRefPath != null, "");
            ReferenceTable = Owner.GetRefTable(LRefPath) as TGSPTable;
            BRITETIXDebug.Assert(ReferenceTable != null, "");
            //构造查询条件
            LCondition = TFieldSchema.LookupCondition;
            // Conditions containing '?' are filled from the owner record; if that fails the whole
            // list, including the empty-choice item, is cleared and returned.
            if (LCondition.IndexOf('?') != -1)
            {
                try
                {
                    LCondition = TGSPParamTransfer.Execute(Owner, LCondition);
                }
                catch
                {
                    result.Clear();
                    return;
                }
            }
            // While the context is inside an update and a description or result parser is not
            // simple, the update count is cleared during evaluation, saved here and restored in
            // the finally block.
            bool NeedClearUpdate = ((Context.UpdateCount > 0) && ((!BRITETIXModelUtils.IsSimpleParser(TFieldSchema.LookupDescriptionParser)) || (!BRITETIXModelUtils.IsSimpleParser(TFieldSchema.LookupResultParser))));
            int LUpdateCount = 0;
            if (NeedClearUpdate)
            {
                LUpdateCount = Context.ProviderCenter.ClearUpdateCount();
            }
            try
            {
            // Each matching record yields one item; an invalid description or result becomes an
            // empty string instead of dropping the item, and one LRefProviders is shared by all
            // evaluations.
            LRecordList = ReferenceTable.CreateRecordObjectList(LCondition, false, true);
            using (LRefProviders = new TGSPRefProviders())
            {
                for (i = 0; i < LRecordList.Count; i++)
                {
                    LRecordList[i].Evaluate(TFieldSchema.LookupDescriptionParser, LRefProviders);
                    IGEPData LData1 = TFieldSchema.LookupDescriptionParser.ResultData;
                    TGSPPickItem LPickItem = new TGSPPickItem();
                    if (!LData1.IsInvalid)
                    {
                        LPickItem.DisplayText = LData1.AsString;
                    }
                    else
                    {
                        LPickItem.DisplayText = "";
                    }
                    LRecordList[i].Evaluate(TFieldSchema.LookupResultParser, LRefProviders);
                    IGEPData LData2 = TFieldSchema.LookupResultParser.ResultData;
                    if (!LData2.IsInvalid)
                    {
                        LPickItem.PickResult = LData2.AsString;
                    }
                    else
                    {
                        LPickItem.PickResult = "";
                    }
                    result.Add(LPickItem);
                }
            }
            }
            finally
            {
                if (NeedClearUpdate)
                {
                    Context.ProviderCenter.ResetUpdateCount(LUpdateCount);
                }
            }
        }
        public void GetPickList_GetLookupListPickList(BRITETIXPickItemList result)
        {

            GetPickList_AddNullStrToPickList(result);//添加空值

            BRITETIXDebug.Assert(TFieldSchema != null, "");
            // The cast expects a data-field schema; display texts and results are paired by
            // position, so the results list needs at least as many entries as the display list.
            TGSPDataFieldSchema LFieldSchema = (TGSPDataFieldSchema)TFieldSchema;
            for (int i = 0; i < LFieldSchema.LookupDisplayTexts_List.Count; i++)
            {
                TGSPPickItem LItem = new TGSPPickItem();
                LItem.DisplayText = LFieldSchema.LookupDisplayTexts_List[i];
                LItem.PickResult = LFieldSchema.LookupResults_List[i];
                result.Add(LItem);
            }
        }
        public void GetPickList_GetLookupSQLPickList(BRITETIXPickItemList result)
        {
            GetPickList_AddNullStrToPickList(result);//添加空值
            // The lookup SQL is parsed so parameters in the WHERE and HAVING parts of each SELECT
            // can be filled from the owner record; only the text of the first statement is
            // executed, through the owner table.
            TSQLInfos LSQLInfos = TSQLParser.ParseSQL(TFieldSchema.LookupSQL);

            for (int i = 0; i < LSQLInfos.Count; i++)
            {
                if (LSQLInfos[i].SQLType != TSQLType.stSelect)
                {
                    continue;
                }
                TSQLSelectInfos LSelectInfos = (TSQLSelectInfos)LSQLInfos[i];
                for (int j = 0; j < LSelectInfos.Count; j++)
                {
                    LSelectInfos[j].Where = TGSPParamTransfer.Execute(Owner, LSelectInfos[j].Where);
                    LSelectInfos[j].Having = TGSPParamTransfer.Execute(Owner, LSelectInfos[j].Having);
                }
            }
            string LSQL = LSQLInfos.GetSQLText(0);
            TGSPTable LTable = ModelIntf2Obj.ImplObjOf((IGSPTable)Owner.Table.ExecuteSQL(LSQL, false));
            if (LTable.RecordCount != 0)
            {
                TGSPParser LDescriptionParser;
                TGSPParser LResultParser;
                // Description and result parsers are compiled against the result table and
                // evaluated on each row, with invalid results becoming empty strings as in the
                // table lookup.
                LDescriptionParser = BRITETIXModelUtils.CreateParser(LTable, TFieldSchema.LookupDescription, true, true, true);
                LResultParser = BRITETIXModelUtils.CreateParser(LTable, TFieldSchema.LookupResult, true, true, true);
                TGSPRefProviders LRefProviders;
                using (LRefProviders = new TGSPRefProviders())
                {
                    for (int i = 0; i < LTable.RecordCount; i++)
                    {
                        TGSPPickItem LPickItem = new TGSPPickItem();
                        LTable[i].Evaluate(LDescriptionParser, LRefProviders);
                        IGEPData LData = LDescriptionParser.ResultData;
                        if (!LData.IsInvalid)
                        {
                            LPickItem.DisplayText = LData.AsString;
                        }
                        else
                        {
                            LPickItem.DisplayText = "";
                        }
                        LTable[i].Evaluate(LResultParser, LRefProviders);
                        IGEPData LData1 = LResultParser.ResultData;
                        if (!LData1.IsInvalid)
                        {
                            LPickItem.PickResult = LData1.AsString;
                        }
                        else
                        {
                            LPickItem.PickResult = "";
                        }
                        result.Add(LPickItem);
                    }
                }
            }
        }
        public virtual IGSPPickItemList PickList
        {
            get
            {
                // Builds a new list on each read, chosen by the schema's LookupKind; lkNone and
                // any kind not handled give an empty list.
                BRITETIXPickItemList LPickItemList = new BRITETIXPickItemList();
                switch (TFieldSchema.LookupKind)
                {
                    case TGSPLookupKind.lkTable:
                        GetPickList_GetLookupTablePickList(LPickItemList);
                        break;
                    case TGSPLookupKind.lkList:
                        GetPickList_GetLookupListPickList(LPickItemList);
                        break;
                    case TGSPLookupKind.lkSQL:
                        GetPickList_GetLookupSQLPickList(LPickItemList);
                        break;
                    case TGSPLookupKind.lkNone:
                        break;
                }
                return LPickItemList;
            }
        }
        public bool DoGetReadonly_GetNeedClearUpdate()
        {
            // True as soon as the read-only formula or any rule affecting read-only state uses a
            // non-simple parser; DoGetReadonly then clears the update count while evaluating.
            bool result = TFieldSchema.ReadonlyParser != null && (!BRITETIXModelUtils.IsSimpleParser(TFieldSchema.ReadonlyParser));
            if (result)
                return result;
            if (TFieldSchema.AffectReadonlyRules != null)
            {
                foreach (TGSPReadonlyRuleDef LReadonlyRule in TFieldSchema.AffectReadonlyRules)
                {
                    result = !BRITETIXModelUtils.IsSimpleParser(LReadonlyRule.Parser);
                    if (result)
                        return result;
                }
            }
            return result;
        }
        protected virtual bool DoGetReadonly(out string AErrMsg)
        {
            bool result = false;
            AErrMsg = "";
            // Never read-only while loading, for an unplaced record, or while the command center's
            // DoCommandMode is anything other than dcmNone.
            if ((Owner.Owner.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1) || (Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone))
            {
                return result;
            }
            bool NeedClearUpdate;
            int LUpdateCount = 0;
            //更新字段只读公式中，某个公式不是ReadonlyParser.IsSimpleParser，就要ClearUpdate
            NeedClearUpdate = DoGetReadonly_GetNeedClearUpdate();
            if (NeedClearUpdate)
            {
                LUpdateCount = Context.ProviderCenter.ClearUpdateCount();
            }
            try
            {
                // The field's own formula decides first; a true result returns at once with no
                // message, and an evaluation exception is swallowed and leaves the field writable
                // for that formula.
                if (TFieldSchema.ReadonlyParser != null)
                {
                    try
                    {
                        Owner.Evaluate(TFieldSchema.ReadonlyParser);

                        IGEPData LData = TFieldSchema.ReadonlyParser.ResultData;
                        if (!LData.IsInvalid && !LData.IsNull)
                        {
                            result = LData.AsBoolean;
                            if (result)
                            {
                                return result;
                            }
                        }
                    }
                    catch { }
                }
                // Then each read-only rule is tried; the first one that evaluates to true puts its
                // ConstraintErrMsg in AErrMsg and stops, while invalid or null results and
                // exceptions leave the result false.
                if (TFieldSchema.AffectReadonlyRules != null)
                {
                    using (TGSPRefProviders LRefProviders = new TGSPRefProviders())
                    {

                        foreach (TGSPReadonlyRuleDef LReadonlyRule in TFieldSchema.AffectReadonlyRules)
                        {
                            try
                            {
                                Owner.Evaluate(LReadonlyRule.Parser, LRefProviders);

                                IGEPData LData = LReadonlyRule.Parser.ResultData;
                                if (!LData.IsInvalid && !LData.IsNull)
                                {
                                    result = LData.AsBoolean;
                                }
                                if (result)
                                {
                                    AErrMsg = LReadonlyRule.ConstraintErrMsg;
                                    break;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            finally
            {
                // Restores the saved update count even on the early return from the formula
                // branch.
                if (NeedClearUpdate)
                {
                    Context.ProviderCenter.ResetUpdateCount(LUpdateCount);
                }
            }
            return result;
        }
        public virtual string GetTransExpression()
        {
            // Returns Expression, which raises 7019 in the base class.
            string result = Expression;
            return result;
        }
        public void IncludeDataStatus(TGSPFieldDataStatus AStatus)
        {
            // ORs the status bits in; fdsInvalid and fdsNull are refused as in ExcludeDataStatus.
            if ((AStatus == TGSPFieldDataStatus.fdsInvalid) || (AStatus == TGSPFieldDataStatus.fdsNull))
            {
                BRITETIXDebug.Assert(false, "");
                return;
            }
            FieldDataRec.Status = FieldDataRec.Status | AStatus;
        }
        public void LoadFromStream(Stream AStream)
        {
            // Asserts a non-null stream and a blob field, reads the whole stream and stores it
            // through DoSetAsBlob, so an empty stream clears the field.
            TGSPFieldDataRec_Blob Lblob = new TGSPFieldDataRec_Blob();
            BRITETIXDebug.Assert(AStream != null, "");
            BRITETIXDebug.Assert(FFieldSchema.DataType == TGSPDataType.dtBlob, "");
            Lblob.Value = BRITETIXHelper.ReadBytesFromStream(AStream);
            DoSetAsBlob(Lblob.Value);
        }
        protected virtual bool RefExist()
        {
            // Base fields report no references; the method is virtual for subclasses.
            bool result = false;
            return result;
        }
        /// <summary>
        /// 通知更新字段
        /// </summary>
        protected void NotifyUpdateField()
        {
            TGSPParser LParser;
            TGSPContext LContext;
            // Called by DoSetData after the value and index change. A field without a formula (no
            // parser or no variables) is announced to the provider center and queued in
            // AfterUpdateFields; separately, if this schema's vertex in the calculation graph has
            // edges, the field is queued in AffectCalcFields.
            LParser = Parser;
            LContext = Owner.Table.Context;
            BRITETIXDebug.Assert(LContext != null, "");
            if (LParser == null || LParser.VarCount == 0)
            {
                LContext.ProviderCenter.NotifyUpdateField(this);
                LContext.ProviderCenter.AfterUpdateFields.Add(this);
            }
            TGSPCustomVertice LVertice = (TGSPCustomVertice)LContext.ProviderCenter.CalcFieldSchemaGraph.Find(TFieldSchema);
            if (LVertice != null && LVertice.HasEdge())
            {
                LContext.ProviderCenter.AffectCalcFields.Add(this);
            }
        }
        public virtual void InsertRefFieldRelation()
        {
            int i;
            TGSPParser LParser;
            // Registers, for each field variable in this field's formula, a link from the
            // referenced field to this one keyed by the variable position i. A variable is skipped
            // when GetRegVarOptimalInfos returns a non-empty list with false at that position; the
            // referenced field is found through the master record, and a missing record registers
            // a null provider.
            LParser = Parser;
            if (LParser == null)
            {
                return;
            }

            TGSPRefVarInfo LVarInfo;
            TGSPRecord LRecord;
            TGSPProvider LProvider;
            List<bool> LRegVarOptimalInfos = GetRegVarOptimalInfos();
            for (i = 0; i < LParser.VarCount; i++)
            {
                if (LRegVarOptimalInfos != null && LRegVarOptimalInfos.Count > 0 && !LRegVarOptimalInfos[i]) continue;
                LVarInfo = LParser.VarInfos[i];
                if (LVarInfo.RefVarType() == TGSPRefVarType.rvtField)
                {
                    LRecord = Owner.GetMasterRecordObj(LVarInfo);
                    if (LRecord == null)
                    {
                        LProvider = null;
                    }
                    else
                    {
                        LProvider = LRecord.FieldObjs(((TGSPRefFieldInfo)LVarInfo).FieldSchema.Index);
                    }
                    Context.ProviderCenter.InsertFieldRef(LProvider, this, i);
                }
            }
        }
        public virtual void RemoveRefFieldRelation()
        {
            int i;
            TGSPParser LParser;
            // Undoes InsertRefFieldRelation with the same skip rule, deleting each field reference
            // by this field and variable position.
            LParser = Parser;
            if (LParser == null)
            {
                return;
            }
            TGSPRefVarInfo LVarInfo;
            List<bool> LRegVarOptimalInfos = GetRegVarOptimalInfos();
            for (i = LParser.VarCount - 1; i >= 0; i--)
            {
                if (LRegVarOptimalInfos != null && LRegVarOptimalInfos.Count > 0 && !LRegVarOptimalInfos[i]) continue;
                LVarInfo = LParser.VarInfos[i];
                if (LVarInfo.RefVarType() == TGSPRefVarType.rvtField)
                {
                    Context.ProviderCenter.DeleteFieldRef(this, i);
                }
            }
        }
        public object DefaultValue
        {
            get { return _defaultValue; }
        }
        internal virtual void SetDefaultValue()
        {
            // Writes the default straight into storage with the Set*Val methods, bypassing
            // DoSetData, so no validation, command or notification happens. Only non-constant
            // expressions are evaluated here; a constant's result is used as it stands. Datetime
            // fields store the result's float form.
            if (TFieldSchema.DefaultExprParser == null)
            {
                return;
            }
            TGSPParser LParser = TFieldSchema.DefaultExprParser;
            if (LParser.Root.NodeType != TGEPNodeType.ntConst)
            {
                LParser.Evaluate();
            }
            if ((!LParser.ResultData.IsInvalid) && (!LParser.ResultData.IsNull))
            {
                switch (DataType)
                {
                    case TGSPDataType.dtBoolean:
                        Owner.SetBooleanVal(FFieldSchema, LParser.ResultData.AsBoolean);
                        break;
                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                        Owner.SetIntegerVal(FFieldSchema, LParser.ResultData.AsInteger);
                        break;
                    case TGSPDataType.dtInt64:
                        Owner.SetInt64Val(FFieldSchema, LParser.ResultData.AsInt64);
                        break;
                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                        Owner.SetFloatVal(FFieldSchema, LParser.ResultData.AsFloat, true);
                        break;
                    case TGSPDataType.dtDateTime:
                        Owner.SetFloatVal(FFieldSchema, LParser.ResultData.AsFloat, true);
                        break;
                    case TGSPDataType.dtString:
                        Owner.SetStringVal(FFieldSchema, LParser.ResultData.AsString);
                        break;
                    case TGSPDataType.dtText:
                        Owner.SetTextVal(FFieldSchema, LParser.ResultData.AsString);
                        break;
                    case TGSPDataType.dtBlob:
                        Owner.SetBlobVal(FFieldSchema, LParser.ResultData.AsString);
                        break;
                }
                // Reads the value back through the record so DefaultValue holds the stored,
                // converted form rather than the raw parser result.
                _defaultValue = Owner[FFieldSchema.FieldName].Value;
            }
        }
        protected virtual void DoSetVariantValue(object AValue)
        {
            // Single storage write used by DoSetData; subclasses may override it to store
            // differently.
            Owner.SetVariantVal(FFieldSchema, AValue);
        }
        #region 重载方法
        protected TGSPFieldDataRec FieldDataRec
        {
            get
            {
                // Per-field storage slot in the owner's FieldsData array, chosen by schema index;
                // it holds the status flags that DataStatus and the status helpers work on.
                return Owner.FieldsData[FieldSchema.Index];
            }
        }
        internal void SetFieldSchema(TGSPFieldSchema AFieldSchema)
        {
            // Replaces the schema reference only; cached values such as the default value are not
            // reset.
            if (FFieldSchema != null)
            {
                FFieldSchema = null;
            }
            FFieldSchema = AFieldSchema;
        }
        #region 赋值方法
        public void Assign(object AValue)
        {
            object LValue;
            // Null-like values become null, then DoAssignData(object) applies strict type
            // matching, unlike the Value setter, which parses from text.
            if (BRITETIXHelper.VarIsNullEx(AValue))
            {
                LValue = null;
            }
            else
            {
                LValue = AValue;
            }
            CheckReadonlyMode();
            DoAssignData(LValue);
        }

        #endregion

        #region 检查约束方法
        public bool DoCheckConstraint_CheckKeyValueMacroCode(TGSPTable ATable, string ACode)
        {
            // Returns true for this field's own table; otherwise looks the code up in the index on
            // the other table's key-value macro code field and, on a hit, records code 7014 in the
            // AErrMsg and AErrCode properties.
            bool result = true;
            if (ATable == Table)
            {
                return result;
            }
            int CodeIndex = (ATable.TableSchema.KeyValueMacroDef as TGSPKeyValueMacroDef).CodeFieldIndex;
            BRITETIXDebug.Assert(CodeIndex != -1, "");
            TGSPIndexFile LIndexFile = BRITETIXModelUtils.FindIndexFile(ATable, CodeIndex);

            BRITETIXDebug.Assert(LIndexFile != null, "");
            if (LIndexFile.VarFind(ACode) != null)
            {
                AErrMsg = string.Format("键值宏代码与表{0}中的键值宏代码冲突", ATable.FullName);
                AErrCode = 7014;
                result = false;
            }
            return result;
        }
        public bool DoCheckConstraint_CheckKeyValueMacroFriendTables(TGSPTableSchema ATableSchema, string ACode)
        {
            bool result = true;
            if (ATableSchema.KeyValueMacroFriendInfos == null)
            {
                return result;
            }
            // Checks each friend table listed in the schema. For this field's own schema the table
            // is found through the owner record, for another schema through that schema's owning
            // table; nested-table schemas give no table and are skipped. Stops at the first
            // conflict.
            for (int i = 0; i < ATableSchema.KeyValueMacroFriendInfos.Count; i++)
            {
                TGSPTable LTable;
                if (object.ReferenceEquals(ATableSchema, TFieldSchema.TableSchema))
                {
                    LTable = Owner.GetRefTable(ATableSchema.KeyValueMacroFriendInfos[i]);
                }
                else
                {
                    if (ATableSchema.TableKind != TGSPTableKind.tkNestedTable)
                    {
                        LTable = ATableSchema.Owner as TGSPTable;
                    }
                    else
                    {
                        LTable = null;
                    }
                    if (LTable != null)
                    {
                        LTable = LTable.GetRefTable(ATableSchema.KeyValueMacroFriendInfos[i]);
                    }
                }
                if (LTable != null)
                {
                    result = DoCheckConstraint_CheckKeyValueMacroCode(LTable, ACode);
                }
                if (!result)
                {
                    return result;
                }
            }
            return result;
        }
        public bool DoCheckConstraint_DoCheckKeyValueMacroCode(TGSPTableSchema ATableSchema, string ACode)
        {
            bool result = false;
            // Rejects a code found in the schema's field list (7001), among its custom macros
            // (7002), in a friend table, or, when row references are enabled, a row-reference
            // macro whose extracted field expression names a field (7018). Messages and codes go
            // to the AErrMsg and AErrCode properties.
            if (ATableSchema.FieldSchemas.IndexOf(ACode) != -1)
            {
                AErrMsg = "键值宏代码与当前表字段名和字段别名冲突";
                AErrCode = 7001;
                return result;
            }
            if (ATableSchema.CustomMacroDefs.IndexOf(ACode) != -1)
            {
                AErrMsg = "键值宏代码与当前自定义宏冲突";
                AErrCode = 7002;
                return result;
            }
            if (!DoCheckConstraint_CheckKeyValueMacroFriendTables(ATableSchema, ACode))
            {
                return result;
            }
            int LStartPos;
            int LEndPos;
            string LFieldExpr;
            if (ATableSchema.RowRefEnable)
            {
                if (BRITETIXCommon.ExtractRowRefMacroCode(ACode, out LFieldExpr, out LStartPos, out LEndPos))
                {
                    if (ATableSchema.FieldSchemas.IndexOf(LFieldExpr) != -1)
                    {
                        AErrMsg = "键值宏代码与当前行引用宏冲突";
                        AErrCode = 7018;
                        return result;
                    }
                }
            }
            result = true;
            return result;
        }
        public bool DoCheckConstraint_CheckKeyValueMacroFriendByTables(TGSPTableSchema ATableSchema, string ACode)
        {
            bool result;
            // For each schema that lists this table as a friend, applies the full name check and,
            // when that schema has a code field and is not nested, the index lookup in its owning
            // table. A missing list passes.
            if (ATableSchema.KeyValueMacroFriendByTableSchemas == null)
            {
                result = true;
                return result;
            }
            TGSPTableSchema LTableSchema;
            result = false;
            for (int i = 0; i < ATableSchema.KeyValueMacroFriendByTableSchemas.Count; i++)
            {
                LTableSchema = ATableSchema.KeyValueMacroFriendByTableSchemas[i];
                if (!DoCheckConstraint_DoCheckKeyValueMacroCode(LTableSchema, ACode))
                {
                    return result;
                }
                if (LTableSchema.KeyValueMacroDef.CodeFieldIndex != -1)
                {
                    if (LTableSchema.TableKind != TGSPTableKind.tkNestedTable)
                    {
                        TGSPTable LTable = LTableSchema.Owner as TGSPTable;
                        if (!DoCheckConstraint_CheckKeyValueMacroCode(LTable, ACode))
                        {
                            return result;
                        }
                    }
                }
            }
            result = true;
            return result;
        }
        protected virtual bool DoCheckConstraint(object AValue, bool ACheckForeignKeyValue, bool AIgnoreConstraint, out string AErrMsg, out int AErrCode)
        {
            // Checks in order: required, the field constraint formula (7013), each modify rule,
            // then the key-value macro code rules; the first failure returns false with its
            // message.
            bool result = false;
            AErrMsg = "";
            AErrCode = -1;
            // Required fails on null unless constraints are ignored and there is no default
            // expression. Message priority: RequiredErrMsg, then a DisplayName wording, then
            // ConstraintErrMsg, then a generic one naming table, RecNo and field; the code is
            // 7009.
            if (TFieldSchema.Required && (AValue == null) && ((!AIgnoreConstraint) || (!string.IsNullOrEmpty(TFieldSchema.DefaultExpr))))
            {
                if (!string.IsNullOrEmpty(TFieldSchema.RequiredErrMsg))
                {
                    AErrMsg = TFieldSchema.RequiredErrMsg;
                }
                else if (!string.IsNullOrEmpty(TFieldSchema.DisplayName))
                {
                    AErrMsg = string.Format("{0}不能为空", TFieldSchema.DisplayName);
                }
                else if (!string.IsNullOrEmpty(TFieldSchema.ConstraintErrMsg))
                {
                    AErrMsg = TFieldSchema.ConstraintErrMsg;
                }
                else
                {
                    AErrMsg = string.Format("表[{0}]第[{1}]条记录的字段[{2}]不能为空", Table.Name, Owner.RecNo, FieldName);
                }
                AErrCode = 7009;
                return result;
            }
            if (TFieldSchema.ConstraintParser != null)
            {
                if (!TGSPSimpleConstraintEvaluator.Evaluate(TFieldSchema.ConstraintParser, AValue))
                {
                    AErrMsg = TFieldSchema.ConstraintErrMsg;
                    AErrCode = 7013;
                    return result;
                }
            }

            // A failing modify rule reports only its message; AErrCode stays -1.
            foreach (TGSPRuleDef LRuleDef in TFieldSchema.AffectModifyRules)
            {   
                if (!TGSPSimpleConstraintEvaluator.Evaluate(LRuleDef.Parser, AValue))
                {
                    AErrMsg = LRuleDef.ConstraintErrMsg;
                    return result;
                }
            }
            // Key-value macro codes are checked only when a value is set: code syntax through
            // CheckRefCodeEx, then clashes within this schema, then in schemas that list this
            // table as a friend.
            if (TFieldSchema.IsKeyValueMacroCode && AValue != null)
            {
                string LOldDisplayName = "键值宏代码";
                if (!string.IsNullOrEmpty(FieldSchema.DisplayName))
                {
                    LOldDisplayName = FieldSchema.DisplayName;
                }
                if (!BRITETIXCommon.CheckRefCodeEx(AValue as string, LOldDisplayName, out AErrMsg, out AErrCode))
                {
                    return result;
                }
                if (!DoCheckConstraint_DoCheckKeyValueMacroCode(TFieldSchema.TableSchema, AValue as string))
                {
                    return result;
                }
                if (!DoCheckConstraint_CheckKeyValueMacroFriendByTables(TFieldSchema.TableSchema, AValue as string))
                {
                    return result;
                }
            }
            result = true;
            return result;
        }

        #endregion
        /// <summary>
        /// 重载赋值方法
        /// </summary>
        /// <param name="AValue"></param>对象值
        public virtual void DoAssignData(object AValue)
        {
            // Strict conversion used by Assign(object): each base type accepts only certain CLR
            // types and raises 17 otherwise.
            if (AValue == null)
            {
                DoSetIsNull();
                return;
            }
            switch (BaseDataType)
            {
                case TGSPBaseDataType.bdtFloat:
                case TGSPBaseDataType.bdtDatetime:
                    // Accepts float, double, int, byte, ushort and long boxes, parsed from their
                    // text, or a DateTime as its OLE Automation number; other numeric types such
                    // as decimal or short are refused.
                    if (
                    (AValue.GetType() == typeof(float)) ||
                    (AValue.GetType() == typeof(double)) ||
                    (AValue.GetType() == typeof(int)) ||
                    (AValue.GetType() == typeof(byte)) ||
                    (AValue.GetType() == typeof(ushort)) ||
                    (AValue.GetType() == typeof(long)))
                    {
                        DoSetAsFloat(double.Parse(AValue.ToString()));
                    }
                    else if (AValue is DateTime)
                    {
                        DoSetAsFloat(((DateTime)AValue).ToOADate());
                    }
                    else
                    {
                        BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                    }
                    break;
                case TGSPBaseDataType.bdtInteger:
                case TGSPBaseDataType.bdtInt64:
                    int iValue;
                    // Tries int first, then long: for an integer field '5000000000' fails int
                    // parsing, succeeds as long and reaches DoSetAsInt64, which refuses integer
                    // fields with 7005; for an Int64 field a small value goes through
                    // DoSetAsInteger, which stores it as Int64.
                    if (int.TryParse(AValue.ToString(), out iValue))
                    {
                        DoSetAsInteger(iValue);
                    }
                    else
                    {
                        long lValue;
                        if (long.TryParse(AValue.ToString(), out lValue))
                        {
                            DoSetAsInt64(lValue);
                        }
                        else
                        {
                            BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                        }
                    }
                    break;
                case TGSPBaseDataType.bdtBoolean:
                    if (AValue is Boolean)
                    {
                        DoSetAsBoolean((Boolean)AValue);
                    }
                    else
                    {
                        BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                    }
                    break;
                case TGSPBaseDataType.bdtString:
                    // Only values VarTypeIsString accepts are converted; the text then goes
                    // through the DataType-specific parser of DoSetAsString.
                    if (BRITETIXModelUtils.VarTypeIsString(AValue))
                    {
                        DoSetAsString(AValue.ToString());
                    }
                    else
                    {
                        BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                    }
                    break;
                case TGSPBaseDataType.bdtTable:
                    BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17);
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
        }
        /// <summary>
        /// 自定义错误消息
        /// </summary>
        public string AErrMsg
        {
            // Written by the key-value macro code helpers to hold the reason a check failed.
            get;
            set;
        }
        /// <summary>
        /// 自定义错误代码
        /// </summary>
        public int AErrCode
        {
            // Written alongside AErrMsg by the key-value macro code helpers, for example 7001,
            // 7002, 7014 or 7018.
            get;
            set;
        }
        /// <summary>
        /// 对应的记录对象
        /// </summary>
        public TGSPRecord Record
        {
            get
            {
                return Owner;
            }
        }
        /// <summary>
        /// 字段顺序
        /// </summary>
        int IGSPField.Index
        {
            get
            {
                // Widens the byte Index to the int the interface declares.
                return Index;
            }
        }

        public virtual void ReBuildValue()
        {
            // Re-applies float rounding to a stored double or decimal value when the schema has
            // OnQueryDecimal: the stored float goes back through DoSetData, whose rounding
            // comparison writes only if the rounded value differs.
            CheckReadonlyMode();
            if ((Owner.Table.Mode != TGSPMode.gmRuntime) || (Owner.RecNo == -1))
            {
                return;
            }
            // Nothing to rebuild outside runtime, for unplaced records, or for invalid or null
            // values.
            if (this.IsInvalid
                || this.IsNull
                || FFieldSchema.OnQueryDecimal == null
                || (this.DataType != TGSPDataType.dtDouble && this.DataType != TGSPDataType.dtDecimal))
            {
                return;
            }
            DoSetData(Owner.GetFloatVal(FFieldSchema));
        }

        IGSPRecord IGSPField.Owner
        {
            get { return Owner; }
        }

        IGSPRecord IGSPField.Record
        {
            get
            {
                return Record;
            }
        }

        IGSPRecord IGSPField.MasterRecord
        {
            get
            {
                return MasterRecord;
            }
        }

        IGSPTable IGSPField.AsTable
        {
            get
            {
                return AsTable;
            }
        }
        #endregion

        /// <summary>
        /// 字段值
        /// </summary>
        public void SetAsVariant(object obj)
        {
            // Same as assigning Value, including the null-like normalization.
            Value = obj;
        }

        /// <summary>
        /// 字段值，作为字箱取值模式
        /// </summary>
        public object AsVariant
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        /// <summary>
        /// 作为二进制大对象
        /// </summary>
        public byte[] AsBlob
        {
            get
            {
                // A direct cast of Value: null gives null, and a boxed value of any other type
                // throws InvalidCastException.
                return (byte[])this.Value;
            }
            set
            {
                this.Value = value;
            }
        }
    }
}
