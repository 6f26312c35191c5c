/*
 * Represents a GQL IF statement as an ordered list of TGQLIfThenBlock objects. There is one block
 * per IF or ELSE IF branch, plus an optional final ELSE branch whose condition is empty. ParseText
 * walks the text token by token, cuts out each condition and branch body, and hands them to the
 * block's Condition and to TGQLParser.ParseGQL. GetGQLText rebuilds the text by joining the blocks
 * with ELSE. Checks, reference queries and constant or parameter translation go first to the base
 * statement and then to the block list. The list is created in Initialize, so members that use
 * _list depend on that having run.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLObject.Collections;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using Braletor.Common.Text;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    public class TGQLIfThenStatement : TGQLStatement
    {
        /// <summary>
        /// Blocks in source order. CheckSyntax lets only the last one have an empty condition,
        /// which stands for the ELSE branch.
        /// </summary>
        private TGQLObjectList _list;

        public int Count
        {
            get
            {
                return this._list.Count;
            }
        }

        public TGQLIfThenBlock this[int index]
        {
            get
            {
                return this.GetItem(index);
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtIf;
            }
        }

        public TGQLIfThenStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// Inserts at Count, so the new block becomes the last branch.
        /// </summary>
        public void Add(TGQLIfThenBlock item)
        {
            this.Insert(this.Count, item);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must be a TGQLIfThenStatement. Its block list is handed to this list's
            // Assign after the base fields are copied.
            this._list.Assign((source as TGQLIfThenStatement)._list);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            for (int i = 0; i < this.Count; i++)
            {
                // Every block except the last needs a condition, because the last may be the ELSE.
                // With blocks IF a, ELSE IF b, ELSE, only index 2 may be empty.
                if ((i != (this.Count - 1)) && string.IsNullOrEmpty(this.GetItem(i).Condition.Expression))
                {
                    GQLParserUtils.GQLError("IF语句缺条件", this.GetItem(i).GetOffset(mapInfos, string.Empty));
                }
                this.GetItem(i).CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            }
        }

        public override void Clear()
        {
            base.Clear();
            this._list.Clear();
        }

        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
        {
            for (int i = 0; i < this._list.Count; i++)
            {
                this.GetItem(i).DoBuildRefFiles(refFiles, baseDir, fileName);
            }
        }

        internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
        {
            // Every block, including the final branch, has its INCLUDE directives expanded.
            for (int i = 0; i < this.Count; i++)
            {
                this.GetItem(i).DoExpandInclude(refFiles, baseDir);
            }
        }

        /// <summary>
        /// Trims a trailing semicolon, then reads the leading IF token and, skipping everything in
        /// between, the first THEN token. It returns both with their start and end positions. If no
        /// THEN is found, only the IF token is returned.
        /// </summary>
        private TGQLTokens BuildTokenList(string gqlText, int offset = 0)
        {
            gqlText = GEPUtils.TrimRightSemicolon(gqlText);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            TGQLTokens gqlTokens = new TGQLTokens();
            string t = parser.ReadNext();
            if (!"If".ToLower().Equals(t.ToLower()))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, (offset - 1) + parser.TokenEndPos);
            }
            gqlTokens.Add(t, parser.TokenStartPos, parser.Position);
            t = parser.ReadNext();
            while (!string.IsNullOrEmpty(t) && !"Then".ToLower().Equals(t.ToLower()))
            {
                t = parser.ReadNext();
            }
            if ("Then".ToLower().Equals(t.ToLower()))
            {
                gqlTokens.Add(t, parser.TokenStartPos, parser.Position);
            }
            return gqlTokens;
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            this._list.DoQueryRefCustomFuncs(funcNames);
        }

        internal override bool HasRefMacro()
        {
            // The answer comes from the blocks alone.
            return this._list.HasRefMacro();
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            this._list.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            this._list.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            this._list.DoTransParams(paramHash);
        }

        public void Delete(int index)
        {
            this._list.Delete(index);
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // A statement with no blocks renders as an empty string.
            if (this.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder(this.GetItem(0).GetGQLText(indentSpace));
            // Each later block is prefixed with a new line, the indentation and ELSE. Blocks that
            // render as empty text are skipped.
            for (int i = 1; i < this.Count; i++)
            {
                string str = this.GetItem(i).GetGQLText(indentSpace);
                if (!string.IsNullOrEmpty(str))
                {
                    // Middle blocks, and a final block with more than one statement, are trimmed
                    // so they follow ELSE directly. A final block with at most one statement keeps
                    // its own leading whitespace.
                    if (i < (this.Count - 1))
                    {
                        builder.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "ELSE\r\n" + str.Trim());
                    }
                    else if (this.GetItem(i).ExecuteStatements.Count > 1)
                    {
                        builder.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "ELSE\r\n" + str.Trim());
                    }
                    else
                    {
                        builder.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "ELSE\r\n" + str);
                    }
                }
            }
            return builder.ToString();
        }

        public TGQLIfThenBlock GetItem(int index)
        {
            // An index at or beyond Count, or a list not yet created, gives null instead of an
            // exception.
            if ((this._list != null) && (this._list.Count > index))
            {
                return (this._list[index] as TGQLIfThenBlock);
            }
            return null;
        }

        public void Insert(int index, TGQLIfThenBlock item)
        {
            this._list.DoInsert(index, item);
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // Clear and Assign later work on this same list instead of replacing it.
            this._list = new TGQLObjectList(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Splits text such as IF a THEN x; ELSE IF b THEN y; ELSE z into three blocks with
        /// conditions a, b and empty. Each body is parsed by TGQLParser.ParseGQL. Adding offset - 1
        /// to a position inside gqlText gives the caller's position, which every error and block
        /// offset uses.
        /// </summary>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            string str = parser.ReadNext();
            if (!"If".ToLower().Equals(str.ToLower()))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, (offset - 1) + parser.TokenStartPos);
            }
            // Each pass builds one conditional block. str holds IF at the top of a pass and
            // becomes empty once the end of the text or a final ELSE has been handled.
            while (!string.IsNullOrEmpty(str))
            {
                // Start of the IF token. It is used as the block's offset and as the position of
                // missing THEN or missing condition errors.
                int tokenStartPos = parser.TokenStartPos;
                int num2 = -1;
                str = parser.ReadNext();
                // A THEN that IsValidToken rejects is treated as part of the condition. num2
                // records where the first condition token starts.
                while (!string.IsNullOrEmpty(str) && (!"Then".ToLower().Equals(str.ToLower()) || !GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.TokenEndPos + 1)))
                {
                    if (num2 == -1)
                    {
                        num2 = parser.TokenStartPos;
                    }
                    str = parser.ReadNext();
                }
                if (!"Then".ToLower().Equals(str.ToLower()))
                {
                    GQLParserUtils.GQLError("缺Then子句", (offset - 1) + tokenStartPos);
                }
                if (num2 == -1)
                {
                    GQLParserUtils.GQLError("缺条件", (offset - 1) + tokenStartPos);
                }
                // The condition runs from its first token up to the THEN token, so it may keep
                // trailing whitespace.
                string condition = gqlText.Substring(num2, parser.TokenStartPos - num2);
                int num3 = -1;
                str = parser.ReadNext();
                // Collects the branch body up to the next ELSE accepted by IsValidToken, or up to
                // the end of the text. num3 marks the body's first token.
                while (!string.IsNullOrEmpty(str) && !(string.Equals(str, "Else", StringComparison.OrdinalIgnoreCase) && GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.TokenEndPos + 1)))
                {
                    if (num3 == -1)
                    {
                        num3 = parser.TokenStartPos;
                    }
                    str = parser.ReadNext();
                }
                // No body tokens give an empty body. At the end of the text the body runs to the
                // end. Before an ELSE it stops one character short of the ELSE token.
                string sql = (num3 == -1) ? string.Empty : ((string.IsNullOrEmpty(str) ? gqlText.Substring(num3) : gqlText.Substring(num3, (parser.TokenStartPos - num3) - 1)));
                TGQLIfThenBlock item = new TGQLIfThenBlock(null, mapInfos);
                // The block's offset points at its IF token, so errors raised for the block report
                // there.
                item.SetOffset(mapInfos, string.Empty, (offset - 1) + tokenStartPos);
                try
                {
                    item.Condition.ParseText(condition, mapInfos, (offset - 1) + num2);
                    TGQLParser.ParseGQL(sql, item.ExecuteStatements, mapInfos, (offset - 1) + num3);
                    this.Add(item);
                }
                catch
                {
                    throw;
                }
                // A non-empty str here is an ELSE, and the next token decides the case. ELSE IF
                // loops again with str holding IF; anything else is a final ELSE.
                if (!string.IsNullOrEmpty(str))
                {
                    tokenStartPos = parser.TokenStartPos;
                    str = parser.ReadNext();
                    if (!"If".ToLower().Equals(str.ToLower()))
                    {
                        // Final ELSE: everything from the token after ELSE to the end is its body,
                        // and the condition is parsed from an empty string. Clearing str then ends
                        // the loop.
                        num3 = parser.TokenStartPos;
                        sql = gqlText.Substring(num3);
                        item = new TGQLIfThenBlock(null, mapInfos);
                        item.SetOffset(mapInfos, string.Empty, (offset - 1) + tokenStartPos);
                        try
                        {
                            item.Condition.ParseText(string.Empty, mapInfos, (offset - 1) + tokenStartPos);
                            TGQLParser.ParseGQL(sql, item.ExecuteStatements, mapInfos, (offset - 1) + num3);
                            this.Add(item);
                        }
                        catch
                        {
                            throw;
                        }
                        str = string.Empty;
                    }
                }
            }
        }

        public void Remove(TGQLIfThenBlock item)
        {
            this._list.Remove(item);
        }
    }
}
