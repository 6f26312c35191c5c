/*
 * Holds a master reference's origin code and reference code, plus four lists (path steps, required
 * flags, table names, primary keys) that the constructor creates empty so callers can add to them
 * at once.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLMasterRefParserInfo
	{
		public string OrgCode
		{
			get; set;
		}

		public List<string> RefPath
		{
			get; set;
		}

		public List<bool> RefRequired
		{
			get; set;
		}

		public List<string> RefTableName
		{
			get; set;
		}

		public List<string> RefTablePrimaryKey
		{
			get; set;
		}

		public string RefCode
		{
			get; set;
		}

		public GQLMasterRefParserInfo()
		{
			RefPath = new List<string>();
			RefRequired = new List<bool>();
			RefTableName = new List<string>();
			RefTablePrimaryKey = new List<string>();
		}
	}
}
