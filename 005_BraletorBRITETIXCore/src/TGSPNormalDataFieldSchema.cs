/*
 * Defines an ordinary data field with uniqueness, index and single-field constraint settings, and
 * an enum field built on it that stores whole numbers but is edited by name. Each setter checks
 * with the table that edits are allowed, stores the value, and then tells the table its schema
 * changed; Assign copies the same values without those calls. Compile validates the settings and
 * builds parsed data: the constraint parser, which ClearCompileData drops, and for enums the
 * name-to-value table, which is rebuilt on each Compile. The rename handlers rewrite the
 * constraint text so it keeps pointing at renamed fields and tables.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Graph;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 普通数据字段对象
    /// </summary>
    public class TGSPNormalDataFieldSchema : TGSPDataFieldSchema, IGSPNormalDataFieldSchema
    {
        private bool FIsUnique = false;
        private string FIsUniqueErrMsg = string.Empty;
        private string FConstraint = string.Empty;
        private string FConstraintErrMsg = string.Empty;
        private bool FIsIndexField = false;
        /// <summary>
        /// Null until Compile builds it, and null again after ClearCompileData.
        /// </summary>
        private TGSPParser FConstraintParser = null;

        public override bool IsUnique
        {
            get { return FIsUnique; }
            set
            {
                // The modify check runs before the field is written, so a refused edit leaves the
                // old value in place; the change notice follows the write.
                TableSchema.CheckCanModify();
                FIsUnique = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public override string IsUniqueErrMsg
        {
            get { return FIsUniqueErrMsg; }
            set
            {
                TableSchema.CheckCanModify();
                // Null becomes empty and other text is trimmed, so '  Must be unique ' is stored
                // as 'Must be unique'.
                FIsUniqueErrMsg = (string.IsNullOrEmpty(value)) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string Constraint
        {
            get { return FConstraint; }
            set
            {
                TableSchema.CheckCanModify();
                FConstraint = (string.IsNullOrEmpty(value)) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string ConstraintErrMsg
        {
            get { return FConstraintErrMsg; }
            set
            {
                TableSchema.CheckCanModify();
                FConstraintErrMsg = (string.IsNullOrEmpty(value)) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override bool IsIndexField
        {
            get { return FIsIndexField; }
            set
            {
                TableSchema.CheckCanModify();
                FIsIndexField = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public override TGSPParser ConstraintParser
        {
            get { return FConstraintParser; }
        }

        public TGSPNormalDataFieldSchema(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
            // New normal fields start as strings.
            DataType = TGSPDataType.dtString;
            FieldKind = TGSPFieldKind.fkNormalData;
        }

        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            if (ASource is TGSPNormalDataFieldSchema)
            {
                // The fields are written directly, so copying skips the modify check and the
                // change notice that the setters perform.
                FIsUnique = ASource.IsUnique;
                FIsUniqueErrMsg = ASource.IsUniqueErrMsg;
                FIsIndexField = ASource.IsIndexField;
                FConstraint = ASource.Constraint;
                FConstraintErrMsg = ASource.ConstraintErrMsg;
            }
        }

        internal override void ClearCompileData()
        {
            base.ClearCompileData();
            FConstraintParser = null;
        }

        public override void Compile()
        {
            base.Compile();
            // A unique field is always indexed, so the data type check below also covers unique
            // fields.
            if (FIsUnique)
                FIsIndexField = true;
            if (IsIndexField)
            {
                if (DataType == TGSPDataType.dtTable || DataType == TGSPDataType.dtBlob)
                    BRITETIXException.BRITETIXFieldSchemaError("当前数据类型不支持索引", this, 8020);
            }
            string LNoDataFuncName;

            try
            {
                // The arguments are passed by reference, so the helper may set the parser and may
                // also rewrite the stored constraint text.
                TableSchema.AssignConditionParser(ref FConstraint, ref FConstraintParser, false, TableSchema);
            }
            catch (Exception LException)
            {
                // A failure is reported again as a field error so the field is named in it. A
                // BRITETIXException keeps its own code, and any other exception gets -1.
                int LErrorCode;
                if (LException is BRITETIXException)
                    LErrorCode = ((BRITETIXException)LException).ErrorCode;
                else
                    LErrorCode = -1;
                BRITETIXException.BRITETIXFieldSchemaError(LException.Message, this, LErrorCode, LException);
            }

            if (FConstraintParser != null)
            {
                // A valid constraint names exactly one variable, and that variable is this field
                // itself, read without going through a foreign key. For example, a constraint on
                // Age that also reads Salary has two variables and is refused with 8018.
                if (FConstraintParser.VarCount != 1 ||
                    FConstraintParser.VarInfos[0].RefVarType() != TGSPRefVarType.rvtField)
                    BRITETIXException.BRITETIXFieldSchemaError("约束条件不能引用其它字段", this, 8018);

                TGSPRefFieldInfo LRefFieldInfo = (TGSPRefFieldInfo)FConstraintParser.VarInfos[0];
                if (LRefFieldInfo.FieldSchema != this || LRefFieldInfo.ForeignKeyCount > 0)
                    BRITETIXException.BRITETIXFieldSchemaError("约束条件不能引用其它字段", this, 8018);
                // The constraint may call only functions the helper accepts; for a refused one,
                // the helper passes back the function's name for the message.
                if (false == BRITETIXTableSchemaUtils.IsSimpleConstraintParser(FConstraintParser, out LNoDataFuncName))
                    BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("函数{0}不能在约束条件中引用", LNoDataFuncName), this, 8037);

                // A constraint must have its own error message, so one without it fails Compile
                // with 8019.
                if (string.IsNullOrEmpty(FConstraintErrMsg))
                    BRITETIXException.BRITETIXFieldSchemaError("未定义约束错误信息", this, 8019);
            }
        }

        #region 重命名

        internal override void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            base.OnRenameField(ASourceField, ANewFieldName);
            // Rewrites references to the renamed field inside the constraint text so the
            // constraint still compiles after the rename.
            FConstraint = TableSchema.TransExprRenameField(FConstraint, ANewFieldName,
                ASourceField, null);
        }

        internal override void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            base.OnRenameTable(ASourceTable, ANewFullName);
            // The same rewrite, applied for a renamed table.
            FConstraint = TableSchema.TransExprRenameTable(FConstraint, ANewFullName,
                ASourceTable, null);
        }

        #endregion

        bool IGSPFieldSchema.IsLookupField()
        {
            // Calls the virtual method, so a subclass override such as the enum field's decides
            // what the interface reports.
            return this.IsLookupField();
        }
    }

    /// <summary>
    /// 枚举字段对象
    /// </summary>
    public class TGSPEnumFieldSchema : TGSPNormalDataFieldSchema, IGSPEnumFieldSchema
    {
        private string FEnumNames = string.Empty;
        /// <summary>
        /// Keys compare without regard to case under the current culture, so 'Red' and 'red' count
        /// as one name.
        /// </summary>
        private Dictionary<string, int> FEnumNameList;

        public TGSPEnumFieldSchema(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
            FDataType = TGSPDataType.dtLongInt;
            FBaseDataType = TGSPBaseDataType.bdtInteger;

            FEnumNameList = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

            FieldKind = TGSPFieldKind.fkEnum;
        }

        /// <summary>
        /// 枚举属性
        /// </summary>
        public string EnumNames
        {
            get { return FEnumNames; }
            set
            {
                TableSchema.CheckCanModify();
                // Null becomes empty, '|' becomes the '\r' separator and '\n' is removed, so
                // 'A|B\r\nC' is stored as 'A\rB\rC'.
                FEnumNames = value == null ? "" : value;
                FEnumNames = FEnumNames.Replace('|', '\r');
                FEnumNames = FEnumNames.Replace('\n'.ToString(), "");
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// 枚举和对象列表
        /// </summary>
        public Dictionary<string, int> EnumNameList
        {
            get { return FEnumNameList; }
        }

        public TStringDynArray EnumCaptions
        {
            get
            {
                // A new list is built on each read from the names compiled into the table, so it
                // is empty before the first Compile.
                TStringDynArray LName = new TStringDynArray();
                LName.AddRange(FEnumNameList.Keys);
                return LName;
            }
        }

        /// <summary>
        /// 获取指定枚举名称对映的编码
        /// </summary>
        /// <param name="ACaption">枚举名称</param>
        /// <returns>对映的编码</returns>
        public int GetEnumValues(string ACaption)
        {
            int LCode = 0;
            // A caption that is not in the table leaves LCode at 0, which is the same result as a
            // name whose value is 0.
            FEnumNameList.TryGetValue(ACaption, out LCode);
            return LCode;
        }

        public override TGSPDataType DataType
        {
            get
            {
                // Stored as a long integer whatever DataType was set to.
                return TGSPDataType.dtLongInt;
            }
        }

        public override TGSPBaseDataType BaseDataType
        {
            get
            {
                TGSPBaseDataType LType = TGSPBaseDataType.bdtInteger;
                return LType;
            }
        }

        /// <summary>
        /// Plain stored values; unlike the other setters, these skip the modify check and the
        /// change notice.
        /// </summary>
        public override string LookupTableName
        {
            get;
            set;
        }

        public override string LookupDescription
        {
            get;
            set;
        }

        public override string LookupResult
        {
            get;
            set;
        }

        public override string LookupCondition
        {
            get;
            set;
        }

        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            if (ASource is TGSPEnumFieldSchema)
            {
                // Only the raw text is copied; EnumNameList keeps its old entries until this field
                // is compiled.
                FEnumNames = ((IGSPEnumFieldSchema)ASource).EnumNames;
            }
         }

        public override void Compile()
        {
            base.Compile();

            if (string.IsNullOrEmpty(FEnumNames))
                BRITETIXException.BRITETIXFieldSchemaError("枚举名称列表不能为空", this, 8012);

            if (FEnumNameList != null)
            {
                FEnumNameList.Clear();
            }
            else
            {
                FEnumNameList = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
            }

            // The first entry decides the format for all of them: with '=', every entry must be
            // 'value=name'; without it, every entry is a bare name whose value is its position.
            string[] LEnums = FEnumNames.Split(new char[] { '\r' });
            bool LHasValues = false;
            if(LEnums[0].IndexOf("=")>=0)
                LHasValues = true;

            for (int i = 0; i < LEnums.Length; i++)
            {
                string LOneEnum = LEnums[i];
                // An empty entry, such as the one left by a trailing '|' in 'A|B|', is refused.
                if (string.IsNullOrEmpty(LOneEnum))
                    BRITETIXException.BRITETIXFieldSchemaError("枚举名称不能为空", this, 8011);
                // Checks the whole entry; in the 'value=name' format, the name alone is checked
                // again below.
                if (FEnumNameList.ContainsKey(LOneEnum))
                    BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举名称[{0}]重复", LOneEnum), this, 8010);

                if (LHasValues == true)
                {
                    // Splits at the first '=': '2=Done' gives value 2 and name 'Done'. '-1=X'
                    // fails as negative, and '1=A|1=B' fails as a repeated value.
                    int LIndex = LOneEnum.IndexOf('=');
                    if (LIndex >= 0)
                    {
                        int LEnumValue;
                        string LEnumValueStr = LOneEnum.Substring(0, LIndex);
                        string LEnumName = LOneEnum.Substring(LIndex + 1);

                        if (!int.TryParse(LEnumValueStr, out LEnumValue))
                            BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举值[{0}]非法，必须是大于等于0的整数", LOneEnum), this, 8006);

                        if (LEnumValue < 0)
                            BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举值[{0}]非法，必须是大于等于0的整数", LOneEnum), this, 8006);
                        if (FEnumNameList.ContainsValue(LEnumValue))
                            BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举值[{0}]已存在", LEnumValue), this, 8007);

                        if (FEnumNameList.ContainsKey(LEnumName))
                            BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举名称[{0}]重复", LEnumName), this, 8010);

                        FEnumNameList.Add(LEnumName, LEnumValue);
                    }
                    else
                        BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("枚举名称[{0}]没有定义值", LOneEnum), this, 8008);
                }
                else
                {
                    if (LOneEnum.Contains("="))
                        BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("不允许单独定义枚举值", LOneEnum), this, 8009);
                    else
                        FEnumNameList.Add(LOneEnum, i);
                }
            }
        }

        public override bool IsLookupField()
        {
            bool LIsLookup = true;

            // Every enum field reports itself as a lookup field.
            return LIsLookup;
        }
    }
}
