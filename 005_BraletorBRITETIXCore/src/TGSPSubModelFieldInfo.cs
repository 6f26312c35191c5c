/*
 * Holds the settings of one field in a sub-model table, such as its name, data type, validation
 * rules, lookup source, default and read-only expressions and master-detail link, and moves them
 * to and from XML nodes and binary streams. Fields flagged as new are written in full. Other
 * fields write only the properties named in the use-property set, which LoadFromXML rebuilds from
 * the child elements it finds, so a load followed by a save reproduces the same subset. XML
 * loading picks a layout by comparing the owning model's version with fixed version strings, so
 * the owner and its version must be in place before loading. The stream format has no tags, so
 * SaveToStream and LoadFromStream must visit the same properties in the same order under the same
 * conditions. Assign copies another instance, and CanMergeFieldName tests whether two instances
 * differ in nothing stored except the field name.
 */
using System;
using System.IO;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// The constructor only stores the owning table collection; every other field stays at its
    /// language default until a load, Assign or a setter fills it.
    /// </summary>
    public class TGSPSubModelFieldInfo
    {
        private bool _isNewField;/* 新建字段时为True，打开模型时根据版本确定 */
        private string _fieldName;/* 存储字段名 */
        private string _aliasName;/* 存储字段别名 */
        private string _displayName;/* 存储字段中文名称 */
        private TGSPFieldKind _fieldKind;/* 存储字段种类 */
        private string _expression;/* 存储字段表达式 */
        /// <summary>
        /// For a field that is not new, this set names each property the field carries. Both save
        /// paths write only these names and LoadFromStream reads only these, so the set must be
        /// filled before any property value is written or read.
        /// </summary>
        private TGSPSubModelFieldPropNames _usePropNames;/* 使用属性集 */
        /// <summary>
        /// Compared, copied and saved through its AsString text form, not by reference.
        /// </summary>
        private IGSPExtPropDefs _extPropDefs;/* 存储记录集字段扩展属性定义 */
        private TGSPDataType _dataType;/* 存储字段的数据类型 */
        private int _precision;/* 存储数字精度（仅对dtFloat类型有效） */
        private int _strLength;/* 存储字符串长度（仅对dtString类型有效） */
        private bool _trimSpace;/* True存盘前进行字符串去首尾空格（仅对dtString类型有效） */
        private bool _caseSensitive;/* True时大小写敏感（仅对dtString类型有效） */
        private bool _ignoreZero;/* True时0忽略（仅对dtInteger类型有效） */
        private bool _isUnique;/* 表示检测字段唯一性 */
        private string _isUniqueErrMsg;/* 表示重复输入记录时的错误信息 */
        private bool _required;/* 字段不允许为null */
        private string _requiredErrMsg;/* 字段为null时要求返回的错误信息 */
        private TGSPLookupKind _lookupKind;/* 存储字段参照类型 */
        private string _lookupList;/* 存储列表参照对应的值列表 */
        private string _lookupSQL;/* 存储SQL参照的参照SQL */
        private string _lookupTableName;/* 存储SQL参照的参照表 */
        private string _lookupDescription;/* 存储SQL参照的显示字段 */
        private string _lookupResult;/* 存储SQL参照的结果字段 */
        private string _lookupCondition;/* 存储SQL参照的参照条件 */
        private string _lookupNullStr;/* 存储SQL参照的NULL字符串 */
        private string _defaultExpr;/* 存储缺省值表达式 */
        private string _readonlyExpr;/* 存储只读表达式 */
        private bool _aggregate;/* 存储在从表中此字段是否参加结帐 */
        private TGSPMasterDetailRelationship _relationship;/* 存储主子表关系 */
        private string _masterTableName;/* 存储主表名 */
        private string _constraint;/* 存储约束表达式 */
        private string _constraintErrMsg;	/* 存储约束错误信息 */
        private bool _isIndexField;/* 存储此字段是否为索引字段（对索引有效，对子键无用） */
        private string _enumNames;/* 存储枚举字段的枚举值，以逗号分割 */
        /// <summary>
        /// LoadFromXML reads owner.Owner.Version to choose the XML layout, so this must be non-null
        /// before loading.
        /// </summary>
        private TGSPSubModelTableInfos owner;

        /// <summary>
        /// Creates empty use-property and extension-property sets. Strings stay null, flags false,
        /// numbers zero and enums at their zero value until something assigns them.
        /// </summary>
        public TGSPSubModelFieldInfo(TGSPSubModelTableInfos owner)
        {
            this.owner = owner;
            this._usePropNames = new TGSPSubModelFieldPropNames();
            this._extPropDefs = new BRITETIXExtPropDefs();
        }
        /// <summary> 是否是新字段
        /// </summary>
        public bool IsNewField
        {
            get
            {
                return _isNewField;
            }
            set
            {
                _isNewField = value;
            }
        }
        /// <summary> 字段名
        /// </summary>
        public string FieldName
        {
            get
            {
                return _fieldName;
            }
            // Removes every space, not only the leading and trailing ones: assigning "Order No"
            // stores "OrderNo". Unlike the other string setters, null is not turned into "".
            set
            {
                if (_fieldName != value)
                {
                    _fieldName = value.Replace(" ", "");
                }
            }
        }
        /// <summary> 字段别名
        /// </summary>
        public string AliasName
        {
            get
            {
                return _aliasName;
            }
            // Null or empty input becomes "" and other text is trimmed, so after any set the
            // getter never returns null. The loaders write the backing field directly and skip
            // this trimming.
            set
            {
                if (_aliasName != value)
                {
                    _aliasName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 字段中文名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            // Same null-to-empty and trimming rule as AliasName.
            set
            {
                if (_displayName != value)
                {
                    _displayName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 字段种类
        /// </summary>
        public TGSPFieldKind FieldKind
        {
            get
            {
                return _fieldKind;
            }
            set
            {
                _fieldKind = value;
            }
        }
        /// <summary> 字段表达式
        /// </summary>
        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                // Same rule as AliasName: only the ends are trimmed, and inner whitespace of the
                // expression is kept.
                if (_expression != value)
                {
                    _expression = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 使用属性
        /// </summary>
        public TGSPSubModelFieldPropNames UsePropNames
        {
            // Returns the live set rather than a copy, so adding or removing names through it
            // changes which properties the save methods emit for a non-new field.
            get
            {
                return _usePropNames;
            }
        }
        /// <summary> 记录集字段扩展属性定义
        /// </summary>
        public IGSPExtPropDefs ExtPropDefs
        {
            get
            {
                // Also the live object; setting its AsString replaces the definitions in place.
                return _extPropDefs;
            }
        }
        /// <summary> 数据类型
        /// </summary>
        public TGSPDataType DataType
        {
            get
            {
                return _dataType;
            }
            // Changing the type does not revisit StrLength. A 255 assigned while the type was
            // dtString has already become 0, while a 255 assigned before switching to dtString
            // stays 255.
            set
            {
                _dataType = value;
            }
        }
        /// <summary> 数字精度
        /// </summary>
        public int Precision
        {
            get
            {
                return _precision;
            }
            set
            {
                _precision = value;
            }
        }
        /// <summary> 字符串长度
        /// </summary>
        public int StrLength
        {
            get
            {
                return _strLength;
            }
            // The check reads _dataType, so DataType must be assigned before StrLength; all three
            // loaders keep that order. dtText is not covered, so 255 on a dtText field stays 255.
            set
            {
                // 对于字符串类型，当_strLength为255时要变为0
                if (_dataType == TGSPDataType.dtString && value == 255)
                {
                    _strLength = 0;
                }
                else
                {
                    _strLength = value;
                }
            }
        }
        /// <summary> 首尾空格忽略
        /// </summary>
        public bool TrimSpace
        {
            get
            {
                return _trimSpace;
            }
            set
            {
                _trimSpace = value;
            }
        }
        /// <summary> 大小写敏感
        /// </summary>
        public bool CaseSensitive
        {
            get
            {
                return _caseSensitive;
            }
            set
            {
                _caseSensitive = value;
            }
        }
        /// <summary> 0忽略
        /// </summary>
        public bool IgnoreZero
        {
            get
            {
                return _ignoreZero;
            }
            set
            {
                _ignoreZero = value;
            }
        }
        /// <summary> 唯一性
        /// </summary>
        public bool IsUnique
        {
            get
            {
                return _isUnique;
            }
            set
            {
                _isUnique = value;
            }
        }
        /// <summary> 唯一性错误信息
        /// </summary>
        public string IsUniqueErrMsg
        {
            get
            {
                return _isUniqueErrMsg;
            }
            // Unlike the other message setters, this one stores the value unchanged, without
            // trimming and without turning null into "".
            set
            {
                if (_isUniqueErrMsg != value)
                {
                    _isUniqueErrMsg = value;
                }
            }
        }
        /// <summary> 允许为null
        /// </summary>
        public bool Required
        {
            get
            {
                return _required;
            }
            set
            {
                _required = value;
            }
        }
        /// <summary> 允许为null错误信息
        /// </summary>
        public string RequiredErrMsg
        {
            get
            {
                return _requiredErrMsg;
            }
            // Trimmed, with null or empty stored as "", like the other text setters.
            set
            {
                if (_requiredErrMsg != value)
                {
                    _requiredErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 字段参照类型
        /// </summary>
        public TGSPLookupKind LookupKind
        {
            get
            {
                return _lookupKind;
            }
            set
            {
                _lookupKind = value;
            }
        }
        /// <summary> 列表参照值
        /// </summary>
        public string LookupList
        {
            get
            {
                return _lookupList;
            }
            set
            {
                // Trimming applies to the whole list text only; the entries inside it are stored
                // as given.
                if (_lookupList != value)
                {
                    _lookupList = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 参照SQL
        /// </summary>
        public string LookupSQL
        {
            get
            {
                return _lookupSQL;
            }
            set
            {
                if (_lookupSQL != value)
                {
                    // The query text is trimmed at both ends; its contents are not checked here.
                    _lookupSQL = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 参照表名
        /// </summary>
        public string LookupTableName
        {
            get
            {
                return _lookupTableName;
            }
            set
            {
                if (_lookupTableName != value)
                {
                    _lookupTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 显示字段
        /// </summary>
        public string LookupDescription
        {
            get
            {
                return _lookupDescription;
            }
            set
            {
                if (_lookupDescription != value)
                {
                    _lookupDescription = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 结果字段
        /// </summary>
        public string LookupResult
        {
            get
            {
                return _lookupResult;
            }
            set
            {
                if (_lookupResult != value)
                {
                    _lookupResult = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 参照条件
        /// </summary>
        public string LookupCondition
        {
            get
            {
                return _lookupCondition;
            }
            set
            {
                if (_lookupCondition != value)
                {
                    _lookupCondition = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> NULL字符串
        /// </summary>
        public string LookupNullStr
        {
            get
            {
                return _lookupNullStr;
            }
            set
            {
                if (_lookupNullStr != value)
                {
                    _lookupNullStr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 缺省值表达式
        /// </summary>
        public string DefaultExpr
        {
            get
            {
                return _defaultExpr;
            }
            set
            {
                if (_defaultExpr != value)
                {
                    _defaultExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 只读表达式
        /// </summary>
        public string ReadonlyExpr
        {
            get
            {
                return _readonlyExpr;
            }
            set
            {
                if (_readonlyExpr != value)
                {
                    _readonlyExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 从表字段是否参加结帐
        /// </summary>
        public bool Aggregate
        {
            get
            {
                return _aggregate;
            }
            set
            {
                _aggregate = value;
            }
        }
        /// <summary> 主子表关系
        /// </summary>
        public TGSPMasterDetailRelationship Relationship
        {
            get
            {
                return _relationship;
            }
            set
            {
                _relationship = value;
            }
        }
        /// <summary> 主表名
        /// </summary>
        public string MasterTableName
        {
            get
            {
                return _masterTableName;
            }
            set
            {
                if (_masterTableName != value)
                {
                    _masterTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 约束表达式
        /// </summary>
        public string Constraint
        {
            get
            {
                return _constraint;
            }
            set
            {
                if (_constraint != value)
                {
                    _constraint = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 约束错误信息
        /// </summary>
        public string ConstraintErrMsg
        {
            get
            {
                return _constraintErrMsg;
            }
            set
            {
                if (_constraintErrMsg != value)
                {
                    _constraintErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 是否是索引字段
        /// </summary>
        public bool IsIndexField
        {
            get
            {
                return _isIndexField;
            }
            set
            {
                _isIndexField = value;
            }
        }
        /// <summary> 枚举字段的枚举值
        /// </summary>
        public string EnumNames
        {
            get
            {
                return _enumNames;
            }
            set
            {
                if (_enumNames != value)
                {
                    _enumNames = string.IsNullOrEmpty(value) ? "" : value.Trim();
                }
            }
        }
        /// <summary> 从XML文件加载数据
        /// </summary>
        public void LoadFromXML(IXMLNode node)
        {
            /* DetachCalcRelation */
            bool isDetachCalcRelation;
            // Picks how the new-field flag and detach flag are read. Below 2.0.2 the flag comes
            // from the FieldInfoType attribute, compared with "NewField" ignoring case, and
            // detaching is the inverse of a:IsCalcField. Below 2.0.6 both come from child
            // elements. From 2.0.6 the flag is the IsNewField attribute and detaching is off. The
            // flag has to be set first because FindProp depends on it.
            if (owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.2"))
            {
                /* IsNewField1 */
                _isNewField = (node.Attributes["FieldInfoType"].AsString.Trim().ToLower().Equals("NewField".ToLower()));
                isDetachCalcRelation = !BRITETIXHelper.ReadBoolFromXML(node, "a:IsCalcField", true);
            }
            else if (owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.6"))
            {
                /* IsNewField1 */
                _isNewField = (BRITETIXHelper.ReadBoolFromXML(node, "a:IsNewField", true));
                isDetachCalcRelation = (BRITETIXHelper.ReadBoolFromXML(node, "a:DetachCalcRelation", true));
            }
            else
            {
                _isNewField = node.Attributes["IsNewField"].AsBoolean;
                isDetachCalcRelation = false;
            }
            // The field name moved from a child element to an attribute at 2.0.4. This threshold
            // is separate from the other two, so a 2.0.3 file reads both flags from child
            // elements, reads the name from a child element, and reads its body in the layout used
            // below 2.0.5.
            if (owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.4"))
            {
                _fieldName = BRITETIXHelper.ReadStrFromXML(node, "a:FieldName", null);
            }
            else
            {
                _fieldName = node.Attributes["FieldName"].AsString;
            }

            // Below 2.0.5 every property is read with a fallback, and the use-property set is
            // stored as text. From 2.0.5 the set is rebuilt from the elements that are actually
            // present.
            if (owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.5"))
            {
                _expression = BRITETIXHelper.ReadStrFromXML(node, "a:Expression", null);
                _aliasName = BRITETIXHelper.ReadStrFromXML(node, "a:AliasName", null);
                _displayName = BRITETIXHelper.ReadStrFromXML(node, "a:DisplayName", null);
                _extPropDefs.AsString = BRITETIXHelper.ReadStrFromXML(node, "a:ExtPropDefs", null);
                // A missing DataType falls back to dtString, the same fallback the newer layout
                // uses.
                _dataType = BRITETIXHelper.StrToBRITETIXDataType(BRITETIXHelper.ReadStrFromXML(node, "a:DataType", "dtString"));
                _precision = BRITETIXHelper.ReadIntFromXML(node, "a:Precision", 0);
                _isIndexField = BRITETIXHelper.ReadBoolFromXML(node, "a:IsIndexField", true);
                // Loaded from its stored text instead of being rebuilt element by element.
                _usePropNames.AsString = BRITETIXHelper.ReadStrFromXML(node, "a:UsePropNames", null);

                // Chooses the fallback for a missing FieldKind element: fkCalc for new or detached
                // fields, fkNormalData otherwise.
                if (_isNewField || isDetachCalcRelation)
                {
                    _fieldKind = BRITETIXHelper.StrToFieldKind(BRITETIXHelper.ReadStrFromXML(node, "a:FieldKind", "fkCalc"));
                }
                else
                {
                    _fieldKind = BRITETIXHelper.StrToFieldKind(BRITETIXHelper.ReadStrFromXML(node, "a:FieldKind", "fkNormalData"));
                }
                // The flags then override whatever was read. Detached gives fkNormalData and new
                // gives fkCalc, and detached wins when both are set. The stored FieldKind survives
                // only when neither flag is set.
                if (isDetachCalcRelation)
                {
                    _fieldKind = TGSPFieldKind.fkNormalData;
                }
                else if (_isNewField)
                {
                    _fieldKind = TGSPFieldKind.fkCalc;
                }
                // A non-new field writes only listed properties, so FieldKind is listed here to
                // make both save paths write the fkNormalData kind just assigned.
                if (isDetachCalcRelation && !_isNewField)
                {
                    _usePropNames.Add("FieldKind");
                }
                // Goes through the StrLength setter after _dataType has been read, so a stored 255
                // on a dtString field loads as 0.
                StrLength = BRITETIXHelper.ReadIntFromXML(node, "a:StrLength", 0);
                _trimSpace = BRITETIXHelper.ReadBoolFromXML(node, "a:TrimSpace", true);
                _caseSensitive = BRITETIXHelper.ReadBoolFromXML(node, "a:CaseSensitive", true);
                _ignoreZero = BRITETIXHelper.ReadBoolFromXML(node, "a:IgnoreZero", true);
                _isUnique = BRITETIXHelper.ReadBoolFromXML(node, "a:IsUnique", true);
                _isUniqueErrMsg = BRITETIXHelper.ReadStrFromXML(node, "a:IsUniqueErrMsg", null);
                _required = BRITETIXHelper.ReadBoolFromXML(node, "a:Required", true);
                _requiredErrMsg = BRITETIXHelper.ReadStrFromXML(node, "a:RequiredErrMsg", null);
                _constraint = BRITETIXHelper.ReadStrFromXML(node, "a:Constraint", null);
                _constraintErrMsg = BRITETIXHelper.ReadStrFromXML(node, "a:ConstraintErrMsg", null);
                _lookupKind = BRITETIXHelper.StrToLookupKind(BRITETIXHelper.ReadStrFromXML(node, "a:LookupKind", null));
                _lookupList = BRITETIXHelper.ReadStrFromXML(node, "a:LookupList", null);
                _lookupSQL = BRITETIXHelper.ReadStrFromXML(node, "a:LookupSQL", null);
                _lookupTableName = BRITETIXHelper.ReadStrFromXML(node, "a:LookupTableName", null);
                _lookupDescription = BRITETIXHelper.ReadStrFromXML(node, "a:LookupDescription", null);
                _lookupResult = BRITETIXHelper.ReadStrFromXML(node, "a:LookupResult", null);
                _lookupCondition = BRITETIXHelper.ReadStrFromXML(node, "a:LookupCondition", null);
                _lookupNullStr = BRITETIXHelper.ReadStrFromXML(node, "a:LookupNullStr", null);
                _defaultExpr = BRITETIXHelper.ReadStrFromXML(node, "a:DefaultExpr", null);
                _readonlyExpr = BRITETIXHelper.ReadStrFromXML(node, "a:ReadonlyExpr", null);
                _aggregate = BRITETIXHelper.ReadBoolFromXML(node, "a:Aggregate", true);
                _relationship = BRITETIXHelper.StrToMasterDetailRelationship(BRITETIXHelper.ReadStrFromXML(node, "a:Relationship", null));
                _masterTableName = BRITETIXHelper.ReadStrFromXML(node, "a:MasterTableName", null);
                _enumNames = BRITETIXHelper.ReadStrFromXML(node, "a:EnumNames", null);
            }
            else
            {
                // Cleared because FindProp adds back each property it finds. For a new field the
                // set stays empty, since FindProp adds nothing then.
                _usePropNames.Clear();

                IXMLNode oNode;

                if (FindProp("Expression", node, out oNode))
                {
                    _expression = oNode.AsString;
                }
                if (FindProp("AliasName", node, out oNode))
                {
                    _aliasName = oNode.AsString;
                }
                if (FindProp("DisplayName", node, out oNode))
                {
                    _displayName = oNode.AsString;
                }
                if (FindProp("ExtPropDefs", node, out oNode))
                {
                    _extPropDefs.AsString = oNode.AsString;
                }
                // Missing DataType, FieldKind, StrLength, TrimSpace, LookupKind and Relationship
                // get the same fallbacks that SaveToXML passes as defaults. Any other missing
                // property keeps the value this instance held before the call.
                if (FindProp("DataType", node, out oNode))
                {
                    _dataType = BRITETIXHelper.StrToBRITETIXDataType(oNode.AsString);
                }
                else
                {
                    _dataType = TGSPDataType.dtString;
                }
                if (FindProp("Precision", node, out oNode))
                {
                    _precision = oNode.AsInteger;
                }
                if (FindProp("IsIndexField", node, out oNode))
                {
                    _isIndexField = oNode.AsBoolean;
                }
                if (FindProp("FieldKind", node, out oNode))
                {
                    _fieldKind = BRITETIXHelper.StrToFieldKind(oNode.AsString);
                }
                else
                {
                    _fieldKind = TGSPFieldKind.fkNormalData;
                }

                // Set through the property for the 255-to-0 rule; an absent element gives 0.
                if (FindProp("StrLength", node, out oNode))
                {
                    StrLength = oNode.AsInteger;
                }
                else
                {
                    StrLength = 0;
                }
                if (FindProp("TrimSpace", node, out oNode))
                {
                    _trimSpace = oNode.AsBoolean;
                }
                else
                {
                    // True here matches the default of true that SaveToXML passes for TrimSpace.
                    _trimSpace = true;
                }
                if (FindProp("CaseSensitive", node, out oNode))
                {
                    _caseSensitive = oNode.AsBoolean;
                }
                if (FindProp("IgnoreZero", node, out oNode))
                {
                    _ignoreZero = oNode.AsBoolean;
                }
                if (FindProp("IsUnique", node, out oNode))
                {
                    _isUnique = oNode.AsBoolean;
                }
                if (FindProp("IsUniqueErrMsg", node, out oNode))
                {
                    _isUniqueErrMsg = oNode.AsString;
                }
                if (FindProp("Required", node, out oNode))
                {
                    _required = oNode.AsBoolean;
                }
                if (FindProp("RequiredErrMsg", node, out oNode))
                {
                    _requiredErrMsg = oNode.AsString;
                }
                if (FindProp("Constraint", node, out oNode))
                {
                    _constraint = oNode.AsString;
                }
                if (FindProp("ConstraintErrMsg", node, out oNode))
                {
                    _constraintErrMsg = oNode.AsString;
                }
                if (FindProp("LookupKind", node, out oNode))
                {
                    _lookupKind = BRITETIXHelper.StrToLookupKind(oNode.AsString);
                }
                else
                {
                    _lookupKind = TGSPLookupKind.lkNone;
                }
                if (FindProp("LookupList", node, out oNode))
                {
                    _lookupList = oNode.AsString;
                }
                if (FindProp("LookupSQL", node, out oNode))
                {
                    _lookupSQL = oNode.AsString;
                }
                if (FindProp("LookupTableName", node, out oNode))
                {
                    _lookupTableName = oNode.AsString;
                }
                if (FindProp("LookupDescription", node, out oNode))
                {
                    _lookupDescription = oNode.AsString;
                }
                if (FindProp("LookupResult", node, out oNode))
                {
                    _lookupResult = oNode.AsString;
                }
                if (FindProp("LookupCondition", node, out oNode))
                {
                    _lookupCondition = oNode.AsString;
                }
                if (FindProp("LookupNullStr", node, out oNode))
                {
                    _lookupNullStr = oNode.AsString;
                }
                if (FindProp("DefaultExpr", node, out oNode))
                {
                    _defaultExpr = oNode.AsString;
                }
                if (FindProp("ReadonlyExpr", node, out oNode))
                {
                    _readonlyExpr = oNode.AsString;
                }
                if (FindProp("Aggregate", node, out oNode))
                {
                    _aggregate = oNode.AsBoolean;
                }
                if (FindProp("Relationship", node, out oNode))
                {
                    _relationship = BRITETIXHelper.StrToMasterDetailRelationship(oNode.AsString);
                }
                else
                {
                    _relationship = TGSPMasterDetailRelationship.mdrOneToMany;
                }
                if (FindProp("MasterTableName", node, out oNode))
                {
                    _masterTableName = oNode.AsString;
                }
                if (FindProp("EnumNames", node, out oNode))
                {
                    _enumNames = oNode.AsString;
                }
            }
        }
        /// <summary> 保存到XML文件
        /// </summary>
        public void SaveToXML(IXMLNode node)
        {
            // Writes the name as an attribute and the other properties as "a:" child elements,
            // which is the layout LoadFromXML reads from 2.0.6.
            node.Attributes["FieldName"].AsString = _fieldName;

            // A name containing '*' ends the write right after the name, so no other property is
            // stored. SaveToStream and LoadFromStream stop at the same point.
            if (_fieldName.IndexOf('*') >= 0)
            {
                return;
            }

            // Written only when true, so a non-new field carries no IsNewField attribute.
            if (_isNewField)
            {
                node.Attributes["IsNewField"].AsBoolean = true;
            }

            // Each writer below handles two cases. A new field emits every property and hands the
            // default to the helper. An existing field emits only properties listed in the
            // use-property set.
            WriteStrProp("AliasName", node, _aliasName);
            WriteStrProp("DisplayName", node, _displayName);
            WriteStrProp("Expression", node, _expression);
            WriteStrProp("ExtPropDefs", node, _extPropDefs.AsString);
            // Enum values are written as text names, with the same defaults LoadFromXML falls back
            // to when an element is absent.
            WriteStrProp("DataType", node, BRITETIXHelper.BRITETIXDataTypeToStr(_dataType), "dtString");
            WriteIntProp("Precision", node, _precision);
            WriteBoolProp("IsIndexField", node, _isIndexField);
            WriteStrProp("FieldKind", node, BRITETIXHelper.FieldKindToStr(_fieldKind), "fkNormalData");
            // StrLength, TrimSpace and CaseSensitive are saved only for dtString and dtText. For
            // other types they are dropped, even when listed.
            if (DataType == TGSPDataType.dtString || DataType == TGSPDataType.dtText)
            {
                WriteIntProp("StrLength", node, _strLength);
                WriteBoolProp("TrimSpace", node, _trimSpace, true);
                WriteBoolProp("CaseSensitive", node, _caseSensitive);
            }
            WriteBoolProp("IgnoreZero", node, _ignoreZero);
            WriteBoolProp("IsUnique", node, _isUnique);
            WriteStrProp("IsUniqueErrMsg", node, _isUniqueErrMsg);
            WriteBoolProp("Required", node, _required);
            WriteStrProp("RequiredErrMsg", node, _requiredErrMsg);
            WriteStrProp("Constraint", node, _constraint);
            WriteStrProp("ConstraintErrMsg", node, _constraintErrMsg);
            WriteStrProp("LookupKind", node, BRITETIXHelper.LookupKindToStr(_lookupKind), "lkNone");
            WriteStrProp("LookupList", node, _lookupList);
            WriteStrProp("LookupSQL", node, _lookupSQL);
            WriteStrProp("LookupTableName", node, _lookupTableName);
            WriteStrProp("LookupDescription", node, _lookupDescription);
            WriteStrProp("LookupResult", node, _lookupResult);
            WriteStrProp("LookupCondition", node, _lookupCondition);
            WriteStrProp("LookupNullStr", node, _lookupNullStr);
            WriteStrProp("DefaultExpr", node, _defaultExpr);
            WriteStrProp("ReadonlyExpr", node, _readonlyExpr);
            WriteBoolProp("Aggregate", node, _aggregate);
            WriteStrProp("Relationship", node, BRITETIXHelper.MasterDetailRelationshipToStr(_relationship), "mdrOneToMany");
            WriteStrProp("MasterTableName", node, _masterTableName);
            WriteStrProp("EnumNames", node, _enumNames);
        }
        /// <summary> 赋值
        /// </summary>
        public void Assign(TGSPSubModelFieldInfo source)
        {
            // Copies straight into the backing fields, so setter rules such as trimming and the
            // 255-to-0 length rule are not applied again. The owner reference is not copied. The
            // use-property set goes through its own Assign and the extension definitions through
            // AsString, so neither object reference is taken from the source.
            _isNewField = source.IsNewField;
            _usePropNames.Assign(source.UsePropNames);
            _fieldName = source.FieldName;
            _aliasName = source.AliasName;
            _displayName = source.DisplayName;
            _expression = source.Expression;
            _extPropDefs.AsString = source.ExtPropDefs.AsString;
            _dataType = source.DataType;
            _precision = source.Precision;
            _isIndexField = source.IsIndexField;
            _fieldKind = source.FieldKind;
            _strLength = source.StrLength;
            _trimSpace = source.TrimSpace;
            _caseSensitive = source.CaseSensitive;
            _ignoreZero = source.IgnoreZero;
            _isUnique = source.IsUnique;
            _isUniqueErrMsg = source.IsUniqueErrMsg;
            _required = source.Required;
            _requiredErrMsg = source.RequiredErrMsg;
            _lookupKind = source.LookupKind;
            _lookupList = source.LookupList;
            _lookupSQL = source.LookupSQL;
            _lookupTableName = source.LookupTableName;
            _lookupDescription = source.LookupDescription;
            _lookupResult = source.LookupResult;
            _lookupCondition = source.LookupCondition;
            _lookupNullStr = source.LookupNullStr;
            _defaultExpr = source.DefaultExpr;
            _readonlyExpr = source.ReadonlyExpr;
            _aggregate = source.Aggregate;
            _relationship = source.Relationship;
            _masterTableName = source.MasterTableName;
            _constraint = source.Constraint;
            _constraintErrMsg = source.ConstraintErrMsg;
            _enumNames = source.EnumNames;
        }

        #region -----private methods-----
        /// <summary> 查找属性
        /// </summary>
        private bool FindProp(string propName, IXMLNode node, out IXMLNode oNode)
        {
            // Looks up the "a:" child element of that name; a null result means the property is
            // absent.
            oNode = node.Childs["a:" + propName];

            bool Result = (oNode != null);

            // Records a found property only for an existing field; this is how the use-property
            // set comes to mirror the loaded XML. LoadFromXML must therefore set _isNewField
            // before its first FindProp call.
            if (Result && (!_isNewField))
            {
                _usePropNames.Add(propName);
            }

            return Result;
        }
        /// <summary> 写bool属性
        /// </summary>
        private void WriteBoolProp(string propName, IXMLNode node, bool value, bool defVal)
        {
            // For a new field the helper receives the default, for example true for TrimSpace. For
            // an existing field a listed property is always added as a child, even when it equals
            // the default, and an unlisted one is skipped.
            if (_isNewField)
            {
                BRITETIXHelper.WriteBoolToXML(node, "a:" + propName, value, defVal);
            }
            else
            {
                if (UsePropNames.Existed(propName))
                {
                    IXMLNode newNode = node.AddChild("a:" + propName);
                    newNode.AsBoolean = value;
                }
            }
        }
        /// <summary>
        /// Overload that uses false as the default.
        /// </summary>
        private void WriteBoolProp(string propName, IXMLNode node, bool value)
        {
            WriteBoolProp(propName, node, value, false);
        }
        /// <summary> 写str属性
        /// </summary>
        private void WriteStrProp(string propName, IXMLNode node, string value, string defVal)
        {
            // Same two cases as WriteBoolProp, for text values.
            if (_isNewField)
            {
                BRITETIXHelper.WriteStrToXML(node, "a:" + propName, value, defVal);
            }
            else
            {
                if (_usePropNames.Existed(propName))
                {
                    IXMLNode newNode = node.AddChild("a:" + propName);
                    newNode.AsString = value;
                }
            }
        }
        /// <summary>
        /// Overload that uses "" as the default.
        /// </summary>
        private void WriteStrProp(string propName, IXMLNode node, string value)
        {
            WriteStrProp(propName, node, value, "");
        }
        /// <summary> 写int属性
        /// </summary>
        private void WriteIntProp(string propName, IXMLNode node, int value, int defVal)
        {
            // Same two cases as WriteBoolProp, for integers.
            if (_isNewField)
            {
                BRITETIXHelper.WriteIntToXML(node, "a:" + propName, value, defVal);
            }
            else
            {
                if (_usePropNames.Existed(propName))
                {
                    IXMLNode newNode = node.AddChild("a:" + propName);
                    newNode.AsInteger = value;
                }
            }
        }
        /// <summary>
        /// Overload that uses 0 as the default, which matches LoadFromXML's fallback for a missing
        /// StrLength.
        /// </summary>
        private void WriteIntProp(string propName, IXMLNode node, int value)
        {
            WriteIntProp(propName, node, value, 0);
        }
        /// <summary>
        /// True only when every stored property except the field name is equal, including the
        /// new-field flag and both sets compared as text. Strings compare by value, so null and ""
        /// count as different, and the owner is ignored.
        /// </summary>
        public bool CanMergeFieldName(TGSPSubModelFieldInfo fieldInfo)
        {
            bool Result = (fieldInfo._isNewField == _isNewField &&
                fieldInfo._usePropNames.AsString == _usePropNames.AsString &&
                fieldInfo._aliasName == _aliasName && fieldInfo._displayName == _displayName &&
                fieldInfo._expression == _expression && fieldInfo._extPropDefs.AsString == _extPropDefs.AsString &&
                fieldInfo._dataType == _dataType && fieldInfo._precision == _precision && fieldInfo._isIndexField == _isIndexField && fieldInfo._fieldKind == _fieldKind &&
                fieldInfo._strLength == _strLength && fieldInfo._trimSpace == _trimSpace && fieldInfo._caseSensitive == _caseSensitive && fieldInfo._ignoreZero == _ignoreZero &&
                fieldInfo._isUnique == _isUnique && fieldInfo._isUniqueErrMsg == _isUniqueErrMsg &&
                fieldInfo._required == _required && fieldInfo._requiredErrMsg == _requiredErrMsg &&
                fieldInfo._constraint == _constraint && fieldInfo._constraintErrMsg == _constraintErrMsg &&
                fieldInfo._lookupKind == _lookupKind && fieldInfo._lookupList == _lookupList && fieldInfo._lookupSQL == _lookupSQL &&
                fieldInfo._lookupTableName == _lookupTableName && fieldInfo._lookupDescription == _lookupDescription && fieldInfo._lookupResult == _lookupResult &&
                fieldInfo._lookupCondition == _lookupCondition && fieldInfo._lookupNullStr == _lookupNullStr &&
                fieldInfo._defaultExpr == _defaultExpr && fieldInfo._readonlyExpr == _readonlyExpr &&
                fieldInfo._aggregate == _aggregate && fieldInfo._relationship == _relationship && fieldInfo._masterTableName == _masterTableName &&
                fieldInfo._enumNames == _enumNames);
            return Result;
        }
        #endregion

        #region -----  从Stream加载、保存数据  -----
        /// <summary>
        /// Writes in this order: the use-property set, the name, then, unless the name contains
        /// '*', the new-field flag and each property. Nothing labels the values, so LoadFromStream
        /// depends on this exact order and on the same inclusion test for each property.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            this._usePropNames.SaveToStream(stream);
            BRITETIXHelper.WriteShortStringToStream(stream, this._fieldName);

            if (this._fieldName.IndexOf('*') >= 0)
            {
                return;
            }
            // Written before any property so the reader knows whether to read every property or
            // only the listed ones.
            BRITETIXHelper.WriteBoolToStream(stream, this._isNewField);
            this.WriteStrProp("AliasName", stream, this._aliasName);
            this.WriteStrProp("DisplayName", stream, this._displayName);
            this.WriteStrProp("Expression", stream, this._expression);
            this.WriteStrProp("ExtPropDefs", stream, this._extPropDefs.AsString);
            // Enum values go out as their text names and are converted back on load. No default is
            // passed, so a new field writes even default names.
            this.WriteStrProp("DataType", stream, BRITETIXHelper.BRITETIXDataTypeToStr(this._dataType));
            this.WriteIntProp("Precision", stream, this._precision);
            this.WriteBoolProp("IsIndexField", stream, this._isIndexField);
            this.WriteStrProp("FieldKind", stream, BRITETIXHelper.FieldKindToStr(this._fieldKind));
            // This test must give the same answer when reading; LoadFromStream ensures that by
            // reading DataType before it.
            if (this._dataType == TGSPDataType.dtString || this._dataType == TGSPDataType.dtText)
            {
                this.WriteIntProp("StrLength", stream, this._strLength);
                this.WriteBoolProp("TrimSpace", stream, this._trimSpace);
                this.WriteBoolProp("CaseSensitive", stream, this._caseSensitive);
            }
            this.WriteBoolProp("IgnoreZero", stream, this._ignoreZero);
            this.WriteBoolProp("IsUnique", stream, this._isUnique);
            this.WriteStrProp("IsUniqueErrMsg", stream, this._isUniqueErrMsg);
            this.WriteBoolProp("Required", stream, this._required);
            this.WriteStrProp("RequiredErrMsg", stream, this._requiredErrMsg);
            this.WriteStrProp("Constraint", stream, this._constraint);
            this.WriteStrProp("ConstraintErrMsg", stream, this._constraintErrMsg);
            this.WriteStrProp("LookupKind", stream, BRITETIXHelper.LookupKindToStr(this._lookupKind));
            this.WriteStrProp("LookupList", stream, this._lookupList);
            this.WriteStrProp("LookupSQL", stream, this._lookupSQL);
            this.WriteStrProp("LookupTableName", stream, this._lookupTableName);
            this.WriteStrProp("LookupDescription", stream, this._lookupDescription);
            this.WriteStrProp("LookupResult", stream, this._lookupResult);
            this.WriteStrProp("LookupCondition", stream, this._lookupCondition);
            this.WriteStrProp("LookupNullStr", stream, this._lookupNullStr);
            this.WriteStrProp("DefaultExpr", stream, this._defaultExpr);
            this.WriteStrProp("ReadonlyExpr", stream, this._readonlyExpr);
            this.WriteBoolProp("Aggregate", stream, this._aggregate);
            this.WriteStrProp("Relationship", stream, BRITETIXHelper.MasterDetailRelationshipToStr(this._relationship));
            this.WriteStrProp("MasterTableName", stream, this._masterTableName);
            this.WriteStrProp("EnumNames", stream, this._enumNames);
        }

        /// <summary>
        /// Unlike the XML writers there is no default. A new field writes every value, an existing
        /// field writes only listed ones, and a skipped value leaves no bytes in the stream.
        /// </summary>
        private void WriteBoolProp(string propName, Stream stream, bool value)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                BRITETIXHelper.WriteBoolToStream(stream, value);
            }
        }
        /// <summary>
        /// Text uses the memo writer, which pairs with ReadMemoFromStream in ReadStrProp.
        /// </summary>
        private void WriteStrProp(string propName, Stream stream, string value)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                BRITETIXHelper.WriteMemoToStream(stream, value);
            }
        }
        /// <summary>
        /// Same inclusion test, for integers.
        /// </summary>
        private void WriteIntProp(string propName, Stream stream, int value)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                BRITETIXHelper.WriteIntToStream(stream, value);
            }
        }
        public void LoadFromStream(Stream stream)
        {
            // s and n are reused scratch values for properties that are converted or passed
            // through a setter before they are stored.
            string s = "";
            int n = 0;
            // Loaded first because every property read below uses this set to decide whether bytes
            // follow.
            this._usePropNames.LoadFromStream(stream);
            this._fieldName = BRITETIXHelper.ReadStrFromStream(stream);
            // A name containing '*' ends the read, mirroring SaveToStream, and leaves all other
            // fields as they were.
            if (this._fieldName.IndexOf('*') >= 0)
            {
                return;
            }
            // Must be read before any property, since the Read*Prop helpers test it.
            this._isNewField = BRITETIXHelper.ReadBoolFromStream(stream);
            this.ReadStrProp("AliasName", ref this._aliasName, stream);
            this.ReadStrProp("DisplayName", ref this._displayName, stream);
            this.ReadStrProp("Expression", ref this._expression, stream);
            this.ReadStrProp("ExtPropDefs", ref s, stream);
            this._extPropDefs.AsString = s;
            // If DataType is unlisted, ReadStrProp sets s to "", and the empty check leaves
            // _dataType unchanged instead of converting an empty name. FieldKind, LookupKind and
            // Relationship follow the same pattern.
            this.ReadStrProp("DataType", ref s, stream);
            if (!string.IsNullOrEmpty(s))
            {
                this._dataType = BRITETIXHelper.StrToBRITETIXDataType(s);
            }
            // An unlisted Precision comes back as 0 and replaces the previous value.
            this.ReadIntProp("Precision", ref n, stream);
            this._precision = n;
            this.ReadBoolProp("IsIndexField", ref this._isIndexField, stream);
            this.ReadStrProp("FieldKind", ref s, stream);
            if (!string.IsNullOrEmpty(s))
            {
                this._fieldKind = BRITETIXHelper.StrToFieldKind(s);
            }
            if (TGSPDataType.dtString == this._dataType || TGSPDataType.dtText == this._dataType)
            {
                // Read through the setter after _dataType is known, so 255 on a dtString field
                // becomes 0.
                this.ReadIntProp("StrLength", ref n, stream);
                this.StrLength = n;
                // An unlisted TrimSpace reads as false here, whereas LoadFromXML defaults a
                // missing one to true.
                this.ReadBoolProp("TrimSpace", ref this._trimSpace, stream);
                this.ReadBoolProp("CaseSensitive", ref this._caseSensitive, stream);
            }
            this.ReadBoolProp("IgnoreZero", ref this._ignoreZero, stream);
            this.ReadBoolProp("IsUnique", ref this._isUnique, stream);
            this.ReadStrProp("IsUniqueErrMsg", ref this._isUniqueErrMsg, stream);
            this.ReadBoolProp("Required", ref this._required, stream);
            this.ReadStrProp("RequiredErrMsg", ref this._requiredErrMsg, stream);
            this.ReadStrProp("Constraint", ref this._constraint, stream);
            this.ReadStrProp("ConstraintErrMsg", ref this._constraintErrMsg, stream);
            this.ReadStrProp("LookupKind", ref s, stream);
            if (!string.IsNullOrEmpty(s))
            {
                this._lookupKind = BRITETIXHelper.StrToLookupKind(s);
            }
            this.ReadStrProp("LookupList", ref this._lookupList, stream);
            this.ReadStrProp("LookupSQL", ref this._lookupSQL, stream);
            this.ReadStrProp("LookupTableName", ref this._lookupTableName, stream);
            this.ReadStrProp("LookupDescription", ref this._lookupDescription, stream);
            this.ReadStrProp("LookupResult", ref this._lookupResult, stream);
            this.ReadStrProp("LookupCondition", ref this._lookupCondition, stream);
            this.ReadStrProp("LookupNullStr", ref this._lookupNullStr, stream);
            this.ReadStrProp("DefaultExpr", ref this._defaultExpr, stream);
            this.ReadStrProp("ReadonlyExpr", ref this._readonlyExpr, stream);
            this.ReadBoolProp("Aggregate", ref this._aggregate, stream);
            this.ReadStrProp("Relationship", ref s, stream);
            if (!string.IsNullOrEmpty(s))
            {
                this._relationship = BRITETIXHelper.StrToMasterDetailRelationship(s);
            }
            this.ReadStrProp("MasterTableName", ref this._masterTableName, stream);
            this.ReadStrProp("EnumNames", ref this._enumNames, stream);
        }
        /// <summary>
        /// Reads a value only when the writer would have written one. Otherwise it stores false and
        /// leaves the stream untouched, so the reading position stays aligned with the writer's
        /// sequence.
        /// </summary>
        public void ReadBoolProp(string propName, ref bool value, Stream stream)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                value = BRITETIXHelper.ReadBoolFromStream(stream);
            }
            else
            {
                value = false;
            }
        }
        /// <summary>
        /// Same test as ReadBoolProp; the fallback is "".
        /// </summary>
        public void ReadStrProp(string propName, ref string value, Stream stream)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                value = BRITETIXHelper.ReadMemoFromStream(stream);
            }
            else
            {
                value = "";
            }
        }
        /// <summary>
        /// Same test as ReadBoolProp; the fallback is 0.
        /// </summary>
        public void ReadIntProp(string propName, ref int value, Stream stream)
        {
            if (this._isNewField || this._usePropNames.Existed(propName))
            {
                value = BRITETIXHelper.ReadIntFromStream(stream);
            }
            else
            {
                value = 0;
            }
        }
        #endregion
    }
}
