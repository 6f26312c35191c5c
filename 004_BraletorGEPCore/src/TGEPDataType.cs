namespace Braletor.GEP.Core
{
    /// <summary>
    /// 数据类型代码: the GEPConsts.edt* codes as bytes, so they serve as case labels and compare
    /// with IGEPData.DataType directly.
    /// </summary>
    public static class TGEPDataType
    {
        public const byte dtNone = GEPConsts.edtNull;
        public const byte dtInteger = GEPConsts.edtInteger;
        public const byte dtFloat = GEPConsts.edtFloat;
        public const byte dtString = GEPConsts.edtString;
        public const byte dtBoolean = GEPConsts.edtBoolean;
        public const byte dtDateTime = GEPConsts.edtDatetime;
        public const byte dtInterface = GEPConsts.edtInterface;
        public const byte dtPointer = 16;
        public const byte dtInt64 = GEPConsts.edtInt64;
        public const byte dtIntegerList = GEPConsts.edtIntegerList;
        public const byte dtFloatList = GEPConsts.edtFloatList;
        public const byte dtStringList = GEPConsts.edtStringList;
        public const byte dtBooleanList = GEPConsts.edtBooleanList;
        public const byte dtDateTimeList = GEPConsts.edtDatetimeList;
    }

    /// <summary>
    /// 基本数据类型: the scalar codes that derived types (005's provider and field values) map to.
    /// </summary>
    public static class TGEPBaseDataType
    {
        public const byte bdtUnknown = GEPConsts.edtUnknown;
        public const byte bdtInteger = TGEPDataType.dtInteger;
        public const byte bdtFloat = TGEPDataType.dtFloat;
        public const byte bdtString = TGEPDataType.dtString;
        public const byte bdtBoolean = TGEPDataType.dtBoolean;
        public const byte bdtDatetime = TGEPDataType.dtDateTime;
        public const byte bdtInterface = TGEPDataType.dtInterface;
    }
}
