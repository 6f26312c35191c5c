/*
 * Table script value that overrides only its type code, reporting dtTable.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
    public class TGEPTableData : TGEPCustomData
    {
        protected override byte GetDataType()
        {
            return (byte)TGEPGQLDataType.dtTable;
        }
    }
}
