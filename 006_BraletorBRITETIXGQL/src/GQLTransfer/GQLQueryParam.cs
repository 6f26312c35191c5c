/*
 * Pairs a query parameter code with its GEP data type.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLQueryParam
    {
        public string Code
        {
            get;
            set;
        }

		public GEPDataType DataType
		{
			get; set;
		}
	}
}
