/*
 * Registers expression functions that query BRITETIX data: null and extended status of fields,
 * whether detail, child or sibling records exist, lookups that go from model to database to table
 * to record to field, and table and record properties. Each class pairs MatchParam, which returns
 * dmtExact only for the parameter counts and types it accepts and dmtNone otherwise, with
 * DoExecute, which reads AParams and writes AResult. Name gives the call name and ResultDataType
 * the type code of what DoExecute writes. A first parameter arrives either as an interface (a
 * field, record, table or model) or as a provider pointer for the gd*Provider types; the pointer
 * is cast to TGSPProvider, and most functions use it only when it is a field. The two abstract
 * bases, TGEPTableParamFunc and TGEPRecordParamFunc, turn the first parameter into a table or
 * record, set a null result if that fails, and otherwise pass the object to the DoSetResult of
 * their subclasses.
 */
using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core {

    // ---------- DataIsNull函数 ----------
    // 调用格式: DataIsNull(AField[or IntExpr])
    /// <summary>
    /// 返回一个字段是否为空
    /// </summary>
    public class TGEPDataIsNullFunc : TGSPFunc {
        /// <summary>
        /// A field parameter reports the field's own DataIsNull. A provider parameter is handled by
        /// the branches below: a null pointer counts as null, a field provider reports its
        /// DataIsNull, and any other provider reports its generic IsNull.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // BRITETIX_FIELD is the only accepted type that carries an interface; every other type
            // that MatchParam admits is one of the provider types, so the else branch can treat
            // the value as a provider pointer.
            if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                AResult.AsBoolean = ((IGSPField)AParams[0].AsInterface).DataIsNull;
            } else {
                TGSPProvider vProvider = (TGSPProvider)AParams[0].AsPointer;
                // A missing provider is reported as null (true) rather than raising an error.
                if ( vProvider == null  ) {
                    AResult.AsBoolean = true;
                } else if ( vProvider.ProviderType == TGSPProviderType.ptField ) {
                    AResult.AsBoolean = ((TGSPField) vProvider).DataIsNull;
                } else {
                    AResult.AsBoolean = vProvider.IsNull;
                }
            }
        }

        /// <summary>
        /// Accepts exactly one parameter, which must be a field or one of the five provider types.
        /// Plain literal types such as dtInteger are not listed, so a constant argument does not
        /// match.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 1) && ((AParams[0].DataType == TGSPDataTypes.gdIntegerProvider) || (AParams[0].DataType == TGSPDataTypes.gdFloatProvider) || (AParams[0].DataType == TGSPDataTypes.gdInt64Provider)
                || (AParams[0].DataType == TGSPDataTypes.gdBooleanProvider) || (AParams[0].DataType == TGSPDataTypes.gdStringProvider) || (AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD)) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "DataIsNull";
                return Result;
            }
        }

        /// <summary>
        /// Boolean result code, matching the AsBoolean write in DoExecute.
        /// </summary>
        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // ---------- ExtStatus函数 ----------
    // 调用格式: ExtStatus(AField[or IntExpr])
    public class TGEPExtStatusFunc : TGSPFunc {
        /// <summary>
        /// Same dispatch as DataIsNull, but a field parameter is read through Data.AsInterface. A
        /// null or non-field provider gives false, where DataIsNull would report true or the
        /// provider's IsNull.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                AResult.AsBoolean = ((IGSPField)AParams[0].Data.AsInterface).ExtStatus;
            } else {
                TGSPProvider vProvider = (TGSPProvider)AParams[0].AsPointer;
                // The null check comes first, so ProviderType is never read on a null pointer.
                if ( vProvider != null && vProvider.ProviderType == TGSPProviderType.ptField )
                    AResult.AsBoolean = ((TGSPField)vProvider).ExtStatus;
                else
                    AResult.AsBoolean = false;
            }
        }

        /// <summary>
        /// Accepts the same single parameter as DataIsNull: a field or any of the five provider
        /// types.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 1) && ((AParams[0].DataType == TGSPDataTypes.gdIntegerProvider) || (AParams[0].DataType == TGSPDataTypes.gdFloatProvider) || (AParams[0].DataType == TGSPDataTypes.gdInt64Provider)
                || (AParams[0].DataType == TGSPDataTypes.gdBooleanProvider) || (AParams[0].DataType == TGSPDataTypes.gdStringProvider) || (AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD)) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "ExtStatus";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // 调用格式: HasDetailRecord(FieldOrIntOrRecord[, ExpressStr])
    public class TGEPHasDetailRecordFunc : TGSPFunc {
        /// <summary>
        /// Turns the first parameter into its record: a record is used directly, and a field or
        /// field provider gives its Owner. The check then either goes to the record's own
        /// HasDetailRecord(bool), or resolves a target table and searches that table's foreign-key
        /// indexes for an entry that holds this record's ID.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            // Starts as false, so every early return below leaves false as the answer.
            AResult.AsBoolean = false;
            TGSPProvider vProvider;
            TGSPRecord vRecord;
            if ( AParams[0].DataType == TGSPDataTypes.gdRecord ) {
                // The value is cast to TGSPRecord, viewed as IGSPRecord, and mapped back through
                // ModelIntf2Obj.ImplObjOf to get the TGSPRecord that the rest of the method uses.
                vRecord = ModelIntf2Obj.ImplObjOf((IGSPRecord)(TGSPRecord)AParams[0].AsInterface);
            } else if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                IGSPField vField = (IGSPField)AParams[0].AsInterface;
                if (vField == null)
                    vRecord = null;
                else
                    vRecord = ModelIntf2Obj.ImplObjOf(vField).Owner;
            } else {
                vProvider = (TGSPProvider)AParams[0].AsPointer;
                // A null pointer or a non-field provider has no record, so the result stays false.
                if ( vProvider == null || vProvider.ProviderType != TGSPProviderType.ptField )
                    return;
                vRecord = ((TGSPField)vProvider).Owner;
            }
            // Covers a null field interface and a field with no Owner; both mean no detail
            // records.
            if ( vRecord == null )
                return;

            // A boolean second argument takes priority: the record's own HasDetailRecord answers
            // with that flag, and no table lookup or index search is done.
            if ( (AParamCount == 2) && (AParams[1].DataType == TGEPDataType.dtBoolean || AParams[1].DataType == TGSPDataTypes.gdBooleanProvider) ) {
                AResult.AsBoolean = vRecord.HasDetailRecord(AParams[1].AsBoolean);
                return;
            }

            String vSQLStr;
            // The string argument is trimmed before it goes to QueryTable. With a single
            // parameter, QueryTable receives an empty string instead.
            if ( AParamCount == 2 )
                vSQLStr = AParams[1].AsString.Trim();
            else
                vSQLStr = "";
            TGSPTable vTable = vRecord.Table;
            TGSPTable vTarget = vTable.QueryTable(vSQLStr);
            // When QueryTable resolves no table, there is nothing to search and the result stays
            // false.
            if ( vTarget == null )
                return;
            // The target must be the record's own table or a table whose schema lists this one as
            // a direct master. For any other table the search is skipped and the result stays
            // false.
            if ( (vTable != vTarget) && (!vTarget.TableSchema.IsDirectMasterTable(vTable.TableSchema.FullName)) )
                return;

            // Each foreign key in the target whose master schema is the source table's schema is
            // checked, using the index named by that key and keyed by the source record's ID.
            // Example: for ID 12, if the target has two such keys and the first index holds no
            // entry for 12 but the second does, the result becomes true and the loop stops.
            int vID = vRecord.ID;
            for ( int i = 0; i < vTarget.TableSchema.ForeignKeyFields.Count; i++ ) {
                if ( vTarget.TableSchema.ForeignKeyFields[i].MasterTableSchema == vTable.TableSchema ) {
                    TGSPForeignKeyFieldSchema vFKSchema = vTarget.TableSchema.ForeignKeyFields[i];
                    TGSPIndexFile vIndexFile = vTarget.IndexFiles.Find(vFKSchema.Index);
                    // A matching foreign key is expected to have its index loaded in the target;
                    // the assert flags a missing index before FindRecord is called on it.
                    BRITETIXDebug.Assert(vIndexFile != null, "");
                    TGSPRecord vNode = vIndexFile.FindRecord(vID);
                    if ( vNode != null ) {
                        AResult.AsBoolean = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Needs one or two parameters. The first must be a record, a field or one of the five
        /// provider types. A single parameter matches at once; a second one must be a string or
        /// boolean, either literal or provider, which is what the two branches of DoExecute handle.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            if ( (AParamCount != 1) && (AParamCount != 2) )
                return Result;
            if ( (AParams[0].DataType != TGSPDataTypes.gdIntegerProvider) && (AParams[0].DataType != TGSPDataTypes.gdFloatProvider)
              && (AParams[0].DataType != TGSPDataTypes.gdInt64Provider) && (AParams[0].DataType != TGSPDataTypes.gdBooleanProvider)
              && (AParams[0].DataType != TGSPDataTypes.gdStringProvider) && (AParams[0].DataType != TGSPDataTypes.gdRecord) && (AParams[0].DataType != TGSPDataTypes.BRITETIX_FIELD) )
                return Result;
            if ( AParamCount == 1 ) {
                Result = TGEPDataMatchType.dmtExact;
                return Result;
            }
            if ( (AParams[1].DataType == TGEPDataType.dtString) || (AParams[1].DataType == TGSPDataTypes.gdStringProvider)
                || (AParams[1].DataType == TGEPDataType.dtBoolean) || (AParams[1].DataType == TGSPDataTypes.gdBooleanProvider) )
                Result = TGEPDataMatchType.dmtExact;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "HasDetailRecord";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // 调用格式: HasChildRecord(FieldOrIntOrRecord[, FieldName])
    public class TGEPHasChildRecordFunc : TGSPFunc {
        /// <summary>
        /// Turns the first parameter into a foreign-key field whose master is its own table, a
        /// parent link inside one table. It then looks up the owner record's ID in that field's
        /// index: any entry means some record names this one as its parent.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsBoolean = false;
            TGSPProvider vProvider;
            TGSPField vTargetField;
            TGSPRecord vTargetRecord;
            // A record parameter takes its field from the schema's parent keys. With one parameter
            // this is the first ParentKeyFields entry; with two, the field named by the second. A
            // table without parent keys yields false even when a name is given.
            if ( AParams[0].DataType == TGSPDataTypes.gdRecord ) {
                vTargetRecord = ModelIntf2Obj.ImplObjOf((IGSPRecord)(TGSPRecord)AParams[0].Data.AsInterface);
                if ( vTargetRecord == null )
                    return;
                if ( vTargetRecord.Table.TableSchema.ParentKeyFields.Count == 0 )
                    return;
                IGSPField vField;
                if ( AParamCount == 1 )
                    vField = vTargetRecord.Fields(vTargetRecord.Table.TableSchema.ParentKeyFields[0].Index);
                else
                    vField = vTargetRecord.FindField(AParams[1].Data.AsString);
                // FindField can find nothing for an unknown name; the resulting null is caught by
                // the check below.
                vTargetField = ModelIntf2Obj.ImplObjOf(vField);
            } else if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                vTargetField = ModelIntf2Obj.ImplObjOf((IGSPField)AParams[0].Data.AsInterface);
            } else {
                vProvider = (TGSPProvider)AParams[0].AsPointer;
                if ( vProvider == null || vProvider.ProviderType != TGSPProviderType.ptField )
                    return;
                vTargetField = (TGSPField)vProvider;
            }

            if ( vTargetField == null )
                return;
            if ( vTargetField.FieldKind != TGSPFieldKind.fkForeignKey )
                return;
            if ( ((TGSPForeignKeyFieldSchema)vTargetField.FieldSchema).MasterTableSchema != vTargetField.FieldSchema.TableSchema )
                return;

            // The search key is the owner's ID, not the field's value, because children are
            // records whose parent field holds this record's ID.
            int vID = vTargetField.Owner.ID;
            TGSPIndexFile vIndexFile = vTargetField.Table.IndexFiles.Find(vTargetField.Index);
            BRITETIXDebug.Assert(vIndexFile != null, "");
            // IntFind looks up the integer ID directly in the index; a null node means no record
            // uses that ID as its parent.
            TGSPIndexRecordNode vNode = vIndexFile.IntFind(vID);
            if ( vNode != null )
                AResult.AsBoolean = true;
        }

        /// <summary>
        /// One parameter may be an integer provider, a field or a record; two parameters must be a
        /// record and a string field name. Unlike HasDetailRecord, float, Int64, boolean and string
        /// providers do not match.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType vResult;
            if ( (AParamCount == 1 && (AParams[0].DataType == TGSPDataTypes.gdIntegerProvider || AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD
                    || AParams[0].DataType == TGSPDataTypes.gdRecord))
                 || (AParamCount == 2 && (AParams[0].DataType == TGSPDataTypes.gdRecord) && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider)) )
                vResult = TGEPDataMatchType.dmtExact;
            else
                vResult = TGEPDataMatchType.dmtNone;
            return vResult;
        }

        public override string Name {
            get {
                const string vResult = "HasChildRecord";
                return vResult;
            }
        }

        public override byte ResultDataType {
            get {
                const byte vResult = TGEPDataType.dtBoolean;
                return (byte)vResult;
            }
        }
    }

    // 调用格式: HasBrotherRecord(FieldOrIntOrRecord[, FieldName])
    public class TGEPHasBrotherRecordFunc : TGSPFunc {
        /// <summary>
        /// Uses the same steps as HasChildRecord to find a foreign-key field that refers to its own
        /// table. It then searches that field's index by the field's own value, this record's
        /// parent ID, and counts how many records share it. Example: value 7 with RecordCount 3
        /// gives true; a RecordCount of 1 is only this record, so false.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            AResult.AsBoolean = false;
            TGSPProvider vProvider;
            TGSPField vTargetField;
            TGSPRecord vTargetRecord;
            if ( AParams[0].DataType == TGSPDataTypes.gdRecord ) {
                vTargetRecord = ModelIntf2Obj.ImplObjOf((IGSPRecord)(TGSPRecord)AParams[0].Data.AsInterface);
                if ( vTargetRecord == null )
                    return;
                if ( vTargetRecord.Table.TableSchema.ParentKeyFields.Count == 0 )
                    return;
                IGSPField vField;
                if ( AParamCount == 1 )
                    vField = vTargetRecord.Fields(vTargetRecord.Table.TableSchema.ParentKeyFields[0].Index);
                else
                    vField = vTargetRecord.FindField(AParams[1].Data.AsString);
                vTargetField = ModelIntf2Obj.ImplObjOf(vField);
            } else if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                vTargetField = ModelIntf2Obj.ImplObjOf((IGSPField)AParams[0].Data.AsInterface);
            } else {
                vProvider = (TGSPProvider)AParams[0].AsPointer;
                if ( vProvider == null || vProvider.ProviderType != TGSPProviderType.ptField )
                    return;
                vTargetField = (TGSPField)vProvider;
            }

            if ( vTargetField == null )
                return;
            if ( vTargetField.FieldKind != TGSPFieldKind.fkForeignKey )
                return;
            if ( ((TGSPForeignKeyFieldSchema)vTargetField.FieldSchema).MasterTableSchema != vTargetField.FieldSchema.TableSchema )
                return;

            TGSPIndexFile vIndexFile = vTargetField.Table.IndexFiles.Find(vTargetField.Index);
            BRITETIXDebug.Assert(vIndexFile != null, "");
            // VarFind works from the field's Value rather than an integer ID. The record itself is
            // indexed under that value, so a node is asserted to exist before RecordCount is read.
            TGSPIndexRecordNode vNode = vIndexFile.VarFind(vTargetField.Value) as TGSPIndexRecordNode;
            BRITETIXDebug.Assert(vNode != null, "");
            if ( vNode.RecordCount > 1 )
                AResult.AsBoolean = true;
        }

        /// <summary>
        /// Accepts the same parameters as HasChildRecord: one integer provider, field or record, or
        /// a record followed by a string field name.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType vResult;
            if ( (AParamCount == 1 && (AParams[0].DataType == TGSPDataTypes.gdIntegerProvider || AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD
                    || AParams[0].DataType == TGSPDataTypes.gdRecord))
                 || (AParamCount == 2 && (AParams[0].DataType == TGSPDataTypes.gdRecord) && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider)) )
                vResult = TGEPDataMatchType.dmtExact;
            else
                vResult = TGEPDataMatchType.dmtNone;

            return vResult;
        }

        public override string Name {
            get {
                const string vResult = "HasBrotherRecord";
                return vResult;
            }
        }

        public override byte ResultDataType {
            get {
                const byte vResult = TGEPDataType.dtBoolean;
                return (byte)vResult;
            }
        }
    }

    // 调用格式: EvalExpr(RecordOrTable, ExpressionString)
    public class TGEPEvalExprFunc : TGSPFunc {
        /// <summary>
        /// The first parameter is checked at run time: a TGSPRecord evaluates the expression on
        /// itself, and anything else is cast to TGSPTable. MatchParam admits only records and
        /// tables, so no third case reaches this code.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            base.DoExecute(AParamCount, AParams, AResult);
            Object vTarget = AParams[0].Data.AsInterface;
            if ( vTarget is TGSPRecord )
                AResult.AsInterface = ((TGSPRecord)vTarget).EvalExpr(AParams[1].AsString);
            else
                AResult.AsInterface = ((TGSPTable)vTarget).EvalExpr(AParams[1].AsString);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 2) && ((AParams[0].DataType == TGSPDataTypes.gdRecord) || (AParams[0].DataType == TGSPDataTypes.gdTable))
                && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "EvalExpr";
                return Result;
            }
        }

        /// <summary>
        /// The result is gdDataIntf because DoExecute stores whatever interface EvalExpr returns.
        /// </summary>
        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.gdDataIntf;
                return (byte)Result;
            }
        }
    }

    // 调用格式: FindDatabase(Model, Name)
    public class TGEPFindDatabaseFunc : TGSPFunc {
        /// <summary>
        /// Casts the model and passes the name to its Find. MatchParam has already ensured that the
        /// arguments are a model and a string.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            AResult.AsInterface = ((TGSPModel)AParams[0].Data.AsInterface).Find(AParams[1].Data.AsString);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 2) && (AParams[0].DataType == TGSPDataTypes.gdModel)
                && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "FindDatabase";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.gdDB;
                return (byte)Result;
            }
        }
    }

    // 调用格式: FindTable(DatabaseOrModel, Name)
    public class TGEPFindTableFunc : TGSPFunc {
        /// <summary>
        /// A model is searched with FindTable, giving an empty string as the first argument and the
        /// name as the second; a database is searched through its Tables.Find by name alone.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            String vName = AParams[1].Data.AsString;
            if ( AParams[0].DataType == TGSPDataTypes.gdModel )
                AResult.AsInterface = ((TGSPModel)AParams[0].Data.AsInterface).FindTable("", vName);
            else
                AResult.AsInterface = ((TGSPDatabase)AParams[0].Data.AsInterface).Tables.Find(vName);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 2) && (AParams[0].DataType == TGSPDataTypes.gdModel || AParams[0].DataType == TGSPDataTypes.gdDB)
                && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "FindTable";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.gdTable;
                return (byte)Result;
            }
        }
    }

    // 调用格式: FindRecord(Table , ID)
    public class TGEPFindRecordFunc : TGSPFunc {
        /// <summary>
        /// Looks the record up by the integer ID from the second argument with the table's
        /// FindByID.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            AResult.AsInterface = ((TGSPTable)AParams[0].Data.AsInterface).FindByID(AParams[1].Data.AsInteger);
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 2) && (AParams[0].DataType == TGSPDataTypes.gdTable)
                && (AParams[1].DataType == TGEPDataType.dtInteger || AParams[1].DataType == TGSPDataTypes.gdIntegerProvider) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "FindRecord";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.gdRecord;
                return (byte)Result;
            }
        }
    }

    // 调用格式: FindField(Record, Name / OrderIndex)
    public class TGEPFindFieldFunc : TGSPFunc {
        /// <summary>
        /// The type of the second argument picks the lookup: a string finds the field by name, and
        /// an integer goes to the record's indexer by position.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            if ( AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider )
                AResult.AsInterface = ((TGSPRecord)AParams[0].Data.AsInterface).FindField(AParams[1].Data.AsString);
            else
                AResult.AsInterface = ((TGSPRecord)AParams[0].Data.AsInterface)[AParams[1].Data.AsInteger];
        }

        /// <summary>
        /// Two parameters only: a record, then a string name or an integer position, each either
        /// literal or provider.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 2) && (AParams[0].DataType == TGSPDataTypes.gdRecord)
                && (AParams[1].DataType == TGEPDataType.dtString || AParams[1].DataType == TGSPDataTypes.gdStringProvider || AParams[1].DataType == TGEPDataType.dtInteger || AParams[1].DataType == TGSPDataTypes.gdIntegerProvider) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "FindField";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.BRITETIX_FIELD;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetTableName(RecordOrFieldOrTable)
    public abstract class TGEPTableParamFunc : TGSPFunc {
        /// <summary>
        /// Subclass hook, called only with a non-null table; it writes the function's value to
        /// AResult.
        /// </summary>
        protected abstract void DoSetResult(TGSPTable ATable, IGEPData AResult);

        /// <summary>
        /// A table is used directly, a record gives its Table, a field gives Owner.Table through an
        /// as cast, and a field provider gives its owner's Table. A null parameter or a non-field
        /// provider leaves the table null.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            TGSPTable vTable;
            if ( AParams[0].DataType == TGSPDataTypes.gdTable )
                vTable = (TGSPTable)AParams[0].Data.AsInterface;
            else if ( AParams[0].DataType == TGSPDataTypes.gdRecord ) {
                TGSPRecord vRecord = (TGSPRecord) AParams[0].Data.AsInterface;
                if(vRecord == null)
                    vTable = null;
                else
                    vTable = vRecord.Table;
            } else if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                IGSPField vField = (IGSPField) AParams[0].Data.AsInterface;
                if (vField == null)
                    vTable = null;
                else
                    vTable = vField.Owner.Table as TGSPTable;
            } else {
                TGSPProvider vProvider = (TGSPProvider)AParams[0].AsPointer;
                if ( vProvider == null || vProvider.ProviderType != TGSPProviderType.ptField )
                    vTable = null;
                else
                    vTable = ((TGSPField)vProvider).Owner.Table;
            }
            // When no table was found the result is marked null and DoSetResult is skipped, so
            // subclasses never see a null table.
            if ( vTable == null ) {
                AResult.IsNull = true;
                return;
            }
            DoSetResult(vTable, AResult);
        }

        /// <summary>
        /// Exactly one parameter, which may be a table, record, field or any of the five provider
        /// types.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 1) && ((AParams[0].DataType == TGSPDataTypes.gdTable) || (AParams[0].DataType == TGSPDataTypes.gdRecord)
                || (AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD) || (AParams[0].DataType == TGSPDataTypes.gdIntegerProvider)
                || (AParams[0].DataType == TGSPDataTypes.gdFloatProvider) || (AParams[0].DataType == TGSPDataTypes.gdInt64Provider)
                || (AParams[0].DataType == TGSPDataTypes.gdBooleanProvider) || (AParams[0].DataType == TGSPDataTypes.gdStringProvider)) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }
    }

    // 调用格式: GetTableName(RecordOrFieldOrTable)
    public class TGEPGetTableNameFunc : TGEPTableParamFunc {
        protected override void DoSetResult(TGSPTable ATable, IGEPData AResult) {
            // Writes the table's FullName as a string.
            AResult.AsString = ATable.FullName;
        }

        public override string Name {
            get {
                const string Result = "GetTableName";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtString;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecordCount(RecordOrFieldOrTable)
    public class TGEPGetRecordCountFunc : TGEPTableParamFunc {
        protected override void DoSetResult(TGSPTable ATable, IGEPData AResult) {
            // Writes the table's RecordCount as an integer.
            AResult.AsInteger = ATable.RecordCount;
        }

        public override string Name {
            get {
                const string Result = "GetRecordCount";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetTableTag(RecordOrFieldOrTable)
    public class TGEPGetTableTagFunc : TGEPTableParamFunc {
        protected override void DoSetResult(TGSPTable ATable, IGEPData AResult) {
            // Tag is cast to int to fit the integer result type.
            AResult.AsInteger = (int)ATable.Tag;
        }

        public override string Name {
            get {
                const string Result = "GetTableTag";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetPrimaryKeyName(RecordOrFieldOrTable)
    public class TGEPGetPrimaryKeyNameFunc : TGEPTableParamFunc {
        protected override void DoSetResult(TGSPTable ATable, IGEPData AResult) {
            // Reads the primary key name from the table's schema, not from a record.
            AResult.AsString = ATable.TableSchema.PrimaryKey;
        }

        public override string Name {
            get {
                const string Result = "GetPrimaryKeyName";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtString;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecord(FieldOrRecord)
    public abstract class TGEPRecordParamFunc : TGSPFunc {
        /// <summary>
        /// Subclass hook, called only with a non-null record.
        /// </summary>
        protected abstract void DoSetResult(TGSPRecord ARecord, IGEPData AResult);

        /// <summary>
        /// Turns the first parameter into a record: a record is used directly, a field gives its
        /// Owner through an as cast, and a field provider gives its Owner. Tables are not accepted
        /// here, since a table has no single record.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            TGSPRecord vRecord;
            if ( AParams[0].DataType == TGSPDataTypes.gdRecord )
                vRecord = (TGSPRecord)AParams[0].Data.AsInterface;
            else if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                IGSPField vField = (IGSPField)AParams[0].AsInterface;
                if  (vField == null)
                    vRecord = null;
                else
                    vRecord =  vField.Owner as TGSPRecord;
            } else {
                TGSPProvider vProvider = (TGSPProvider)AParams[0].AsPointer;
                if ( vProvider == null || vProvider.ProviderType != TGSPProviderType.ptField )
                    vRecord = null;
                else
                    vRecord = ((TGSPField)vProvider).Owner;
            }
            // When no record was found the result is marked null and DoSetResult is not called.
            if ( vRecord == null ) {
                AResult.IsNull = true;
                return;
            }
            DoSetResult(vRecord, AResult);
        }

        /// <summary>
        /// Exactly one parameter: a record, a field or any of the five provider types.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 1) && ((AParams[0].DataType == TGSPDataTypes.gdRecord) || (AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD) || (AParams[0].DataType == TGSPDataTypes.gdIntegerProvider)
                || (AParams[0].DataType == TGSPDataTypes.gdFloatProvider) || (AParams[0].DataType == TGSPDataTypes.gdInt64Provider) || (AParams[0].DataType == TGSPDataTypes.gdBooleanProvider)
                || (AParams[0].DataType == TGSPDataTypes.gdStringProvider)) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }
    }

    // 调用格式: CanDelete(FieldOrRecord)
    public class TGEPCanDeleteFunc : TGEPRecordParamFunc {
        /// <summary>
        /// Runs CheckCanDelete, which fills the cascade list. If it returns normally, rsDeleted is
        /// cleared from every record in the list and the result becomes true. If it throws, the
        /// empty catch keeps the false set at the start, so any failure means the record cannot be
        /// deleted.
        /// </summary>
        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            AResult.AsBoolean = false;
            TGSPRecordList vCascadeRecords;

            TGSPRecord vRecord = ModelIntf2Obj.ImplObjOf((IGSPRecord)ARecord);
            vCascadeRecords = new TGSPRecordList();
            try {
                vRecord.CheckCanDelete(vCascadeRecords);
                // Clearing rsDeleted on the cascade records leaves them without the deleted state
                // after this check.
                foreach ( TGSPRecord vCRecord in vCascadeRecords )
                    vCRecord.RecordState.Remove(TGSPRecordState.rsDeleted);
                AResult.AsBoolean = true;
            } catch {
            }
        }

        public override string Name {
            get {
                const string Result = "CanDelete";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecordID(FieldOrRecord)
    public class TGEPGetRecordIDFunc : TGEPRecordParamFunc {
        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // Writes the record's ID, the same value that FindRecord accepts.
            AResult.AsInteger = ARecord.ID;
        }

        public override string Name {
            get {
                const string Result = "GetRecordID";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecordTag(FieldOrRecord)
    public class TGEPGetRecordTagFunc : TGEPRecordParamFunc {
        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // Tag is cast to int for the integer result.
            AResult.AsInteger = (int)ARecord.Tag;
        }

        public override string Name {
            get {
                const string Result = "GetRecordTag";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecno(FieldOrRecord)
    public class TGEPGetRecnoFunc : TGEPRecordParamFunc {
        public override string Name {
            get {
                const string Result = "GetRecno";
                return Result;
            }
        }

        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // Writes the record's RecNo as an integer.
            AResult.AsInteger = ARecord.RecNo;
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: RecordIsLeaf(FieldOrRecord)
    public class TGEPRecordIsLeafFunc : TGEPRecordParamFunc {
        public override string Name {
            get {
                const string Result = "RecordIsLeaf";
                return Result;
            }
        }

        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // IsLeaf is called with an empty string argument.
            AResult.AsBoolean = ARecord.IsLeaf("");
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // 调用格式: RecordIsRoot(FieldOrRecord)
    public class TGEPRecordIsRootFunc : TGEPRecordParamFunc {
        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // IsRoot is called with an empty string argument, as IsLeaf is above.
            AResult.AsBoolean = ARecord.IsRoot("");
        }

        public override string Name {
            get {
                const string Result = "RecordIsRoot";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtBoolean;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecordLevel(FieldOrRecord)
    public class TGEPGetRecordLevelFunc : TGEPRecordParamFunc {
        protected override void DoSetResult(TGSPRecord ARecord, IGEPData AResult) {
            // Level is called with an empty string and its value is written as the integer result.
            AResult.AsInteger = ARecord.Level("");
        }

        public override string Name {
            get {
                const string Result = "GetRecordLevel";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGEPDataType.dtInteger;
                return (byte)Result;
            }
        }
    }

    // 调用格式: GetRecord(FieldOrRecord)
    public class TGEPGetRecordFunc : TGSPFunc {
        /// <summary>
        /// Goes from a field to its owning record. A field interface gives Owner, and a field
        /// provider gives its Owner. A null field, a null pointer or a non-field provider gives a
        /// null result. Record parameters are not accepted here, unlike in TGEPRecordParamFunc.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult) {
            if ( AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD ) {
                IGSPField vField = (IGSPField)AParams[0].AsInterface;
                if(vField == null) {
                    AResult.IsNull = true;
                    return;
                }
                AResult.AsInterface = vField.Owner;
            } else {
                TGSPProvider vProvider = (TGSPProvider)AParams[0].AsPointer;
                if ( vProvider != null && vProvider.ProviderType == TGSPProviderType.ptField ) {
                    AResult.AsInterface = ((TGSPField)vProvider).Owner;
                } else
                    AResult.IsNull = true;
            }
        }

        /// <summary>
        /// One parameter, either a field or one of the five provider types; a record does not
        /// match.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams) {
            TGEPDataMatchType Result;
            if ( (AParamCount == 1) && ((AParams[0].DataType == TGSPDataTypes.gdIntegerProvider) || (AParams[0].DataType == TGSPDataTypes.gdFloatProvider) || (AParams[0].DataType == TGSPDataTypes.gdInt64Provider)
                || (AParams[0].DataType == TGSPDataTypes.gdBooleanProvider) || (AParams[0].DataType == TGSPDataTypes.gdStringProvider) || (AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD)) )
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        public override string Name {
            get {
                const string Result = "GetRecord";
                return Result;
            }
        }

        public override byte ResultDataType {
            get {
                const byte Result = TGSPDataTypes.gdRecord;
                return (byte)Result;
            }
        }
    }
}
