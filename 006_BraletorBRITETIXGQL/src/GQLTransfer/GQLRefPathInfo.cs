/*
 * Groups a field schema with its table schema and a master table schema.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLRefPathInfo
	{
		public IGSPFieldSchema FieldSchema { get; set; }
		public IGSPTableSchema TableSchema { get; set; }
		public IGSPTableSchema MasterTableSchema { get; set; }
	}
}
