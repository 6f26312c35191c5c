/*
 * Parses, checks, prints and copies a CREATE INDEX statement. The statement holds an index name,
 * optional UNIQUE and CLUSTERED flags, an ON clause with the table and a parenthesised column
 * list, and an optional INCLUDE column list. ParseText reads the name right after INDEX, then
 * accepts the clauses in any order. It stores the source offsets of the index and table names in
 * mapInfos, so CheckSyntax can later report errors at the right place. GetGQLText prints the
 * clauses in a fixed order. The two column lists are created in Initialize.
 */
using Braletor.Common.Text;
using System;
using System.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLCreateIndexStatement : TGQLTableStatement
    {
        /// <summary>
        /// Backing fields for the flags, the two column lists and the index name; Clear puts the
        /// flags back to false and the name to empty.
        /// </summary>
        private bool _unique;
        private bool _clustered;
        private TGQLIndexFields _indexFields;
        private TGQLStrings _includeFields;
        private String _indexName = "";

        public Boolean Unique
        {
            get { return _unique; }
            set { _unique = value; }
        }

        public Boolean Clustered
        {
            get { return _clustered; }
            set { _clustered = value; }
        }

        public String IndexName
        {
            get { return _indexName; }
            // The name is trimmed on every assignment through this property, including those in
            // ParseText and Clear.
            set { _indexName = value.Trim(); }
        }

        public TGQLIndexFields IndexFields
        {
            get { return _indexFields; }
        }

        public TGQLStrings IncludeFields
        {
            get { return _includeFields; }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateIndex;
            }
        }

        /// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="owner">持有者</param>
		/// <param name="mapInfos">偏移信息</param>
		/// <param name="offset">在发生错误时报告的偏移量</param>
		/// <param name="gqlText">源文本, 这个参数允许为null或""</param>
		public TGQLCreateIndexStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, String gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
		}

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLCreateIndexStatement. Scalars are copied directly, without the
            // trim the property would apply, and the two lists are copied into this statement's
            // existing lists.
            _indexName = (source as TGQLCreateIndexStatement)._indexName;
            _unique = (source as TGQLCreateIndexStatement)._unique;
            _clustered = (source as TGQLCreateIndexStatement)._clustered;

            _indexFields.Assign((source as TGQLCreateIndexStatement)._indexFields);
            _includeFields.Assign((source as TGQLCreateIndexStatement)._includeFields);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Re-checks the index name using the offset that ParseText stored under "IndexName".
            GQLParserUtils.CheckSimpleName(_indexName, "索引名", GetOffset(mapInfos, "IndexName"));

            _indexFields.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Clear()
        {
            base.Clear();
            IndexName = "";
            Unique = false;
            Clustered = false;
            // The null checks let Clear run while the lists have not been created yet.
            if (_indexFields != null)
                _indexFields.Clear();
            if (_includeFields != null)
                _includeFields.Clear();
        }
        
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Bracket and begin/end blocks come back as single tokens, and comments are skipped.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            String currentWord = parser.ReadNext();
            // Both sides are lower-cased, so keywords are accepted in any casing.
            if (!currentWord.ToLower().Equals("CREATE".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new Object[] { gqlText }, offset - 1 + parser.TokenStartPos);
            }
            currentWord = parser.ReadNext();
            if (!currentWord.ToLower().Equals("INDEX".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new Object[] { gqlText }, offset - 1 + parser.TokenStartPos);
            }
            // The token after INDEX is always taken as the index name. It is checked, and its
            // offset is saved for CheckSyntax.
            IndexName = parser.ReadNext();
            int tempOffset = offset - 1 + parser.TokenStartPos;
            GQLParserUtils.CheckSimpleName(IndexName, "索引名", tempOffset);
            SetOffset(mapInfos, "IndexName", tempOffset);
            currentWord = parser.ReadNext();
            // The loop runs until the parser returns an empty token. Example: "CREATE INDEX ix ON
            // T (a, b) UNIQUE INCLUDE (c)" is accepted with the clauses in that order.
            while (currentWord != "")
            {
                if (currentWord.ToLower().Equals("Unique".ToLower()))
                {
                    // A second UNIQUE or CLUSTERED is reported as a duplicate clause.
                    if (_unique)
                    {
                        GQLParserUtils.GQLError("Unique子句重复定义", offset - 1 + parser.TokenStartPos);
                    }
                    Unique = true;
                }
                else if (currentWord.ToLower().Equals("Clustered".ToLower()))
                {
                    if (_clustered)
                    {
                        GQLParserUtils.GQLError("Clustered子句重复定义", offset - 1 + parser.TokenStartPos);
                    }
                    Clustered = true;
                }
                else if (currentWord.ToLower().Equals("On".ToLower()))
                {
                    // A non-empty TableName is treated as an earlier ON clause.
                    if (TableName != "")
                    {
                        GQLParserUtils.GQLError("On子句重复定义", offset - 1 + parser.TokenStartPos);
                    }
                    TableName = parser.ReadNext();
                    tempOffset = offset - 1 + parser.TokenStartPos;
                    // ON consumes two more tokens: the table name, whose offset is saved under
                    // "TableName", then a bracket block with the index columns.
                    GQLParserUtils.CheckTableName(TableName, tempOffset, true, true);
                    SetOffset(mapInfos, "TableName", tempOffset);
                    currentWord = parser.ReadNext();
                    if (parser.TokenKind != TGTPTokenKind.tkBracketBlock)
                    {
                        GQLParserUtils.GQLError("索引列定义必须用()扩起来", offset - 1 + parser.TokenStartPos);
                    }
                    // Substring(1, Length - 2) drops the outer parentheses, so "(a, b)" becomes
                    // "a, b". The offset gets +1 so that positions inside the list count from the
                    // character after "(".
                    _indexFields.ParseText(currentWord.Substring(1, currentWord.Length - 2), mapInfos, offset - 1 + parser.TokenStartPos + 1);
                }
                else if (currentWord.ToLower().Equals("Include".ToLower()))
                {
                    // INCLUDE takes only the following bracket block, stripped of its parentheses
                    // the same way as the ON columns.
                    currentWord = parser.ReadNext();
                    if (parser.TokenKind != TGTPTokenKind.tkBracketBlock)
                    {
                        GQLParserUtils.GQLError("Include列定义必须用()扩起来", offset - 1 + parser.TokenStartPos);
                    }
                    _includeFields.ParseText(currentWord.Substring(1, currentWord.Length - 2), mapInfos, offset - 1 + parser.TokenStartPos + 1);
                }
                else
                {
                    // Any other token is reported as an illegal identifier.
                    GQLParserUtils.GQLErrorFmt("非法标识符[{0}]", new Object[] { currentWord }, offset - 1 + parser.TokenStartPos);
                }
                currentWord = parser.ReadNext();
            }
        }

        public override String GetGQLText(int _indentSpace)
        {
            StringBuilder _result = new StringBuilder();
            // Output order is fixed: name, UNIQUE, CLUSTERED, ON with the table and columns, then
            // INCLUDE only when it has entries. Example: "CREATE INDEX ix UNIQUE ON T (a, b)
            // INCLUDE (c)".
            _result = _result.Append(GEPUtils.Indent(_indentSpace) + "CREATE INDEX " + _indexName);
            if (_unique)
                _result = _result.Append(" UNIQUE");
            if (_clustered)
                _result = _result.Append(" CLUSTERED");
            _result = _result.Append(" ON " + TableName + " (" + _indexFields.AsString + ")");
            if (_includeFields.Count > 0)
                _result = _result.Append(" INCLUDE (" + _includeFields.AsString + ")");
            return _result.ToString();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // Both lists are owned by this statement and start from empty text.
            _indexFields = new TGQLIndexFields(this, mapInfos, 0, "");
            _includeFields = new TGQLStrings(this, mapInfos, 0, "");
        }
    }
}
