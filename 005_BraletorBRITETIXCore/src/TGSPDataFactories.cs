/*
 * Defines factories that each pair a one-byte data type code with a concrete IGEPData class. Each
 * factory exposes its code as a static DataType, which the registration code uses as the key, and
 * returns the same value from SupportDataType for callers that hold an instance. CreateData builds
 * a new data object on every call. MatchDataType answers whether a value of this factory's type
 * fits a target of the given code, returning dmtExact, dmtAssign or dmtNone. Every factory here
 * except the date-time list factory accepts only its own code.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Graph;

    /// <summary>
    /// Unlike the other factories in this file, this one reports two codes as an exact match and
    /// also allows assignment into two further codes.
    /// </summary>
    public class TGEPDateTimeProviderListFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x2c; }
        }

        public override IGEPData CreateData()
        {
            // Each call returns a new TGEPDProviderListData, so callers never share list state
            // through the factory.
            IGEPData ret = new TGEPDProviderListData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            // 0x2c is this factory's own code, and 0x18 is treated the same way, so either target
            // code yields dmtExact.
            if ((AAssignTo == 0x18) || (AAssignTo == 0x2c))
            {
                return TGEPDataMatchType.dmtExact;
            }
            // Codes 0x15 and 0x29 yield dmtAssign rather than dmtExact; any other code, for
            // example 0x2d, falls through to dmtNone.
            if ((AAssignTo == 0x15) || (AAssignTo == 0x29))
            {
                return TGEPDataMatchType.dmtAssign;
            }
            return TGEPDataMatchType.dmtNone;
        }

        /// <summary>
        /// Returns the same value as the static DataType, made available through the base factory's
        /// virtual member.
        /// </summary>
        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPModelDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            // 50 is 0x32 in hex, so the single-object factories take the consecutive codes 0x32
            // through 0x38: model, database, table, record, field, data interface and view.
            get { return 50; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPModelData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            // Matches only on its own code and has no assignable case, so every other code returns
            // dmtNone.
            if (AAssignTo == 50)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPDatabaseDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            // 0x33 (51) is one above the model code and is the key under which the registration
            // files this factory.
            get { return 0x33; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPDatabaseData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x33)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPTableDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x34; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPTableData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x34)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPRecordDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x35; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPRecordData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x35)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPFieldDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x36; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPFieldData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x36)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    /// <summary>
    /// The data interface factory follows the same pattern under 0x37: its own code matches exactly
    /// and nothing else matches.
    /// </summary>
    public class TGEPDataIntfDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x37; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPDataIntfData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x37)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    /// <summary>
    /// The view factory takes 0x38, the last of the consecutive single-object codes.
    /// </summary>
    public class TGEPViewDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x38; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPViewData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x38)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPDatabaseDynArrayDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            // 60 is 0x3c; the three dynamic array factories take 0x3c, 0x3d and 0x3e in sequence.
            get { return 60; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPDatabaseDynArrayData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            // Like the single-object factories, a dynamic array value matches only its own code,
            // so an array of databases never matches the plain database code 0x33.
            if (AAssignTo == 60)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPTableDynArrayDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x3d; }
        }

        public override IGEPData CreateData()
        {
            IGEPData ret = new TGEPTableDynArrayData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x3d)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    public class TGEPRecordDynArrayDataFactory : TGEPCustomDataFactory
    {
        public static byte DataType
        {
            get { return 0x3e; }
        }

        public override IGEPData CreateData()
        {
            // Returns a new TGEPRecordDynArrayData on each call, paired with code 0x3e (62).
            IGEPData ret = new TGEPRecordDynArrayData();
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            if (AAssignTo == 0x3e)
            {
                return TGEPDataMatchType.dmtExact;
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override byte SupportDataType()
        {
            return DataType;
        }
    }
}
