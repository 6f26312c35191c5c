/*
 * Builds the SQL SELECT text for a compiled GQL query inside the transfer class.
 * DoGenerateSelectSQL first uses BuildRefMasterFieldInfos to gather the master-table field
 * references reported by the parsers of the where, having, select, assignment, join, group by and
 * order by parts. It hands these to DoGenerateJoinSQL, which writes join text and fills a local
 * table relation map. That map, extended by the caller's join map, is then passed to every
 * clause's Translate call. The Translate* helpers and GetSelectFieldsWithAs all take their column
 * prefix from GetTransResultTableName, while dialect hooks decide where the row limit goes and how
 * a temporary table is created.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;


namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer {

    public abstract partial class BaseGQLTransfer: IGQLTransfer, IDisposable {

        /// <summary>
        /// Merges the plain and the parameter master-reference lists of each parser that is
        /// present, in a fixed order: where, having, each select field, each assignment, each join,
        /// each group-by item and each order-by item. Null collections and items without a parser
        /// are skipped, so with nothing found the result is an empty list rather than null. How
        /// duplicates are handled is left to TransferUtils.MergeRefMasterFieldInfos.
        /// </summary>
        private List<GQLMasterRefParserInfo> BuildRefMasterFieldInfos(GQLExprCompileInfo AWhereInfo, GQLExprCompileInfo AHavingInfo, GQLSelectFieldInfos ASelectFieldInfos,
            GQLAssignVarCompileInfos AAssignVarInfosEx, GQLJoinCompileInfos AJoinCompileInfos, GQLExprCompileInfos AGroupByInfos, GQLOrderByCompileInfos AOrderByInfos) {
            List<GQLMasterRefParserInfo> ARes = new List<GQLMasterRefParserInfo>();

            if (AWhereInfo != null && AWhereInfo.Parser != null) {
                ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AWhereInfo.Parser.RefMasterFieldInfos);
                ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AWhereInfo.Parser.ParamRefMasterFieldInfos);
            }

            if (AHavingInfo != null && AHavingInfo.Parser != null) {
                ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AHavingInfo.Parser.RefMasterFieldInfos);
                ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AHavingInfo.Parser.ParamRefMasterFieldInfos);
            }

            if (ASelectFieldInfos != null) {
                for (int i = 0; i <= ASelectFieldInfos.Count - 1; i++) {
                    if (ASelectFieldInfos[i].Parser != null) {
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, ASelectFieldInfos[i].Parser.RefMasterFieldInfos);
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, ASelectFieldInfos[i].Parser.ParamRefMasterFieldInfos);
                    }
                }
            }

            if (AAssignVarInfosEx != null) {
                for (int i = 0; i <= AAssignVarInfosEx.Count - 1; i++) {
                    if (AAssignVarInfosEx[i].Parser != null) {
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AAssignVarInfosEx[i].Parser.RefMasterFieldInfos);
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AAssignVarInfosEx[i].Parser.ParamRefMasterFieldInfos);
                    }
                }

            }

            if (AJoinCompileInfos != null) {
                for (int i = 0; i <= AJoinCompileInfos.Count - 1; i++) {
                    if (AJoinCompileInfos[i].Parser != null) {
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AJoinCompileInfos[i].Parser.RefMasterFieldInfos);
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AJoinCompileInfos[i].Parser.ParamRefMasterFieldInfos);
                    }
                }
            }

            if (AGroupByInfos != null) {
                for (int i = 0; i <= AGroupByInfos.Count - 1; i++) {
                    if (AGroupByInfos[i].Parser != null) {
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AGroupByInfos[i].Parser.RefMasterFieldInfos);
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AGroupByInfos[i].Parser.ParamRefMasterFieldInfos);
                    }
                }
            }

            if (AOrderByInfos != null) {
                for (int i = 0; i <= AOrderByInfos.Count - 1; i++) {
                    if (AOrderByInfos[i].Parser != null) {
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AOrderByInfos[i].Parser.RefMasterFieldInfos);
                        ARes = TransferUtils.MergeRefMasterFieldInfos(ARes, AOrderByInfos[i].Parser.ParamRefMasterFieldInfos);
                    }
                }
            }

            return ARes;
        }

        /// <summary>
        /// Picks the prefix for unqualified columns: the alias if one is set, otherwise the table
        /// name unless the source is a function result, otherwise empty. Example: no alias and
        /// table "Orders" give "Orders"; no alias on a function result gives "".
        /// </summary>
        private string GetTransResultTableName(string AFromAliasName, bool AIsFuncResultTable, string AFromTableName) {
            string result;
            if (!string.IsNullOrEmpty(AFromAliasName)) {
                result = AFromAliasName;
            } else if (!AIsFuncResultTable) {
                result = AFromTableName;
            } else {
                result = "";
            }

            // Example: with no alias, not a function result and table "@Tmp", the first step
            // yields "@Tmp", and this check then clears it to "".
            if (!string.IsNullOrEmpty(result) && result[0] == '@') {
                result = ""; //临时表的时候，字段不加前缀
            }

            return result;
        }

        /// <summary>
        /// Produces the column list that follows SELECT. When assignment infos are given, they are
        /// translated and their text is used alone, so ASelectFieldInfos is not read in that case.
        /// Otherwise ASelectFieldInfos is read directly and must be non-null, and an empty list
        /// gives an empty string.
        /// </summary>
        private string GetSelectFieldsWithAs(GQLTableRelationMap ATableHash, bool AHasJoin, GQLAssignVarCompileInfos AAssignVarInfosEx, string AFromAliasName,
            bool AIsFuncResultTable, string AFromTableName, GQLSelectFieldInfos ASelectFieldInfos) {
            string result = "";
            if (AAssignVarInfosEx != null) {
                //存在赋值语句
                AAssignVarInfosEx.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), false);
                result = AAssignVarInfosEx.TransExpr;
            } else {
                if (ASelectFieldInfos.Count == 0) {
                    return result; //没有字段
                }

                string ATransResultTableName = GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName);
                // Every field is translated before any text is built, because the branches below
                // read each field's TransExpr after its Translate has run.
                for (int i = 0; i <= ASelectFieldInfos.Count - 1; i++) {
                    ASelectFieldInfos[i].Translate(ATableHash, ATransResultTableName);
                }

                // Each branch prepends ", " to the running text, and the first separator is cut
                // off after the loop. The branches are tried in order: wildcard, parsed expression
                // without a name (emitted as is), parsed expression with a name (emitted with AS),
                // field with its own table, field under the result-table prefix, then a bare name.
                for (int i = 0; i <= ASelectFieldInfos.Count - 1; i++) {
                    if (ASelectFieldInfos[i].IsWildCard) {
                        //通配符
                        if (!string.IsNullOrEmpty(ASelectFieldInfos[i].TableName) || ATransResultTableName == "") {
                            result = string.Format("{0}, {1}", result, TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                        } else {
                            result = string.Format("{0}, {1}.{2}", result, TransferUtils.Bracket(ATransResultTableName),
                                TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                        }
                    } else if (ASelectFieldInfos[i].Parser != null && ASelectFieldInfos[i].FieldName == "") {
                        // 函数
                        result = string.Format("{0}, {1}", result, ASelectFieldInfos[i].TransExpr);
                    } else if (ASelectFieldInfos[i].Parser != null) {
                        //表达式，带别名
                        result = string.Format("{0}, {1} AS {2}", result, ASelectFieldInfos[i].TransExpr, TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                    } else if (!string.IsNullOrEmpty(ASelectFieldInfos[i].TableName)) {
                        //明细表：明细表可以访问所有父表字段，所以无论有无join都不能省略表名
                        result = string.Format("{0}, {1}.{2}", result, TransferUtils.Bracket(ASelectFieldInfos[i].TableName),
                            TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                    } else if (!string.IsNullOrEmpty(ATransResultTableName)) {
                        result = string.Format("{0}, {1}.{2}", result, TransferUtils.Bracket(ATransResultTableName),
                            TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                    } else {
                        //无表名时省略表名
                        result = string.Format("{0}, {1}", result, TransferUtils.Bracket(ASelectFieldInfos[i].FieldName));
                    }//end if
                }//end for
                // Example: two plain fields a and b under prefix T build ", T.a, T.b", with each
                // name wrapped by Bracket; dropping the first two characters leaves "T.a, T.b".
                result = result.Substring(2);
            }//end if
            return result;
        }

        /// <summary>
        /// Translates the explicit joins against the given map with the same prefix rule as the
        /// select list; TransExpr is read only after Translate has run, and the same order holds in
        /// the helpers below.
        /// </summary>
        private string TranslateJoin(string AFromAliasName, bool AIsFuncResultTable, string AFromTableName, GQLJoinCompileInfos AJoinCompileInfos, GQLTableRelationMap ATableHash) {
            AJoinCompileInfos.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), false);
            return AJoinCompileInfos.TransExpr;
        }

        private string TranslateWhere(GQLExprCompileInfo AWhereInfo, string AFromAliasName, bool AIsFuncResultTable, string AFromTableName, GQLTableRelationMap ATableHash) {
            // The where and having helpers, like the join helper, pass false as the last Translate
            // argument.
            AWhereInfo.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), false);
            return AWhereInfo.TransExpr;
        }

        private string TranslateHaving(GQLExprCompileInfo AHavingInfo, string AFromAliasName, bool AIsFuncResultTable, string AFromTableName, GQLTableRelationMap ATableHash) {
            AHavingInfo.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), false);
            return AHavingInfo.TransExpr;
        }

        private string TranslateGroupBy(GQLExprCompileInfos AGroupByInfos, string AFromAliasName, bool AIsFuncResultTable, string AFromTableName,
            GQLTableRelationMap ATableHash) {
            // Group by and order by pass true as the last Translate argument, where join, where
            // and having pass false.
            AGroupByInfos.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), true);
            return AGroupByInfos.TransExpr;
        }

        private string TranslateOrderBy(GQLOrderByCompileInfos AOrderByInfos, string AFromAliasName, bool AIsFuncResultTable, string AFromTableName,
            GQLTableRelationMap ATableHash) {
            AOrderByInfos.Translate(ATableHash, GetTransResultTableName(AFromAliasName, AIsFuncResultTable, AFromTableName), true);
            return AOrderByInfos.TransExpr;
        }

        /// <summary>
        /// Assembles the full statement in this order: SELECT, optional DISTINCT, head limit,
        /// columns and optional INTO, then FROM table or subquery with an optional alias.
        /// Master-reference join text, explicit joins, WHERE, GROUP BY, HAVING, ORDER BY and a tail
        /// limit follow. The result can be wrapped for a temporary table and preceded by a drop.
        /// AHasJoinStatement reports only whether master-reference join text was produced, not
        /// whether explicit joins exist.
        /// </summary>
        private string DoGenerateSelectSQL(bool ADistinct, string ATop, string AFromTableName,
            string AFromAliasName, IGSPTable AFromTable, bool AIsFuncResultTable, string AFromSelect, GQLTableRelationMap AJoinTableMap,
            GQLJoinCompileInfos AJoinCompileInfos, GQLExprCompileInfo AWhereInfo, GQLExprCompileInfo AHavingInfo, IGSPModel ABizModel, GQLSelectFieldInfos ASelectFieldInfos,
            GQLAssignVarCompileInfos AAssignVarInfosEx, string ATempTableName, GQLExprCompileInfos AGroupByInfos, GQLOrderByCompileInfos AOrderByInfos, TGQLMapInfos AMapInfos,
            int AIndentCount, out bool AHasJoinStatement) {

            GQLMasterRefCompileInfos AMasterRefInfos = new GQLMasterRefCompileInfos();
            string SelectFieldsWithSpliter;
            string JoinSQL;

            // ALocalMap starts empty and is filled by DoGenerateJoinSQL; every later Translate
            // call uses it, so it must be built before the select list and the clauses are
            // translated.
            GQLTableRelationMap ALocalMap = new GQLTableRelationMap();
            try {

                //这里需要考虑明细表引用主表的情况
                List<GQLMasterRefParserInfo> ARefMasterFieldInfos = BuildRefMasterFieldInfos(AWhereInfo, AHavingInfo, ASelectFieldInfos,
                                                                                             AAssignVarInfosEx, AJoinCompileInfos, AGroupByInfos, AOrderByInfos);

                // The join text for master references is indented two steps more than the SELECT
                // line itself.
                JoinSQL = DoGenerateJoinSQL(AFromTableName, AFromAliasName, ARefMasterFieldInfos, ALocalMap, AIndentCount + 2);
                // The caller's join map is added after the master-reference entries, giving the
                // single map used by all translations below.
                ALocalMap.Append(AJoinTableMap);

                SelectFieldsWithSpliter = GetSelectFieldsWithAs(ALocalMap, ARefMasterFieldInfos != null || !string.IsNullOrEmpty(JoinSQL), AAssignVarInfosEx, AFromAliasName,
                    AIsFuncResultTable, AFromTableName, ASelectFieldInfos);

                StringBuilder AResult = new StringBuilder();
                AResult.Append(GEPUtils.Indent(AIndentCount)).Append("SELECT");

                if (ADistinct) {
                    AResult.Append(" ").Append("DISTINCT");
                }

                // GetTopTokenPos decides where the limit goes: right after SELECT for the head
                // position, inside the WHERE block for the where position, and after the whole
                // statement for the tail position. Only the matching branch emits it.
                if (!string.IsNullOrEmpty(ATop) && (GetTopTokenPos() == GQLTopTokenPos.ttpHead)) {
                    AResult.Append(" ").Append(GetTopToken(ATop));
                }

                AResult.Append(" ").Append(SelectFieldsWithSpliter);

                // 生成临时表
                if (!string.IsNullOrEmpty(ATempTableName) && (this.GetTempTableCreateType() == TGQLTempTableCreateType.ttctCreateDirect)) {
                    // In the direct-create dialect, the temporary table is named with INTO right
                    // after the column list.
                    AResult.AppendLine(GEPUtils.Indent(AIndentCount)).Append("INTO ").Append(ATempTableName);
                }

                // A subquery source takes precedence over a table name; with neither set, no FROM
                // is written at all.
                if (!string.IsNullOrEmpty(AFromSelect)) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("FROM (").AppendLine(AFromSelect).AppendLine()
                        .Append(GEPUtils.Indent(AIndentCount)).Append(")");
                } else if (!string.IsNullOrEmpty(AFromTableName)) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("FROM ").Append(TransferUtils.Bracket(AFromTableName));
                }

                // The alias is written after either kind of FROM, but only when it differs from
                // the table name; for example, table Orders aliased Orders writes no AS.
                if (!string.IsNullOrEmpty(AFromAliasName) && AFromAliasName != AFromTableName) {
                    AResult.Append(" AS ").Append(AFromAliasName);
                }

                AHasJoinStatement = !string.IsNullOrEmpty(JoinSQL);
                if (AHasJoinStatement) {
                    AResult.AppendLine();
                    AResult.Append(JoinSQL);
                }

                // Explicit joins come after the generated master-reference joins and are
                // translated against ALocalMap, so their prefixes follow the same rule as the
                // select list.
                if (AJoinCompileInfos != null && AJoinCompileInfos.Count > 0) {
                    AResult.AppendLine().Append(TranslateJoin(AFromAliasName, AIsFuncResultTable, AFromTableName, AJoinCompileInfos, ALocalMap));
                }

                if (AWhereInfo != null) {
                    // In the where-position dialect the row limit is appended to the WHERE
                    // condition with "and". Without a where clause the limit alone forms the
                    // WHERE condition.
                    if (!string.IsNullOrEmpty(ATop) && (this.GetTopTokenPos() == GQLTopTokenPos.ttpWhere)) {
                        AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("WHERE ")
                            .Append(TranslateWhere(AWhereInfo, AFromAliasName, AIsFuncResultTable, AFromTableName, ALocalMap)).Append(" and ").Append(GetTopToken(ATop));
                    } else {
                        AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("WHERE ")
                            .Append(TranslateWhere(AWhereInfo, AFromAliasName, AIsFuncResultTable, AFromTableName, ALocalMap));
                    }
                } else if (!string.IsNullOrEmpty(ATop) && (this.GetTopTokenPos() == GQLTopTokenPos.ttpWhere)) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("WHERE ").Append(GetTopToken(ATop));
                }

                // GROUP BY and ORDER BY are written only for non-empty lists, while HAVING below
                // is written whenever its info is non-null.
                if (AGroupByInfos != null && AGroupByInfos.Count > 0) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("GROUP BY ")
                        .Append(TranslateGroupBy(AGroupByInfos, AFromAliasName, AIsFuncResultTable, AFromTableName, ALocalMap));
                }

                if (AHavingInfo != null) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("HAVING ")
                        .Append(TranslateHaving(AHavingInfo, AFromAliasName, AIsFuncResultTable, AFromTableName, ALocalMap));
                }

                if (AOrderByInfos != null && AOrderByInfos.Count > 0) {
                    AResult.AppendLine().Append(GEPUtils.Indent(AIndentCount)).Append("ORDER BY ")
                        .Append(TranslateOrderBy(AOrderByInfos, AFromAliasName, AIsFuncResultTable, AFromTableName, ALocalMap));
                }

                // A tail-position limit is appended after the last clause, on the same line.
                if (!string.IsNullOrEmpty(ATop) && (GetTopTokenPos() == GQLTopTokenPos.ttpTail)) {
                    AResult.Append(" ").Append(GetTopToken(ATop));
                }

                string Result = AResult.ToString();
                // 生成临时表
                if (!string.IsNullOrEmpty(ATempTableName) && (GetTempTableCreateType() == TGQLTempTableCreateType.ttctCreateAs)) {
                    // In the create-as dialect the whole SELECT is wrapped; for example, temp
                    // table T and query Q give "CREATE TEMPORARY TABLE T AS Q".
                    Result = string.Format("CREATE TEMPORARY TABLE {0} AS {1}", ATempTableName, Result);
                }

                AResult = new StringBuilder();
                // Whenever a temp table name is given, in either creation dialect, a drop
                // statement for it comes first on its own line, ended with ";", followed by the
                // statement.
                if (!string.IsNullOrEmpty(ATempTableName)) {
                    //这句话换成AIndentCount，不再分行,为了方便生成临时表时，在创建表之前检查表是否已经创建。
                    AResult.Append(GEPUtils.Indent(AIndentCount)).Append(GenerateDropTableSQL(ATempTableName, 0)).Append(";").AppendLine();
                    AResult.AppendLine(Result);
                    Result = AResult.ToString();
                }

                return Result;
            } catch {
                throw new GQLTransferException();
            }
        }

        
    }
}
