/*
 * A primary key field whose type and rules are fixed. It always answers required, unique, indexed
 * and integer base type, ignores data type writes and refuses modification. This leaves the
 * uniqueness error message as its only editable setting.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 主键字段结构定义对象
    /// 主键的各种属性已经固定，其它属性不能设置
    /// </summary>
    public class TGSPPrimaryKeyFieldSchema : TGSPFieldSchema
    {
        public override TGSPDataType DataType
        {
            get { return base.DataType; }
            // Writes are dropped without notice; the getter still returns the base class's value.
            set
            {
            }
        }

        public override bool Required
        {
            get { return true; }
        }

        public override bool IsUnique
        {
            get { return true; }
        }

        private string FIsUniqueErrMsg = string.Empty;
        public override string IsUniqueErrMsg
        {
            get
            {
                return FIsUniqueErrMsg;
            }
            set
            {
                // Follows the same sequence as the other setters: modify check, then a trimmed
                // store with null stored as empty, then the change notice.
                TableSchema.CheckCanModify();
                FIsUniqueErrMsg = (string.IsNullOrEmpty(value)) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override bool IsIndexField
        {
            get { return true; }
        }

        public override TGSPBaseDataType BaseDataType
        {
            get
            {
                TGSPBaseDataType LType = TGSPBaseDataType.bdtInteger;
                return LType;
            }
        }

        public override bool CanModify()
        {
            bool LCanModify = false;
            return LCanModify;
        }

        public TGSPPrimaryKeyFieldSchema(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
            // The base type is also stored as integer, matching the BaseDataType getter.
            FBaseDataType = TGSPBaseDataType.bdtInteger;
            FieldKind = TGSPFieldKind.fkPrimaryKey;
        }
    }
}
