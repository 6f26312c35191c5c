namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// The kind of one command of a BRITETIXApplyUpdateCommands set; stored as a byte in its stream.
    /// </summary>
    public enum BRITETIXApplyUpdateCommandType
    {
        auctUpdateField,
        auctInsertRecord,
        auctDeleteRecord,
        auctMoveRecord,
        auctTableSort,
        auctAppendRecords
    }

    /// <summary>
    /// How far an apply-update command got.
    /// </summary>
    public enum GSPAUCExecuteState
    {
        gaesNone,
        gaesExcept,
        gaesIgnore,
        gaesCompleted
    }

    /// <summary>
    /// What an Except handler decides for a failed apply-update command.
    /// </summary>
    public enum GSPAUCExceptResult
    {
        gaerExcept,
        gaerIgnore
    }

    /// <summary>
    /// Data format versions at which the model XML changed.
    /// </summary>
    public static class BRITETIXClassHelper
    {
        public const string VER_V117 = "1.1.7";
        public const string VER_V127 = "1.2.7";
        public const string VER_V138 = "1.3.8";
        public const string VER_V149 = "1.4.9";
        public const string VER_V1816 = "1.8.16";
        public const string VER_V200 = "2.0.0";
    }

    /// <summary>
    /// GEP data type codes of the BRITETIX objects (the DataType of the TGEP*Data classes).
    /// </summary>
    public static class TGSPDataTypes
    {
        // The field providers (TGEP*ProviderData) of each base type.
        public const byte gdIntegerProvider = 30;
        public const byte gdFloatProvider = 31;
        public const byte gdStringProvider = 32;
        public const byte gdBooleanProvider = 33;
        public const byte gdDateTimeProvider = 34;
        public const byte gdInt64Provider = 35;
        public const byte gdModel = 50;
        public const byte gdDB = 51;
        public const byte gdTable = 52;
        public const byte gdRecord = 53;
        public const byte gdDataIntf = 55;
        public const byte gdView = 56;
        public const byte gdDBs = 60;
        public const byte gdTables = 61;
        public const byte gdRecords = 62;
        public const byte BRITETIX_RECORD = gdRecord;
        public const byte BRITETIX_FIELD = 54;
        /// <summary>
        /// The result of GetTable: the table that owns the provider (TGEPTableData).
        /// </summary>
        public const byte BRITETIX_PROVIDER = gdTable;
    }
}
