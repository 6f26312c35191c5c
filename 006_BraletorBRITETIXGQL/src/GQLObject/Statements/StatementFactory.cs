/*
 * Turns a statement type value into a new statement object of the matching class, passing owner,
 * map infos, offset and text to that class's constructor unchanged. It is one switch with one case
 * per supported type; it keeps no state and does no parsing of its own, so whatever is done with
 * gqlText happens in the constructor. A type without a case yields null.
 */
using System;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Cursor;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Fixed;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;
using Braletor.BRITETIX.GQL.GQLObject.Statements.View;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// Statement 工厂类
    /// </summary>
    class StatementFactory
    {
        /// <summary>
        /// The defaults of offset 0 and empty text match the rule statement constructors, so an
        /// empty statement can be created and filled later, the way the rule statement fills
        /// OnSelect through AsString.
        /// </summary>
        public static TGQLStatement Create(TGQLType gqlType, TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
        {
            try
            {
                // The order of the cases has no effect, because each value leads to exactly one
                // constructor; a value matched by no case leaves the switch and reaches the null
                // return rather than an exception.
                switch (gqlType)
                {
                    case TGQLType.gtBreak:
                        return new TGQLBreakStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtRenameTable:
                        return new TGQLRenameTableStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtGetTable:
                        return new TGQLGetTableStatement(owner, mapInfos, offset, gqlText);
                    // Each rule case builds the subclass whose GQLType getter returns this same
                    // value, so GQLType on the result matches the requested type; the other three
                    // rule cases come further down.
                    case TGQLType.gtCreateInsertRule:
                        return new TGQLCreateInsertRuleStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtIf:
                        return new TGQLIfThenStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateProcedure:
                        return new TGQLCreateProcedureStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtInclude:
                        return new TGQLIncludeStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateDatabase:
                        return new TGQLCreateDatabaseStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareVar:
                        return new TGQLDeclareVarStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareParameter:
                        return new TGQLDeclareParameterStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtFetchCursor:
                        return new TGQLFetchCursorStatement(owner, mapInfos, offset, gqlText);
                    // Line and range comments are built as statement objects like every other
                    // case.
                    case TGQLType.gtLineComment:
                        return new TGQLLineCommentStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDelete:
                        return new TGQLDeleteStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtExit:
                        return new TGQLExitStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareSubModel:
                        return new TGQLDeclareSubModelStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropView:
                        return new TGQLDropViewStatement(owner, mapInfos, offset, gqlText);
                    // The rule statement also builds TGQLSelectStatement directly, not through
                    // this factory, for its ON subquery and for a Select constraint.
                    case TGQLType.gtSelect:
                        return new TGQLSelectStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtAlterField:
                        return new TGQLAlterFieldStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtRenameField:
                        return new TGQLRenameFieldStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareProcedure:
                        return new TGQLDeclareProcedureStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtRaise:
                        return new TGQLRaiseStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareFunction:
                        return new TGQLDeclareFunctionStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtRangeComment:
                        return new TGQLRangeCommentStatement(owner, mapInfos, offset, gqlText);
                    // The rule statement likewise builds TGQLExprStatement directly for a
                    // constraint that QueryGQLType does not classify as a Select.
                    case TGQLType.gtExpression:
                        return new TGQLExprStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtWhile:
                        return new TGQLWhileStatement(owner, mapInfos, offset, gqlText);

                    case TGQLType.gtCreateModifyRule:
                        return new TGQLCreateModifyRuleStatement(owner, mapInfos, offset, gqlText);

                    case TGQLType.gtCommit:
                        return new TGQLCommitStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtAssignVar:
                        return new TGQLAssignVarStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateView:
                        return new TGQLCreateViewStatement(owner, mapInfos, offset, gqlText);

                    case TGQLType.gtTryExcept:
                        return new TGQLTryExceptStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareCursor:
                        return new TGQLDeclareCursorStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtContinue:
                        return new TGQLContinueStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtExecuteSQL:
                        return new TGQLExecuteSQLStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtBeginTrans:
                        return new TGQLBeginTransStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropTable:
                        return new TGQLDropTableStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCloseCursor:
                        return new TGQLCloseCursorStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateIndex:
                        return new TGQLCreateIndexStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtOpenCursor:
                        return new TGQLOpenCursorStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtUse:
                        return new TGQLUseStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtRollback:
                        return new TGQLRollbackStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropProcedure:
                        return new TGQLDropProcedureStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropField:
                        return new TGQLDropFieldStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtUses:
                        return new TGQLUsesStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropFunction:
                        return new TGQLDropFunctionStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateFunction:
                        return new TGQLCreateFunctionStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtExecuteProcedure:
                        return new TGQLExecuteProcedureStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtInsert:
                        return new TGQLInsertStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateConstraintRule:
                        return new TGQLCreateConstraintRuleStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropDatabase:
                        return new TGQLDropDatabaseStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtFor:
                        return new TGQLForStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDefineConst:
                        return new TGQLDefineConstStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateDeleteRule:
                        return new TGQLCreateDeleteRuleStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateTable:
                        return new TGQLCreateTableStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDropIndex:
                        return new TGQLDropIndexStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtCreateField:
                        return new TGQLCreateFieldStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeallocateCursor:
                        return new TGQLDeallocateCursorStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareView:
                        return new TGQLDeclareViewStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtDeclareMacro:
                        return new TGQLDeclareMacroStatement(owner, mapInfos, offset, gqlText);
                    case TGQLType.gtUpdate:
                        return new TGQLUpdateStatement(owner, mapInfos, offset, gqlText);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown by a constructor is passed on to the caller rather than
                // turned into a null result.
                throw ex;
            }

            // Reached only for a type with no case, so callers have to check the result for null
            // before using it.
            return null;
        }
    }
}
