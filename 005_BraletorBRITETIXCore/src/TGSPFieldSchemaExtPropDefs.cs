/*
 * Ties a field's extended property definitions to the table that owns the field. Any change first
 * passes the table's modify check in OnChanging, and then raises the table's schema-changed notice
 * in OnChanged.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPFieldSchemaExtPropDefs : BRITETIXExtPropDefs
    {
        /// <summary>
        /// 返回拥有本定义的表结构
        /// </summary>
        public TGSPTableSchema TableSchema
        {
            // Climbs from the field to its field collection, and from there to the collection's
            // owner, the table schema.
            get { return FOwner.Owner.Owner; }
        }

        TGSPFieldSchema FOwner;
        /// <summary>
        /// 返回拥有本定义的字段
        /// </summary>
        public TGSPFieldSchema Owner
        {
            get { return FOwner; }
        }

        public TGSPFieldSchemaExtPropDefs(TGSPFieldSchema AOwner)
        {
            FOwner = AOwner;
        }

        /// <summary>
        /// 内部使用，扩展属性改变后回调
        /// </summary>
        public override void OnChanged()
        {
            TableSchema.OnSchemaChanged();
        }

        /// <summary>
        /// 内部使用，扩展属性改变前回调，设计期子类最好重写此函数，检查设计期状态
        /// </summary>
        public override void OnChanging()
        {
            TableSchema.CheckCanModify();
        }
    }

}
