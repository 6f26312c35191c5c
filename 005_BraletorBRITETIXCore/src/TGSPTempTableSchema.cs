/*
 * Schema for a temporary table. It accepts at most one primary key, and it accepts foreign keys
 * only when a primary key exists and the master is the table itself. A temp table can therefore
 * reference only its own rows.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPTempTableSchema : TGSPTableSchema
    {
        public TGSPTempTableSchema(Object AOwner) : base(AOwner) { }
        protected override void CheckForeignKey()
        {
            base.CheckForeignKey();
            for (int I = 0; I < ForeignKeyFields.Count; I++)
            {
                // Any foreign key without a primary key is rejected with 5016, before the master
                // name is looked at.
                if (GetPrimaryKeyFieldSchema()== null)
                {
                    BRITETIXException.BRITETIXTableSchemaError("不允许定义外键字段", this, 5016);
                }
                if (!OwnerIntf.IsSelfName(ForeignKeyFields[I].MasterTableName))
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(String.Format("主表名[{0}]非法", ForeignKeyFields[I].MasterTableName), this, 8032);
                }
            }
        }

        /// <summary>
        /// Keeps the first primary key field found; on a second one it clears FPKSchema again and
        /// reports error 5008.
        /// </summary>
        protected override void CheckPrimaryKey()
        {
            FPKSchema = null;
            for (int I = 0; I < this.FieldSchemas.Count; I++)
            {
                if (this.FieldSchemas[I].FieldKind == TGSPFieldKind.fkPrimaryKey)
                {
                    if (FPKSchema == null)
                    {
                        FPKSchema = FieldSchemas[I];
                    }
                    else
                    {
                        FPKSchema = null;
                        BRITETIXException.BRITETIXTableSchemaError("主键字段只能有一个", this, 5008);
                    }
                }
            }
        }

        public override TGSPTableKind TableKind
        {
            get { return TGSPTableKind.tkTempTable; }
        }
    }
}
