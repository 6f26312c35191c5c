/*
 * Parses a SELECT statement text into one or more select blocks joined by UNION or UNION ALL,
 * keeps them in an object list, and writes them back as text. ParseText first runs BuildTokenList,
 * which scans the text for clause keywords and records where each keyword starts and where its
 * value begins. ParseText_VerifyTokens then checks each UNION. ParseText cuts the text between
 * neighbouring keywords with ParseText_GetTokenValue and fills the current block's fields, joins
 * and clauses from each piece. Reported positions are offset - 1 plus a position inside the parsed
 * text. TGQLToken and TGQLTokens hold that keyword list, and each token knows its list and its
 * index in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 表示Select语句实例。
    /// </summary>
    public class TGQLSelectStatement : TGQLStatement
    {
        /// <summary>
        /// Select列表。
        /// </summary>
        protected TGQLObjectList _list;

        /// <summary>
        /// 获取或设置 Select 列表实例。
        /// </summary>
        public TGQLSelectBlock this[Int32 index]
        {
            get
            {
                // The as-cast returns null when the stored item is not a TGQLSelectBlock, so
                // callers get null rather than an exception for such an item.
                return _list[index] as TGQLSelectBlock;
            }

            set
            {
                _list[index] = value;
            }
        }

        /// <summary>
        /// 获取Select语句块的个数。
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// 重载获取GQL类型属性方法。
        /// </summary>
        public override Braletor.BRITETIX.GQL.GQLType.TGQLType GQLType
        {
            get
            {
                // Fixed type tag for every instance of this class, independent of content.
                return Braletor.BRITETIX.GQL.GQLType.TGQLType.gtSelect;
            }
        }

        /// <summary>
        /// 实例化 Select语句实例。
        /// </summary>
        public TGQLSelectStatement(TGQLObject owner, TGQLMapInfos mapInfos, Int32 offset = 0, String gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
            // Initialize also assigns _list, with this statement as owner. This fallback runs only
            // when _list is still null at this point, and it passes the caller's owner, offset and
            // text instead.
            if (_list == null)
            {
                _list = new TGQLObjectList(owner, mapInfos, offset, gqlText);
            }
        }

        /// <summary>
        /// 获取指定位置的Select语句块。
        /// </summary>
        /// <param name="index">指定位置索引。</param>
        /// <returns>返回查询语句块。</returns>
        public TGQLSelectBlock GetItems(int index)
        {
            // Same lookup as the indexer, including the null result for a non-block item.
            return _list[index] as TGQLSelectBlock;
        }

        /// <summary>
        /// 获取GQL语句的字符串。
        /// </summary>
        /// <param name="indentSpace">缩进空格数。</param>
        /// <returns>返回GQL语句的字符串。</returns>
        public override string GetGQLText(int indentSpace = 0)
        {
            StringBuilder text = new StringBuilder();

            // With no blocks the result is an empty string. Otherwise the first block is written
            // as is, and each later block is preceded by a line holding UNION or UNION ALL at the
            // given indentation.
            if (Count == 0)
            {
                text = text.Append("");
            }
            else
            {
                // 加入第一段
                text = text.Append(this[0].GetGQLText(indentSpace));

                for (int i = 1; i < Count; i++)
                {
                    // The UnionAll flag sits on the block that follows the keyword, because
                    // ParseText sets it that way. For blocks b0 and b1 with b1.UnionAll true, the
                    // text is b0, a new line, the indent, UNION ALL, CRLF, then b1. Block 0's flag
                    // is never read here.
                    if (this[i].UnionAll)
                    {
                        text = text.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "UNION ALL" + "\r\n" + this[i].GetGQLText(indentSpace));
                    }
                    else
                    {
                        text = text.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "UNION" + "\r\n" + this[i].GetGQLText(indentSpace));
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// 重载清除操作。
        /// </summary>
        public override void Clear()
        {
            // ParseText itself only appends blocks with Add and does not empty this list, so the
            // block list is dropped here after the inherited state.
            base.Clear();

            // 清除Select语句块列表
            _list.Clear();
        }

        /// <summary>
        /// 删除指定索引位置的Select块。
        /// </summary>
        /// <param name="index">索引位置。</param>
        public void Delete(int index)
        {
            // Removal by position is left entirely to the object list.
            _list.Delete(index);
        }

        /// <summary>
        /// 重载赋值。
        /// </summary>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // source must be a TGQLSelectStatement. For any other type the as-cast yields null,
            // and reading its _list throws.
            this._list.Assign((source as TGQLSelectStatement)._list);
        }

        /// <summary>
        /// 从GQL语句串中解析出GQL语句中的Token及Token值。
        /// </summary>
        /// <param name="gqlText"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            // Builds the keyword list in text order. Only words found in
            // GQLParserUtils.GSelectIdents are considered, and several are recorded only in a
            // given context, so the list holds just the keywords that split the statement into
            // clauses. Each entry keeps TokenPos, where the keyword starts, and ValuePos, where
            // its value starts. ParseText_GetTokenValue later cuts values using those two numbers.
            TGQLTokens tokens = null;

            // 去掉右边的分号
            String statement = GEPUtils.TrimRightSemicolon(gqlText);

            string token, nextToken;
            // The branches below test returned words with GEPUtils.IsBracketPair and treat such a
            // word as one bracketed unit, such as a subquery after FROM or JOIN.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(statement, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);

            // 头一个单词只能为Select
            token = textParser.ReadNext().ToUpper();
            // The first word is upper-cased and must be SELECT; otherwise an error is reported at
            // that word. The same word is then handled again by the loop, which records the SELECT
            // token.
            if (!token.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new String[] { statement }, offset - 1 + textParser.TokenStartPos);
            }

            tokens = new TGQLTokens();
            try
            {
                // Index of the most recent SELECT token, so that DISTINCT and TOP can move that
                // token's ValuePos past themselves.
                int selectTokenIndex = 0;

                // 从头开始解析
                while (token != "")
                {
                    // 确定是否为关键字
                    if (GQLParserUtils.GSelectIdents.ContainsKey(token))
                    {
                        // A SELECT value starts right after the keyword until DISTINCT or TOP
                        // moves it.
                        if (token.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                        {
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                            selectTokenIndex = tokens.Count - 1;
                        }
                        else if (token.Equals("DISTINCT", StringComparison.OrdinalIgnoreCase))
                        {
                            // Moving the SELECT value start past DISTINCT keeps the word out of
                            // the field list. For SELECT DISTINCT a, b FROM T, the SELECT value
                            // becomes a, b.
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                            tokens[selectTokenIndex].ValuePos = textParser.Position;
                        }
                        else if (token.Equals("TOP", StringComparison.OrdinalIgnoreCase))
                        {
                            // TOP keeps its own ValuePos just after TOP. The count word is then
                            // read, and the SELECT value start moves past it. For SELECT TOP 10 a
                            // FROM T, TOP's value is 10 and SELECT's value is a.
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                            textParser.ReadNext();
                            tokens[selectTokenIndex].ValuePos = textParser.Position;
                        }
                        else if (token.Equals("ORDER", StringComparison.OrdinalIgnoreCase) || token.Equals("GROUP", StringComparison.OrdinalIgnoreCase))
                        {
                            // ORDER and GROUP count only when BY follows. Both words become
                            // tokens, and BY's ValuePos marks where the list starts;
                            // ParseText_GetTokenValue reads it for the ORDER or GROUP entry.
                            nextToken = textParser.PeekNext().ToUpper();
                            if (nextToken.Equals("BY", StringComparison.OrdinalIgnoreCase))
                            {
                                tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                                textParser.ReadNext();
                                tokens.Add("BY", textParser.TokenStartPos, textParser.Position);
                                // Consumes the first word of the list so it is not tested as a
                                // keyword. The loop's own ReadNext then continues after it.
                                textParser.ReadNext();
                            }
                        }
                        else if (token.Equals("UNION", StringComparison.OrdinalIgnoreCase))
                        {
                            // UNION is recorded only when ALL or SELECT follows. With any other
                            // next word it is left out of the list, so ParseText_VerifyTokens
                            // never sees it.
                            nextToken = textParser.PeekNext().ToUpper();
                            if (nextToken.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                            {
                                tokens.Add("UNION", textParser.TokenStartPos, textParser.Position);
                                textParser.ReadNext();
                                // ALL is read here so the loop does not test it again. Its
                                // ValuePos is never used for a value.
                                tokens.Add("ALL", textParser.TokenStartPos, textParser.Position);
                            }
                            else if (nextToken.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                            {
                                tokens.Add("UNION", textParser.TokenStartPos, textParser.Position);
                            }
                        }
                        else if (token.Equals("FROM", StringComparison.OrdinalIgnoreCase))
                        {
                            // FROM's value is the table word read next. After it, the following
                            // word is peeked to find a bracketed block or an alias written without
                            // AS.
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);

                            textParser.ReadNext();
                            nextToken = textParser.PeekNext().ToUpper();
                            // A bracketed word right after the table word is consumed, so it stays
                            // inside the FROM value instead of being scanned for keywords.
                            if (GEPUtils.IsBracketPair(nextToken))
                            {
                                textParser.ReadNext();
                            }
                            else if (!nextToken.Equals("", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("WHERE", StringComparison.OrdinalIgnoreCase) 
                                && !nextToken.Equals("AS", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("INTO", StringComparison.OrdinalIgnoreCase) 
                                && !nextToken.Equals("LEFT", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("RIGHT", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("FULL", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("INNER", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("CROSS", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("JOIN", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("GROUP", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("ORDER", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("HAVING", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("UNION", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals(")", StringComparison.OrdinalIgnoreCase)) //缺少AS关键字时，标记下位置是下一个tokens的起始位置
                            {
                                // A word after the table is taken as an alias unless it is end of
                                // text, a clause or join keyword, AS, UNION or a closing bracket.
                                // A synthetic AS token is added with TokenPos and ValuePos both at
                                // the alias start, so the FROM value ends before the alias and the
                                // AS value is the alias. For FROM T t WHERE x = 1 this gives FROM
                                // = T, AS = t, WHERE = x = 1.
                                textParser.ReadNext();
                                tokens.Add("AS", textParser.TokenStartPos, textParser.TokenStartPos);
                            }
                        }
                        else if (token.Equals("INTO", StringComparison.OrdinalIgnoreCase) ||
                            token.Equals("WHERE", StringComparison.OrdinalIgnoreCase) ||
                            token.Equals("HAVING", StringComparison.OrdinalIgnoreCase))
                        {
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);

                            // The first word of the value is consumed so it is not tested as a
                            // keyword.
                            textParser.ReadNext();
                        }
                        else if (token.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                        {
                            tokens.Add(token, textParser.TokenStartPos, textParser.Position);

                            textParser.ReadNext();
                            // When a bracketed word follows the joined table, it is skipped and
                            // the word after it is peeked instead, so the alias test looks past
                            // the bracket.
                            nextToken = textParser.PeekNext();
                            if (GEPUtils.IsBracketPair(nextToken))
                            {
                                textParser.ReadNext();
                                nextToken = textParser.PeekNext();
                            }
                            nextToken = nextToken.ToUpper();

                            if (!nextToken.Equals("", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("AS", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("ON", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("WHERE", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("INTO", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("LEFT", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("RIGHT", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("FULL", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("INNER", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("CROSS", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("JOIN", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("GROUP", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("ORDER", StringComparison.OrdinalIgnoreCase) && !nextToken.Equals("HAVING", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals("UNION", StringComparison.OrdinalIgnoreCase)
                                && !nextToken.Equals(")", StringComparison.OrdinalIgnoreCase))
                            {
                                // Same alias rule as for FROM, with ON also excluded. A synthetic
                                // AS is added at the alias start.
                                textParser.ReadNext();  // 别名
                                tokens.Add("AS", textParser.TokenStartPos, textParser.TokenStartPos);
                            }
                        }
                        else if (token.Equals("ON", StringComparison.OrdinalIgnoreCase))
                        {
                            // ON is recorded only directly after JOIN, or after JOIN followed by
                            // AS, so ON used elsewhere is ignored. The first word of the condition
                            // is then consumed.
                            if (tokens[tokens.Count - 1].TokenName.Equals("JOIN"))
                            {
                                tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                                textParser.ReadNext();
                            }
                            else
                            {
                                // Requires at least three tokens before looking at the last two.
                                if (tokens.Count >= 3 && tokens[tokens.Count - 1].TokenName.Equals("AS", StringComparison.OrdinalIgnoreCase) && tokens[tokens.Count - 2].TokenName.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                                {
                                    tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                                    textParser.ReadNext();
                                }
                            }
                        }
                        else if (token.Equals("AS", StringComparison.OrdinalIgnoreCase))
                        {
                            // Only an AS right after FROM or JOIN is a table alias. Other AS
                            // words, such as field aliases in the select list, stay inside the
                            // surrounding value. The alias word is consumed.
                            if (tokens.Count >= 2 && (string.Compare(tokens[tokens.Count - 1].TokenName, "FROM", true) == 0 || string.Compare(tokens[tokens.Count - 1].TokenName, "JOIN", true) == 0))
                            {
                                tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                                textParser.ReadNext();
                            }
                        }
                        else if (token.Equals("INNER", StringComparison.OrdinalIgnoreCase) || token.Equals("CROSS", StringComparison.OrdinalIgnoreCase))
                        {
                            // INNER or CROSS becomes a token only when JOIN follows. JOIN itself
                            // is left for the next loop pass, and ParseText reads the join type
                            // from this preceding token.
                            nextToken = textParser.PeekNext().ToUpper();
                            if (nextToken.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                            {
                                tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                            }
                        }
                        else if (token.Equals("LEFT", StringComparison.OrdinalIgnoreCase) || token.Equals("RIGHT", StringComparison.OrdinalIgnoreCase) || token.Equals("FULL", StringComparison.OrdinalIgnoreCase))
                        {
                            // LEFT, RIGHT or FULL is recorded directly before JOIN, or before
                            // OUTER JOIN.
                            nextToken = textParser.PeekNext().ToUpper();
                            if (nextToken.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                            {
                                tokens.Add(token, textParser.TokenStartPos, textParser.Position);
                            }
                            else if (nextToken.Equals("OUTER", StringComparison.OrdinalIgnoreCase))
                            {
                                // The positions around LEFT, RIGHT or FULL are saved before OUTER
                                // is read to look one word further. With JOIN after OUTER, the
                                // token is added with the saved positions, so OUTER is consumed
                                // but never recorded.
                                int tokenStartPos = textParser.TokenStartPos;
                                int position = textParser.Position;
                                textParser.ReadNext();
                                nextToken = textParser.PeekNext().ToUpper();
                                if (nextToken.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                                {
                                    tokens.Add(token, tokenStartPos, position);
                                }
                                else
                                {
                                    // Without JOIN after OUTER, the parser moves back to just
                                    // after the first word, so OUTER is read again by the loop.
                                    textParser.Position = position;
                                }
                            }
                        }
                    }

                    // Words are upper-cased before comparison. An empty word ends the scan.
                    token = textParser.ReadNext().ToUpper();
                }
            }
            catch (Exception e)
            {
                // No partial list is returned; the exception goes on to the caller.
                tokens = null;
                throw e;
            }

            return tokens;
        }

        /// <summary>
        /// 验证查询语句中的Union后面是否为All或Select。
        /// </summary>
        /// <param name="tokens">关键字列表。</param>
        private void ParseText_VerifyTokens(TGQLTokens tokens, int offset)
        {
            // 检查每个Union
            for (int i = 0; i < tokens.Count; i++)
            {
                // Every UNION must be followed in the list by SELECT, or by ALL and then SELECT;
                // otherwise an error is reported at the UNION. Because BuildTokenList adds UNION
                // only when ALL or SELECT comes next, the case left to fail here is UNION ALL
                // followed by a keyword other than SELECT.
                if (tokens[i].TokenName.Equals("UNION", StringComparison.OrdinalIgnoreCase))
                {
                    if ((i + 1) >= tokens.Count)
                    {
                        GQLParserUtils.GQLError("Union后面必须是All或Select", offset - 1 + tokens[i].TokenPos);
                    }
                    else if (tokens[i + 1].TokenName == "ALL")
                    {
                        if ((i + 2) >= tokens.Count || tokens[i + 2].TokenName != "SELECT")
                        {
                            GQLParserUtils.GQLError("Union后面必须是All或Select", offset - 1 + tokens[i].TokenPos);
                        }
                    }
                    else if (tokens[i + 1].TokenName != "SELECT")
                    {
                        GQLParserUtils.GQLError("Union后面必须是All或Select", offset - 1 + tokens[i].TokenPos);
                    }
                }
            }
        }

        /// <summary>
        /// 解析GQL语句中的Token值。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private string ParseText_ReadToken(string text, ref int position)
        {
            string token;
            // Uses a fresh parser with tpoSkipComment only, starting at position, to read one
            // word. position is moved to just after that word.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(text, TGTPOption.tpoSkipComment);

            // ParseText_GetTokenValue relies on this to end the TOP value after a single word.
            textParser.Position = position;

            token = textParser.ReadNext();

            position = textParser.Position;

            return token;
        }

        /// <summary>
        /// 获取GQL语句中的指定Token串的值。
        /// </summary>
        /// <param name="tokenName">Token名。</param>
        /// <param name="valuePos">值串的位置。</param>
        /// <returns>获取指定Token的GQL语句文本串。</returns>
        private string ParseText_GetTokenValue(string gqlText, int offset, TGQLTokens tokens, int index, out int valuePos)
        {
            // 获取token值
            string tokenValue = string.Empty;
            // Cuts a keyword's value out of gqlText using the positions that BuildTokenList
            // stored. valuePos returns the value's start in the enclosing text, or 0 for keywords
            // without a value. The returned text is trimmed.
            valuePos = -1;

            int start;
            int end;

            if (tokens[index].TokenName.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                // The SELECT value runs to the first later token that starts after its ValuePos.
                // DISTINCT and TOP tokens lie before that point and are skipped, and with no such
                // token the value runs to the end of the text.
                start = tokens[index].ValuePos;

                end = Int32.MaxValue;
                for (int i = index + 1; i < tokens.Count; i++)
                {
                    if (tokens[i].TokenPos > start)
                    {
                        end = tokens[i].TokenPos;
                        break;
                    }
                }
            }
            else if (tokens[index].TokenName.Equals("TOP", StringComparison.OrdinalIgnoreCase))
            {
                // TOP's value is exactly one word, because end is set just past the word that
                // follows TOP.
                start = tokens[index].ValuePos;
                end = start;
                ParseText_ReadToken(gqlText, ref end);
            }
            else if (String.Compare(tokens[index].TokenName, "FROM", true) == 0 || String.Compare(tokens[index].TokenName, "AS", true) == 0 
                || String.Compare(tokens[index].TokenName, "ON", true) == 0 || String.Compare(tokens[index].TokenName, "JOIN", true) == 0 
                || String.Compare(tokens[index].TokenName, "INTO", true) == 0 || String.Compare(tokens[index].TokenName, "WHERE", true) == 0 
                || String.Compare(tokens[index].TokenName, "HAVING", true) == 0)
            {
                // These values run from ValuePos to the next token's start, or to the end of the
                // text for the last token. For a synthetic AS, this is the alias start up to the
                // next keyword.
                start = tokens[index].ValuePos;
                if ((index + 1) == tokens.Count)
                {
                    end = Int32.MaxValue;
                }
                else
                {
                    end = tokens[index + 1].TokenPos;
                }
            }
            else if (String.Compare(tokens[index].TokenName, "ORDER", true) == 0 || String.Compare(tokens[index].TokenName, "GROUP", true) == 0)
            {
                // ORDER and GROUP take their value from the BY token that follows them (index +
                // 1). The value stops one character before the token after BY, or at the end of
                // the text. For ORDER BY a, b UNION SELECT ..., the value is a, b.
                start = tokens[index + 1].ValuePos;
                if ((index + 2) == tokens.Count)
                {
                    end = Int32.MaxValue;
                }
                else
                {
                    end = tokens[index + 2].TokenPos - 1;
                }
            }
            else
            {
                // DISTINCT, UNION, ALL, BY, INNER, CROSS, LEFT, RIGHT and FULL only mark position
                // and have no value.
                start = -1;
                end = -1;
            }

            if (start == -1)
            {
                // A keyword without a value yields an empty string and position 0, and no error is
                // raised for it.
                tokenValue = "";
                valuePos = 0;
            }
            else
            {
                if (end == System.Int32.MaxValue)
                {
                    tokenValue = gqlText.Substring(start);
                }
                else
                {
                    tokenValue = gqlText.Substring(start, end - start);
                }

                // start plus GEPUtils.LeftSpace of the untrimmed value, moved by offset - 1 into
                // the enclosing text. With offset 1 the shift is zero, so positions match those in
                // gqlText.
                valuePos = offset - 1 + start + GEPUtils.LeftSpace(tokenValue); // offset - 1 + valuePos +1
                tokenValue = tokenValue.Trim();

                if (tokenValue == "")
                {
                    // A keyword that has a value slot but whose value trims to empty is reported
                    // at the keyword itself, for example WHERE at the very end of the text.
                    GQLParserUtils.GQLErrorFmt("{0}值不能为空", new String[] { tokens[index].TokenName }, offset - 1 + tokens[index].TokenPos);
                }
            }

            return tokenValue;
        }

        /// <summary>
        /// 解析GQL语句字符串为GQL语句的字符串类型Token。
        /// </summary>
        /// <param name="tokenName">Token名。</param>
        /// <param name="value">Token值。串中不带语句起始位置值。</param>
        /// <param name="var">赋值变量。</param>
        private void ParseText_FillStringTokenValue(string tokenName, string value, int offset, ref String var)
        {
            // A clause may be filled once per block. A non-empty current value means the keyword
            // appeared twice, such as two FROM clauses in one SELECT, and it is reported at
            // offset.
            if (var != "")
            {
                GQLParserUtils.GQLErrorFmt("{0}子句已存在", new string[] { tokenName }, offset);
            }

            // Passed by ref because callers copy a property into a local, fill it here and write
            // it back.
            var = value;
        }

        /// <summary>
        /// 解析GQL语句字符串为GQL语句的对象类型Token。
        /// </summary>
        /// <param name="tokenName">Token名。</param>
        /// <param name="value">Token值。串中不带语句起始位置值。</param>
        /// <param name="var">赋值变量。</param>
        private void ParseText_FillObjectTokenValue(TGQLMapInfos mapInfos, string tokenName, string value, int offset, TGQLObject var)
        {
            // Same once-only rule for clause objects, judged by their AsString text. The value is
            // then parsed by the object itself at the given offset.
            if (var.AsString != "")
            {
                GQLParserUtils.GQLErrorFmt("{0}子句已存在", new string[] { tokenName }, offset);
            }

            var.ParseText(value, mapInfos, offset);
        }

        private bool ParseText_IsAssignVar(String gqlText)
        {
            string token;
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);

            token = textParser.ReadNext();
            // An empty first word means empty text; testing it first also avoids indexing an empty
            // string.
            if (token == "" || token[0] != '@')
            {
                return false;
            }

            token = textParser.ReadNext();
            if (token != ":")
            {
                return false;
            }

            token = textParser.ReadNext();
            if (token != "=")
            {
                return false;
            }

            return true;
        }

        private bool ParseText_IsBatchAssignSelect(TGQLSelectFields fields)
        {
            // True only when every field has no FieldName and its expression has the @v := form.
            // The loop stops at the first field that fails; an empty field list yields true.
            bool ret = true;

            for (int i = 0; i < fields.Count; i++)
            {
                if (!String.IsNullOrEmpty(fields[i].FieldName) || !ParseText_IsAssignVar(fields[i].Expression))
                {
                    ret = false;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 解析GQL语句串。
        /// </summary>
        public override void ParseText(String gqlText, TGQLMapInfos mapInfos, Int32 offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            // Whitespace-only text is rejected before tokenising.
            if (gqlText.Trim() == "")
            {
                GQLParserUtils.GQLError("非法Select语句，不能为空", offset);
            }

            // 构建Token串
            TGQLTokens tokens = BuildTokenList(gqlText, offset);

            // 验证Token正确性
            ParseText_VerifyTokens(tokens, offset);

            // Holds the block being filled. It is null before the first SELECT and right after
            // each UNION, which is how a missing SELECT or UNION is detected below.
            TGQLSelectBlock selectBlock = null;
            // Set by an ALL token and stored on the block that follows it, when that block is
            // closed by the next UNION or by the end of the text.
            bool unionAll = false;

            try
            {
                for (int i = 0; i < tokens.Count; i++)
                {
                    // 获取Token的值
                    int valuePos;
                    // Each token's value is computed, even for keywords that have none, so an
                    // empty clause value is reported before the token is handled.
                    string tokenValue = ParseText_GetTokenValue(gqlText, offset, tokens, i, out valuePos);

                    if (tokens[i].TokenName.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                    {
                        // A second SELECT while a block is still open means two SELECTs with no
                        // UNION between them.
                        if (selectBlock != null)
                        {
                            GQLParserUtils.GQLError("两个Select语句之间缺Union标识符", offset - 1 + tokens[i].TokenPos);
                        }

                        selectBlock = new TGQLSelectBlock(this, mapInfos);
                        // The block's own position is that of its SELECT keyword in the enclosing
                        // text.
                        selectBlock.SetOffset(mapInfos, "", offset - 1 + tokens[i].TokenPos);
                        ParseText_FillObjectTokenValue(mapInfos, "Select", tokenValue, valuePos, selectBlock.Fields);

                        // When every field is an @v := assignment, the select list is parsed again
                        // as batch variable assignments and the field entries are dropped.
                        if (ParseText_IsBatchAssignSelect(selectBlock.Fields))
                        {
                            selectBlock.BatchAssignVars.ParseText(tokenValue, mapInfos, valuePos);

                            if (mapInfos != null)
                            {
                                for (int ii = 0; ii < selectBlock.Fields.Count; ii++)
                                {
                                    // The map entries for each field and its expression are
                                    // removed before Clear, while the field objects are still
                                    // reachable through Fields.
                                    mapInfos.Remove(selectBlock.Fields[ii].ExprStatement);
                                    mapInfos.Remove(selectBlock.Fields[ii]);
                                }
                            }

                            selectBlock.Fields.Clear();
                        }
                    }
                    else if (tokens[i].TokenName.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                    {
                        // Checked before the null-block test because selectBlock is null right
                        // after UNION. The flag waits for the next block.
                        unionAll = true;
                    }
                    else
                    {
                        // Any other keyword needs an open block to write into.
                        if (selectBlock == null)
                        {
                            GQLParserUtils.GQLError("前面缺Select标识符", offset - 1 + tokens[i].TokenPos);
                        }

                        if (tokens[i].TokenName.Equals("UNION", StringComparison.OrdinalIgnoreCase))
                        {
                            // Closes the current block: it gets the pending union flag, which is
                            // then reset, and it is appended. For SELECT a FROM T UNION ALL SELECT
                            // b FROM U, block a closes with UnionAll false; ALL then sets the
                            // flag, and block b gets UnionAll true at the end of parsing.
                            selectBlock.UnionAll = unionAll;
                            unionAll = false;

                            Add(selectBlock);
                            selectBlock = null;
                        }
                        else if (tokens[i].TokenName.Equals("DISTINCT", StringComparison.OrdinalIgnoreCase))
                        {
                            // DISTINCT may appear only once per block.
                            if (selectBlock.Distinct == true)
                            {
                                GQLParserUtils.GQLError("Distinct标识符已存在", offset - 1 + tokens[i].TokenPos);
                            }
                            selectBlock.Distinct = true;
                        }
                        else if (tokens[i].TokenName == "FROM")
                        {
                            // An unbracketed FROM value is a table name, which is checked and
                            // stored together with its position.
                            if (!GEPUtils.IsBracketPair(tokenValue)) //针对表名的处理
                            {
                                GQLParserUtils.CheckTableName(tokenValue, valuePos, true, true, true, true);
                                string memberVar = selectBlock.TableName;
                                ParseText_FillStringTokenValue("From", tokenValue, valuePos, ref memberVar);
                                selectBlock.TableName = memberVar;
                                selectBlock.SetOffset(mapInfos, "TableName", valuePos);
                            }
                            else
                            {
                                string noBracketStr = GEPUtils.ExcludeBracketPair(tokenValue).Trim();

                                // A bracketed value whose inner text starts with $ is still
                                // treated as a table name.
                                if (noBracketStr != "" && noBracketStr[0] == '$')
                                {
                                    string memberVar = selectBlock.TableName;
                                    GQLParserUtils.CheckTableName(noBracketStr, valuePos, true, true, true, true);
                                    ParseText_FillStringTokenValue("From", noBracketStr, valuePos, ref memberVar);
                                    selectBlock.TableName = memberVar;
                                    selectBlock.SetOffset(mapInfos, "TableName", valuePos);
                                }
                                else
                                {
                                    // Any other bracketed value is parsed as a subquery into
                                    // FromSelect. valuePos + 1 makes positions skip the opening
                                    // bracket.
                                    ParseText_FillObjectTokenValue(mapInfos, "From", GEPUtils.ExcludeBracketPair(tokenValue), valuePos + 1, selectBlock.FromSelect);
                                }
                            }
                        }
                        else if (tokens[i].TokenName == "AS")
                        {
                            // The alias is checked as a simple name. It is stored on the block
                            // when AS follows FROM, or on the newest join when AS follows JOIN;
                            // BuildTokenList records AS only in those two places.
                            GQLParserUtils.CheckSimpleName(tokenValue, "表别名", valuePos);
                            if (tokens[i - 1].TokenName.Equals("FROM", StringComparison.OrdinalIgnoreCase))
                            {
                                string memberVar = selectBlock.AliasName;
                                ParseText_FillStringTokenValue("AS", tokenValue, valuePos, ref memberVar);
                                selectBlock.AliasName = memberVar;
                                selectBlock.SetOffset(mapInfos, "AliasName", valuePos);
                            }
                            else if (tokens[i - 1].TokenName.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                            {
                                // The join created for the preceding JOIN token is the last one in
                                // Joins.
                                TGQLSelectJoin joinItem = selectBlock.Joins[selectBlock.Joins.Count - 1];

                                string memberVar = joinItem.AliasName;
                                ParseText_FillStringTokenValue("AS", tokenValue, valuePos, ref memberVar);
                                joinItem.AliasName = memberVar;
                                joinItem.SetOffset(mapInfos, "AliasName", valuePos);
                            }
                        }
                        else if (tokens[i].TokenName.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                        {
                            // The join is built on its own and added to the block only after its
                            // table or subquery and its type are set, so an exception leaves Joins
                            // unchanged.
                            TGQLSelectJoin joinItem = new TGQLSelectJoin(null, mapInfos);

                            try
                            {
                                joinItem.SetOffset(mapInfos, "", offset - 1 + tokens[i].TokenPos);
                                // Table or subquery handling mirrors FROM. The join type is then
                                // read from the token just before JOIN: INNER, LEFT, RIGHT, FULL
                                // or CROSS. A bare JOIN gets sjtDefault, and LEFT OUTER JOIN has
                                // already been reduced to a LEFT token.
                                if (!GEPUtils.IsBracketPair(tokenValue)) //针对表名的处理
                                {
                                    GQLParserUtils.CheckTableName(tokenValue, valuePos, true, true, true, true);
                                    string memberVar = joinItem.TableName;
                                    ParseText_FillStringTokenValue("Join", tokenValue, valuePos, ref memberVar);
                                    joinItem.TableName = memberVar;
                                    joinItem.SetOffset(mapInfos, "TableName", valuePos);
                                }
                                else
                                {
                                    string noBracketStr = GEPUtils.ExcludeBracketPair(tokenValue).Trim();

                                    if (noBracketStr != "" && noBracketStr[0] == '$')
                                    {
                                        string memberVar = joinItem.TableName;
                                        GQLParserUtils.CheckTableName(noBracketStr, valuePos, true, true, true, true);
                                        ParseText_FillStringTokenValue("Join", noBracketStr, valuePos, ref memberVar);
                                        joinItem.TableName = memberVar;
                                        joinItem.SetOffset(mapInfos, "TableName", valuePos);
                                    }
                                    else
                                    {
                                        ParseText_FillObjectTokenValue(mapInfos, "Join", GEPUtils.ExcludeBracketPair(tokenValue), valuePos + 1, joinItem.Select);
                                    }
                                }

                                // 解析成相应内容
                                if (tokens[i - 1].TokenName.Equals("INNER", StringComparison.OrdinalIgnoreCase))
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtInner;
                                }
                                else if (tokens[i - 1].TokenName.Equals("LEFT", StringComparison.OrdinalIgnoreCase))
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtLeft;
                                }
                                else if (tokens[i - 1].TokenName.Equals("RIGHT", StringComparison.OrdinalIgnoreCase))
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtRight;
                                }
                                else if (tokens[i - 1].TokenName.Equals("FULL", StringComparison.OrdinalIgnoreCase))
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtFull;
                                }
                                else if (tokens[i - 1].TokenName.Equals("CROSS", StringComparison.OrdinalIgnoreCase))
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtCross;
                                }
                                else
                                {
                                    joinItem.JoinType = TGQLSelectJoinType.sjtDefault;
                                }
                            }
                            catch (Exception e)
                            {
                                joinItem = null;
                                throw e;
                            }

                            selectBlock.Joins.Add(joinItem);
                        }
                        else if (tokens[i].TokenName.Equals("ON", StringComparison.OrdinalIgnoreCase))
                        {
                            // Fills the condition of the newest join; BuildTokenList records ON
                            // only right after JOIN or JOIN AS.
                            TGQLSelectJoin joinItem = selectBlock.Joins[selectBlock.Joins.Count - 1];

                            ParseText_FillObjectTokenValue(mapInfos, "On", tokenValue, valuePos, joinItem.Condition);
                        }
                        else if (tokens[i].TokenName.Equals("TOP", StringComparison.OrdinalIgnoreCase))
                        {
                            // TOP is stored as its text, once per block.
                            string memberVar = selectBlock.Top;
                            ParseText_FillStringTokenValue("Top", tokenValue, valuePos, ref memberVar);
                            selectBlock.Top = memberVar;

                            selectBlock.SetOffset(mapInfos, "Top", valuePos);
                        }
                        else if (tokens[i].TokenName.Equals("INTO", StringComparison.OrdinalIgnoreCase))
                        {
                            string memberVar = selectBlock.Into;
                            // INTO takes a table name, checked with different flags from FROM and
                            // JOIN, and may be given once per block. CheckSyntax later rejects it
                            // when the statement has more than one block.
                            GQLParserUtils.CheckTableName(tokenValue, valuePos, true, true, false, false);
                            ParseText_FillStringTokenValue("Into", tokenValue, valuePos, ref memberVar);
                            selectBlock.SetOffset(mapInfos, "Into", valuePos);
                            selectBlock.Into = memberVar;
                        }
                        else if (tokens[i].TokenName.Equals("WHERE", StringComparison.OrdinalIgnoreCase))
                        {
                            ParseText_FillObjectTokenValue(mapInfos, "Where", tokenValue, valuePos, selectBlock.Where);
                        }
                        else if (tokens[i].TokenName.Equals("ORDER", StringComparison.OrdinalIgnoreCase))
                        {
                            ParseText_FillObjectTokenValue(mapInfos, "Order By", tokenValue, valuePos, selectBlock.OrderBy);
                        }
                        else if (tokens[i].TokenName.Equals("GROUP", StringComparison.OrdinalIgnoreCase))
                        {
                            ParseText_FillObjectTokenValue(mapInfos, "Group By", tokenValue, valuePos, selectBlock.GroupBy);
                        }
                        else if (tokens[i].TokenName.Equals("HAVING", StringComparison.OrdinalIgnoreCase))
                        {
                            ParseText_FillObjectTokenValue(mapInfos, "Having", tokenValue, valuePos, selectBlock.Having);
                        }
                    }
                }

                // The last block has no closing UNION, so it is added here with any pending ALL
                // flag.
                if (selectBlock != null)
                {
                    selectBlock.UnionAll = unionAll;

                    Add(selectBlock);
                }
            }
            catch (Exception e)
            {
                // On an exception the open block is dropped and the exception goes on to the
                // caller. Blocks already added at earlier UNIONs remain in the list.
                if (selectBlock != null)
                {
                    selectBlock = null;
                }

                throw e;
            }
        }

        /// <summary>
        /// 要求返回语句中引用的变量。
        /// </summary>
        /// <param name="varCodes">输出的引用的变量。</param>
        /// <remarks>内部使用。</remarks>
        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            // Collects from the inherited part first, then from every block in the list.
            base.DoQueryRefVars(varCodes);

            _list.DoQueryRefVars(varCodes);
        }

        /// <summary>
        /// 要求进行替换常量。
        /// </summary>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            // Constant replacement is forwarded the same way: the inherited part, then each block.
            base.DoTransConsts(globalConstHash, localConstHash);

            _list.DoTransConsts(globalConstHash, localConstHash);
        }

        /// <summary>
        /// 要求进行替换全局参数值。
        /// </summary>
        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            _list.DoTransParams(paramHash);
        }

        /// <summary>
        /// 增加Select语句块。
        /// </summary>
        /// <param name="item">指定的Select语句块。</param>
        public void Add(TGQLSelectBlock item)
        {
            // Appends by inserting at position Count.
            Insert(Count, item);
        }

        /// <summary>
        /// 进行语法正确性检查。
        /// </summary>
        /// <param name="modelScriptsInfo">产品格式化数据实例。</param>
        /// <remarks>GQL语句串经过解析后生成各级语句类实例，然后需要调用检查语法正确的方法CheckSyntax
        ///  来检查生成的GQL语句对象实例是否正确。检查包括：所有表名所应用的产品表名及各级字段名的正确性。
        ///  该函数仅被ParseText后调用。</remarks>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // INTO is allowed only in a statement with a single block. The error position is four
            // characters before the offset that ParseText recorded for Into.
            if (Count > 1)
            {
                // 带Union时，不允许带Into
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Into != "")
                    {
                        GQLParserUtils.GQLError("带Union的Select不允许有Into子句", this[i].GetOffset(mapInfos, "Into") - 4);
                    }
                }
            }

            for (int i = 0; i < Count; i++)
            {
                // Each block then checks its own tables and fields.
                this[i].CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            }
        }

        /// <summary>
        /// 要求返回语句中用到的函数名。
        /// </summary>
        /// <param name="funcNames">输出的引用的函数名。</param>
        /// <remarks>内部使用。</remarks>
        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            _list.DoQueryRefCustomFuncs(funcNames);
        }

        /// <summary>
        /// 是否带有引用宏的情况。
        /// </summary>
        /// <returns></returns>
        internal override Boolean HasRefMacro()
        {
            // Only the blocks are asked here, not the inherited part.
            return this._list.HasRefMacro();
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        /// <param name="mapInfos"></param>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);

            // Creates the block list with this statement as its owner.
            _list = new TGQLObjectList(this, mapInfos);
        }

        /// <summary>
        /// 插入Select语句块。
        /// </summary>
        /// <param name="index">插入位置。</param>
        /// <param name="item">插入的Select语句块。</param>
        public void Insert(int index, TGQLSelectBlock item)
        {
            // Inserts straight into the list's Items collection.
            _list.Items.Insert(index, item);
        }

        /// <summary>
        /// 删除指定的Select语句块。
        /// </summary>
        /// <param name="item">指定Select语句块实例。</param>
        public void Remove(TGQLSelectBlock item)
        {
            _list.Remove(item);
        }

        /// <summary>
        /// 获取指定Select语句块实例的索引位置。
        /// </summary>
        /// <param name="item">指定Select语句块实例。</param>
        /// <returns>返回指定Select语句块实例的索引位置。</returns>
        internal int IndexOf(TGQLObject item)
        {
            // An item that is not a TGQLSelectBlock is passed on as null.
            return _list.IndexOf(item as TGQLSelectBlock);
        }
    }

    /// <summary>
    /// GQL语句关键字Token。
    /// </summary>
    public class TGQLToken
    {
        /// <summary>
        /// Set by TGQLTokens.Add. It is null for a token built on its own, and then IsFirst and
        /// IsLast both return true.
        /// </summary>
        private TGQLTokens _owner;     // 存储表
        private string _tokenName;     // 关键字名
        /// <summary>
        /// Where the keyword starts in the scanned text.
        /// </summary>
        private int _tokenPos;         // 关键字
        /// <summary>
        /// Where the keyword's value starts. For SELECT, BuildTokenList can move it past DISTINCT
        /// or TOP after creation.
        /// </summary>
        private int _valuePos;         // 串
        /// <summary>
        /// Position in the owner list, assigned by Add.
        /// </summary>
        private int _index;            // 顺序

        /// <summary>
        /// 实例关键字Token。
        /// </summary>
        /// <param name="tokenName">关键字名和值。</param>
        /// <param name="tokenPos">关键字开始的位置。</param>
        /// <param name="valuePos">关键字后值开始的位置。</param>
        public TGQLToken(string tokenName, int tokenPos, int valuePos)
        {
            // Names are stored upper-cased, so == comparisons against upper-case literals succeed;
            // a null name stays null.
            if (tokenName != null)
            {
                _tokenName = tokenName.ToUpper();
            }
            _tokenPos = tokenPos;
            _valuePos = valuePos;
        }

        /// <summary>
        /// 获取Token值。
        /// </summary>
        /// <param name="statement">Token值字符串。</param>
        /// <returns></returns>
        public string GetValue(string statement)
        {
            string str;

            // Requires an owner. The value runs from ValuePos to the next token's start, or to the
            // end of the text for the last token, and is trimmed. Unlike ParseText_GetTokenValue,
            // there is no special case for SELECT, TOP, ORDER or GROUP.
            if (_index == (_owner.Count - 1))
            {
                str = statement.Substring(_valuePos).Trim();
            }
            else
            {
                str = statement.Substring(_valuePos, _owner[_index + 1].TokenPos - _valuePos).Trim();
            }

            return str;
        }

        /// <summary>
        /// 获取下一个Token实例。
        /// </summary>
        /// <returns>返回下一个Token实例。</returns>
        public TGQLToken Next()
        {
            TGQLToken token;
            // Returns null at the end of the list, or when the token has no owner.
            if (this.IsLast())
            {
                token = null;
            }
            else
            {
                token = _owner[_index + 1];
            }

            return token;
        }

        /// <summary>
        /// 获取上一个Token实例。
        /// </summary>
        /// <returns>返回上一个Token实例。</returns>
        public TGQLToken Prior()
        {
            TGQLToken token;
            // Returns null at the start of the list, or when the token has no owner.
            if (this.IsFirst())
            {
                token = null;
            }
            else
            {
                token = _owner[_index - 1];
            }

            return token;
        }

        /// <summary>
        /// 确定是否为最后一个Token实例。
        /// </summary>
        /// <returns>true/false。</returns>
        public bool IsLast()
        {
            bool ret;
            if (_owner == null)
            {
                ret = true;
            }
            else
            {
                ret = _index == _owner.Count - 1;
            }

            return ret;
        }

        /// <summary>
        /// 确定是否为首个Token实例。
        /// </summary>
        /// <returns>true/false。</returns>
        public bool IsFirst()
        {
            bool ret;
            if (_owner == null)
            {
                ret = true;
            }
            else
            {
                ret = _index == 0;
            }

            return ret;
        }

        /// <summary>
        /// 获取或设置拥有本实例的关键字表实例。
        /// </summary>
        public TGQLTokens Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        /// <summary>
        /// 获取本实例的关键字的名。
        /// </summary>
        public string TokenName
        {
            get
            {
                return _tokenName;
            }
        }

        /// <summary>
        /// 获取本实例的关键字在串中开始的位置。
        /// </summary>
        public int TokenPos
        {
            get
            {
                return _tokenPos;
            }
        }

        /// <summary>
        /// 获取或设置本实例关键字的值在串中开始的位置。
        /// </summary>
        public int ValuePos
        {
            get
            {
                return _valuePos;
            }

            set
            {
                _valuePos = value;
            }
        }

        /// <summary>
        /// 获取或设置本实例的关键字在StmtTokens中的索引。
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }

            set
            {
                _index = value;
            }
        }
    }

    /// <summary>
    /// GQL语句关键字Token列表。
    /// </summary>
    public class TGQLTokens
    {
        /// <summary>
        /// Tokens in insertion order, which is text order when the list is filled by
        /// BuildTokenList.
        /// </summary>
        private List<TGQLToken> _list = new List<TGQLToken>();

        /// <summary>
        /// 获取关键字列表中Token实例的个数。
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// 获取关键字列表中Token实例的集合。
        /// </summary>
        public IList<TGQLToken> Items
        {
            get
            {
                return _list;
            }
        }

        /// <summary>
        /// 按索引获取关键字列表中Token实例。
        /// </summary>
        /// <param name="index">指定位置。</param>
        /// <returns>返回指定位置的Token实例。</returns>
        public TGQLToken this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// 增加Token实例到关键字列表中。
        /// </summary>
        /// <param name="tokenName">关键字名和值。</param>
        /// <param name="tokenStartPos">关键字开始的位置。</param>
        /// <param name="valueStartPos">关键字后值开始的位置。</param>
        public void Add(string tokenName, int tokenStartPos, int valueStartPos)
        {
            TGQLToken token = new TGQLToken(tokenName, tokenStartPos, valueStartPos);

            // Linking the token to this list and giving it its position is what Next, Prior,
            // IsFirst, IsLast and GetValue depend on.
            token.Owner = this;
            token.Index = _list.Count;

            _list.Add(token);
        }

        /// <summary>
        /// 删除指定位置的Token实例。
        /// </summary>
        /// <param name="index">指定位置。</param>
        public void Delete(int index)
        {
            // Indexes outside 0 to Count - 1 are ignored.
            if (index >= 0 && index < Count)
            {
                _list.RemoveAt(index);
            }
        }

        /// <summary>
        /// 按名查找Token实例。
        /// </summary>
        /// <param name="tokenName">关键字名。</param>
        /// <returns>返回指定的Token实例。</returns>
        public TGQLToken Find(String tokenName)
        {
            for (int i = 0; i < Count; i++)
            {
                // Case-insensitive match through ToLower. The first match wins, and null is
                // returned when none matches.
                if (this[i].TokenName.ToLower().Equals(tokenName.ToLower()))
                {
                    return this[i];
                }
            }

            return null;
        }

        /// <summary>
        /// 获取指定Token的GQL语句文本串。
        /// </summary>
        /// <param name="statement">GQL语句文本串。</param>
        /// <param name="tokenName">关键字名。</param>
        /// <returns>返回指定Token的GQL语句文本串。</returns>
        public string GetTokenValue(string statement, string tokenName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].TokenName.ToLower().Equals(tokenName.ToLower()))
                {
                    // Returns the first matching token's value, or an empty string when no token
                    // matches.
                    return this[i].GetValue(statement);
                }
            }

            return "";
        }
    }
}
