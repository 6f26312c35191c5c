/*
 * Registry that maps each field kind to the builder that creates its field schema objects.
 * Register stores a builder under the kind it reports and rejects a second builder for the same
 * kind with error 8022. CreateInstance looks the kind up and delegates to that builder. An
 * unregistered kind is reported as a table schema error 24 against the owner collection's table.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 表字段元数据类型注册类
    /// </summary>
    public class TGSPFieldSchemaProvider
    {
        /// <summary>
        /// 类型注册表类型
        /// </summary>
        private IDictionary<TGSPFieldKind, IGSPFieldSchemaBuilder> _typeList;

        /// <summary>
        /// BRITETIXFieldSchemaProvider构造函数
        /// </summary>
        public TGSPFieldSchemaProvider()
        {
            _typeList = new Dictionary<TGSPFieldKind, IGSPFieldSchemaBuilder>();
        }

        /// <summary>
        /// 根据字段类型创建相应的字段元数据实例
        /// </summary>
        /// <param name="AFieldKind">字段类型</param>
        /// <param name="owner">创建出的对象的宿主</param>
        /// <returns>字段元数据实例</returns>
        public TGSPFieldSchema CreateInstance(TGSPFieldKind AFieldKind, TGSPFieldSchemas owner)
        {
            if (!_typeList.ContainsKey(AFieldKind))
            {
                // The error is tied to the table schema that owns the field collection, so the
                // owner's Owner is expected to be an IGSPTableSchema.
                BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("非法字段类型[{0}]", AFieldKind), (IGSPTableSchema)owner.Owner,
                    24);
            }
            return _typeList[AFieldKind].CreateInstance(owner);
        }

        /// <summary>
        /// 注册字段元数据类
        /// </summary>
        /// <param name="builder">字段元数据类型</param>
        public void Register(IGSPFieldSchemaBuilder builder)
        {
            if (_typeList.ContainsKey(builder.FieldKind))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("字段类型为[{0}]的字段元数据类已注册", builder.FieldKind), 8022);
            }
            _typeList.Add(builder.FieldKind, builder);
        }

        #region IGSPFieldSchemaBuilder

        /// <summary>
        /// 字段元数据类型
        /// </summary>
        public interface IGSPFieldSchemaBuilder
        {
            /// <summary>
            /// 字段类型，用于查找字段元数据类型。
            /// </summary>
            TGSPFieldKind FieldKind { get; }

            /// <summary>
            /// 工厂方法，根据字段类型创建字段元数据实例
            /// </summary>
            /// <param name="owner">宿主</param>
            /// <returns>字段元数据实例</returns>
            TGSPFieldSchema CreateInstance(TGSPFieldSchemas owner);
        }
        #endregion
    }
}
