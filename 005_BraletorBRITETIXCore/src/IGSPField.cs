/*
 * Declares the contract of a record field: typed views of one stored value (integer, Int64, float,
 * boolean, date-time, string, blob, variant), null and invalid flags, and links to its schema,
 * table and records; TGSPField implements it.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 字段接口
    /// </summary>
    public interface IGSPField
    {
        IGSPFieldSchema FieldSchema { get; }

        /// <summary>
        /// In TGSPField only true is accepted; assigning false raises field error 7011 and leaves
        /// the value as it was.
        /// </summary>
        bool IsNull { get; set; }

        object Value { get; set; }

        int AsInteger { get; set; }

        System.Int64 AsInt64 { get; set; }

        double AsFloat { get; set; }

        bool AsBoolean { get; set; }

        System.DateTime AsDateTime { get; set; }

        string AsString { get; set; }

        TGSPDataType DataType { get; }

        bool DataIsNull { get; set; }

        bool IsInvalid { get; set; }

        TGSPTable Table { get; }

        string AErrMsg { get; set; }

        int AErrCode { get; set; }

        string AliasName { get; }

        IGSPTable AsTable { get; }

        IGSPRecord Owner { get; }

        IGSPRecord Record { get; }

        IGSPRecord MasterRecord { get; }

        int Index { get; }

        string Expression { get; set; }

        /// <summary>
        /// 字段值，作为字箱取值模式
        /// </summary>
        object AsVariant { get; set; }

        /// <summary>
        /// 作为二进制大对象
        /// </summary>
        byte[] AsBlob { get; set; }
    }
}
