/*
 * Represents a table stored inside a field of a record, passing context, model and aloneness up to
 * the table of the owning field or record. Its schema is the object given as construction info,
 * and it creates nested-table records. Master-record lookup picks a starting record from the
 * reference path type and, for master paths, hands it to the three-argument overload.
 */
using System;

using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
namespace Braletor.BRITETIX.Core
{
    public class TGSPNestedTable : TGSPTable
    {
        public override TGSPModel ContextModel
        {
            get
            {
                // With no owner-field table the base context is used; otherwise the enclosing
                // table's context is taken, so lookups climb the nesting chain.
                if (OwnerField.Table == null)
                    return base.ContextModel;
                else
                    return OwnerField.Table.ContextModel;
            }
        }
        public override TGSPModel Model
        {
            get
            {
                TGSPModel model = base.Model;
                // Falls back to the owning record's table model only when base has none and that
                // table is a temporary table; for other kinds a null model stays null.
                if (model == null && OwnerField != null
                 && OwnerField.Owner != null 
                 && OwnerField.Owner.Table != null
                 && OwnerField.Owner.Table.TableKind == TGSPTableKind.tkTempTable
                 && OwnerField.Owner.Table != null)
                    model = OwnerField.Owner.Table.Model;
                return model;
            }
        }
        public override int Index
        {
            // Always -1, whatever the owner.
            get { return -1; }
        }

        public TGSPNestedTable(TGSPTables AOwner, IGEPEngine AGEPEngine, object AInfo)
            : base(AOwner, AGEPEngine, AInfo)
        {
            this.TableKind = TGSPTableKind.tkNestedTable;
        }
        protected override void CheckParam(TGSPTables AOwner, object AInfo)
        {
        }
        protected override TGSPTableSchema CreateTableSchema(object AInfo)
        {
            BRITETIXDebug.Assert(AInfo != null, "");
            // The construction info must already be the schema; any other type makes this cast
            // throw InvalidCastException.
            TGSPTableSchema result = (TGSPTableSchema)AInfo;
            return result;
        }
        protected override TGSPRecord DoCreateRecord()
        {
            TGSPRecord result = new TGSPNestedTableRecord(this);
            return result;
        }
        public override TGSPRecord GetMasterRecordObj(TGSPRefInfo ARefInfo)
        {
            TGSPRecord result;
            switch (TableSchema.AnalyzeRefPathType(ARefInfo))
            {
                case TGSPRefPathType.rptPropTable:
                    // Takes the first record of the table owning the reference's schema.
                    result = ((TGSPTable)ARefInfo.TableSchema.Owner)[0];
                    break;
                case TGSPRefPathType.rptPropTableMaster:
                    // Starts from the first record of the table owning the second foreign key's
                    // schema.
                    result = GetMasterRecordObj(ARefInfo, ((TGSPTable)(ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner)[0], 1);
                    break;
                case TGSPRefPathType.rptAggregateMaster:
                    // Starts from the record that owns this table's field.
                    result = GetMasterRecordObj(ARefInfo, this.OwnerField.Owner, 1);
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }
        public override bool IsAlone()
        {
            // Recurses through enclosing tables until one has no owner-field table.
            if (OwnerField.Table == null)
                return true;
            else
                return OwnerField.Table.IsAlone();
        }
        public override string FullNameEx()
        {
            // For example, table Orders, record 7 and field Lines give "Orders,7,Lines".
            string result = string.Format("{0},{1},{2}",OwnerField.Owner.Table.FullName, OwnerField.Owner.ID, OwnerField.FieldName);
            return result;

        }
    }
}
