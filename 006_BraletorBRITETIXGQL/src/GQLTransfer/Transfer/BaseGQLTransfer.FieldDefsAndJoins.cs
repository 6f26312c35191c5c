/*
 * Turns parsed GQL statement objects into SQL text. It covers column definitions and their
 * constraints, parameter lists, assignment and value lists, FOR loops rendered as WHILE blocks,
 * SELECT ... INTO temp tables, IF/ELSE chains, indexes, INSERT statements, JOIN clauses, comments
 * and column renames. Each handler returns a string indented with GEPUtils.Indent by AIndentCount,
 * and nested bodies go back through DoGenerateSQL or DoHandleSelectStatement at AIndentCount + 2.
 * For a named table, column handling returns only the inline column text and pushes ALTER TABLE
 * constraint statements into the caller's AConstraintSQL list, so those must run after the table
 * exists. Some handlers also change shared state: Params gains loop and procedure variables, JOIN
 * subqueries are added as temp tables, and the table relation map gains an entry for each join.
 */
using System;
using System.Collections.Generic;

using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Cursor;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Braletor.BRITETIX.GQL.GQLObject.Fields;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
        public abstract partial class BaseGQLTransfer : IGQLTransfer, IDisposable
        {
            #region 受保护方法

            /// <summary>
            /// Builds one column definition of the form "[Name] &lt;type&gt;". A table name that is
            /// empty (parameter lists) or starts with '#' (temp tables) gets every constraint
            /// inline. Any other table gets only type, IDENTITY and NOT NULL inline, while primary
            /// key, foreign key, unique, default and check become separate ALTER TABLE statements
            /// appended to AConstraintSQL. For example, field Id marked primary key in table Orders
            /// returns "[Id] &lt;type&gt;" and adds "ALTER TABLE [Orders] ADD CONSTRAINT
            /// PK_Orders_Id PRIMARY KEY (Id)".
            /// </summary>
            protected virtual string DoHandleFieldDef(string ATableName, GQLObject.TGQLFieldDef AFieldDef,
                ref List<string> AConstraintSQL, TGQLMapInfos AMapInfos = null)
            {
                // leResult holds each ALTER TABLE statement until it is added to the list. Because
                // AConstraintSQL is passed by ref, a null from the caller is replaced with a new
                // list that the caller then sees; DoHandleFieldDefs_Params relies on this by
                // passing null.
                string leResult;
                // 本来应该由主外键解析判断是否当前字段是一个表的结构，这个参考GQLAnalyzer进行处理
                // 但是做的时候发现直接使用FromTable和当前表名进行比较，更简单直接
                if(AConstraintSQL == null)
                    AConstraintSQL = new List<string>();
                    
                string lcResult = string.Empty;
                // An empty name has no table an ALTER TABLE could target, so everything has to be
                // written into the column text itself.
                if (string.IsNullOrEmpty(ATableName) || ATableName[0] == '#')
                {
                    lcResult = string.Format("[{0}] {1}", AFieldDef.FieldName,
                                                          GenBasicDataTypeSQL(AFieldDef.DataType, AFieldDef.DataTypeExtInfo));
                    if (AFieldDef.Identity)
                    {
                        // Seed and increment go straight into the clause, so seed 1 and increment
                        // 1 give "IDENTITY(1,1)".
                        lcResult = string.Format("{0} IDENTITY({1},{2})", lcResult, AFieldDef.IdentitySeed, AFieldDef.IdentityIncrement);
                    }
                    // A primary key column skips REFERENCES, cascade, UNIQUE and CLUSTERED
                    // entirely; only NOT NULL, DEFAULT and CHECK can follow it.
                    if (AFieldDef.PrimaryKey)
                    {
                        lcResult += " PRIMARY KEY";
                    }
                    else
                    {
                        // A foreign key is written only when the master table differs from this
                        // table, ignoring case, so a self-referencing field gets no REFERENCES
                        // clause. With no column list, REFERENCES points at the master table's
                        // primary key.
                        if (!string.IsNullOrEmpty(AFieldDef.MasterTableName) && !string.Equals(AFieldDef.MasterTableName, ATableName, StringComparison.OrdinalIgnoreCase))
                        {
                            lcResult = lcResult + " REFERENCES " + TransferUtils.Bracket(AFieldDef.MasterTableName);
                        }
                        if (AFieldDef.UpdateCascade && !string.Equals(AFieldDef.MasterTableName, ATableName))
                        {
                            lcResult += " ON UPDATE CASCADE";
                        }
                        if (AFieldDef.DeleteCascade && !string.Equals(AFieldDef.MasterTableName, ATableName))
                        {
                            lcResult += " ON DELETE CASCADE";
                        }
                        if (AFieldDef.Unique)
                        {
                            lcResult += " UNIQUE";
                        }
                        if (AFieldDef.Clustered)
                        {
                            lcResult += " CLUSTERED";
                        }
                    }

                    if (!AFieldDef.Null)
                    {
                        lcResult += " NOT NULL";
                    }
                    // The default expression is rendered by DoHandleExprStatement_ToBit and the
                    // check by DoHandleExprStatement_ToBool, and both are wrapped by
                    // GEPUtils.IncludeBracketPair. Each clause appears only when its source
                    // expression text is non-empty.
                    if (!string.IsNullOrEmpty(AFieldDef.DefaultValue.Expression))
                    {
                        lcResult = lcResult + " DEFAULT" +
                                   GEPUtils.IncludeBracketPair(DoHandleExprStatement_ToBit(AFieldDef.DefaultValue, ATableName));
                    }
                    if (!string.IsNullOrEmpty(AFieldDef.Check.Expression))
                    {
                        lcResult = lcResult + " CHECK" +
                            GEPUtils.IncludeBracketPair(DoHandleExprStatement_ToBool(AFieldDef.Check, ATableName));
                    }
                }
                else
                {

                    // Only the name, type and IDENTITY stay inline here; the named constraints
                    // below are added later through AConstraintSQL.
                    lcResult = string.Format("[{0}] {1}", AFieldDef.FieldName,
                                                          GenBasicDataTypeSQL(AFieldDef.DataType, AFieldDef.DataTypeExtInfo));
                    if (AFieldDef.Identity)
                    {
                        lcResult = string.Format("{0} IDENTITY({1},{2})", lcResult, AFieldDef.IdentitySeed, AFieldDef.IdentityIncrement);
                    }
                    if (AFieldDef.PrimaryKey)
                    {
                        // The constraint is named PK_<table>_<field>. The field inside PRIMARY KEY
                        // (...) is not bracketed, unlike the other constraints.
                        leResult =
                            string.Format("ALTER TABLE [{0}] ADD CONSTRAINT PK_{0}_{1} PRIMARY KEY ({1})", ATableName,
                                          AFieldDef.FieldName);
                        AConstraintSQL.Add(leResult);
                    }
                    else
                    {
                        // For field CustId in Orders whose master is Customers, this gives "ALTER
                        // TABLE [Orders] ADD CONSTRAINT FK_CustId_Orders_Customers FOREIGN KEY
                        // (CustId) REFERENCES [Customers] ([<pk>])". GetPrimaryKey supplies the
                        // referenced column. Any cascade options are appended to the same
                        // statement.
                        if (!string.IsNullOrEmpty(AFieldDef.MasterTableName) && !string.Equals(AFieldDef.MasterTableName, ATableName,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            leResult =
                                string.Format(
                                    "ALTER TABLE [{0}] ADD CONSTRAINT FK_{2}_{0}_{1} FOREIGN KEY ({2}) REFERENCES [{1}] ([{3}])",
                                    ATableName, AFieldDef.MasterTableName, AFieldDef.FieldName,
                                    GetPrimaryKey(AFieldDef.MasterTableName));
                            if (AFieldDef.UpdateCascade)
                            {
                                leResult += " ON UPDATE CASCADE";
                            }
                            if (AFieldDef.DeleteCascade)
                            {
                                leResult += " ON DELETE CASCADE";
                            }
                            AConstraintSQL.Add(leResult);
                        }
                        // In this branch CLUSTERED is considered only together with UNIQUE, so a
                        // Clustered flag on a non-unique field adds nothing here. Either form uses
                        // the name UNIQUE_<table>_<field>.
                        if (AFieldDef.Unique)
                        {
                            if (AFieldDef.Clustered)
                            {
                                leResult =
                                    string.Format(
                                        "ALTER TABLE [{0}] ADD CONSTRAINT UNIQUE_{0}_{1} UNIQUE CLUSTERED ([{1}])",
                                        ATableName, AFieldDef.FieldName);
                            }
                            else
                            {
                                leResult =
                                    string.Format("ALTER TABLE [{0}] ADD CONSTRAINT UNIQUE_{0}_{1} UNIQUE ([{1}])",
                                                  ATableName,
                                                  AFieldDef.FieldName);
                            }
                            AConstraintSQL.Add(leResult);
                        }
                    }
                    // Nullability is part of the column definition itself rather than a named
                    // constraint, so NOT NULL stays inline in both branches.
                    if (!AFieldDef.Null)
                    {
                        lcResult += " NOT NULL";
                    }
                    if (!string.IsNullOrEmpty(AFieldDef.DefaultValue.Expression))
                    {
                        // The default is a named constraint DEFAULT_<table>_<field> bound with
                        // "FOR [field]", since it is attached after the column already exists.
                        leResult =
                            string.Format(
                                "ALTER TABLE [{0}] ADD CONSTRAINT DEFAULT_{0}_{1} DEFAULT ({2}) FOR [{1}]", ATableName,
                                AFieldDef.FieldName, DoHandleExprStatement_ToBit(AFieldDef.DefaultValue, ATableName));
                        AConstraintSQL.Add(leResult);
                    }
                    if (!string.IsNullOrEmpty(AFieldDef.Check.Expression))
                    {
                        leResult =
                            string.Format(
                                "ALTER TABLE [{0}] ADD CONSTRAINT CHECK_{0}_{1} CHECK ({2})", ATableName,
                                AFieldDef.FieldName,
                                DoHandleExprStatement_ToBool(AFieldDef.Check, ATableName));
                        AConstraintSQL.Add(leResult);
                    }
                }
                // Only the inline column text is returned; any constraint statements reach the
                // caller through AConstraintSQL.
                return lcResult;
            }

            /// <summary>
            /// Joins the column definitions of one table, each on its own line at AIndentCount. All
            /// fields share one AConstraintSQL list, so constraint statements accumulate in field
            /// order. An empty field collection gives "" and adds nothing to the list.
            /// </summary>
            protected string DoHandleFieldDefs(string ATableName, TGQLFieldDefs AFieldDefs, ref List<string> AConstraintSQL, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                if (AConstraintSQL == null)
                {
                    AConstraintSQL = new List<string>();
                }
                
                string leResult;
                if (AFieldDefs.Count == 0)
                {
                    leResult = "";
                }
                else
                {
                    // The first field is written without a separator and each later one is
                    // prefixed with ",\r\n" plus indent, so there is no trailing comma. Three
                    // fields a, b, c give "a,\r\nb,\r\nc", each indented.
                    leResult = GEPUtils.Indent(AIndentCount) + DoHandleFieldDef(ATableName, AFieldDefs[0],
                                                                       ref AConstraintSQL);
                    for (int i = 1; i <= AFieldDefs.Count - 1; i++)
                    {
                        leResult = leResult + ",\r\n" 
                            + GEPUtils.Indent(AIndentCount)
                            + DoHandleFieldDef(ATableName,AFieldDefs[i], ref AConstraintSQL);
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Renders field definitions as a parameter list separated by a bare ',' with no spaces
            /// or line breaks. The empty table name sends every field down the inline branch of
            /// DoHandleFieldDef, so no constraint statements are produced. leSQL starts null and is
            /// created inside that call.
            /// </summary>
            protected string DoHandleFieldDefs_Params(TGQLFieldDefs AFieldDefs)
            {
                string leResult;
                List<string> leSQL = null;

                if (AFieldDefs.Count == 0)
                {
                    leResult = "";
                }
                else
                {
                    leResult = DoHandleFieldDef("", AFieldDefs[0], ref leSQL);
                    for (int i = 1; i <= AFieldDefs.Count - 1; i++)
                    {
                        leResult = leResult + ',' + DoHandleFieldDef("",AFieldDefs[i], ref leSQL);
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Builds a list of "[Field] = expr" assignments, one per line, separated by ',' and a
            /// newline. Each expression is rendered with ACurTableName and ACurTable so that field
            /// references resolve against the current table. An empty collection gives "".
            /// </summary>
            protected string DoHandleFieldInfo(TGQLFields AStatement, string ACurTableName, IGSPTable ACurTable,
                                               TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult;
                if (AStatement.Count == 0)
                {
                    leResult = "";
                }
                else
                {
                    leResult = GEPUtils.Indent(AIndentCount) +
                               string.Format("[{0}] = {1}", AStatement[0].FieldName,
                                             DoHandleExprStatement_ToBit(AStatement[0].ExprStatement, ACurTableName,
                                                                         ACurTable));
                    for (int i = 1; i <= AStatement.Count - 1; i++)
                    {
                        leResult = leResult
                                   + ',' + Environment.NewLine
                                       + GEPUtils.Indent(AIndentCount)
                                   +
                                   string.Format("[{0}] = {1}", AStatement[i].FieldName,
                                                 DoHandleExprStatement_ToBit(AStatement[i].ExprStatement, ACurTableName,
                                                                             ACurTable));
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Renders a list of expressions separated by a bare ','. INSERT ... VALUES uses this
            /// for its value list. Unlike DoHandleFieldInfo, it passes AMapInfos and AIndentCount
            /// to each expression. An empty collection gives "".
            /// </summary>
            protected string DoHandleFieldInfo_FieldExpr(TGQLExprStatements AStatement, string ACurTableName,
                                                         IGSPTable ACurTable, TGQLMapInfos AMapInfos = null,
                                                         int AIndentCount = 0)
            {
                string leResult;
                if (AStatement.Count == 0)
                {
                    leResult = "";
                }
                else
                {
                    leResult = DoHandleExprStatement_ToBit(AStatement[0], ACurTableName, ACurTable,
                                                           null, AMapInfos, AIndentCount);
                    for (int i = 1; i <= AStatement.Count - 1; i++)
                    {
                        leResult = leResult + ',' + DoHandleExprStatement_ToBit(AStatement[i], ACurTableName, ACurTable,
                                                                               null, AMapInfos, AIndentCount);
                    }
                }
                return leResult;
            }
            
            /// <summary>
            /// Renders a counting FOR loop as a WHILE loop. Loop variable i from 1 to 3 gives
            /// DECLARE i INT / SET i =1 / WHILE i &lt;=3 / BEGIN / body; / SET i= i + 1 / END. A
            /// downto loop uses "&gt;=" and decrements instead. The bounds are rendered with an
            /// empty table name. The "to" bound is written into the WHILE test, so SQL evaluates it
            /// again on every pass.
            /// </summary>
            protected string DoHandleForStatement(TGQLForStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult;
                string fromValue = DoHandleExprStatement_ToBit(AStatement.FromValue, "");
                string toValue = DoHandleExprStatement_ToBit(AStatement.ToValue, "");
                
                leResult = GEPUtils.Indent(AIndentCount) + string.Format("DECLARE {0} INT", AStatement.VarCode);
               // The loop variable is registered as an integer before the body is generated, so
               // expressions in the body can find it in Params.
               Params.Add(AStatement.VarCode, GEPDataType.dtInteger);

                leResult = leResult + Environment.NewLine
                        + GEPUtils.Indent(AIndentCount)
                           + string.Format("SET {0} ={1}", AStatement.VarCode, fromValue);
                if (!AStatement.IsDownto)
                {
                    leResult = leResult + Environment.NewLine
                        + GEPUtils.Indent(AIndentCount)
                               + string.Format("WHILE {0} <={1}", AStatement.VarCode, toValue);
                }
                else
                {
                    leResult = leResult + Environment.NewLine
                        + GEPUtils.Indent(AIndentCount)
                               + string.Format("WHILE {0} >= {1}", AStatement.VarCode, toValue);
                }
                // BEGIN and END are not indented, while the body and the step line are indented by
                // AIndentCount + 2.
                leResult = leResult + Environment.NewLine
                        + "BEGIN";
                leResult = leResult + Environment.NewLine
                    + DoGenerateSQL(AStatement.ExecuteStatements, AMapInfos, AIndentCount + 2);
                // This ';' closes the body's last statement so the step line that follows starts a
                // new statement.
                leResult = leResult + ';';
                if (!AStatement.IsDownto)
                {
                    leResult = leResult + Environment.NewLine
                        + GEPUtils.Indent(AIndentCount + 2)
                               + string.Format("SET {0}= {0} + 1", AStatement.VarCode);
                }
                else
                {
                    leResult = leResult + Environment.NewLine
                        + GEPUtils.Indent(AIndentCount + 2)
                               + string.Format("SET {0} = {0} - 1", AStatement.VarCode);
                }
                leResult = leResult + Environment.NewLine + "END";
                return leResult;
            }

            /// <summary>
            /// Builds the comma-separated SELECT list for a GetTable statement. New fields of kind
            /// fkNormalData are skipped. Wildcard names pass through unchanged. Other new fields
            /// appear only when they have an expression, written as "expr As name". Existing fields
            /// take the spelling found in the result table's schema in FBizModel. For example, an
            /// existing field name and a new field Total with expression Qty*Price give
            /// "Name,Qty*Price As Total" when the schema spells it "Name".
            /// </summary>
            private string BuildSelectFieldInfos(TGQLGetTableStatement AStatement)
            {
                string leResult = "";
                int liIndex;
                string lcFieldName, lcFieldName2;
                TGQLGetTableField leGetTableField;
                IGSPFieldSchema lcFieldSchema;
                List<string> lcTableName = new List<string>();
                bool lbFound;

                for (liIndex = 0; liIndex <= AStatement.Fields.Count - 1; liIndex++)
                {
                    leGetTableField = AStatement.Fields[liIndex];
                    if (leGetTableField.IsNewField && leGetTableField.FieldKind == TGSPFieldKind.fkNormalData)
                    {
                        continue;
                    }
                    // ExtractWildCard reports whether the field name is a wildcard item; such
                    // items are copied into the list verbatim.
                    lbFound = TransferUtils.ExtractWildCard(leGetTableField.FieldName, out lcFieldName, lcTableName);
                    if (lbFound)
                    {
                        leResult = leResult + ',' + leGetTableField.FieldName;
                        continue;
                    }
                    if (leGetTableField.IsNewField)
                    {
                        if(leGetTableField.Expression != "")
                            leResult = leResult + ',' + leGetTableField.Expression + " As " + leGetTableField.FieldName;
                        continue;
                    }
                    
                    lcFieldName2 = leGetTableField.FieldName;
                    // The result table is looked up in FBizModel by name. When the table or field
                    // is not found, the name is used as written in the statement.
                    IGSPTable lcTable = this.FBizModel.FindTable("", AStatement.ResultTableName);
                    if (lcTable != null)
                    {                        
                        lcFieldSchema = lcTable.TableSchema.FieldSchemas.Find(leGetTableField.FieldName);
                        if (lcFieldSchema != null)
                        {
                            lcFieldName2 = lcFieldSchema.FieldName;
                        }
                    }
                    if (leGetTableField.Expression == "")
                        leResult += ',' + lcFieldName2;
                    else
                        leResult = leResult + ',' + leGetTableField.Expression + " As " + lcFieldName2;
                }
                
                // Every item was prefixed with ',', so the first character is removed. If every
                // field was skipped, the result stays "".
                if (leResult.Length > 0)
                    leResult = leResult.Substring(1);
                return leResult;
            }
            
            /// <summary>
            /// Turns a GetTable statement into "SELECT &lt;fields&gt; FROM &lt;source&gt; AS _Table
            /// Into #&lt;result&gt;", with optional Where and Order By clauses. The text goes
            /// through GenerateSQL and is preceded by a "// GetTable" line. It returns "" when
            /// FTransGetTableStatement is off, when there is neither a source table nor a source
            /// select, or when no field is selectable. For example, source Orders, result Big and
            /// field Id give "SELECT Id FROM Orders AS _Table Into #Big".
            /// </summary>
            protected string DoHandleGetTableStatement(TGQLGetTableStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string result = "";
                var statement = AStatement;
                
                // 对于Show EmployeeInfo之类视图生成，什么字段都不生成
                if (!FTransGetTableStatement)
                    return result;
                
                // Both a FROM table name and a FROM select are missing, so there is nothing to
                // select from.
                if (string.IsNullOrEmpty(statement.FromTableName) && statement.FromSelect.Count == 0)
                {
                    return result;
                }
                
                // The trimmed list is used only to test for emptiness; an empty list would give
                // invalid "SELECT  FROM".
                var fieldNames = BuildSelectFieldInfos(statement).Trim();
                if (string.IsNullOrEmpty(fieldNames))
                    return result;

                string sql = "SELECT " + BuildSelectFieldInfos(statement) + " FROM ";
                if (!string.IsNullOrEmpty(statement.FromTableName))
                {
                    sql += statement.FromTableName;
                    sql += " AS _Table Into #" + statement.ResultTableName;
                }
                else if (statement.FromSelect.Count > 0)
                {
                    // A source select is rendered from its GQL text at AIndentCount, wrapped in
                    // parentheses and aliased _Table, matching the table form.
                    sql = string.Format("{0}({1}) AS {2}", sql, statement.FromSelect.GetGQLText(AIndentCount), "_Table");
                    sql += " Into #" + statement.ResultTableName;
                }
                else
                {
                    sql += statement.ResultTableName;
                    sql += " AS _Table Into #" + statement.ResultTableName;
                }
                // The Where clause is added only when its GQL text is non-empty; the Order By
                // clause is added only when it has items.
                if (!string.IsNullOrEmpty(statement.Where.GetGQLText(AIndentCount)))
                {
                    sql += " Where " + statement.Where.GetGQLText(AIndentCount);
                }
                if (statement.OrderBy.Count > 0)
                {
                    sql += " Order By " + statement.OrderBy.GetGQLText(AIndentCount);
                }
                result = GenerateSQL(sql, "");
                result = "// GetTable" + Environment.NewLine + result;
                return result;
            }

            /// <summary>
            /// Renders one branch of an IF chain. An empty condition yields just the body, which is
            /// the ELSE part. Body statements are generated at AIndentCount + 2 and joined by
            /// ";\r\n". A single statement whose text contains no ';' is emitted bare after the IF
            /// line. Anything else is wrapped in BEGIN/END. For example, condition c with one plain
            /// statement s gives "IF c\r\n s".
            /// </summary>
            protected string DoHandleIfThenBlock(TGQLIfThenBlock AStatement, string ACurTableName,
                                                 TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult;

                string lcCondition;
                if (string.IsNullOrEmpty(AStatement.Condition.Expression))
                {
                    lcCondition = "";
                }
                else
                {
                    lcCondition = DoHandleExprStatement_ToBool(AStatement.Condition, ACurTableName);
                }

                string lcExecutes;
                if (AStatement.ExecuteStatements.Count == 0)
                {
                    lcExecutes = "";
                }
                else
                {
                    lcExecutes = DoGenerateSQL(AStatement.ExecuteStatements[0], AMapInfos,
                                                    AIndentCount + 2);
                    for (int i = 1; i <= AStatement.ExecuteStatements.Count - 1; i++)
                    {
                        lcExecutes = lcExecutes + ";\r\n" + DoGenerateSQL(AStatement.ExecuteStatements[i], AMapInfos, AIndentCount + 2);
                    }
                }
                if (string.IsNullOrEmpty(lcCondition))
                {
                    // A single statement that itself contains ';', such as a FOR loop that expands
                    // to several statements, still needs BEGIN/END to stay inside the branch.
                    if (AStatement.ExecuteStatements.Count == 1 && lcExecutes.IndexOf(';') < 0)
                    {
                        leResult = lcExecutes;
                    }
                    else
                    {
                        leResult = GEPUtils.Indent(AIndentCount) + "BEGIN" + Environment.NewLine
                                   + lcExecutes + Environment.NewLine
                                   + GEPUtils.Indent(AIndentCount) + "END";
                    }
                }
                else
                {
                    if (AStatement.ExecuteStatements.Count == 1 && lcExecutes.IndexOf(';') < 0)
                    {
                        leResult = GEPUtils.Indent(AIndentCount) + "IF " + lcCondition + Environment.NewLine
                                   + lcExecutes;
                    }
                    else
                    {
                        leResult = GEPUtils.Indent(AIndentCount) + "IF " + lcCondition + Environment.NewLine
                                   + GEPUtils.Indent(AIndentCount) + "BEGIN" + Environment.NewLine + lcExecutes
                                   + Environment.NewLine
                                   + GEPUtils.Indent(AIndentCount) + "END";
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Chains the IF blocks. The first block is emitted as is. Middle blocks are trimmed
            /// and placed after "ELSE " on one line, forming "ELSE IF ...". The last block goes on
            /// the line after "ELSE". Three blocks (a, b, no condition) give IF a ... / ELSE IF b
            /// ... / ELSE followed by the final body. With two blocks, the second takes the
            /// last-block path. An empty statement gives "".
            /// </summary>
            protected string DoHandleIfThenStatement(TGQLIfThenStatement AStatement, string ACurTableName,
                                                                TGQLMapInfos AMapInfos ,int AIndentCount)
            {
                string leResult;
                if (AStatement.Count == 0)
                {
                    leResult = "";
                }
                else
                {
                    leResult = DoHandleIfThenBlock(AStatement[0], ACurTableName, AMapInfos,
                                                            AIndentCount);
                    for (int i = 1; i <= AStatement.Count - 1; i++)
                    {
                        string lcStatement = DoHandleIfThenBlock(AStatement[i], ACurTableName,
                                                            AMapInfos, AIndentCount);
                        if (i == (AStatement.Count -1))
                        {
                            leResult += Environment.NewLine + GEPUtils.Indent(AIndentCount) + "ELSE\r\n"
                                        + lcStatement;
                        }
                        else
                        {
                            leResult = leResult + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "ELSE " +  lcStatement.Trim();
                        }
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Emits a CREATE INDEX statement for each field marked IndexField that is not the
            /// primary key, separated by ";" and a blank line. Field Code in Items, marked unique
            /// and descending, gives "CREATE UNIQUE INDEX IDX_Items_Code ON [Items]([Code] DESC)".
            /// If no field qualifies, the result is "".
            /// </summary>
            protected string DoHandleIndexDefs(string ATableName, TGQLFieldDefs AFieldDefs, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult = "";
                for (int i = 0; i <= AFieldDefs.Count - 1; i++)
                {
                    if (!AFieldDefs[i].PrimaryKey && AFieldDefs[i].IndexField)
                    {
                        string lcResult = GEPUtils.Indent(AIndentCount) + "CREATE";
                        if (AFieldDefs[i].Unique)
                        {
                            lcResult += " UNIQUE";
                        }
                        if (AFieldDefs[i].Clustered)
                        {
                            lcResult += " CLUSTERED";
                        }
                        if (AFieldDefs[i].IndexDesc)
                        {
                            lcResult +=
                                string.Format(" INDEX IDX_{0}_{1} ON {2}({3} DESC)", ATableName, AFieldDefs[i].FieldName,
                                              TransferUtils.Bracket(ATableName),
                                              TransferUtils.Bracket(AFieldDefs[i].FieldName));
                        }
                        else
                        {
                            lcResult +=
                                string.Format(" INDEX IDX_{0}_{1} ON {2}({3})", ATableName, AFieldDefs[i].FieldName,
                                              TransferUtils.Bracket(ATableName),
                                              TransferUtils.Bracket(AFieldDefs[i].FieldName));
                        }
                        if (string.IsNullOrEmpty(leResult))
                        {
                            leResult = lcResult;
                        }
                        else
                        {
                            leResult = leResult + ';' + "\r\n\r\n" + lcResult;
                        }
                    }
                }
                return leResult;
            }

            /// <summary>
            /// Brackets each name and joins them with ", ". Substring(2) drops the leading ", ", so
            /// names a and b give "[a], [b]". An empty collection returns "" before the Substring
            /// call is reached.
            /// </summary>
            private string GetFieldNames(TGQLStrings AFieldNames)
            {
                string leResult = "";
                if (AFieldNames.Count == 0)
                {
                    return leResult;
                }
                for (int i = 0; i <= AFieldNames.Count - 1; i++)
                {
                    leResult = leResult + ", " + TransferUtils.Bracket(AFieldNames[i]);
                }
                return leResult.Substring(2);
            }

            /// <summary>
            /// Builds one of four INSERT forms, depending on whether a source select exists and
            /// whether field names are listed. Values with no names give "INSERT INTO
            /// [T]\r\nVALUES(v1,v2)". Listed names add an indented "([a], [b])" line before VALUES
            /// or before the select. The select is rendered through DoHandleSelectStatement at
            /// AIndentCount + 2.
            /// </summary>
            protected string DoHandleInsertStatement(TGQLInsertStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult;
                if (AStatement.Select.Count == 0)
                {
                    if (AStatement.FieldNames.Count == 0)
                    {
                        string lcTableName = TransferUtils.Bracket(AStatement.TableName);
                        string lcFieldNames = DoHandleFieldInfo_FieldExpr(AStatement.FieldValues, TransferUtils.Bracket(AStatement.TableName), null);
                        leResult = string.Format(GEPUtils.Indent(AIndentCount) + "INSERT INTO {0}\r\n" + GEPUtils.Indent(AIndentCount) + "VALUES({1})", lcTableName,
                                                 lcFieldNames);
                    }
                    else
                    {
                        leResult = string.Format(GEPUtils.Indent(AIndentCount) + "INSERT INTO {0}\r\n" + GEPUtils.Indent(AIndentCount + 2) + "({1})\r\n" + GEPUtils.Indent(AIndentCount) + "VALUES({2})", TransferUtils.Bracket(AStatement.TableName),
                                                 GetFieldNames(AStatement.FieldNames),
                                                 DoHandleFieldInfo_FieldExpr(AStatement.FieldValues,
                                                                             AStatement.TableName, null));
                    }
                }
                else
                {
                    if (AStatement.FieldNames.Count == 0)
                    {
                        leResult = string.Format(GEPUtils.Indent(AIndentCount) + "INSERT INTO {0}\r\n{1}", TransferUtils.Bracket(AStatement.TableName),
                                                 DoHandleSelectStatement(AStatement.Select, AMapInfos,
                                                                                        AIndentCount + 2));
                    }
                    else
                    {
                        leResult = string.Format(
                            GEPUtils.Indent(AIndentCount) + "INSERT INTO {0}\r\n" + GEPUtils.Indent(AIndentCount + 2) + "({1})\r\n{2}",
                            TransferUtils.Bracket(AStatement.TableName), GetFieldNames(AStatement.FieldNames),
                            DoHandleSelectStatement(AStatement.Select,AMapInfos, 
                                                                   AIndentCount + 2));
                    }
                }
                return leResult;
            }

            /// <summary>
            /// The FROM table is added to the relation map only when it has an alias; an unaliased
            /// FROM table is not registered here.
            /// </summary>
            private void InitTableRelationMap(string AFromTableName, string AFromAliasName, IGSPTable AFromTable,
                                              GQLTableRelationMap ATableRelationMap)
            {
                if (!string.IsNullOrEmpty(AFromAliasName))
                {
                    ATableRelationMap.Add(AFromTableName, AFromAliasName, AFromTable);
                }
            }

            /// <summary>
            /// Produces the text of one join up to and including " ON " in AJoin, and the raw join
            /// condition text in AExpr. AExpr is not rendered here; DoHandleJoinInfo stores both in
            /// the compile infos. The source is a plain table, a function table or a subquery;
            /// anything else raises GQLTransferException. The join is also recorded in
            /// ATableRelationMap under its alias. For example, a left join of Items as i on a
            /// condition gives "LEFT JOIN [Items] AS [i] ON " together with the condition text.
            /// </summary>
            private void DoHandleJoinInfoItem(TGQLSelectJoin AJoinInfo, out string AJoin, out string AExpr,
                                              GQLTableRelationMap ATableRelationMap,
                                              TGQLMapInfos AMapInfos, int AIndentCount)
            {
                IGSPTable leSourceTable;
                bool lbFunCall;
                string lcFuncName = string.Empty;
                leSourceTable = null;
                AJoin = "";
                AExpr = "";
                lbFunCall = false;
                IGSPTable lcReturnTable = null;
                // Join types without their own case, including an unset one, fall back to a bare
                // "JOIN ".
                switch (AJoinInfo.JoinType)
                {
                    case TGQLSelectJoinType.sjtInner:
                        AJoin = "INNER JOIN ";
                        break;
                    case TGQLSelectJoinType.sjtLeft:
                        AJoin = "LEFT JOIN ";
                        break;
                    case TGQLSelectJoinType.sjtRight:
                        AJoin = "RIGHT JOIN ";
                        break;
                    case TGQLSelectJoinType.sjtFull:
                        AJoin = "FULL JOIN ";
                        break;
                    case TGQLSelectJoinType.sjtCross:
                        AJoin = "CROSS JOIN ";
                        break;
                    default:
                        AJoin = "JOIN ";
                        break;
                }
                if (!string.IsNullOrEmpty(AJoinInfo.TableName))
                {
                    // ExtractFuncTable decides whether the name is a function call; if it is, it
                    // also supplies the function name and the table it returns, which are used for
                    // the relation map below.
                    lbFunCall = ExtractFuncTable(AJoinInfo.TableName, out lcFuncName, out lcReturnTable);
                    if (lbFunCall)
                    {
                        // The function-table text is passed to GQLExprParser.Execute together with
                        // this join and AMapInfos; the join text itself still uses the name as
                        // written, bracketed.
                        GQLExprParser.Execute(AJoinInfo.TableName, GQLReturnType.rtAny, "", "", this.FBizModel, ModelScriptsCenter,null, null, 
                            this.Params, this.TempTables, null, 
                            true, true, AJoinInfo, AMapInfos, this.FSimplifyExpr, OnAnalyzeVarCode);
                        AJoin += TransferUtils.Bracket(AJoinInfo.TableName);
                    }
                    else
                    {
                        AJoin = AJoin + TransferUtils.Bracket(AJoinInfo.TableName);
                    }
                }
                else if (AJoinInfo.Select.Count > 0)
                {
                    // A subquery is rendered at AIndentCount + 2 inside parentheses, and
                    // leSourceTable receives its result table. That table is registered under the
                    // join alias through DoAddTempTable.
                    AJoin = AJoin + '(' + Environment.NewLine +
                            DoHandleSelectStatement(AJoinInfo.Select, null, out leSourceTable, false, "", 
                            AMapInfos, AIndentCount + 2) + ')';
                    DoAddTempTable(AJoinInfo.AliasName, leSourceTable, true);
                }
                else
                {
                    throw new GQLTransferException();
                }
                // Subqueries and function tables must have an alias, otherwise
                // GQLTransferException is thrown with error code 1. A plain table is mapped under
                // its alias, or under its own name when it has none, with no table object.
                if (AJoinInfo.Select.Count > 0)
                {
                    if (string.IsNullOrEmpty(AJoinInfo.AliasName))
                    {
                        throw new GQLTransferException("JOIN子查询，必须有As子句", 1);
                    }
                    ATableRelationMap.Add("", AJoinInfo.AliasName, leSourceTable);
                }
                else
                {
                    if (lbFunCall)
                    {
                        if (string.IsNullOrEmpty(AJoinInfo.AliasName))
                        {
                            throw new GQLTransferException("JOIN函数表，必须有As子句", 1);
                        }
                        ATableRelationMap.Add(lcFuncName, AJoinInfo.AliasName, lcReturnTable);
                    }
                    else if (!string.IsNullOrEmpty(AJoinInfo.TableName))
                    {
                        if (!string.IsNullOrEmpty(AJoinInfo.AliasName))
                        {
                            ATableRelationMap.Add(AJoinInfo.TableName, AJoinInfo.AliasName, null);
                        }
                        else
                        {
                            ATableRelationMap.Add(AJoinInfo.TableName, AJoinInfo.TableName, null);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(AJoinInfo.AliasName))
                {
                    AJoin = AJoin + " AS " + TransferUtils.Bracket(AJoinInfo.AliasName);
                }
                // ON is added only when a condition exists, so a CROSS JOIN without a condition
                // ends after the table or alias.
                if (!string.IsNullOrEmpty(AJoinInfo.Condition.Expression))
                {
                    AJoin = AJoin + " ON ";
                    AExpr = AJoinInfo.Condition.Expression;
                }
            }

            /// <summary>
            /// Compiles all joins of one FROM clause into AJoinCompileInfos in their original
            /// order. With no joins it returns at once, and the FROM table is not mapped either.
            /// Otherwise the FROM alias is mapped first, then each join is mapped as it is
            /// processed.
            /// </summary>
            private void DoHandleJoinInfo(string AFromTableName, string AFromAliasName, IGSPTable AFromTable,
                                          TGQLSelectJoins AJoinInfos,
                                          GQLJoinCompileInfos AJoinCompileInfos, GQLTableRelationMap ATableRelationMap,
                                          TGQLMapInfos AMapInfos, int AIndentCount)
            {
                int i;
                string lcJoin, lcExpr;
                if (AJoinInfos.Count == 0)
                {
                    return;
                }
                InitTableRelationMap(AFromTableName, AFromAliasName, AFromTable, ATableRelationMap);
                DoHandleJoinInfoItem(AJoinInfos[0], out lcJoin, out lcExpr, ATableRelationMap,
                                     AMapInfos, AIndentCount);
                // The first join is only indented, while later joins start with a newline.
                // Concatenating the stored texts in order therefore gives one join per line.
                lcJoin = GEPUtils.Indent(AIndentCount) + lcJoin;
                AJoinCompileInfos.Add(AJoinInfos[0], lcJoin, lcExpr);
                for (i = 1; i <= AJoinInfos.Count - 1; i++)
                {
                    DoHandleJoinInfoItem(AJoinInfos[i], out lcJoin, out lcExpr, ATableRelationMap,
                                         AMapInfos, AIndentCount);
                    lcJoin = Environment.NewLine + GEPUtils.Indent(AIndentCount) + lcJoin;
                    AJoinCompileInfos.Add(AJoinInfos[i], lcJoin, lcExpr);
                }
            }

            /// <summary>
            /// Writes the comment text after "-- " at the current indent, so it runs to the end of
            /// the line.
            /// </summary>
            protected string DoHandleLineComment(TGQLLineCommentStatement AStatement,
                                                          TGQLMapInfos AMapInfos, int AIndentCount)
            {
                return GEPUtils.Indent(AIndentCount) + "-- " + AStatement.Comment;
            }

            protected string DoHandleOpenCursorStatement(TGQLOpenCursorStatement AStatement,
                                                         TGQLMapInfos AMapInfos, int AIndentCount)
            {
                return string.Format(GEPUtils.Indent(AIndentCount) + "OPEN {0}", AStatement.CursorName);
            }

            /// <summary>
            /// Renders a procedure parameter list, one "name &lt;type&gt;" per line, with " OUT"
            /// for output parameters and a ',' after every item but the last. The text starts with
            /// a newline before the first parameter. Two parameters a and b, where b is an output
            /// parameter, give "\r\na &lt;type&gt;,\r\nb &lt;type&gt; OUT". An empty list gives "".
            /// </summary>
            protected string DoHandleParams(TGQLFuncParams AParams, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult = "";
                if (AParams.Count == 0)
                {
                    return leResult;
                }
                for (int i = 0; i <= AParams.Count - 1; i++)
                {
                    leResult = leResult + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
                               string.Format("{0} {1}{2}", AParams[i].VarCode,
                                             GenBasicDataTypeSQL(AParams[i].DataType, AParams[i].DataTypeExtInfo),
                                             (AParams[i].Output ? " OUT" : ""));
                    if (i < AParams.Count - 1)
                    {
                        leResult += ',';
                    }
                    // Each parameter is registered in Params with its GQL type converted to a
                    // GEPDataType, so later expressions can resolve it.
                    GEPDataType dataType = (GEPDataType)GQLParserUtils.GQLDataTypeToGEPDataType(AParams[i].DataType);
                    Params.Add(AParams[i].VarCode, dataType);
                }
                return leResult;
            }

            protected string DoHandleRaiseStatement(TGQLRaiseStatement AStatement,
                                                             TGQLMapInfos AMapInfos, int AIndentCount)
            {
                return null;
            }

            protected string DoHandleRangeComment(TGQLRangeCommentStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult = GEPUtils.Indent(AIndentCount) + "/*";
                if (AStatement._comments.Count > 0)
                {
                    leResult += AStatement._comments[0];
                    for (int i = 1; i <= AStatement._comments.Count - 1; i++)
                    {
                        leResult = leResult + Environment.NewLine + GEPUtils.Indent(AIndentCount) + AStatement._comments[i];
                    }
                }
                return leResult + "*/";
            }

            /// <summary>
            /// Renames a column with SP_RENAME, for example "SP_RENAME 'Orders.Qty', 'Quantity'".
            /// The next line holds whatever DoRenameFieldConstraint produces, with the table name
            /// passed as both of its table arguments.
            /// </summary>
            protected string DoHandleRenameFieldStatement(TGQLRenameFieldStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
            {
                string leResult = string.Format("SP_RENAME '{0}.{1}', '{2}'", AStatement.TableName,
                                                AStatement.SourceFieldName, AStatement.TargetFieldName);
                return leResult + Environment.NewLine + DoRenameFieldConstraint(AStatement.TableName, AStatement.TableName, AStatement.SourceFieldName, AStatement.TargetFieldName, AIndentCount);
            }

            #endregion
        }
    }
