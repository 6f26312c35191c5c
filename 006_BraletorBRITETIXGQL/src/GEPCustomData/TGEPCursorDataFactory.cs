using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
#if false // a repeat of 004's TGEPCustomDataFactory (GDataTypeFunc.cs), which is built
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
#endif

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
}
