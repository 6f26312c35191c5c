/*
 * Implements a field whose value is a whole nested table. The constructor builds a TGSPNestedTable
 * that shares the owning record's table collection, engine and context. It links the table back
 * through OwnerField, stores it in the field data record and copies the owner table's mode.
 * AsTable returns that table while the field has an owner. Setting the field or its data to null
 * is rejected with field error 42.
 */
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class TGSPNestedTableField : TGSPField
    {
        public override TGSPTable AsTable
        {
            get
            {
                if (Owner != null)
                    return (FieldDataRec as TGSPNestedTableFieldDataRec).Table;
                return null;
            }
        }

        public TGSPNestedTableField(TGSPRecord AOwner, byte AIndex)
            : base(AOwner, AIndex)
        {
            TGSPNestedTable table = new TGSPNestedTable(AOwner.Table.Tables, AOwner.Table.GEPEngine, TFieldSchema.NestedTableSchema);
            table.OwnerField = this;
            table.Context = AOwner.Table.Context;
            (FieldDataRec as TGSPNestedTableFieldDataRec).Table = table;
            table.DoSetMode(Owner.Table.Mode);
            FieldKind = TGSPFieldKind.fkNestedTable;
        }

        protected override void DoSetDataIsNull()
        {
            BRITETIXException.BRITETIXFieldError("不允许该操作", this, 42, null);
        }

        protected override void DoSetIsNull()
        {
            BRITETIXException.BRITETIXFieldError("不允许该操作", this, 42, null);
        }
    }
}
