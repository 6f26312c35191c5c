using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
    /// <summary>
    /// Base for data factories; SupportDataType simply reports DataType().
    /// </summary>
    public abstract class TGEPCustomDataFactory : IGEPDataFactory
    {
        #region IGEPDataFactory 成员

        public abstract byte DataType();
        public abstract IGEPData CreateData();
        public abstract TGEPDataMatchType MatchDataType(byte AAssignTo);

        #endregion

        public byte SupportDataType()
        {
            return DataType();
        }
    }

    public class TGEPCursorDataFactory : TGEPCustomDataFactory
    {
        public override IGEPData CreateData()
        {
            return new TGEPCursorData();
        }

        public override byte DataType()
        {
            return (byte)TGEPGQLDataType.dtCursor;
        }

        /// <summary>
        /// A cursor matches only another cursor, never through conversion.
        /// </summary>
        public override TGEPDataMatchType MatchDataType(byte assignTo)
        {
            if (assignTo == (byte)TGEPGQLDataType.dtCursor)
                return TGEPDataMatchType.tcrSameDataType;
            else
                return TGEPDataMatchType.tcrNone;
        }
    }
}
