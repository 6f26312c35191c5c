/*
 * Holds a reference's origin code, reference code, target table name and that table's schema.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLRefParserInfo
	{
		public string OrgCode
		{
			get; set;
		}

		public string RefCode
		{
			get; set;
		}

		public string RefTableName
		{
			get; set;
		}

		public IGSPTableSchema RefTableSchema
		{
			get; set;
		}
	}
}
