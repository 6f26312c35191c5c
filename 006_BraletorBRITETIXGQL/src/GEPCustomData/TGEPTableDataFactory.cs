/*
 * Creates table values and reports the table type code; only the table assignment type matches, as
 * the same data type, and any other target gives no match.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData {
    public class TGEPTableDataFactory : TGEPCustomDataFactory
    {
        public override IGEPData CreateData()
        {
            return new TGEPTableData();
        }

        public override byte DataType()
        {
            return (byte)TGEPGQLDataType.dtTable;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == (byte)TGEPGQLAssignType.ctTable)
                return TGEPDataMatchType.tcrSameDataType;
            else
                return TGEPDataMatchType.tcrNone;
        }
    }
}
