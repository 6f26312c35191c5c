/*
 * Describes a key-value macro on a table: which fields hold the code, the optional description and
 * the value. The three field names are set as trimmed text, with null becoming the empty string
 * and a length check applied. Each setter needs the owner to allow modification and raises its
 * schema-changed notification. The index fields stay at -1 until Compile resolves the names
 * against the owner's field list, and ClearCompileData sets them back to -1. Compile also changes
 * the code field's own settings.
 */
using System;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 键值宏定义
    /// </summary>
    public class TGSPKeyValueMacroDef : IGSPKeyValueMacroDef
    {
        private TGSPTableSchema FOwner;

        private String FCodeFieldName = string.Empty;
        private String FDescriptionFieldName = string.Empty;
        private String FValueFieldName = string.Empty;
        private int FCodeFieldIndex;
        private int FDescriptionFieldIndex;
        private int FValueFieldIndex;
        /// <summary>
        /// Free-form slot for callers; it starts as a boxed integer 0, not null.
        /// </summary>
        private Object FTag = 0;

        #region IGSPKeyValueMacroDef 成员

        public string CodeFieldName
        {
            get
            {
                return FCodeFieldName;
            }
            set
            {
                String LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.CheckCanModify();
                BRITETIXHelper.CheckStrLenOverflow(LValue);
                FCodeFieldName = LValue;
                FOwner.OnSchemaChanged();
            }
        }

        public string DescriptionFieldName
        {
            get
            {
                return FDescriptionFieldName;
            }
            set
            {
                String LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.CheckCanModify();
                BRITETIXHelper.CheckStrLenOverflow(LValue);
                FDescriptionFieldName = LValue;
                FOwner.OnSchemaChanged();
            }
        }

        public string ValueFieldName
        {
            get
            {
                return FValueFieldName;
            }
            set
            {
                String LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.CheckCanModify();
                BRITETIXHelper.CheckStrLenOverflow(LValue);
                FValueFieldName = LValue;
                FOwner.OnSchemaChanged();
            }
        }

        public int CodeFieldIndex
        {
            get { return FCodeFieldIndex; }
        }

        public int ValueFieldIndex
        {
            get { return FValueFieldIndex; }
        }

        public object Tag
        {
            get
            {
                return FTag;
            }
            set
            {
                FTag = value;
            }
        }

        #endregion

        public TGSPKeyValueMacroDef(TGSPTableSchema AOwner)
        {
            FOwner = AOwner;
            // -1 means the field name has not been resolved by Compile yet.
            FCodeFieldIndex = -1;
            FDescriptionFieldIndex = -1;
            FValueFieldIndex = -1;
        }

        public void ClearCompileData()
        {
            FCodeFieldIndex = -1;
            FDescriptionFieldIndex = -1;
            FValueFieldIndex = -1;
        }

        /// <summary>
        /// Resolves and validates the field names in this order: description, value, code. Each
        /// failure reports a table schema error with its own code, from 5001 to 5007. An empty code
        /// field name means no macro is defined, so nothing is checked and all indexes keep their
        /// current values. Because the indexes are not reset here, ClearCompileData has to be
        /// called to discard the results of an earlier compile.
        /// </summary>
        public void Compile()
        {
            if (string.IsNullOrEmpty(FCodeFieldName))
            {
                return;
            }
            // The description field is optional, but when it is named it must exist and have a
            // string base type.
            if (!string.IsNullOrEmpty(FDescriptionFieldName))
            {
                FDescriptionFieldIndex = FOwner.FieldSchemas.IndexOf(FDescriptionFieldName);
                if (FDescriptionFieldIndex == -1)
                {
                    BRITETIXException.BRITETIXTableSchemaError("键值宏描述字段名非法", FOwner, 5004);
                }
                if (FOwner.FieldSchemas[FDescriptionFieldIndex].BaseDataType != TGSPBaseDataType.bdtString)
                {
                    BRITETIXException.BRITETIXTableSchemaError("键值宏描述字段数据类型必须是字符串或文本", FOwner, 5005);
                }
            }

            // The value field is required whenever a code field is named, so an empty value field
            // name fails lookup with 5006.
            FValueFieldIndex = FOwner.FieldSchemas.IndexOf(FValueFieldName);
            if (FValueFieldIndex == -1)
            {
                BRITETIXException.BRITETIXTableSchemaError("键值宏值字段下标非法", FOwner, 5006);
            }
            // The value field may have any data type except a nested table or a blob.
            if (this.FOwner.FieldSchemas[FValueFieldIndex].DataType == TGSPDataType.dtTable
                || this.FOwner.FieldSchemas[FValueFieldIndex].DataType == TGSPDataType.dtBlob)
            {
                BRITETIXException.BRITETIXTableSchemaError("键值宏值字段数据类型非法", FOwner, 5007);
            }

            FCodeFieldIndex = FOwner.FieldSchemas.IndexOf(FCodeFieldName);
            if (FCodeFieldIndex == -1)
            {
                BRITETIXException.BRITETIXTableSchemaError("键值宏代码字段名非法", FOwner, 5001);
            }
            TGSPFieldSchema VFieldSchema = this.FOwner.FieldSchemas[FCodeFieldIndex];
            // The code field must be a plain data field whose data type is exactly dtString; only
            // the base type is checked for the description field.
            if (VFieldSchema.FieldKind != TGSPFieldKind.fkNormalData)
            {
                BRITETIXException.BRITETIXTableSchemaError("键值宏代码字段必须是普通数据字段", FOwner, 5002);
            }
            if (VFieldSchema.DataType != TGSPDataType.dtString)
            {
                BRITETIXException.BRITETIXTableSchemaError("键值宏代码字段数据类型必须是字符串", FOwner, 5003);
            }
            // Compiling marks the code field as a case-insensitive unique key, so codes that
            // differ only in letter case count as duplicates.
            VFieldSchema.IsKeyValueMacroCode = true;
            VFieldSchema.CaseSensitive = false;
            VFieldSchema.IsUnique = true;
            VFieldSchema.IsIndexField = true;//键值宏字段必需是索引字段类型，此行原由develop文件决定，现代码强制改为索引字段。

        }
    }
}
