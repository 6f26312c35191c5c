/*
 * Holds one column definition from a table script. It covers the field name, a data type with an
 * integer extension value, and flags for identity, primary key, reference, unique, clustered,
 * nullability, index and cascades, plus DEFAULT and CHECK expressions kept as nested expression
 * statements. ParseText reads the name, a colon, the type and an optional bracketed number, then
 * loops over keyword clauses in any order until the text runs out. CheckSyntax validates the
 * stored values again at the offsets recorded during parsing, and GetGQLText writes them back in a
 * fixed clause order. The two expression objects are created once in Initialize, and Assign,
 * Clear, CheckSyntax and constant and parameter substitution forward to them.
 */
using System;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
    /// <summary>
    /// gql字段定义类
    /// </summary>
    public class TGQLFieldDef : TGQLObject
    {
        /// <summary>
        /// 字段名
        /// </summary>
        private string _fieldName = string.Empty;

        /// <summary>
        /// 数据类型
        /// </summary>
        private TGQLDataType _dataType;

        /// <summary>
        /// 数据类型扩展信息
        /// </summary>
        private int _dataTypeExtInfo;

        /// <summary>
        /// 是否自动生成标识值
        /// </summary>
        private bool _identity;

        /// <summary>
        /// 标识种子
        /// </summary>
        private string _identitySeed = string.Empty;

        /// <summary>
        /// 标识增量
        /// </summary>
        private string _identityIncrement = string.Empty;

        /// <summary>
        /// 是否主键
        /// </summary>
        private bool _primaryKey;
        
        /// <summary>
        /// 主表名
        /// </summary>
        private string _masterTableName = string.Empty;
        
        /// <summary>
        /// Unique
        /// </summary>
        private bool _unique;
        
        /// <summary>
        /// Clustered
        /// </summary>
        private bool _clustered;
        
        /// <summary>
        /// 允许为空
        /// </summary>
        private bool _null;
        
        /// <summary>
        /// 是否索引
        /// </summary>
        private bool _indexField;
        
        /// <summary>
        /// 是否索引倒序
        /// </summary>
        private bool _indexDesc;
        
        /// <summary>
        /// 更新级联
        /// </summary>
        private bool _updateCascade;
        
        /// <summary>
        /// 删除级联
        /// </summary>
        private bool _deleteCascade;
        
        /// <summary>
        /// 默认值
        /// </summary>
        private TGQLExprStatement _defaultValue;
        
        /// <summary>
        /// 约束条件
        /// </summary>
        private TGQLExprStatement _check;

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName
        {
            get
            {
                return _fieldName;
            }
            set
            {
                // The name is trimmed on store, so parsed or assigned names carry no surrounding
                // blanks.
                _fieldName = value.Trim();
            }
        }
        
        /// <summary>
        /// 数据类型
        /// </summary>
        public TGQLDataType DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                // Assigning a different type resets the extension to 0, so DataTypeExtInfo must be
                // set after DataType. Assigning the same type again keeps the current extension.
                if (_dataType != value)
                {
                    _dataType = value;
                    _dataTypeExtInfo = 0;
                }
            }
        }
        
        /// <summary>
        /// 数据类型扩展信息
        /// </summary>
        public int DataTypeExtInfo
        {
            get
            {
                return _dataTypeExtInfo;
            }
            set
            {
                // The value is not range-checked here. CheckSyntax and ParseText check it against
                // the type through CheckDataTypeExtInfo.
                _dataTypeExtInfo = value;
            }
        }
        
        /// <summary>
        /// 是否自动生成标识值
        /// </summary>
        public bool Identity
        {
            get
            {
                return _identity;
            }
            set
            {
                //just for optimization
                if (_identity == value)
                {
                    return;
                }
                // Turning identity on fills seed and increment with "1", and turning it off
                // empties both. Because of the early return above, setting the same value again
                // keeps any custom seed and increment.
                _identity = value;
                if (_identity)
                {
                    _identitySeed = "1";
                    _identityIncrement = "1";
                }
                else
                {
                    _identitySeed = "";
                    _identityIncrement = "";
                }
            }
        }
        
        /// <summary>
        /// 标识种子
        /// </summary>
        public string IdentitySeed
        {
            get
            {
                return _identitySeed;
            }
            set
            {
                // The value is trimmed and compared case-insensitively with the current seed, so
                // setting an equal value does nothing. Accepted values are empty, an integer that
                // fits int or long, or anything GQLParserUtils.IsIntMacroParam accepts for this
                // object. Anything else is reported as an error.
                String tempValue = value.Trim();
                //just for optimization
                if (tempValue.ToLower().Equals(_identitySeed.ToLower()))
                {
                    return;
                }
                if (tempValue == "" || this.IsInteger(tempValue) || this.IsInt64(tempValue) || GQLParserUtils.IsIntMacroParam(this, tempValue))
                {
                    _identitySeed = value;
                    return;
                }
                GQLParserUtils.GQLErrorFmt("非法IdentitySeed值({0})", tempValue);
            }
        }

        /// <summary>
        /// 标识增量
        /// </summary>
        public string IdentityIncrement
        {
            get
            {
                return _identityIncrement;
            }
            set
            {
                // Uses the same no-op comparison and acceptance rule as IdentitySeed: empty, int,
                // long or an accepted macro parameter.
                String tempValue = value.Trim();
                //just for optimization
                if (tempValue.ToLower().Equals(_identityIncrement.ToLower()))
                {
                    return;
                }
                if (tempValue == "" || this.IsInteger(tempValue) || this.IsInt64(tempValue) || GQLParserUtils.IsIntMacroParam(this, tempValue))
                {
                    _identityIncrement = value;
                    return;
                }
                GQLParserUtils.GQLErrorFmt("非法IdentityIncrement值({0})", tempValue);
            }
        }
        
        /// <summary>
        /// 是否主键
        /// </summary>
        public bool PrimaryKey
        {
            get
            {
                return _primaryKey;
            }
            set
            {
                _primaryKey = value;
            }
        }
        
        /// <summary>
        /// 主表名
        /// </summary>
        public string MasterTableName
        {
            get
            {
                return _masterTableName;
            }
            set
            {
                // The name is trimmed. An empty name means GetGQLText writes no REFERENCES clause
                // and CheckSyntax skips the table check.
                _masterTableName = value.Trim();
            }
        }
        
        /// <summary>
        /// Unique
        /// </summary>
        public bool Unique
        {
            get
            {
                return _unique;
            }
            set
            {
                _unique = value;
            }
        }
        
        /// <summary>
        /// Clustered
        /// </summary>
        public bool Clustered
        {
            get
            {
                return _clustered;
            }
            set
            {
                _clustered = value;
            }
        }

        /// <summary>
        /// 允许为空
        /// </summary>
        public bool Null
        {
            get
            {
                return _null;
            }
            set
            {
                _null = value;
            }
        }

        /// <summary>
        /// 是否索引
        /// </summary>
        public bool IndexField
        {
            get
            {
                return _indexField;
            }
            set
            {
                _indexField = value;
            }
        }

        /// <summary>
        /// 是否索引倒序
        /// </summary>
        public bool IndexDesc
        {
            get
            {
                return _indexDesc;
            }
            set
            {
                _indexDesc = value;
            }
        }

        /// <summary>
        /// 更新级联
        /// </summary>
        public bool UpdateCascade
        {
            get
            {
                return _updateCascade;
            }
            set
            {
                _updateCascade = value;
            }
        }

        /// <summary>
        /// 删除级联
        /// </summary>
        public bool DeleteCascade
        {
            get
            {
                return _deleteCascade;
            }
            set
            {
                _deleteCascade = value;
            }
        }

        /// <summary>
        /// 默认值
        /// </summary>
        public TGQLExprStatement DefaultValue
        {
            get
            {
                // The property is read-only because this definition owns the expression object. It
                // is filled in place through its own ParseText, Assign or Clear.
                return _defaultValue;
            }
        }

        /// <summary>
        /// 约束条件
        /// </summary>
        public TGQLExprStatement Check
        {
            get
            {
                return _check;
            }
        }

        public TGQLFieldDef(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 对象赋值
        /// </summary>
        /// <param name="source">GQLObject对象</param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            
            // The source must be a TGQLFieldDef. Fields are copied directly, bypassing the
            // setters, so the DataType reset and the identity defaults and validation cannot alter
            // the copied values.
            TGQLFieldDef fieldDef = source as TGQLFieldDef;
            _fieldName = fieldDef.FieldName;
            _dataType = fieldDef._dataType;
            _dataTypeExtInfo = fieldDef._dataTypeExtInfo;
            _identity = fieldDef._identity;
            _identitySeed = fieldDef._identitySeed;
            _identityIncrement = fieldDef._identityIncrement;
            _primaryKey = fieldDef._primaryKey;
            _masterTableName = fieldDef._masterTableName;
            _unique = fieldDef._unique;
            _clustered = fieldDef._clustered;
            _null = fieldDef._null;
            _indexField = fieldDef._indexField;
            _indexDesc = fieldDef._indexDesc;
            _updateCascade = fieldDef._updateCascade;
            _deleteCascade = fieldDef._deleteCascade;
            // The expressions are copied into this object's own instances, so the two definitions
            // never share an expression object.
            _defaultValue.Assign(fieldDef._defaultValue);
            _check.Assign(fieldDef._check);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            GQLParserUtils.CheckFieldName(this, _fieldName, GetOffset(mapInfos, "FieldName"));
            if (!string.IsNullOrEmpty(_masterTableName))
            {
                // The master table is checked only when a name is present, at the offset ParseText
                // saved under the key MasterTableName.
                GQLParserUtils.CheckTableName(_masterTableName, GetOffset(mapInfos, "MasterTableName"), true, true);
            }
            // The extension is checked against the type here as well as in ParseText, because it
            // can also be set through the DataTypeExtInfo property.
            GQLParserUtils.CheckDataTypeExtInfo(_dataType, _dataTypeExtInfo);
            // An empty expression means the clause was never given, so it is skipped instead of
            // being checked as an empty expression.
            if (!string.IsNullOrEmpty(_defaultValue.Expression))
            {
                _defaultValue.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            }
            if (!string.IsNullOrEmpty(_check.Expression))
            {
                _check.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            }
        }

		/// <summary>
        /// 清空
        /// </summary>
        public override void Clear()
        {
            // Clear resets through the setters, so the trimming and identity rules apply.
            FieldName = "";
            DataType = TGQLDataType.gdtInteger;
            // The extension is zeroed explicitly because the DataType setter resets it only when
            // the type actually changes. If the type was already integer, the old extension would
            // otherwise stay.
            DataTypeExtInfo = 0;
            // Turning Identity off already empties seed and increment. The two lines after it also
            // clear them when identity was already off but a seed or increment had been set.
            Identity = false;
            IdentitySeed = "";
            IdentityIncrement = "";
            PrimaryKey = false;
            MasterTableName = "";
            Unique = false;
            Clustered = false;
            // Nullable is the default, matching Initialize, so a cleared field writes no NOT NULL.
            Null = true;
            IndexField = false;
            IndexDesc = false;
            UpdateCascade = false;
            DeleteCascade = false;
            // The expressions exist only after Initialize, so Clear tolerates them being null.
            if (_defaultValue != null)
            {
                _defaultValue.Clear();
            }
            if (_check != null)
            {
                _check.Clear();
            }
        }

        /// <summary>
        /// 去掉常量名,通过对表达式做文本转换，将常量名还原为具体的值
        /// </summary>
        /// <param name="globalConstHash">全局常量的hash表,Key是常量名, Value是常量值</param>
        /// <param name="localConstHash">局部常量的Hash表, Key是常量名,Value是常量值</param>
        internal override void DoTransConsts(System.Collections.Hashtable globalConstHash, System.Collections.Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            _defaultValue.DoTransConsts(globalConstHash, localConstHash);
            _check.DoTransConsts(globalConstHash, localConstHash);
        }

        /// <summary>
        /// 将变量作为参数
        /// </summary>
        /// <param name="paramHash">变量hash表, 形如"sds_id_eq"</param>
        internal override void DoTransParams(System.Collections.Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            _defaultValue.DoTransParams(paramHash);
            _check.DoTransParams(paramHash);
        }

        /// <summary>
        /// 获取GQL脚本内容
        /// </summary>
        /// <param name="indentSpace"></param>
        /// <returns></returns>
        public override string GetGQLText(int indentSpace = 0)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The header is "name: type", with the type text taken from GQLDataTypeToStr and the
            // extension. The clauses are appended after it in a fixed order, whatever order they
            // had in the parsed text: IDENTITY, PRIMARY KEY, REFERENCES, UNIQUE, CLUSTERED, NOT
            // NULL, INDEX [DESC], DEFAULT, CHECK, UPDATE CASCADE, DELETE CASCADE.
            stringBuilder.Append(GEPUtils.Indent(indentSpace) + string.Format("{0}: {1}", _fieldName, GQLParserUtils.GQLDataTypeToStr(_dataType, _dataTypeExtInfo)));
            if (_identity)
            {
                // Seed and increment are written as stored. For seed "100" and increment "5" the
                // text is " IDENTITY(100, 5)", which ParseText splits again at the comma.
                stringBuilder = stringBuilder.Append(" IDENTITY(" + _identitySeed + ", " + _identityIncrement + ')');
            }
            if (_primaryKey)
            {
                stringBuilder = stringBuilder.Append(" PRIMARY KEY");
            }
            if (_masterTableName != "")
            {
                stringBuilder = stringBuilder.Append(" REFERENCES " + _masterTableName);
            }
            if (_unique)
            {
                stringBuilder = stringBuilder.Append(" UNIQUE");
            }
            if (_clustered)
            {
                stringBuilder = stringBuilder.Append(" CLUSTERED");
            }
            // Only the non-default state is written. A nullable field gets no NULL keyword,
            // because nullable is the default when the text is parsed.
            if (!_null)
            {
                stringBuilder = stringBuilder.Append(" NOT NULL");
            }
            if (_indexField)
            {
                stringBuilder = stringBuilder.Append(" INDEX");
                // ASC is never written, since a bare INDEX parses to ascending.
                if (_indexDesc)
                {
                    stringBuilder = stringBuilder.Append(" DESC");
                }
            }
            // A DEFAULT or CHECK clause is written only when its expression is non-empty. This
            // matches the empty-expression test in CheckSyntax.
            if(this._defaultValue.Expression != "")
            {
                stringBuilder = stringBuilder.Append(" DEFAULT " + _defaultValue.AsString.IncludeBracketPair());
            }
            if(this._check.Expression != "")
            {
                stringBuilder = stringBuilder.Append(" CHECK " + _check.AsString.IncludeBracketPair());
            }
            if(_updateCascade)
            {
                stringBuilder = stringBuilder.Append(" UPDATE CASCADE ");
            }
            if(_deleteCascade)
            {
                stringBuilder = stringBuilder.Append(" DELETE CASCADE ");
            }
            return stringBuilder.ToString();
        }

        internal override bool HasRefMacro()
        {
            // Only the two expressions can hold macro references. The name, type and flags are not
            // consulted.
            return _check.HasRefMacro() || _defaultValue.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // Initialize sets the defaults directly on the fields: integer type, nullable, no
            // identity, empty seed and increment. It also creates the two expression objects that
            // the rest of the class reuses.
            _dataType = TGQLDataType.gdtInteger;
            _null = true;
            _identity = false;
            _identitySeed = "";
            _identityIncrement = "";
            _defaultValue = new TGQLExprStatement(this, mapInfos);
            _check = new TGQLExprStatement(this, mapInfos);
        }

        /// <summary>
        /// 解析GQL语句
        /// </summary>
        /// <param name="gqlText">GQL语句</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Whitespace-only text is reported at the definition's own offset, since there is no
            // token to point at.
            if (gqlText.Trim() == "")
            {
                GQLParserUtils.GQLError("字段定义内容不能为空", offset);
            }
            
            // With tpoBracketBlock, a parenthesised part such as the type extension, an IDENTITY
            // block or a DEFAULT expression comes back as one token with its brackets included.
            IGrandTextParser iTextParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
            
            // The expected layout is name, colon, type, an optional bracketed number, and then
            // zero or more clauses. The position of each token is turned into a script offset with
            // offset - 1 + TokenStartPos.
            FieldName = iTextParser.ReadNext();
            GQLParserUtils.CheckFieldName(this, FieldName, offset - 1 + iTextParser.TokenStartPos);
            // The name's offset is saved so CheckSyntax can later report the name at its position
            // in the source.
            SetOffset(mapInfos, "FieldName", offset - 1 + iTextParser.TokenStartPos);
            
            string str = iTextParser.ReadNext();
            if (str != ":")
            {
                GQLParserUtils.GQLError("当前位置必须是冒号", offset - 1 + iTextParser.TokenStartPos);
            }
            
            str = iTextParser.ReadNext();
            // Setting the type through the property resets the extension to 0 when the type
            // differs, so a reused object does not keep an old extension.
            DataType = GQLParserUtils.DoStrToGQLDataType(str, offset - 1 + iTextParser.TokenStartPos);
            
            str = iTextParser.ReadNext();
            // A bracket block right after the type is its extension. For "(20)", the brackets are
            // stripped to "20", which must parse as an int and pass CheckDataTypeExtInfo for the
            // type. Any other token is left in str as the first clause keyword.
            if (iTextParser.TokenKind == TGTPTokenKind.tkBracketBlock)
            {
                str = str.Substring(1, str.Length - 2);
                if (!this.IsInteger(str))
                {
                    GQLParserUtils.GQLErrorFmt("数据类型[{0}]扩展信息非法", new string[] { GQLParserUtils.conDataTypes[(int)_dataType] + '(' + str + ')' }, offset - 1 + iTextParser.TokenStartPos);
                }
                GQLParserUtils.CheckDataTypeExtInfo(_dataType, Convert.ToInt32(str), offset - 1 + iTextParser.TokenStartPos);
                // The extension is written to the field directly, and after the type has been set,
                // so the DataType setter's reset cannot clear it.
                _dataTypeExtInfo = Convert.ToInt32(str);
                str = iTextParser.ReadNext();
            }
            
            // Each pass handles one clause and ends by reading the next token, and an empty token
            // marks the end of the text. Keywords ignore letter case, and clauses may come in any
            // order or repeat. A later clause overrides an earlier one, so "NULL NOT NULL" leaves
            // the field not nullable.
            while (str != "")
            {
                if (str.ToLower().Equals("Primary".ToLower()))
                {
                    str = iTextParser.ReadNext();
                    if (!str.ToLower().Equals("Key".ToLower()))
                    {
                        GQLParserUtils.GQLErrorFmt("非法关键字primary {0}", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                    }
                    PrimaryKey = true;
                }
                else if (str.ToLower().Equals("Unique".ToLower()))
                {
                    Unique = true;
                }
                else if (str.ToLower().Equals("Clustered".ToLower()))
                {
                    Clustered = true;
                }
                else if (str.ToLower().Equals("Null".ToLower()))
                {
                    Null = true;
                }
                else if (str.ToLower().Equals("Not".ToLower()))
                {
                    str = iTextParser.ReadNext();
                    if (!str.ToLower().Equals("Null".ToLower()))
                    {
                        GQLParserUtils.GQLErrorFmt("非法关键字Not {0}", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                    }
                    Null = false;
                }
                else if (str.ToLower().Equals("Index".ToLower()))
                {
                    // The next token is only peeked, so a token that is neither ASC nor DESC stays
                    // unread and becomes the next clause keyword on the following pass.
                    str = iTextParser.PeekNext();
                    if (str.ToLower().Equals("DESC".ToLower()))
                    {
                        IndexField = true;
                        IndexDesc = true;
                        iTextParser.ReadNext();
                    }
                    else
                    {
                        IndexField = true;
                        IndexDesc = false;
                        if (str.ToLower().Equals("ASC".ToLower()))
                        {
                            iTextParser.ReadNext();
                        }
                    }
                }
                else if (str.ToLower().Equals("Default".ToLower()))
                {
                    // The next single token is the expression. A parenthesised expression arrives
                    // as one token because of the bracket-block option.
                    DefaultValue.ParseText(iTextParser.ReadNext(), mapInfos, offset - 1 + iTextParser.TokenStartPos);
                }
                else if (str.ToLower().Equals("Check".ToLower()))
                {
                    Check.ParseText(iTextParser.ReadNext(), mapInfos, offset - 1 + iTextParser.TokenStartPos);
                }
                else if (str.ToLower().Equals("Identity".ToLower()))
                {
                    // IDENTITY takes an optional "(seed, increment)" block. Without the block,
                    // both values become 1.
                    str = iTextParser.PeekNext();
                    if (str.IsBracketPair())
                    {
                        // Identity is set before seed and increment, because turning it on writes
                        // "1" into both and would overwrite values assigned earlier.
                        Identity = true;
                        iTextParser.ReadNext();
                        str = str.Substring(1, str.Length - 2);
                        int pos = str.IndexOf(',');
                        // A comma at or before the first character means the text has no comma or
                        // no seed. For "(100, 5)", the inner text "100, 5" yields seed "100" and
                        // increment "5".
                        if (pos <= 0)
                        {
                            GQLParserUtils.GQLErrorFmt("非法Identity定义({0})", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                        }
                        String temp = str.Substring(0, pos).Trim();
                        // The seed and increment are also checked here, before the setters check
                        // them, so that the error message shows the whole bracket text.
                        if (!this.IsInteger(temp) && !this.IsInt64(temp) && !GQLParserUtils.IsIntMacroParam(this, temp))
                        {
                            GQLParserUtils.GQLErrorFmt("非法IdentitySeed值({0})", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                        }
                        IdentitySeed = temp;
                        temp = str.Substring(pos + 1).Trim();
                        if (!this.IsInteger(temp) && !this.IsInt64(temp) && !GQLParserUtils.IsIntMacroParam(this, temp))
                        {
                            GQLParserUtils.GQLErrorFmt("非法IdentityIncrement值({0})", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                        }
                        IdentityIncrement = temp;
                    }
                    else
                    {
                        // Identity = true already writes 1 and 1 when identity was off. The
                        // explicit assignments also reset them when a second IDENTITY clause
                        // arrives while identity is already on.
                        Identity = true;
                        IdentitySeed = "1";
                        IdentityIncrement = "1";
                    }

                }
                else if (str.ToLower().Equals("References".ToLower()))
                {
                    // The next token is the master table name. The name is not validated here;
                    // CheckSyntax checks it later at the offset saved under the key
                    // MasterTableName.
                    MasterTableName = iTextParser.ReadNext();
                    SetOffset(mapInfos, "MasterTableName", offset - 1 + iTextParser.TokenStartPos);
                }
                else if (str.ToLower().Equals("Delete".ToLower()))
                {   
                    // DELETE must be followed by CASCADE. The token is peeked, checked, and only
                    // then consumed.
                    str = iTextParser.PeekNext();
                    if (!str.ToLower().Equals("Cascade".ToLower()))
                    {
                        GQLParserUtils.GQLErrorFmt("非法关键字Delete {0}", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                    }
                    DeleteCascade = true;
                    iTextParser.ReadNext();
                }
                else if (str.ToLower().Equals("Update".ToLower()))
                {
                    // UPDATE must be followed by CASCADE, and it is handled the same way as
                    // DELETE: peek, check, then consume.
                    str = iTextParser.PeekNext();
                    if (!str.ToLower().Equals("Cascade".ToLower()))
                    {
                        GQLParserUtils.GQLErrorFmt("非法关键字Update {0}", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                    }
                    UpdateCascade = true;
                    iTextParser.ReadNext();
                }
                else
                {
                    // An unrecognised word is reported at its own position in the script.
                    GQLParserUtils.GQLErrorFmt("非法关键字{0}", new string[] { str }, offset - 1 + iTextParser.TokenStartPos);
                }
                str = iTextParser.ReadNext();
            }
        }
        
        /// <summary>
        /// 判断一个字符串是否是整数形式
        /// </summary>
        /// <param name="sValue">字符串</param>
        /// <returns>true表示该字符串可以转换为整数, false表示不能</returns>
        private bool IsInt64(string sValue)
        {
            long i64Temp;
            // Used alongside IsInteger, so identity values beyond the int range but within the
            // long range are still accepted.
            return long.TryParse(sValue, out i64Temp);
        }

        private bool IsInteger(string sValue)
        {
            int iTemp;
            return int.TryParse(sValue, out iTemp);
        }
    }
}
