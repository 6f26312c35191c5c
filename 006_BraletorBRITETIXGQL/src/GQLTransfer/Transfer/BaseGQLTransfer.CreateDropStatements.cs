/*
 * Turns parsed GQL statement objects into T-SQL text for DDL (creating and dropping tables,
 * fields, indexes, views, functions and procedures), for DELETE, and for cursor, EXEC, EXIT and
 * expression statements. Each handler starts its text with GEPUtils.Indent(AIndentCount) and nests
 * bodies and sub-lists at AIndentCount + 2. Many handlers also change state shared across the
 * transfer: temp tables, view tables, function tables, FFuncs, Procedures and the GEP engine's
 * function center. That lets statements later in the same script resolve names that earlier
 * statements declared, so statements must be handled in script order. The drop handlers remove
 * what the create handlers registered.
 */
using System;
using System.Collections.Generic;

using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Cursor;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Fixed;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Braletor.BRITETIX.GQL.GQLObject.Statements.View;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;
using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
    public abstract partial class BaseGQLTransfer : IGQLTransfer
    {
        /// <summary>
        /// Emits "ALTER TABLE &lt;bracketed name&gt; ADD" and then the field definitions on the
        /// following lines, indented two further. Any extra rule lines that DoHandleFieldDefs
        /// collects are appended afterwards, each on its own line at the outer indent and with no
        /// separating semicolon.
        /// </summary>
        protected string DoHandleCreateFieldStatement(TGQLCreateFieldStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string lResult;
            // Filled through the ref argument of DoHandleFieldDefs with rule or constraint lines
            // that cannot sit inside the field list itself.
            List<string> lRuleDefs = new List<string>();
            lResult = GEPUtils.Indent(AIndentCount) + "ALTER TABLE " + TransferUtils.Bracket(AStatement.TableName) + " ADD" + Environment.NewLine +
                DoHandleFieldDefs(AStatement.TableName, AStatement.FieldDefs, ref lRuleDefs, AMapInfos, AIndentCount + 2);
            foreach (string lStr in lRuleDefs)
            {
                lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + lStr;
            }
            // The shared temp-table record is updated only after the text is built, so later
            // statements see the added fields.
            UpdateTempTable(AStatement);
            return lResult;
        }

        /// <summary>
        /// Merges two sets of master-field references that the compiled expression's parser found:
        /// one from the expression itself and one from its parameters. The accumulator starts as
        /// null and MergeRefMasterFieldInfos builds the list, so callers test for both null and
        /// empty.
        /// </summary>
        private List<GQLMasterRefParserInfo> BuildRefMasterFieldInfos(GQLExprCompileInfo AExprInfo)
        {
            List<GQLMasterRefParserInfo> Result = null;
            Result = TransferUtils.MergeRefMasterFieldInfos(Result, AExprInfo.Parser.RefMasterFieldInfos);
            return TransferUtils.MergeRefMasterFieldInfos(Result, AExprInfo.Parser.ParamRefMasterFieldInfos);
        }

        /// <param name="AStatement">创建函数语句对象</param>
        /// <param name="AMapInfos">映射信息集合</param>
        /// <param name="AIndentCount">填充数量</param>
        protected string DoHandleCreateFunctionStatement(TGQLCreateFunctionStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Stays null for scalar functions. Only a table-valued function gets a result table,
            // which is later registered through DoAddFunc.
            IGSPTable lTable = null;
            string lResult = string.Empty;
            lResult = GEPUtils.Indent(AIndentCount) + "CREATE FUNCTION " + AStatement.FuncName;
            // 生成函数形参
            if (AStatement.Params.Count > 0)
            {
                // Parameters go inside parentheses, starting on the next line at indent + 2, and
                // the closing parenthesis follows the last parameter directly.
                lResult += " (" + Environment.NewLine + DoHandleParams(AStatement.Params, AMapInfos, AIndentCount + 2) + ")";
            }

            //生成函数返回结果定义
            if (AStatement.ResultDataType != TGQLDataType.gdtTable)
            {
                // Scalar result: the return type comes from GenBasicDataTypeSQL using the
                // statement's data type and its extra type information.
                lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "RETURNS " + GenBasicDataTypeSQL(AStatement.ResultDataType, AStatement.ResultDataTypeExtInfo);
            }
            else
            {
                // Table-valued result: declares the @Result table variable from ResultFieldDefs.
                // The same definitions are then built into an IGSPTable and added as temp table
                // "@Result", so body statements that reference @Result can resolve its columns.
                lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "RETURNS @Result TABLE (" + DoHandleFieldDefs_Params(AStatement.ResultFieldDefs) + ")";
                lTable = CreateTable("", AStatement.ResultFieldDefs);
                DoAddTempTable("@Result", lTable, false);
            }

            //注册函数
            IGEPFunction lGefFunction = AStatement.CreateGEPFunc();
            // The function is registered with the GEP engine before the body is generated further
            // down. This lets expressions in the body and in later statements resolve calls to it.
            TGQLParser.GEPEngine().FunctionCenter.Register((IGEPCustomFunction)lGefFunction);
            // The indexer overwrites any earlier entry with the same name.
            // DoHandleDeclareFunctionStatement uses Add instead. DoHandleDropFunctionStatement
            // reads this map to unregister the function.
            FFuncs[AStatement.FuncName] = lGefFunction;
            if (lTable != null)
            {
                // Links the function name to its result table so that queries reading from the
                // function can resolve its columns.
                DoAddFunc(AStatement.FuncName, lTable);
            }
            //生成执行语句
            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "AS";
            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "BEGIN";

            // For scalar functions, a declaration of @Result with the return type is inserted at
            // the front of the body. The body can then assign to @Result, and the final "RETURN
            // @Result" has a variable to return. The insert goes into AStatement's own list, so
            // the declaration remains in the statement after this call.
            if (AStatement.ResultDataType != TGQLDataType.gdtTable)
            {
                TGQLDeclareVarStatement lDeclareVarStatement = new TGQLDeclareVarStatement(AStatement.ExecuteStatements, null, 0, "");
                lDeclareVarStatement.VarCodes.Add("@Result");
                lDeclareVarStatement.DataType = AStatement.ResultDataType;
                lDeclareVarStatement.DataTypeExtInfo = AStatement.ResultDataTypeExtInfo;
                AStatement.ExecuteStatements.Insert(0, lDeclareVarStatement);
            }

            // The body, which includes the inserted declaration for scalar functions, is generated
            // at indent + 2 between BEGIN and END.
            lResult += Environment.NewLine + DoGenerateSQL(AStatement.ExecuteStatements, AMapInfos, AIndentCount + 2);

            // A table-valued function returns with a bare RETURN because the rows are already in
            // the declared @Result table. A scalar function returns the variable's value.
            if (AStatement.ResultDataType == TGQLDataType.gdtTable)
            {
                lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount + 2) + "RETURN";
            }
            else
            {
                lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount + 2) + "RETURN @Result";
            }

            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "END";
            return lResult;
        }

        ///<summary>生成创建索引的T-Sql</summary>
        ///<param name="AStatement">创建索引语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>创建索引的T-Sql</returns>
        protected string DoHandleCreateIndexStatement(TGQLCreateIndexStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Keyword order is fixed as CREATE, UNIQUE, CLUSTERED, INDEX. For example, Unique =
            // true and Clustered = true give "CREATE UNIQUE CLUSTERED INDEX <name>", and Unique
            // alone gives "CREATE UNIQUE INDEX <name>".
            string result = GEPUtils.Indent(AIndentCount) + "CREATE";
            if (AStatement.Unique)
            {
                result = result + " UNIQUE";
            }
            if (AStatement.Clustered)
            {
                result = result + " CLUSTERED";
            }
            result = result + " INDEX " + AStatement.IndexName;
            // The table name is bracketed, but the index name and the field list are inserted as
            // given by IndexFields.AsString.
            result = result + " ON " + TransferUtils.Bracket(AStatement.TableName) + '(' + AStatement.IndexFields.AsString + ')';
            // The INCLUDE clause is added only when at least one include field exists. With an
            // empty list the statement ends after the key fields.
            if (AStatement.IncludeFields.Count > 0)
            {
                result = result + " INCLUDE (" + AStatement.IncludeFields.AsString + ')';
            }

            return result;
        }

        ///<summary>生成创建插入规则的T-Sql</summary>
        ///<param name="AStatement">创建插入规则对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>创建插入规则的T-Sql</returns>
        protected string DoHandleCreateInsertRuleStatement(TGQLCreateInsertRuleStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            // A constraint that is a bare expression is wrapped in a GQL select against the rule's
            // table, filtered by that expression, and the whole text is translated through
            // GenerateSQL. Any other kind of constraint statement is translated directly.
            if (AStatement.Constraint is TGQLExprStatement)
            {
                // This select has no TOP, so it returns one row for every row that matches,
                // whereas the modify-rule version below limits the result to one row.
                result = GenerateSQL(string.Format("Select 1 As Field1 From {0} Where {1}", TransferUtils.Bracket(AStatement.OnTableName), (AStatement.Constraint as TGQLExprStatement).Expression));
            }
            else
            {
                result = DoGenerateSQL(AStatement.Constraint, AMapInfos, AIndentCount);
            }
            return result;
        }

        ///<summary>生成创建修改规则的T-Sql</summary>
        ///<param name="AStatement">创建修改规则对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>创建修改规则的T-Sql</returns>
        protected string DoHandleCreateModifyRuleStatement(TGQLCreateModifyRuleStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.Constraint is TGQLExprStatement)
            {
                // Same wrapping as the insert rule, but "Top 1" means at most one row comes back
                // for the existence test.
                result = GenerateSQL(string.Format("Select Top 1 1 As Field1 From {0} Where {1}", TransferUtils.Bracket(AStatement.OnTableName), (AStatement.Constraint as TGQLExprStatement).Expression));
            }
            else
            {
                result = DoGenerateSQL(AStatement.Constraint, AMapInfos, AIndentCount);
            }
            return result;
        }
        /// <summary>生成创建存储过程的T-Sql</summary>
        ///<param name="AStatement">创建对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        /// <returns>创建存储过程的T-Sql</returns>
        protected string DoHandleCreateProcedureStatement(TGQLCreateProcedureStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Parameters follow on the next line at indent + 2 without surrounding parentheses. A
            // procedure with no parameters goes straight to AS.
            string lResult = GEPUtils.Indent(AIndentCount) + "CREATE PROC " + AStatement.ProcedureName;
            if (AStatement.Params.Count > 0)
            {
                lResult += Environment.NewLine + DoHandleParams(AStatement.Params, AMapInfos, AIndentCount + 2);
            }
            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "AS";
            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "BEGIN";
            lResult += Environment.NewLine + DoGenerateSQL(AStatement.ExecuteStatements, AMapInfos, AIndentCount + 2);
            lResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "END";
            {
                // A new statement object is filled from AStatement through Assign and stored in
                // Procedures under the procedure name. FindCreateProcedureStatement later reads it
                // so that EXEC statements know which arguments are OUTPUT.
                TGQLCreateProcedureStatement lProcedureStatement = new TGQLCreateProcedureStatement(null, null, 0, "");
                lProcedureStatement.Assign(AStatement);
                Procedures.Add(AStatement.ProcedureName, lProcedureStatement);
            }
            return lResult;
        }

        /// <summary>生成创建表的T-Sql</summary>
        ///<param name="AStatement">创建表对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        /// <returns>创建表的T-Sql</returns>
        protected string DoHandleCreateTableStatement(TGQLCreateTableStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string lResult;
            string lIndex;
            List<string> lRuleDefs = new List<string>();
            // Field definitions are enclosed in parentheses on separate lines. Rule lines that
            // DoHandleFieldDefs collects are added after the table and any indexes.
            lResult = GEPUtils.Indent(AIndentCount) + "CREATE TABLE " + TransferUtils.Bracket(AStatement.TableName) + "\r\n(\r\n" + DoHandleFieldDefs(AStatement.TableName, AStatement.FieldDefs, ref lRuleDefs, AMapInfos, AIndentCount + 2) + Environment.NewLine + GEPUtils.Indent(AIndentCount) + ")";
            // The table is registered as a temp table before the index definitions are generated,
            // so DoHandleIndexDefs and any later statements can find it.
            DoAddTempTable(AStatement.TableName, AStatement.FieldDefs, true);
            lIndex = DoHandleIndexDefs(AStatement.TableName, AStatement.FieldDefs, AMapInfos, AIndentCount);
            if (!string.IsNullOrEmpty(lIndex))
            {
                // Index text is separated from the CREATE TABLE by a semicolon and a blank line.
                // When no index is defined, nothing is added.
                lResult = lResult + ";" + "\r\n\r\n" + lIndex;
            }
            foreach (string lStr in lRuleDefs)
            {
                lResult += ";" + Environment.NewLine + GEPUtils.Indent(AIndentCount) + lStr;
            }
            // A name starting with '#' is a SQL Server local temporary table, so the text from
            // GenerateDropTableSQL is placed in front of the create, at the same indent. An empty
            // table name would make TableName[0] throw IndexOutOfRangeException.
            if (AStatement.TableName[0] == '#')
            {
                lResult = GEPUtils.Indent(AIndentCount) + GenerateDropTableSQL(AStatement.TableName) + Environment.NewLine + lResult;
            }
            return lResult;
        }

        /// <summary>生成创建视图的T-Sql</summary>
        ///<param name="AStatement">创建视图对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        /// <returns>创建视图的T-Sql</returns>
        protected string DoHandleCreateViewStatement(TGQLCreateViewStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            IGSPTable lTable;
            string lResult;
            // The view name is inserted without brackets. The optional column list comes from
            // Columns.AsString.
            lResult = GEPUtils.Indent(AIndentCount) + "CREATE VIEW " + AStatement.ViewName;
            if (AStatement.Columns.Count > 0)
            {
                lResult = lResult + " (" + AStatement.Columns.AsString + ')';
            }
            // DoHandleSelectStatement returns the select's result shape through lTable. DoAddView
            // stores that shape under the view name so later queries can resolve the view's
            // columns.
            lResult = lResult + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "AS" + Environment.NewLine + DoHandleSelectStatement(AStatement.Select, null, out lTable, false, "", AMapInfos, AIndentCount);
            DoAddView(AStatement.ViewName, lTable);
            return lResult;
        }

        /// <summary>生成释放游标的T-Sql</summary>
        ///<param name="AStatement">释放游标语句</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        /// <returns>释放游标的T-Sql</returns>
        protected string DoHandleDeallocateCursorStatement(TGQLDeallocateCursorStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The indentation is concatenated into the format string itself, and only the cursor
            // name fills {0}.
            return string.Format(GEPUtils.Indent(AIndentCount) + "DEALLOCATE {0}", AStatement.CursorName);
        }

        ///<summary>生成声明游标的T-Sql</summary>
        ///<param name="AStatement">声明游标语句</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>声明游标的T-Sql</returns>
        protected string DoHandleDeclareCursorStatement(TGQLDeclareCursorStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The select is generated at indent + 2 after a line break, and a literal space is
            // also written before it.
            return string.Format(GEPUtils.Indent(AIndentCount) + "DECLARE {0} CURSOR FOR \r\n {1}", AStatement.CursorName, DoHandleSelectStatement(AStatement.Select, AMapInfos, AIndentCount + 2));
        }

        ///<summary>生成 声明函数语句 的T-Sql </summary>
        ///<param name="AStatement"> 生成 声明函数语句 </param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>声明函数语句的T-Sql</returns>
        protected string DoHandleDeclareFunctionStatement(TGQLDeclareFunctionStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Registers a function without emitting any SQL. The steps mirror
            // DoHandleCreateFunctionStatement: a table-valued result becomes the "@Result" temp
            // table and a function table, and the function goes into the GEP engine and FFuncs.
            // This lets later expressions call a function whose body is not generated here.
            IGSPTable lTable;
            if (AStatement.ResultDataType == TGQLDataType.gdtTable)
            {
                lTable = CreateTable("", AStatement.ResultFieldDefs);
                DoAddTempTable("@Result", lTable, false);
            }
            else
            {
                lTable = null;
            }

            IGEPFunction lGefFunction = AStatement.CreateGEPFunc();
            TGQLParser.GEPEngine().FunctionCenter.Register((IGEPCustomFunction)lGefFunction);
            // Add is used here, while the create handler uses the indexer, so the two handlers
            // differ when the name is already in FFuncs.
            FFuncs.Add(AStatement.FuncName, lGefFunction);
            if (lTable != null)
            {
                DoAddFunc(AStatement.FuncName, lTable);
            }

            return "";
        }

        /// <summary>
        /// The base class emits nothing for variable declarations. Derived transfers override this
        /// to produce the dialect's DECLARE text. AIsParameter tells the override whether the
        /// declaration is a routine parameter.
        /// </summary>
        protected virtual string DoHandleDeclareVarStatement(TGQLDeclareVarStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount, bool AIsParameter)
        {
            return "";
        }

        ///<summary>生成删除语句的T-Sql</summary>
        ///<param name="AStatement">删除语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除语句的T-Sql</returns>
        protected string DoHandleDeleteStatement(TGQLDeleteStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // Produces one of two shapes. When the WHERE expression reaches master fields through
            // table relations, joins are required: "DELETE [T] FROM [T] <joins> WHERE ...".
            // Otherwise the plain form "DELETE FROM [T] WHERE ..." is used. Without a WHERE
            // expression, nothing is compiled and the plain form has no WHERE clause.
            List<GQLMasterRefParserInfo> lRefMasterFieldInfos = null;
            GQLExprCompileInfo lWhereExpr = null;
            IGSPTable lBaseTable = null;
            if (!string.IsNullOrEmpty(AStatement.Where.Expression))
            {
                lBaseTable = FindTable(AStatement.TableName);
                // The WHERE text is compiled as a boolean against the target table (which serves
                // as both base and current table), so that its master-field references can be
                // collected.
                lWhereExpr = new GQLExprCompileInfo(AStatement.Where.Expression, GQLReturnType.rtBoolean, FBizModel,
                    ModelScriptsCenter, AStatement.TableName, AStatement.TableName, lBaseTable, lBaseTable, Params, TempTables, null, 0, AStatement, AMapInfos,
                    FSimplifyExpr, OnAnalyzeVarCode);
                lRefMasterFieldInfos = BuildRefMasterFieldInfos(lWhereExpr);
            }

            string result = string.Empty;
            // Null and an empty list are treated the same: the expression uses no master fields,
            // so no join is needed.
            if (lRefMasterFieldInfos == null || lRefMasterFieldInfos.Count < 1)
            {
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DELETE FROM {0}", TransferUtils.Bracket(AStatement.TableName));
                if (!string.IsNullOrEmpty(AStatement.Where.Expression))
                {
                    // On the plain path, the WHERE is translated afresh through
                    // DoHandleExprStatement_ToBool instead of from lWhereExpr.
                    result = result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "WHERE " + DoHandleExprStatement_ToBool(AStatement.Where, AStatement.TableName, null, null, null);
                }
            }
            else
            {
                var lTableRelationMap = new GQLTableRelationMap();
                // DoGenerateJoinSQL fills lTableRelationMap while it builds the join text.
                // Translate must run after that so TransExpr can refer to the joined tables
                // through the map.
                var lJoinSQL = DoGenerateJoinSQL(AStatement.TableName, AStatement.TableName, lRefMasterFieldInfos, lTableRelationMap, AIndentCount + 2);
                lWhereExpr.Translate(lTableRelationMap, AStatement.TableName, false);
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DELETE {0} FROM {0}", TransferUtils.Bracket(AStatement.TableName));
                result = result + Environment.NewLine + lJoinSQL;
                result = result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "WHERE " + lWhereExpr.TransExpr;
            }
            return result;
        }

        ///<summary>生成删除数据库语句的T-Sql</summary>
        ///<param name="AStatement">删除数据库语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除数据库语句的T-Sql</returns>
        protected string DoHandleDropDatabaseStatement(TGQLDropDatabaseStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            // An empty name list yields an empty string. Otherwise each database gets its own
            // bracketed DROP DATABASE, and the statements are joined with ";\r\n". For example,
            // names A and B give two lines, with a semicolon ending the first.
            if (AStatement.DatabaseNames.Count == 0)
            {
                result = "";
            }
            else if (AStatement.DatabaseNames.Count == 1)
            {
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP DATABASE {0}", TransferUtils.Bracket(AStatement.DatabaseNames[0]));
            }
            else
            {
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP DATABASE {0}", TransferUtils.Bracket(AStatement.DatabaseNames[0]));
                for (int i = 1; i <= AStatement.DatabaseNames.Count - 1; i++)
                {
                    result = result + ";\r\n" + string.Format(GEPUtils.Indent(AIndentCount) + "DROP DATABASE {0}", TransferUtils.Bracket(AStatement.DatabaseNames[i]));
                }
            }
            return result;
        }

        ///<summary>生成删除字段语句的T-Sql</summary>
        ///<param name="AStatement">删除字段对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除字段语句的T-Sql</returns>
        protected string DoHandleDropFieldStatement(TGQLDropFieldStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result = "";

            // The table is looked up in the business model, not among temp tables. An unknown
            // table or field stops the transfer with GQLTransferException code 1 before any text
            // is returned.
            IGSPTable lTable = FBizModel.FindTable("", AStatement.TableName);
            if (lTable == null)
            {
                throw new GQLTransferException(string.Format("表名{0}非法", AStatement.TableName), 1);
            }
            for (int i = 0; i <= AStatement.FieldNames.Count - 1; i++)
            {
                string lFieldName = AStatement.FieldNames[i];
                IGSPFieldSchema lFieldSchema = lTable.TableSchema.FindFieldSchema(lFieldName);
                if (lFieldSchema == null)
                {
                    throw new GQLTransferException(string.Format("字段名{0}非法", lFieldName), 1);
                }
                // For each field, the constraint-dropping text comes first. SQL Server refuses to
                // drop a column that a default or other constraint still depends on. The result
                // begins with a line break.
                result += Environment.NewLine + DoDropFieldConstraint(AStatement.TableName, lFieldName, null, AIndentCount);
            }
            // After all the constraint drops, a single ALTER TABLE removes every listed column at
            // once, using FieldNames.AsString.
            return result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "ALTER TABLE " + TransferUtils.Bracket(AStatement.TableName) + " DROP COLUMN " + AStatement.FieldNames.AsString;
        }

        ///<summary>生成删除函数语句的T-Sql</summary>
        ///<param name="AStatement">删除函数对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除函数语句的T-Sql</returns>
        protected string DoHandleDropFunctionStatement(TGQLDropFunctionStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.FunctionNames.Count == 0)
            {
                result = "";
            }
            else
            {
                // The text for the first name is written before the loop. The loop still starts at
                // 0 because every name, including the first, must be unregistered, while text is
                // appended only for i > 0.
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP FUNCTION {0}", AStatement.FunctionNames[0]);
                for (int i = 0; i <= AStatement.FunctionNames.Count - 1; i++)
                {
                    if (i > 0)
                    {
                        result = result + ";\r\n" + string.Format(GEPUtils.Indent(AIndentCount) + "DROP FUNCTION {0}", AStatement.FunctionNames[i]);
                    }
                    // The name is removed from FuncTables, TempTables and the parser's GEP
                    // function list before the FFuncs lookup. If that lookup gives null, the
                    // exception is thrown after these removals have already happened for that
                    // name.
                    FuncTables.Remove(AStatement.FunctionNames[i]);
                    TempTables.Remove(AStatement.FunctionNames[i]);
                    TGQLParser.UnregisterGEPFunction(AStatement.FunctionNames[i], null);
                    IGEPFunction lFunctionIndex = FFuncs[AStatement.FunctionNames[i]] as IGEPFunction;
                    if (lFunctionIndex == null)
                    {
                        throw new GQLTransferException(string.Format("函数{0}未注册", AStatement.FunctionNames[i]), 1);
                    }
                    // The engine needs the registered function object itself to unregister it,
                    // which is why FFuncs keeps the object DoHandleCreateFunctionStatement or
                    // DoHandleDeclareFunctionStatement registered.
                    TGQLParser.GEPEngine().FunctionCenter.UnRegister((IGEPCustomFunction)lFunctionIndex);
                }
            }
            return result;
        }

        ///<summary>生成删除索引语句的T-Sql</summary>
        ///<param name="AStatement">删除索引语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除索引语句的T-Sql</returns>
        protected string DoHandleDropIndexStatement(TGQLDropIndexStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.IndexNames.Count == 0)
            {
                result = "";
            }
            else
            {
                // Uses the "DROP INDEX table.index" form, with neither part bracketed. For
                // example, (T, IX1) and (T, IX2) give "DROP INDEX T.IX1;\r\nDROP INDEX T.IX2".
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP INDEX {0}.{1}", AStatement.IndexNames[0].TableName, AStatement.IndexNames[0].IndexName);
                for (int i = 1; i <= AStatement.IndexNames.Count - 1; i++)
                {
                    result = result + ";\r\n" + string.Format(GEPUtils.Indent(AIndentCount) + "DROP INDEX {0}.{1}", AStatement.IndexNames[i].TableName, AStatement.IndexNames[i].IndexName);
                }
            }
            return result;
        }

        ///<summary>生成删除存储过程语句的T-Sql</summary>
        ///<param name="AStatement">删除存储过程对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除存储过程语句的T-Sql</returns>
        protected string DoHandleDropProcedureStatement(TGQLDropProcedureStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.ProcedureNames.Count == 0)
            {
                result = "";
            }
            else
            {
                // Procedure names are inserted unbracketed and joined with ";\r\n". An empty list
                // yields an empty string.
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP PROCEDURE {0}", AStatement.ProcedureNames[0]);
                for (int i = 1; i <= AStatement.ProcedureNames.Count - 1; i++)
                {
                    result = result + ";\r\n" + string.Format(GEPUtils.Indent(AIndentCount) + "DROP PROCEDURE {0}", AStatement.ProcedureNames[i]);
                }
            }
            return result;
        }

        ///<summary>生成删除表语句的T-Sql</summary>
        ///<param name="AStatement">删除表对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除表语句的T-Sql</returns>
        protected virtual string DoHandleDropTableStatement(TGQLDropTableStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.TableNames.Count == 0)
            {
                result = "";
            }
            else
            {
                // Each DROP TABLE piece comes from GenerateDropTableSQL with the indent, and the
                // pieces are joined by line breaks with no semicolon between them. This method is
                // virtual so dialects can change it.
                result = GenerateDropTableSQL(AStatement.TableNames[0], AIndentCount);
                int i = 1;
                for (; i <= AStatement.TableNames.Count - 1; i++)
                {
                    result = result + Environment.NewLine + GenerateDropTableSQL(AStatement.TableNames[i], AIndentCount);
                }
                // The temp-table removals run in a second pass, after all the text has been
                // generated.
                i = 0;
                for (; i <= AStatement.TableNames.Count - 1; i++)
                {
                    RemoveFromTempTables(AStatement.TableNames[i]);
                }
            }
            return result;
        }

        ///<summary>生成删除视图语句的T-Sql</summary>
        ///<param name="AStatement">删除视图对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>删除视图语句的T-Sql</returns>
        protected string DoHandleDropViewStatement(TGQLDropViewStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            if (AStatement.ViewNames.Count == 0)
            {
                result = "";
            }
            else
            {
                // View names are unbracketed. Each dropped view is then removed from both the temp
                // tables and ViewTables, which undoes what DoAddView registered.
                result = string.Format(GEPUtils.Indent(AIndentCount) + "DROP VIEW {0}", AStatement.ViewNames[0]);
                int i = 1;
                for (; i <= AStatement.ViewNames.Count - 1; i++)
                {
                    result = result + ";\r\n" + string.Format(GEPUtils.Indent(AIndentCount) + "DROP VIEW {0}", AStatement.ViewNames[i]);
                }
                i = 0;
                for (; i <= AStatement.ViewNames.Count - 1; i++)
                {
                    RemoveFromTempTables(AStatement.ViewNames[i]);
                    ViewTables.Remove(AStatement.ViewNames[i]);
                }
            }
            return result;
        }

        ///<summary>查找创建存储过程语句</summary>
        ///<param name="AStatement">执行存储过程语句对象</param>
        ///<returns>创建存储过程语句</returns>
        private TGQLCreateProcedureStatement FindCreateProcedureStatement(TGQLExecuteProcedureStatement AStatement)
        {
            // Looks first at procedures created earlier in this transfer and then, if a
            // ModelScriptsCenter exists, at the model's scripts. The result is null when neither
            // source has the procedure.
            var Result = Procedures[AStatement.ProcedureName] as TGQLCreateProcedureStatement;
            if (Result == null && ModelScriptsCenter != null)
            {
                Result = ModelScriptsCenter.FindProcedure(AStatement.ProcedureName);
            }
            return Result;
        }

        ///<summary>判断输出</summary>
        ///<param name="AIndex">索引</param>
        ///<param name="ACreateProcedureStatement">创建存储过程语句</param>
        ///<returns>True:输出</returns>
        private bool IsOutput(int AIndex, TGQLCreateProcedureStatement ACreateProcedureStatement)
        {
            // Output flags are matched to argument values by position. The procedure's Params must
            // have at least as many entries as values are passed. When the create statement was
            // not found, no argument is treated as output.
            return ACreateProcedureStatement != null && ACreateProcedureStatement.Params[AIndex].Output;
        }

        ///<summary>生成参数值</summary>
        ///<param name="AParamValues">参数值</param>
        ///<param name="ACreateProcedureStatement">创建存储过程语句</param>
        ///<returns>生成的参数值</returns>
        private string DoHandleParamValues(TGQLExprStatements AParamValues, TGQLCreateProcedureStatement ACreateProcedureStatement)
        {
            string result;
            if (AParamValues.Count == 0)
            {
                result = "";
            }
            else
            {
                // Each value is translated as an expression of any type, without a current table.
                // Values are separated by ", ", and " OUT" is appended where the procedure's
                // parameter at the same position is an output parameter. For example, values 5 and
                // @x with the second parameter marked Output give "5, @x OUT".
                result = DoHandleExprStatement(AParamValues[0], GQLReturnType.rtAny, "", null, null);
                if (IsOutput(0, ACreateProcedureStatement))
                {
                    result += " OUT";
                }
                for (int i = 1; i <= AParamValues.Count - 1; i++)
                {
                    result = result + ", " + DoHandleExprStatement(AParamValues[i], GQLReturnType.rtAny, "", null, null);
                    if (IsOutput(i, ACreateProcedureStatement))
                    {
                        result += " OUT";
                    }
                }
            }
            return result;
        }

        ///<summary>生成执行存储过程的T-Sql</summary>
        ///<param name="AStatement">执行存储过程语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>执行存储过程的T-Sql</returns>
        protected string DoHandleExecuteProcedureStatement(TGQLExecuteProcedureStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            TGQLCreateProcedureStatement lCreateProcedureStatement = FindCreateProcedureStatement(AStatement);
            string result = GEPUtils.Indent(AIndentCount) + "EXEC " + AStatement.ProcedureName;
            if (AStatement.ParamValues.Count > 0)
            {
                // A single space separates the procedure name from the argument list. With no
                // values, the EXEC ends at the name.
                result = result + ' ' + DoHandleParamValues(AStatement.ParamValues, lCreateProcedureStatement);
            }
            return result;
        }

        ///<summary>生成执行T-Sql语句的T-Sql</summary>
        ///<param name="AStatement">执行存储过程语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>执行T-Sql语句的T-Sql</returns>
        protected string DoHandleExecuteSQLStatement(TGQLExecuteSQLStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            // The translated expression is placed inside EXEC(...), so whatever string it produces
            // at run time is executed as dynamic SQL.
            return GEPUtils.Indent(AIndentCount) + string.Format("EXEC({0})", DoHandleExprStatement(AStatement.ExecuteStatement, GQLReturnType.rtAny, "", null, null));
        }

        ///<summary>生成退出语句的T-Sql</summary>
        ///<param name="AStatement">退出语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>退出语句的T-Sql</returns>
        protected string DoHandleExitStatement(TGQLExitStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result;
            // Only the statement's direct Owner is tested. When that owner is a create-function
            // statement, the exit returns @Result; in every other case it is a bare RETURN.
            if (AStatement.Owner is TGQLCreateFunctionStatement)
            {
                result = GEPUtils.Indent(AIndentCount) + "RETURN @Result";
            }
            else
            {
                result = GEPUtils.Indent(AIndentCount) + "RETURN";
            }
            return result;
        }

        ///<summary>生成表达式语句的T-Sql</summary>
        ///<param name="AStatement">表达式语句对象</param>
        ///<param name="ANeedReturnType">返回要求类型</param>
        ///<param name="ACurTableName">当前表名</param>
        ///<param name="ACurTable">当前表</param>
        ///<param name="ATableRelationMap">关系映射对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>表达式语句的T-Sql</returns>
        protected string DoHandleExprStatement(TGQLExprStatement AStatement, GQLReturnType ANeedReturnType, string ACurTableName, IGSPTable ACurTable = null, GQLTableRelationMap ATableRelationMap = null, TGQLMapInfos AMapInfos = null, int AIndentCount = 0)
        {
            string result;
            // An empty expression produces an empty string without calling the parser.
            if (AStatement.Expression == "")
            {
                result = "";
            }
            else
            {
                // The current table name fills both of the parser's table-name arguments, and
                // ACurTable fills both of its table arguments.
                result = GEPUtils.Indent(AIndentCount) + GQLExprParser.Execute(AStatement.Expression, ANeedReturnType, ACurTableName, ACurTableName, FBizModel, ModelScriptsCenter, ACurTable, ACurTable, Params, TempTables, ATableRelationMap, true, true, AStatement, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
            }
            // A leading ':' marks a parameter reference and is replaced by this transfer's
            // ParamPrefix, so ":Qty" becomes ParamPrefix + "Qty". The check reads result[0] after
            // the indentation has been prepended.
            if (result.Length > 0 && result[0] == ':')
            {
                result = ParamPrefix + result.Substring(1);
            }
            return result;
        }

        ///<summary>生成表达式语句到位的T-Sql</summary>
        ///<param name="AStatement">表达式语句对象</param>
        ///<param name="ACurTableName">当前表名</param>
        ///<param name="ACurTable">当前表</param>
        ///<param name="ATableRelationMap">关系映射对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>表达式语句到位的T-Sql</returns>
        protected string DoHandleExprStatement_ToBit(TGQLExprStatement AStatement, string ACurTableName, IGSPTable ACurTable = null, GQLTableRelationMap ATableRelationMap = null, TGQLMapInfos AMapInfos = null, int AIndentCount = 0)
        {
            // A wrapper that forces the expression's required type to bit. All other arguments
            // pass through unchanged.
            return DoHandleExprStatement(AStatement, GQLReturnType.rtBit, ACurTableName, ACurTable, ATableRelationMap, AMapInfos, AIndentCount);
        }

        ///<summary>生成表达式语句到布尔类型的T-Sql</summary>
        ///<param name="AStatement">表达式语句对象</param>
        ///<param name="ACurTableName">当前表名</param>
        ///<param name="ACurTable">当前表</param>
        ///<param name="ATableRelationMap">关系映射对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>表达式语句到布尔类型的T-Sql</returns>
        protected string DoHandleExprStatement_ToBool(TGQLExprStatement AStatement, string ACurTableName, IGSPTable ACurTable = null, GQLTableRelationMap ATableRelationMap = null, TGQLMapInfos AMapInfos = null, int AIndentCount = 0)
        {
            // A wrapper that forces the expression's required type to boolean, as needed for WHERE
            // clauses such as the one in DoHandleDeleteStatement.
            return DoHandleExprStatement(AStatement, GQLReturnType.rtBoolean, ACurTableName, ACurTable, ATableRelationMap, AMapInfos, AIndentCount);
        }

        ///<summary>生成取游标的T-Sql</summary>
        ///<param name="AStatement">取游标语句对象</param>
        ///<param name="AMapInfos">映射信息集合</param>
        ///<param name="AIndentCount">填充数量</param>
        ///<returns>取游标的T-Sql</returns>
        protected string DoHandleFetchCursorStatement(TGQLFetchCursorStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
        {
            string result = GEPUtils.Indent(AIndentCount) + "FETCH";

            // Produces "FETCH FROM <cursor> INTO <vars>", with the variable list taken as
            // VarCodes.AsString.
            return result + " FROM " + AStatement.CursorName + " INTO " + AStatement.VarCodes.AsString;
        }

        /// <summary>
        /// 获取主表的主键
        /// </summary>
        /// <param name="ATableName"></param>
        private string GetPrimaryKey(string ATableName)
        {
            // The table must exist in the business model. A missing table leaves lTable null, and
            // reading TableSchema then throws NullReferenceException.
            IGSPTable lTable = FBizModel.FindTable("", ATableName);
            return lTable.TableSchema.PrimaryKey;
        }
    }
}
