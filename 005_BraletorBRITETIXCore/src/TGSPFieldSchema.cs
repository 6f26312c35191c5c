/*
 * Abstract base for a table's field definitions. It holds the name, alias, display text, data type
 * and the string and decimal options, and exposes each one through an explicit IGSPFieldSchema
 * member that forwards to the virtual property. Most setters call TableSchema.CheckCanModify first
 * and TableSchema.OnSchemaChanged last; the name and alias setters also call FOwner.FreeCodeHash.
 * The type-specific options follow DataType: changing the type resets them, and each option setter
 * keeps or zeroes its value according to the current type. Options the base does not support read
 * as empty or false and report error 42 when written, and its parser properties return null for
 * subclasses to override.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public abstract class TGSPFieldSchema : TGSPSchemaDef, IGSPFieldSchema
    {
        private TGSPFieldSchemaExtPropDefs FExtPropDefs;

        /// <summary>
        /// Protected so a subclass constructor can set it without the setter's CheckCanModify and
        /// notification; the base constructor sets true and the calculated field sets false.
        /// </summary>
        protected bool FApplyUpdateEnabled;

        /// <summary>
        /// Decimal places. The setter allows 0 to 8, a change to dtDecimal defaults it to 2, and
        /// every other type forces 0.
        /// </summary>
        private byte FPrecision;

        private bool FIgnoreZero;

        private bool FIsUniCode;

        /// <summary>
        /// Used only by dtString and dtText; for dtString a length of 255 is stored as 0, and other
        /// types store 0.
        /// </summary>
        private int FStrLength;

        private bool FTrimSpace;

        private bool FCaseSensitive;

        /// <summary>
        /// Reset to false at the start of every Compile; its setter has no modify check or
        /// notification.
        /// </summary>
        private bool FIsKeyValueMacroCode;

        /// <summary>
        /// Snapshot of FFieldName taken by MarkOriginFieldName and emptied by ClearOriginFieldName.
        /// </summary>
        private string FOriginName = string.Empty;

        private string FFieldName = string.Empty;

        private string FAliasName = string.Empty;

        private string FDisplayName = string.Empty;

        private string FHint = string.Empty;

        private string FRemark = string.Empty;

        private string FExtData = string.Empty;

        private TGSPAssocInfos FAssocInfos;

        /// <summary>
        /// Internal so other schema code can fill these rule lists; Compile empties both before
        /// anything refills them.
        /// </summary>
        internal List<TGSPModifyRuleDef> FAffectModifyRules = new List<TGSPModifyRuleDef>();

        internal List<TGSPReadonlyRuleDef> FAffectReadonlyRules = new List<TGSPReadonlyRuleDef>();

        private int FDataOffset;

        private int FExprOffset;

        private TGSPFieldEventContainer FFieldEventContainer;

        private BRITETIXQueryDecimalEvent FOnQueryDecimal;

        /// <summary>
        /// FBaseDataType is always derived from FDataType through BRITETIXHelper.BaseDataTypeOf, so any
        /// code that assigns FDataType directly must recompute it as well.
        /// </summary>
        protected TGSPDataType FDataType;

        protected TGSPBaseDataType FBaseDataType;

        /// <summary>
        /// Fixed in the constructor from the owner collection's Owner and never reassigned here.
        /// </summary>
        protected TGSPTableSchema FTableSchema;

        /// <summary>
        /// Calculated fields return true; each other subclass decides for itself.
        /// </summary>
        public abstract bool CanModify();

        IGSPTableSchema IGSPFieldSchema.TableSchema
        {
            get
            {
                return this.TableSchema;
            }
        }

        public override TGSPTableSchema TableSchema
        {
            get
            {
                return this.FTableSchema;
            }
        }

        /// <summary>
        /// Stored as a byte while the interface exposes an int, so the explicit member widens it
        /// and has no setter.
        /// </summary>
        public virtual byte Index { get; set; }

        int IGSPFieldSchema.Index
        {
            get
            {
                return this.Index;
            }
        }

        public virtual TGSPDataType DataType
        {
            get
            {
                return this.FDataType;
            }
            set
            {
                // CheckCanModify runs even when the value is unchanged; an equal value then
                // returns before any reset or notification.
                this.FTableSchema.CheckCanModify();
                if (this.FDataType == value)
                {
                    return;
                }
                this.FDataType = value;
                this.FBaseDataType = BRITETIXHelper.BaseDataTypeOf(this.FDataType);
                // Changing the type discards type-specific options. For example, a dtString field
                // with StrLength 50 and CaseSensitive true changed to dtDecimal ends with
                // StrLength 0, Precision 2, IgnoreZero false, CaseSensitive false and TrimSpace
                // true; IsUniCode is not touched here.
                this.FStrLength = 0;
                if (this.FDataType == TGSPDataType.dtDecimal)
                {
                    this.FPrecision = 2;
                }
                else
                {
                    this.FPrecision = 0;
                }
                this.FIgnoreZero = false;
                this.FCaseSensitive = false;
                this.FTrimSpace = true;
                this.FTableSchema.OnSchemaChanged();
            }
        }

        TGSPDataType IGSPFieldSchema.DataType
        {
            get
            {
                return this.DataType;
            }
            set
            {
                this.DataType = value;
            }
        }

        public virtual TGSPBaseDataType BaseDataType
        {
            get
            {
                return this.FBaseDataType;
            }
        }

        TGSPBaseDataType IGSPFieldSchema.BaseDataType
        {
            get
            {
                return this.BaseDataType;
            }
        }

        public virtual string OriginName
        {
            get
            {
                return this.FOriginName;
            }
        }

        public virtual string FieldName
        {
            get
            {
                return this.FFieldName;
            }
            set
            {
                string errRefCode = string.Empty;
                TableSchema.CheckCanModify();
                if (!string.IsNullOrEmpty(value))
                {
                    // A null or empty value leaves errRefCode as "", and anything else is trimmed,
                    // so "  Amt " is stored as "Amt".
                    errRefCode = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
                // An empty name skips verification, so FieldName can be set to "". A failed check
                // is reported as error 77, with the table's full name, the trimmed name and the
                // inner exception's message.
                if (!string.IsNullOrEmpty(errRefCode))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCode(errRefCode, "字段名");
                    }
                    catch (Exception e)
                    {
                        BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("表[{0}]字段名[{1}]非法，{2}", TableSchema.FullName, errRefCode, e.Message), this, 77, e);
                    }
                }
                this.FFieldName = errRefCode;
                // Code and AliasCode read FFieldName and FAliasName, so the owner's code hash is
                // freed after either of them changes.
                this.FOwner.FreeCodeHash();
                TableSchema.OnSchemaChanged();
            }
        }

        string IGSPFieldSchema.FieldName
        {
            get
            {
                return this.FieldName;
            }
            set
            {
                this.FieldName = value;
            }
        }

        public virtual TGSPFieldKind FieldKind { get; set; }

        TGSPFieldKind IGSPFieldSchema.FieldKind
        {
            get
            {
                return this.FieldKind;
            }
        }

        public virtual string AliasName
        {
            get
            {
                return this.FAliasName;
            }
            set
            {
                TableSchema.CheckCanModify();
                // Aliases are checked with VerifyRefCodeEx rather than VerifyRefCode, and a
                // failure is reported as error -1 carrying only the inner message.
                string errRefCode = string.IsNullOrEmpty(value) ? "" : value.Trim();

                if (!string.IsNullOrEmpty(errRefCode))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCodeEx(errRefCode, "字段别名");
                    }
                    catch (Exception e)
                    {
                        BRITETIXException.BRITETIXFieldSchemaError(e.Message, this, -1, e);
                    }
                }
                this.FAliasName = errRefCode;
                this.FOwner.FreeCodeHash();
                TableSchema.OnSchemaChanged();
            }
        }

        string IGSPFieldSchema.AliasName
        {
            get
            {
                return this.AliasName;
            }
            set
            {
                this.AliasName = value;
            }
        }

        /// <summary>
        /// The name other code refers to: the alias when one is set, otherwise the field name.
        /// FieldName "Amt" with alias "" gives "Amt", and with alias "A1" gives "A1".
        /// </summary>
        public virtual string RefName
        {
            get
            {
                string result;
                if (string.IsNullOrEmpty(this.FAliasName))
                {
                    result = this.FFieldName;
                }
                else
                {
                    result = this.FAliasName;
                }
                return result;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                string result = this.FDisplayName;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                // The length check runs on the trimmed text, while the value stored is the one
                // passed in, with its surrounding spaces.
                string errStr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                BRITETIXHelper.CheckStrLenOverflow(errStr);
                this.FDisplayName = value;
                TableSchema.OnSchemaChanged();
            }
        }

        string IGSPFieldSchema.DisplayName
        {
            get
            {
                return this.DisplayName;
            }
            set
            {
                this.DisplayName = value;
            }
        }

        public virtual TGSPFieldSchemaExtPropDefs ExtPropDefs
        {
            get
            {
                return this.FExtPropDefs;
            }
        }

        IGSPExtPropDefs IGSPFieldSchema.ExtPropDefs
        {
            get
            {
                return this.ExtPropDefs;
            }
        }

        public virtual bool ApplyUpdateEnabled
        {
            get
            {
                return this.FApplyUpdateEnabled;
            }
            set
            {
                TableSchema.CheckCanModify();
                this.FApplyUpdateEnabled = value;
                TableSchema.OnSchemaChanged();
            }
        }

        bool IGSPFieldSchema.ApplyUpdateEnabled
        {
            get
            {
                return this.ApplyUpdateEnabled;
            }
            set
            {
                this.ApplyUpdateEnabled = value;
            }
        }

        public virtual string Hint
        {
            get
            {
                return this.FHint;
            }
            set
            {
                TableSchema.CheckCanModify();
                // Hint and ExtData are stored exactly as given, with no trimming or validation.
                this.FHint = value;
                TableSchema.OnSchemaChanged();
            }
        }

        string IGSPFieldSchema.Hint
        {
            get
            {
                return this.Hint;
            }
            set
            {
                this.Hint = value;
            }
        }

        public virtual string Remark
        {
            get
            {
                return this.FRemark;
            }
            set
            {
                // Unlike the other setters, Remark neither calls CheckCanModify nor notifies a
                // schema change.
                this.FRemark = value;
            }
        }

        string IGSPFieldSchema.Remark
        {
            get
            {
                return this.Remark;
            }
            set
            {
                this.Remark = value;
            }
        }

        public virtual string ExtData
        {
            get
            {
                return this.FExtData;
            }
            set
            {
                TableSchema.CheckCanModify();
                this.FExtData = value;
                TableSchema.OnSchemaChanged();
            }
        }

        string IGSPFieldSchema.ExtData
        {
            get
            {
                return this.ExtData;
            }
            set
            {
                this.ExtData = value;
            }
        }

        public virtual bool IsUniCode
        {
            get
            {
                bool result = this.FIsUniCode;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                // The equality check comes before the type check. Setting true on a decimal field
                // therefore stores false and still calls OnSchemaChanged.
                if (this.FIsUniCode == value)
                {
                    return;
                }
                if (this.FDataType == TGSPDataType.dtString || this.FDataType == TGSPDataType.dtText)
                {
                    this.FIsUniCode = value;
                }
                else
                {
                    this.FIsUniCode = false;
                }
                TableSchema.OnSchemaChanged();
            }
        }

        bool IGSPFieldSchema.IsUniCode
        {
            get
            {
                return this.IsUniCode;
            }
            set
            {
                this.IsUniCode = value;
            }
        }

        public virtual int StrLength
        {
            get
            {
                int result = this.FStrLength;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                // The early return compares against the stored value. Setting 255 on a dtString
                // field stores 0, so setting 255 again runs the whole setter once more. dtText
                // accepts any value. A dtString value above 255 is reported as error 8038, and
                // other types store 0.
                if (this.FStrLength == value)
                {
                    return;
                }
                if (this.FDataType == TGSPDataType.dtText)
                {
                    this.FStrLength = value;
                }
                else
                {
                    if (this.FDataType == TGSPDataType.dtString)
                    {
                        if (value > 255)
                        {
                            BRITETIXException.BRITETIXError("字符串长度非法，必须<=255", 8038);
                        }
                        this.FStrLength = value;
                        if (this.FStrLength == 255)
                        {
                            this.FStrLength = 0;
                        }
                    }
                    else
                    {
                        this.FStrLength = 0;
                    }
                }
                TableSchema.OnSchemaChanged();
            }
        }

        int IGSPFieldSchema.StrLength
        {
            get
            {
                return this.StrLength;
            }
            set
            {
                this.StrLength = value;
            }
        }

        public virtual bool TrimSpace
        {
            get
            {
                bool result = this.FTrimSpace;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                if (this.FTrimSpace == value)
                {
                    return;
                }
                // For types other than dtString and dtText the value is ignored, but
                // OnSchemaChanged is still called; CaseSensitive below behaves the same.
                if (this.FDataType == TGSPDataType.dtString || this.FDataType == TGSPDataType.dtText)
                {
                    this.FTrimSpace = value;
                }
                TableSchema.OnSchemaChanged();
            }
        }

        bool IGSPFieldSchema.TrimSpace
        {
            get
            {
                return this.TrimSpace;
            }
            set
            {
                this.TrimSpace = value;
            }
        }

        public virtual bool CaseSensitive
        {
            get
            {
                bool result = this.FCaseSensitive;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                if (this.FCaseSensitive == value)
                {
                    return;
                }
                if (this.FDataType == TGSPDataType.dtString || this.FDataType == TGSPDataType.dtText)
                {
                    this.FCaseSensitive = value;
                }
                TableSchema.OnSchemaChanged();
            }
        }

        bool IGSPFieldSchema.CaseSensitive
        {
            get
            {
                return this.CaseSensitive;
            }
            set
            {
                this.CaseSensitive = value;
            }
        }

        public virtual byte Precision
        {
            get
            {
                byte result = this.FPrecision;
                return result;
            }
            set
            {
                string errMsg;
                TableSchema.CheckCanModify();
                // As a byte, the value cannot be negative. A non-decimal field forces 0 and
                // returns without notifying, and a decimal value above 8 is reported as error 14.
                if (this.FPrecision == value)
                {
                    return;
                }
                if (this.FDataType != TGSPDataType.dtDecimal)
                {
                    this.FPrecision = 0;
                    return;
                }
                if (value > 8)
                {
                    errMsg = string.Format("小数位数取值范围为[0, {0}]", 8);
                    BRITETIXException.BRITETIXFieldSchemaErrorFmt(errMsg, this, 14, null);
                }
                this.FPrecision = value;
                TableSchema.OnSchemaChanged();
            }
        }

        byte IGSPFieldSchema.Precision
        {
            get
            {
                return this.Precision;
            }
            set
            {
                this.Precision = value;
            }
        }

        public virtual bool IgnoreZero
        {
            get
            {
                bool result = this.FIgnoreZero;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                if (this.FIgnoreZero == value)
                {
                    return;
                }
                // A non-decimal field forces false and returns without calling OnSchemaChanged.
                if (this.FDataType != TGSPDataType.dtDecimal)
                {
                    this.FIgnoreZero = false;
                    return;
                }
                this.FIgnoreZero = value;
                TableSchema.OnSchemaChanged();
            }
        }

        bool IGSPFieldSchema.IgnoreZero
        {
            get
            {
                return this.IgnoreZero;
            }
            set
            {
                this.IgnoreZero = value;
            }
        }

        /// <summary>
        /// The base does not support this option or the ones that follow down to LookupNullStr:
        /// each reads as false, empty or lkNone, and each write reports error 42.
        /// </summary>
        public virtual bool Required
        {
            get
            {
                bool result = false;
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        bool IGSPFieldSchema.Required
        {
            get
            {
                return this.Required;
            }
            set
            {
                this.Required = value;
            }
        }

        public virtual string RequiredErrMsg
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.RequiredErrMsg
        {
            get
            {
                return this.RequiredErrMsg;
            }
            set
            {
                this.RequiredErrMsg = value;
            }
        }

        public virtual bool IsUnique
        {
            get
            {
                bool result = false;
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        bool IGSPFieldSchema.IsUnique
        {
            get
            {
                return this.IsUnique;
            }
            set
            {
                this.IsUnique = value;
            }
        }

        public virtual string IsUniqueErrMsg
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.IsUniqueErrMsg
        {
            get
            {
                return this.IsUniqueErrMsg;
            }
            set
            {
                this.IsUniqueErrMsg = value;
            }
        }

        public virtual string Constraint
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.Constraint
        {
            get
            {
                return this.Constraint;
            }
            set
            {
                this.Constraint = value;
            }
        }

        public virtual string ConstraintErrMsg
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.ConstraintErrMsg
        {
            get
            {
                return this.ConstraintErrMsg;
            }
            set
            {
                this.ConstraintErrMsg = value;
            }
        }

        /// <summary>
        /// Read-only and always false in the base class.
        /// </summary>
        public virtual bool IsNullExprField
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public virtual bool IsIndexField
        {
            get
            {
                return false;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        bool IGSPFieldSchema.IsIndexField
        {
            get
            {
                return this.IsIndexField;
            }
            set
            {
                this.IsIndexField = value;
            }
        }

        /// <summary>
        /// The setter does no modify check or notification, and the interface exposes only the
        /// getter; Compile clears the flag again.
        /// </summary>
        public virtual bool IsKeyValueMacroCode
        {
            get
            {
                return this.FIsKeyValueMacroCode;
            }
            set
            {
                this.FIsKeyValueMacroCode = value;
            }
        }

        bool IGSPFieldSchema.IsKeyValueMacroCode
        {
            get
            {
                return this.IsKeyValueMacroCode;
            }
        }

        public virtual string ReadonlyExpr
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.ReadonlyExpr
        {
            get
            {
                return this.ReadonlyExpr;
            }
            set
            {
                this.ReadonlyExpr = value;
            }
        }

        public virtual string DefaultExpr
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.DefaultExpr
        {
            get
            {
                return this.DefaultExpr;
            }
            set
            {
                this.DefaultExpr = value;
            }
        }

        public virtual TGSPLookupKind LookupKind
        {
            get
            {
                TGSPLookupKind result = TGSPLookupKind.lkNone;
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        TGSPLookupKind IGSPFieldSchema.LookupKind
        {
            get
            {
                return this.LookupKind;
            }
            set
            {
                this.LookupKind = value;
            }
        }

        public virtual string LookupList
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupList
        {
            get
            {
                return this.LookupList;
            }
            set
            {
                this.LookupList = value;
            }
        }

        public virtual string LookupSQL
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupSQL
        {
            get
            {
                return this.LookupSQL;
            }
            set
            {
                this.LookupSQL = value;
            }
        }

        public virtual string LookupTableName
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupTableName
        {
            get
            {
                return this.LookupTableName;
            }
            set
            {
                this.LookupTableName = value;
            }
        }

        public virtual string LookupDescription
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupDescription
        {
            get
            {
                return this.LookupDescription;
            }
            set
            {
                this.LookupDescription = value;
            }
        }

        public virtual string LookupResult
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupResult
        {
            get
            {
                return this.LookupResult;
            }
            set
            {
                this.LookupResult = value;
            }
        }

        public virtual string LookupCondition
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupCondition
        {
            get
            {
                return this.LookupCondition;
            }
            set
            {
                this.LookupCondition = value;
            }
        }

        public virtual string LookupNullStr
        {
            get
            {
                string result = "";
                return result;
            }
            set
            {
                BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        string IGSPFieldSchema.LookupNullStr
        {
            get
            {
                return this.LookupNullStr;
            }
            set
            {
                this.LookupNullStr = value;
            }
        }

        /// <summary>
        /// Null in the base class. BuildCalcFieldSchemaGraph adds nothing for a field unless a
        /// subclass returns a parser here.
        /// </summary>
        public virtual TGSPParser Parser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPOptimalFuncNodes OptimalFuncNodes
        {
            get
            {
                TGSPOptimalFuncNodes result = null;
                return result;
            }
        }

        /// <summary>
        /// The constraint, readonly, default and lookup parsers, along with LookupTableSchema, are
        /// all null in the base class.
        /// </summary>
        public virtual TGSPParser ConstraintParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPParser ReadonlyParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPParser DefaultExprParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPTableSchema LookupTableSchema
        {
            get
            {
                TGSPTableSchema result = null;
                return result;
            }
        }

        public virtual TGSPParser LookupDescriptionParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPParser LookupResultParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPParser LookupConditionParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPParser LookupNullStrParser
        {
            get
            {
                TGSPParser result = null;
                return result;
            }
        }

        public virtual TGSPAssocInfos AssocInfos
        {
            get
            {
                return this.FAssocInfos;
            }
        }

        /// <summary>
        /// Returns the list instance itself, so callers can change the contents that Compile
        /// clears.
        /// </summary>
        public virtual List<TGSPModifyRuleDef> AffectModifyRules
        {
            get
            {
                return this.FAffectModifyRules;
            }
        }

        public virtual List<TGSPReadonlyRuleDef> AffectReadonlyRules
        {
            get
            {
                return this.FAffectReadonlyRules;
            }
        }

        public virtual TGSPFieldEventContainer FieldEventContainer
        {
            get
            {
                return this.FFieldEventContainer;
            }
        }

        IGSPFieldEventContainer IGSPFieldSchema.FieldEventContainer
        {
            get
            {
                return this.FieldEventContainer;
            }
        }

        public virtual BRITETIXQueryDecimalEvent OnQueryDecimal
        {
            get
            {
                BRITETIXQueryDecimalEvent result = this.FOnQueryDecimal;
                return result;
            }
            set
            {
                this.FOnQueryDecimal = value;
            }
        }

        BRITETIXQueryDecimalEvent IGSPFieldSchema.OnQueryDecimal
        {
            get
            {
                return this.OnQueryDecimal;
            }
            set
            {
                this.OnQueryDecimal = value;
            }
        }

        /// <summary>
        /// Forwards to the Tag inherited from TGSPSchemaDef.
        /// </summary>
        object IGSPFieldSchema.Tag
        {
            get
            {
                return this.Tag;
            }
            set
            {
                this.Tag = value;
            }
        }

        /// <summary>
        /// Both overrides report the raw stored names and apply no fallback; RefName is the one
        /// that chooses between them.
        /// </summary>
        public override string Code
        {
            get
            {
                string result = this.FFieldName;
                return result;
            }
        }

        public override string AliasCode
        {
            get
            {
                string result = this.FAliasName;
                return result;
            }
        }

        public virtual TGSPTableSchema NestedTableSchema
        {
            get
            {
                TGSPTableSchema result = null;
                return result;
            }
        }

        /// <summary>
        /// DataOffset and ExprOffset are stored as given, without checks or notification.
        /// </summary>
        public virtual int DataOffset
        {
            get
            {
                return this.FDataOffset;
            }
            set
            {
                this.FDataOffset = value;
            }
        }

        public virtual int ExprOffset
        {
            get
            {
                return this.FExprOffset;
            }
            set
            {
                this.FExprOffset = value;
            }
        }

        public TGSPFieldSchema(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
            // The default type is written straight to the field, so the DataType setter's checks
            // and resets do not run: Precision stays 0 and TrimSpace starts false, unlike after a
            // later type change.
            this.FTableSchema = this.FOwner.Owner;
            this.FDataType = TGSPDataType.dtLongInt;
            this.FBaseDataType = BRITETIXHelper.BaseDataTypeOf(this.FDataType);
            this.FFieldEventContainer = new TGSPFieldEventContainer();
            this.FAssocInfos = new TGSPAssocInfos();
            this.FExtPropDefs = new TGSPFieldSchemaExtPropDefs(this);
            this.FApplyUpdateEnabled = true;
        }

        public virtual void Assign(IGSPFieldSchema ASource)
        {
            // Values are copied into the fields directly, skipping the property setters. Name
            // validation, FreeCodeHash and the type-dependent clamps do not run, and
            // OnSchemaChanged is called once at the end. FOriginName, FIsKeyValueMacroCode,
            // FieldKind, Index and FApplyUpdateEnabled are not copied.
            TableSchema.CheckCanModify();
            this.FFieldName = ASource.FieldName;
            this.FAliasName = ASource.AliasName;
            this.FDisplayName = ASource.DisplayName;
            this.FHint = ASource.Hint;
            this.FRemark = ASource.Remark;
            this.FExtData = ASource.ExtData;
            this.FExtPropDefs.Assign(ASource.ExtPropDefs);
            this.FDataType = ASource.DataType;
            this.FBaseDataType = BRITETIXHelper.BaseDataTypeOf(this.FDataType);
            this.FPrecision = ASource.Precision;
            this.FIgnoreZero = ASource.IgnoreZero;
            this.FIsUniCode = ASource.IsUniCode;
            // The cast to ushort wraps values outside 0 to 65535, so a source length of 70000 is
            // stored as 4464.
            this.FStrLength = (ushort)ASource.StrLength;
            this.FTrimSpace = ASource.TrimSpace;
            this.FCaseSensitive = ASource.CaseSensitive;
            this.Tag = ASource.Tag;
            TableSchema.OnSchemaChanged();
        }

        void IGSPFieldSchema.Assign(IGSPFieldSchema ASource)
        {
            Assign(ASource);
        }

        public virtual void BuildCalcFieldSchemaGraph(TGSPCalcFieldSchemaGraph AGraph)
        {
            // For each field reference in this field's parser, finds or adds a vertex for the
            // referenced field and one for this field. It then adds an edge from the referenced
            // field to this field and records the reference on the referenced field's vertex. A
            // null parser adds nothing.
            TGSPParser parser = this.Parser;
            if (parser == null)
            {
                return;
            }
            for (int i = 0; i < parser.VarCount; i++)
            {
                TGSPRefVarInfo varInfo = parser.VarInfos[i];
                if (varInfo.RefVarType() == TGSPRefVarType.rvtField)
                {
                    TGSPFieldSchema fieldSchema = ((TGSPRefFieldInfo)varInfo).FieldSchema;
                    TGSPCustomVertice vertice1 = AGraph.Find(fieldSchema);
                    if (vertice1 == null)
                    {
                        vertice1 = AGraph.AddVertice(fieldSchema);
                    }
                    // Looked up again for every field reference. A field referenced twice
                    // therefore leads to two AddEdge calls and two entries in RefFieldInfos.
                    TGSPCustomVertice vertice2 = AGraph.Find(this);
                    if (vertice2 == null)
                    {
                        vertice2 = AGraph.AddVertice(this);
                    }
                    AGraph.AddEdge(vertice1, vertice2);
                    ((TGSPCalcFieldSchemaVertice)vertice1).RefFieldInfos.Add(varInfo as TGSPRefFieldInfo);
                }
            }
        }

        /// <summary>
        /// Empty in the base class; the calculated field uses this hook to drop its parser and
        /// optimal nodes.
        /// </summary>
        internal virtual void ClearCompileData()
        {
        }

        public override void Compile()
        {
            // Derived state is reset at the start of each compile, so stale rule links do not
            // survive a recompile.
            this.FIsKeyValueMacroCode = false;
            this.FAffectModifyRules.Clear();
            this.FAffectReadonlyRules.Clear();
            // Applies only when the table allows row references. A name ending in a digit, such as
            // "Amt1", is reported as error 8030. The check reads the last character, so an empty
            // FieldName here throws IndexOutOfRangeException.
            if (this.TableSchema.RowRefEnable && this.FFieldName[this.FFieldName.Length - 1] >= '0' && this.FFieldName[this.FFieldName.Length - 1] <= '9')
            {
                BRITETIXException.BRITETIXFieldSchemaError("当前表允许行引用，字段名末尾不允许带数字", this, 8030, null);
            }
            // Extended property definitions are compiled after the name check.
            this.FExtPropDefs.Compile();
        }

        /// <summary>
        /// Empty in the base class, as are the rename hooks and SetMode below, for subclasses to
        /// override.
        /// </summary>
        internal virtual void InitFieldClassInfo()
        {
        }

        public virtual bool IsLookupField()
        {
            bool result = false;
            return result;
        }

        bool IGSPFieldSchema.IsLookupField()
        {
            return this.IsLookupField();
        }

        internal virtual void MarkOriginFieldName()
        {
            this.FOriginName = this.FFieldName;
        }

        internal virtual void ClearOriginFieldName()
        {
            this.FOriginName = "";
        }

        internal virtual void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
        }

        internal virtual void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
        }

        internal virtual void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
        }

        /// <summary>
        /// Clears association info before a compile. The calculated field rebuilds it in Compile
        /// through BuildAssocInfos.
        /// </summary>
        public virtual void PreCompile(bool AIgnoreForeignKey)
        {
            this.FAssocInfos.Clear();
        }

        public virtual void Rename(string ANewFieldName)
        {
            TableSchema.CheckCanModify();
            // A null argument throws on Trim. An empty or whitespace name, or the current name in
            // any case, returns with no change, so renaming "Amount" to " amount " does nothing.
            string errRefCode = ANewFieldName.Trim();
            if (string.IsNullOrEmpty(errRefCode) || this.FFieldName.ToLower().Equals(errRefCode.ToLower()))
            {
                return;
            }
            try
            {
                BRITETIXHelper.VerifyRefCode(errRefCode, "字段名");
            }
            catch (Exception e)
            {
                // The verification message has the untrimmed new name appended.
                BRITETIXException.BRITETIXErrorFmt(e.Message + ANewFieldName, e);
            }

            // A field whose current name is empty skips the duplicate checks and reference
            // rewriting and only gets its name set.
            if (!string.IsNullOrEmpty(this.FFieldName))
            {
                for (int i = 0; i < TableSchema.FieldSchemas.Count; i++)
                {
                    TGSPFieldSchema fs = TableSchema.FieldSchemas[i];
                    // Case-insensitive. Any field's alias, this field's own included, counts as a
                    // clash, while a field name clashes only when it belongs to another field. A
                    // field aliased "Total" renamed to "total" is reported as a duplicate.
                    if (fs.AliasName.ToLower().Equals(errRefCode.ToLower()) || fs != this && fs.FieldName.ToLower().Equals(errRefCode.ToLower()))
                    {
                        string msg = string.Format("字段名{0}重复", ANewFieldName);
                        BRITETIXException.BRITETIXErrorFmt(msg, -1);
                    }
                }
                TGSPTableSchema tableSchema;
                // With a database, the model is precompiled and every table of every database
                // rewrites its references. Without one, the owning field's table is used when this
                // table is nested (otherwise this table), and it is precompiled before rewriting.
                if (this.TableSchema.Database != null)
                {
                    TGSPModel model = this.TableSchema.Database.Model;
                    ((IGSPModelInnerIntf)model).PreCompile();
                    for (int j = 0; j < model.DatabaseCount; j++)
                    {
                        for (int k = 0; k < model[j].Tables.Count; k++)
                        {
                            model[j].Tables[k].TableSchema.OnRenameField(this, errRefCode);
                        }
                    }
                }
                else
                {
                    if (TableSchema.OwnerFieldSchema != null)
                    {
                        tableSchema = TableSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema;
                    }
                    else
                    {
                        tableSchema = TableSchema;
                    }
                    tableSchema.PreCompile(false);
                    tableSchema.OnRenameField(this, errRefCode);
                }
            }
            // References are rewritten while the old name is still in place. The setter then
            // repeats CheckCanModify and VerifyRefCode, frees the code hash and notifies the
            // change.
            this.FieldName = errRefCode;
        }

        void IGSPFieldSchema.Rename(string ANewFieldName)
        {
            Rename(ANewFieldName);
        }

        internal virtual void SetMode(TGSPMode AValue)
        {
        }
    }
}
