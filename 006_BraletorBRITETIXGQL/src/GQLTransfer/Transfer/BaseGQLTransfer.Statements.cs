/*
 * Translates parsed GQL statements into SQL text for the transfer class. DoGenerateSQL is the
 * entry point. It switches on each statement's GQLType, casts the statement to the matching
 * statement class and hands it to a DoHandle method. It then ends any non-empty output with a
 * semicolon and CRLF, and turns failures into exceptions that quote the statement text. The
 * handlers build strings by concatenation, start each line with GEPUtils.Indent of the count they
 * receive, and pass deeper counts to nested parts; the rule handlers may re-enter translation
 * through GenerateSQL or DoGenerateSQL.
 */
using System;
using System.Collections.Generic;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.Core;

using Braletor.GEP.Core;

using Table = Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Fixed = Braletor.BRITETIX.GQL.GQLObject.Statements.Fixed;
using Var = Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Cursor = Braletor.BRITETIX.GQL.GQLObject.Statements.Cursor;
using View = Braletor.BRITETIX.GQL.GQLObject.Statements.View;
using Functions = Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Procedure = Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Comments = Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Rules = Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
    /// <summary>
    /// 所有GQL转义类的基类
    /// 其子类分别转义为SQLServer、Oracle等SQL或PLSQL语句
    /// </summary>
    public abstract partial class BaseGQLTransfer : IGQLTransfer, IDisposable
    {
        /// <summary>
        /// 生成GQL语句中的其他语句对应的SQL语句
        /// </summary>
        /// <param name="AStatement">GQLObject.Statements.TGQLStatement类型，包含非表达式的GQL语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，GQL语句对应的标准SQL语句</returns>
        protected string DoGenerateSQL(TGQLStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Stays empty for the statement kinds that have no translation, and an empty result is
            // what stops the terminator from being added below.
            string Result = string.Empty;
            try
            {
                // The GQLType tag decides the cast, so a statement whose tag does not match its
                // class fails at the cast; that failure is an ordinary exception and is reported
                // through the last catch clause.
                switch (AStatement.GQLType)
                {                    
                    #region 查询类
                    case TGQLType.gtExpression:      //gtExpression为TGQLObject.Types.ObjectTypes里预留的未使用类型
                        // Uses the "as" cast, unlike the other cases, and passes rtAny as the
                        // expected return type with an empty string and two nulls for the
                        // remaining context arguments.
                        Result = DoHandleExprStatement(AStatement as TGQLExprStatement, GQLReturnType.rtAny, "", null, null, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtUse:
                        Result = DoHandleUseStatement((TGQLUseStatement)AStatement, AMapInfos, AIndentCount);
                        break; 
                    case TGQLType.gtSelect:
                        Result = DoHandleSelectStatement((TGQLSelectStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 查询类

                    #region 表操作类
                    case TGQLType.gtInsert:
                        Result = DoHandleInsertStatement((Table.TGQLInsertStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDelete:
                        Result = DoHandleDeleteStatement((Table.TGQLDeleteStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtUpdate:
                        Result = DoHandleUpdateStatement((Table.TGQLUpdateStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 表操作类

                    #region 逻辑控制类
                    case TGQLType.gtWhile:
                        // The empty string fills the same parameter that the If case also passes
                        // empty.
                        Result = DoHandleWhileStatement((TGQLWhileStatement)AStatement, "", AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtFor:
                        // Params.Mark() runs before the handler and Params.Remove() after it, in
                        // that order; the same bracketing appears only for For, CreateFunction and
                        // CreateProcedure.
                        Params.Mark();
                        Result = DoHandleForStatement((TGQLForStatement)AStatement, AMapInfos, AIndentCount);
                        Params.Remove();
                        break;
                    case TGQLType.gtBreak:
                        Result = DoHandleBreakStatement((Fixed.TGQLBreakStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtContinue:
                        Result = DoHandleContinueStatement((Fixed.TGQLContinueStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtIf:
                        Result = DoHandleIfThenStatement((TGQLIfThenStatement)AStatement, "", AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtExit:
                        Result = DoHandleExitStatement((Fixed.TGQLExitStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 逻辑控制类

                    #region 变量类
                    case TGQLType.gtDeclareVar:
                        // Variable and parameter declarations share one handler; the final flag is
                        // false here and true for gtDeclareParameter.
                        Result = DoHandleDeclareVarStatement((Var.TGQLDeclareVarStatement)AStatement, AMapInfos, AIndentCount, false);
                        break;
                    case TGQLType.gtDeclareParameter:
                        Result = DoHandleDeclareVarStatement((Var.TGQLDeclareVarStatement)AStatement, AMapInfos, AIndentCount, true);
                        break;
                    case TGQLType.gtDeclareCursor:
                        Result = DoHandleDeclareCursorStatement((Cursor.TGQLDeclareCursorStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtOpenCursor:
                        Result = DoHandleOpenCursorStatement((Cursor.TGQLOpenCursorStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCloseCursor:
                        Result = DoHandleCloseCursorStatement((Cursor.TGQLCloseCursorStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtFetchCursor:
                        Result = DoHandleFetchCursorStatement((Cursor.TGQLFetchCursorStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDeallocateCursor:
                        Result = DoHandleDeallocateCursorStatement((Cursor.TGQLDeallocateCursorStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtAssignVar:
                        // No FROM table and AInSelect false, so the output is a standalone "SET
                        // var = value" statement rather than a select-list item.
                        Result = DoHandleAssignVarStatement((TGQLAssignVarStatement)AStatement, null, false, AMapInfos, AIndentCount);
                        break;
                    #endregion 变量类

                    #region 模式操作类
                    case TGQLType.gtCreateDatabase:
                        Result = DoHandleCreateDatabaseStatement((TGQLCreateDatabaseStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateTable:
                        Result = DoHandleCreateTableStatement((Table.TGQLCreateTableStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateIndex:
                        Result = DoHandleCreateIndexStatement((Table.TGQLCreateIndexStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateView:
                        Result = DoHandleCreateViewStatement((View.TGQLCreateViewStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateFunction:
                        Params.Mark();
                        Result = DoHandleCreateFunctionStatement((Functions.TGQLCreateFunctionStatement)AStatement, AMapInfos, AIndentCount);
                        Params.Remove();
                        break;
                    case TGQLType.gtDeclareFunction:
                        Result = DoHandleDeclareFunctionStatement((Functions.TGQLDeclareFunctionStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateProcedure:
                        Params.Mark();
                        Result = DoHandleCreateProcedureStatement((Procedure.TGQLCreateProcedureStatement)AStatement, AMapInfos, AIndentCount);
                        Params.Remove();
                        break;
                    case TGQLType.gtDropDatabase:
                        Result = DoHandleDropDatabaseStatement((TGQLDropDatabaseStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropTable:
                        Result = DoHandleDropTableStatement((TGQLDropTableStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropIndex:
                        Result = DoHandleDropIndexStatement((TGQLDropIndexStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropView:
                        Result = DoHandleDropViewStatement((TGQLDropViewStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropFunction:
                        Result = DoHandleDropFunctionStatement((TGQLDropFunctionStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropProcedure:
                        Result = DoHandleDropProcedureStatement((TGQLDropProcedureStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtExecuteSQL:
                        Result = DoHandleExecuteSQLStatement((TGQLExecuteSQLStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtExecuteProcedure:
                        Result = DoHandleExecuteProcedureStatement((TGQLExecuteProcedureStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 模式操作类

                    #region 事务操作类
                    case TGQLType.gtBeginTrans:
                        Result = DoHandleBeginTransStatement((Fixed.TGQLBeginTransStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCommit:
                        Result = DoHandleCommitStatement((Fixed.TGQLCommitStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtRollback:
                        Result = DoHandleRollBackStatement((Fixed.TGQLRollbackStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 事务操作类

                    #region 标注类
                    case TGQLType.gtLineComment:
                        Result = DoHandleLineComment((Comments.TGQLLineCommentStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtRangeComment:
                        Result = DoHandleRangeComment((Comments.TGQLRangeCommentStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtGetTable:
                        Result = DoHandleGetTableStatement((TGQLGetTableStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    // 列操作用的语句
                    case TGQLType.gtCreateField:
                        Result = DoHandleCreateFieldStatement((Table.TGQLCreateFieldStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtDropField:
                        Result = DoHandleDropFieldStatement((Table.TGQLDropFieldStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtAlterField:
                        Result = DoHandleAlterFieldStatement((Table.TGQLAlterFieldStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    // 规则操作
                    case TGQLType.gtCreateInsertRule:
                        Result = DoHandleCreateInsertRuleStatement((Rules.TGQLCreateInsertRuleStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateDeleteRule:
                        Result = DoHandleCreateDeleteRuleStatement((Rules.TGQLCreateDeleteRuleStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateModifyRule:
                        Result = DoHandleCreateModifyRuleStatement((Rules.TGQLCreateModifyRuleStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtCreateConstraintRule:
                        Result = DoHandleCreateConstraintRuleStatement((Rules.TGQLCreateConstraintRuleStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    // 异常处理类
                    case TGQLType.gtTryExcept:
                        Result = DoHandleTryExceptStatement((TGQLTryExceptStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtRaise:
                        Result = DoHandleRaiseStatement((TGQLRaiseStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    // 子模型定义语句
                    case TGQLType.gtDeclareSubModel:
                        // The sub-model adds no SQL of its own; only its ExecuteStatements are
                        // translated, with the same map infos and indent.
                        Result = DoGenerateSQL(((TGQLDeclareSubModelStatement)AStatement).ExecuteStatements, AMapInfos, AIndentCount);
                        break;                        
                    // N类
                    case TGQLType.gtRenameTable:
                        Result = DoHandleRenameTableStatement((TGQLRenameTableStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    case TGQLType.gtRenameField:
                        Result = DoHandleRenameFieldStatement((TGQLRenameFieldStatement)AStatement, AMapInfos, AIndentCount);
                        break;
                    #endregion 标注类
                    case TGQLType.gtInclude:
                    case TGQLType.gtUses:
                    case TGQLType.gtDefineConst:
                    case TGQLType.gtDeclareProcedure:
                    case TGQLType.gtDeclareView:
                    case TGQLType.gtDeclareMacro: // 这些语句类型暂时没有转义器
                        // These kinds translate to nothing, so they add no text and no terminator
                        // and raise no error.
                        Result = "";
                        break;
                    default:
                        Result = "";
                        // This throw happens inside the try, so the first catch clause takes it
                        // and rethrows it as an EGQLException.
                        throw new GQLTransferException();
                }
                if (!string.IsNullOrEmpty(Result))
                {
                    // Only non-empty output gets the terminator, e.g. "COMMIT" becomes
                    // "COMMIT;\r\n" while an Include statement stays "".
                    Result = Result + ";\r\n";
                }

                return Result;
            }
            catch (GQLTransferException E)
            {
                // A GQLTransferException raised while translating is wrapped in an EGQLException
                // that keeps the message and the original as inner exception.
                throw new EGQLException(E.Message, E);
            }
            catch (EGQLException E)
            {
                // Other EGQLException failures become a GQLTransferException whose message shows
                // the GQL text from AStatement.AsString and the original message, and which
                // carries the error position along.
                throw new GQLTransferException(string.Format("GQL语句错误：\r\n {0} \r\n\r\n 详细信息: \r\n {1}", AStatement.AsString, E.Message), E.ErrorPostion);
            }
            catch (Exception E)
            {
                // Any other exception gets the same message layout, but no error position is
                // available to pass on.
                throw new GQLTransferException(string.Format("GQL语句错误：\r\n {0} \r\n\r\n 详细信息: \r\n {1}", AStatement.AsString, E.Message));
            }
        }

        /// <summary>
        /// 判断是否为复合语句
        /// </summary>
        /// <param name="AStatement">被判断的语句</param>
        /// <returns>如果为复合语句，返回true，否则，返回false</returns>
        private bool IsComplexClause(TGQLStatement AStatement)
        {
            bool result;
            // An INSERT counts as compound only when it has select parts, e.g. INSERT ... SELECT;
            // an INSERT with Select.Count of 0 falls to the list below, which does not include
            // gtInsert, so it yields false.
            if (AStatement.GQLType == TGQLType.gtInsert && (AStatement as Table.TGQLInsertStatement).Select.Count > 0)
            {
                result = true;
            }
            else
            {
                // Every other kind is compound exactly when its tag is one of the listed query,
                // control-flow, macro, create or rule types; drops, cursor operations other than
                // declare, and transaction statements yield false.
                result = AStatement.GQLType == TGQLType.gtSelect ||
                AStatement.GQLType == TGQLType.gtGetTable || 
                AStatement.GQLType == TGQLType.gtIf ||
                AStatement.GQLType == TGQLType.gtWhile || 
                AStatement.GQLType == TGQLType.gtExecuteSQL || 
                AStatement.GQLType == TGQLType.gtDeclareMacro ||
                AStatement.GQLType == TGQLType.gtCreateFunction ||
                AStatement.GQLType == TGQLType.gtCreateProcedure ||
                AStatement.GQLType == TGQLType.gtCreateTable ||
                AStatement.GQLType == TGQLType.gtCreateView ||
                AStatement.GQLType == TGQLType.gtDeclareCursor ||
                AStatement.GQLType == TGQLType.gtCreateInsertRule ||
                AStatement.GQLType == TGQLType.gtCreateDeleteRule ||
                AStatement.GQLType == TGQLType.gtCreateModifyRule ||
                AStatement.GQLType == TGQLType.gtCreateConstraintRule;
            }
            return result;
        }

        /// <summary>
        /// 用于处理修改字段定义
        /// </summary>
        /// <param name="AStatement">变更字段定义语句</param>
        /// <param name="AMapInfos">映射关系列表</param>
        /// <param name="AIndentCount">缩进格式数量</param>
        /// <returns>SQL语句</returns>
        protected string DoHandleAlterFieldStatement(Table.TGQLAlterFieldStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Only an actual rename is rejected: the names are compared ignoring case, so "Name"
            // to "NAME" passes while "Name" to "Title" throws; an empty OriginFieldName skips the
            // check.
            if ((!string.IsNullOrEmpty(AStatement.OriginFieldName)) && (!string.Equals(AStatement.OriginFieldName, AStatement.FieldDef.FieldName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new GQLTransferException("字段改名不支持");
            }

            // Constraint handling on the column is emitted first, so it appears in the script
            // before the ALTER COLUMN that follows it.
            string Result = DoDropFieldConstraint(AStatement.TableName, AStatement.FieldDef.FieldName, AStatement.OriginFieldDef, AIndentCount);
            List<string> alterSqls = null;  // oracle 才会用到
            // DoHandleFieldDef receives alterSqls by ref and returns the column definition placed
            // after ALTER COLUMN; the table name goes through TransferUtils.Bracket.
            Result = Result + Environment.NewLine
                + GEPUtils.Indent(AIndentCount) + "ALTER TABLE " + TransferUtils.Bracket(AStatement.TableName) + " ALTER COLUMN "
                + DoHandleFieldDef(AStatement.TableName, AStatement.FieldDef, ref alterSqls, AMapInfos);
            // Each extra statement that DoHandleFieldDef returned through alterSqls is added on
            // its own line at the same indent, after the ALTER TABLE line.
            foreach (string alterSql in alterSqls)
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + alterSql;
            }
            return Result;
        }

        /// <summary>
        /// 赋值语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLAssignVarStatement类型，赋值语句</param>
        /// <param name="AFromTable">IGSPTable类型，如果语句为查询语句，对应的FROM子句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AInSelect">布尔类型，如果语句为查询的目标列，则为true，否则，为false</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，赋值语句对应的标准SQL语句</returns>
        protected string DoHandleAssignVarStatement(TGQLAssignVarStatement AStatement, IGSPTable AFromTable, bool AInSelect, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The indent is also used as the format string below, so it comes before the SET
            // keyword or the bare assignment.
            string Result = GEPUtils.Indent(AIndentCount);
            // Inside a select list the assignment is written without SET, e.g. "@a = expr";
            // standalone it becomes "SET @a = expr".
            if (!AInSelect)
            {
                Result += "SET ";
            }
            // The value is translated by DoHandleExprStatement_ToBit with AFromTable for column
            // resolution and an indent of 0; AMapInfos and AIndentCount are not passed to it, and
            // VarCode is inserted as it stands.
            return string.Format(Result + "{0} = {1}",
                AStatement.VarCode,
                DoHandleExprStatement_ToBit(AStatement.Value, "", AFromTable, null, null, 0));
        }

        /// <summary>
        /// 赋值语句列表转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLAssignVarStatements类型，赋值语句列表</param>
        /// <param name="AFromTable">IGSPTable类型，如果语句为查询语句，对应的FROM子句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数，默认为0</param>
        /// <returns>字符串类型，赋值语句列表对应的标准SQL语句</returns>
        protected string DoHandleAssignVarInfos(TGQLAssignVarStatements AStatement, IGSPTable AFromTable, TGQLMapInfos AMapInfos = null, int AIndentCount = 0)
        {
            string Result;
            // An empty list gives an empty string, so callers get no stray separator.
            if (AStatement.Count == 0)
            {
                Result = "";
            }
            else
            {
                // Every item is rendered with AInSelect true, so no item carries SET; two items
                // give "a = x,\r\nb = y", each part starting with its own indent.
                Result = DoHandleAssignVarStatement(AStatement[0], AFromTable, true, AMapInfos, AIndentCount);
                // Starts at index 1 because item 0 was written above without a leading separator.
                for (int i = 1; i <= AStatement.Count - 1; i++)
                {
                    Result = Result + ",\r\n" + DoHandleAssignVarStatement(AStatement[i], AFromTable, true, AMapInfos, AIndentCount);
                }
            }
            return Result;
        }

        /// <summary>
        /// 事务开始语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLBeginTransStatement类型，事务开始语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，事务开始语句对应的标准SQL语句</returns>
        protected string DoHandleBeginTransStatement(Fixed.TGQLBeginTransStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The output depends only on the indent; the statement and map infos add nothing to
            // it.
            return GEPUtils.Indent(AIndentCount) + "BEGIN TRANSACTION";
        }

        /// <summary>
        /// break语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLBreakStatement类型，break语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，break语句对应的标准SQL语句</returns>
        protected string DoHandleBreakStatement(Fixed.TGQLBreakStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Like BEGIN TRANSACTION, a fixed keyword at the given indent.
            return GEPUtils.Indent(AIndentCount) + "BREAK";
        }
        
        /// <summary>
        /// 关闭游标语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLCloseCursorStatement类型，关闭游标语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，关闭游标语句对应的标准SQL语句</returns>
        protected string DoHandleCloseCursorStatement(Cursor.TGQLCloseCursorStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The cursor name is inserted exactly as stored, without bracketing.
            return string.Format(GEPUtils.Indent(AIndentCount) + "CLOSE {0}",
                AStatement.CursorName);
        }

        /// <summary>
        /// 事务提交语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLCommitStatement类型，事务提交语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，事务提交语句对应的标准SQL语句</returns>
        protected string DoHandleCommitStatement(Fixed.TGQLCommitStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Emits the bare keyword COMMIT with no TRANSACTION word.
            return GEPUtils.Indent(AIndentCount) + "COMMIT";
        }

        /// <summary>
        /// continue语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLContinueStatement类型，continue语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，continue语句对应的标准SQL语句</returns>
        protected string DoHandleContinueStatement(Fixed.TGQLContinueStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string Result = "";
            // 在for循环中，持续性增加，需要回溯所在的for旭环，并添加加这改变步进的处理过程
            TGQLObject Local_Owner = AStatement.Owner;
            // Walks outward through Owner links and stops at the nearest enclosing loop, so a
            // While nested inside a For gives a plain CONTINUE and the For counter is not stepped.
            while (Local_Owner != null)
            {
                // The nearest loop is a While, so there is no counter to step and Result stays
                // empty.
                if (Local_Owner is TGQLWhileStatement)
                {
                    break;
                }
                if (Local_Owner is TGQLForStatement)
                {
                    TGQLForStatement WhileStatement = (TGQLForStatement)Local_Owner;
                    // The step follows the loop direction: for VarCode @i, an ascending loop gives
                    // "SET @i = @i + 1" and a Downto loop gives "SET @i = @i - 1".
                    if (!WhileStatement.IsDownto)
                    {
                        Result = GEPUtils.Indent(AIndentCount) + string.Format("SET {0} = {0} + 1", WhileStatement.VarCode); ;
                        break;
                    }
                    else
                    {
                        Result = GEPUtils.Indent(AIndentCount) + string.Format("SET {0} = {0} - 1", WhileStatement.VarCode); ;
                        break;
                    }
                }
                Local_Owner = Local_Owner.Owner;
            }

            // With a step line, the output is two lines, e.g. "SET @i = @i + 1" then "CONTINUE",
            // both at the same indent.
            if (!string.IsNullOrEmpty(Result))
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "CONTINUE";
            }
            else
            {
                // With no enclosing For, or no owner at all, only CONTINUE is emitted.
                Result = GEPUtils.Indent(AIndentCount) + "CONTINUE";
            }
            return Result;
        }

        /// <summary>
        /// 创建约束规则转标准SQL语句
        /// 如果约束是一个表达式，则转换如下：
        /// Select Top 1 1 As Field1 From Tabale_Name Where Not (表达式)
        /// 如果约束是一个Select语句，则将Select语句转换后返回
        /// </summary>
        /// <param name="AStatement">TGQLCreateConstraintStatement类型，创建约束规则</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，创建约束规则对应的标准SQL语句</returns>
        protected string DoHandleCreateConstraintRuleStatement(Rules.TGQLCreateConstraintRuleStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string Result;
            // An expression constraint is turned into a check query; any other constraint is
            // treated as a select statement and translated as it is.
            if (AStatement.Constraint is TGQLExprStatement)
            {
                // The built GQL text goes through the full GenerateSQL path with an empty second
                // argument; the query returns a row only when some row of the bracketed table
                // fails the expression.
                Result = GenerateSQL(string.Format("Select Top 1 1 As Field1 From {0} Where Not ({1})",
                                                    TransferUtils.Bracket(AStatement.OnTableName),
                                                    (AStatement.Constraint as TGQLExprStatement).Expression),
                                     "");
            }
            else
            {
                // The "as" cast hands the constraint to DoGenerateSQL, which translates it through
                // its normal path, including the terminator added there.
                Result = DoGenerateSQL(AStatement.Constraint as TGQLSelectStatement, AMapInfos, AIndentCount);
            }
            return Result;
        }

        /// <summary>
        /// 单个文件相关定义转标准SQL语句
        /// </summary>
        /// <param name="AFileSpec">TGQLFileSpec类型，文件相关定义</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，文件相关定义对应的标准SQL语句</returns>
        private string DoHandleFileSpec(TGQLFileSpec AFileSpec, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Result always starts with "(", so it is never empty; each option that follows is put
            // on its own line two steps deeper than AIndentCount and ends with a comma.
            string Result = GEPUtils.Indent(AIndentCount) + '(';

            // Empty names and file names are left out, not written as empty values.
            if (!string.IsNullOrEmpty(AFileSpec.Name))
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount + 2)
                    + string.Format("NAME = {0}", AFileSpec.Name) + @",";
            }

            if (!string.IsNullOrEmpty(AFileSpec.FileName))
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount + 2)
                    + string.Format("FILENAME = {0}", AFileSpec.FileName) + @",";
            }

            // A size of 1 is left out of the output, and so is a MAXSIZE of 0.
            if (AFileSpec.Size != 1)
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount + 2)
                    + string.Format("SIZE = {0}", AFileSpec.Size) + @",";
            }

            if (AFileSpec.MaxSize != 0)
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount + 2)
                    + string.Format("MAXSIZE = {0}", AFileSpec.MaxSize) + @",";
            }

            // Growth is written unless it is exactly 10 percent: 10 percent is left out, 10
            // without percent gives "FILEGROWTH = 10,", and 5 percent gives "FILEGROWTH = 5%,".
            if ((AFileSpec.FileGrowth != 10) || (!AFileSpec.FileGrowthPercent))
            {
                Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount + 2)
                    + string.Format("FILEGROWTH = {0}", AFileSpec.FileGrowth);
                if (AFileSpec.FileGrowthPercent)
                {
                    Result += @"%,";
                }
                else
                {
                    Result = Result + @",";
                }
            }

            // Because Result starts with "(", this check always passes, and the comma test below
            // decides the change.
            if (!string.IsNullOrEmpty(Result))
            {
                // Only the last option's comma is removed; when no option was written the string
                // ends with "(" and is kept as it is.
                if (Result[Result.Length - 1] == ',')
                {
                    // Trim also runs on the whole string here, after the last comma is dropped.
                    Result = Result.Substring(0, Result.Length - 1).Trim();
                }
            }

            // The closing parenthesis goes on its own line at the outer indent, e.g. "(", "NAME =
            // db", ")" for a spec that only has a name.
            return Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + ')';
        }

        /// <summary>
        /// 文件相关定义列表转标准SQL语句
        /// </summary>
        /// <param name="AFileSpecs">TGQLFileSpecs类型，文件相关定义列表</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，文件相关定义列表对应的标准SQL语句</returns>
        protected string DoHandleFileSpecs(TGQLFileSpecs AFileSpecs, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string Result = "";
            // With no specs nothing follows CREATE DATABASE apart from the newline its caller
            // adds.
            if (AFileSpecs.Count == 0)
            {
                return Result;
            }

            for (int i = 0; i <= AFileSpecs.Count - 1; i++)
            {
                // A primary spec is preceded by an "ON" line and a "PRIMARY" line.
                if (AFileSpecs[i].IsPrimaryFile)
                {
                    Result = Result + GEPUtils.Indent(AIndentCount) + "ON";
                    Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "PRIMARY";
                }

                if (AFileSpecs[i].IsLogFile)
                {
                    // A log spec gets "LOG ON" added right after what came before, at the given
                    // indent.
                    Result = Result + GEPUtils.Indent(AIndentCount) + "LOG ON";
                }

                // Commas are put only between ordinary data specs after the first, so a primary
                // spec followed by a second data file gives ON, PRIMARY, the first block, a comma,
                // then the second block.
                if (i > 0 && !AFileSpecs[i].IsPrimaryFile && !AFileSpecs[i].IsLogFile)
                {
                    Result = Result + ",";
                }

                // Every spec, whatever its kind, is followed by its own parenthesised block on a
                // new line.
                Result = Result + Environment.NewLine + DoHandleFileSpec(AFileSpecs[i], AMapInfos, AIndentCount);
            }

            return Result;
        }

        /// <summary>
        /// 创建数据库语句转标准SQL语句
        /// </summary>
        /// <param name="AStatement">TGQLCreateDatabaseStatement类型，创建数据库语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，创建数据库语句对应的标准SQL语句</returns>
        protected string DoHandleCreateDatabaseStatement(TGQLCreateDatabaseStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The database name is inserted without bracketing, unlike table names in this file.
            string Result = GEPUtils.Indent(AIndentCount) + "CREATE DATABASE " + AStatement.DatabaseName;

            // The file specs go on the lines after the header at the same indent; an empty spec
            // list leaves only a trailing newline.
            return Result + Environment.NewLine + DoHandleFileSpecs(AStatement.FileSpecs, AMapInfos, AIndentCount);
        }

        /// <summary>
        /// 创建删除规则语句转标准SQL语句
        /// 如果约束是一个表达式，则转换如下：
        /// Select Top 1 1 As Field1 From Tabale_Name Where 表达式
        /// 如果约束是一个Select语句，则将Select语句转换后返回
        /// </summary>
        /// <param name="AStatement">TGQLCreateDeleteRuleStatement类型，创建删除规则语句</param>
        /// <param name="AMapInfos">查询语言中使用的所有FROM子句中包含的表的映射信息</param>
        /// <param name="AIndentCount">缩进数</param>
        /// <returns>字符串类型，创建删除规则语句对应的标准SQL语句</returns>
        protected string DoHandleCreateDeleteRuleStatement(Rules.TGQLCreateDeleteRuleStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string Result;
            // An expression constraint becomes a check query without NOT, so it returns a row only
            // when some row of the table matches the expression; this differs from the constraint
            // rule, which tests NOT of the expression.
            if (AStatement.Constraint is TGQLExprStatement)
            {
                // The text is translated through the full GenerateSQL path with an empty second
                // argument, and the table name is bracketed.
                Result =
                    GenerateSQL(string.Format("Select Top 1 1 As Field1 From {0} Where {1}",
                                                TransferUtils.Bracket(AStatement.OnTableName),
                                                (AStatement.Constraint as TGQLExprStatement).Expression),
                                "");
            }
            else
            {
                // Unlike the constraint rule, the constraint is passed on without a cast, so
                // DoGenerateSQL dispatches it by its own GQLType.
                Result = DoGenerateSQL(AStatement.Constraint, AMapInfos, AIndentCount);
            }
            return Result;

        }
        
        /// <summary>
        /// 在TempTemps中查找是否存在对应于AStatement.TableName的Table，如果存在则更新，否则跳过
        /// </summary>
        /// <param name="AStatement">TGQLCreateFieldStatement类型，创建列语句</param>
        private void UpdateTempTable(Table.TGQLCreateFieldStatement AStatement)
        {
            // Looks up the table by the statement's TableName among the temp tables that
            // FindFromTempTables searches.
            IGSPTable Result = FindFromTempTables(AStatement.TableName);
            if (Result == null)
            {
                // A table that is not a temp table is skipped quietly; the statement's own SQL is
                // not affected here.
                return;
            }
            // The new field definitions are applied to the temp table found above, so later
            // translation that looks it up sees the added columns.
            UpdateTable(Result, AStatement.FieldDefs);
        }
    }
}
