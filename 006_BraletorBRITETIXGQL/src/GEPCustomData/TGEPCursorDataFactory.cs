using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
    public class TGEPCursorDataFactory : TGEPCustomDataFactory
    {
        public override IGEPData CreateData()
        {
            return new TGEPCursorData();
        }

        public override byte SupportDataType()
        {
            return (byte)TGEPGQLDataType.dtCursor;
        }

        /// <summary>
        /// A cursor matches only another cursor, never through conversion.
        /// </summary>
        public override TGEPDataMatchType MatchDataType(byte assignTo)
        {
            if (assignTo == (byte)TGEPGQLDataType.dtCursor)
                return TGEPDataMatchType.dmtExact;
            else
                return TGEPDataMatchType.dmtNone;
        }
    }

    /// <summary>
    /// Cursor value type; it only reports its type code, so its value accessors fall back to the
    /// base errors. (Its first copy in TGEPCursorData.cs derives from a repeat of 004's
    /// TGEPCustomData and is left out of the build.)
    /// </summary>
    public class TGEPCursorData : TGEPCustomData
    {
        public override byte DataType
        {
            get { return (byte)TGEPGQLDataType.dtCursor; }
        }
    }
}
