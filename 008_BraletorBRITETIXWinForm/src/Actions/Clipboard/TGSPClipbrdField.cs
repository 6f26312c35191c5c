/*
 * Holds one field entry of a clipboard rule, with flags for import, override and match-key that
 * are loaded from and saved to XML. Compile resolves the entry against a table schema. A name
 * starting with '*' makes it a wildcard entry and fills the owner's exclusion list. Any other
 * name, with or without a leading '&', must match a field in the schema. FieldSchema,
 * IsNestedField and IsWildcard only carry meaning once Compile has run.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class TGSPClipbrdField
    {
        private string _fieldName;
        private bool _isImportField;
        private bool _isOverrideField;
        private bool _isMatchKey;
        private IGSPFieldSchema _fieldSchema;
        private bool _isNestedField;                                //是否是子表类型
        private bool _isWildcard;                                   //是否处理表中的所有字段
        /// <summary>
        /// The owning collection, whose ExcludeFieldNames list Compile rewrites for wildcard
        /// entries.
        /// </summary>
        private TGSPClipbrdFields _owner;

        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                // The comparison uses the raw value but the stored value is trimmed, so setting "
                // Qty " stores "Qty".
                if (this._fieldName != value)
                {
                    this._fieldName = value.Trim();
                }
            }
        }
        public bool IsImportField
        {
            get { return this._isImportField; }
            set { this._isImportField = value; }
        }


        public bool IsOverrideField
        {
            get { return this._isOverrideField; }
            set { this._isOverrideField = value; }
        }

        public bool IsMatchKey
        {
            get { return this._isMatchKey; }
            set { this._isMatchKey = value; }
        }

        public IGSPFieldSchema FieldSchema
        {
            get { return this._fieldSchema; }
        }

        public bool IsNestedField
        {
            get
            {
                return this._isNestedField;
            }
        }

        public bool IsWildcard
        {
            get { return _isWildcard; }
        }

        public TGSPClipbrdField(TGSPClipbrdFields owner)
        {
            this._owner = owner;
            // New entries import and override by default, the same defaults LoadFromXML applies
            // when the XML omits these flags.
            this._isOverrideField = true;
            this._isImportField = true;
        }

        public void Compile(IGSPTableSchema tableSchema)
        {
            List<string> fieldNames = new List<string>();

            try
            {
                if (!string.IsNullOrEmpty(this.FieldName) && this.FieldName[0] == '*')
                {
                    // Semicolons are turned into commas before extraction, so "*;A;B" is handed
                    // over as "*,A,B".
                    BRITETIXHelper.ExtractMatchAllFieldNames(this._fieldName.Replace(';', ','), fieldNames);

                    // The list is cleared on every wildcard compile, so the owner keeps only the
                    // names from the last wildcard entry compiled, stored in upper case.
                    _owner.ExcludeFieldNames.Clear();

                    for (int i = 0; i < fieldNames.Count; i++)
                    {
                        _owner.ExcludeFieldNames.Add(fieldNames[i].ToUpper());
                    }

                    this._isWildcard = true;
                    this._isNestedField = false;
                    this._fieldSchema = null;
                }
                else
                {
                    this._isWildcard = false;
                    IGSPFieldSchema fieldSchema;
                    // The '&' prefix is stripped only for the lookup, and the stored name keeps
                    // it. For example, "&Qty" is looked up as "Qty".
                    if (this._fieldName != "" && this.FieldName[0] == '&')
                    {
                        fieldSchema = tableSchema.FieldSchemas.Find(this._fieldName.Substring(1));
                    }
                    else
                    {
                        fieldSchema = tableSchema.FieldSchemas.Find(this._fieldName);
                    }
                    // An unknown name throws, and FieldSchema and IsNestedField keep whatever an
                    // earlier compile left.
                    if (fieldSchema == null)
                    {
                        throw new BRITETIXException(string.Format("字段名称{0}非法", this._fieldName));
                    }
                    this._fieldSchema = fieldSchema;
                    this._isNestedField = fieldSchema.FieldKind == TGSPFieldKind.fkNestedTable;
                }
            }
            finally
            {
                fieldNames.Clear();
            }
        }

        #region 从Xml节点中加载配置信息
        /// <summary>
        /// 从Xml节点中加载配置信息
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXML(IXMLNode node, string oldVersion)
        {

            // The name is assigned directly, bypassing the trimming setter, and the loaded values
            // take effect only after the next Compile.
            this._fieldName = XmlHelper.ReadStrFromXML(node, "a:FieldName", null);
            this._isMatchKey = XmlHelper.ReadBoolFromXML(node, "a:IsMatchKey", false);
            this._isImportField = XmlHelper.ReadBoolFromXML(node, "a:IsImportField", true);
            this._isOverrideField = XmlHelper.ReadBoolFromXML(node, "a:IsOverrideField", true);
        }

        #endregion 从Xml节点中加载配置信息
        #region 保存规则到Xml节点中
        /// <summary>
        /// 保存规则到Xml节点中
        /// </summary>
        /// <param name="node"></param>
        public void SaveToXML(IXMLNode node)
        {
            // The defaults passed here are the same ones LoadFromXML reads with.
            XmlHelper.WriteStrToXML(node, "a:FieldName", this._fieldName, null);
            XmlHelper.WriteBoolToXML(node, "a:IsMatchKey", this._isMatchKey, false);
            XmlHelper.WriteBoolToXML(node, "a:IsImportField", this._isImportField, true);
            XmlHelper.WriteBoolToXML(node, "a:IsOverrideField", this._isOverrideField, true);
        }
        #endregion 保存规则到Xml节点中
    }
}
