/*
 * Holds two lists of foreign-key field schemas, each created empty by the constructor and
 * reachable only from within the same assembly.
 */
using System.Collections.Generic;


namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 复合模型编译信息类
    /// </summary>
    public class TGSPSubModelCompileInfo
    {
        internal List<TGSPForeignKeyFieldSchema> FFilterByMasterFields;
        internal List<TGSPForeignKeyFieldSchema> FFilterMasterFields;

        public TGSPSubModelCompileInfo()
        {
            FFilterByMasterFields = new List<TGSPForeignKeyFieldSchema>();
            FFilterMasterFields = new List<TGSPForeignKeyFieldSchema>();
        }
    }
}
