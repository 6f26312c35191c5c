/*
 * Describes one variable by its code, data type, reference paths, table schema and field index.
 * RefPaths starts as an empty list, but TransferUtils.EmptyVarInfo resets it to null.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
    public class GQLVarInfo
    {
        public string VarCode { get; set; }

        public GEPDataType DataType { set; get; }
        public System.Collections.Generic.List<GQLRefPathInfo> RefPaths { get; set; }
        public IGSPTableSchema TableSchema { get; set; }

        public int FieldIndex { get; set; }

        public GQLVarInfo()
        {
            this.RefPaths = new System.Collections.Generic.List<GQLRefPathInfo>();
        }
    }
}
