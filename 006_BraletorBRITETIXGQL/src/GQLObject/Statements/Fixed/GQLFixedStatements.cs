/*
 * Implements statements made of one keyword and nothing else: BEGINTRANS, BREAK, COMMIT, CONTINUE,
 * EXIT and ROLLBACK. The abstract base does all parsing and text output through StatementToken, so
 * each subclass only names its keyword and its GQLType. ParseText accepts the keyword in any case
 * and reports an error if more text follows it. GetGQLText writes the keyword back after the
 * indent. EXIT adds a syntax check that it sits inside a function or procedure body.
 */
using System;
using Braletor.Common.Text;

using Braletor.GEP.Core;

using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Fixed
{
    public abstract class TGQLFixedStatement : TGQLStatement
    {
        /// <summary>
        /// The statement's single keyword; it is used both to match the input and to write the
        /// output, so parsing and text generation stay in step.
        /// </summary>
        public abstract string StatementToken();

        public TGQLFixedStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + StatementToken();
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            // The match ignores case, so a statement written as commit parses and is written back
            // as COMMIT.
            if (!string.Equals(Parser.ReadNext(), StatementToken(), StringComparison.OrdinalIgnoreCase))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset + Parser.TokenStartPos - 1);
            }
            // Any further token is reported as a missing semicolon, because the text passed in
            // should end right after the keyword.
            if (!string.IsNullOrEmpty(Parser.PeekNext()))
            {
                GEPUtils.GEPError(StatementToken()+"语句后缺分号", offset + Parser.Position - 1);
            }
        }
    }

    public class TGQLBeginTransStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtBeginTrans; }
        }
        public TGQLBeginTransStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            // Written as one word, both for matching input and for output.
            return "BEGINTRANS";
        }
    }

    public class TGQLBreakStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtBreak; }
        }

        public TGQLBreakStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            return "BREAK";
        }
    }

    public class TGQLCommitStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtCommit; }
        }

        public TGQLCommitStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            return "COMMIT";
        }
    }

    public class TGQLContinueStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtContinue; }
        }

        public TGQLContinueStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            return "CONTINUE";
        }
    }

    public class TGQLExitStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtExit; }
        }

        public TGQLExitStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            return "EXIT";
        }

        #region 语法检查

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // 只能出现在函数或存储过程体中
            bool HasCreateFunction = false;
            // Walks up the Owner chain toward the root, so an EXIT nested in blocks within a
            // function or procedure still passes; the walk stops at the first such ancestor.
            for (TGQLObject cur = this.Owner; cur != null; cur = cur.Owner)
            {
                if (cur is TGQLCreateFunctionStatement
                    || cur is TGQLCreateProcedureStatement)
                {
                    HasCreateFunction = true;
                    break;
                }
            }

            if (!HasCreateFunction)
            {
                // Outside any function or procedure, for example at the top level of a script, the
                // error is reported at this statement's offset.
                GEPUtils.GEPError("Exit只能用在函数或存储过程体中", GetOffset(mapInfos));
            }
        }
        #endregion
    }

    public class TGQLRollbackStatement : TGQLFixedStatement
    {
        public override TGQLType GQLType
        {
            get { return TGQLType.gtRollback; }
        }

        public TGQLRollbackStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override string StatementToken()
        {
            return "ROLLBACK";
        }
    }
}
