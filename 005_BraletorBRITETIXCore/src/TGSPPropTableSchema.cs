/*
 * Schema for a property table. Besides the base checks, it forbids aggregate foreign keys and
 * foreign keys whose master is this table itself. It allows no primary key field at all, so
 * FPKSchema always ends up null. BRITETIXTableSchemaUtils gives its kind the same broad path rules
 * as evaluation on a record.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 属性类元数据。由orm根据实体的属性定义自动生成的类。由于根据属性[Property：类的属性或则特性。(摘自《现代汉语词典》第6版)]生成，特将其定义为属性类，而不定义为嵌套类，是因为对于嵌套类，可以随意定义其中的数据元素。属性类无此特点。
    /// </summary>
    public class TGSPPropTableSchema : TGSPTableSchema
    {

        public TGSPPropTableSchema(Object AOwner)
            : base(AOwner)
        {
        }

        protected override void CheckForeignKey()
        {
            base.CheckForeignKey();

            for (var I = 0; I < ForeignKeyFields.Count; I++)
            {
                var VForeignKeyFieldSchema = ForeignKeyFields[I];
                if (VForeignKeyFieldSchema.Aggregate)
                    BRITETIXException.BRITETIXTableSchemaError("不允许定义聚合主表", this, 5046);

                if (OwnerIntf.IsSelfName(VForeignKeyFieldSchema.MasterTableName))
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(String.Format("主表名[{0}]非法", VForeignKeyFieldSchema.MasterTableName), this, 8032);
                }
            }
        }

        protected override void CheckPrimaryKey()
        {
            // FPKSchema is cleared before the scan, so no earlier primary key survives a recheck
            // even if an error is raised.
            this.FPKSchema = null;
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                if (FieldSchemas[I].FieldKind == TGSPFieldKind.fkPrimaryKey)
                {
                    BRITETIXException.BRITETIXTableSchemaError("不允许定义主键", this, 5044);
                }
            }
        }

        public override TGSPTableKind TableKind
        {
            get { return TGSPTableKind.tkPropTable; }
        }
    }
}
