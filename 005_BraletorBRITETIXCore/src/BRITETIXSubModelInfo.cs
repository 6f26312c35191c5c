/*
 * Three small dictionary wrappers serve as lookup tables for sub-model work. The first maps a
 * field schema to any non-null value and can move a value to a new key. The second creates an
 * empty TGSPSubModelCompileInfo for each table info given at construction. The third stores each
 * table schema pair in both directions, so either schema finds the other. All three indexers
 * return null for a missing key instead of throwing, so callers test for null.
 */
using System.Collections.Generic;
// $codepro.audit.disable genericsUsage
// $codepro.audit.disable earlyExitReturn, genericExceptionCaught, logExceptions
namespace Braletor.BRITETIX.Core
{
    /// <summary>子实体模型（字段）信息，主要用在找模型 和 记录原始结构信息等 </summary>
    public class TGSPSubModelFieldSchemaHash
    {
        private IDictionary<TGSPFieldSchema, object> _container;
        public object this[TGSPFieldSchema AFieldSchema]
        {
            get
            {
                if (_container.ContainsKey(AFieldSchema))
                {
                    return _container[AFieldSchema];
                }
                return null;
            }
        }
        public void Add(TGSPFieldSchema AFieldSchema, object AValue)
        {
            // A null value would look the same as a missing key to the indexer, which returns null
            // for both.
            BRITETIXDebug.Assert(AValue != null, "");
            // Dictionary.Add throws ArgumentException if this field schema is already present.
            _container.Add(AFieldSchema, AValue);
        }
        public void ChangeKey(TGSPFieldSchema AOldFieldSchema, TGSPFieldSchema ANewFieldSchema)
        {
            BRITETIXDebug.Assert(_container.ContainsKey(AOldFieldSchema), "");
            object _oldValue = _container[AOldFieldSchema];
            // The old entry is removed before the new one is added, so the count stays the same.
            // ANewFieldSchema must not already be a key.
            _container.Remove(AOldFieldSchema);
            _container.Add(ANewFieldSchema, _oldValue);
        }
        public TGSPSubModelFieldSchemaHash()
        {
            _container = new Dictionary<TGSPFieldSchema, object>();
        }
    }
    /// <summary>编译信息数组 </summary>
    public class TGSPSubModelCompileInfoHash
    {
        private IDictionary<TGSPSubModelTableInfo, TGSPSubModelCompileInfo> _container;
        /// <summary>
        /// No setter exists, so the set of keys is fixed by the constructor.
        /// </summary>
        public TGSPSubModelCompileInfo this[TGSPSubModelTableInfo ATableInfo]
        {
            get
            {
                if (!_container.ContainsKey(ATableInfo))
                {
                    return null;
                }
                return _container[ATableInfo];
            }
        }
        public TGSPSubModelCompileInfoHash(TGSPSubModelTableInfos ATableInfos)
        {
            BRITETIXDebug.Assert(ATableInfos != null, "");
            _container = new Dictionary<TGSPSubModelTableInfo, TGSPSubModelCompileInfo>();
            for (int i = 0; i < ATableInfos.Count; i++)
            {
                // Each table info gets its own empty compile info. A table info that appears twice
                // in ATableInfos makes Add throw.
                _container.Add(ATableInfos[i], new TGSPSubModelCompileInfo());
            }
        }
    }

    /// <summary>表的对应关系 </summary>
    public class TGSPSubModelTableSchemaPairs
    {
        #region Fields

        private IDictionary<TGSPTableSchema, TGSPTableSchema> _container;

        #endregion Fields

        #region Methods

        public TGSPTableSchema this[TGSPTableSchema ATableSchema]
        {
            get
            {
                if (!_container.ContainsKey(ATableSchema))
                {
                    return null;
                }
                return _container[ATableSchema];
            }
        }

        public void Add(TGSPTableSchema ATableSchema1, TGSPTableSchema ATableSchema2)
        {
            BRITETIXDebug.Assert(ATableSchema1 != null, "");
            BRITETIXDebug.Assert(ATableSchema2 != null, "");

            // Both directions are stored so the indexer can find the partner of either schema.
            // Pairing a schema that is already mapped, or a schema with itself, makes one of these
            // Add calls throw.
            _container.Add(ATableSchema1, ATableSchema2);
            _container.Add(ATableSchema2, ATableSchema1);
        }

        #endregion Methods

        public TGSPSubModelTableSchemaPairs()
        {
            _container = new Dictionary<TGSPTableSchema, TGSPTableSchema>();
        }
    }
}
