/*
 * Represents one row of a table: a typed data record and a lazily created field object for each
 * field of the owning table's schema, with status flags (null, data-is-null, invalid and others)
 * deciding what each getter returns. Typed getters and setters work on the data records directly,
 * while name-based setters and the indexers go through field objects that CreateField builds on
 * demand under the model's reader/writer lock. Foreign-key data records cache master records,
 * which drive navigation up a reference path; detail lookups walk the path back down through
 * per-field index files. Deletion checking cascades through aggregate details and nested tables,
 * marking records deleted and undoing the marks on failure. Expressions are evaluated with the
 * record acting as the parser's variable resolver. SaveToStream and LoadFromStream write and read
 * the same per-kind layout, so the two must change together.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.Common;
    using Braletor.GEP.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A table row that is also the variable resolver for its parsers: Evaluate and Match install
    /// this record as OnQueryVarValue, so variables in an expression are resolved against this
    /// record and the records its paths reach. FFieldList and FFieldsData are both indexed by field
    /// schema index, one entry per schema field.
    /// </summary>
    public class TGSPRecord : IGSPRecord, IGEPQueryVarValueEvent
    {
        /// <summary>
        /// Per-record state flags; CheckCanDelete adds rsDeleted to records it tentatively collects
        /// and removes it again if the check fails, and the detail checks treat records carrying
        /// rsDeleted as already gone.
        /// </summary>
        internal List<TGSPRecordState> FRecordState = new List<TGSPRecordState>();
        /// <summary>
        /// Owning table; schema, mode, context, evaluators and macros are all reached through it,
        /// and the constructor dereferences it immediately, so a record cannot be built without
        /// one.
        /// </summary>
        internal TGSPTable FOwner;
        /// <summary>
        /// Position in the owner's record list; -1 marks a detached record (IsAlone), for which
        /// CheckReadonly, Readonly, Delete and OnSetID do nothing.
        /// </summary>
        internal int FRecNo;
        /// <summary>
        /// Field count captured from the schema once, at construction; it bounds FieldObjs and the
        /// save and cleanup loops.
        /// </summary>
        private int FFieldCount;
        /// <summary>
        /// One entry per schema field, holding the field's DataKind and a Field object that stays
        /// null until CreateField makes it.
        /// </summary>
        private List<TGSPFieldRec> FFieldList = new List<TGSPFieldRec>();
        /// <summary>
        /// One typed data record per schema field, holding Value and Status flags; every Get*Val
        /// and Set*Val method reads or writes these directly, without creating field objects.
        /// </summary>
        private List<TGSPFieldDataRec> FFieldsData = new List<TGSPFieldDataRec>();
        /// <summary>
        /// Rule objects for this record, built by BuildRules and dropped by ClearParsers; null when
        /// the schema has no record constraints. Other records read this list when they collect
        /// associated rules.
        /// </summary>
        private List<TGSPRecordRule> FRules;

        /// <summary>
        /// Builds one data record per schema field, choosing its class first by field kind and then
        /// by data type, marks it null, then applies default expressions, creates nested-table
        /// field objects and, at run time, nulls the primary key. For a schema of primary key,
        /// string and nested table, the records are TGSPPrimaryKeyDataRec, TGSPFieldDataRec_String
        /// and TGSPNestedTableFieldDataRec.
        /// </summary>
        public TGSPRecord(TGSPTable AOwner)
        {
            this.FOwner = AOwner;
            this.FRecNo = -1;
            this.FFieldCount = this.FOwner.TableSchema.FieldSchemas.Count;
            this.FFieldList.Clear();
            for (int i = 0; i < FFieldCount; i++)
            {
                TGSPFieldSchema FS = this.FOwner.TableSchema.FieldSchemas[i];
                TGSPFieldDataRec FDataRec = null;
                TGSPFieldRec FRec;
                // Keys, enums and nested tables get one record class each; expression, calculated
                // and plain data fields get a class picked by their data type below.
                switch (FS.FieldKind)
                {
                    case TGSPFieldKind.fkEnum:
                        FDataRec = new TGSPEnumFieldDataRec();
                        break;

                    // Expression and calculated fields use the Expr record family, which can also
                    // hold an expression text; GetExpressionVal and SaveToStream read it through
                    // IGSPExprFieldDataRec.
                    case TGSPFieldKind.fkExpr:
                    case TGSPFieldKind.fkCalc:
                        TGSPDataType type = FS.DataType;
                        switch (type)
                        {
                            case TGSPDataType.dtDateTime:
                                FDataRec = new TGSPExprFieldDataRec_DateTime();
                                break;

                            // Double and decimal share one double-backed record; decimal precision
                            // is applied when a value is set, by DoRoundFloatVal, not by the
                            // storage type.
                            case TGSPDataType.dtDouble:
                            case TGSPDataType.dtDecimal:
                                FDataRec = new TGSPExprFieldDataRec_Double();
                                break;

                            case TGSPDataType.dtBoolean:
                                FDataRec = new TGSPExprFieldDataRec_Boolean();
                                break;

                            case TGSPDataType.dtShortInt:
                                FDataRec = new TGSPExprFieldDataRec_ShortInt();
                                break;

                            case TGSPDataType.dtByte:
                                FDataRec = new TGSPExprFieldDataRec_Byte();
                                break;

                            case TGSPDataType.dtLongInt:
                                FDataRec = new TGSPExprFieldDataRec_LongInt();
                                break;

                            case TGSPDataType.dtWord:
                                FDataRec = new TGSPExprFieldDataRec_Word();
                                break;

                            case TGSPDataType.dtSmallInt:
                                FDataRec = new TGSPExprFieldDataRec_SmallInt();
                                break;

                            case TGSPDataType.dtInt64:
                                FDataRec = new TGSPExprFieldDataRec_Int64();
                                break;

                            case TGSPDataType.dtString:
                            case TGSPDataType.dtText:
                                FDataRec = new TGSPExprFieldDataRec_String();
                                break;
                        }
                        break;

                    case TGSPFieldKind.fkForeignKey:
                        FDataRec = new TGSPForeignKeyDataRec();
                        break;

                    case TGSPFieldKind.fkNestedTable:
                        FDataRec = new TGSPNestedTableFieldDataRec();
                        break;

                    // Null-expression data fields are stored like plain data; they differ only in
                    // how the data-is-null flag is kept apart from the null flag in
                    // SetDataIsNullVal, SetNullVal and the stream code.
                    case TGSPFieldKind.fkNormalData:
                    case TGSPFieldKind.fkNullExprData:
                        switch (FS.DataType)
                        {
                            case TGSPDataType.dtBlob:
                                FDataRec = new TGSPFieldDataRec_Blob();
                                break;

                            case TGSPDataType.dtDateTime:
                                FDataRec = new TGSPFieldDataRec_DateTime();
                                break;

                            case TGSPDataType.dtDouble:
                            case TGSPDataType.dtDecimal:
                                FDataRec = new TGSPFieldDataRec_Double();
                                break;

                            case TGSPDataType.dtBoolean:
                                FDataRec = new TGSPFieldDataRec_Boolean();
                                break;

                            case TGSPDataType.dtShortInt:
                                FDataRec = new TGSPFieldDataRec_ShortInt();
                                break;

                            case TGSPDataType.dtByte:
                                FDataRec = new TGSPFieldDataRec_Byte();
                                break;

                            case TGSPDataType.dtLongInt:
                                FDataRec = new TGSPFieldDataRec_LongInt();
                                break;

                            case TGSPDataType.dtWord:
                                FDataRec = new TGSPFieldDataRec_Word();
                                break;

                            case TGSPDataType.dtSmallInt:
                                FDataRec = new TGSPFieldDataRec_SmallInt();
                                break;

                            case TGSPDataType.dtInt64:
                                FDataRec = new TGSPFieldDataRec_Int64();
                                break;

                            case TGSPDataType.dtString:
                            case TGSPDataType.dtText:
                                FDataRec = new TGSPFieldDataRec_String();
                                break;

                            // A plain data field of table type is backed by the same nested-table
                            // record as a nested-table field.
                            case TGSPDataType.dtTable:
                                FDataRec = new TGSPNestedTableFieldDataRec();
                                break;
                        }
                        break;

                    case TGSPFieldKind.fkPrimaryKey:
                        FDataRec = new TGSPPrimaryKeyDataRec();
                        break;
                }
                // Nested-table fields get no null flags, which is why GetStringVal returns their
                // display name and SaveToStream always writes a fresh status for them.
                if (FS.FieldKind != TGSPFieldKind.fkNestedTable)
                {
                    // Every other field starts with both flags set, so until a value is assigned
                    // the getters return their empty defaults: 0, 0.0, false, "" or a default
                    // DateTime.
                    FDataRec.AddStatus(TGSPFieldDataStatus.fdsNull | TGSPFieldDataStatus.fdsDataIsNull);
                }
                this.FFieldsData.Add(FDataRec);
                FRec = new TGSPFieldRec();
                // The field's data kind is derived from its schema by the helper, not from the
                // data record class chosen above.
                FRec.DataKind = BRITETIXFieldHelper.DataKindOf(FS);
                this.FFieldList.Add(FRec);
            }

            // Default expressions run only after every data record exists, because SetDefaultValue
            // goes through FieldObjs, which creates the field object on demand.
            foreach (int Index in this.FOwner.TableSchema.DefaultExprFields)
            {
                this.FieldObjs(Index).SetDefaultValue();
            }

            // Nested-table field objects are created eagerly, so BuildParsers, ClearParsers,
            // CheckCanDelete, SaveToStream and the detail walks can use FieldList[i].Field.AsTable
            // without a null check.
            foreach (int FieldIndex in this.FOwner.TableSchema.NestedTableFields)
            {
                this.CreateField(FieldIndex);
            }
            // Only at run time is the primary key explicitly nulled through its field object;
            // while it stays null, ID reads 0, since GetIntegerVal returns 0 for a null field.
            if (this.FOwner.Mode == TGSPMode.gmRuntime)
            {
                if (this.FOwner.TableSchema.PKSchema != null)
                {
                    this.FieldObjs(this.FOwner.TableSchema.PKSchema.Index).IsNull = true;
                }
            }
        }


        /// <summary>
        /// Picks the lock that guards lazy field creation: the owner's model first, then its
        /// context model; null when the owner has neither, in which case CreateField runs without
        /// locking.
        /// </summary>
        private ReaderWriterLockHelper CreateField_GetCriticalSection()
        {
            if ((this.FOwner != null) && (this.FOwner.Model != null))
            {
                return this.FOwner.Model.CriticalSection;
            }

            if ((this.FOwner != null) && (this.FOwner.ContextModel != null))
            {
                return this.FOwner.ContextModel.CriticalSection;
            }

            return null;
        }

        /// <summary>
        /// Returns the cached field object or creates one through the container by field kind. A
        /// reader-or-writer lock covers the check, and the lock is upgraded to a writer only around
        /// storing the new field, so concurrent readers of existing fields are not blocked. The
        /// index is narrowed to byte for the container call, like the byte FieldCount property.
        /// </summary>
        internal TGSPField CreateField(int AFieldIndex)
        {
            TGSPField result;
            ReaderWriterLockObject obj2 = null;
            ReaderWriterLockObject obj3 = null;
            ReaderWriterLockHelper criticalSection = this.CreateField_GetCriticalSection();
            try
            {
                if (criticalSection != null)
                {
                    obj2 = criticalSection.CreateAcquireReaderOrWriterLocker();
                }
                // Checked inside the lock, so a field another thread has just stored is returned
                // instead of being created twice.
                if (this.FieldList[AFieldIndex].Field != null)
                {
                    result = this.FieldList[AFieldIndex].Field;
                }
                else
                {
                    TGSPField field = UnityContainer.GetTGSPField(this.FOwner.TableSchema.FieldSchemas[AFieldIndex].FieldKind, this, (byte) AFieldIndex);
                    if (criticalSection != null)
                    {
                        obj3 = criticalSection.CreateAcquireOrUpgradeToWriterLocker();
                    }
                    this.FieldList[AFieldIndex].Field = field;
                    result = field;
                }
            }
            finally
            {
                // Release in reverse order of acquisition: the upgrade first, then the outer
                // reader lock.
                if (obj3 != null)
                {
                    obj3.Dispose();
                }
                if (obj2 != null)
                {
                    obj2.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the reference path forward from ARecord, starting at foreign key AFromIndex,
        /// appending each master record reached; the first missing master ends the walk, so the
        /// list holds only the reachable prefix. With keys [line→order, order→customer] from 0, a
        /// line yields its order then the customer; if the order is missing, nothing is added.
        /// </summary>
        public void AddMasterRecords(TGSPRecord ARecord, int AFromIndex, TGSPRefInfo ARefInfo, TGSPRecordList ARecordList)
        {
            for (int I = AFromIndex; I < ARefInfo.ForeignKeyCount; I++)
            {
                ARecord = ARecord.GetMasterRecordObj(ARefInfo.ForeignKeys[I]);
                if (ARecord == null)
                {
                    break;
                }
                ARecordList.Add(ARecord);
            }
        }

        /// <summary>
        /// Parses the code with this record as context; only a parse whose root is a
        /// binary-operator node yields variable info, while any other root, or no root at all,
        /// returns null.
        /// </summary>
        public IGSPVarInfo AnalyzeVarCode(string AVarCode)
        {
            TGSPParser tgspparser = TGSPParserFactory.CreateParser(AVarCode, true, false, this);
            if ((tgspparser.Root == null) || (tgspparser.Root.NodeType != TGEPNodeType.ntBinaryOperator))
            {
                return null;
            }
            return new TGSPVarInfo(tgspparser);
        }

        /// <summary>
        /// Copies values from ASource field by field, matched by name, so the source may belong to
        /// a different table; names the source lacks and read-only target fields are skipped. At
        /// run time the copy runs inside an observer lock and an update batch: EndUpdate commits,
        /// any exception cancels the batch and is rethrown, and the observer lock is always
        /// released.
        /// </summary>
        public void Assign(TGSPRecord ASource)
        {
            if (this.Table.Mode == TGSPMode.gmRuntime)
            {
                this.Context.BeginLockObservers();
                this.Context.BeginUpdate();
            }
            try
            {
                IGSPField fs;
                // Inside the try, so a read-only record still cancels the update batch that was
                // already opened.
                this.CheckReadonly();
                for (int I = 0; I < FieldCount; I++)
                {
                    bool readonly_;
                    try
                    {
                        // ProxyField with true locks the proxy field; each such call is paired
                        // with UnLockProxyField in a finally, the same pattern CheckValidaty uses.
                        readonly_ = BRITETIXModelUtils.ProxyField(this, I, true).Readonly;
                    }
                    finally
                    {
                        BRITETIXModelUtils.UnLockProxyField(this.FOwner, I);
                    }
                    if (!readonly_)
                    {
                        fs = ASource.FindField(this.FOwner.TableSchema.FieldSchemas[I].FieldName);
                        if (fs != null)
                        {
                            ModelIntf2Obj.ImplObjOf(this.Fields(I)).Assign(fs);
                        }
                    }
                }
                if (this.Table.Mode == TGSPMode.gmRuntime)
                {
                    this.Context.EndUpdate();
                }
            }
            catch
            {
                if (this.Table.Mode == TGSPMode.gmRuntime)
                {
                    this.Context.CancelUpdate();
                }
                throw;
            }
            finally
            {
                if (this.Table.Mode == TGSPMode.gmRuntime)
                {
                    this.Context.EndLockObservers();
                }
            }
        }

        /// <summary>
        /// Builds parsers for the expression fields, rebuilds the record rules, then, unless told
        /// to skip them, builds every evaluator provider registered for this record, and finally
        /// recurses into each nested table. ClearParsers undoes these steps in the same order.
        /// </summary>
        public void BuildParsers(bool AIgnoreEvaluator)
        {
            foreach (int Index in Table.TableSchema.ExprFields)
            {
                ModelIntf2Obj.ImplObjOf(Fields(Index)).BuildParser();
            }
            BuildRules();
            if (!AIgnoreEvaluator && FOwner.Evaluators != null)
            {
                // Evaluators is read as a Hashtable keyed by record; a missing entry or a value of
                // another type yields null, so there are no providers to build.
                TGSPProviderHashNode FHashNode = ((Hashtable)FOwner.Evaluators)[this] as TGSPProviderHashNode; 
                if (FHashNode != null)
                {
                    for (int i = 0; i < FHashNode.ProviderCount; i++)
                    {
                        FHashNode.GetProviders(i).BuildParser();
                    }
                }
            }

            foreach (int fieldIndex in Table.TableSchema.NestedTableFields)
            {
                FieldList[fieldIndex].Field.AsTable.BuildParsers();
            }
        }

        /// <summary>
        /// Rebuilds FRules from the schema: null when RecordConstraints is null; otherwise the
        /// existing list is cleared or a new one made, then one TGSPRecordRule is created for each
        /// entry in ModifyRuleDefs. RecordConstraints only decides whether any rules are built.
        /// </summary>
        internal void BuildRules()
        {
            if (this.FOwner.TableSchema.ModifyRuleDefs.RecordConstraints == null)
            {
                this.FRules = null;
            }
            else
            {
                if (this.FRules != null)
                {
                    this.FRules.Clear();
                }
                else
                {
                    this.FRules = new List<TGSPRecordRule>();
                }

                for (int i = 0; i < this.FOwner.TableSchema.ModifyRuleDefs.Count; i++)
                {
                    TGSPRuleDef ARuleDef = this.FOwner.TableSchema.ModifyRuleDefs[i];
                    this.FRules.Add(new TGSPRecordRule(this, ARuleDef));
                }
            }
        }

        /// <summary>
        /// Reports whether any detail record refers to this record's ID through a detail foreign
        /// key; aggregate links are ignored unless the flag asks for them. The search stops at the
        /// first hit. Unlike the delete checks, it does not look at rsDeleted, so records already
        /// marked deleted still count.
        /// </summary>
        public bool HasDetailRecord(bool AIncludeAggregateDetailTable)
        {
            bool result = false;
            int DetailTableFKIndex;
            // The ID is read once; a table without a primary key gives -1, which the index lookups
            // then search for.
            int FKRecID = this.ID;
            foreach (TGSPForeignKeyFieldSchema FKFieldSchema in this.Table.TableSchema.DetailTableForeignKeyFields)
            {
                if (AIncludeAggregateDetailTable || !FKFieldSchema.Aggregate)
                {
                    DetailTableFKIndex = FKFieldSchema.Index;
                    // A nested detail table belonging to another table exists once per owner
                    // record, so each owner record's own nested table and index must be searched.
                    if (FKFieldSchema.TableSchema.TableKind == TGSPTableKind.tkNestedTable && FKFieldSchema.TableSchema != this.Table.TableSchema)
                    {
                        int OwnerFieldSchemaIndex = FKFieldSchema.TableSchema.OwnerFieldSchema.Index;
                        TGSPTable Table = this.Table.GetTableFromSchema((FKFieldSchema.TableSchema.OwnerFieldSchema as TGSPFieldSchema).TableSchema);
                        BRITETIXDebug.Assert(Table != null, "");
                        int num2 = 0;
                        while (num2 < Table.RecordCount)
                        {
                            TGSPTable NestedTable = Table[num2].FFieldList[OwnerFieldSchemaIndex].Field.AsTable;
                            TGSPIndexFile IndexFile = BRITETIXModelUtils.FindIndexFile(NestedTable, DetailTableFKIndex);
                            BRITETIXDebug.Assert(IndexFile != null, "");
                            result = IndexFile.IntFind(FKRecID) != null;
                            if (result)
                            {
                                return result;
                            }
                            num2++;
                        }
                    }
                    else
                    {
                        TGSPTable table = this.Table.GetTableFromSchema(FKFieldSchema.TableSchema);
                        BRITETIXDebug.Assert(table != null, "");
                        TGSPIndexFile indexFile = BRITETIXModelUtils.FindIndexFile(table, DetailTableFKIndex);
                        BRITETIXDebug.Assert(indexFile != null, "");
                        result = indexFile.IntFind(FKRecID) != null;
                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Raises error 6005 if the index holds any record under AMasterID that is not marked
        /// rsDeleted; details already collected by the cascade in this same check are therefore
        /// treated as gone and do not block.
        /// </summary>
        private void CheckCanDelete_DoCheckDetailRecord(TGSPIndexFile AIndexFile, int AMasterID)
        {
            TGSPIndexRecordNode recordNode = AIndexFile.IntFind(AMasterID);
            if (recordNode != null)
            {
                for (int i = 0; i < recordNode.RecordCount; i++)
                {
                    if (!recordNode.GetRecords(i).FRecordState.Contains(TGSPRecordState.rsDeleted))
                    {
                        BRITETIXException.BRITETIXRecordErrorFmt(string.Format("表[{0}]ID={1}的记录有子表记录", this.FOwner.Name, AMasterID),
                            this, 6005);
                    }
                }
            }
        }

        /// <summary>
        /// For each non-aggregate foreign key that points at ARecord's table, fails if a live
        /// detail still refers to ARecord. Nested detail tables in other tables are searched once
        /// per owner record; every other case, including nested tables of this table or ARecord's
        /// table, uses the single table's index.
        /// </summary>
        private void CheckCanDelete_DoCheckCanDelete_CheckNotAggregateDetail(TGSPRecord ARecord)
        {
            for (int i = 0; i < ARecord.Table.TableSchema.DetailTableForeignKeyFields.Count; i++)
            {
                TGSPForeignKeyFieldSchema ForeignKeyFieldSchema = ARecord.Table.TableSchema.DetailTableForeignKeyFields[i];
                if (!ForeignKeyFieldSchema.Aggregate)
                {
                    int index3 = ForeignKeyFieldSchema.Index;
                    if (ForeignKeyFieldSchema.TableSchema.TableKind == TGSPTableKind.tkNestedTable &&
                        ForeignKeyFieldSchema.TableSchema != this.Table.TableSchema && ForeignKeyFieldSchema.TableSchema != ARecord.Table.TableSchema)
                    {
                        int table1FSIndex = ForeignKeyFieldSchema.TableSchema.OwnerFieldSchema.Index;
                        TGSPTable table1 = ARecord.Table.GetTableFromSchema((ForeignKeyFieldSchema.TableSchema.OwnerFieldSchema as TGSPFieldSchema).TableSchema);
                        BRITETIXDebug.Assert(table1 != null, "");
                        for (int j = 0; j < table1.RecordCount; j++)
                        {
                            TGSPTable table2 = table1[j][table1FSIndex].AsTable;
                            TGSPIndexFile indexFile = BRITETIXModelUtils.FindIndexFile(table2, index3);
                            BRITETIXDebug.Assert(indexFile != null, "");
                            this.CheckCanDelete_DoCheckDetailRecord(indexFile, ARecord.ID);
                        }
                    }
                    else
                    {
                        TGSPTable table = ARecord.Table.GetTableFromSchema(ForeignKeyFieldSchema.TableSchema);
                        BRITETIXDebug.Assert(table != null, "");
                        TGSPIndexFile file2 = BRITETIXModelUtils.FindIndexFile(table, index3);
                        BRITETIXDebug.Assert(file2 != null, "");
                        this.CheckCanDelete_DoCheckDetailRecord(file2, ARecord.ID);

                    }
                }
            }
        }

        /// <summary>
        /// For each aggregate foreign key pointing at ARecord's table, recurses into every live
        /// detail with cascading still on, so aggregate children, grandchildren and so on are
        /// collected for deletion too. Aggregate details are asserted not to live in another
        /// table's nested table.
        /// </summary>
        private void CheckCanDelete_DoCheckCanDelete_CheckAggregateDetail(TGSPRecord ARecord, TGSPRecordList ARecords)
        {
            for (int i = 0; i < ARecord.Table.TableSchema.DetailTableForeignKeyFields.Count; i++)
            {
                TGSPForeignKeyFieldSchema ForeignKeyFieldSchema = ARecord.Table.TableSchema.DetailTableForeignKeyFields[i];
                if (ForeignKeyFieldSchema.Aggregate)
                {
                    int index4 = ForeignKeyFieldSchema.Index;
                    BRITETIXDebug.Assert((ForeignKeyFieldSchema.TableSchema.TableKind != TGSPTableKind.tkNestedTable) ||
                        (ForeignKeyFieldSchema.TableSchema == this.Table.TableSchema), "");
                    TGSPTable table = ARecord.Table.GetTableFromSchema(ForeignKeyFieldSchema.TableSchema);
                    BRITETIXDebug.Assert(table != null, "");
                    TGSPIndexFile indexFile = BRITETIXModelUtils.FindIndexFile(table, index4);
                    BRITETIXDebug.Assert(indexFile != null, "");
                    TGSPIndexRecordNode recordNode = indexFile.IntFind(ARecord.ID);
                    if (recordNode != null)
                    {
                        for (int j = recordNode.RecordCount - 1; j >= 0; j--)
                        {
                            if (!recordNode.Records[j].FRecordState.Contains(TGSPRecordState.rsDeleted))
                            {
                                this.CheckCanDelete_DoCheckCanDelete(recordNode.Records[j], true, ARecords);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One step of the delete cascade. With aggregate checking on, it descends into aggregate
        /// details; with it off, it only checks that no non-aggregate detail remains. A record not
        /// yet marked then has its nested-table rows visited, is marked rsDeleted and is appended
        /// to ARecords. The mark keeps each record from being added twice, and in the second pass
        /// every record is already marked, so only the detail check runs.
        /// </summary>
        private void CheckCanDelete_DoCheckCanDelete(TGSPRecord ARecord, bool ACheckAggregate, TGSPRecordList ARecords)
        {
            if (ARecord.Table.TableSchema.DetailTableForeignKeyFields.Count > 0)
            {
                if (ACheckAggregate)
                {
                    this.CheckCanDelete_DoCheckCanDelete_CheckAggregateDetail(ARecord, ARecords);
                }
                else
                {
                    this.CheckCanDelete_DoCheckCanDelete_CheckNotAggregateDetail(ARecord);
                }
            }
            // Nested rows are visited before the owner is marked, and all in reverse order, so
            // ARecords lists children ahead of the record that contains them.
            if (!ARecord.FRecordState.Contains(TGSPRecordState.rsDeleted))
            {
                foreach (int num2 in ARecord.Table.TableSchema.NestedTableFields)
                {
                    TGSPTable table = ARecord.FFieldList[num2].Field.AsTable;
                    for (int i = table.Records.Count - 1; i >= 0; i--)
                    {
                        this.CheckCanDelete_DoCheckCanDelete(table.Records[i], ACheckAggregate, ARecords);
                    }
                }
                ARecord.FRecordState.Add(TGSPRecordState.rsDeleted);
                ARecords.Add(ARecord);
            }
        }

        /// <summary>
        /// Runs the delete rules of every collected record's table once the cascade is complete,
        /// sharing one set of referenced providers across all evaluations; a rule whose result is
        /// invalid, null or false raises a rule error carrying the definition's message.
        /// </summary>
        private void CheckCanDelete_DoCheckDeleteRule(TGSPRecordList ARecords)
        {
            bool flag = false;
            foreach (TGSPRecord record in ARecords)
            {
                if (record.Table.TableSchema.DeleteRuleDefs.Count > 0)
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                using (TGSPRefProviders refProviders = new TGSPRefProviders())
                {
                    IGEPData data;
                    foreach (TGSPRecord record2 in ARecords)
                    {
                        for (int i = 0; i < record2.Table.TableSchema.DeleteRuleDefs.Count; i++)
                        {
                            TGSPRuleDef def = record2.Table.TableSchema.DeleteRuleDefs[i] as TGSPRuleDef;
                            try
                            {
                                // An exception during evaluation is swallowed here; the rule is
                                // then judged only by what ResultData holds.
                                record2.Evaluate(def.Parser, refProviders);
                            }
                            catch
                            {
                            }
                            data = def.Parser.ResultData;
                            if ((data.IsInvalid || data.IsNull) || !data.AsBoolean)
                            {
                                BRITETIXException.BRITETIXRuleError(record2, def.ConstraintErrMsg, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for deletion. ARecords must arrive empty. Design mode raises error 43, load
        /// mode skips every check and returns ARecords empty, and property tables raise 4019.
        /// Otherwise the first pass collects this record with its aggregate details and nested
        /// rows, the second checks each collected record for blocking details, and then the delete
        /// rules run. On success the records stay marked and listed for the caller; any failure
        /// clears every mark and rethrows.
        /// </summary>
        public void CheckCanDelete(TGSPRecordList ARecords)
        {
            BRITETIXDebug.Assert(ARecords.Count == 0, "");
            if (this.FOwner.Mode == TGSPMode.gmDesign)
            {
                BRITETIXException.BRITETIXRecordError("当前操作不允许在设计期执行", this, 43);
            }
            if (this.FOwner.Mode != TGSPMode.gmLoad)
            {
                if (this.FOwner.TableKind == TGSPTableKind.tkPropTable)
                {
                    BRITETIXException.BRITETIXRecordError("属性表不允许删除记录", this, 4019);
                }
                try
                {
                    // The first pass must finish before the second, because the blocking checks
                    // skip details already marked by the aggregate cascade.
                    this.CheckCanDelete_DoCheckCanDelete(this, true, ARecords);
                    foreach (TGSPRecord record in ARecords)
                    {
                        this.CheckCanDelete_DoCheckCanDelete(record, false, ARecords);
                    }
                    this.CheckCanDelete_DoCheckDeleteRule(ARecords);
                }
                catch
                {
                    foreach (TGSPRecord record2 in ARecords)
                    {
                        record2.FRecordState.Remove(TGSPRecordState.rsDeleted);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Applies only to records in a table. At run time a read-only record raises 62; when the
        /// model is inside its event dispatch and the command center is in any mode other than
        /// none, changes raise 78.
        /// </summary>
        private void CheckReadonly()
        {
            if (this.FRecNo != -1)
            {
                if ((this.FOwner.Mode == TGSPMode.gmRuntime) && this.Readonly)
                {
                    BRITETIXException.BRITETIXRecordError("当前操作不允许在只读模式下执行", this, 62);
                }
                if (((this.FOwner.Tables != null) &&
                    this.FOwner.Tables.FDatabase.FModel.InDoEvents()) &&
                    (this.Context.CommandCenter.DoCommandMode != TGSPDoCommandMode.dcmNone))
                {
                    BRITETIXException.BRITETIXRecordError("当前操作不允许在Undo Redo下的触发器中执行", this, 78);
                }
            }
        }

        /// <summary>
        /// Checks uniqueness and then the constraint for every field in schema order, each step
        /// bracketed by a proxy lock and unlock; the first failure throws and stops the loop.
        /// </summary>
        public void CheckValidaty()
        {
            for (int i = 0; i < this.FieldCount; i++)
            {
                try
                {
                    BRITETIXModelUtils.ProxyField(this, i, true).CheckUnique();
                }
                finally
                {
                    BRITETIXModelUtils.UnLockProxyField(this.FOwner, i);
                }
                try
                {
                    BRITETIXModelUtils.ProxyField(this, i, true).CheckConstraint(true);
                }
                finally
                {
                    BRITETIXModelUtils.UnLockProxyField(this.FOwner, i);
                }
            }
        }

        /// <summary>
        /// Drops the cached field object that is identical to AField, stopping at the first match;
        /// the next FieldObjs call for that index creates a fresh one.
        /// </summary>
        private void CleanUpFieldPointer(TGSPField AField)
        {
            for (int i = 0; i < this.FFieldCount; i++)
            {
                if (this.FieldList[i].Field == AField)
                {
                    this.FieldList[i].Field = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of BuildParsers: clears parsers of expression fields that have been created
        /// (others are skipped), releases each rule's variable references and detaches it from this
        /// record before dropping the list, clears evaluator providers unless told to skip them,
        /// and recurses into nested tables.
        /// </summary>
        public void ClearParsers(bool AIgnoreEvaluator)
        {
            foreach (int Index in Table.TableSchema.ExprFields)
            {
                TGSPField AField = FieldList[Index].Field;
                if (AField != null)
                {
                    AField.ClearParser();
                }
            }
            if (this.FRules != null)
            {
                for (int i = 0; i < this.FRules.Count; i++)
                {
                    this.FRules[i].UnRefVar();
                    this.FRules[i].OwnerRecord = null;
                }
                this.FRules = null;
            }
            if (!AIgnoreEvaluator && (this.FOwner.Evaluators != null))
            {
                TGSPProviderHashNode ProviderHashNode = this.FOwner.Evaluators.Find(this);
                if (ProviderHashNode != null)
                {
                    for (int i = 0; i < ProviderHashNode.ProviderCount; i++)
                    {
                        ProviderHashNode.Providers[i].ClearParser();
                    }
                }
            }
            foreach (int num3 in Table.TableSchema.NestedTableFields)
            {
                FieldList[num3].Field.AsTable.ClearParsers();
            }
        }

        /// <summary>
        /// Index form: asserts the slot is occupied, then empties it so the field object is
        /// recreated on next use.
        /// </summary>
        private void CleanUpFieldPointer(int AFieldIndex)
        {
            BRITETIXDebug.Assert(this.FieldList[AFieldIndex].Field != null, "");
            this.FieldList[AFieldIndex].Field = null;
        }

        // 将field值和变量值VALUE比较，结果为＝＞＜三种之一
        public TGSPCompareResult CompareFieldVal(TGSPFieldSchema AFieldSchema, object AValue)
        {
            TGSPCompareResult result = TGSPCompareResult.gcrEqual;
            // For string, text and blob fields an empty string counts as null, so comparing an
            // empty field with "" gives equal.
            if ((
                AFieldSchema.DataType == TGSPDataType.dtString ||
                AFieldSchema.DataType == TGSPDataType.dtText ||
                AFieldSchema.DataType == TGSPDataType.dtBlob
                ) && BRITETIXModelUtils.VarTypeIsString(AValue)
                &&
                (BRITETIXHelper.VarIsNullEx(AValue) || AValue.ToString() == ""))
            {
                AValue = null;
            }

            // Null ordering: null equals null and sorts below any value, so a null argument
            // against a filled field is greater, and a null field against a value is less.
            if (BRITETIXHelper.VarIsNullEx(AValue))
            {
                if (GetNullVal(AFieldSchema))
                {
                    result = TGSPCompareResult.gcrEqual;
                }
                else
                {
                    result = TGSPCompareResult.gcrGreaterThan;
                }
            }
            else if (GetNullVal(AFieldSchema))
            {
                result = TGSPCompareResult.gcrLessThan;
            }
            else
            {
                switch (AFieldSchema.BaseDataType)
                {
                    case TGSPBaseDataType.bdtInteger:
                    case TGSPBaseDataType.bdtInt64:
                        int num;
                        // The value is read through its string form, trying int, then long, then
                        // double; text that parses as none of them raises error 17. Field 5
                        // against "7" parses to 7 and compares 5.0 with 7.
                        if (int.TryParse(AValue.ToString(), out num))
                        {
                            // CompareValue's integer result is cast straight to the compare-result
                            // enum here and in the other numeric branches.
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetInt64Val(AFieldSchema), num);
                        }
                        else
                        {
                            long lValue;
                            if (long.TryParse(AValue.ToString(), out lValue))
                            {
                                result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetInt64Val(AFieldSchema), (double)lValue);
                            }
                            else
                            {
                                double num3;
                                if (double.TryParse(AValue.ToString(), out num3))
                                {
                                    result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue(GetFloatVal(AFieldSchema), num3);
                                }
                                else
                                {
                                    result = TGSPCompareResult.gcrEqual;
                                    BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                                }
                            }
                        }
                        return result;

                    case TGSPBaseDataType.bdtFloat:
                    case TGSPBaseDataType.bdtDatetime:
                        {
                            Type a_type = AValue.GetType();
                            // Only these boxed numeric types are accepted; others such as short or
                            // a string go to the DateTime test and otherwise raise error 17.
                            if (a_type == typeof(float) || 
                                a_type == typeof(double) || 
                                a_type == typeof(decimal) || 
                                a_type == typeof(int) || 
                                a_type == typeof(byte) || 
                                a_type == typeof(ushort) || 
                                a_type == typeof(long))
                            {
                                result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue(GetFloatVal(AFieldSchema), double.Parse(AValue.ToString()));
                            }
                            else if (AValue is DateTime)
                            {
                                // DateTime values are compared as OLE Automation dates, the same
                                // double GetFloatVal returns for a DateTime field.
                                result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue(GetFloatVal(AFieldSchema), ((DateTime)AValue).ToOADate());
                            }
                            else
                            {
                                BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                            }
                        }
                        return result;

                    case TGSPBaseDataType.bdtBoolean:
                        // A non-bool argument raises error 17; for bools, true sorts above false.
                        if (!(AValue is bool))
                        {
                            BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                        }
                        if (GetBooleanVal(AFieldSchema))
                        {
                            if ((bool)AValue)
                            {
                                return TGSPCompareResult.gcrEqual;
                            }
                            return TGSPCompareResult.gcrGreaterThan;
                        }
                        if (!(bool)AValue)
                        {
                            return TGSPCompareResult.gcrEqual;
                        }
                        return TGSPCompareResult.gcrLessThan;

                    case TGSPBaseDataType.bdtString:
                        {
                            int num2;
                            if (!BRITETIXModelUtils.VarTypeIsString(AValue))
                            {
                                BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                            }
                            // Only dtString fields honour a case-insensitive schema here,
                            // comparing upper-cased forms; text and blob fields always compare
                            // case-sensitively in this overload.
                            if ((AFieldSchema.DataType == TGSPDataType.dtString) && !AFieldSchema.CaseSensitive)
                            {
                                num2 = GetStringVal(AFieldSchema).ToUpper().CompareTo(AValue.ToString().ToUpper());
                            }
                            else
                            {
                                num2 = GetStringVal(AFieldSchema).CompareTo(AValue.ToString());
                            }
                            if (num2 < 0)
                            {
                                return TGSPCompareResult.gcrLessThan;
                            }
                            if (num2 > 0)
                            {
                                return TGSPCompareResult.gcrGreaterThan;
                            }
                            return TGSPCompareResult.gcrEqual;
                        }
                }
                // Base types without a branch above end here with error 17.
                BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                result = TGSPCompareResult.gcrEqual;
            }
            return result;
        }

        // 比较两个field值等于返回0，小于返回-1，大于返回1
        public TGSPCompareResult CompareFieldVal(TGSPRecord ATargetRecord, TGSPFieldSchema AFieldSchema, TGSPFieldSchema ATargetFieldSchema)
        {
            TGSPCompareResult result;
            // Same null ordering as the other overloads: a null field sorts below a filled target
            // and equals a null target.
            if (GetNullVal(AFieldSchema))
            {
                if (ATargetRecord.GetNullVal(ATargetFieldSchema))
                {
                    result = TGSPCompareResult.gcrEqual;
                }
                else
                {
                    result = TGSPCompareResult.gcrLessThan;
                }
            }
            else if (ATargetRecord.GetNullVal(ATargetFieldSchema))
            {
                result = TGSPCompareResult.gcrGreaterThan;
            }
            else
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                        // The enum values from dtLongInt to dtWord are treated as the
                        // small-integer family; both values are read as int, and the difference
                        // decides the result. Field 3 against target 8 gives -5, so less.
                        if ((ATargetFieldSchema.DataType >= TGSPDataType.dtLongInt) && (ATargetFieldSchema.DataType <= TGSPDataType.dtWord))
                        {
                            int integerVal = GetIntegerVal(AFieldSchema) - ATargetRecord.GetIntegerVal(ATargetFieldSchema);
                            if (integerVal == 0)
                            {
                                result = TGSPCompareResult.gcrEqual;
                            }
                            else if (integerVal > 0)
                            {
                                result = TGSPCompareResult.gcrGreaterThan;
                            }
                            else
                            {
                                result = TGSPCompareResult.gcrLessThan;
                            }
                        }
                        else
                        {
                            // A small integer can also be compared with Int64, using long
                            // subtraction; any other target type raises error 18.
                            if (ATargetFieldSchema.DataType != TGSPDataType.dtInt64)
                            {
                                BRITETIXException.BRITETIXFieldError("比较数据类型非法", this.Fields(AFieldSchema.Index), 18, null);
                                return TGSPCompareResult.gcrEqual;
                            }
                            long num = GetIntegerVal(AFieldSchema) - ATargetRecord.GetInt64Val(ATargetFieldSchema);
                            if (num == 0L)
                            {
                                result = TGSPCompareResult.gcrEqual;
                            }
                            else if (num > 0L)
                            {
                                result = TGSPCompareResult.gcrGreaterThan;
                            }
                            else
                            {
                                result = TGSPCompareResult.gcrLessThan;
                            }
                        }
                        return result;

                    case TGSPDataType.dtInt64:
                        if ((ATargetFieldSchema.DataType >= TGSPDataType.dtLongInt) &&
                            (ATargetFieldSchema.DataType <= TGSPDataType.dtWord))
                        {
                            long num2 = GetInt64Val(AFieldSchema) - ATargetRecord.GetIntegerVal(ATargetFieldSchema);
                            if (num2 == 0L)
                            {
                                result = TGSPCompareResult.gcrEqual;
                            }
                            else if (num2 > 0L)
                            {
                                result = TGSPCompareResult.gcrGreaterThan;
                            }
                            else
                            {
                                result = TGSPCompareResult.gcrLessThan;
                            }
                        }
                        else if (ATargetFieldSchema.DataType == TGSPDataType.dtInt64)
                        {
                            long num3 = GetInt64Val(AFieldSchema) - ATargetRecord.GetInt64Val(ATargetFieldSchema);
                            if (num3 == 0L)
                            {
                                result = TGSPCompareResult.gcrEqual;
                            }
                            else if (num3 > 0L)
                            {
                                result = TGSPCompareResult.gcrGreaterThan;
                            }
                            else
                            {
                                result = TGSPCompareResult.gcrLessThan;
                            }
                        }
                        else
                        {
                            BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                            result = TGSPCompareResult.gcrEqual;
                        }
                        return result;

                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                    case TGSPDataType.dtDateTime:
                        // Double, decimal and DateTime fields accept any target from the integer
                        // range through dtDateTime or Int64, all read as doubles through
                        // GetFloatVal.
                        if (((ATargetFieldSchema.DataType >= TGSPDataType.dtLongInt) && (ATargetFieldSchema.DataType <= TGSPDataType.dtDateTime)) || (ATargetFieldSchema.DataType == TGSPDataType.dtInt64))
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue(GetFloatVal(AFieldSchema), ATargetRecord.GetFloatVal(ATargetFieldSchema));
                        }
                        else
                        {
                            BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                            result = TGSPCompareResult.gcrEqual;
                        }
                        return result;

                    case TGSPDataType.dtBoolean:
                        if (ATargetFieldSchema.DataType == TGSPDataType.dtBoolean)
                        {
                            if (GetBooleanVal(AFieldSchema))
                            {
                                if (ATargetRecord.GetBooleanVal(ATargetFieldSchema))
                                {
                                    return TGSPCompareResult.gcrEqual;
                                }
                                return TGSPCompareResult.gcrGreaterThan;
                            }
                            if (!ATargetRecord.GetBooleanVal(ATargetFieldSchema))
                            {
                                return TGSPCompareResult.gcrEqual;
                            }
                            return TGSPCompareResult.gcrLessThan;
                        }
                        BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                        result = TGSPCompareResult.gcrEqual;
                        return result;

                    case TGSPDataType.dtString:
                    case TGSPDataType.dtText:
                        if ((ATargetFieldSchema.DataType == TGSPDataType.dtString) || (ATargetFieldSchema.DataType == TGSPDataType.dtText))
                        {
                            int num4;
                            // Case sensitivity comes from this side's schema only; the
                            // case-insensitive path lower-cases both strings.
                            if (AFieldSchema.CaseSensitive)
                            {
                                num4 = GetStringVal(AFieldSchema).CompareTo(ATargetRecord.GetStringVal(ATargetFieldSchema));
                            }
                            else
                            {
                                num4 = GetStringVal(AFieldSchema).ToLower().CompareTo(ATargetRecord.GetStringVal(ATargetFieldSchema).ToLower());
                            }
                            if (num4 < 0)
                            {
                                return TGSPCompareResult.gcrLessThan;
                            }
                            if (num4 > 0)
                            {
                                return TGSPCompareResult.gcrGreaterThan;
                            }
                            return TGSPCompareResult.gcrEqual;
                        }
                        BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                        result = TGSPCompareResult.gcrEqual;
                        return result;

                    case TGSPDataType.dtBlob:
                        if (ATargetFieldSchema.DataType == TGSPDataType.dtBlob)
                        {
                            // Blobs are compared through their string forms and always
                            // case-insensitively.
                            int num5 = GetStringVal(AFieldSchema).ToLower().CompareTo(ATargetRecord.GetStringVal(ATargetFieldSchema).ToLower());
                            if (num5 < 0)
                            {
                                return TGSPCompareResult.gcrLessThan;
                            }
                            if (num5 > 0)
                            {
                                return TGSPCompareResult.gcrGreaterThan;
                            }
                            return TGSPCompareResult.gcrEqual;
                        }
                        BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                        result = TGSPCompareResult.gcrEqual;
                        return result;
                }
                BRITETIXException.BRITETIXFieldError("比较数据类型非法", Fields(AFieldSchema.Index), 18, null);
                result = TGSPCompareResult.gcrEqual;
            }
            return result;
        }

        // 将field值和变量值VALUE比较，结果为＝＞＜三种之一
        public TGSPCompareResult CompareFieldVal(TGSPFieldSchema AFieldSchema, IGEPData AValue)
        {
            TGSPCompareResult result;
            // Same null ordering as the object overload: null equals null and sorts below any
            // value.
            if (AValue.IsNull)
            {
                if (GetNullVal(AFieldSchema))
                {
                    result = TGSPCompareResult.gcrEqual;
                }
                else
                {
                    result = TGSPCompareResult.gcrGreaterThan;
                }
            }
            else if (GetNullVal(AFieldSchema))
            {
                result = TGSPCompareResult.gcrLessThan;
            }
            else
            {
                switch (AFieldSchema.BaseDataType)
                {
                    case TGSPBaseDataType.bdtInteger:
                        // The argument is read in its own type (integer, Int64, otherwise float)
                        // and widened to double before comparing, so this overload has no
                        // type-mismatch error for numeric fields.
                        if (AValue.DataType == TGEPDataType.dtInteger)
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetIntegerVal(AFieldSchema), AValue.AsInteger);
                        }
                        else if (AValue.DataType == TGEPDataType.dtInt64)
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetIntegerVal(AFieldSchema), (double)AValue.AsInt64);
                        }
                        else
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetIntegerVal(AFieldSchema), AValue.AsFloat);
                        }
                        return result;

                    case TGSPBaseDataType.bdtInt64:
                        if (AValue.DataType == TGEPDataType.dtInt64)
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetInt64Val(AFieldSchema), (double)AValue.AsInt64);
                        }
                        else if (AValue.DataType == TGEPDataType.dtInteger)
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetInt64Val(AFieldSchema), AValue.AsInteger);
                        }
                        else
                        {
                            result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue((double)GetInt64Val(AFieldSchema), AValue.AsFloat);
                        }
                        return result;

                    case TGSPBaseDataType.bdtFloat:
                    case TGSPBaseDataType.bdtDatetime:
                        result = (TGSPCompareResult)Braletor.Common.GrandSysUtils.CompareValue(GetFloatVal(AFieldSchema), AValue.AsFloat);
                        return result;

                    case TGSPBaseDataType.bdtString:
                        {
                            int num;
                            // Only dtString fields honour a case-insensitive schema, comparing
                            // lower-cased forms; text and blob compare case-sensitively.
                            if ((AFieldSchema.DataType == TGSPDataType.dtString) && !AFieldSchema.CaseSensitive)
                            {
                                num = GetStringVal(AFieldSchema).ToLower().CompareTo(AValue.AsString.ToLower());
                            }
                            else
                            {
                                num = GetStringVal(AFieldSchema).CompareTo(AValue.AsString);
                            }
                            if (num < 0)
                            {
                                return TGSPCompareResult.gcrLessThan;
                            }
                            if (num > 0)
                            {
                                return TGSPCompareResult.gcrGreaterThan;
                            }
                            return TGSPCompareResult.gcrEqual;
                        }

                    case TGSPBaseDataType.bdtBoolean:
                        if (GetBooleanVal(AFieldSchema))
                        {
                            if (AValue.AsBoolean)
                            {
                                return TGSPCompareResult.gcrEqual;
                            }
                            return TGSPCompareResult.gcrGreaterThan;
                        }
                        if (!AValue.AsBoolean)
                        {
                            return TGSPCompareResult.gcrEqual;
                        }
                        return TGSPCompareResult.gcrLessThan;
                }
                BRITETIXException.BRITETIXError("数据类型不匹配", 17);
                result = TGSPCompareResult.gcrEqual;
            }
            return result;
        }

        /// <summary>
        /// Detached records are ignored; otherwise deletion is handed to the owning table by record
        /// number.
        /// </summary>
        public void Delete()
        {
            if (this.FRecNo != -1)
            {
                this.FOwner.Delete(this.FRecNo);
            }
        }

        /// <summary>
        /// Second half of the condition-macro bookkeeping. For each macro saved before the change,
        /// it re-evaluates the condition for each saved record and compares it with the old value
        /// at the same index; where it flips to true the record's value field is linked to the
        /// macro in the provider center, and where it flips to false the link is removed. The saved
        /// list is then cleared.
        /// </summary>
        private void DoAfterDataFieldChanged_DoMacroConditionChanged()
        {
            if (Context.AffectCondMacroInfos.Count != 0)
            {
                int i;
                int num2;
                TGSPAffectCondMacroInfo condMacroInfo;
                TGSPConditionMacro macro;
                bool newVal;
                using (TGSPRefProviders refProviders = new TGSPRefProviders())
                {
                    for (i = 0; i < Context.AffectCondMacroInfos.Count; i++)
                    {
                        condMacroInfo = Context.AffectCondMacroInfos[i];
                        macro = (TGSPConditionMacro)condMacroInfo.Macro;
                        BRITETIXDebug.Assert(macro.ConditionParser != null, "");
                        for (num2 = 0; num2 < condMacroInfo.Records.Count; num2++)
                        {
                            TGSPRecord record = condMacroInfo.Records[num2];
                            newVal = macro.ConditionValue(record, refProviders);
                            if (newVal != condMacroInfo.OldVals[num2])
                            {
                                if (newVal)
                                {
                                    Context.ProviderCenter.AddRelation(record.FieldObjs(macro.ValueFieldSchema.Index), macro);
                                }
                                else
                                {
                                    Context.ProviderCenter.RemoveRelation(record.FieldObjs(macro.ValueFieldSchema.Index), macro);
                                }
                            }
                        }
                    }
                    Context.AffectCondMacroInfos.Clear();
                }
            }
        }

         /// <summary>
         /// Rebuilds the variable references of each provider saved before the change that still
         /// belongs to a context, and queues any fields among them into AffectCalcFields for
         /// recalculation; the saved list is then cleared.
         /// </summary>
         private void DoAfterDataFieldChanged_DoRebuildAssocProviders()
        {
            TGSPProvider provider;
            for (int i = 0; i < this.Context.AssocProviders.Count; i++)
            {
                provider = this.Context.AssocProviders[i] as TGSPProvider;
                if (provider.Context != null)
                {
                    provider.UnRefVar();
                    provider.RefVar();
                    if (provider is TGSPField)
                    {
                        this.Context.ProviderCenter.AffectCalcFields.Add(provider as TGSPField);
                    }
                }
            }
            this.Context.AssocProviders.Clear();
        }

        /// <summary>
        /// Run-time only, and meant to follow DoBeforeDataFieldChanged for the same field, since
        /// both share lists stored on the context. A changed foreign key refreshes the cached
        /// master record first, then associated providers and macro conditions are rebuilt. If the
        /// field is the table's key-value macro code field and an old value was given, the macro
        /// found by the old code is told of the new code.
        /// </summary>
        public void DoAfterDataFieldChanged(TGSPField AField, object AOldValue)
        {
            BRITETIXDebug.Assert(this.FOwner.Mode == TGSPMode.gmRuntime, "");
            if (AField.FieldKind == TGSPFieldKind.fkForeignKey)
            {
                this.DoRefreshRefMasterRecord((byte)AField.FieldSchema.Index);
            }
            this.DoAfterDataFieldChanged_DoRebuildAssocProviders();
            this.DoAfterDataFieldChanged_DoMacroConditionChanged();
            if (((this.FOwner.KeyValueMacros != null) && (this.FOwner.KeyValueMacros.Count > 0)) && ((this.FOwner.TableSchema.KeyValueMacroDef.CodeFieldIndex == AField.FieldSchema.Index) && (AOldValue != null)))
            {
                // The old value is cast to string, so the code field's previous value must be a
                // string.
                TGSPProvider provider = this.FOwner.KeyValueMacros.Find((string)AOldValue);
                if (provider != null)
                {
                    (provider as TGSPKeyValueMacro).DoCodeChanged(this.GetStringVal(AField.TFieldSchema));
                }
            }
        }

        /// <summary>
        /// Snapshot step before a field changes. For each macro whose condition depends on this
        /// field, it lists the records whose condition might flip: in this table that is just this
        /// record, unless a foreign key changed, in which case it is every detail reached through
        /// the macro's path with this record placed first; in another table it is the details
        /// reached through the path. Old condition values are captured for DoMacroConditionChanged.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAffectCondMacros(TGSPField AField)
        {
            TGSPRecordList records = new TGSPRecordList();
            TGSPMacro macro;
            TGSPAffectCondMacroInfo item;
            Context.AffectCondMacroInfos.Clear();
            if (this.FOwner.AffectCondMacroContainer.ContainsKey(AField.FieldSchema.Index))
            {
                foreach (var item_1 in this.FOwner.AffectCondMacroContainer[AField.FieldSchema.Index])
                {
                    macro = item_1.Key;
                    item = new TGSPAffectCondMacroInfo(macro);
                    if (macro.Table == this.FOwner)
                    {
                        if (AField.FieldKind == TGSPFieldKind.fkForeignKey)
                        {
                            records.Clear();
                            this.DoGetDetailRecords(macro.Table.TableSchema, item_1.Value, records);
                            // The path may not reach this record itself, yet its own condition can
                            // change, so it is inserted at the front when missing.
                            if (records.IndexOf(this) < 0)
                            {
                                records.Insert(0, this);
                            }
                            item.Records.Clear();
                            item.Records.AddRange(records);
                        }
                        else
                        {
                            item.Records.Add(this);
                        }
                    }
                    else
                    {
                        records.Clear();
                        this.DoGetDetailRecords(macro.Table.TableSchema, item_1.Value, records);
                        item.Records.Clear();
                        item.Records.AddRange(records);
                    }
                    item.CalcOldVals();
                    this.Context.AffectCondMacroInfos.Add(item);
                }
            }
        }

        /// <summary>
        /// Collects the detail records reached through the path and queues their field at
        /// AFieldSchema: calculated fields always, null-expression fields only while their data is
        /// null, meaning they currently show a computed value.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocCalcFields(TGSPAssocInfo AAssocInfo, TGSPFieldSchema AFieldSchema)
        {
            int num;
            TGSPRecordList result = new TGSPRecordList();
            DoGetDetailRecords(AFieldSchema.TableSchema, AAssocInfo, result);
            for (num = 0; num < result.Count; num++)
            {
               TGSPField field = result[num].FieldObjs(AFieldSchema.Index);
                BRITETIXDebug.Assert((field.FieldKind == TGSPFieldKind.fkCalc) ||
                    (field.FieldKind == TGSPFieldKind.fkNullExprData), "");
                if ((field.FieldKind == TGSPFieldKind.fkCalc) || field.DataIsNull)
                {
                    Context.AssocProviders.Add(field);
                }
            }
        }

        /// <summary>
        /// For each detail reached through the path, looks up that record's custom macro set and
        /// queues the macro with the definition's code when one exists.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocRecordCustomMacros(TGSPAssocInfo AAssocInfo, TGSPCustomMacroDef AMacroDef)
        {
            int num;
            TGSPRecordList result = new TGSPRecordList();
            DoGetDetailRecords(AMacroDef.TableSchema, AAssocInfo, result);
            for (num = 0; num < result.Count; num++)
            {
                TGSPRecord record = result[num];
                if (record.Table.CustomMacros != null)
                {
                    TGSPMacros item = record.Table.CustomMacros.Find(record);
                    if (item != null)
                    {
                        TGSPMacros macros2 = item;
                        BRITETIXDebug.Assert(macros2 != null, "");
                        TGSPProvider provider = macros2.Find(AMacroDef.Code);
                        if (provider != null)
                        {
                            Context.AssocProviders.Add(provider);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Table-level macros. For a nested table, the path without its first foreign key is used
        /// to reach the records owning the nested tables, and each owner's nested table is searched
        /// for the macro by code; otherwise the single table for the schema is searched.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocTableCustomMacros(TGSPAssocInfo AAssocInfo, TGSPCustomMacroDef AMacroDef)
        {
            int i, num2;
            TGSPProvider provider;
            TGSPTable table, table2;
            TGSPRecordList records = new TGSPRecordList();
            TGSPMacros macros;
            if (AMacroDef.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                table2 = FOwner.GetTableFromSchema(((AMacroDef.TableSchema.OwnerFieldSchema as TGSPFieldSchema).TableSchema as TGSPTableSchema));
                BRITETIXDebug.Assert(table2 != null, "");
                TGSPRefInfo DetailInfo = new TGSPRefInfo();
                DetailInfo.TableSchema = AAssocInfo.TableSchema;
                i = 1;
                while (i < AAssocInfo.ForeignKeyCount)
                {
                    DetailInfo.AddForeignKey((AAssocInfo.ForeignKeys[i] as TGSPFieldSchema));
                    i++;
                }
                records = new TGSPRecordList();
                DoGetDetailRecords(table2.TableSchema, DetailInfo, records);
                num2 = AMacroDef.TableSchema.OwnerFieldSchema.Index;
                for (i = 0; i < records.Count; i++)
                {
                    table = records[i].FFieldList[num2].Field.AsTable;
                    if (table.CustomMacros != null)
                    {
                        macros = table.CustomMacros.Find(table);
                        if (macros != null)
                        {
                            provider = macros.Find(AMacroDef.Code);
                            if (provider != null)
                            {
                                Context.AssocProviders.Add(provider);
                            }
                        }
                    }
                }
            }
            else
            {
                table = FOwner.GetTableFromSchema(AMacroDef.TableSchema);
                BRITETIXDebug.Assert(table != null, "");
                if (table.CustomMacros != null)
                {
                    macros = table.CustomMacros.Find(table);
                    if (macros == null)
                    {
                        return;
                    }
                    provider = macros.Find(AMacroDef.Code);
                    if (provider == null)
                    {
                        return;
                    }
                    Context.AssocProviders.Add(provider);
                }
            }
        }

        /// <summary>
        /// Queues, from each detail reached through the path, the record rule whose definition has
        /// the same name; details without rules are skipped.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocRecordModifyRules(TGSPAssocInfo AAssocInfo, TGSPModifyRuleDef ARuleDef)
        {
            int num;
            TGSPRecordList result = new TGSPRecordList();
            DoGetDetailRecords(ARuleDef.TableSchema, AAssocInfo, result);
            for (num = 0; num < result.Count; num++)
            {
                if (result[num].FRules != null)
                {
                    TGSPRecordRule rule = result[num].FRules.Find(
                        delegate(TGSPRecordRule p)
                        {
                            return p.RuleDef.Name.Equals(ARuleDef.Name);
                        }
                    );

                    if (rule != null)
                    {
                        this.Context.AssocProviders.Add(rule);
                    }
                }
            }
        }

        /// <summary>
        /// Table-level rules, found in the same way as table custom macros: through each owner
        /// record's nested table for a nested schema, otherwise in the single table.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocTableModifyRules(TGSPAssocInfo AAssocInfo, TGSPModifyRuleDef ARuleDef)
        {
            int i, num2;
            TGSPRule rule;
            TGSPTable table, table2;
            if (ARuleDef.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                table2 = FOwner.GetTableFromSchema((ARuleDef.TableSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema));
                BRITETIXDebug.Assert(table2 != null, "");
                TGSPRefInfo DetailInfo = new TGSPRefInfo();
                DetailInfo.TableSchema = AAssocInfo.TableSchema;
                i = 1;
                while (i < AAssocInfo.ForeignKeyCount)
                {
                    DetailInfo.AddForeignKey((AAssocInfo.ForeignKeys[i] as TGSPFieldSchema));
                    i++;
                }
                var records = new TGSPRecordList();
                DoGetDetailRecords(table2.TableSchema, DetailInfo, records);
                num2 = ARuleDef.TableSchema.OwnerFieldSchema.Index;
                for (i = 0; i < records.Count; i++)
                {
                    table = records[i].FFieldList[num2].Field.AsTable;
                    if (table.Rules != null)
                    {
                        rule = table.Rules.Find(ARuleDef);
                        if (rule != null)
                        {
                            Context.AssocProviders.Add(rule);
                        }
                    }
                }
            }
            else
            {
                table = FOwner.GetTableFromSchema(ARuleDef.TableSchema);
                BRITETIXDebug.Assert(table != null, "");
                if (table.Rules == null)
                {
                    return;
                }
                rule = table.Rules.Find(ARuleDef);
                if (rule == null)
                {
                    return;
                }
                Context.AssocProviders.Add(rule);
            }
        }

        /// <summary>
        /// Clears the saved provider list, then dispatches each associated definition of the
        /// changing field by kind: calculated fields, table or record custom macros, and table or
        /// record constraint rules. Any other kind only triggers a debug assertion.
        /// </summary>
        private void DoBeforeDataFieldChanged_DoBuildAssocProviders(TGSPField AField)
        {
            Context.AssocProviders.Clear();
            TGSPAssocInfo Assoc;
            for (int i = 0; i < FOwner.TableSchema.FieldSchemas[AField.FieldSchema.Index].AssocInfos.Count; i++)
            {
                Assoc = FOwner.TableSchema.FieldSchemas[AField.FieldSchema.Index].AssocInfos[i];
                if (Assoc.SchemaDef is TGSPFieldSchema)
                {
                    DoBeforeDataFieldChanged_DoBuildAssocCalcFields(Assoc, (TGSPFieldSchema)Assoc.SchemaDef);
                }
                else if (Assoc.SchemaDef is TGSPCustomMacroDef)
                {
                    TGSPCustomMacroDef macro = (TGSPCustomMacroDef)Assoc.SchemaDef;
                    switch (macro.CustomMacroType)
                    {
                        case TGSPCustomMacroType.cmtTableCustomMacro:
                            DoBeforeDataFieldChanged_DoBuildAssocTableCustomMacros(Assoc, macro);
                            break;

                        case TGSPCustomMacroType.cmtRecordCustomMacro:
                            DoBeforeDataFieldChanged_DoBuildAssocRecordCustomMacros(Assoc, macro);
                            break;
                    }
                }
                else if (Assoc.SchemaDef is TGSPModifyRuleDef)
                {
                    TGSPModifyRuleDef rule = (TGSPModifyRuleDef)Assoc.SchemaDef;
                    switch (rule.RuleType)
                    {
                        case TGSPRuleType.grtTableConstraint:
                            DoBeforeDataFieldChanged_DoBuildAssocTableModifyRules(Assoc, rule);
                            break;

                        case TGSPRuleType.grtRecordConstraint:
                            DoBeforeDataFieldChanged_DoBuildAssocRecordModifyRules(Assoc, rule);
                            break;

                        default:
                            BRITETIXDebug.Assert(false, "");
                            break;
                    }
                }
                else
                {
                    BRITETIXDebug.Assert(false, "");
                }
            }
        }

        /// <summary>
        /// The table's before-update handler decides the result; macro conditions and associated
        /// providers are snapshotted whatever it returns, for DoAfterDataFieldChanged to consume.
        /// </summary>
        public bool DoBeforeDataFieldChanged(TGSPField AField, object ANewValue)
        {
            bool result = FOwner.DoBeforeUpdateField(AField, ANewValue, false);
            DoBeforeDataFieldChanged_DoBuildAffectCondMacros(AField);
            DoBeforeDataFieldChanged_DoBuildAssocProviders(AField);
            return result;
        }

        /// <summary>
        /// Name lookup that raises error 22 instead of returning -1.
        /// </summary>
        private int DoCheckGetFieldIndex(string AFieldName)
        {
            int num = FOwner.TableSchema.FieldSchemas.FindIndex(AFieldName);
            if (num == -1)
            {
                BRITETIXException.BRITETIXRecordErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", Table.FullName, AFieldName), this, 22);
            }
            return num;
        }

        private TGSPFieldSchema DoCheckGetFieldSchema(string AFieldName)
        {
            TGSPFieldSchema field = FOwner.TableSchema.FieldSchemas.FindObj(AFieldName);
            if (field == null)
            {
                BRITETIXException.BRITETIXRecordErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", Table.FullName, AFieldName), this, 22);
            }
            return field;
        }

        /// <summary>
        /// Out-of-range indexes are turned into null and then error 93, so the typed Get...Of
        /// methods never index past the schema.
        /// </summary>
        private TGSPFieldSchema DoCheckGetFieldSchema(int AFieldIndex)
        {
            TGSPFieldSchema field;
            if ((AFieldIndex < 0) || (AFieldIndex >= FOwner.TableSchema.FieldSchemas.Count))
            {
                field = null;
            }
            else
            {
                field = FOwner.TableSchema.FieldSchemas[AFieldIndex];
            }
            if (field == null)
            {
                BRITETIXException.BRITETIXRecordErrorFmt(string.Format("表[{0}]字段下标[{1}]非法", Table.FullName, AFieldIndex), this, 93);
            }
            return field;
        }

        /// <summary>
        /// Refreshes the master record cached on a foreign-key field: null key, null master;
        /// otherwise the master table is taken from the key's schema and searched by the key's
        /// integer value, which may also give null when no record has that ID.
        /// </summary>
        internal void DoRefreshRefMasterRecord(byte AFieldIndex)
        {
            TGSPField field = BRITETIXModelUtils.ProxyField(this, AFieldIndex, false);
            BRITETIXDebug.Assert(field.FieldKind == TGSPFieldKind.fkForeignKey, "");
            if (field.IsNull)
            {
                field.MasterRecord = null;
            }
            else
            {
                TGSPTable table = FOwner.GetTableFromSchema((field.FieldSchema as TGSPForeignKeyFieldSchema).MasterTableSchema);
                BRITETIXDebug.Assert(table != null, "");
                TGSPRecord masterRecord = table.FindRecord(field.AsInteger);
                field.MasterRecord = masterRecord;
            }
        }

        /// <summary>
        /// Rounds to the field's decimal count. Decimal starts from the schema precision, which the
        /// OnQueryDecimal callback may override; a result from 0 to 8 is used, anything else falls
        /// back to the schema precision. With precision 2 and no callback, 3.14159 is rounded by
        /// Round(3.14159, 2); a callback giving 9 also falls back to 2. Double rounds only when the
        /// callback sets 0 to 8. Exceptions are swallowed, returning whatever was computed so far.
        /// </summary>
        public double DoRoundFloatVal(TGSPFieldSchema AFieldSchema, double AValue)
        {
            int num;
            BRITETIXDebug.Assert((AFieldSchema.BaseDataType == TGSPBaseDataType.bdtFloat) || (AFieldSchema.BaseDataType == TGSPBaseDataType.bdtDatetime), "");
            double result = AValue;
            if (AFieldSchema.DataType == TGSPDataType.dtDecimal)
            {
                num = AFieldSchema.Precision;
                try
                {
                    if (AFieldSchema.OnQueryDecimal != null)
                    {
                        AFieldSchema.OnQueryDecimal(this.Fields(AFieldSchema.Index), ref num);
                    }
                    if ((num >= 0) && (num <= 8))
                    {
                        result = GrandSysUtils.Round(AValue, num);
                    }
                    else
                    {
                        result = GrandSysUtils.Round(AValue, AFieldSchema.Precision);
                    }
                }
                catch
                {
                }
                return result;
            }
            if ((AFieldSchema.DataType == TGSPDataType.dtDouble) && (AFieldSchema.OnQueryDecimal != null))
            {
                // Starting at -1 means a double is left unrounded unless the callback sets a value
                // from 0 to 8.
                num = -1;
                try
                {
                    AFieldSchema.OnQueryDecimal(this.Fields(AFieldSchema.Index), ref num);
                    if ((num >= 0) && (num <= 8))
                    {
                        result = GrandSysUtils.Round(AValue, num);
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false as soon as the text contains any of 'a', 'A', '0', '.', '~' or '_', and
        /// true otherwise; "Price" passes, while "Total" fails because of its 'a'.
        /// </summary>
        public bool EvalExpr_LikeFieldRef(string AExpr)
        {
            bool result = false;
            for (int i = 0; i < AExpr.Length; i++)
            {
                if (((AExpr[i] == 'a') || (AExpr[i] == 'A')) ||
                    ((AExpr[i] == '0') || (AExpr[i] == '.')) ||
                    (AExpr[i] == '~') || (AExpr[i] == '_'))
                {
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Design mode raises error 43; null or blank text gives null. When the text passes the
        /// character test and names a field, the result is provider data pointing at the live field
        /// rather than a copy. Otherwise the text is parsed: without variables it is evaluated
        /// directly, else evaluated with this record as resolver. During an update, non-simple
        /// fields or parsers have the provider center's update count cleared for the duration and
        /// restored in a finally.
        /// </summary>
        public IGEPData EvalExpr(string AExpr)
        {
            if (this.Table.Mode == TGSPMode.gmDesign) 
            {
                BRITETIXException.BRITETIXRecordError("当前操作不允许在设计期执行", this, 43);
            }
            IGEPData result;
            if ((AExpr == null) || string.IsNullOrEmpty(AExpr.Trim()))
            {
                result = null;
            }
            else
            {
                IGSPField field;
                if (EvalExpr_LikeFieldRef(AExpr))
                {
                    field = FindField(AExpr);
                }
                else
                {
                    field = null;
                }
                if (field != null)
                {
                    TGEPProviderData data = null;
                    bool isChecked = (Context.UpdateCount > 0) && !BRITETIXModelUtils.IsSimpleField(field);
                    int up = 0;
                    if (isChecked)
                    {
                        up = Context.ProviderCenter.ClearUpdateCount();
                    }
                    try
                    {
                        switch (field.BaseDataType)
                        {
                            case TGSPBaseDataType.bdtInteger:
                                data = new TGEPIProviderData();
                                break;

                            case TGSPBaseDataType.bdtFloat:
                                data = new TGEPFProviderData();
                                break;

                            case TGSPBaseDataType.bdtString:
                                data = new TGEPSProviderData();
                                break;

                            case TGSPBaseDataType.bdtBoolean:
                                data = new TGEPBProviderData();
                                break;

                            case TGSPBaseDataType.bdtDatetime:
                                data = new TGEPDProviderData();
                                break;

                            case TGSPBaseDataType.bdtInt64:
                                data = new TGEPInt64ProviderData();
                                break;
                        }
                        // Base types without a provider-data class give null.
                        if (data == null)
                        {
                            return null;
                        }
                        data.AsPointer = ModelIntf2Obj.ImplObjOf(field);
                        return data;
                    }
                    finally
                    {
                        if (isChecked)
                        {
                            Context.ProviderCenter.ResetUpdateCount(up);
                        }
                    }
                }
                TGSPParser parser = BRITETIXModelUtils.CreateParser(this, AExpr, true, false);
                if (parser.VarCount == 0)
                {
                    parser.Evaluate(null);
                    result = parser.ResultData;
                }
                else
                {
                    bool isChecked = (Context.UpdateCount > 0) && !BRITETIXModelUtils.IsSimpleParser(parser);
                    int up = 0;
                    if (isChecked)
                    {
                        up = Context.ProviderCenter.ClearUpdateCount();
                    }
                    try
                    {
                        this.Evaluate(parser, null);
                        result = parser.ResultData;
                    }
                    finally
                    {
                        if (isChecked)
                        {
                            Context.ProviderCenter.ResetUpdateCount(up);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parser callback that supplies a variable node's value. The node's Tag is its index into
        /// the parser's variable list and into the per-evaluation node cache; a cached node's data
        /// is copied instead of being resolved again. Otherwise field, model, database, table and
        /// record variables first resolve the master record along their path, then each variable
        /// type fills the node; macro providers met by default resolution are registered in their
        /// provider center and added to RefProviders. The node is cached afterwards.
        /// </summary>
        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
        {
            BRITETIXDebug.Assert(AInfo != null, "");
            TGSPProvider provider;
            TGSPRecord record;
            TGSPQueryVarValueParam info = AInfo as TGSPQueryVarValueParam;
            // The tag is parsed from its string form, so it must hold an integer.
            int index = int.Parse(ANode.Tag.ToString());
            if ((((index >= 0) && (index < info.NodeArray.Count))) && (info.NodeArray[index] != null))
            {
                ANode.Data.Assign(info.NodeArray[index].Data);
            }
            else
            {
                TGSPRefVarInfo VarInfo = info.Parser.VarInfos[index];
                TGSPRefVarType RefVarType = VarInfo.RefVarType();
                if ((RefVarType == TGSPRefVarType.rvtField) ||
                    (RefVarType == TGSPRefVarType.rvtModel) ||
                    (RefVarType == TGSPRefVarType.rvtDatabase) ||
                    (RefVarType == TGSPRefVarType.rvtTable) || RefVarType == TGSPRefVarType.rvtRecord)
                {
                    record = GetMasterRecordObj(VarInfo as IGSPRefInfo);
                }
                else
                {
                    record = null;
                }
                switch (VarInfo.RefVarType())
                {
                    case TGSPRefVarType.rvtVariable:
                        BRITETIXModelUtils.DoRefVariable(ANode, VarInfo as TGSPRefVariableInfo, FOwner.VariableRegister());
                        break;

                    case TGSPRefVarType.rvtField:
                        BRITETIXModelUtils.DoRefField(ANode, VarInfo as TGSPRefFieldInfo, record);
                        break;

                    case TGSPRefVarType.rvtParam:
                        BRITETIXDebug.Assert(info.Parser is TGSPMacroConditionParser, "");
                        BRITETIXConditionParser.GetDataFromParamValues(ANode.Data, (info.Parser as TGSPMacroConditionParser).ParamValues.ToArray(), (VarInfo as TGSPRefParamInfo).Index);
                        break;

                    case TGSPRefVarType.rvtModel:
                        ANode.AsInterface = this.Table.Model;
                        break;

                    case TGSPRefVarType.rvtDatabase:
                        ANode.AsInterface = this.Table.Database;
                        break;

                    case TGSPRefVarType.rvtTable:
                        ANode.AsInterface = this.Table;
                        break;

                    case TGSPRefVarType.rvtRecord:
                        ANode.AsInterface = this;
                        break;

                    default:
                        // Any other variable type resolves to a provider; depending on the node's
                        // data type it receives the provider as a pointer or, for list nodes, as
                        // an interface.
                        provider = BRITETIXRefVarUtils.RefVarByVarInfo(this, VarInfo, null, true);
                        if (BRITETIXModelUtils.IsMacroProvider(provider))
                        {
                            TGSPProviderCenter providerCenter = ModelIntf2Obj.ImplObjOf(provider.Table).Context.ProviderCenter;
                            if (!providerCenter.ProviderExist(provider))
                            {
                                providerCenter.AddProvider(provider);
                            }
                            info.RefProviders.Add(provider);
                        }
                        if (BRITETIXHelper.IsProviderDataType(ANode.DataType))
                        {
                            ANode.AsPointer = provider;
                        }
                        else if (BRITETIXHelper.IsProviderListNode(ANode))
                        {
                            ANode.AsInterface = provider;
                        }
                        else
                        {
                            BRITETIXDebug.Assert(false, "");
                        }
                        break;
                }
                info.SetNode(index, ANode);
            }
        }

        /// <summary>
        /// Evaluates AParser against this record. A local provider set is used unless the caller
        /// passes one, so several evaluations can share a caller's set, as the delete-rule check
        /// does. The provider center's refresh buffer stays locked during evaluation and is
        /// unlocked in the finally, which also detaches the local set before it is disposed and
        /// clears the node cache so nothing leaks into the next evaluation.
        /// </summary>
        public void Evaluate(TGSPParser AParser, TGSPRefProviders ARefProviders = null)
        {
            TGSPQueryVarValueParam AInfo = new TGSPQueryVarValueParam();
            using (TGSPRefProviders refProviders = new TGSPRefProviders())
            {
                BRITETIXDebug.Assert(AParser != null, "");
                AInfo.Parser = AParser;
                if (ARefProviders == null)
                {
                    AInfo.RefProviders = refProviders;
                }
                else
                {
                    AInfo.RefProviders = ARefProviders;
                }
                AInfo.NodeArray.Clear();
                this.Context.ProviderCenter.BeginLockRefreshBuffer();
                try
                {
                    AParser.Parser.OnQueryVarValue = this;
                    AParser.Parser.OnQueryVarValueInfo = AInfo;
                    AParser.Parser.Evaluate(null, null, null);
                }
                finally
                {
                    this.Context.ProviderCenter.EndLockRefreshBuffer();
                    if (ARefProviders == null)
                    {
                        AInfo.RefProviders = null;
                    }
                    AInfo.NodeArray.Clear();
                }
            }
        }

        /// <summary>
        /// Checks one optimised branch: each entry must hold, so the result is the AND of all
        /// entries. The compared record is this one when the entry's path has no foreign keys, else
        /// the master reached; a missing master fails the branch. Equal needs gcrEqual; In needs
        /// list membership; ranges test both bounds. With From 10 inclusive and To 20 exclusive, a
        /// value of 20 passes the lower bound and fails the upper.
        /// </summary>
        private bool Match_DoMatchOptimalInfo(TGSPConditionOptimalInfos AOptimalInfos)
        {
            BRITETIXDebug.Assert(AOptimalInfos != null, "");
            bool result = false;
            for (int i = 0; i < AOptimalInfos.OptimalInfoCount; i++)
            {
                TGSPConditionOptimalInfo info = AOptimalInfos[i];
                TGSPFieldSchema fieldSchema = info.FieldSchema;
                TGSPCompareResult result2;
                TGSPRecord masterRecordObj;
                if (info.RefInfo.ForeignKeyCount == 0)
                {
                    masterRecordObj = this;
                }
                else
                {
                    masterRecordObj = GetMasterRecordObj(info.RefInfo);
                }
                if (masterRecordObj == null)
                {
                    return result;
                }
                switch (info.CompareType)
                {
                    case TGSPCompareType.ctEqual:
                        if (masterRecordObj.CompareFieldVal(fieldSchema, info.FromValue) != TGSPCompareResult.gcrEqual)
                        {
                            return result;
                        }
                        break;

                    case TGSPCompareType.ctIn:
                        if (!(info.FromValue as IGEPListData).ValueExisted(masterRecordObj.GetVariantVal(fieldSchema)))
                        {
                            return result;
                        }
                        break;

                    default:
                        if (info.FromValue != null)
                        {
                            result2 = masterRecordObj.CompareFieldVal(fieldSchema, info.FromValue);
                            bool flag;
                            if (info.FromEqual)
                            {
                                flag = (result2 == TGSPCompareResult.gcrEqual) || (result2 == TGSPCompareResult.gcrGreaterThan);
                            }
                            else
                            {
                                flag = result2 == TGSPCompareResult.gcrGreaterThan;
                            }
                            if (!flag)
                            {
                                return result;
                            }
                        }
                        if (info.ToValue != null)
                        {
                            result2 = masterRecordObj.CompareFieldVal(fieldSchema, info.ToValue);
                            bool flag2;
                            if (info.ToEqual)
                            {
                                flag2 = (result2 == TGSPCompareResult.gcrEqual) || (result2 == TGSPCompareResult.gcrLessThan);
                            }
                            else
                            {
                                flag2 = result2 == TGSPCompareResult.gcrLessThan;
                            }
                            if (!flag2)
                            {
                                return result;
                            }
                        }
                        break;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Evaluates the branch's remaining nodes directly with this record as resolver; each must
        /// be valid, non-null and true. A branch with no such nodes passes at once. The node cache
        /// is cleared and the local providers detached in the finally.
        /// </summary>
        private bool Match_DoEvalNotOptimalNodes(TGSPConditionParser AOptimalParser, TGSPConditionOptimalInfos AOptimalInfos, TGSPRefProviders ARefProviders)
        {
            IGEPNode node;
            int i;
            TGSPRefProviders refProviders;
            TGSPQueryVarValueParam info;
            bool result;
            BRITETIXDebug.Assert(AOptimalParser != null, "");
            BRITETIXDebug.Assert(AOptimalInfos != null, "");
            if (AOptimalInfos.NotOptimalNodeCount == 0)
            {
                return true;
            }

            using (refProviders = new TGSPRefProviders())
            {
                info = new TGSPQueryVarValueParam();
                info.Parser = AOptimalParser;
                if (ARefProviders == null)
                {
                    info.RefProviders = refProviders;
                }
                else
                {
                    info.RefProviders = ARefProviders;
                }
                info.NodeArray.Clear();
                AOptimalParser.Parser.OnQueryVarValue = this;
                AOptimalParser.Parser.OnQueryVarValueInfo = info;
                result = false;
                try
                {
                    for (i = 0; i < AOptimalInfos.NotOptimalNodeCount; i++)
                    {
                        node = AOptimalInfos.NotOptimalNodes[i];
                        node.Evaluate();
                        if ((node.IsInvalid || node.IsNull) || !node.AsBoolean)
                        {
                            return result;
                        }
                    }
                    result = true;
                }
                finally
                {
                    info.RefProviders = null;
                    info.NodeArray.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Without an optimised parser, the whole condition is evaluated and must be valid,
        /// non-null and true. With one, the branches in OptimalInfoContainer are tried in turn and
        /// the first passing branch returns true, so they act as alternatives; an empty container
        /// gives false.
        /// </summary>
        public bool Match(TGSPConditionParser AParser, TGSPRefProviders ARefProviders)
        {
            bool result = false;
            BRITETIXDebug.Assert(AParser != null, "");
            TGSPConditionParser optimalParser = AParser.OptimalParser;
            if (optimalParser == null)
            {
                this.Evaluate(AParser, ARefProviders);
                IGEPData resultData = AParser.ResultData;
                result = !resultData.IsInvalid && !resultData.IsNull && resultData.AsBoolean;
            }
            else
            {
                int num = 0;
                while (num < optimalParser.OptimalInfoContainer.Count)
                {
                    result = this.Match_DoMatchOptimalInfo(optimalParser.OptimalInfoContainer[num]) && this.Match_DoEvalNotOptimalNodes(optimalParser, optimalParser.OptimalInfoContainer[num], ARefProviders);
                    if (result)
                    {
                        return result;
                    }
                    num++;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves a field name to a field object, or returns null. Empty or blank names give
        /// null; a name without a dot is looked up in this table; a path of '~'-marked parts is
        /// followed through foreign keys; any other dotted path is parsed by the schema and
        /// resolved on the master record it names.
        /// </summary>
        public IGSPField FindField(string AFieldName)
        {
            IGSPField field = null;
            if (string.IsNullOrEmpty((AFieldName == null) ? AFieldName : AFieldName.Trim()))
            {
                return field;
            }
            if (AFieldName.IndexOf('.') == -1)
            {
                int num = this.FOwner.TableSchema.FieldSchemas.IndexOf(AFieldName);
                if (num != -1)
                {
                    field = this.Fields(num);
                }

                return field;
            }
            TStringDynArray delimitedStrings = BRITETIXHelper.ExtractDelimitedStrings(AFieldName, '.');
            bool flag = true;
            for (int i = 0; i < delimitedStrings.Count; i++)
            {
                if ((!string.IsNullOrEmpty(delimitedStrings[i]) && delimitedStrings[i].StartsWith('~'.ToString())))
                {
                    continue;
                }
                flag = false;
                break;
            }
            // When every part starts with '~', each part after that mark names a foreign key
            // followed from record to record.
            if (flag)
            {
                TGSPRecord record = this;
                for (int i = 0; i < delimitedStrings.Count; i++)
                {
                    string str = delimitedStrings[i].Substring(1);
                    int num2 = record.Table.TableSchema.FieldSchemas.IndexOf(str);
                    if (num2 == -1)
                    {
                        return field;
                    }
                    // Each step reads the master record cached on that foreign-key field; a
                    // missing one ends the search with null.
                    record = record.GetMasterRecordObj(num2);
                    if (record == null)
                    {
                        return field;
                    }
                }
                int num3 = record.Table.TableSchema.FieldSchemas.IndexOf(delimitedStrings[delimitedStrings.Count - 1]);
                if (num3 != -1)
                {
                    field = record.Fields(num3);
                }
                return field;
            }

            // Parsing is left to the schema; a path it cannot parse, a target field that does not
            // exist or an unreachable master all give null.
            TGSPRefVarInfo info = this.FOwner.TableSchema.ParseVarCode(AFieldName);
            if (info == null)
            {
                return field;
            }
            int index = info.TableSchema.FieldSchemas.IndexOf(info.VarCode);
            if (index != -1)
            {
                TGSPRecord masterRecordObj = this.GetMasterRecordObj(info);
                if (masterRecordObj != null)
                {
                    field = masterRecordObj.Fields(index);
                }
            }

            return field;
        }

        /// <summary>
        /// The Get...Of methods check the index first (error 93), then read the data record through
        /// the typed getter, so they raise the same type and invalid errors as the Get...Val
        /// methods.
        /// </summary>
        public bool GetAsBooleanOf(int AFieldIndex)
        {
            var resp = this.GetBooleanVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public double GetAsFloatOf(int AFieldIndex)
        {
            var resp = this.GetFloatVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public int GetAsIntegerOf(int AFieldIndex)
        {
            var resp = this.GetIntegerVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public long GetAsInt64Of(int AFieldIndex)
        {
            var resp = this.GetInt64Val(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public string GetAsStringOf(int AFieldIndex)
        {
            var resp = this.GetStringVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public TGSPTable GetAsTableOf(int AFieldIndex)
        {
            // Unlike the other index getters, this goes through Fields, creating the field object
            // when needed.
            var resp = this.Fields(AFieldIndex).AsTable as TGSPTable;
            return resp;
        }

        public string GetAsWideStringOf(int AFieldIndex)
        {
            // The stored string is passed through AnsiStrToUniStr before it is returned.
            var resp = GrandStrUtils.AnsiStrToUniStr(this.GetAsStringOf(AFieldIndex));
            return resp;
        }

        /// <summary>
        /// A non-Boolean field raises 7005. A filled field returns its stored bool, or false when
        /// Value is null. When the null flag is set, an invalid flag raises 7010; otherwise null
        /// reads as false.
        /// </summary>
        public bool GetBooleanVal(TGSPFieldSchema AFieldSchema)
        {
            if (AFieldSchema.DataType != TGSPDataType.dtBoolean)
            {
                BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", Fields(AFieldSchema.Index), 7005, null);
            }
            bool result = false;
            if (!FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsNull))
            {
                if (FFieldsData[(int)AFieldSchema.Index].Value != null)
                {
                    result = (bool)FFieldsData[(int)AFieldSchema.Index].Value;
                }
            }
            else if (FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            return result;
        }

        /// <summary>
        /// Copies the detail records into a list from the shared factory, so the caller gets its
        /// own list.
        /// </summary>
        public TGSPRecordList GetDetailRecords(string ADetailTableName, string ARefPath, bool ARecur)
        {
            TGSPRecordList list = BRITETIXClasses.CreateRecordList();
            foreach (TGSPRecord record in GetDetailRecordObjs(ADetailTableName, ARefPath, ARecur))
            {
                list.Add(record);
            }
            return list;
        }

        /// <summary>
        /// Depth-first walk of a self-referencing parent key: finds the records whose parent key
        /// equals ARecord's ID in ARecord's table index, appends each not yet in AHash to both
        /// AHash and result, and recurses into every child.
        /// </summary>
        public void GetDetailRecordObjs_DoGetChildRecords(
            TGSPRecord ARecord, int AParentKeyFieldIndex, TGSPRecordList AHash, TGSPRecordList result)
        {
            int FKRecID;
            BRITETIXDebug.Assert(ARecord != null, "");
            TGSPIndexFile indexFile = BRITETIXModelUtils.FindIndexFile(ARecord.FOwner, AParentKeyFieldIndex);
            FKRecID = ARecord.ID;
            TGSPIndexRecordNode recordNode = indexFile.IntFind(FKRecID);
            if (recordNode != null)
            {
                for (int i = 0; i < recordNode.RecordCount; i++)
                {
                    TGSPRecord record = recordNode.Records[i];
                    if (AHash.Contains(record) == false)
                    {
                        AHash.Add(record);
                        result.Add(record);
                    }
                    this.GetDetailRecordObjs_DoGetChildRecords(record, AParentKeyFieldIndex, AHash, result);
                }
            }
        }

        /// <summary>
        /// Accepts "Table" or "Table.NestedField", raising an error for unknown tables, unknown
        /// fields or a field that is not a nested table. Without a path, the detail table being
        /// this one means following its only parent key (errors 5039 for none, 5013 for several);
        /// otherwise the path to this table's full name is used. A given path that does not end at
        /// this table gets this table's name appended. With ARecur and parent keys, descendants are
        /// added level by level: with "~Parent", children come first, then grandchildren.
        /// </summary>
        public TGSPRecordList GetDetailRecordObjs(string ADetailTableName, string ARefPath, bool ARecur)
        {
            string fieldSchema;
            int num;
            TGSPTableSchema tableSchema;
            string text;
            num = ADetailTableName.IndexOf('.');
            if (num == -1)
            {
                text = ADetailTableName;
                fieldSchema = "";
            }
            else
            {
                text = ADetailTableName.Substring(0, num).Trim();
                fieldSchema = ADetailTableName.Substring(num + 1).Trim();
            }
            tableSchema = Table.QueryTableSchema("", text);
            if (tableSchema == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", ADetailTableName), -1);
            }
            if (!string.IsNullOrEmpty(fieldSchema))
            {
                num = tableSchema.FieldSchemas.IndexOf(fieldSchema);
                if (num == -1)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", ADetailTableName), -1);
                }
                if (tableSchema.FieldSchemas[num].FieldKind != TGSPFieldKind.fkNestedTable)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", ADetailTableName), -1);
                }
                tableSchema = tableSchema.FieldSchemas[num].NestedTableSchema;
            }
            TGSPRefInfo DetailInfo;
            if (string.IsNullOrEmpty(ARefPath))
            {
                if (tableSchema == Table.TableSchema)
                {
                    if (tableSchema.ParentKeyFields.Count == 0)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("代码[{0}]引用路径非法", ADetailTableName), 5039);
                    }
                    if (tableSchema.ParentKeyFields.Count > 1)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("代码[{0}]引用路径不唯一", ADetailTableName), 5013);
                    }
                    DetailInfo = tableSchema.GetRefPath(string.Concat('~', tableSchema.ParentKeyFields[0].FieldName), true, true);
                }
                else
                {
                    DetailInfo = tableSchema.GetRefPath(Table.FullName, true, true);
                }
            }
            else
            {
                DetailInfo = tableSchema.GetRefPath(ARefPath, true, true);
                if (DetailInfo.TableSchema != Table.TableSchema)
                {
                    DetailInfo = tableSchema.GetRefPath(string.Concat(ARefPath, '.', Table.FullName), true, true);
                }
            }
            TGSPRecordList records = new TGSPRecordList();
            DoGetDetailRecords(tableSchema, DetailInfo, records);
            if ((!ARecur || (tableSchema.ParentKeyFields.Count == 0)))
            {
                return records;
            }
            TGSPRecordList recordList1 = new TGSPRecordList();
            recordList1.AddRange(records);
            // The hash is seeded with the first-level records so the recursive walk never appends
            // them twice.
            TGSPRecordList hash = new TGSPRecordList();
            for (num = 0; num < records.Count; num++)
            {
                hash.Add(records[num]);
            }
            for (num = 0; num < recordList1.Count; num++)
            {
                for (int i = 0; i < tableSchema.ParentKeyFields.Count; i++)
                {
                    GetDetailRecordObjs_DoGetChildRecords(recordList1[num], tableSchema.ParentKeyFields[i].Index, hash, records);
                }
            }
            return records;
        }

        /// <summary>
        /// Raw status flags, read without the invalid check the typed getters make.
        /// </summary>
        public TGSPFieldDataStatus GetFieldStatusVal(TGSPFieldSchema AFieldSchema)
        {
            return FFieldsData[(int)AFieldSchema.Index].Status;
        }

        /// <summary>
        /// When the path starts at a property table, every record of the detail table counts as a
        /// detail: for a nested detail table, every row of every owner record's nested table.
        /// </summary>
        public void DoGetDetailRecords_DoPropTableGetDetail(TGSPTableSchema ADetailTableSchema, TGSPRecordList ADetailRecords)
        {
            int num;
            TGSPTable table;
            int i;
            int num3;
            if (ADetailTableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                num = ADetailTableSchema.OwnerFieldSchema.Index;
                table = FOwner.GetTableFromSchema((ADetailTableSchema.OwnerFieldSchema as TGSPFieldSchema).TableSchema);
                BRITETIXDebug.Assert(table != null, "");
                i = 0;
                while (i < table.Records.Count)
                {
                    TGSPTable table2 = table.Records[i][num].AsTable;
                    BRITETIXDebug.Assert(table2 != null, "");
                    for (num3 = 0; num3 < table2.RecordCount; num3++)
                    {
                        ADetailRecords.Add(table2[num3]);
                    }
                    i++;
                }
            }
            else
            {
                table = FOwner.GetTableFromSchema(ADetailTableSchema);
                BRITETIXDebug.Assert(table != null, "");
                i = 0;
                while (i < table.Records.Count)
                {
                    ADetailRecords.Add(table.Records[i]);
                    i++;
                }
            }
        }

        /// <summary>
        /// Walks the foreign-key path backward from this master record, one level at a time. The
        /// frontier starts as [this]; each key step collects, through the detail table's index on
        /// that key, the records whose key equals a frontier record's ID. With keys [line→order,
        /// order→customer] and a customer, the orders come first, then their lines. A null key,
        /// allowed only first, steps into the frontier records' nested tables; only the last level
        /// is returned.
        /// </summary>
        public void DoGetDetailRecords_DoNormalTableGetDetail(TGSPRefInfo ARefInfo, TGSPTableSchema ADetailTableSchema, TGSPRecordList ADetailRecords)
        {
            TGSPTable table;
            TGSPTable table2 = null;
            int num;
            int num2;
            int index;
            int num4;
            int num5;
            int num6;
            TGSPForeignKeyFieldSchema field;
            TGSPRecordList list = new TGSPRecordList();
            TGSPRecordList list2 = new TGSPRecordList();
            list.Add(this);
            for (num = ARefInfo.ForeignKeyCount - 1; num >= 0; num--)
            {
                field = ARefInfo.ForeignKeys[num] as TGSPForeignKeyFieldSchema;
                TGSPRecordList list3;
                TGSPIndexFile file;
                TGSPRecord record;
                TGSPIndexRecordNode recordNode;
                if (field == null)
                {
                    BRITETIXDebug.Assert(num == 0, "");
                    BRITETIXDebug.Assert(ADetailTableSchema.TableKind == TGSPTableKind.tkNestedTable, "");
                    num5 = ADetailTableSchema.OwnerFieldSchema.Index;
                    num2 = 0;
                    while (num2 < list.Count)
                    {
                        record = list[num2];
                        table2 = record.FFieldList[num5].Field.AsTable;
                        num4 = 0;
                        while (num4 < table2.Records.Count)
                        {
                            list2.Add(table2.Records[num4]);
                            num4++;
                        }
                        num2++;
                    }
                }
                else
                {
                    num5 = field.Index;
                    // A key in a nested table has one index per owner record, so every owner's
                    // nested table is searched for each frontier record.
                    if (field.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
                    {
                        table = FOwner.GetTableFromSchema(
                            (field.TableSchema.OwnerFieldSchema as TGSPFieldSchema).TableSchema);
                        BRITETIXDebug.Assert(table != null, "");
                        index = field.TableSchema.OwnerFieldSchema.Index;
                        num2 = 0;
                        while (num2 < table.Records.Count)
                        {
                            table2 = table.Records[num2][index].AsTable;
                            file = BRITETIXModelUtils.FindIndexFile(table2, num5);
                            num4 = 0;
                            while (num4 < list.Count)
                            {
                                record = list[num4];
                                recordNode = file.IntFind(record.ID);
                                if (recordNode != null)
                                {
                                    num6 = 0;
                                    while (num6 < recordNode.RecordCount)
                                    {
                                        list2.Add(recordNode.Records[num6]);
                                        num6++;
                                    }
                                }
                                num4++;
                            }
                            num2++;
                        }
                    }
                    else
                    {
                        table = FOwner.GetTableFromSchema(field.TableSchema);
                        file = BRITETIXModelUtils.FindIndexFile(table, num5);
                        num2 = 0;
                        while (num2 < list.Count)
                        {
                            record = list[num2];
                            recordNode = file.IntFind(record.ID);
                            if (recordNode != null)
                            {
                                num6 = 0;
                                while (num6 < recordNode.RecordCount)
                                {
                                    list2.Add(recordNode.Records[num6]);
                                    num6++;
                                }
                            }
                            num2++;
                        }
                    }
                }
                // The lists are swapped so list holds the new level and list2 is emptied for
                // reuse.
                list3 = list;
                list = list2;
                list2 = list3;
                list2.Clear();
            }
            ADetailRecords.AddRange(list);
        }

        /// <summary>
        /// Same level-by-level walk, but every key is a self reference in this record's own table,
        /// so one index serves each step. A chain of two parent-key steps returns only the
        /// grandchildren, not the children.
        /// </summary>
        public void DoGetDetailRecords_DoNestedTableGetDetail(TGSPRefInfo ARefInfo, TGSPRecordList ADetailRecords)
        {
            int i, num2, indexFileIndex, num4;
            TGSPForeignKeyFieldSchema field;
            TGSPRecordList list = new TGSPRecordList();
            TGSPRecordList list2 = new TGSPRecordList();
            list.Add(this);
            for (i = ARefInfo.ForeignKeyCount - 1; i >= 0; i--)
            {
                field = ARefInfo.ForeignKeys[i] as TGSPForeignKeyFieldSchema;
                BRITETIXDebug.Assert(field != null, "");
                BRITETIXDebug.Assert(field.TableSchema == FOwner.TableSchema, "");
                indexFileIndex = field.Index;
                TGSPRecordList list3;
                TGSPIndexFile file = BRITETIXModelUtils.FindIndexFile(FOwner, indexFileIndex);
                for (num2 = 0; num2 < list.Count; num2++)
                {
                    TGSPRecord record = list[num2];
                    TGSPIndexRecordNode recordNode = file.IntFind(record.ID);
                    if (recordNode != null)
                    {
                        for (num4 = 0; num4 < recordNode.RecordCount; num4++)
                        {
                            list2.Add(recordNode.Records[num4]);
                        }
                    }
                }
                list3 = list;
                list = list2;
                list2 = list3;
                list2.Clear();
            }
            ADetailRecords.AddRange(list);
        }

        /// <summary>
        /// Dispatches on the path's shape: a self path without keys gives this record; a path
        /// starting at a property table gives every detail; a path whose second key lies in a
        /// property table does so only if this record is the master reached from that table's first
        /// record; a non-nested path uses the normal walk and a nested path to the same schema the
        /// nested walk. Other nested cases add nothing. The path must start at this table.
        /// </summary>
        public void DoGetDetailRecords(TGSPTableSchema ADetailTableSchema, TGSPRefInfo ARefInfo, TGSPRecordList ADetailRecords)
        {
            BRITETIXDebug.Assert(ARefInfo.TableSchema == FOwner.TableSchema, "");
            if ((ARefInfo.TableSchema == ADetailTableSchema) && (ARefInfo.ForeignKeyCount == 0))
            {
                ADetailRecords.Add(this);
            }
            else if (ARefInfo.TableSchema.TableKind == TGSPTableKind.tkPropTable)
            {
                DoGetDetailRecords_DoPropTableGetDetail(ADetailTableSchema, ADetailRecords);
            }
            else if ((ARefInfo.ForeignKeyCount > 1) && (ARefInfo.ForeignKeys[1].TableSchema.TableKind == TGSPTableKind.tkPropTable))
            {
                TGSPTable owner = (ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable;
                // The property table's first record is where the walk starts, from key index 1.
                if (owner.GetMasterRecordObj(ARefInfo, owner[0], 1) == this)
                {
                    DoGetDetailRecords_DoPropTableGetDetail(ADetailTableSchema, ADetailRecords);
                }
            }
            else if (ARefInfo.TableSchema.TableKind != TGSPTableKind.tkNestedTable)
            {
                DoGetDetailRecords_DoNormalTableGetDetail(ARefInfo, ADetailTableSchema, ADetailRecords);
            }
            else if (ARefInfo.TableSchema == ADetailTableSchema)
            {
                DoGetDetailRecords_DoNestedTableGetDetail(ARefInfo, ADetailRecords);
            }
        }

        public string GetExpressionOf(int AFieldIndex)
        {
            var resp = this.GetExpressionVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        /// <summary>
        /// A non-DateTime field raises 7005 and an invalid one 7010; a null field returns
        /// default(DateTime).
        /// </summary>
        public DateTime GetDateTimeVal(TGSPFieldSchema AFieldSchema)
        {
            try
            {
                var result = new DateTime();

                TGSPFieldDataRec FieldDataRec = this.FFieldsData[(int)AFieldSchema.Index];
                if (TGSPBaseDataType.bdtDatetime != AFieldSchema.BaseDataType)
                {
                    BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", this.Fields(AFieldSchema.Index), 7005, null);
                }
                if (FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
                }
                else if (!FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsNull) && (FieldDataRec.Value != null))
                {
                    result = (FieldDataRec as TGSPFieldDataRec_DateTime).Value;
                }
                return result;
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// Accepted for integer, Int64, float and DateTime fields, others raise 7005; an invalid
        /// field raises 7010, and a null one returns 0.0. DateTime fields return their OLE
        /// Automation date.
        /// </summary>
        public double GetFloatVal(TGSPFieldSchema AFieldSchema)
        {
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            if (((AFieldSchema.BaseDataType != TGSPBaseDataType.bdtInteger) && 
                (AFieldSchema.BaseDataType != TGSPBaseDataType.bdtInt64)) && 
                (AFieldSchema.BaseDataType != TGSPBaseDataType.bdtFloat) && 
                (AFieldSchema.BaseDataType != TGSPBaseDataType.bdtDatetime))
            {
                BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", Fields(AFieldSchema.Index), 7005, null);
            }
            double result = 0.0;
            if (FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            else if (
                !FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsNull) &&
                (FieldDataRec.Value != null))
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                        result = (FieldDataRec as TGSPFieldDataRec_Double).Value;
                        return result;

                    case TGSPDataType.dtDateTime:
                        result = (FieldDataRec as TGSPFieldDataRec_DateTime).Value.ToOADate();
                        return result;

                    case TGSPDataType.dtLongInt:
                        result = (int)FieldDataRec.Value;
                        return result;

                    case TGSPDataType.dtByte:
                        result = (FieldDataRec as TGSPFieldDataRec_Byte).Value;
                        return result;

                    case TGSPDataType.dtWord:
                        result = (FieldDataRec as TGSPFieldDataRec_Word).Value;
                        return result;

                    case TGSPDataType.dtShortInt:
                        result = (FieldDataRec as TGSPFieldDataRec_ShortInt).Value;
                        return result;

                    case TGSPDataType.dtSmallInt:
                        result = (FieldDataRec as TGSPFieldDataRec_SmallInt).Value;
                        return result;

                    case TGSPDataType.dtInt64:
                        result = (FieldDataRec as TGSPFieldDataRec_Int64).Value;
                        return result;
                }
                BRITETIXDebug.Assert(false, "");
            }
            return result;
        }


        public bool GetIsInvalidOf(int AFieldIndex)
        {
            var resp = this.GetInvalidVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public bool GetIsNullOf(int AFieldIndex)
        {
            var resp = this.GetNullVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        /// <summary>
        /// Parses the path from this table and returns the single record at its end, or null.
        /// </summary>
        public TGSPRecord GetMasterRecord(string AMasterPath)
        {
            TGSPRefInfo ARefInfo = FOwner.TableSchema.GetRefPath(AMasterPath, true, true);
            return GetMasterRecordObj(ARefInfo);
        }

        /// <summary>
        /// Resolves ARefPath from the detail record and returns true when the master reached is
        /// this record. When it is another record of this table, the last key of the path, a self
        /// reference here, is climbed repeatedly, so this also counts when it is an ancestor. In a
        /// tree A←B←C with the detail under C, asking A climbs C, B, A and returns true. Any
        /// exception gives false.
        /// </summary>
        public bool IsMasterRecord(TGSPRecord ADetailRecord, string ARefPath)
        {
            bool result = false;
            TGSPRefInfo info;
            TGSPRecord record = ModelIntf2Obj.ImplObjOf(ADetailRecord);
            try
            {
                info = record.Table.TableSchema.GetRefPath(ARefPath, true, true);
                TGSPRecord masterRecordObj = record.GetMasterRecordObj(info as TGSPRefVarInfo);
                if (masterRecordObj == null)
                {
                    return result;
                }
                TGSPForeignKeyFieldSchema schema;
                if (masterRecordObj == this)
                {
                    result = true;
                }
                else if ((masterRecordObj.Table == Table) && (info.ForeignKeyCount > 0))
                {
                    schema = info.ForeignKeys[info.ForeignKeyCount - 1] as TGSPForeignKeyFieldSchema;
                    BRITETIXDebug.Assert(schema.TableSchema == Table.TableSchema, "");
                    masterRecordObj = masterRecordObj.GetMasterRecordObj(schema);
                    while (masterRecordObj != null)
                    {
                        if (masterRecordObj == this)
                        {
                            result = true;
                            return result;
                        }
                        masterRecordObj = masterRecordObj.GetMasterRecordObj(schema);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Classifies the path with the schema and resolves it: a self path gives this record;
        /// parent, aggregate and non-aggregate master paths are walked by the table from key 0; a
        /// property-table path gives that table's first record; a path through a property table is
        /// walked from that record, starting at key 1. Other path types give null.
        /// </summary>
        public virtual TGSPRecord GetMasterRecordObj(IGSPRefInfo ARefInfo)
        {
            TGSPRecord record;
            TGSPRefInfo info = ARefInfo as TGSPRefInfo;
            var refPathType = this.FOwner.TableSchema.AnalyzeRefPathType(info);
            switch (refPathType)
            {
                case TGSPRefPathType.rptSelf:
                    record = this;
                    break;

                case TGSPRefPathType.rptSelfParent:
                case TGSPRefPathType.rptAggregateMaster:
                case TGSPRefPathType.rptNotAggregateMaster:
                    record = FOwner.GetMasterRecordObj(info, this, 0);
                    break;

                case TGSPRefPathType.rptPropTable:
                    record = (info.TableSchema.Owner as TGSPTable)[0];
                    break;

                case TGSPRefPathType.rptPropTableMaster:
                    TGSPRecord masterRecordObj = ((info.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable)[0];
                    record = this.FOwner.GetMasterRecordObj(info, masterRecordObj, 1);
                    break;

                default:
                    record = null;
                    break;
            }
            return record;
        }

        /// <summary>
        /// Non-key fields raise 8036. The master comes from the cache DoRefreshRefMasterRecord
        /// keeps, with no lookup made here.
        /// </summary>
        public TGSPRecord GetMasterRecordObj(int AFieldIndex)
        {
            TGSPRecord record;
            TGSPFieldSchema field = FOwner.TableSchema.FieldSchemas[AFieldIndex];
            if (field.FieldKind != TGSPFieldKind.fkForeignKey)
            {
                BRITETIXException.BRITETIXFieldSchemaError("非外键字段不能GetMasterRecord", field, 8036, null);
            }
            record = (FFieldsData[(int)field.Index] as TGSPForeignKeyDataRec).MasterRecord;

            return record;
        }

        public TGSPRecord GetMasterRecord(byte AForeignKeyFieldIndex)
        {
            var resp = this.GetMasterRecordObj(AForeignKeyFieldIndex);
            return resp;
        }

        /// <summary>
        /// Same cache read, but a field whose data record is not a foreign key gives null instead
        /// of an error.
        /// </summary>
        public TGSPRecord GetMasterRecordObj(IGSPForeignKeyFieldSchema AFieldSchema)
        {
            if (FFieldsData[AFieldSchema.Index] is TGSPForeignKeyDataRec)
            {
                return (FFieldsData[AFieldSchema.Index] as TGSPForeignKeyDataRec).MasterRecord;
            }
            return null;
        }

        public TGSPRecordList GetMasterRecords(string AMasterPath)
        {
            TGSPRecordList list = BRITETIXClasses.CreateRecordList();
            TGSPRefInfo ARefInfo = FOwner.TableSchema.GetRefPath(AMasterPath, true, true);
            foreach (TGSPRecord record in GetMasterRecordObjs(ARefInfo))
            {
                list.Add(record);
            }
            return list;
        }

        /// <summary>
        /// Unlike GetMasterRecordObj, returns every master along the path, not only the last. Paths
        /// to a property table give its first record; paths through a property table list that
        /// record ahead of the rest. Self paths and other types give an empty list.
        /// </summary>
        public virtual TGSPRecordList GetMasterRecordObjs(TGSPRefInfo ARefInfo)
        {
            TGSPRecordList records = new TGSPRecordList();
            TGSPRefPathType refPathType = FOwner.TableSchema.AnalyzeRefPathType(ARefInfo);
            switch (refPathType)
            {
                case TGSPRefPathType.rptSelfParent:
                case TGSPRefPathType.rptAggregateMaster:
                case TGSPRefPathType.rptNotAggregateMaster:
                    AddMasterRecords(this, 0, ARefInfo, records);
                    break;

                case TGSPRefPathType.rptPropTable:
                    records.Add((ARefInfo.TableSchema.Owner as TGSPTable)[0]);
                    break;

                case TGSPRefPathType.rptPropTableMaster:
                    {
                        BRITETIXDebug.Assert((ARefInfo.ForeignKeyCount > 1), "");
                        TGSPRecord masterRecord = ((ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable)[0];
                        records.Add(masterRecord);
                        AddMasterRecords(masterRecord, 1, ARefInfo, records);
                        break;
                    }
            }
            return records;
        }

        /// <summary>
        /// An invalid field raises 7010; a nested-table field returns its display name, even before
        /// the null test; a null field returns "". Enum values map back to their name, with 7003
        /// when none matches. Decimals keep trailing zeros unless IgnoreZero is set or the
        /// precision is 0, so precision 2 turns 3.5 into "3.50".
        /// </summary>
        public string GetStringVal(TGSPFieldSchema AFieldSchema)
        {
            string result = "";
            if (FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            else if (AFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
            {
                result = AFieldSchema.DisplayName;
            }
            else if (
                FFieldsData[(int)AFieldSchema.Index].ContainsStatus(
                    TGSPFieldDataStatus.fdsNull) || (FFieldsData[(int)AFieldSchema.Index].Value == null))
            {
                result = "";
            }
            else if (AFieldSchema.FieldKind == TGSPFieldKind.fkEnum)
            {
                int num = (int)FFieldsData[(int)AFieldSchema.Index].Value;
                Dictionary<string, int> enumNameList = (AFieldSchema as TGSPEnumFieldSchema).EnumNameList ;
                foreach (KeyValuePair<string, int> pair in enumNameList)
                {
                    if (pair.Value == num)
                    {
                        result = pair.Key;
                        return result;
                    }
                }
                BRITETIXException.BRITETIXErrorFmt(string.Format("枚举值[{0}]不存在", num), 7003);
            }
            else
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtBlob:
                        result = BRITETIXHelper.BlobToString((byte[])FFieldsData[(int)AFieldSchema.Index].Value, false);
                        return result;

                    case TGSPDataType.dtString:
                    case TGSPDataType.dtText:
                        result = (string)FFieldsData[(int)AFieldSchema.Index].Value;
                        return result;

                    case TGSPDataType.dtDouble:
                        result = ((FFieldsData[(int)AFieldSchema.Index] as TGSPFieldDataRec_Double).Value).ToString();
                        return result;

                    case TGSPDataType.dtDecimal:
                        if (AFieldSchema.IgnoreZero == false && AFieldSchema.Precision > 0)
                        {
                            result = (FFieldsData[(int)AFieldSchema.Index] as TGSPFieldDataRec_Double).Value.ToString("f" + AFieldSchema.Precision);
                        }
                        else
                        {
                            result = (FFieldsData[(int)AFieldSchema.Index] as TGSPFieldDataRec_Double).Value.ToString();
                        }
                        return result;

                    case TGSPDataType.dtDateTime:
                        result = Braletor.Common.GrandStrUtils.DateTimeToChsStr((FFieldsData[(int)AFieldSchema.Index] as TGSPFieldDataRec_DateTime).Value);
                        return result;

                    case TGSPDataType.dtBoolean:
                        result = Braletor.Common.GrandStrUtils.BoolToStr((FFieldsData[(int)AFieldSchema.Index] as TGSPFieldDataRec_Boolean).Value, true);
                        return result;

                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                    case TGSPDataType.dtInt64:
                        result = FFieldsData[(int)AFieldSchema.Index].Value.ToString();
                        return result;
                }
                BRITETIXDebug.Assert(false, "");
            }
            return result;
        }

        /// <summary>
        /// An invalid field raises 7010 and a null field returns null; otherwise the value is boxed
        /// in the CLR type the typed getter returns, and blobs return their stored byte array. Data
        /// types without a case raise 7005.
        /// </summary>
        public object GetVariantVal(TGSPFieldSchema AFieldSchema)
        {
            object result = null;
            if (FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            else if (!FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsNull))
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                        result = GetIntegerVal(AFieldSchema);
                        return result;

                    case TGSPDataType.dtInt64:
                        result = GetInt64Val(AFieldSchema);
                        return result;

                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                        result = GetFloatVal(AFieldSchema);
                        return result;

                    case TGSPDataType.dtDateTime:
                        result = GetDateTimeVal(AFieldSchema);
                        return result;

                    case TGSPDataType.dtString:
                    case TGSPDataType.dtText:
                        result = GetStringVal(AFieldSchema);
                        return result;

                    case TGSPDataType.dtBoolean:
                        result = GetBooleanVal(AFieldSchema);
                        return result;

                    case TGSPDataType.dtBlob:
                        result = FFieldsData[(int)AFieldSchema.Index].Value;
                        return result;
                }
                BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", Fields(AFieldSchema.Index), 7005, null);
            }
            return result;
        }

        /// <summary>
        /// Only expression fields carry an expression text; other kinds raise 7019.
        /// </summary>
        public string GetExpressionVal(TGSPFieldSchema AFieldSchema)
        {
            if (AFieldSchema.FieldKind != TGSPFieldKind.fkExpr)
            {
                BRITETIXException.BRITETIXFieldError("当前字段类型不允许该操作", Fields(AFieldSchema.Index), 7019, null);
            }
            string result = (FFieldsData[(int)AFieldSchema.Index] as IGSPExprFieldDataRec).Expr;
            return result;
        }

        public bool GetExtStatusOf(int AFieldIndex)
        {
            var resp = this.GetFieldStatusVal(this.DoCheckGetFieldSchema(AFieldIndex)).HasFlag(
                TGSPFieldDataStatus.fdsExtStatus);
            return resp;
        }

        /// <summary>
        /// Reading the null flag of an invalid field raises 7010, so the comparison methods, which
        /// start with GetNullVal, throw on invalid fields.
        /// </summary>
        public bool GetNullVal(TGSPFieldSchema AFieldSchema)
        {
            bool result;
            TGSPFieldDataStatus fieldDataStatus = FFieldsData[(int)AFieldSchema.Index].Status;
            if ((fieldDataStatus & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            result = (fieldDataStatus & TGSPFieldDataStatus.fdsNull) == TGSPFieldDataStatus.fdsNull;
            return result;
        }

        public bool GetDataIsNullOf(int AFieldIndex)
        {
            var resp = this.GetDataIsNullVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        /// <summary>
        /// Same invalid check, but for the data-is-null flag, which for expression and
        /// null-expression fields is kept apart from the null flag.
        /// </summary>
        public bool GetDataIsNullVal(TGSPFieldSchema AFieldSchema)
        {
            if ((this.FFieldsData[(int)AFieldSchema.Index].Status & TGSPFieldDataStatus.fdsInvalid) == TGSPFieldDataStatus.fdsInvalid)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            return ((this.FFieldsData[(int)AFieldSchema.Index].Status & TGSPFieldDataStatus.fdsDataIsNull) == TGSPFieldDataStatus.fdsDataIsNull);
        }

        /// <summary>
        /// Finds the table a path ends in. A non-nested target is the schema's own table. A nested
        /// target without keys is this table for the same schema, else this record's nested table.
        /// With keys, the path is temporarily retargeted to the nested table's owner schema to
        /// reach the owner record, whose nested table is returned, or null; the shared ARefInfo is
        /// restored in a finally.
        /// </summary>
        public TGSPTable GetRefTable(TGSPRefInfo ARefInfo)
        {
            TGSPTable table;
            if (ARefInfo.TableSchema.TableKind != TGSPTableKind.tkNestedTable)
            {
                table = ARefInfo.TableSchema.Owner as TGSPTable;
            }
            else if (ARefInfo.ForeignKeyCount == 0)
            {
                if ((ARefInfo.TableSchema == FOwner.TableSchema))
                {
                    table = FOwner;
                }
                else
                {
                    table = FieldList[ARefInfo.TableSchema.OwnerFieldSchema.Index].Field.AsTable;
                }
            }
            else
            {
                TGSPRecord record;
                TGSPTableSchema tableSchema = ARefInfo.TableSchema;
                ARefInfo.TableSchema = ((tableSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema));
                try
                {
                    record = this.GetMasterRecordObj(ARefInfo as TGSPRefVarInfo);
                    if (record != null)
                    {
                        table = record.FFieldList[tableSchema.OwnerFieldSchema.Index].Field.AsTable;
                    }
                    else
                    {
                        table = null;
                    }
                }
                finally
                {
                    ARefInfo.TableSchema = tableSchema;
                }
            }
            return table;
        }

        public object GetValueOf(int AFieldIndex)
        {
            var resp = this.GetVariantVal(this.DoCheckGetFieldSchema(AFieldIndex));
            return resp;
        }

        public bool IsAlone()
        {
            bool result = FRecNo == -1;
            return result;
        }

        /// <summary>
        /// No parent key means every record is a leaf. Outside load mode the parent-key index is
        /// searched for children of this ID; in load mode every record of the table is scanned for
        /// a parent key equal to this ID.
        /// </summary>
        public bool IsLeaf(string AParentKeyFieldName = "")
        {
            bool result = true;
            TGSPFieldSchema ParentFieldSchema = BRITETIXModelUtils.FindParentKeyFieldSchema(FOwner.TableSchema, AParentKeyFieldName);
            if (ParentFieldSchema == null)
            {
                return result;
            }
            int i;
            int tempID = ID;
            if (FOwner.Mode != TGSPMode.gmLoad)
            {
                result = BRITETIXModelUtils.FindIndexFile(FOwner, ParentFieldSchema.Index).IntFind(tempID) == null;
            }
            else
            {
                for (i = 0; i < FOwner.Records.Count; i++)
                {
                    if (FOwner.Records[i].GetIntegerVal(ParentFieldSchema) == tempID)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A record is a root when the table has no parent key or its parent key is null.
        /// </summary>
        public bool IsRoot(string AParentKeyFieldName = "")
        {
            bool result;
            TGSPFieldSchema ParentFieldSchema = BRITETIXModelUtils.FindParentKeyFieldSchema(FOwner.TableSchema, AParentKeyFieldName);
            if (ParentFieldSchema == null)
            {
                result = true;
            }
            else
            {
                result = GetNullVal(ParentFieldSchema);
            }
            return result;
        }

        /// <summary>
        /// Counts ancestors by following the parent key. In a chain A←B←C, C finds B (1), then A
        /// (2), and stops at A's null parent, so it returns 2; a root returns 0. Load mode looks
        /// records up through the table, other modes through the primary index.
        /// </summary>
        public int Level(string AParentKeyFieldName = "")
        {
            int result = 0;
            int tempID;
            TGSPFieldSchema ParentFieldSchema = BRITETIXModelUtils.FindParentKeyFieldSchema(FOwner.TableSchema, AParentKeyFieldName);
            if (ParentFieldSchema == null)
            {
                return result;
            }
            if (GetNullVal(ParentFieldSchema))
            {
                return result;
            }
            tempID = GetIntegerVal(ParentFieldSchema);
            TGSPRecord Temp;
            if (FOwner.Mode == TGSPMode.gmLoad)
            {
                Temp = FOwner.FindRecord(tempID);
                while (Temp != null)
                {
                    result++;
                    if (Temp.GetNullVal(ParentFieldSchema))
                    {
                        Temp = null;
                    }
                    else
                    {
                        tempID = Temp.GetIntegerVal(ParentFieldSchema);
                        Temp = FOwner.FindRecord(tempID);
                    }
                }
            }
            else
            {
                Temp = BRITETIXModelUtils.FindPrimaryIndexFile(FOwner).FindRecord(tempID) as TGSPRecord;
                while (Temp != null)
                {
                    result++;
                    if (Temp.GetNullVal(ParentFieldSchema))
                    {
                        Temp = null;
                    }
                    else
                    {
                        tempID = Temp.GetIntegerVal(ParentFieldSchema);
                        Temp = BRITETIXModelUtils.FindPrimaryIndexFile(FOwner).FindRecord(tempID) as TGSPRecord;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a raw value in the per-type format SaveToStream_DoSaveField writes: floats and
        /// decimals as doubles, DateTime as an OLE Automation date, text as a memo, blobs as bytes.
        /// Data types without a case read nothing.
        /// </summary>
        public void LoadFromStream_DoLoadFieldData(Stream AStream, TGSPFieldDataRec ADataAddr, TGSPDataType ADataType)
        {
            TGSPDataType TempDataType = ADataType;
            switch (TempDataType)
            {
                case TGSPDataType.dtDouble:
                case TGSPDataType.dtDecimal:
                    ADataAddr.Value = BRITETIXHelper.ReadFloatFromStream(AStream);
                    break;

                case TGSPDataType.dtDateTime:
                    ADataAddr.Value = DateTime.FromOADate(BRITETIXHelper.ReadFloatFromStream(AStream));
                    break;

                case TGSPDataType.dtLongInt:
                    ADataAddr.Value = BRITETIXHelper.ReadIntFromStream(AStream);
                    break;

                case TGSPDataType.dtBoolean:
                    ADataAddr.Value = BRITETIXHelper.ReadBoolFromStream(AStream);
                    break;

                case TGSPDataType.dtShortInt:
                    ADataAddr.Value = (sbyte)BRITETIXHelper.ReadByteFromStream(AStream);
                    break;

                case TGSPDataType.dtByte:
                    ADataAddr.Value = BRITETIXHelper.ReadByteFromStream(AStream);
                    break;

                case TGSPDataType.dtWord:
                    ADataAddr.Value = (ushort)BRITETIXHelper.ReadWordFromStream(AStream);
                    break;

                case TGSPDataType.dtSmallInt:
                    ADataAddr.Value = (short)BRITETIXHelper.ReadSmallIntFromStream(AStream);
                    break;

                case TGSPDataType.dtInt64:
                    ADataAddr.Value = BRITETIXHelper.ReadInt64FromStream(AStream);
                    break;

                case TGSPDataType.dtString:
                    ADataAddr.Value = BRITETIXHelper.ReadStrFromStream(AStream);
                    break;

                case TGSPDataType.dtText:
                    ADataAddr.Value = BRITETIXHelper.ReadMemoFromStream(AStream);
                    break;

                case TGSPDataType.dtBlob:
                    ADataAddr.Value = BRITETIXHelper.ReadBytesFromStream(AStream);
                    break;
            }
        }

        /// <summary>
        /// Reads the status byte, then the value only when the field is neither invalid nor null,
        /// the same condition the saver uses.
        /// </summary>
        public void LoadFromStream_DoLoadField(Stream AStream, TGSPFieldDataRec ADataAddr, TGSPDataType ADataType)
        {
            TGSPFieldDataStatus status = ReadTGSPFieldDataRec(AStream);
            ADataAddr.Status = status;
            if (!BRITETIXHelper.DataStatusContains(status, TGSPFieldDataStatus.fdsInvalid) && !BRITETIXHelper.DataStatusContains(status, TGSPFieldDataStatus.fdsNull))
            {
                LoadFromStream_DoLoadFieldData(AStream, ADataAddr, ADataType);
            }
        }

        /// <summary>
        /// Load-mode only. Reads the listed fields in order, decoding each by the kind it had when
        /// written, from AOriginFieldKindArray, while storing by the current schema. Keys and enums
        /// are integers; calculated values only with ASaveCalcValue; nested tables are read
        /// recursively. With ASimpleDataIntf, a null-expression or expression field also fills the
        /// field after it. Afterwards data-is-null implies null for other kinds, and two transient
        /// flags are cleared.
        /// </summary>
        internal void LoadFromStream(Stream AStream, bool ASaveCalcValue, bool ASimpleDataIntf, List<int> AFieldIndexArray, TGSPFieldKind[] AOriginFieldKindArray)
        {
            BRITETIXDebug.Assert(FOwner.Mode == TGSPMode.gmLoad, "");
            TGSPFieldDataRec FieldDataRec, TempFieldDataRec, IsNullDataRec;
            TGSPFieldDataStatus Status;

            for (int i = 0; i < AFieldIndexArray.Count; i++)
            {
                int FieldSchemaIndex = AFieldIndexArray[i];
                TGSPFieldSchema FieldSchema = FOwner.TableSchema.FieldSchemas[FieldSchemaIndex];
                FieldDataRec = FFieldsData[(int)FieldSchema.Index];

                switch (AOriginFieldKindArray[i])
                {
                    case TGSPFieldKind.fkPrimaryKey:
                    case TGSPFieldKind.fkForeignKey:
                    case TGSPFieldKind.fkEnum:
                        LoadFromStream_DoLoadField(AStream, FieldDataRec, TGSPDataType.dtLongInt);
                        break;

                    case TGSPFieldKind.fkCalc:
                        if (ASaveCalcValue)
                        {
                            LoadFromStream_DoLoadField(AStream, FieldDataRec, FieldSchema.DataType);
                        }
                        break;

                    case TGSPFieldKind.fkNullExprData:
                        FieldDataRec.Status = ReadTGSPFieldDataRec(AStream);
                        Status = FieldDataRec.Status;
                        // Mirrors SaveToStream: a value follows the status only when the field is
                        // valid, not null, and either has data or calculated values were saved.
                        if ((!BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsInvalid) &&
                            !BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsNull)) &&
                            (!BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsDataIsNull) ||
                            ASaveCalcValue))
                        {
                            LoadFromStream_DoLoadFieldData(AStream, FieldDataRec, FieldSchema.DataType);
                            if (ASimpleDataIntf)
                            {
                                // In simple-data mode the field after a null-expression field
                                // holds a Boolean that receives the data-is-null flag.
                                TGSPFieldSchema IsNullFieldSchema = FOwner.TableSchema.FieldSchemas[FieldSchemaIndex + 1];
                                IsNullDataRec = FFieldsData[FieldSchemaIndex + 1];
                                (IsNullDataRec as TGSPFieldDataRec_Boolean).Value = BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsDataIsNull);
                                if (BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsNull))
                                {
                                    FieldDataRec.Status = FieldDataRec.Status | TGSPFieldDataStatus.fdsDataIsNull;
                                }
                                else
                                {
                                    FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsDataIsNull);
                                }
                                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsNull);
                                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsDataIsNull);
                            }
                        }
                        break;

                    case TGSPFieldKind.fkExpr:
                        if (ASaveCalcValue)
                        {
                            LoadFromStream_DoLoadField(AStream, FieldDataRec, FieldSchema.DataType);
                        }
                        else
                        {
                            // Without saved calculated values only the status byte was written
                            // before the expression text.
                            FieldDataRec.Status = ReadTGSPFieldDataRec(AStream);
                        }
                        if (!ASimpleDataIntf)
                        {
                            TempFieldDataRec = FFieldsData[FieldSchemaIndex];
                            (TempFieldDataRec as IGSPExprFieldDataRec).Expr = BRITETIXHelper.ReadMemoFromStream(AStream);
                        }
                        else
                        {
                            // In simple-data mode the expression text goes into the next field as
                            // a string value, which is marked null and data-null when empty.
                            TGSPFieldSchema TempFieldSchema = FOwner.TableSchema.FieldSchemas[FieldSchemaIndex + 1];
                            TempFieldDataRec = FFieldsData[FieldSchemaIndex + 1];
                            TempFieldDataRec.Value = BRITETIXHelper.ReadMemoFromStream(AStream);
                            if (string.IsNullOrEmpty((TempFieldDataRec as TGSPFieldDataRec_String).Value))
                            {
                                TempFieldDataRec.AddStatus(TGSPFieldDataStatus.fdsDataIsNull);
                                TempFieldDataRec.AddStatus(TGSPFieldDataStatus.fdsNull);
                            }
                            else
                            {
                                TempFieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsDataIsNull);
                                TempFieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsNull);
                            }
                        }
                        break;

                    case TGSPFieldKind.fkNestedTable:
                        Status = ReadTGSPFieldDataRec(AStream);
                        if (!BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsNull))
                        {
                            FieldList[FieldSchemaIndex].Field.AsTable.LoadFromStream(AStream, ASimpleDataIntf);
                        }
                        break;

                    default:
                        LoadFromStream_DoLoadField(AStream, FieldDataRec, FieldSchema.DataType);
                        break;
                }

                Status = FieldDataRec.Status;
                // Data-null is widened to null for every kind except null-expression and
                // expression fields, which keep the two flags apart.
                if (BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsDataIsNull) &&
                    !BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsNull) &&
                    (FieldSchema.FieldKind != TGSPFieldKind.fkNullExprData &&
                    FieldSchema.FieldKind != TGSPFieldKind.fkExpr))
                {
                    FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsNull);
                }
                if (BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsExprModified))
                {
                    FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsExprModified);
                }
                if (BRITETIXHelper.DataStatusContains(Status, TGSPFieldDataStatus.fdsIgnoreConstraint))
                {
                    FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsIgnoreConstraint);
                }
            }
        }

        /// <summary>
        /// Clears three transient flags on the live data record, then writes the status as one
        /// byte, so only the low eight flag bits survive a round trip.
        /// </summary>
        public void SaveToStream_DoSaveFieldStatus(Stream AStream, TGSPFieldDataRec ADataAddr)
        {
            ADataAddr.RemoveStatus(TGSPFieldDataStatus.fdsExprModified);
            ADataAddr.RemoveStatus(TGSPFieldDataStatus.fdsCalcFieldHandled);
            ADataAddr.RemoveStatus(TGSPFieldDataStatus.fdsInRefresh);
            WriteTGSPFieldDataStatus(AStream, ADataAddr.Status);
        }

        private void WriteTGSPFieldDataStatus(Stream AStream, TGSPFieldDataStatus AStatus)
        {
            BRITETIXHelper.WriteByteToStream(AStream, (byte) AStatus);
        }

        private TGSPFieldDataStatus ReadTGSPFieldDataRec(Stream AStream)
        {
            return (TGSPFieldDataStatus) BRITETIXHelper.ReadByteFromStream(AStream);
        }

        /// <summary>
        /// Writes the status byte, then the value only when the field is valid, not null and has a
        /// non-null Value, converting most types through their string form before writing. Strings
        /// use the short-string writer, whose length fits the 255-byte cap SetStringVal enforces.
        /// </summary>
        public void SaveToStream_DoSaveField(Stream AStream, TGSPFieldDataRec ADataAddr, TGSPDataType ADataType)
        {
            SaveToStream_DoSaveFieldStatus(AStream, ADataAddr);
            if (
                !BRITETIXHelper.DataStatusContains(ADataAddr.Status, TGSPFieldDataStatus.fdsInvalid) && 
                    (!BRITETIXHelper.DataStatusContains(ADataAddr.Status, TGSPFieldDataStatus.fdsNull) && 
                    (ADataAddr.Value != null)))
            {
                int num;
                TGSPDataType Type = ADataType;
                switch (Type)
                {
                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                        BRITETIXHelper.WriteFloatToStream(AStream, double.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtDateTime:
                        BRITETIXHelper.WriteFloatToStream(AStream, ((DateTime)ADataAddr.Value).ToOADate());
                        return;

                    case TGSPDataType.dtLongInt:
                        num = (int)ADataAddr.Value;
                        BRITETIXHelper.WriteIntToStream(AStream, num);
                        return;

                    case TGSPDataType.dtBoolean:
                        BRITETIXHelper.WriteBoolToStream(AStream, bool.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                        BRITETIXHelper.WriteByteToStream(AStream, (byte)int.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtWord:
                        BRITETIXHelper.WriteWordToStream(AStream, ushort.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtSmallInt:
                        BRITETIXHelper.WriteSmallIntToStream(AStream, short.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtInt64:
                        BRITETIXHelper.WriteInt64ToStream(AStream, long.Parse(ADataAddr.Value.ToString()));
                        return;

                    case TGSPDataType.dtString:
                        BRITETIXHelper.WriteShortStringToStream(AStream, ADataAddr.Value.ToString());
                        return;

                    case TGSPDataType.dtText:
                        BRITETIXHelper.WriteMemoToStream(AStream, ADataAddr.Value.ToString());
                        return;

                    case TGSPDataType.dtBlob:
                        BRITETIXHelper.WriteBytesToStream(AStream, (byte[])ADataAddr.Value);
                        return;
                }
            }
        }

        /// <summary>
        /// Writes every field in schema order, in the layout LoadFromStream reads, so a load must
        /// pass matching field-index and field-kind arrays. Calculated values appear only with
        /// ASaveCalcValue. Nested tables write an empty status and then their own records.
        /// </summary>
        internal void SaveToStream(Stream AStream, bool ASaveCalcValue)
        {
            for (int i = 0; i < FFieldCount; i++)
            {
                TGSPFieldDataRec FieldDataRec, TempFieldDataRec;
                TGSPFieldSchema FieldSchema = this.FOwner.TableSchema.FieldSchemas[i];
                FieldDataRec = FFieldsData[(int)FieldSchema.Index];
                switch (FieldSchema.FieldKind)
                {
                    case TGSPFieldKind.fkPrimaryKey:
                    case TGSPFieldKind.fkForeignKey:
                    case TGSPFieldKind.fkEnum:
                        SaveToStream_DoSaveField(AStream, FieldDataRec, TGSPDataType.dtLongInt);
                        break;

                    case TGSPFieldKind.fkCalc:
                        if (ASaveCalcValue)
                        {
                            SaveToStream_DoSaveField(AStream, FieldDataRec, FieldSchema.DataType);
                        }
                        break;

                    case TGSPFieldKind.fkNullExprData:
                        // A null-expression field writes only its status when it is invalid, null,
                        // or data-null without calculated values; otherwise status and value.
                        if ((FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsInvalid) || 
                            FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsNull)) ||
                            (FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsDataIsNull) && !ASaveCalcValue))
                        {
                            SaveToStream_DoSaveFieldStatus(AStream, FieldDataRec);
                        }
                        else
                        {
                            SaveToStream_DoSaveField(AStream, FieldDataRec, FieldSchema.DataType);
                        }
                        break;

                    case TGSPFieldKind.fkExpr:
                        if (ASaveCalcValue)
                        {
                            SaveToStream_DoSaveField(AStream, FieldDataRec, FieldSchema.DataType);
                        }
                        else
                        {
                            SaveToStream_DoSaveFieldStatus(AStream, FieldDataRec);
                        }
                        // The expression record is taken by loop index i, the field's schema index.
                        TempFieldDataRec = FFieldsData[i];
                        BRITETIXHelper.WriteMemoToStream(AStream, (TempFieldDataRec as IGSPExprFieldDataRec).Expr);
                        break;

                    case TGSPFieldKind.fkNestedTable:
                        TGSPFieldDataStatus status = TGSPFieldDataStatus.fdsNone;
                        WriteTGSPFieldDataStatus(AStream, status);
                        FieldList[i].Field.AsTable.SaveToStream(AStream, ASaveCalcValue);
                        break;

                    default:
                        SaveToStream_DoSaveField(AStream, FieldDataRec, FieldSchema.DataType);
                        break;
                }
            }
        }

        /// <summary>
        /// Splits the names on ';' and returns one value per name: an unknown name raises 22, and
        /// an invalid field gives null rather than throwing. One name returns the value itself,
        /// several return an object array ("Name;Age" gives two elements), and no names return
        /// null.
        /// </summary>
        public object Lookup(string AResultFields)
        {
            object result = null;

            TStringDynArray delimitedStrings = BRITETIXHelper.ExtractDelimitedStrings(AResultFields, ';');
            if (delimitedStrings.Count == 0)
            {
                result = null;
            }
            else
            {
                object[] data = new object[delimitedStrings.Count];
                for (int i2 = 0; i2 < delimitedStrings.Count; i2++)
                {
                    string varName = delimitedStrings[i2];
                    TGSPFieldSchema field = FOwner.TableSchema.FieldSchemas.FindObj(varName);
                    if (field == null)
                    {
                        BRITETIXException.BRITETIXTableErrorFmt(string.Format("表[{0}]字段名[{1}]对应字段不存在", Table.FullName, varName), Table, 22);
                    }
                    if (GetInvalidVal(field))
                    {
                        data[i2] = null;
                    }
                    else
                    {
                        data[i2] = GetVariantVal(field);
                    }
                }
                if (data.Length == 1)
                {
                    result = data[0];
                    return result;
                }
                result = data;
            }
            return result;
        }

        /// <summary>
        /// Attached records push the table's next-key counter up to AID when AID is at least its
        /// current value: counter 10 with AID 15 becomes 15, AID 5 leaves it at 10.
        /// </summary>
        public void OnSetID(int AID)
        {
            if ((FRecNo != -1) && (FOwner.PKNewVal <= AID))
            {
                FOwner.PKNewVal = AID;
            }
        }

        /// <summary>
        /// The schema's own constraint message, when set, replaces the default message; the error
        /// code and inner exception are kept either way.
        /// </summary>
        public void RaiseSetValException(TGSPFieldSchema AFieldSchema, string AErrMsg, int AErrCode, Exception ex = null)
        {
            if (!string.IsNullOrEmpty(AFieldSchema.ConstraintErrMsg))
            {
                BRITETIXException.BRITETIXFieldError(AFieldSchema.ConstraintErrMsg, Fields(AFieldSchema.Index), AErrCode, ex);
            }
            else
            {
                BRITETIXException.BRITETIXFieldError(AErrMsg, Fields(AFieldSchema.Index), AErrCode, ex);
            }
        }

        public IGSPExprEvaluator RegisterExpr(string AExpr)
        {
            IGSPExprEvaluator result = new TGSPRecordExprEvaluator(AExpr, this);
            return result;
        }

        /// <summary>
        /// Converts the string to bytes with the helper, then stores it as a blob.
        /// </summary>
        public void SetBlobVal(TGSPFieldSchema AFieldSchema, string AValue)
        {
            SetBlobVal(AFieldSchema, BRITETIXHelper.StringToBlob(AValue, false));
        }

        /// <summary>
        /// A null or empty array makes the field null, which resets its data to an empty array;
        /// anything else clears the null flags and stores the array as given.
        /// </summary>
        public void SetBlobVal(TGSPFieldSchema AFieldSchema, byte[] AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.DataType == TGSPDataType.dtBlob, "");
            if (AValue == null || AValue.Length == 0)
            {
                this.SetNullVal(AFieldSchema, true);
            }
            else
            {
                SetNullVal(AFieldSchema, false);
                FFieldsData[(int)AFieldSchema.Index].Value = AValue;
            }
        }

        /// <summary>
        /// The Set...Val methods write straight into the data record; nothing here checks read-only
        /// state or runs the before and after change hooks.
        /// </summary>
        public void SetBooleanVal(TGSPFieldSchema AFieldSchema, bool AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.DataType == TGSPDataType.dtBoolean, "");
            SetNullVal(AFieldSchema, false);
            FFieldsData[(int)AFieldSchema.Index].Value = AValue;
        }

        public void SetDateTimeVal(TGSPFieldSchema AFieldSchema, DateTime AValue)
        {
            SetNullVal(AFieldSchema, false);
            FFieldsData[(int)AFieldSchema.Index].Value = AValue;
        }

        /// <summary>
        /// Rounds first unless told not to, then stores; DateTime fields store a DateTime built
        /// from the OLE Automation date.
        /// </summary>
        public void SetFloatVal(TGSPFieldSchema AFieldSchema, double AValue, bool AQueryDecimal = true)
        {
            if (AQueryDecimal)
            {
                AValue = DoRoundFloatVal(AFieldSchema, AValue);
            }
            SetNullVal(AFieldSchema, false);
            if (AFieldSchema.DataType == TGSPDataType.dtDateTime)
            {
                FFieldsData[(int)AFieldSchema.Index].Value = DateTime.FromOADate(AValue);
            }
            else
            {
                FFieldsData[(int)AFieldSchema.Index].Value = AValue;
            }
        }

        /// <summary>
        /// Resets a field's payload: strings to "", blobs to an empty array, every other type to
        /// null.
        /// </summary>
        public void DoFreeData(TGSPDataType ADataType, TGSPFieldDataRec ADataAddr)
        {
            TGSPDataType Type = ADataType;
            switch (Type)
            {
                case TGSPDataType.dtString:
                case TGSPDataType.dtText:
                    ADataAddr.Value = "";
                    return;

                case TGSPDataType.dtBlob:
                    ADataAddr.Value = new byte[0];
                    return;
            }
            if (ADataAddr.Value != null)
            {
                ADataAddr.Value = null;
            }
        }

        /// <summary>
        /// Sets or clears the null flag, freeing the payload when setting it, and always clears the
        /// invalid flag. For every kind except expression fields the data-is-null flag follows the
        /// null flag; expression fields keep it for their expression text.
        /// </summary>
        public void SetNullVal(TGSPFieldSchema AFieldSchema, bool AValue)
        {
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            if (AValue)
            {
                FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsNull);
                DoFreeData(AFieldSchema.DataType, FieldDataRec);
            }
            else
            {
                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsNull);
            }
            FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsInvalid);
            if ((AFieldSchema.FieldKind != TGSPFieldKind.fkExpr))
            {
                if (AValue)
                {
                    FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsDataIsNull);
                }
                else
                {
                    FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsDataIsNull);
                }
            }
        }

        /// <summary>
        /// Sets or clears the data-is-null flag and clears the invalid flag. Except for
        /// null-expression and expression fields, the null flag follows it, freeing the payload
        /// when set; for those two kinds a value may stay present while its data is marked null.
        /// </summary>
        public void SetDataIsNullVal(TGSPFieldSchema AFieldSchema, bool AValue)
        {
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            if (AValue)
            {
                FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsDataIsNull);
            }
            else
            {
                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsDataIsNull);
            }
            FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsInvalid);
            if ((AFieldSchema.FieldKind != TGSPFieldKind.fkNullExprData) && (AFieldSchema.FieldKind != TGSPFieldKind.fkExpr))
            {
                if (!AValue)
                {
                    FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsNull);
                }
                else
                {
                    FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsNull);
                    DoFreeData(AFieldSchema.DataType, FieldDataRec);
                }
            }
        }

        /// <summary>
        /// Trims by the schema's rule, then enforces two limits: at most 255 bytes in ANSI (error
        /// 27) and at most StrLength characters, where 0 means 255 (error 7006). StrLength 10 with
        /// an 11-character value raises 7006. An empty result makes the field null.
        /// </summary>
        public void SetStringVal(TGSPFieldSchema AFieldSchema, string AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.DataType == TGSPDataType.dtString, "");
            string TempValue = BRITETIXModelUtils.DoTrimString(AFieldSchema, AValue);
            if (BRITETIXHelper.GetAnsiStringLength(TempValue) > 0xff)
            {
                RaiseSetValException(AFieldSchema, "字符串长度必须<=255", 0x1b, null);
            }
            int TempStringLength = AFieldSchema.StrLength;
            if (TempStringLength == 0)
            {
                TempStringLength = 0xff;
            }
            if (TempValue.Length > TempStringLength)
            {
                RaiseSetValException(AFieldSchema, string.Format("字符串长度超出定义值[{0}]", TempStringLength), 7006, null);
            }
            if (string.IsNullOrEmpty(TempValue))
            {
                SetNullVal(AFieldSchema, true);
            }
            else
            {
                SetNullVal(AFieldSchema, false);
                TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
                FieldDataRec.Value = TempValue;
            }
        }

        /// <summary>
        /// Null-like values make the field null; others are unboxed by the field's data type, so
        /// callers must box the exact type: int for the small integer types, long for Int64, double
        /// for double and decimal, DateTime or double for dates, bool for Booleans. Blobs accept a
        /// byte array or a string.
        /// </summary>
        public void SetVariantVal(TGSPFieldSchema AFieldSchema, object AValue)
        {
            if (BRITETIXHelper.VarIsNullEx(AValue))
            {
                SetNullVal(AFieldSchema, true);
            }
            else
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtBoolean:
                        SetBooleanVal(AFieldSchema, (bool)AValue);
                        break;

                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                        SetIntegerVal(AFieldSchema, (int)AValue);
                        break;

                    case TGSPDataType.dtInt64:
                        SetInt64Val(AFieldSchema, (long)AValue);
                        break;

                    case TGSPDataType.dtDouble:
                    case TGSPDataType.dtDecimal:
                        SetFloatVal(AFieldSchema, (double)AValue);
                        break;

                    case TGSPDataType.dtDateTime:
                        {
                            if (AValue is DateTime)
                            {
                                SetDateTimeVal(AFieldSchema, (DateTime)AValue);
                            }
                            else
                            {
                                SetFloatVal(AFieldSchema, (double)AValue);
                            }
                            break;
                        }

                    case TGSPDataType.dtString:
                        SetStringVal(AFieldSchema, AValue.ToString());
                        break;

                    case TGSPDataType.dtText:
                        SetTextVal(AFieldSchema, AValue.ToString());
                        break;

                    case TGSPDataType.dtBlob:
                        if (AValue as byte[] != null)
                        {
                            SetBlobVal(AFieldSchema, (byte[])AValue);
                        }
                        else
                        {
                            SetBlobVal(AFieldSchema, (string)AValue);
                        }
                        break;

                    default:
                        BRITETIXDebug.Assert(false, "");
                        break;
                }
            }
        }

        /// <summary>
        /// Parameter substitution in the expression is done by TGSPParamTransfer with this record
        /// as context.
        /// </summary>
        public string TransParam(string AExpr)
        {
            string result = TGSPParamTransfer.Execute(this, AExpr);
            return result;
        }

        /// <summary>
        /// An empty expression marks the field data-null, which for an expression field leaves the
        /// null flag alone; then the text is stored.
        /// </summary>
        public void SetExpressionVal(TGSPFieldSchema AFieldSchema, string AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.FieldKind == TGSPFieldKind.fkExpr, "");
            SetDataIsNullVal(AFieldSchema, string.IsNullOrEmpty(AValue));
            (FFieldsData[(int)AFieldSchema.Index] as IGSPExprFieldDataRec).Expr = AValue;
        }

        public void SetExtStatusVal(TGSPFieldSchema AFieldSchema, bool AValue)
        {
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            if (AValue)
            {
                FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsExtStatus);
            }
            else
            {
                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsExtStatus);
            }
        }

        /// <summary>
        /// Only the integer base type is accepted, so Int64 fields raise 7005; an invalid field
        /// raises 7010. A null field, and a filled field whose data is marked null, both read 0;
        /// otherwise the value is read through its string form.
        /// </summary>
        public int GetIntegerVal(TGSPFieldSchema AFieldSchema)
        {
            if (AFieldSchema.BaseDataType != TGSPBaseDataType.bdtInteger)
            {
                BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", Fields(AFieldSchema.Index), 7005, null);
            }

            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            int result = 0;
            if (FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            else if (!FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsNull))
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtLongInt:
                    case TGSPDataType.dtShortInt:
                    case TGSPDataType.dtByte:
                    case TGSPDataType.dtSmallInt:
                    case TGSPDataType.dtWord:
                        result = (!FieldDataRec.ContainsStatus(TGSPFieldDataStatus.fdsDataIsNull)) ? int.Parse(
                            FieldDataRec.Value.ToString()) : 0;
                        return result;
                }
                BRITETIXDebug.Assert(false, "");
            }
            return result;
        }

        /// <summary>
        /// Accepts integer and Int64 fields and widens the smaller integer types; null returns 0.
        /// </summary>
        public long GetInt64Val(TGSPFieldSchema AFieldSchema)
        {
            if ((AFieldSchema.BaseDataType != TGSPBaseDataType.bdtInt64) && (AFieldSchema.BaseDataType != TGSPBaseDataType.bdtInteger))
            {
                BRITETIXException.BRITETIXFieldError("当前数据类型不允许该操作", Fields(AFieldSchema.Index), 7005, null);
            }
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            long result = 0;
            if (FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsInvalid))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段名[{0}]对应的字段值非法", AFieldSchema.FieldName), 7010);
            }
            else if (!FFieldsData[(int)AFieldSchema.Index].ContainsStatus(TGSPFieldDataStatus.fdsNull))
            {
                switch (AFieldSchema.DataType)
                {
                    case TGSPDataType.dtLongInt:
                        result = (FieldDataRec as TGSPFieldDataRec_LongInt).Value;
                        return result;

                    case TGSPDataType.dtByte:
                        result = (FieldDataRec as TGSPFieldDataRec_Byte).Value;
                        return result;

                    case TGSPDataType.dtWord:
                        result = (FieldDataRec as TGSPFieldDataRec_Word).Value;
                        return result;

                    case TGSPDataType.dtShortInt:
                        result = (FieldDataRec as TGSPFieldDataRec_ShortInt).Value;
                        return result;

                    case TGSPDataType.dtSmallInt:
                        result = (FieldDataRec as TGSPFieldDataRec_SmallInt).Value;
                        return result;

                    case TGSPDataType.dtInt64:
                        result = (FieldDataRec as TGSPFieldDataRec_Int64).Value;
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the invalid flag without throwing, unlike GetNullVal, so it can be used to test a
        /// field before reading it.
        /// </summary>
        public bool GetInvalidVal(TGSPFieldSchema AFieldSchema)
        {
            bool result = BRITETIXHelper.DataStatusContains(FFieldsData[(int)AFieldSchema.Index].Status, TGSPFieldDataStatus.fdsInvalid);
            return result;
        }

        /// <summary>
        /// Checks the value against the data type's range with the helper and raises through
        /// RaiseSetValException when it does not fit, before touching the null flag; then stores
        /// the value narrowed to the field's storage type.
        /// </summary>
        public void SetIntegerVal(TGSPFieldSchema AFieldSchema, int AValue)
        {
            string errMsg;
            int errCode;
            BRITETIXDebug.Assert(
                ((TGSPBaseDataType.bdtInteger == AFieldSchema.BaseDataType) || 
                (TGSPBaseDataType.bdtInt64 == AFieldSchema.BaseDataType)), "");
            if (!BRITETIXModelUtils.DoCheckIntRange(AFieldSchema.DataType, AValue, out errMsg, out errCode))
            {
                RaiseSetValException(AFieldSchema, errMsg, errCode, null);
            }
            SetNullVal(AFieldSchema, false);
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            switch (AFieldSchema.DataType)
            {
                case TGSPDataType.dtLongInt:
                    FieldDataRec.Value = AValue;
                    break;

                case TGSPDataType.dtByte:
                    FieldDataRec.Value = (byte)AValue;
                    break;

                case TGSPDataType.dtWord:
                    FieldDataRec.Value = (ushort)AValue;
                    break;

                case TGSPDataType.dtShortInt:
                    FieldDataRec.Value = (sbyte)AValue;
                    break;

                case TGSPDataType.dtSmallInt:
                    FieldDataRec.Value = (short)AValue;
                    break;

                case TGSPDataType.dtInt64:
                    FieldDataRec.Value = AValue;
                    break;

                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
        }

        public void SetInt64Val(TGSPFieldSchema AFieldSchema, long AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.BaseDataType == TGSPBaseDataType.bdtInt64, "");
            SetNullVal(AFieldSchema, false);
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            FieldDataRec.Value = AValue;
        }

        /// <summary>
        /// Only the invalid flag changes; value and null flags are left untouched.
        /// </summary>
        public void SetInvalidVal(TGSPFieldSchema AFieldSchema, bool AValue)
        {
            TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
            if (AValue)
            {
                FieldDataRec.AddStatus(TGSPFieldDataStatus.fdsInvalid);
            }
            else
            {
                FieldDataRec.RemoveStatus(TGSPFieldDataStatus.fdsInvalid);
            }
        }

        /// <summary>
        /// Like SetStringVal, but StrLength 0 means no limit and there is no 255-byte cap.
        /// </summary>
        public void SetTextVal(TGSPFieldSchema AFieldSchema, string AValue)
        {
            BRITETIXDebug.Assert(AFieldSchema.DataType == TGSPDataType.dtText, "");
            string TempValue = BRITETIXModelUtils.DoTrimString(AFieldSchema, AValue);
            if ((AFieldSchema.StrLength != 0) && (TempValue.Length > AFieldSchema.StrLength))
            {
                RaiseSetValException(AFieldSchema, string.Format("字符串长度超出定义值[{0}]", AFieldSchema.StrLength), 7006, null);
            }
            if (string.IsNullOrEmpty(TempValue))
            {
                SetNullVal(AFieldSchema, true);
            }
            else
            {
                SetNullVal(AFieldSchema, false);
                TGSPFieldDataRec FieldDataRec = FFieldsData[(int)AFieldSchema.Index];
                FieldDataRec.Value = TempValue;
            }
        }

        internal TGSPTable Owner
        {
            get
            {
                return Table;
            }
        }

        /// <summary>
        /// Overwrites every status flag at once, unlike the Set...Val methods, which change single
        /// flags.
        /// </summary>
        internal void SetFieldStatusVal(TGSPFieldSchema AToFieldSchema, TGSPFieldDataStatus eStatus)
        {
            FFieldsData[(int)AToFieldSchema.Index].Status = eStatus;
        }

        internal TGSPFieldDataRec GetDataObject(int AIndex)
        {
            return FFieldsData[AIndex];
        }

        IGSPTable IGSPRecord.Table
        {
            get
            {
                return Table;
            }
        }

        IGSPTable IGSPRecord.GetAsTable(string AFieldName)
        {
            return GetAsTable(AFieldName);
        }

        /// <summary>
        /// The interface forms cast their arguments to TGSPRecord, so they accept only this
        /// implementation.
        /// </summary>
        void IGSPRecord.Assign(IGSPRecord ASource)
        {
            Assign((TGSPRecord)ASource);
        }

        bool IGSPRecord.IsMasterRecord(IGSPRecord ADetailRecord, string ARefPath)
        {
            return IsMasterRecord((TGSPRecord)ADetailRecord, ARefPath);
        }

        IGSPRecord IGSPRecord.GetMasterRecord(string AMasterPath)
        {
            return GetMasterRecord(AMasterPath);
        }

        IGSPRecord IGSPRecord.GetMasterRecord(byte AForeignKeyFieldIndex)
        {
            return GetMasterRecord(AForeignKeyFieldIndex);
        }

        IGSPRecordList IGSPRecord.GetMasterRecords(string AMasterPath)
        {
            return GetMasterRecords(AMasterPath);
        }

        IGSPRecordList IGSPRecord.GetDetailRecords(string ADetailTableName, string ARefPath, bool ARecur)
        {
            return GetDetailRecords(ADetailTableName, ARefPath, ARecur);
        }

        IGSPTable IGSPRecord.GetAsTableOf(int AFieldIndex)
        {
            return GetAsTableOf(AFieldIndex);
        }

        public IGSPField GetFields(int i)
        {
            return Fields(i);
        }

        int IGSPRecord.FieldCount
        {
            get
            {
                return FFieldCount;
            }
        }

        /// <summary>
        /// Index access goes through Fields, creating the field object on first use.
        /// </summary>
        IGSPField IGSPRecord.this[int AIndex]
        {
            get
            {
                return this.Fields(AIndex);
            }
        }

        public TGSPField this[int AIndex]
        {
            get
            {
                return (TGSPField) this.Fields(AIndex);
            }
        }

        /// <summary>
        /// Name access raises error 22 for unknown names.
        /// </summary>
        public IGSPField this[string AName]
        {
            get
            {
                return this.FieldByName(AName);
            }
        }

        public void SetAsFloat(string AFieldName, double AValue)
        {
            this.FieldByName(AFieldName).AsFloat = AValue;
        }

        /// <summary>
        /// Returns the flag read back after setting it, which is what the field reports after its
        /// own handling.
        /// </summary>
        bool IGSPRecord.SetDataIsNull(string AFieldName, bool AValue)
        {
            this.FieldByName(AFieldName).DataIsNull = AValue;
            return this.FieldByName(AFieldName).DataIsNull;
        }

        public bool GetIsInvalid(string AFieldName)
        {
            return this.FieldByName(AFieldName).IsInvalid;
        }

        public bool GetExtStatus(string AFieldName)
        {
            return this.FieldByName(AFieldName).ExtStatus;
        }

        public void SetExtStatus(string AFieldName, bool AValue)
        {
            this.FieldByName(AFieldName).ExtStatus = AValue;
        }

        public void SetValue(string AFieldName, ref object AValue)
        {
            this.SetValue(AFieldName, AValue);
        }

        public IGSPField GetFieldByName(string AFieldName)
        {
            return this.FieldByName(AFieldName);
        }

        public byte[] GetAsBlob(string AFieldName)
        {
            return this.FieldByName(AFieldName).AsBlob;
        }

        public void SetAsBlob(string AFieldName, byte[] AValue)
        {
            this.FieldByName(AFieldName).AsBlob = AValue;
        }

        /// <summary>
        /// Raises 22 for an unknown name and creates the field object when missing.
        /// </summary>
        public IGSPField FieldByName(string AFieldName)
        {
            int FieldIndex = DoCheckGetFieldIndex(AFieldName);
            if (FieldList[FieldIndex].Field == null)
                CreateField(FieldIndex);
            return this.Fields(FieldIndex);
        }

        public IGSPField Fields(int AIndex)
        {
            return this.FieldObjs(AIndex);
        }

        /// <summary>
        /// Indexes outside the captured field count raise 50. Only the context model's lock is
        /// taken here, while CreateField prefers the model's lock; the field is created on first
        /// access.
        /// </summary>
        public TGSPField FieldObjs(int AIndex)
        {
            if ((AIndex < 0) || (AIndex >= this.FFieldCount))
            {
                BRITETIXException.BRITETIXRecordError("下标访问越界", this, 50);
            }
            ReaderWriterLockObject obj2 = null;
            try
            {
                if ((this.FOwner != null) && (this.FOwner.ContextModel != null))
                {
                    obj2 = this.FOwner.ContextModel.CriticalSection.CreateAcquireReaderOrWriterLocker();
                }
                if (this.FieldList[AIndex].Field == null)
                {
                    CreateField(AIndex);
                }
                return this.FieldList[AIndex].Field;
            }
            finally
            {
                if (obj2 != null)
                {
                    obj2.Dispose();
                }
            }
        }

        public List<TGSPRecordState> RecordState
        {
            get { return this.FRecordState; }
            set { this.FRecordState = value; }
        }

        public List<TGSPFieldRec> FieldList
        {
            get { return this.FFieldList; }
        }

        public List<TGSPFieldDataRec> FieldsData
        {
            get { return this.FFieldsData; }
        }

        /// <summary>
        /// The tag starts as a boxed 0 rather than null.
        /// </summary>
        public object Tag { get; set; } = 0;

        public TGSPTable Table
        {
            get { return this.FOwner; }
        }

        public int RecNo
        {
            get { return this.FRecNo; }
            set { this.FRecNo = value; }
        }

        /// <summary>
        /// The field count is narrowed to byte.
        /// </summary>
        public byte FieldCount
        {
            get { return (byte)this.FFieldCount; }
        }

        public TGSPContext Context
        {
            get
            {
                BRITETIXDebug.Assert(this.FOwner != null, "");
                return this.FOwner.Context;
            }
        }

        /// <summary>
        /// -1 without a primary key; otherwise the key's integer value, 0 while it is null. Setting
        /// it without a key raises 6007, and the value is written through the field proxy, so the
        /// field's own handling runs.
        /// </summary>
        public int ID
        {
            get
            {
                int result;
                if (FOwner.TableSchema.PKSchema == null)
                {
                    result = -1;
                }
                else
                {
                    result = this.GetIntegerVal(this.FOwner.TableSchema.PKSchema);
                }
                return result;
            }
            set
            {
                if (FOwner.TableSchema.PKSchema == null)
                {
                    BRITETIXException.BRITETIXRecordError("当前表没有主键", this, 6007);
                }
                BRITETIXModelUtils.ProxyField(this, FOwner.TableSchema.PKSchema.Index, false).AsInteger = value;

            }
        }

        /// <summary>
        /// A detached record is never read-only; an attached one follows its table.
        /// </summary>
        public bool Readonly
        {
            get
            {
                return (this.FRecNo != -1) && this.FOwner.Readonly;
            }
        }

        /// <summary>
        /// The name-based getters read the data records through the schema, raising 22 for unknown
        /// names; the matching setters go through field objects, whose own handling runs on each
        /// write.
        /// </summary>
        public string GetAsString(string AFieldName)
        {
            return this.GetStringVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void SetAsString(string AFieldName, string value)
        {
            this.FieldByName(AFieldName).AsString = value;
        }

        public string GetAsWideString(string AFieldName)
        {
            return GrandStrUtils.AnsiStrToUniStr(this.GetAsString(AFieldName));
        }

        public void SetAsWideString(string AFieldName, string value)
        {
            // The value is converted with UniStrToAnsiStr before it is stored.
            this.SetAsString(AFieldName, GrandStrUtils.UniStrToAnsiStr(value));
        }

        public int GetAsInteger(string AFieldName)
        {
            return this.GetIntegerVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void SetAsInteger(string AFieldName, int value)
        {
            this.FieldByName(AFieldName).AsInteger = value;
        }

        public long GetAsInt64(string AFieldName)
        {
            return this.GetInt64Val(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void SetAsInt64(string AFieldName, long value)
        {
            this.FieldByName(AFieldName).AsInt64 = value;
        }

        public bool GetAsBoolean(string AFieldName)
        {
            return this.GetBooleanVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void SetAsBoolean(string AFieldName, bool value)
        {
            this.FieldByName(AFieldName).AsBoolean = value;
        }

        public double GetAsFloat(string AFieldName)
        {
            return this.GetFloatVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void AsFloat(string AFieldName, double value)
        {
            this.FieldByName(AFieldName).AsFloat = value;
        }

        public object GetValue(string AFieldName)
        {
            return this.GetVariantVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        /// <summary>
        /// Null-like values are normalised to null before reaching the field.
        /// </summary>
        public void SetValue(string AFieldName, object value)
        {
            object Value = null;
            if (!BRITETIXHelper.VarIsNullEx(value))
            {
                Value = value;
            }
            this.FieldByName(AFieldName).Value = Value;
        }

        public string GetExpression(string AFieldName)
        {
            return this.GetExpressionVal(this.DoCheckGetFieldSchema(AFieldName));
        }

        public void SetExpression(string AFieldName, string value)
        {
            this.FieldByName(AFieldName).Expression = value;
        }

        public TGSPTable GetAsTable(string AFieldName)
        {
            return this.FieldByName(AFieldName).AsTable as TGSPTable;
        }

        public bool GetIsNull(string AFieldName)
        {
            var resp = this.GetNullVal(this.DoCheckGetFieldSchema(AFieldName));
            return resp;
        }

        public void SetIsNull(string AFieldName, bool value)
        {
            this.FieldByName(AFieldName).IsNull = value;
        }

        public bool GetDataIsNull(string AFieldName)
        {
            var resp = this.GetDataIsNullVal(this.DoCheckGetFieldSchema(AFieldName));
            return resp;
        }

        public void SetDataIsNull(string AFieldName, bool value)
        {
            this.FieldByName(AFieldName).DataIsNull = value;
        }

        public bool IsInvalid(string AFieldName)
        {
            var resp = this.GetInvalidVal(this.DoCheckGetFieldSchema(AFieldName));
            return resp;
        }

        /// <summary>
        /// Reads the extension flag directly from the status flags, without the invalid check.
        /// </summary>
        public bool ExtStatus(string AFieldName)
        {
            var resp = (this.GetFieldStatusVal(this.DoCheckGetFieldSchema(AFieldName)) & TGSPFieldDataStatus.fdsExtStatus) == TGSPFieldDataStatus.fdsExtStatus;
            return resp;
        }

        public void ExtStatus(string AFieldName, bool value)
        {
            this.SetExtStatusVal(this.DoCheckGetFieldSchema(AFieldName), value);
        }

        internal List<TGSPRecordRule> Rules 
        {
            get { return FRules; } 
        }
    }
}
