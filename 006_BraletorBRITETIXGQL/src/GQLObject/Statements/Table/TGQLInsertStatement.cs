/*
 * Parses, checks and rebuilds an INSERT INTO statement. Its rows come either from a bracketed
 * VALUES list or from a SELECT subquery, and may follow a bracketed field list. ParseText fills
 * three children created in Initialize: a TGQLStrings of field names, a TGQLExprStatements of
 * values and a TGQLSelectStatement; only one of the last two receives text. The DoQuery/DoTrans
 * passes and HasRefMacro forward to the value list and the subquery, and CheckSyntax also checks
 * the field names. GetGQLText chooses the VALUES or SELECT form by whether the subquery's Count is
 * 0.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.Common;
using Braletor.Common.Text;
using System;
using System.Collections;
using System.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    /// <summary>
    /// Insert语句解析器	
    /// TGQLInsertStatement = class(TGQLTableStatement)
    /// </summary>
    public class TGQLInsertStatement : TGQLTableStatement
    {
        /// <summary>
        /// FFieldNames - Insert子句中字段的集合
        /// </summary>
        private TGQLStrings _fieldNames;

        /// <summary>
        /// FFieldValues - Value子句中字段值的集合
        /// </summary>
        private TGQLExprStatements _fieldValues;
        /// <summary>
        /// Receives the subquery text in the INSERT ... SELECT form. A Count of 0 here is how
        /// CheckSyntax and GetGQLText recognise the VALUES form.
        /// </summary>
        private TGQLSelectStatement _select;

        public TGQLStrings FieldNames { get { return _fieldNames; } }

        public TGQLExprStatements FieldValues { get { return _fieldValues; } }

        public TGQLSelectStatement Select { get { return _select; } }

        public override Braletor.BRITETIX.GQL.GQLType.TGQLType GQLType
        {
            get
            {
                return Braletor.BRITETIX.GQL.GQLType.TGQLType.gtInsert;
            }
        }

        public TGQLInsertStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {

        }

        public override void Clear()
        {
            base.Clear();
            _fieldNames.Clear();
            _fieldValues.Clear();
            _select.Clear();
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            // Bracket blocks come back as single tokens that include their parentheses. That lets
            // one ReadNext read the whole field list or value list. Comments are skipped.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);

            // 必须以Insert Into开头
            if (!textParser.ReadNext().ToLower().Equals("Insert".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }

            if (!textParser.ReadNext().ToLower().Equals("Into".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法语句[{0}], 当前位置应该是Into", new[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }

            TableName = textParser.ReadNext();
            // The table name's script position is computed once and used both for the name check
            // and for the offset stored under TableName.
            int tableNameOffset = offset - 1 + textParser.TokenStartPos;

            GQLParserUtils.CheckTableName(TableName, tableNameOffset);
            SetOffset(mapInfos, "TableName", tableNameOffset);

            string token = textParser.ReadNext();

            // 读取字段名列表
            if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock)
            {
                // Strips the outer parentheses. The inner text starts one character after the
                // bracket, hence the extra + 1 on its position.
                _fieldNames.ParseText(token.Substring(1, token.Length - 2), mapInfos, offset - 1 + textParser.TokenStartPos + 1);

                // 继续读
                token = textParser.ReadNext(); // (LeftParen, Value|Select)
            }

            // The SELECT text is handed over starting at the Select keyword itself, so the
            // subquery parser receives a complete statement, including all text after it.
            if (token.ToLower().Equals("Select".ToLower()))
            {
                // 子查询部分
                _select.ParseText(gqlText.Substring(textParser.TokenStartPos), mapInfos, offset - 1 + textParser.TokenStartPos);
            }
            else
            {
                if (!token.ToLower().Equals("Values".ToLower()))
                {
                    GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺Values标识符", new[] { gqlText }, offset - 1 + textParser.TokenStartPos);
                }

                // 读取字段值列表
                token = textParser.ReadNext(); // LeftParen

                // VALUES must be followed by one bracket block, so a bare list such as VALUES 1, 2
                // is reported here.
                if (textParser.TokenKind != TGTPTokenKind.tkBracketBlock)
                {
                    GQLParserUtils.GQLError("Values语句后必须是左右括号", offset - 1 + textParser.TokenStartPos);
                }

                _fieldValues.ParseText(token.Substring(1, token.Length - 2), mapInfos, offset - 1 + textParser.TokenStartPos + 1);

                // Any token still readable after the value list is reported at the parser's
                // current position, so a second row or an extra clause is rejected.
                if (textParser.PeekNext() != "")
                {
                    GQLParserUtils.GQLError("Values值语句后必须是分号", offset - 1 + textParser.Position);
                }
            }
        }


        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);

            _fieldValues.DoQueryRefVars(varCodes);
            _select.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            _fieldValues.DoTransConsts(globalConstHash, localConstHash);
            _select.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            _fieldValues.DoTransParams(paramHash);
            _select.DoTransParams(paramHash);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            _fieldNames.Assign(((TGQLInsertStatement)source)._fieldNames);
            _fieldValues.Assign(((TGQLInsertStatement)source)._fieldValues);
            _select.Assign(((TGQLInsertStatement)source)._select);
        }

        /// <summary>
        /// Scans the statement with any trailing semicolon removed. It records the Insert and Into
        /// keywords, a zero-length _FIELDS marker at the field list's opening bracket when there is
        /// one, and the Select or Values keyword, each with its start and end position. The table
        /// name is read only to move past it. If anything throws, the partly built list is dropped
        /// and the exception is rethrown.
        /// </summary>
        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            string workText = GEPUtils.TrimRightSemicolon(gqlText);
            TGQLTokens localTokenItems = new TGQLTokens();

            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(workText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);
            try
            {
                string token = textParser.ReadNext();
                if (!token.ToLower().Equals("Insert".ToLower()))
                {
                    GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { workText }, offset - 1 + textParser.TokenStartPos);
                }
                localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);

                token = textParser.ReadNext();
                if (!token.ToLower().Equals("Into".ToLower()))
                {
                    GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { workText }, offset - 1 + textParser.TokenStartPos);
                }
                localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);

                // LDS_TestTable
                textParser.ReadNext();

                // (Field1, Field2...)
                token = textParser.ReadNext();
                if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock)
                {
                    localTokenItems.Add("_FIELDS", textParser.TokenStartPos, textParser.TokenStartPos);     // 统一存为长度为0的token, 内部做简化处理用...
                    token = textParser.ReadNext();  // (Value | Select)
                } 
                
                // 如果是Select或Values则保存
                if (token.ToLower().Equals("Select".ToLower()))
                {
                    localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);
                }
                else if (token.ToLower().Equals("Values".ToLower()))
                {
                    localTokenItems.Add(token, textParser.TokenStartPos, textParser.Position);
                }
             }
            catch (Exception ex)
            {
                localTokenItems = null;
                throw ex;

            }
            return localTokenItems;
        }

        /// <summary>
        /// Insert语法检查: 1. 包含的字段值信息要判断个数是否匹配且语法正确;
        ///                 2. 字段值语法正确性要检测
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // Counts are compared only in the VALUES form with an explicit field list. Three names
            // with two values is an error, while with no field names any number of values passes
            // this check.
            if (_select.Count == 0 && _fieldNames.Count > 0 && _fieldValues.Count != _fieldNames.Count)
            {
                GQLParserUtils.GQLError("Insert语句字段名和字段值个数不匹配", GetOffset(mapInfos, ""));
            }

            for (int i = 0; i < _fieldNames.Count; i++)
            {
                // Each field name is checked against this statement, at the position its item
                // stored under the empty key.
                GQLParserUtils.CheckFieldName(this, FieldNames[i], _fieldNames.Items[i].GetOffset(mapInfos, ""));
            }

            _fieldValues.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            _select.CheckSyntax(currentDir, modelScriptsInfo, mapInfos); // Insert语句中的select
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            _fieldValues.DoQueryRefCustomFuncs(funcNames);
            _select.DoQueryRefCustomFuncs(funcNames);
        }

        internal override bool HasRefMacro()
        {
            // Field names are not searched for macros; only the value list and the subquery are.
            return _fieldValues.HasRefMacro() || _select.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);

            _fieldNames = new TGQLStrings(this, mapInfos);
            _fieldValues = new TGQLExprStatements(this, mapInfos);
            _select = new TGQLSelectStatement(this, mapInfos);

        }

        #region gsp环境中insert语句格式化处理
        public override string GetGQLText(int indentSpace)
        {
            StringBuilder gqlText = new StringBuilder();

            gqlText = gqlText.Append(GEPUtils.Indent(indentSpace) + "INSERT INTO " + TableName);
            
            if (_fieldNames.Count > 0)
            {
                gqlText = gqlText.Append(" (" + _fieldNames.AsString + ')');
            }
            
            if (_select.Count > 0)
            {
                gqlText = gqlText.Append(Environment.NewLine + _select.GetGQLText(indentSpace + 2));
            }
            else
            {
                gqlText = gqlText.Append(Environment.NewLine + GEPUtils.Indent(indentSpace + 2) + string.Format("VALUES ({0})", _fieldValues.AsString));
            }

            // 7/10/0226: 如果total char count 不超过100字符，则自动合并到一行
            if (_select.Count == 0)
            {
                string text = gqlText.ToString().TrimEnd();
                int newLines = GrandStrUtils.Occurs('\r', text);
                // Example with indentSpace 0: INSERT INTO T (a), a line break and '  VALUES (1)'
                // make 31 characters with one break. Since 31 - 2 = 29 is within 100, the break
                // and its two-space indent become one space, giving INSERT INTO T (a) VALUES (1).
                if (newLines > 0 && (text.Length - newLines * (indentSpace + 2)) <= 100)
                {
                    gqlText.Remove(0, gqlText.Length);
                    gqlText.AppendLine(text.Replace("\r\n  " + GrandStrUtils.StringOfChar(' ', indentSpace), " "));
                }
            }

            return GQLParserUtils.ForceOneLine(gqlText.ToString(), indentSpace);
        }
        #endregion
    }


}
