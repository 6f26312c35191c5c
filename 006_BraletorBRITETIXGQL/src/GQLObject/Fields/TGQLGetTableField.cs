/*
 * A field of a get-table statement that can carry an extended property block written after the
 * name as ":[...]". ParseText splits the text at an AS keyword into expression and name. Without
 * AS, it treats the whole text either as a foreign-key reference (the name comes from the
 * reference) or as a bare name, then removes the trailing property block into _fieldPropDefs.
 * GetGQLText rebuilds the same shapes. The typed properties are views over _fieldPropDefs: each
 * getter looks up one key and returns a fixed default when it is absent, and each setter goes
 * through SetProp, which adds or overwrites the entry.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Fields
{
    using Braletor.Common;
    using Braletor.Common.Text;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Core;
    using Braletor.BRITETIX.GQL.GQLObject.Collections;
    using Braletor.BRITETIX.GQL.Utils;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class TGQLGetTableField : TGQLField
    {
        /// <summary>
        /// Extended properties of the field, created in Initialize and written between ":[" and "]"
        /// by FullFieldName and GetGQLText.
        /// </summary>
        private TGQLKeyValueItems _fieldPropDefs;

        public TGQLGetTableField(TGQLObject owner, string fieldName, string expr = "") : base(owner, fieldName, expr)
        {
        }

        public TGQLGetTableField(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must be a TGQLGetTableField. Its properties are copied into this object's
            // existing collection.
            this._fieldPropDefs.Assign((source as TGQLGetTableField)._fieldPropDefs);
        }

        public override void Clear()
        {
            base.Clear();
            // Clears the properties along with the name and expression, so a cleared field writes
            // back as a bare empty name.
            this._fieldPropDefs.Clear();
        }

        protected override void DoCheckFieldName(string fieldName, int offset)
        {
            // Passes true, the same flag TGQLSelectField passes when its name is a wildcard, so
            // get-table names are always checked that way.
            GQLParserUtils.CheckFieldName(this, fieldName, offset, true);
        }

        public bool Exists(string propName)
        {
            // Uses the collection's Find, so only presence of the key matters, not its value.
            TGQLKeyValueItem item = this._fieldPropDefs.Find(propName);
            return (item != null);
        }

        public object Find(string propName)
        {
            // Returns the collection's indexer result for the key, not the TGQLKeyValueItem that
            // Exists looks up.
            return this._fieldPropDefs[propName];
        }

        /// <summary>
        /// Name plus property block. For example, name "Amount" whose properties render as "X"
        /// gives "Amount:[X]", and with no properties it gives just "Amount".
        /// </summary>
        private string FullFieldName()
        {
            if (this._fieldPropDefs.Count == 0)
            {
                return this._fieldName;
            }
            return string.Format("{0}:[{1}]", this._fieldName, this._fieldPropDefs.AsString);
        }

        /// <summary>
        /// Writes one of three shapes: the name with properties when there is no expression; the
        /// expression with properties when the expression is a reference to a field of the same
        /// name; otherwise "expr AS name:[props]".
        /// </summary>
        public override string GetGQLText(int indentSpace)
        {
            StringBuilder builder = new StringBuilder();
            // Compares with "" exactly, so only an empty expression takes the name-only form.
            if (this._exprStatement.Expression == "")
            {
                builder = builder.Append(GEPUtils.Indent(indentSpace) + this.FullFieldName());
                return builder.ToString();
            }
            // When parsing finds no AS but finds a reference, ParseText takes the name from the
            // reference, so both names match here. Writing the expression without AS then
            // reproduces the original text.
            if (string.Equals(this._refForeignKeyFieldName, this._fieldName))
            {
                builder = builder.Append(GEPUtils.Indent(indentSpace) + this._exprStatement.Expression);
                if (this._fieldPropDefs.Count > 0)
                {
                    // Uses the properties' AsString directly, the same text FullFieldName would
                    // append, because the name is not written in this shape.
                    builder = builder.Append(":[" + this._fieldPropDefs.AsString + ']');
                }
                return builder.ToString();
            }
            return builder.Append(GEPUtils.Indent(indentSpace) + string.Format("{0} AS {1}", this._exprStatement.Expression, this.FullFieldName())).ToString();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            this._fieldPropDefs = new TGQLKeyValueItems(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Splits off a trailing property block. For "Price:[X]", token is "Price" and propDefs is
        /// "[X]": the ':' is dropped but the '[' is kept so IsSquareBracketPair can check the pair.
        /// </summary>
        private void DoExtractPropDefs(string text, out string token, out string propDefs)
        {
            // LastIndexOf, so only the last ":[" in the text starts the block. Text with no ":["
            // comes back whole, with an empty propDefs.
            int index = text.LastIndexOf(":[");
            if (index == -1)
            {
                token = text;
                propDefs = "";
            }
            else
            {
                token = text.Substring(0, index).Trim();
                propDefs = text.Substring(index + 1).Trim();
            }
        }

        /// <summary>
        /// Parses one get-table item. With AS, the text before AS is the expression and the text
        /// after it is the name with optional properties. Without AS, the whole text is the name,
        /// unless it is a foreign-key reference, in which case it becomes the expression and the
        /// referenced field supplies the name. The name is then checked, stored and given its
        /// offset, and the expression is parsed last.
        /// </summary>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            string fieldName;
            string expr;
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, (TGTPOption) 19);
            string propDefs = "";
            string text2 = parser.ReadNext();
            // Default position of the name, used when there is no AS. The AS branch replaces it
            // with the position of the token after AS.
            int tokenStart = offset + parser.TokenStartPos;
            // Reads tokens until one equals "As" in any case. Running out of tokens leaves text2
            // empty, which marks the no-AS path.
            while (!string.IsNullOrEmpty(text2) && !text2.Equals("As", StringComparison.OrdinalIgnoreCase))
            {
                text2 = parser.ReadNext();
            }
            if (string.IsNullOrEmpty(text2))
            {
                text2 = gqlText.Trim();
                // No AS: tries to read the whole trimmed text as a foreign-key reference, setting
                // _refForeignKeyFieldName as it does so.
                GQLParserUtils.ParseRefForeignKeyFieldExpr(text2, out this._refForeignKeyFieldName);
                if (!string.IsNullOrEmpty(this._refForeignKeyFieldName))
                {
                    // Reference found: the referenced field becomes the name and the whole text,
                    // minus any property block, becomes the expression.
                    fieldName = this._refForeignKeyFieldName;
                    this.DoExtractPropDefs(text2, out expr, out propDefs);
                }
                else
                {
                    // Not a reference: the text is a plain field name, with no expression.
                    expr = "";
                    this.DoExtractPropDefs(text2, out fieldName, out propDefs);
                }
            }
            else
            {
                // Everything before the AS token is the expression; TokenStartPos is 0-based.
                expr = gqlText.Substring(0, parser.TokenStartPos);
                // Also derives the foreign-key name from the expression before AS. A plain
                // expression is still stored and written out with AS.
                GQLParserUtils.ParseRefForeignKeyFieldExpr(expr, out this._refForeignKeyFieldName);
                // Moves to the token after AS. The name and property block are taken from that
                // token's position to the end of the text.
                parser.ReadNext();
                this.DoExtractPropDefs(gqlText.Substring(parser.TokenStartPos - 1).Trim(), out fieldName, out propDefs);
                tokenStart = offset - 1 + parser.TokenStartPos;
            }
            // Reports an illegal statement for a missing field name, passing the whole item text
            // and its offset.
            if (string.IsNullOrEmpty(fieldName))
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺字段名", new string[] { gqlText }, offset);
            }
            // A wildcard name may not have an expression. This also catches a reference expression
            // whose derived name is a wildcard.
            if (GQLParserUtils.IsWildCardFieldName(fieldName) && !string.IsNullOrEmpty(expr))
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，通配符*的字段不能带AS子句", new string[] { gqlText }, offset);
            }
            if (!string.IsNullOrEmpty(propDefs))
            {
                // A property block must be a matched pair of square brackets. Otherwise an error
                // is reported against the name.
                if (!GEPUtils.IsSquareBracketPair(propDefs))
                {
                    GQLParserUtils.GQLErrorFmt("非法语句[{0}]，扩展属性必须用[]括起来", new string[] { fieldName }, tokenStart);
                }
                // Strips the outer brackets before handing the inner text to the property
                // collection's own parser.
                this._fieldPropDefs.ParseText(GEPUtils.ExcludeSquareBracketPair(propDefs), mapInfos, tokenStart + fieldName.IndexOf('['));
            }
            // The name is validated before it is stored. Its offset is saved under "FieldName" so
            // that CheckSyntax can report name errors at that position later.
            this.DoCheckFieldName(fieldName, tokenStart);
            this._fieldName = fieldName;
            base.SetOffset(mapInfos, "FieldName", tokenStart);
            // Parsed last and at the item's own offset, so the expression statement is rebuilt
            // even on the plain-name path, where it is empty.
            this._exprStatement.ParseText(expr, mapInfos, offset);
        }

        public void RemoveProp(string propName)
        {
            // Removes a property by key, so getters fall back to their defaults.
            this._fieldPropDefs.Remove(propName);
        }

        /// <summary>
        /// Adds or updates one property. When isStrValue is true the value is wrapped in single
        /// quotes with GrandStrUtils.QuotedStr; otherwise it is stored as given. An existing item
        /// is updated in place, so a key never appears twice.
        /// </summary>
        private void SetProp(string key, string value, bool isStrValue = false)
        {
            string str = isStrValue ? GrandStrUtils.QuotedStr(value, '\'') : value;
            TGQLKeyValueItem item = this._fieldPropDefs.Find(key);
            if (item == null)
            {
                this._fieldPropDefs.Add(key, str);
            }
            else
            {
                item.Value = str;
            }
        }

        public string OriginFieldName
        {
            get
            {
                // Returns the expression only when IsSimpleFieldName accepts it for the GEP
                // engine, and "" for an empty or non-simple expression.
                string expression = this._exprStatement.Expression.Trim();
                if (expression == "")
                {
                    return "";
                }
                if (!GQLParserUtils.IsSimpleFieldName(expression, TGQLParser.GEPEngine()))
                {
                    return "";
                }
                return expression;
            }
        }

        public TGQLKeyValueItems FieldPropDefs
        {
            get
            {
                return this._fieldPropDefs;
            }
        }

        /// <summary>
        /// An explicit IsNewField property wins. Otherwise the field counts as new only when it has
        /// an expression that IsSimpleFieldName rejects. A bare name, or a plain field used as the
        /// expression, is not new.
        /// </summary>
        public bool IsNewField
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("IsNewField");
                if (item != null)
                {
                    return item.BooleanValue;
                }
                string expression = this._exprStatement.Expression.Trim();
                if (expression == "")
                {
                    return false;
                }
                if (GQLParserUtils.IsSimpleFieldName(expression, TGQLParser.GEPEngine()))
                {
                    return false;
                }
                return true;
            }
            set
            {
                // Stores value.ToString() unquoted, unlike the other flags, which go through
                // GrandStrUtils.BoolToStr.
                this.SetProp("IsNewField", value.ToString(), false);
            }
        }

        /// <summary>
        /// The string-valued properties all follow this pattern: missing key gives "", the getter
        /// reads StringValue, and the setter stores the value quoted through SetProp.
        /// </summary>
        public string AliasName
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("AliasName");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("AliasName", value, true);
            }
        }

        public string DisplayName
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("DisplayName");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("DisplayName", value, true);
            }
        }

        /// <summary>
        /// Defaults to fkNormalData when absent. It is stored unquoted in the text form given by
        /// BRITETIXHelper.FieldKindToStr and read back with StrToFieldKind.
        /// </summary>
        public TGSPFieldKind FieldKind
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("FieldKind");
                if (item == null)
                {
                    return TGSPFieldKind.fkNormalData;
                }
                return BRITETIXHelper.StrToFieldKind(item.Value);
            }
            set
            {
                this.SetProp("FieldKind", BRITETIXHelper.FieldKindToStr(value), false);
            }
        }

        public string CalcExpr
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("CalcExpr");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("CalcExpr", value, true);
            }
        }

        public string NullExpr
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("NullExpr");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("NullExpr", value, true);
            }
        }

        public TGSPDataType DataType
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("DataType");
                if (item == null)
                {
                    // With no DataType entry, returns -1 cast to TGSPDataType rather than a named
                    // member, so "not set" can be told apart from a stored type.
                    return (TGSPDataType)(-1);
                }
                return BRITETIXHelper.StrToBRITETIXDataType(item.Value);
            }
            set
            {
                this.SetProp("DataType", BRITETIXHelper.BRITETIXDataTypeToStr(value), false);
            }
        }

        public byte Precision
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("Precision");
                if (item == null)
                {
                    return 0;
                }
                // IntegerValue is narrowed with an explicit cast. In an unchecked context a stored
                // 300 would read back as 44, and 0 is returned when the key is absent.
                return (byte) item.IntegerValue;
            }
            set
            {
                this.SetProp("Precision", value.ToString(), false);
            }
        }

        public ushort StrLength
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("StrLength");
                if (item == null)
                {
                    return 0;
                }
                // Same narrowing as Precision, to 16 bits unsigned. The default is 0 when the key
                // is absent.
                return (ushort) item.IntegerValue;
            }
            set
            {
                this.SetProp("StrLength", value.ToString(), false);
            }
        }

        /// <summary>
        /// Boolean properties are stored unquoted as GrandStrUtils.BoolToStr(value, true) and read
        /// through BooleanValue. Most default to false when absent.
        /// </summary>
        public bool TrimSpace
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("TrimSpace");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("TrimSpace", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public bool CaseSensitive
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("CaseSensitive");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("CaseSensitive", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public bool IgnoreZero
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("IgnoreZero");
                if (item == null)
                {
                    // IgnoreZero is the one flag that defaults to true when the key is absent.
                    return true;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("IgnoreZero", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public bool IsUnique
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("IsUnique");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("IsUnique", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public string IsUniqueErrMsg
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("IsUniqueErrMsg");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("IsUniqueErrMsg", value, true);
            }
        }

        public bool Required
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("Required");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("Required", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public string RequiredErrMsg
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("RequiredErrMsg");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("RequiredErrMsg", value, true);
            }
        }

        public TGSPLookupKind LookupKind
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupKind");
                if (item == null)
                {
                    // Defaults to lkNone when absent and is stored unquoted through
                    // BRITETIXHelper.LookupKindToStr.
                    return TGSPLookupKind.lkNone;
                }
                return BRITETIXHelper.StrToLookupKind(item.Value);
            }
            set
            {
                this.SetProp("LookupKind", BRITETIXHelper.LookupKindToStr(value), false);
            }
        }

        public string LookupList
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupList");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupList", value, true);
            }
        }

        public string LookupSQL
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupSQL");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupSQL", value, true);
            }
        }

        public string LookupTableName
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupTableName");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupTableName", value, true);
            }
        }

        public string LookupDescription
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupDescription");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupDescription", value, true);
            }
        }

        public string LookupResult
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupResult");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupResult", value, true);
            }
        }

        public string LookupCondition
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupCondition");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupCondition", value, true);
            }
        }

        public string LookupNullStr
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("LookupNullStr");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("LookupNullStr", value, true);
            }
        }

        public string DefaultExpr
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("DefaultExpr");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("DefaultExpr", value, true);
            }
        }

        public string ReadonlyExpr
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("ReadonlyExpr");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("ReadonlyExpr", value, true);
            }
        }

        public bool Aggregate
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("Aggregate");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("Aggregate", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public TGSPMasterDetailRelationship Relationship
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("Relationship");
                if (item == null)
                {
                    // Like DataType, a missing key yields -1 cast to the enum rather than a named
                    // member.
                    return (TGSPMasterDetailRelationship)(-1);
                }
                return BRITETIXHelper.StrToMasterDetailRelationship(item.Value);
            }
            set
            {
                this.SetProp("Relationship", BRITETIXHelper.MasterDetailRelationshipToStr(value), false);
            }
        }

        public string MasterTableName
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("MasterTableName");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("MasterTableName", value, true);
            }
        }

        public string Constraint
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("Constraint");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("Constraint", value, true);
            }
        }

        public string ConstraintErrMsg
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("ConstraintErrMsg");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("ConstraintErrMsg", value, true);
            }
        }

        public bool IsIndexField
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("IsIndexField");
                if (item == null)
                {
                    return false;
                }
                return item.BooleanValue;
            }
            set
            {
                this.SetProp("IsIndexField", GrandStrUtils.BoolToStr(value, true), false);
            }
        }

        public string EnumNames
        {
            get
            {
                TGQLKeyValueItem item = this._fieldPropDefs.Find("EnumNames");
                if (item == null)
                {
                    return "";
                }
                return item.StringValue;
            }
            set
            {
                this.SetProp("EnumNames", value, true);
            }
        }

        /// <summary>
        /// Builds a new list on each call, holding the entries whose keys are not in
        /// GQLParserUtils.GQLFieldPropNames. These are the properties without a typed accessor of
        /// their own.
        /// </summary>
        public List<TGQLKeyValueItem> ExtPropDefs
        {
            get
            {
                List<TGQLKeyValueItem> list = new List<TGQLKeyValueItem>();
                for (int i = 0; i < this._fieldPropDefs.Count; i++)
                {
                    if (!GQLParserUtils.GQLFieldPropNames.ContainsKey(this.FieldPropDefs[i].Key))
                    {
                        list.Add(this.FieldPropDefs[i]);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// This FieldName hides the base property, so it only runs when the field is used as
        /// TGQLGetTableField. Through a TGQLField reference, the base setter stores the text as-is,
        /// with no property split.
        /// </summary>
        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                string str;
                string str2;
                // Splits "Name:[X]" into the name "Name" and "[X]", as ParseText does.
                this.DoExtractPropDefs(value.Trim(), out str2, out str);
                if (str != "")
                {
                    if (!GEPUtils.IsSquareBracketPair(str))
                    {
                        GQLParserUtils.GQLErrorFmt("非法语句[{0}]，扩展属性必须用[]括起来", new string[] { str2 });
                    }
                    // A given block replaces the whole property set through AsString. When no
                    // block is given, the existing properties are left unchanged.
                    this._fieldPropDefs.AsString = GEPUtils.ExcludeSquareBracketPair(str);
                }
                // Only the name part reaches the base setter, which trims it again.
                base.FieldName = str2;
            }
        }
    }
}
