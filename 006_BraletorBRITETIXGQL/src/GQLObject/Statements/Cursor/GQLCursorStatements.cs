/*
 * Parses, checks and rebuilds the five cursor statements: DECLARE CURSOR ... FOR a SELECT, OPEN,
 * FETCH FROM ... INTO, CLOSE and DEALLOCATE. A shared base holds the trimmed cursor name and, in
 * CheckSyntax, rejects a missing or non-simple name. Each ParseText reads keywords
 * case-insensitively, takes the next token as the name and records its position. It then either
 * requires the text to end or hands the rest to a child object: the SELECT for DECLARE, the
 * variable list for FETCH. DECLARE also forwards its constant, parameter, variable and
 * custom-function passes to that SELECT.
 */
using System;
using System.Collections;
using System.Linq;
using Braletor.Common.Text;

using Braletor.GEP.Core;

using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Cursor
{
    /// <summary>
    /// Base of every cursor statement; it owns only the name, and subclasses add the keywords and
    /// any clauses around it.
    /// </summary>
    public class TGQLCursorStatement : TGQLStatement
    {
        public TGQLCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        #region CursorName
        private string _cusorName;
        public string CursorName
        {
            get { return _cusorName; }
            // Non-empty names are trimmed; null and empty are kept as given, and CheckSyntax
            // rejects both.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _cusorName = value;
                }
                else
                {
                    _cusorName = value.Trim();
                }
            }
        }
        #endregion

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // A missing name is reported at the statement's own offset because no name offset
            // exists; a present name is checked at the offset ParseText saved under "CursorName".
            if (string.IsNullOrEmpty(CursorName))
            {
                throw new EGQLException("缺游标名", GetOffset(mapInfos));
            }
            GQLParserUtils.CheckSimpleName(CursorName, "游标名", GetOffset(mapInfos, "CursorName"));
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Copying through the property applies the trim again; the source must be a
            // TGQLCursorStatement, or the as-cast yields null and this throws.
            CursorName = (source as TGQLCursorStatement).CursorName;
        }

        public override void Clear()
        {
            // The name is reset to empty, not null, before base.Clear runs, so CursorName reads as
            // empty after Clear.
            CursorName = string.Empty;
            base.Clear();
        }
    }

    /// <summary>
    /// close Cursor;
    /// </summary>
    public class TGQLCloseCursorStatement : TGQLCursorStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtCloseCursor; }
        }

        public TGQLCloseCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            // The text is expected to hold only CLOSE and the name, with the statement's semicolon
            // already removed.
            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            // The keyword matches regardless of case, so close and Close are accepted, while
            // GetGQLText always writes CLOSE.
            if (!string.Equals(Parser.ReadNext(), "Close", StringComparison.OrdinalIgnoreCase))
            {
                // Positions are made relative to the whole script by adding the parser's token
                // start to offset, less one, the same mapping every parse in this file uses.
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }
            else
            {
                CursorName = Parser.ReadNext();

                // The name is checked here at parse time as well as in CheckSyntax, and its
                // position is stored so later checks can point at the name instead of the
                // statement start.
                GQLParserUtils.CheckSimpleName(CursorName, "游标名", offset + Parser.TokenStartPos - 1);
                SetOffset(mapInfos, "CursorName", offset + Parser.TokenStartPos - 1);

                // Any token after the name is an error, reported as a missing semicolon; "CLOSE c1
                // OPEN c2" fails at OPEN.
                if (!string.IsNullOrEmpty(Parser.PeekNext()))
                {
                    throw new EGQLException("Close语句的游标名后缺分号", offset + Parser.Position - 1);
                }
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "CLOSE " + CursorName;
        }
    }

    /// <summary>
    /// Deallocate Cursor;
    /// </summary>
    public class TGQLDeallocateCursorStatement : TGQLCursorStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDeallocateCursor; }
        }

        public TGQLDeallocateCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            // Same shape as CLOSE: the DEALLOCATE keyword, one simple cursor name, then nothing
            // more.
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            if (!string.Equals(Parser.ReadNext(), "DEALLOCATE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }
            else
            {
                CursorName = Parser.ReadNext();

                GQLParserUtils.CheckSimpleName(CursorName, "游标名", offset + Parser.TokenStartPos - 1);
                SetOffset(mapInfos, "CursorName", offset + Parser.TokenStartPos - 1);

                if (!string.IsNullOrEmpty(Parser.PeekNext()))
                {
                    throw new EGQLException("Deallocate语句的游标名后缺分号", offset + Parser.Position - 1);
                }
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DEALLOCATE " + CursorName;
        }
    
    }

    /// <summary>
    /// Declare Cursor For
    /// </summary>
    public class TGQLDeclareCursorStatement : TGQLCursorStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDeclareCursor; }
        }

        /// <summary>
        /// The cursor's query, created in Initialize; Clear and Assign work on this object in place
        /// instead of replacing it.
        /// </summary>
        public TGQLSelectStatement Select { get; private set; }

        public TGQLDeclareCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            Select = new TGQLSelectStatement(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Only the query can carry macro references here, so the answer comes from Select alone.
        /// </summary>
        internal override bool HasRefMacro()
        {
            return Select.HasRefMacro();
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // Emits DECLARE CURSOR, the name, FOR, a CRLF, then the query at the same indent, in
            // the token order ParseText reads.
            return GEPUtils.Indent(indentSpace) + "DECLARE CURSOR " + CursorName + " FOR \r\n" + Select.GetGQLText(indentSpace);
        }

        /// <summary>
        /// Each pass runs on the base first and then on the query, so constants, parameters,
        /// referenced variables and custom functions inside the SELECT are covered too.
        /// </summary>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash); 
            Select.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            Select.DoTransParams(paramHash);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            Select.DoQueryRefVars(varCodes);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            // Tokens must come in the order DECLARE, CURSOR, name, FOR; a mismatch at any keyword
            // throws at the position of the offending token.
            if (!string.Equals(Parser.ReadNext(), "DECLARE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }

            if (!string.Equals(Parser.ReadNext(), "CURSOR", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }

            CursorName = Parser.ReadNext();

            GQLParserUtils.CheckSimpleName(CursorName, "游标名", offset + Parser.TokenStartPos - 1);
            SetOffset(mapInfos, "CursorName", offset + Parser.TokenStartPos - 1);

            string tmp = Parser.ReadNext();
            if (!string.Equals(tmp, "FOR", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法语句{0}, 缺For子句", gqlText), offset + Parser.TokenStartPos - 1);
            }

            // Everything after FOR goes to the SELECT parser with a shifted base offset, so
            // positions in the query still map into the script; with offset 100 and
            // Parser.Position 25, the query text starts at index 25 and gets offset 124.
            Select.ParseText(gqlText.Substring(Parser.Position), mapInfos, offset + Parser.Position - 1);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            Select.DoQueryRefCustomFuncs(funcNames);
        }

        public override void Clear()
        {
            base.Clear();
            Select.Clear();
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            Select.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Copies the query into this statement's own Select rather than sharing the source's
            // object; the source must be a TGQLDeclareCursorStatement.
            Select.Assign((source as TGQLDeclareCursorStatement).Select);
        }
    }

    /// <summary>
    /// Holds a FETCH FROM name INTO statement together with its list of target variables.
    /// </summary>
    public class TGQLFetchCursorStatement : TGQLCursorStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtFetchCursor; }
        }

        public TGQLFetchCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// Target variables in written order, created empty in Initialize and filled by ParseText
        /// from the text after INTO.
        /// </summary>
        public TGQLStrings VarCodes { get; private set; }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            VarCodes = new TGQLStrings(this,mapInfos,0,"");
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // The variable list is rendered by TGQLStrings.AsString, so its separators come from
            // that class.
            return GEPUtils.Indent(indentSpace) + "FETCH FROM " + CursorName + " INTO " + VarCodes.AsString;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            // FETCH and FROM are tested in one else-if chain, so the name is read only after both
            // keywords have matched.
            if (!string.Equals(Parser.ReadNext(), "FETCH", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }
            else if (!string.Equals(Parser.ReadNext(), "FROM", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }
            else
            {
                // Cursor名
                CursorName = Parser.ReadNext();

                GQLParserUtils.CheckSimpleName(CursorName, "游标名", offset + Parser.TokenStartPos - 1);
                SetOffset(mapInfos, "CursorName", offset + Parser.TokenStartPos - 1);

                string tmp = Parser.ReadNext();
                if (!string.Equals(tmp, "INTO", StringComparison.OrdinalIgnoreCase))
                {
                    throw new EGQLException(string.Format("非法语句{0}, 缺INTO子句", gqlText), offset + Parser.TokenStartPos - 1);
                }

                // Unlike OPEN or CLOSE, trailing text is not rejected here: the whole tail after
                // INTO belongs to the variable list.
                VarCodes.ParseText(gqlText.Substring(Parser.Position),mapInfos,offset + Parser.Position -1);
            }
        }

        public override void Clear()
        {
            base.Clear();

            VarCodes.Clear();
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // An empty list is reported at the statement start; otherwise each variable is checked
            // at its own recorded offset, so an error points at the exact entry.
            if (VarCodes.Count == 0)
            {
                throw new EGQLException("缺变量", GetOffset(mapInfos));
            }

            for (int i = 0; i < VarCodes.Count; i++)
            {
                GQLParserUtils.CheckVarCode(VarCodes[i], VarCodes.Items[i].GetOffset(mapInfos));
            }
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            VarCodes.Assign((source as TGQLFetchCursorStatement).VarCodes);
        }
    }

    /// <summary>
    /// Open Cursor;
    /// </summary>
    public class TGQLOpenCursorStatement : TGQLCursorStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtOpenCursor; }
        }

        public TGQLOpenCursorStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText,mapInfos,offset);
            
            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            if (!string.Equals(Parser.ReadNext(), "OPEN", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset + Parser.TokenStartPos - 1);
            }
            else
            {
                CursorName = Parser.ReadNext();

                GQLParserUtils.CheckSimpleName(CursorName, "游标名", offset + Parser.TokenStartPos - 1);
                SetOffset(mapInfos, "CursorName", offset + Parser.TokenStartPos - 1);

                // OPEN accepts only the name; any further token is reported as a missing
                // semicolon, as with CLOSE and DEALLOCATE.
                if (!string.IsNullOrEmpty(Parser.PeekNext()))
                {
                    throw new EGQLException("OPEN语句的游标名后缺分号", offset + Parser.Position - 1);
                }
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "OPEN " + CursorName;
        }
    }
}
