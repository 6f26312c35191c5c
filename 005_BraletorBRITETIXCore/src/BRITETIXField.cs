/*
 * Defines the field kinds a record holds: plain data, enumeration, primary-key and foreign-key
 * fields, and fields whose values come from expressions. Each subclass sets its FieldKind in the
 * constructor and overrides hooks of TGSPField, such as constraint checks, typed setters,
 * read-only rules, pick lists and parser handling. A runtime value change follows one sequence:
 * check constraints, lock observers, open a command transaction, run the owner's before- and
 * after-change hooks, record a memento as a command when commands are enabled, and notify, rolling
 * back on failure. Expression fields keep their text on the owning record and build a parser from
 * it, while calculated fields take their parser from the schema. Many setters act differently in
 * load mode or on records whose RecNo is -1, where they write directly.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Plain data field; it only tags itself as fkNormalData and inherits all value handling from
    /// TGSPField.
    /// </summary>
    public class TGSPDataField : TGSPField
    {
        public TGSPDataField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex)
        {
            FieldKind = TGSPFieldKind.fkNormalData;
        }

    }

    /// <summary>
    /// Field holding an integer value whose allowed names and values come from the EnumNameList of
    /// its TGSPEnumFieldSchema, a map from name to integer; text input is accepted by name and
    /// stored as the mapped integer.
    /// </summary>
    public class TGSPEnumField : TGSPField
    {
        public TGSPEnumField(TGSPRecord AOwner, byte AIndex)
            : base(AOwner, AIndex)
        {
            FieldKind = TGSPFieldKind.fkEnum;
        }

        /// <summary>
        /// Base checks run first; only if they pass is a non-null value required to equal one of
        /// the map's integer values, found by scanning every pair. With {"Red":1,"Blue":2}, value 2
        /// passes and 5 fails with code 7003 and a message naming 5. A null value is left to the
        /// base check.
        /// </summary>
        protected override bool DoCheckConstraint(object AValue, bool ACheckForeignKeyValue, bool AIgnoreConstraint, out string AErrMsg, out int AErrCode)
        {
            bool result = base.DoCheckConstraint(AValue, ACheckForeignKeyValue, AIgnoreConstraint, out AErrMsg, out AErrCode);
            if (result && AValue != null)
            {
                // AValue is unboxed straight to int, so a non-null value must be a boxed int or
                // the cast throws.
                int iEnumValue = (int)AValue;
                var enumNamelist = ((TGSPEnumFieldSchema)TFieldSchema).EnumNameList;
                foreach (var pair in enumNamelist)
                {
                    if (pair.Value == iEnumValue)
                    {
                        return result;
                    }
                }
                AErrMsg = string.Format("枚举值[{0}]不存在", iEnumValue);
                AErrCode = 7003;
                result = false;
            }
            return result;
        }

        protected override void DoSetAsString(string AValue)
        {
            // Trim is called before any check, so AValue must not be null; blank text clears the
            // field to null instead of looking up a name.
            string valString = AValue.Trim();
            if (string.IsNullOrEmpty(valString))
            {
                DoSetIsNull();
                return;
            }

            var enumNamelist = ((TGSPEnumFieldSchema)TFieldSchema).EnumNameList;
            // The trimmed text is matched with the map's own key lookup; an unknown name is
            // reported with code 7004 and the field is left unchanged.
            if (!enumNamelist.ContainsKey(valString))
            {
                Owner.RaiseSetValException((TGSPEnumFieldSchema)TFieldSchema, string.Format("非法枚举值[{0}]", valString), 7004, null);
                return;
            }
            DoSetAsInteger(enumNamelist[valString]);

        }

        /// <summary>
        /// Builds a new list on every read, one item per enum name with the name used for both item
        /// fields, so any picked item is text that DoSetAsString accepts.
        /// </summary>
        public override IGSPPickItemList PickList
        {
            get
            {
                BRITETIXPickItemList result = new BRITETIXPickItemList();
                TGSPEnumFieldSchema enumFieldSchema = (TGSPEnumFieldSchema)TFieldSchema;
                foreach (var item in enumFieldSchema.EnumNameList)
                {
                    result.Add(new TGSPPickItem(item.Key, item.Key));
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Common base for the primary- and foreign-key fields; it adds no behaviour and sets no
    /// FieldKind itself.
    /// </summary>
    public class TGSPKeyField : TGSPField
    {
        public TGSPKeyField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex) { }
    }

    /// <summary>
    /// Integer primary-key field that enforces a schema minimum, reports each assigned integer to
    /// its owner, and is read-only at runtime on records that have a RecNo.
    /// </summary>
    public class TGSPPrimaryKeyField:TGSPKeyField
    {
        public TGSPPrimaryKeyField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex) 
        {
            this.FieldKind = TGSPFieldKind.fkPrimaryKey;
        }

        /// <summary>
        /// After the base checks pass, the value converted by ChangeTagToInt must be at least the
        /// table schema's PKMinVal; with PKMinVal 1, a value of 0 fails with code 7012 and a
        /// message quoting the minimum.
        /// </summary>
        protected override bool DoCheckConstraint(object AValue, bool ACheckForeignKeyValue, bool AIgnoreConstraint, out string AErrMsg, out int AErrCode)
        {
            
            bool result = base.DoCheckConstraint(AValue, ACheckForeignKeyValue, AIgnoreConstraint, out AErrMsg, out AErrCode);

            if (result && Braletor.Common.GrandSysUtils.ChangeTagToInt(AValue) < this.TFieldSchema.TableSchema.PKMinVal)
            {
                AErrMsg = string.Format("主键值必须大于等于{0}", this.TFieldSchema.TableSchema.PKMinVal);              
                AErrCode = 7012;
                result = false;
            }

            return result;
        }

        protected override void DoSetAsInteger(int AValue)
        {
            // The field is written first and Owner.OnSetID is called afterwards, so the owner is
            // told only once the field already holds the new key.
            base.DoSetAsInteger(AValue);
            Owner.OnSetID(AValue);
        }

        /// <summary>
        /// Read-only only when both hold: RecNo is not -1 and the table is in gmRuntime. In load
        /// mode, or on a record with RecNo -1, the key can be written; no message is ever returned.
        /// </summary>
        protected override bool DoGetReadonly(out string AErrMsg)
        {
            AErrMsg = "";
            bool Result = ((this.Owner.RecNo != -1)) && (this.Owner.Table.Mode == TGSPMode.gmRuntime);
            return Result;
        }

    }
   
    /// <summary>
    /// Foreign-key field referring to a record of a master table, which may be its own table; it
    /// checks that the referenced key exists, rejects cycles for self references, and keeps a list
    /// of providers that depend on its value.
    /// </summary>
    public class TGSPForeignKeyField : TGSPKeyField
    {
        /// <summary>
        /// The master record is kept on the field's data record, cast to TGSPForeignKeyDataRec, not
        /// on the field object itself.
        /// </summary>
        public override TGSPRecord MasterRecord
        {
            get
            {
                TGSPForeignKeyDataRec dataRec = ((TGSPForeignKeyDataRec)FieldDataRec);
                return dataRec.MasterRecord;
            }
            set
            {
                TGSPForeignKeyDataRec dataRec = ((TGSPForeignKeyDataRec)FieldDataRec);
                dataRec.MasterRecord = value;
            }
        }

        public TGSPForeignKeyField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex) 
        {
            this.FieldKind = TGSPFieldKind.fkForeignKey;
        }
      
        /// <summary>
        /// Adds a provider at most once. The list is created lazily on the first add, so a null
        /// list means no providers are registered; the provider is cast to TGSPCustomProvider
        /// before it is stored.
        /// </summary>
        public void AddAssocProvider(TGSPProvider AProvider)
        {
            TGSPProviderObjectList assocProviders = ((TGSPForeignKeyDataRec)FieldDataRec).AssocProviders;
            if (assocProviders == null)
            {
                assocProviders = new TGSPProviderObjectList();
                ((TGSPForeignKeyDataRec)FieldDataRec).AssocProviders = assocProviders;
                assocProviders.Add((TGSPCustomProvider)AProvider);
            }
            else
            {
                // Duplicates are detected with IndexOf, so each provider appears once however
                // often it is added.
                if ((assocProviders.IndexOf((TGSPCustomProvider)AProvider) == -1))
                {
                    assocProviders.Add((TGSPCustomProvider)AProvider);
                }
            }
        }

        /// <summary>
        /// Returns the live list held by the data record, or null when none has been added; callers
        /// check for null before using it.
        /// </summary>
        protected TGSPProviderObjectList AssocProviders()
        {
            TGSPProviderObjectList Result = ((TGSPForeignKeyDataRec)FieldDataRec).AssocProviders;
            return Result;
        }
      
        /// <summary>
        /// The existence and cycle rules apply only when the base checks pass,
        /// ACheckForeignKeyValue is true and the value is not null; in every other case the base
        /// result is returned as is.
        /// </summary>
        protected override bool DoCheckConstraint(object AValue, bool ACheckForeignKeyValue, bool AIgnoreConstraint, out string AErrMsg, out int AErrCode)
        {
            bool result = base.DoCheckConstraint(AValue, ACheckForeignKeyValue, AIgnoreConstraint, out AErrMsg, out AErrCode);
            if (!result)
            {
                return result;
            }

            if (!ACheckForeignKeyValue)
            {
                return result;
            }

            if (null == AValue)
            {
                return result;
            }

            int masterTablePKValue, ownerRecPKValue;
            // The master table is resolved from the schema's MasterTableSchema and searched
            // through the index on its primary key; both are asserted to exist.
            var masterTable = this.Table.GetTableFromSchema(((TGSPForeignKeyFieldSchema)(this.TFieldSchema)).MasterTableSchema);
            BRITETIXDebug.Assert(masterTable != null);
            var masterTableIndex = ((TGSPIndexFiles)(masterTable.IndexFiles)).Find((int)masterTable.TableSchema.PKSchema.Index);
            BRITETIXDebug.Assert(masterTableIndex != null);

            // For a different master table only existence is checked, by a lookup of the value in
            // the primary-key index; a miss fails with code 7016.
            if ((masterTable != this.Table))
            {
                if (null == masterTableIndex.VarFind(AValue))
                {
                    masterTablePKValue = (int)AValue;
                  
                    AErrMsg = string.Format("[{0}]表外键字段[{1}]的字段值[{2}]在其主表中不存在", this.Owner.Table.Name, this.FieldName, masterTablePKValue);
                  
                    AErrCode = 7016;
                    result = false;
                    return result;
                }
            }
            else
            {
                // Self reference: the parent chain is walked from the proposed value, each step
                // reading this same field on the record found. Owner ID 5 setting value 3, where
                // record 3 holds 7 and record 7 holds null, stops at record 7 and is accepted; had
                // record 7 held 5, the walk would reach the owner and fail with 7017.
                ownerRecPKValue = Owner.ID;
                masterTablePKValue = (int)AValue;

                // The loop ends only at a record whose key is null, at a missing master (7016), or
                // on reaching the owner again (7017). A chain that loops without passing through
                // the owner is also reported as 7017 when a key is visited twice.
                var visitedPKValues = new System.Collections.Generic.HashSet<int>();
                while (true)
                {
                    if (!visitedPKValues.Add(masterTablePKValue))
                    {
                        AErrMsg = string.Format("[{0}]表外键字段[{1}]的字段值[{2}]循环引用", this.Owner.Table.Name, this.FieldName, masterTablePKValue);
                        AErrCode = 7017;
                        result = false;
                        return result;
                    }

                    // Keys are looked up as integers through IntFind; a key missing anywhere along
                    // the chain fails with 7016, and the message names that key, which may be an
                    // ancestor rather than the value being set.
                    var indexRecord = masterTableIndex.IntFind(masterTablePKValue);
                    if ((indexRecord == null))
                    {
                        
                        AErrMsg = string.Format("[{0}]表外键字段[{1}]的字段值[{2}]在其主表中不存在", this.Owner.Table.Name, this.FieldName, masterTablePKValue);
                        
                        AErrCode = 7016;
                        result = false;
                        return result;
                    }

                    if (((TGSPIntKeyIndexRecordNode)indexRecord).KeyValue == ownerRecPKValue)
                    {
                        
                        AErrMsg = string.Format("[{0}]表外键字段[{1}]的字段值[{2}]循环引用", this.Owner.Table.Name, this.FieldName, masterTablePKValue);
                        
                        AErrCode = 7017;
                        result = false;
                        return result;
                    }

                    // The field is read from the first record under the index node, using this
                    // field's own schema, which fits because master and owner share one table
                    // here.
                    if (indexRecord.Records[0].GetNullVal(this.TFieldSchema))
                    {
                        break;
                    }

                    masterTablePKValue = indexRecord.Records[0].GetIntegerVal(this.TFieldSchema);
                }
            }

            return result;
        }

        /// <summary>
        /// Runtime write path for a foreign key. A value equal by object.Equals to the current one
        /// (null when DataIsNull) does nothing; otherwise uniqueness and constraint checks run,
        /// including the master existence check, and a failure raises a field error before any lock
        /// or transaction.
        /// </summary>
        protected override void DoSetData(object AValue)
        {
            System.IO.Stream memento = null;
            var table = this.Owner.Table;
            // Only valid in runtime mode, which is asserted, and CheckWritable runs before the old
            // value is read.
            BRITETIXDebug.Assert(table.Mode == TGSPMode.gmRuntime);
            this.CheckWritable();

            object oldValue;
            if (DataIsNull)
            {
                oldValue = null;
            }
            else
            {
                oldValue = this.Owner.GetVariantVal(this.TFieldSchema);
            }

            if (object.Equals(AValue, oldValue))
            {
                return;
            }

            // InIgnoreFieldConstraint is read once, passed to both checks, and later decides
            // whether the field is registered with AddIgnoreConstraintField.
            bool ignoreConstraint = Context.InIgnoreFieldConstraint;
            this.DoCheckUnique(AValue, ignoreConstraint);

            string msg;
            int errCode;

            if (!DoCheckConstraint(AValue, true, ignoreConstraint, out msg, out errCode))
            {
                BRITETIXException.BRITETIXFieldError(msg, this, errCode);
            }

            // Observers stay locked for the whole change and are released in the finally block on
            // every path.
            this.Context.BeginLockObservers();
            try
            {
                this.Context.CommandCenter.BeginTransaction();
                try
                {
                    // If the owner vetoes the change, the transaction is closed and the method
                    // returns before BeginUpdate, so no matching EndUpdate is needed.
                    if (!Owner.DoBeforeDataFieldChanged(this, AValue))
                    {
                        this.Context.CommandCenter.EndTransaction();
                        return;
                    }

                    // A memento is taken only when commands are enabled; after the value is
                    // written it is added as a command, and it is disposed on every path.
                    if (CommandEnable())
                    {
                        memento = this.CreateMemento();
                    }
                    else if (memento != null)
                    {
                        memento.Dispose();
                        memento = null;
                    }

                    this.Context.BeginUpdate();
                    //首先将依赖该外键字段的计算字段的值缓存起来
                  
                    TGSPProviderObjectList assocProviders;
                    // Dependent providers are unreferenced before the change and re-referenced
                    // after it. A copy of the list is used so the same providers are re-referenced
                    // even if the stored list changes in between; unreferencing runs last to
                    // first, re-referencing first to last.
                    if (this.AssocProviders() == null)
                    {
                        assocProviders = null;
                    }
                    else
                    {
                        assocProviders = new TGSPProviderObjectList();
                        assocProviders.AddRange(this.AssocProviders());
                        for (int index = assocProviders.Count - 1; index >= 0; index--)
                        {
                            assocProviders[index].UnRefVar();
                        }
                    }

                    //外键字段的值允许重复 外键字段在选编期一定需要建索引 因为多表联编时 引用列的主表可能在右表号上大于自己
                    TGSPIndexFile index1 = ((TGSPIndexFiles)Owner.Table.IndexFiles).Find((int)this.TFieldSchema.Index);
                    // The owner record is taken out of this field's index before the value changes
                    // and put back in the finally block, so it is indexed under whatever value the
                    // field holds afterwards, even when the write throws.
                    if (index1 != null)
                    {
                        index1.RemoveRecord(this.Owner);
                    }

                    try
                    {
                        this.DoSetVariantValue(AValue);
                    }
                    finally
                    {
                        if (index1 != null)
                        {
                            index1.AddRecord(this.Owner);

                        }
                    }

                    // The after-change hook gets the old value, observers are notified next, and
                    // only then is the memento recorded as a command.
                    Owner.DoAfterDataFieldChanged(this, oldValue);

                    NotifyUpdateField();

                    if (memento != null)
                    {
                        AddCommand(memento);
                        memento.Dispose();
                        memento = null;
                    }

                    if (assocProviders != null)
                    {
                        for (int index = 0; index < assocProviders.Count; ++index)
                        {
                            assocProviders[index].RefVar();
                        }
                        assocProviders = null;
                    }

                    try
                    {
                        // If EndUpdate throws, the update is cancelled and the exception rethrown,
                        // so it reaches the outer catch and the transaction is rolled back.
                        Context.EndUpdate();
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        throw;
                    }

                    this.Context.CommandCenter.EndTransaction();

                    // With constraints ignored, the field is registered only when it is required
                    // with no DefaultExpr, or when it is unique.
                    if (ignoreConstraint)
                    {
                        //这里只是为了设置一下标志
                        if ((this.TFieldSchema.Required && string.IsNullOrEmpty(this.TFieldSchema.DefaultExpr)) || this.TFieldSchema.IsUnique)
                        {
                            this.Context.AddIgnoreConstraintField(this);
                        }
                    }
                }
                catch
                {
                    // Any failure after BeginTransaction rolls back the command transaction and
                    // rethrows; the veto path returns normally and never gets here.
                    Context.CommandCenter.Rollback();
                    throw;
                }
            }
            finally
            {
                if (memento != null)
                {
                    memento.Dispose();
                }
                this.Context.EndLockObservers();
            }
        }

        /// <summary>
        /// For lkTable lookups the list holds every primary-key value of the master table as text,
        /// in record order, used for both item fields; other lookup kinds use the base list.
        /// </summary>
        public override IGSPPickItemList PickList
        {
            get
            {
                IGSPPickItemList Result = (IGSPPickItemList)(new BRITETIXPickItemList());
                if (this.TFieldSchema.LookupKind != TGSPLookupKind.lkTable)
                {
                    Result = base.PickList;
                }
                else
                {
                    TGSPTableSchema masterTableSchema = ((TGSPForeignKeyFieldSchema)TFieldSchema).MasterTableSchema;
                    int i;
                    string str;
                    TGSPTable masterTable = Table.GetTableFromSchema(masterTableSchema);
                    for (i = 0; i < masterTable.RecordCount; i++)
                    {
                        str = masterTable.Records[i].GetStringVal(masterTable.TableSchema.PKSchema);
                        Result.Add((TGSPPickItem)(new TGSPPickItem(str, str)));
                    }
                }

                return Result;
            }
        }

        /// <summary>
        /// Removes the provider when a list exists and drops the list once it is empty, keeping the
        /// rule that null means no providers.
        /// </summary>
        public void RemoveAssocProvider(TGSPProvider AProvider)
        {
            if ((AssocProviders() == null))
            {
                return;
            }
            AssocProviders().Remove((TGSPCustomProvider)AProvider);
            if ((AssocProviders().Count == 0))
            {
                ((TGSPForeignKeyDataRec)FieldDataRec).AssocProviders = null;

            }
        }

        


    }
   
  
    /// <summary>
    /// Base for fields whose value comes from an evaluated expression: it turns parser results into
    /// typed record values, recalculates decimal fields and spreads the change through the provider
    /// center, and rebuilds the parser when the expression text changes.
    /// </summary>
    public class TGSPExprFieldBase : TGSPField
    {
        public TGSPExprFieldBase(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex) {}

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            // Variables in the expression are resolved against the owning record, with this field
            // as the requesting provider.
            TGSPProvider Result = BRITETIXRefVarUtils.RefVarByVarInfo(Owner, AVarInfo, (TGSPProvider)this, false);
            return Result;
        }

        /// <summary>
        /// Writes a parser result into the owner record under this field's schema. A null result
        /// object, then the invalid flag, then the null flag are checked first, so AsBoolean and
        /// the other accessors are read only from valid, non-null data.
        /// </summary>
        protected override void DoSetParserResultData(Braletor.GEP.Core.IGEPData AData)
        {
            if ((object)AData == null)
            {
                Owner.SetNullVal(TFieldSchema, true);
                return;
            }

            if ((bool)AData.IsInvalid)
            {
                Owner.SetInvalidVal(TFieldSchema, true);
                return;
            }

            if ((bool)AData.IsNull)
            {
                Owner.SetNullVal(TFieldSchema, true);
                return;
            }


            // The setter is chosen by the field's own DataType, not by the type of the result.
            switch (DataType)
            {
                case TGSPDataType.dtBoolean:
                    Owner.SetBooleanVal(TFieldSchema, AData.AsBoolean);
                    break;

                case TGSPDataType.dtByte:
                case TGSPDataType.dtLongInt:
                case TGSPDataType.dtWord:
                case TGSPDataType.dtShortInt:
                case TGSPDataType.dtSmallInt:
                    Owner.SetIntegerVal(TFieldSchema, AData.AsInteger);   //注意 这里不是购买本身类型的方法
                    break;
                case TGSPDataType.dtInt64:
                    Owner.SetInt64Val(TFieldSchema, AData.AsInt64);
                    break;
                case TGSPDataType.dtDecimal:
                case TGSPDataType.dtDouble:
                    Owner.SetFloatVal(TFieldSchema, AData.AsFloat, true);
                    break;

                // Date and time values are stored through SetFloatVal, the same path as doubles
                // and decimals.
                case TGSPDataType.dtDateTime:
                    Owner.SetFloatVal(TFieldSchema, AData.AsFloat, true);
                    break;

                case TGSPDataType.dtString:
                    Owner.SetStringVal(TFieldSchema, AData.AsString);
                    break;

                case TGSPDataType.dtText:
                    Owner.SetTextVal(TFieldSchema, AData.AsString);
                    break;

                case TGSPDataType.dtBlob:
                    // Blob values are taken from the result's string form.
                    Owner.SetBlobVal(TFieldSchema, AData.AsString);
                    break;


                default:
                    // Any other data type is only asserted; no value is written.
                    BRITETIXDebug.Assert(false);
                    break;
            }
        }

        protected override System.Collections.Generic.List<bool> GetRegVarOptimalInfos()
        {
            // The flags for registered variables are computed from the schema's OptimalFuncNodes
            // for the owner record and this parser.
            return TGSPOptimalFuncHandler.Execute(Owner, Parser, TFieldSchema.OptimalFuncNodes);
        }

        /// <summary>
        /// Recalculates only double or decimal fields that have an OnQueryDecimal handler, are
        /// neither invalid nor null, have a parser and sit on a runtime record whose RecNo is not
        /// -1; in every other case it returns without change. CheckReadonlyMode runs before any of
        /// these tests.
        /// </summary>
        internal void DoCalcExprValue()
        {
            this.CheckReadonlyMode();
            if (Owner.Table.Mode != TGSPMode.gmRuntime || (Owner.RecNo == -1))
            {
                return;
            }

            if (this.IsInvalid || this.IsNull || TFieldSchema.OnQueryDecimal == null)
            {
                return;
            }

            if (this.DataType != TGSPDataType.dtDouble && this.DataType != TGSPDataType.dtDecimal)
            {
                return;
            }

            double OldValue;
            TGSPParser parser = Parser;
            if (parser == null)
            {
                return;
            }
          
            // The old value is captured before evaluating so a change can be detected; old 2.5 and
            // new 2.5 under SameValue return here without any notification.
            OldValue = this.AsFloat;
            this.Owner.Evaluate(parser);
            this.DoSetParserResultData(parser.ResultData);
            if (Braletor.Common.GrandSysUtils.SameValue(this.AsFloat, OldValue))//判断字段值是否发生了变化 如果未变化 就不会激发联动
            {
                return;
            }
            var context = this.Owner.Table.Context;
            BRITETIXDebug.Assert(context != null);
            context.BeginLockObservers();
            try
            {
                context.BeginUpdate();
                try
                {
                   // NotifyUpdateField reports whether a default value was set. A field with
                   // outgoing edges in the calculated-field graph goes to AffectCalcFields; only a
                   // field with no default set and no such edges goes to AfterUpdateFields, so
                   // each field lands in at most one of the two lists.
                   var hasSetDefaultValue = context.ProviderCenter.NotifyUpdateField(this);
                    //由于运行期间SQL语句中一定没有表达式型字段的出现 故这里的处理非常简单
                    var calcFieldSchemaVertice = (TGSPCalcFieldSchemaVertice)context.ProviderCenter.CalcFieldSchemaGraph.Find(this.TFieldSchema);
                    if (((calcFieldSchemaVertice != null)) && calcFieldSchemaVertice.HasEdge())
                    {
                        context.ProviderCenter.AffectCalcFields.Add(this);
                    }

                    if (!hasSetDefaultValue)
                    {
                        if ((calcFieldSchemaVertice == null) || (!calcFieldSchemaVertice.HasEdge()))
                        {
                            context.ProviderCenter.AfterUpdateFields.Add(this);
                        }

                    }

                    // EndUpdate sits inside the try, so a failure cancels the update before
                    // rethrowing; observers are unlocked in finally either way.
                    context.EndUpdate();
                }
                catch
                {
                    context.CancelUpdate();
                    throw;
                }
            }
            finally
            {
                context.EndLockObservers();
            }
        }

        /// <summary>
        /// Re-evaluates against the current reference vertices from the provider center. Fields
        /// without a parser or without variables keep their value, and any evaluation error marks
        /// the field invalid instead of propagating.
        /// </summary>
        public override void RefreshValue()
        {
            var thisParser = this.Parser;
            if (thisParser == null || thisParser.VarCount == 0)
            {
                return;
            }

            try
            {
                var varVertices = Context.ProviderCenter.GetRefVerticeList(this);
                var evaluateResult = thisParser.Evaluate(varVertices);
                this.DoSetParserResultData(evaluateResult);

            }
            catch (System.Exception)
            {
                Owner.SetInvalidVal(TFieldSchema, true);
            }
        }
    
        /// <summary>
        /// Replaces the expression: the old parser is cleared, the new text saved, then the parser
        /// rebuilt. In TGSPExprField, DoCreateParser reads the saved Expression, so the text is
        /// saved before building.
        /// </summary>
        internal void RegisterExpr(string AValue)
        {
            ClearParser();
            SaveExprStr(AValue);
            BuildParser();
        }

        /// <summary>
        /// Hook for storing expression text; the base does nothing and TGSPExprField stores the
        /// text on the owner record.
        /// </summary>
        protected virtual void SaveExprStr(string AExpr) { }

    }

    /// <summary>
    /// Expression field whose direct setters work only while the table is in gmLoad or the record's
    /// RecNo is -1; otherwise each setter raises a field error with code 44 saying the operation is
    /// allowed only at load time.
    /// </summary>
    public class TGSPPureExprField : TGSPExprFieldBase
    {
        public TGSPPureExprField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex) { }

        protected override void DoSetAsBoolean(bool AValue)
        {
            if ((this.Owner.Table.Mode == TGSPMode.gmLoad) || (this.Owner.RecNo == -1))
            {
                base.DoSetAsBoolean(AValue);
            }
            else
            {
              
                BRITETIXException.BRITETIXFieldError("当前操作只能在装载期执行", this, 44, null);
            }
        }
     
        protected override void DoSetAsFloat(double AValue,int precision = -1)
        {
            if ((this.Owner.Table.Mode == TGSPMode.gmLoad) || (this.Owner.RecNo == -1))
            {
                base.DoSetAsFloat(AValue, -1);
            }
            else
            {
                BRITETIXException.BRITETIXFieldError("当前操作只能在装载期执行", this, 44, null);
            }
        }

        protected override void DoSetAsInteger(int AValue)
        {
            if ((this.Owner.Table.Mode == TGSPMode.gmLoad) || (this.Owner.RecNo == -1))
            {
                base.DoSetAsInteger(AValue);
            }
            else
            {
                BRITETIXException.BRITETIXFieldError("当前操作只能在装载期执行", this, 44, null);
            }
        }

        protected override void DoSetAsString(string AValue)
        {
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                base.DoSetAsString(AValue);
            }
            else
            {
                BRITETIXException.BRITETIXFieldError("当前操作只能在装载期执行", this, 44, null);
            }
        }

        protected override void DoSetAsVariant(object AValue)
        {
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                base.DoSetAsVariant(AValue);
            }
            else
            {
                BRITETIXException.BRITETIXFieldError("当前操作只能在装载期执行", this, 44, null);
            }
        }

        public override void ReBuildValue()
        {
            // Rebuilding means recalculating through DoCalcExprValue, so the same mode, type and
            // handler conditions apply.
            DoCalcExprValue();
        }

    }
  
    /// <summary>
    /// Calculated field whose parser belongs to its TGSPCalcFieldSchema rather than to the field,
    /// and whose value is read-only for the whole of runtime mode.
    /// </summary>
    public class TGSPCalcField : TGSPPureExprField
    {
       

        public override TGSPParser Parser
        {
            get
            {
                TGSPParser Result = ((TGSPCalcFieldSchema)(this.TFieldSchema)).Parser;
                return Result;
            }
        }

        public TGSPCalcField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex)
        {
            FieldKind = TGSPFieldKind.fkCalc;
        }

        /// <summary>
        /// Copies only in load mode or when RecNo is -1; otherwise the call does nothing, unlike
        /// the typed setters, which raise error 44.
        /// </summary>
        public override void DoAssignData(TGSPField AField)
        {
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                base.DoAssignData(AField);
            }
        }

        public override void DoAssignData(Braletor.GEP.Core.IGEPData AData)
        {
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                base.DoAssignData(AData);
            }
        }

        /// <summary>
        /// Read-only throughout gmRuntime whatever the record, which is wider than the primary-key
        /// rule that also requires a RecNo.
        /// </summary>
        protected override bool DoGetReadonly(out string AErrMsg)
        {
            AErrMsg = "";
            bool Result = Owner.Table.Mode == TGSPMode.gmRuntime;
            return Result;
        }
       
        protected override bool RefExist()
        {
            // A reference exists when the schema's parser has at least one variable.
            var Result = ((TGSPCalcFieldSchema)TFieldSchema).Parser.VarCount > 0;
            return Result;
        }

        public override void DoAssignData(object AValue)
        {
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                base.DoAssignData(AValue);
            }
        }

        /// <summary>
        /// In load mode or with RecNo -1 the null flag is set directly; otherwise a general error
        /// with code 44 is raised rather than a field error.
        /// </summary>
        protected override void DoSetIsNull()
        {
            if ((this.Owner.Table.Mode == TGSPMode.gmLoad) || (this.Owner.RecNo == -1))
            {
                this.Owner.SetNullVal(this.TFieldSchema, true);
            }
            else
            {
                BRITETIXException.BRITETIXError("当前操作只能在装载期执行", 44);
            }
        }

    }
   
    /// <summary>
    /// Expression field whose expression text is data: each record stores its own text, and the
    /// field keeps its own parser built from it, so setting the field's data sets its expression.
    /// </summary>
    public class TGSPExprField : TGSPPureExprField
    {
        /// <summary>
        /// Parser for this record's expression, or null when the text and the schema's NullExpr are
        /// both empty; it is created in DoCreateParser and cleared in DoFreeParser.
        /// </summary>
        private TGSPParser FParser;
        public override void InsertRefFieldRelation()
        {

        }

        public override void RemoveRefFieldRelation()
        {

        }
        public override string Expression
        {
            get
            {
                string Result = Owner.GetExpressionVal(TFieldSchema);
                return Result;
            }
        }

        public override TGSPParser Parser
        {
            get
            {
                TGSPParser Result = FParser;
                return Result;
            }
        }
       

        public TGSPExprField(TGSPRecord AOwner, byte AIndex) : base(AOwner, AIndex)
        {
            this.FieldKind = TGSPFieldKind.fkExpr;
        }
       

        public override void ClearAssocInfos()
        {
            BRITETIXAssocInfoUtils.ClearAssocInfos(this.FParser, this.Owner, this);
        }

        /// <summary>
        /// From another expression field its expression text is copied; from any other field its
        /// string value becomes the expression, and an invalid source leaves this field unchanged.
        /// </summary>
        public override void DoAssignData(TGSPField AField)
        {
            if (AField.FieldKind == TGSPFieldKind.fkExpr)
            {
                DoSetExpression(AField.Expression);
            }
            else
            {
                if (!AField.IsInvalid)
                {
                    DoSetExpression(AField.AsString);
                }
            }
        }

        /// <summary>
        /// An invalid value is ignored, a null value clears the expression, and anything else is
        /// used as expression text.
        /// </summary>
        public override void DoAssignData(Braletor.GEP.Core.IGEPData AData)
        {
            if ((bool)AData.IsInvalid)
            {
                return;
            }
            if ((bool)AData.IsNull)
            {
                DoSetExpression("");
            }
            else
            {
                DoSetExpression(AData.AsString);
            }
        }

        /// <summary>
        /// Sets a new expression, with null treated as empty. In load mode or with RecNo -1 the
        /// trimmed text is only saved; otherwise it goes through the runtime change sequence of
        /// transaction, memento and notifications.
        /// </summary>
        public override void DoSetExpression(string AValue)
        {
            System.IO.Stream memento = null;
            string oldExprValue;
            string trimAValue;

            trimAValue = (AValue == null) ? "" : AValue.Trim();
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
            {
                SaveExprStr(trimAValue);
                return;
            }

            this.CheckWritable();

            // A required field given empty text is reported with the schema's RequiredErrMsg if
            // set, else with DisplayName plus "cannot be empty", else with a message naming table,
            // record number and field under code 7009.
            if (TFieldSchema.Required && string.IsNullOrEmpty(trimAValue))
            {
                if (!string.IsNullOrEmpty(this.TFieldSchema.RequiredErrMsg))
                {
                    BRITETIXException.BRITETIXFieldError(this.TFieldSchema.RequiredErrMsg, this);
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.TFieldSchema.DisplayName))
                    {
                        BRITETIXException.BRITETIXFieldError(this.TFieldSchema.DisplayName + "不能为空", this);
                    }
                    else
                    {
                        Owner.RaiseSetValException(this.TFieldSchema, string.Format("表[{0}]第[{1}]条记录的字段[{2}]不能为空", this.Table.Name, this.Owner.RecNo, this.FieldName), 7009, null);
                    }
                }
                
            }

            // Comparison uses the trimmed text, so "a+b " against stored "a+b" counts as no change
            // and returns here.
            oldExprValue = this.Expression;
            if (oldExprValue == trimAValue)
            {
                return;
            }
            // Building a parser here runs NewParser's checks, so an invalid expression or a type
            // mismatch is reported through RaiseSetValException before observers are locked or a
            // transaction begins.
            this.NewParser(trimAValue);

            Context.BeginLockObservers();
            try
            {
                Context.CommandCenter.BeginTransaction();
                try
                {
                    // A vetoed change closes the transaction and returns before BeginUpdate.
                    if (!Owner.DoBeforeDataFieldChanged(this, trimAValue))
                    {
                        Context.CommandCenter.EndTransaction();
                        return;
                    }
                    if (this.CommandEnable())
                    {
                        memento = this.CreateMemento();
                    }
                    else if (memento != null)
                    {
                        memento.Dispose();
                        memento = null;
                    }

                    Context.BeginUpdate();
                    if (!this.IsInvalid)
                    {
                        object oldValue = this.Value;
                    }

                    // If registering the new text fails, the update is cancelled, the old
                    // expression registered again, the memento reference dropped and the error
                    // rethrown, so the outer catch rolls back the transaction.
                    try
                    {
                        this.RegisterExpr(trimAValue);
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        this.RegisterExpr(oldExprValue);
                        memento = null;
                        throw;
                    }

                    // Once the new expression is in place, observers are notified, the memento
                    // becomes a command, and EndUpdate runs with CancelUpdate on failure.
                    this.NotifyUpdateField();

                    if (memento != null)
                    {
                        AddCommand(memento);
                        memento.Dispose();
                        memento = null;
                    }

                    try
                    {
                        Context.EndUpdate();
                    }
                    catch
                    {
                        Context.CancelUpdate();
                        throw;
                    }

                    Context.CommandCenter.EndTransaction();
                }
                catch
                {
                    this.Context.CommandCenter.Rollback();
                    throw;
                }
            }
            finally
            {
                if (memento != null)
                {
                    memento.Dispose();
                }
                Context.EndLockObservers();
            }
        }

        
        /// <summary>
        /// With a parser the text is rebuilt by TransExpression from the current reference
        /// vertices; without one the stored Expression is returned as is.
        /// </summary>
        public override string GetTransExpression()
        {
            string Result;
            if (FParser == null)
            {
                Result = Expression;
            }
            else
            {
                Result = FParser.TransExpression(Context.ProviderCenter.GetRefVerticeList(this));
            }
            return Result;
        }

        /// <summary>
        /// Builds a parser for the trimmed text, falling back to the schema's NullExpr when the
        /// text is empty; "" with NullExpr "0" parses "0", and with both empty the result is null.
        /// </summary>
        private TGSPParser NewParser(string AExpr)
        {
            TGSPParser parser = null;
            string expr = "";

            expr = string.IsNullOrEmpty(AExpr) ? "" : AExpr.Trim();
            if (string.IsNullOrEmpty(expr))
            {
                expr = ((TGSPExprFieldSchema)TFieldSchema).NullExpr.Trim();
            }
            if (string.IsNullOrEmpty(expr))
            {
                parser = null;
            }
            else
            {
                try
                {
                    parser = BRITETIXModelUtils.CreateParser(Owner, expr, false, false);
                    // The parser's result type must be assignable to the field's DataType by
                    // CanAssignTo; a mismatch raises error 17 as a BRITETIXException, which the
                    // first catch below re-reports with the expression text.
                    if (((!CanAssignTo(parser.ResultDataType, DataType))))
                    {
                        BRITETIXException.BRITETIXFieldError("数据类型不匹配", this, 17, null);
                    }
                }
                catch (BRITETIXException E)
                {
                 
                    // Errors are re-raised through the owner with the expression and message;
                    // engine errors keep their own code, any other exception gets code 12.
                    Owner.RaiseSetValException(TFieldSchema, string.Format("非法表达式[{0}]     {1}", expr, E.Message), E.ErrorCode, E);

                }
                catch (System.Exception E)
                {
                
                    Owner.RaiseSetValException(TFieldSchema, string.Format("非法表达式[{0}]     {1}", expr, E.Message), 12, E);

                }
            }

            return parser;
        }

        /// <summary>
        /// Fixed table of which parser result-type codes may feed each field type. Code 1 is
        /// accepted by every listed target; the integer set lies inside the Int64 set, which lies
        /// inside the double and decimal set, and the date-time set is also part of that set.
        /// Unlisted targets accept nothing.
        /// </summary>
        private bool CanAssignTo(byte AFromDataType, TGSPDataType AToDataType)
        {
            bool Result = false;
            switch (AToDataType)
            {
                case TGSPDataType.dtBoolean:
                    Result = (AFromDataType == 1 ||
                   AFromDataType == 13 ||
                   AFromDataType == 33);
                    break;

                case TGSPDataType.dtLongInt:
                case TGSPDataType.dtShortInt:
                case TGSPDataType.dtByte:
                case TGSPDataType.dtSmallInt:
                case TGSPDataType.dtWord:

                    Result = (AFromDataType == 1 ||
                   AFromDataType == 10 ||
                   AFromDataType == 30 ||
                   AFromDataType == 20 ||
                   AFromDataType == 40);
                    break;

                case TGSPDataType.dtInt64:
                    Result = (AFromDataType == 1 ||
                   AFromDataType == 10 ||
                   AFromDataType == 30 ||
                   AFromDataType == 20 ||
                   AFromDataType == 40 ||
                   AFromDataType == 17 ||
                   AFromDataType == 35 ||
                   AFromDataType == 27 ||
                   AFromDataType == 45);
                    break;

                case TGSPDataType.dtDouble:
                case TGSPDataType.dtDecimal:
                    Result = (AFromDataType == 1 ||
                   AFromDataType == 10 ||
                   AFromDataType == 30 ||
                   AFromDataType == 20 ||
                   AFromDataType == 40 ||
                   AFromDataType == 17 ||
                   AFromDataType == 35 ||
                   AFromDataType == 27 ||
                   AFromDataType == 45 ||
                   AFromDataType == 11 ||
                   AFromDataType == 31 ||
                   AFromDataType == 21 ||
                   AFromDataType == 41 ||
                   AFromDataType == 14 ||
                   AFromDataType == 34);
                    break;

                case TGSPDataType.dtDateTime:
                    Result = (AFromDataType == 1 ||
                        AFromDataType == 10 ||
                        AFromDataType == 30 ||
                        AFromDataType == 11 ||
                        AFromDataType == 31 ||
                        AFromDataType == 14 ||
                        AFromDataType == 34);
                    break;

                case TGSPDataType.dtString:
                case TGSPDataType.dtText:
                case TGSPDataType.dtBlob:
                    Result = (AFromDataType == 1 || AFromDataType == 12 ||
                   AFromDataType == 32);
                    break;

                default:
                    Result = false;
                    break;
            }
            return Result;
        }

        protected override bool RefExist()
        {
            // A reference exists only when a parser was built and it has at least one variable.
            bool Result = (FParser != null) && (FParser.VarCount > 0);
            return Result;
        }

        /// <summary>
        /// Only the required rule is checked here, and only when the stored data is null. The
        /// fdsIgnoreConstraint status suppresses the error only when the schema has no DefaultExpr;
        /// the message choice is the same as in DoSetExpression.
        /// </summary>
        internal override void CheckConstraint(bool ACheckForeignKeyValue)
        {

            if (this.TFieldSchema.Required && this.DataIsNull)
            {
                if (!BRITETIXHelper.DataStatusContains(this.DataStatus, TGSPFieldDataStatus.fdsIgnoreConstraint)
                    || !string.IsNullOrEmpty(this.TFieldSchema.DefaultExpr))
                {
                    if (!string.IsNullOrEmpty(this.TFieldSchema.RequiredErrMsg))
                    {
                        BRITETIXException.BRITETIXFieldError(this.TFieldSchema.RequiredErrMsg, this);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.TFieldSchema.DisplayName))
                        {
                            BRITETIXException.BRITETIXFieldError(this.TFieldSchema.DisplayName + "不能为空", this);
                        }
                        else
                        {
                            Owner.RaiseSetValException(this.TFieldSchema, string.Format("表[{0}]第[{1}]条记录的字段[{2}]不能为空", this.Table.Name, this.Owner.RecNo, this.FieldName), 7009, null);
                        }
                    }
                }
            }
        }

        protected override void CleanUp()
        {
            // The parser is released before the base cleanup runs.
            DoFreeParser();
            base.CleanUp();
        }

        /// <summary>
        /// Re-saves the expression in translated form and leaves an empty expression alone. Without
        /// a parser, a temporary GEP parser with '[' and ']' as ignore-code delimiters and '{' and
        /// '}' as comment delimiters reads the text and returns it.
        /// </summary>
        public override void RefreshExpr()
        {
            if (string.IsNullOrEmpty(this.Expression))
            {
                return;
            }
            else
            {
                string transExpr;
                if (FParser != null)
                {
                    transExpr = FParser.TransExpression(Context.ProviderCenter.GetRefVerticeList(this));
                }
                else
                {
                    Braletor.GEP.Core.IGEPParser parser = this.Owner.Table.GEPEngine.CreateParser();
                    parser.RegisterIgnoreCodeDelimiter('[', ']');
                    parser.RegisterCommentDelimiter('{', '}');
                    parser.SetExpression(this.Expression, null, null, null, null, null);
                    transExpr = parser.GetExpression(null, null);
                    parser = null;
                }

                SaveExprStr(transExpr);
            }
            return;
        }

        /// <summary>
        /// Stores the text on the owner record; on a runtime record with RecNo not -1 it also marks
        /// fdsExprModified and queues the field in AfterUpdateFields, while load-mode saves do
        /// neither.
        /// </summary>
        protected override void SaveExprStr(string AExpr)
        {
            Owner.SetExpressionVal(this.TFieldSchema, AExpr);
            if (this.Owner.Table.Mode == TGSPMode.gmRuntime && (this.Owner.RecNo != -1))
            {
                this.IncludeDataStatus(TGSPFieldDataStatus.fdsExprModified);
                Context.ProviderCenter.AfterUpdateFields.Add(this);
            }
        }

        /// <summary>
        /// The default is applied as expression text, taken from the default parser's result
        /// string, through the full DoSetExpression path; without a default parser nothing happens.
        /// </summary>
        internal override void SetDefaultValue()
        {
            if (this.TFieldSchema.DefaultExprParser != null)
            {
                DoSetExpression(this.TFieldSchema.DefaultExprParser.ResultData.AsString);
            }
        }

        /// <summary>
        /// Null clears the expression and strings become the expression; values of any other type
        /// are ignored.
        /// </summary>
        public override void DoAssignData(object AValue)
        {
            if (AValue == null)
            {
                DoSetExpression("");
            }
            else if (AValue is string)
            {
                DoSetExpression((string)AValue);
            }
        }

        /// <summary>
        /// FParser must be null on entry, as the assertion requires, so DoFreeParser has to run
        /// before a new parser is created.
        /// </summary>
        protected override void DoCreateParser()
        {
            base.DoCreateParser();
            BRITETIXDebug.Assert(FParser == null);
            FParser = NewParser(Expression);
           
           
        }

        protected override void DoFreeParser()
        {
            base.DoFreeParser();
            FParser = null;
         
        }

       
        protected override void DoSetAssocInfos()
        {
            // Association info comes from this field's own parser, the same parser ClearAssocInfos
            // uses to clear it.
            BRITETIXAssocInfoUtils.SetAssocInfos(FParser, Owner, (TGSPProvider)this);
        }
    
        /// <summary>
        /// Clearing the data means setting an empty expression, so the required check and change
        /// notifications apply as for any new text.
        /// </summary>
        protected override void DoSetDataIsNull()
        {
            this.DoSetExpression("");
        }

        /// <summary>
        /// In load mode or with RecNo -1 the null flag is set directly; at runtime the expression
        /// is cleared through DoSetDataIsNull instead.
        /// </summary>
        protected override void DoSetIsNull()
        {
            if ((this.Owner.Table.Mode == TGSPMode.gmLoad) || (this.Owner.RecNo == -1))
            {
                this.Owner.SetNullVal(this.TFieldSchema, true);
            }
            else
            {
                DoSetDataIsNull();
            }
        }

       

       

    }
}
