/*
 * Schema for a table stored inside a field of another table. Its namespace, catalog and command
 * setting come from the table that owns that field. Its display and alias names come from the
 * field itself, and its name is built from both parts. The setters for these properties discard
 * the value. Foreign keys may not be aggregate and may not point back to the owning table.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 嵌套类元数据。不用维护嵌套类型的名称和命名空间
    /// </summary>
    public class TGSPNestedTableSchema : TGSPTableSchema
    {
        private TGSPFieldSchema FOwnerFieldSchema;

        // 重写此属性为了不以前NestedTable的嵌套表名
        public override string NameSpace
        {
            get
            {
                // Follows the owner field to its table each time, so a change to the parent
                // table's namespace shows up here at once.
                return FOwnerFieldSchema.TableSchema.NameSpace;
            }
            set
            {
            }
        }

        // 重写此属性为了不以前NestedTable的嵌套表名
        public override string Name
        {
            get
            {
                // For example, field "Lines" on table "Order" gives the nested table the name
                // "Order.Lines".
                string result = string.Format("{0}.{1}", FOwnerFieldSchema.TableSchema.Name, FOwnerFieldSchema.FieldName);
                return result;
            }
            set
            {
            }
        }

        // 重写此属性为了不以前NestedTable的显示名称
        public override string DisplayName
        {
            get
            {
                var result = FOwnerFieldSchema.DisplayName;
                return result;
            }
            set
            {
            }
        }

        // 重写此属性为了不以前NestedTable的别名
        public override string AliasName
        {
            get
            {
                var result = FOwnerFieldSchema.AliasName;
                return result;
            }
            set
            {
            }
        }

        // 重写Catalog属性为了不返回NestedTable所属的字段元数据定义的Catalog
        public override string Catalog
        {
            get
            {
                var result = FOwnerFieldSchema.TableSchema.Catalog;
                return result;
            }
            set
            {
            }
        }

        // 重写CommandEnable属性为了使其与所属的表元数据的CommandEnable属性一致（虽然与缺省值一致，但留空白重写）
        public override bool CommandEnable
        {
            get
            {
                var result = FOwnerFieldSchema.TableSchema.CommandEnable;
                return result;
            }
        }

        public override IGSPFieldSchema OwnerFieldSchema
        {
            get
            {
                var result = FOwnerFieldSchema;
                return result;
            }
        }

        public TGSPNestedTableSchema(Object AOwner)
            : base(AOwner)
        {
            BRITETIXDebug.Assert(AOwner != null, "");
            // The owner is stored only when it is a TGSPNestedTableFieldSchema; any other object
            // leaves the field null, and the derived properties then have nothing to read from.
            FOwnerFieldSchema = AOwner as TGSPNestedTableFieldSchema;
        }

        protected override void CheckForeignKey()
        {
            base.CheckForeignKey();

            // The base checks run first; each foreign key then gets both nested-table rules, and
            // both use error code 5046.
            for (int I = 0; I < ForeignKeyFields.Count; I++)
            {
                if (ForeignKeyFields[I].Aggregate)
                {
                    BRITETIXException.BRITETIXTableSchemaError("不允许定义聚合主表", this, 5046);
                }
                // The master is compared by reference with the owner field's table, so pointing
                // back to the containing table is rejected.
                if (ForeignKeyFields[I].MasterTableSchema == OwnerFieldSchema.TableSchema)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(String.Format("主表名[{0}]非法", ForeignKeyFields[I].MasterTableName), this, 5046);
                }
            }
        }

        protected override void DoDesignToLoad()
        {
        }

        /// <summary>
        /// The table-kind switches in BRITETIXTableSchemaUtils use this value to choose the
        /// narrower nested-table rules for reachable paths.
        /// </summary>
        public override TGSPTableKind TableKind
        {
            get { return TGSPTableKind.tkNestedTable; }
        }
    }
}
