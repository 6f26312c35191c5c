/*
 * Parses, checks, prints and copies a CREATE TABLE statement: a table name followed by one
 * parenthesised block of field definitions. ParseText stores the table name's offset and hands the
 * block's inner text to the field list. CheckSyntax requires at least one field and then checks
 * the list. GetGQLText prints the table over several lines with the fields indented further. The
 * list is created in Initialize as a TGQLCreateTableFieldDefs held through the TGQLFieldDefs type.
 */
using System;
using System.Collections;
using System.Text;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLCreateTableStatement : TGQLTableStatement
    {
        /// <summary>
        /// Holds the TGQLCreateTableFieldDefs instance made in Initialize.
        /// </summary>
        private TGQLFieldDefs _fieldDefs;
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateTable;
            }
        }

        public TGQLFieldDefs FieldDefs
        {
            get { return _fieldDefs; }
        }

        /// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="owner">持有者</param>
		/// <param name="mapInfos">偏移信息</param>
		/// <param name="offset">在发生错误时报告的偏移量</param>
		/// <param name="gqlText">源文本, 这个参数允许为null或""</param>
		public TGQLCreateTableStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, String gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
		}
        
        public override void Clear()
        {
            base.Clear();
            // The null check lets Clear run while the list has not been created yet.
            if (_fieldDefs != null)
                _fieldDefs.Clear();
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Only the bracket block option is set, so the whole field block arrives as one token.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
            String currentWord = parser.ReadNext();
            // Keywords are compared after lower-casing both sides.
            if (!currentWord.ToLower().Equals("CREATE".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new Object[] { gqlText, offset - 1 + parser.TokenStartPos });
            }
            currentWord = parser.ReadNext();
            if (!currentWord.ToLower().Equals("TABLE".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new Object[] { gqlText, offset - 1 + parser.TokenStartPos });
            }
            TableName = parser.ReadNext();
            int tempOffset = offset - 1 + parser.TokenStartPos;
            // The table name is checked, and its offset is stored under "TableName" for later
            // error reporting.
            GQLParserUtils.CheckTableName(TableName, tempOffset, false, true);
            SetOffset(mapInfos, "TableName", tempOffset);
            currentWord = parser.ReadNext();
            // The token after the table name must be a bracket block.
            if (parser.TokenKind != TGTPTokenKind.tkBracketBlock)
            {
                GQLParserUtils.GQLError("Table后面必须是括号", offset - 1 + parser.TokenStartPos);
            }
            // The outer parentheses are stripped, and the offset gets +1 so that positions count
            // from the character after "(".
            _fieldDefs.ParseText(currentWord.Substring(1, currentWord.Length - 2), mapInfos, offset - 1 + parser.TokenStartPos + 1);
            // PeekNext looks ahead without consuming; any token after the closing parenthesis is
            // an error.
            if (parser.PeekNext() != "")
                GQLParserUtils.GQLError("表定义最后必须是分号", offset - 1 + parser.Position);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            _fieldDefs.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            _fieldDefs.DoTransParams(paramHash);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            _fieldDefs.Assign((source as TGQLCreateTableStatement)._fieldDefs);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // An empty field list is a syntax error even if the text parsed.
            if (_fieldDefs.Count == 0)
            {
                GQLParserUtils.GQLErrorFmt("缺字段定义", new Object[] { AsString, GetOffset(mapInfos) });
            }

            _fieldDefs.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override string GetGQLText(int indentSpace)
        {
            StringBuilder _result = new StringBuilder();
            // Example with indentSpace 0: the output has a "CREATE TABLE T" line, then "(", then
            // the field definitions indented by 2 more, then ")".
            _result = _result.Append(GEPUtils.Indent(indentSpace) + "CREATE TABLE " + TableName + Environment.NewLine);
            _result = _result.Append(GEPUtils.Indent(indentSpace) + "(\r\n");
            _result = _result.Append(_fieldDefs.GetGQLText(indentSpace + 2) + Environment.NewLine);
            _result = _result.Append(GEPUtils.Indent(indentSpace) + ")");
            return _result.ToString();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            _fieldDefs = new TGQLCreateTableFieldDefs(this, mapInfos, 0, "");
        }
    }
}
