/*
 * Turns GQL script text into statement objects: ParseGQL walks the tokens, opens a statement at
 * its first non-comment token and closes it at a top-level ';', while comments outside any
 * statement become comment statements of their own. DoAddStatement unwraps a text that is one
 * Begin..End block by parsing its body back into the same collection, and otherwise lets
 * QueryGQLType pick the kind from the first one or two keywords before StatementFactory builds it.
 * Offsets are carried through every level so each statement knows where it starts in the whole
 * script. GEPEngine must run before statements are built, and ParseGQL calls it first.
 */
using System;
using System.IO;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GEPCustomData;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL
{
    /// <summary>
    /// GQL语法解析器: splits a script into statements at the top-level ';', finds each statement's
    /// kind from its leading keywords and lets StatementFactory build it. Comments become
    /// statements of their own. Also holds the GEP engine that GQL expressions use.
    /// </summary>
    public static class TGQLParser
    {
        /// <summary>
        /// Set once, under FLock, so the data type and statement classes are registered a single
        /// time even when several threads ask for the engine at once.
        /// </summary>
        private static bool FRegistered;
        private static readonly object FLock = new object();

        /// <summary>
        /// The shared GEP engine, with the GQL cursor data type registered and the statement
        /// classes registered with GQLParserUtils.GQLStatementClasses on first use.
        /// </summary>
        public static IGEPEngine GEPEngine()
        {
            lock (FLock)
            {
                if (!FRegistered)
                {
                    FRegistered = true;
                    // The cursor data code may already be registered elsewhere; it is only added
                    // when absent.
                    if (!GEPDataFactoryTypeCenter.GDataFactoryCenter.ContainsKey((byte)TGEPGQLDataType.dtCursor))
                        GEPDataFactoryTypeCenter.RegisterDataFactory((byte)TGEPGQLDataType.dtCursor, typeof(TGEPCursorDataFactory));
                    // Every concrete subclass of TGQLStatement in its own assembly is registered,
                    // so a new statement class needs no change here.
                    foreach (Type type in typeof(TGQLStatement).Assembly.GetTypes())
                    {
                        if (type.IsSubclassOf(typeof(TGQLStatement)) && !type.IsAbstract)
                            TGQLStatement.DoRegister(type);
                    }
                }
            }
            // The model engine's default GEP engine: asking for it first runs the model engine's
            // start-up, so its data types and functions are in the engine GQL expressions use.
            return BRITETIXEngine.Instance().DefaultGEPEngine;
        }

        /// <summary>Removes a GQL-declared function from the shared engine; a missing one is ignored.</summary>
        public static void UnregisterGEPFunction(string AFuncName, string AClassName)
        {
            // Without a class name the lookup is by function name and kind; with one it is by name
            // within that class.
            IGEPFunctionCenter center = GEPEngine().FunctionCenter;
            IGEPCustomFunction func = string.IsNullOrEmpty(AClassName)
                ? center.Find(AFuncName, TGEPFuncType.ftFunction) : center.Find(AFuncName, AClassName);
            if (func != null)
                center.UnRegister(func);
        }

        public static TGQLStatements ParseGQL(string AGQLText, TGQLMapInfos AMapInfos, int AOffset)
        {
            // A new collection with no owner receives the statements of the text.
            TGQLStatements statements = new TGQLStatements(null, AMapInfos);
            ParseGQL(AGQLText, statements, AMapInfos, AOffset);
            return statements;
        }

        /// <summary>
        /// Appends the statements of the text to AStatements. AOffset is the position of the
        /// text in the whole script; it is handed on to each statement with its start added.
        /// </summary>
        public static void ParseGQL(string AGQLText, TGQLStatements AStatements, TGQLMapInfos AMapInfos = null, int AOffset = 1)
        {
            // Registration must precede statement construction, even when the text is empty.
            GEPEngine();
            if (string.IsNullOrEmpty(AGQLText))
                return;
            // Bracket and Begin..End blocks are read as blocks, so a ';' inside them does not end
            // a statement.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(AGQLText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock);
            // start is the position of the open statement's first token, or -1 when no statement
            // is open.
            int start = -1;
            // priorEnd is the position just after the last ';', or -1 before the first one.
            int priorEnd = -1;
            parser.ReadNext();
            while (parser.TokenKind != TGTPTokenKind.tkEof)
            {
                bool isComment = parser.TokenKind == TGTPTokenKind.tkLineComment || parser.TokenKind == TGTPTokenKind.tkRangeComment;
                // A comment inside an open statement stays part of that statement's text; only
                // comments between statements become statements.
                if (start < 0 && isComment)
                {
                    // TokenEndPos is the last character of the comment, so one is added for the
                    // length, e.g. a comment at 10..19 takes 10 characters.
                    int tokenEnd = parser.TokenEndPos + 1;
                    string comment = AGQLText.Substring(parser.TokenStartPos, tokenEnd - parser.TokenStartPos).TrimEnd();
                    TGQLCommentStatement statement = (TGQLCommentStatement)DoAddStatement(AStatements, comment, AMapInfos, AOffset + parser.TokenStartPos);
                    // A comment on the line where the prior statement ends belongs to that statement.
                    if (priorEnd >= 0 && AGQLText.IndexOf('\n', priorEnd, parser.TokenStartPos - priorEnd) < 0)
                    {
                        // No newline between the ';' and the comment, as in "a := 1; // note",
                        // marks it as an end-of-line comment, one space after the statement.
                        statement.IsStatementEndComment = true;
                        statement.IndentSpace = 1;
                    }
                }
                else if (parser.TokenKind == TGTPTokenKind.tkDelimiter && parser.TokenStartPos < AGQLText.Length && AGQLText[parser.TokenStartPos] == ';')
                {
                    // An empty statement such as ";;" opens nothing and is skipped; the ';' itself
                    // is not part of the statement text.
                    if (start >= 0)
                        DoAddStatement(AStatements, AGQLText.Substring(start, parser.TokenStartPos - start), AMapInfos, AOffset + start);
                    start = -1;
                    // The next comment is checked from here for being on the same line as this
                    // ';'.
                    priorEnd = parser.TokenStartPos + 1;
                }
                else if (start < 0)
                {
                    // The first token that is neither a comment nor ';' opens a statement.
                    start = parser.TokenStartPos;
                }
                parser.ReadNext();
            }
            // Text after the last ';' still forms a statement unless it is blank, with trailing
            // white space removed.
            if (start >= 0 && AGQLText.Substring(start).Trim() != "")
                DoAddStatement(AStatements, AGQLText.Substring(start).TrimEnd(), AMapInfos, AOffset + start);
        }

        /// <summary>
        /// Adds one statement and returns it, or returns null when the text was a Begin..End block
        /// whose body was added instead.
        /// </summary>
        private static TGQLStatement DoAddStatement(TGQLStatements AStatements, string AText, TGQLMapInfos AMapInfos, int AOffset)
        {
            // A statement that is one Begin..End block (a branch or loop body) adds the statements inside it.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(AText, TGTPOption.tpoBeginEndBlock);
            parser.ReadNext();
            // An empty PeekNext means nothing follows the block, so the whole text is the block.
            if (parser.TokenKind == TGTPTokenKind.tkBeginEndBlock && parser.PeekNext() == "")
            {
                int blockStart, blockEnd;
                string body = parser.ExtractBeginEndBlock(out blockStart, out blockEnd);
                // The block's start is added so positions in the body still count from the start
                // of the script; nested blocks unwrap the same way.
                ParseGQL(body, AStatements, AMapInfos, AOffset + blockStart);
                return null;
            }
            TGQLType gqlType = QueryGQLType(AText);
            TGQLStatement statement = StatementFactory.Create(gqlType, AStatements, AMapInfos, AOffset, AText);
            if (statement == null)
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new object[] { AText }, AOffset);
            AStatements.Add(statement);
            return statement;
        }

        /// <summary>Parses a GQL file; GQL files are GB2312 text, as TGQLStatements reads and writes them.</summary>
        public static TGQLStatements LoadFromFile(string AFileName, TGQLMapInfos AMapInfos, int AOffset)
        {
            // The whole file is read with the GB2312 encoding before parsing.
            return ParseGQL(File.ReadAllText(AFileName, Encoding.GetEncoding("GB2312")), AMapInfos, AOffset);
        }

        /// <summary>The statement kind, from the leading keywords of the statement text.</summary>
        public static TGQLType QueryGQLType(string AGQLText)
        {
            // A null text is treated as empty, which falls through to gtExpression.
            string text = (AGQLText ?? "").TrimStart();
            // Comments are checked on the raw text because the parser below is told to skip them.
            if (text.StartsWith("//"))
                return TGQLType.gtLineComment;
            if (text.StartsWith("/*"))
                return TGQLType.gtRangeComment;
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(text, TGTPOption.tpoSkipComment);
            // Keywords are matched in upper case, so case does not matter; the second keyword is
            // only peeked, leaving the parser on the first.
            string first = parser.ReadNext().ToUpper();
            string second = parser.PeekNext().ToUpper();
            switch (first)
            {
                case "SELECT": return TGQLType.gtSelect;
                case "GET": return TGQLType.gtGetTable;
                case "INSERT": return TGQLType.gtInsert;
                case "UPDATE": return TGQLType.gtUpdate;
                case "DELETE": return TGQLType.gtDelete;
                case "ALTER": return TGQLType.gtAlterField;
                case "USE": return TGQLType.gtUse;
                case "USES": return TGQLType.gtUses;
                case "INCLUDE": return TGQLType.gtInclude;
                case "DEFINE": return TGQLType.gtDefineConst;
                case "OPEN": return TGQLType.gtOpenCursor;
                case "FETCH": return TGQLType.gtFetchCursor;
                case "CLOSE": return TGQLType.gtCloseCursor;
                case "DEALLOCATE": return TGQLType.gtDeallocateCursor;
                case "IF": return TGQLType.gtIf;
                case "WHILE": return TGQLType.gtWhile;
                case "FOR": return TGQLType.gtFor;
                case "TRY": return TGQLType.gtTryExcept;
                case "RAISE": return TGQLType.gtRaise;
                case "BREAK": return TGQLType.gtBreak;
                case "CONTINUE": return TGQLType.gtContinue;
                case "EXIT": return TGQLType.gtExit;
                case "BEGINTRANS": return TGQLType.gtBeginTrans;
                case "COMMIT": return TGQLType.gtCommit;
                case "ROLLBACK": return TGQLType.gtRollback;
                case "EXECUTE":
                    // "EXECUTE PROCEDURE" runs a declared procedure; EXECUTE followed by anything
                    // else is passed on as SQL.
                    return second == "PROCEDURE" ? TGQLType.gtExecuteProcedure : TGQLType.gtExecuteSQL;
                case "RENAME":
                    // Only "RENAME FIELD" renames a field; any other RENAME renames a table.
                    return second == "FIELD" ? TGQLType.gtRenameField : TGQLType.gtRenameTable;
                case "DROP":
                    switch (second)
                    {
                        case "FIELD": return TGQLType.gtDropField;
                        case "INDEX": return TGQLType.gtDropIndex;
                        case "VIEW": return TGQLType.gtDropView;
                        case "PROCEDURE": return TGQLType.gtDropProcedure;
                        case "FUNCTION": return TGQLType.gtDropFunction;
                        case "DATABASE": return TGQLType.gtDropDatabase;
                        // Any other word after DROP, TABLE included, means a table.
                        default: return TGQLType.gtDropTable;
                    }
                case "CREATE":
                    switch (second)
                    {
                        case "FIELD": return TGQLType.gtCreateField;
                        case "INDEX": return TGQLType.gtCreateIndex;
                        case "VIEW": return TGQLType.gtCreateView;
                        case "PROCEDURE": return TGQLType.gtCreateProcedure;
                        case "FUNCTION": return TGQLType.gtCreateFunction;
                        case "DATABASE": return TGQLType.gtCreateDatabase;
                        case "INSERT": return TGQLType.gtCreateInsertRule;
                        case "MODIFY": return TGQLType.gtCreateModifyRule;
                        case "DELETE": return TGQLType.gtCreateDeleteRule;
                        case "CONSTRAINT": return TGQLType.gtCreateConstraintRule;
                        // Any other word after CREATE, TABLE included, means a table; INSERT,
                        // MODIFY and DELETE make rules.
                        default: return TGQLType.gtCreateTable;
                    }
                case "DECLARE":
                    switch (second)
                    {
                        case "FUNCTION": return TGQLType.gtDeclareFunction;
                        case "PROCEDURE": return TGQLType.gtDeclareProcedure;
                        case "VIEW": return TGQLType.gtDeclareView;
                        case "CURSOR": return TGQLType.gtDeclareCursor;
                        case "MACRO":
                        // MACRO and TEXT are two spellings of one statement kind.
                        case "TEXT": return TGQLType.gtDeclareMacro;
                        case "SUBMODEL": return TGQLType.gtDeclareSubModel;
                        case "PARAMETER": return TGQLType.gtDeclareParameter;
                        // Any other word after DECLARE is taken as a variable name, as in "DECLARE
                        // @a INTEGER".
                        default: return TGQLType.gtDeclareVar;
                    }
            }
            // "@a := expr" assigns a variable; anything else is an expression.
            if (second == ":" && parser.ReadNext() != "" && parser.PeekNext() == "=")
                return TGQLType.gtAssignVar;
            // Reaching here without the ':' '=' pair, as with a bare function call, gives an
            // expression statement; the pair is read as two tokens after the variable name.
            return TGQLType.gtExpression;
        }
    }
}
