/*
 * Translates parsed GQL statements (table rename, rollback, select, try/catch, update, use, while)
 * into T-SQL text, one handler per statement kind, each taking the caller's indent width. Select
 * blocks resolve their source as a nested select, a model table, a temp, view or function table,
 * or a table-valued function call. They collect alias mappings in a GQLTableRelationMap, compile
 * joins, and pass everything to the select generators. Updates compile the WHERE clause and the
 * assignments first, then choose between a plain UPDATE and an UPDATE ... FROM with generated
 * joins. Table lookups share the FBizModel, TempTables and FuncTables fields and the
 * ModelScriptsCenter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Fixed;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.GEP.Core;


namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
	public abstract partial class BaseGQLTransfer : IGQLTransfer, IDisposable
	{
		/// <summary>
		/// Emits the constraint and index renames for every field of the source table, then the
		/// SP_RENAME of the table itself. Each field is passed with the same name on both sides.
		/// The target table name must therefore also resolve in FBizModel, or
		/// DoRenameFieldConstraint throws.
		/// </summary>
		protected string DoHandleRenameTableStatement(TGQLRenameTableStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			string Result;
			IGSPTable LTable;
			int I;
			string LSQL;
			LSQL = String.Format("SP_RENAME '{0}', '{1}'", AStatement.SourceTableName, AStatement.TargetTableName);
			// Only model tables can be renamed; temp and function tables are not searched here.
			LTable = FBizModel.FindTable("", AStatement.SourceTableName);
			if (LTable == null)
				throw new GQLException.GQLTransferException(String.Format("表名{0}非法", AStatement.SourceTableName), 1);
			Result = "";
			// Each call returns zero or more lines, and every line starts with a newline.
			for (I = 0; I <= LTable.TableSchema.FieldSchemas.Count - 1; I++)
				Result = Result + DoRenameFieldConstraint(AStatement.SourceTableName, AStatement.TargetTableName, LTable.TableSchema.FieldSchemas[I].FieldName, LTable.TableSchema.FieldSchemas[I].FieldName, AIndentCount);
			// Every constraint line begins with a newline, and with no constraints Result is
			// empty, so the joined text starts with CR/LF; TrimStart drops it so the script does
			// not begin with a blank line.
			Result = (Result + Environment.NewLine + LSQL).TrimStart('\r', '\n');
			return Result;
		}

		/// <summary>
		/// Only this line is indented; the statement's map infos are not used.
		/// </summary>
		protected string DoHandleRollBackStatement(TGQLRollbackStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			return GEPUtils.Indent(AIndentCount) + "ROLLBACK";
		}

		/// <summary>
		/// Resolves the FROM source of one select block, builds the alias/join map, then hands off
		/// to the variable-assigning or the plain select generator. AResultTable is set only on the
		/// plain path; the assign-vars path leaves it null.
		/// </summary>
		protected string DoHandleSelectBlock(TGQLSelectBlock AStatement, IGSPTable AFromTable, out IGSPTable AResultTable, bool AIsSubSelect,
			string ASubSelectAliasName, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			string Result;
			string LFromSql;
			string LTableName;
			string LFuncName;
			string LAliasName;
			string LTableNameSql;
			IGSPTable LSrcTable;
			bool LEvalFuncTable;
			GQLTableRelationMap LJoinSelfTableMap;
			GQLJoinCompileInfos LJoinInfos;
			string LRelationMapStr;

			Result = string.Empty;
			LFromSql = string.Empty;
			LTableNameSql = string.Empty;
			LFuncName = string.Empty;
			AResultTable = null;
			LJoinInfos = null;
			LEvalFuncTable = false;
			LRelationMapStr = string.Empty;

			LAliasName = AStatement.AliasName;
			// A nested FROM select is generated first, two columns deeper, and its result table
			// becomes the source table of this block.
			if (AStatement.FromSelect.Count > 0)
				LFromSql = DoHandleSelectStatement(AStatement.FromSelect, AFromTable,
					out LSrcTable, true, AStatement.AliasName, AMapInfos, AIndentCount + 2);
			else if (!String.IsNullOrEmpty(AStatement.TableName))
			{
				LFromSql = "";
				LTableName = AStatement.TableName;
				//抽取函数名
				LEvalFuncTable = ExtractFuncTable(LTableName, out LFuncName, out LSrcTable);
				if (LEvalFuncTable)
					LTableName = LFuncName;
				else
				{
					//表变量名
					if ((AStatement.TableName[0] != '@') && (AStatement.TableName[0] != '#'))
						LSrcTable = FBizModel.FindTable("", AStatement.TableName);
					// Lookup order for a plain name: the model (skipped for '@' and '#' names),
					// then temp tables, views and function tables, and finally function tables
					// again as a parameterless function.
					if (LSrcTable == null)
						LSrcTable = FindFromTempTables(AStatement.TableName);
					//函数名
					if (LSrcTable == null)
					{
						LSrcTable = FindFromFuncTables(AStatement.TableName);
						LFuncName = AStatement.TableName;
						LEvalFuncTable = true;
					}
				}
				// Throws when no source is found. A '@' table variable without an alias is then
				// given "_" plus the rest of its name, e.g. "@items" becomes "_items".
				if (LSrcTable == null)
					throw new GQLException.GQLTransferException(String.Format("表名[{0}]非法", AStatement.TableName), 1);
				//为表变量取别名
				if ((AStatement.TableName[0] == '@') && String.IsNullOrEmpty(LAliasName))
					LAliasName = String.Format("_{0}", AStatement.TableName.Substring(1));
			}
			else
				LSrcTable = null;
			//处理函数调用名，将@变量替换掉
			if (LEvalFuncTable)
				LTableNameSql = GQLExprParser.Execute(AStatement.TableName, GQLReturnType.rtAny, "", "", FBizModel, this.ModelScriptsCenter, null, null,
					this.Params, this.TempTables, null, true, true, AStatement, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
			else
				LTableNameSql = AStatement.TableName;

			// Collects name-to-alias pairs for this block; the join compile step and the alias
			// entry below both write into it.
			LJoinSelfTableMap = new GQLTableRelationMap();
			if (AStatement.Joins != null)
			{
				// The source table name and table serve as both the current and the master side of
				// the join compilation, at depth 0.
				LJoinInfos = new GQLJoinCompileInfos(FBizModel, ModelScriptsCenter, LTableNameSql, LTableNameSql, LSrcTable, LSrcTable,
					Params, TempTables, LJoinSelfTableMap, 0, AStatement.Joins, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
				DoHandleJoinInfo(LTableNameSql, AStatement.AliasName, LSrcTable, AStatement.Joins, LJoinInfos,
					LJoinSelfTableMap, AMapInfos, AIndentCount + 2);
			}
			// A function table is keyed by its bare function name rather than the full call text,
			// so lookups by name find the alias.
			if (!String.IsNullOrEmpty(LAliasName))
			{
				if (LJoinSelfTableMap == null)
					LJoinSelfTableMap = new GQLTableRelationMap();
				if (!LEvalFuncTable)
					LJoinSelfTableMap.Add(AStatement.TableName, LAliasName);
				else
					LJoinSelfTableMap.Add(LFuncName, LAliasName);
			}
			// Assignment selects ("SELECT @v = ...") go to their own generator, which takes no
			// INTO clause, no fields list and no sub-select alias.
			if (AStatement.BatchAssignVars.Count > 0)
				Result = GenerateSelectSQL_AssignVars(AStatement.Distinct, AStatement.Top, AStatement.BatchAssignVars, LSrcTable, LEvalFuncTable,
					LFromSql, LTableNameSql, LAliasName, LJoinSelfTableMap, LJoinInfos, AStatement.GroupBy, AStatement.OrderBy,
					AStatement.Where, AStatement.Having, AStatement, AMapInfos, AIndentCount);
			else
				Result = GenerateSelectSQL(AStatement.Distinct, AStatement.Top, AStatement.Fields, LSrcTable, LEvalFuncTable, out AResultTable,
					LFromSql, LTableNameSql, LAliasName, LJoinSelfTableMap, LJoinInfos, AStatement.Into, AStatement.GroupBy, AStatement.OrderBy,
					AStatement.Where, AStatement.Having, AIsSubSelect, ASubSelectAliasName, AStatement, AMapInfos, AIndentCount);
			return Result;
		}

		/// <summary>
		/// An empty statement yields "". Otherwise only the first block's result table is reported,
		/// and each later block is appended with UNION or UNION ALL at the same indent and
		/// sub-select settings.
		/// </summary>
		protected string DoHandleSelectStatement(TGQLSelectStatement AStatement, IGSPTable AFromTable, out IGSPTable AResultTable,
			bool AIsSubSelect = false, string ASubSelectAliasName = "", TGQLMapInfos AMapInfos = null, int AIndentCount = 0)
		{
			string Result;
			int I;
			Result = String.Empty;
			AResultTable = null;
			if (AStatement.Count == 0)
				Result = "";
			else
			{
				// Blocks are generated in order, and AResultTable comes from block 0 only.
				Result = DoHandleSelectBlock(AStatement[0], AFromTable, out AResultTable, AIsSubSelect, ASubSelectAliasName, AMapInfos, AIndentCount);
				for (I = 1; I <= AStatement.Count - 1; I++)
				{
					IGSPTable LTable;
					if (!AStatement[I].UnionAll)
						Result = Result + Environment.NewLine + "  UNION  " + Environment.NewLine + DoHandleSelectBlock(AStatement[I], AFromTable, out LTable, AIsSubSelect, ASubSelectAliasName, AMapInfos, AIndentCount);
					else
						Result = Result + Environment.NewLine + "  UNION ALL  " + Environment.NewLine + DoHandleSelectBlock(AStatement[I], AFromTable, out LTable, AIsSubSelect, ASubSelectAliasName, AMapInfos, AIndentCount);
				}
			}
			return Result;
		}

		/// <summary>
		/// Entry point for a top-level select: no outer FROM table, not a sub-select, and the
		/// result table is discarded.
		/// </summary>
		protected string DoHandleSelectStatement(TGQLSelectStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			IGSPTable LFromTable = null;
			IGSPTable LResultTable;
			string Result;
			Result = DoHandleSelectStatement(AStatement, LFromTable, out LResultTable, false, "", AMapInfos, AIndentCount);
			return Result;
		}

		/// <summary>
		/// Both bodies are generated two columns deeper, while BEGIN/END TRY and BEGIN/END CATCH
		/// stay at column zero, whatever AIndentCount is.
		/// </summary>
		protected string DoHandleTryExceptStatement(TGQLTryExceptStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			string Result;
			Result = "BEGIN TRY" + Environment.NewLine +
				DoGenerateSQL(AStatement.TryStatements, AMapInfos, AIndentCount + 2) + Environment.NewLine +
				"END TRY" + Environment.NewLine +
				"BEGIN CATCH" + Environment.NewLine +
				DoGenerateSQL(AStatement.ExceptStatements, AMapInfos, AIndentCount + 2) + Environment.NewLine +
				"END CATCH";
			return Result;
		}

		/// <summary>
		/// Merges the master-field references, both direct and via parameters, from the WHERE
		/// parser and from every assignment parser that has one. It returns null when nothing was
		/// merged from a null start; the caller treats null and empty alike.
		/// </summary>
		private List<GQLMasterRefParserInfo> BuildRefMasterFieldInfos(GQLExprCompileInfo AExprInfo, GQLAssignVarCompileInfos AAssignVarCompileInfos)
		{
			List<GQLMasterRefParserInfo> Result;
			int I;
			Result = null;
			if (AExprInfo != null)
			{
				Result = TransferUtils.MergeRefMasterFieldInfos(Result, AExprInfo.Parser.RefMasterFieldInfos);
				Result = TransferUtils.MergeRefMasterFieldInfos(Result, AExprInfo.Parser.ParamRefMasterFieldInfos);
			}
			for (I = 0; I <= AAssignVarCompileInfos.Count - 1; I++)
				if (AAssignVarCompileInfos[I].Parser != null)
				{
					Result = TransferUtils.MergeRefMasterFieldInfos(Result, AAssignVarCompileInfos[I].Parser.RefMasterFieldInfos);
					Result = TransferUtils.MergeRefMasterFieldInfos(Result, AAssignVarCompileInfos[I].Parser.ParamRefMasterFieldInfos);
				}
			return Result;
		}

		/// <summary>
		/// Chooses between a plain "UPDATE T SET ... WHERE ..." and a joined "UPDATE T SET ... FROM
		/// T AS alias &lt;joins&gt; WHERE ...". The joined form is used when the WHERE clause or
		/// the assignments reference master fields, or when the join map holds any entry.
		/// </summary>
		protected string DoHandleUpdateStatement(TGQLUpdateStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			string Result = String.Empty;
			GQLExprCompileInfo LWhereInfo = null;
			IGSPTable LSrcTable = null;
			//生成主键关联
			List<GQLMasterRefParserInfo> LRefMasterFieldInfos = null;
			string LJoinSQL;
			GQLTableRelationMap LJoinTableMap = new GQLTableRelationMap();
			string LTransFields;
			GQLAssignVarCompileInfos LAssignVarInfos = null;
			string LTableName;
			// A '@' table variable is given an alias such as "@t" -> "_t", and the pair is
			// registered in the join map. This alone makes the map non-empty and forces the joined
			// form.
			if (AStatement.TableName[0] == '@')
			{
				LTableName = String.Format("_{0}", AStatement.TableName.Substring(1));
				LJoinTableMap.Add(AStatement.TableName, LTableName);
			}
			else
				LTableName = AStatement.TableName;
			// Assignments are compiled against the raw table name with no source table, sharing
			// the join map so that their references can be translated later.
			LAssignVarInfos = new GQLAssignVarCompileInfos(AStatement.Fields, FBizModel, ModelScriptsCenter, AStatement.TableName, AStatement.TableName, null, null,
				Params, TempTables, LJoinTableMap, 0, AStatement.Fields, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
			// The WHERE expression is compiled up front only to collect master-field references.
			// Without a WHERE, only the assignment references are collected.
			if (!String.IsNullOrEmpty(AStatement.Where.Expression))
			{
				LSrcTable = FindTable(AStatement.TableName);
				LWhereInfo = new GQLExprCompileInfo(AStatement.Where.Expression, GQLReturnType.rtBoolean, FBizModel, ModelScriptsCenter, AStatement.TableName, AStatement.TableName,
					LSrcTable, LSrcTable, this.Params, this.TempTables, LJoinTableMap, 0, AStatement, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
			}
			// The combined references decide whether join SQL is needed.
			LRefMasterFieldInfos = BuildRefMasterFieldInfos(LWhereInfo, LAssignVarInfos);
			if (LRefMasterFieldInfos == null || LRefMasterFieldInfos.Count < 1)
			{
				// Plain path: the fields are regenerated directly from AStatement.Fields, and the
				// compiled LAssignVarInfos and LWhereInfo are not used.
				if (LJoinTableMap.Count == 0)
				{
					LTransFields = DoHandleFieldInfo(AStatement.Fields,
						AStatement.TableName, null, AMapInfos, AIndentCount + 2);
					Result = String.Format(GEPUtils.Indent(AIndentCount) + "UPDATE {0} SET\r\n  {1}",
						TransferUtils.Bracket(AStatement.TableName), LTransFields);
					if (!String.IsNullOrEmpty(AStatement.Where.Expression))
						Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "WHERE " + DoHandleExprStatement_ToBool(AStatement.Where,
							AStatement.TableName, null, null, null, 0);
					return Result;
				}
			}
			// Joins are built from the referenced master fields, with the alias as the detail-side
			// name.
			LJoinSQL = DoGenerateJoinSQL(AStatement.TableName, LTableName, LRefMasterFieldInfos, LJoinTableMap, AIndentCount + 2);
			// Translate rewrites the compiled expressions through the join map and the alias; it
			// must run before TransExpr is read below.
			if (LWhereInfo != null)
				LWhereInfo.Translate(LJoinTableMap, LTableName, false);
			LAssignVarInfos.Translate(LJoinTableMap, LTableName, false);
			LTransFields = LAssignVarInfos.TransExpr;
			// The SET list comes from the translated assignment text rather than from
			// DoHandleFieldInfo.
			Result = String.Format(GEPUtils.Indent(AIndentCount) + "UPDATE {0} SET\r\n  {1}",
				TransferUtils.Bracket(AStatement.TableName), GEPUtils.Indent(AIndentCount + 2) + LTransFields);
			Result = Result + Environment.NewLine + String.Format(GEPUtils.Indent(AIndentCount) + "FROM {0}",
				TransferUtils.Bracket(AStatement.TableName));
			// An "AS" alias is written only when the name was changed above, i.e. for '@' table
			// variables.
			if (LTableName != AStatement.TableName)
				Result = Result + " AS " + TransferUtils.Bracket(LTableName);
			Result = Result + Environment.NewLine + LJoinSQL;
			if (LWhereInfo != null)
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) + "WHERE " + LWhereInfo.TransExpr;
			return Result;
		}

		/// <summary>
		/// The database name is written as given, without brackets.
		/// </summary>
		protected string DoHandleUseStatement(TGQLUseStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			return GEPUtils.Indent(AIndentCount) + "USE " + AStatement.DatabaseName;
		}
		/// <summary>
		/// The condition is compiled against ACurTableName with no maps. The body statements are
		/// joined with ";" and CRLF. With zero statements only "WHILE cond" is produced. With one,
		/// the statement follows directly. With two or more, the body is wrapped in BEGIN/END at
		/// the caller's indent.
		/// </summary>
		protected string DoHandleWhileStatement(TGQLWhileStatement AStatement, string ACurTableName, TGQLMapInfos AMapInfos, int AIndentCount)
		{
			string Result;
			int I;
			string LConditionSql = DoHandleExprStatement_ToBool(AStatement.Condition, ACurTableName, null, null, null, 0);
			string LExecSql;
			if (AStatement.ExecuteStatements.Count == 0)
				LExecSql = "";
			else
			{
				// Body statements are generated two columns deeper than the WHILE.
				LExecSql = DoGenerateSQL(AStatement.ExecuteStatements[0], AMapInfos, AIndentCount + 2);
				for (I = 1; I <= AStatement.ExecuteStatements.Count - 1; I++)
				{
					string LTmpSQL = DoGenerateSQL(AStatement.ExecuteStatements[I], AMapInfos, AIndentCount + 2);
					LExecSql = LExecSql + ";\r\n" + LTmpSQL;
				}
			}
			// For example, two body statements A and B give "WHILE c", "BEGIN", "A;", "B", "END"
			// on separate lines.
			if (AStatement.ExecuteStatements.Count == 0)
				Result = String.Format(GEPUtils.Indent(AIndentCount) + "WHILE {0}", LConditionSql);
			else
				if (AStatement.ExecuteStatements.Count == 1)
					Result = String.Format(GEPUtils.Indent(AIndentCount) + "WHILE {0}" + "\r\n" + "{1}", LConditionSql, LExecSql);
				else
					Result = String.Format(GEPUtils.Indent(AIndentCount) + "WHILE {0}" + "\r\n" + GEPUtils.Indent(AIndentCount) + "BEGIN" + "\r\n" + "{1}" + "\r\n" + GEPUtils.Indent(AIndentCount) + "END", LConditionSql, LExecSql);
			return Result;
		}

		/// <summary>
		/// Builds one guarded rename line per constraint kind the source field carries. For table
		/// T, field F and target U, a normal data field gives a check of OBJECT_ID on 'PK_T_F'
		/// before renaming it to 'PK_U_F'. Both tables and both fields must exist in the model, or
		/// a transfer exception is thrown.
		/// </summary>
		protected string DoRenameFieldConstraint(string AOrgTableName, string ADstTableName, string AOrgFieldName, string ADstFieldName, int AIndentCount)
		{
			string Result;
			IGSPTable LOrgTable, LDstTable;
			IGSPFieldSchema LOrgFieldSchema, LDstFieldSchema;
			Result = "";
			LOrgTable = FBizModel.FindTable("", AOrgTableName);
			if (LOrgTable == null)
				throw new GQLException.GQLTransferException(String.Format("表名[{0}]非法", AOrgTableName), 1);
			LOrgFieldSchema = LOrgTable.TableSchema.FindFieldSchema(AOrgFieldName);
			if (LOrgFieldSchema == null)
				throw new GQLException.GQLTransferException(String.Format("字段名[{0}]非法", AOrgFieldName), 1);
			LDstTable = FBizModel.FindTable("", ADstTableName);
			if (LDstTable == null)
				throw new GQLException.GQLTransferException(String.Format("表名[{0}]非法", ADstTableName), 1);

			LDstFieldSchema = LDstTable.TableSchema.FindFieldSchema(ADstFieldName);
			if (LDstFieldSchema == null)
				throw new GQLException.GQLTransferException(String.Format("字段名[{0}]非法", ADstFieldName), 1);

			// A field can match several of the checks below, so several lines may be appended,
			// each starting with a newline.
			if (LOrgFieldSchema.FieldKind == TGSPFieldKind.fkNormalData)
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF OBJECT_ID({0}) IS NOT NULL SP_RENAME {0}, {1}",
					TransferUtils.QuotedStr(String.Format("PK_{0}_{1}", AOrgTableName, AOrgFieldName), '\''),
					TransferUtils.QuotedStr(String.Format("PK_{0}_{1}", ADstTableName, ADstFieldName), '\''));
			// Foreign-key names put the field first, then the table, then the master table, each
			// side using its own schema's MasterTableName. The destination field schema is cast to
			// the foreign-key interface as well.
			if (LOrgFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey)
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF OBJECT_ID({0}) IS NOT NULL SP_RENAME {0}, {1}",
					TransferUtils.QuotedStr(String.Format("FK_{0}_{1}_{2}", AOrgFieldName, AOrgTableName,
					((IGSPForeignKeyFieldSchema)LOrgFieldSchema).MasterTableName), '\''),
					TransferUtils.QuotedStr(String.Format("FK_{0}_{1}_{2}", ADstFieldName, ADstTableName,
					((IGSPForeignKeyFieldSchema)LDstFieldSchema).MasterTableName), '\''));
			// The UNIQUE, DEFAULT and CHECK names follow the same KIND_table_field pattern as the
			// PK name.
			if (LOrgFieldSchema.IsUnique)
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF OBJECT_ID({0}) IS NOT NULL SP_RENAME {0}, {1}",
					TransferUtils.QuotedStr(String.Format("UNIQUE_{0}_{1}", AOrgTableName, AOrgFieldName), '\''),
					TransferUtils.QuotedStr(String.Format("UNIQUE_{0}_{1}", ADstTableName, ADstFieldName), '\''));
			if (!String.IsNullOrEmpty(LOrgFieldSchema.DefaultExpr))
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF OBJECT_ID({0}) IS NOT NULL SP_RENAME {0}, {1}",
					TransferUtils.QuotedStr(String.Format("DEFAULT_{0}_{1}", AOrgTableName, AOrgFieldName), '\''),
					TransferUtils.QuotedStr(String.Format("DEFAULT_{0}_{1}", ADstTableName, ADstFieldName), '\''));
			if (!String.IsNullOrEmpty(LOrgFieldSchema.Constraint))
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF OBJECT_ID({0}) IS NOT NULL SP_RENAME {0}, {1}",
					TransferUtils.QuotedStr(String.Format("CHECK_{0}_{1}", AOrgTableName, AOrgFieldName), '\''),
					TransferUtils.QuotedStr(String.Format("CHECK_{0}_{1}", ADstTableName, ADstFieldName), '\''));
			// Indexes are addressed by a table-qualified name, "T.IDX_T_F", and renamed with the
			// 'INDEX' object type. The existence check compares the bare index name against
			// SYS.INDEXES.
			if (LOrgFieldSchema.IsIndexField)
				Result = Result + Environment.NewLine + GEPUtils.Indent(AIndentCount) +
					String.Format("IF EXISTS(SELECT 1 FROM SYS.INDEXES WHERE NAME = {3}) SP_RENAME {0}, {1}, {2}",
					TransferUtils.QuotedStr(String.Format("{0}.IDX_{0}_{1}", AOrgTableName, AOrgFieldName), '\''),
					TransferUtils.QuotedStr(String.Format("IDX_{0}_{1}", ADstTableName, ADstFieldName), '\''),
					TransferUtils.QuotedStr("INDEX", '\''),
					TransferUtils.QuotedStr(String.Format("IDX_{0}_{1}", AOrgTableName, AOrgFieldName), '\''));
			return Result;
		}

		protected bool ExtractFuncTable(string ATableName, out string AFuncName, out IGSPTable ATable)
		{
			bool Result;
			int I;
			AFuncName = "";
			ATable = null;
			I = ATableName.IndexOf('(');
			Result = I > 0;
			if (Result)
			{
				AFuncName = ATableName.Substring(0, I);
				ATable = FindFromFuncTables(AFuncName);
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// The instance's FuncTables is consulted first and the script center second. A missing
		/// Hashtable key yields null, so control falls through to the second lookup.
		/// </summary>
		protected IGSPTable FindFromFuncTables(string AFuncName)
		{
			IGSPTable Result;
			Result = (IGSPTable)this.FuncTables[AFuncName];
			if ((Result == null) && (this.ModelScriptsCenter != null))
				Result = this.ModelScriptsCenter.FindFuncTable(AFuncName);
			return Result;
		}

		/// <summary>
		/// Search order: registered temp tables, then views, then function tables from the script
		/// center; without a script center only temp tables are searched.
		/// </summary>
		public IGSPTable FindFromTempTables(string ATableName)
		{
			IGSPTable Result;
			Result = (IGSPTable)this.TempTables[ATableName];
			if (this.ModelScriptsCenter != null)
			{
				if (Result == null)
					Result = this.ModelScriptsCenter.FindViewTable(ATableName);
				if (Result == null)
					Result = this.ModelScriptsCenter.FindFuncTable(ATableName);
			}
			return Result;
		}

		/// <summary>
		/// Resolves either a function call, by its prefix before '(', or a plain name, via the
		/// model and then FindFromTempTables. Unlike the select-block path, '@' and '#' names also
		/// go to the model first.
		/// </summary>
		public IGSPTable FindTable(string ATableName)
		{
			IGSPTable Result = null;
			int LPos = ATableName.IndexOf('(');
			if (LPos > 0)
			{
				string LTable = ATableName.Substring(0, LPos);
				Result = (IGSPTable)FuncTables[LTable];
				if (Result == null && ModelScriptsCenter != null)
					Result = ModelScriptsCenter.FindFuncTable(LTable);
			}
			else
			{
				Result = FBizModel.FindTable("", ATableName);
				if (Result == null)
					Result = FindFromTempTables(ATableName);
			}
			return Result;
		}

		/// <summary>
		/// Walks _tempTablesForOrder from last to first, so the most recently registered table is
		/// dropped first; each DROP is followed by a newline.
		/// </summary>
		protected string GenerateDropTempTableSQL()
		{
			string Result = "";
			for (int I = _tempTablesForOrder.Count - 1; I>=0;I-- )
			{		
				Result += GenerateDropTableSQL(_tempTablesForOrder[I]);
				Result += Environment.NewLine;
			}
			return Result;
		}

		/// <summary>
		/// 获取临时表变量,产生GQL语句,生成SQL脚本时访问
		/// </summary>
		protected string GenerateParemTempTableGQL(string ATableName, Hashtable AParamHash)
		{
			
			// Builds up to two kinds of SQL from the parameter names in AParamHash, typed through
			// this.Params. String, date and time parameters become one "SELECT @a As a, ... INTO
			// ATableName". Each numeric or boolean parameter becomes "SELECT * INTO #a FROM @a",
			// and these are joined with ";" and a newline. Parameters of other types are skipped,
			// and a null hash returns "".
			string Result = "";
			GEPDataType LType;
			string LValueKey ;

			Dictionary<string, GEPDataType> LTemList = new Dictionary<string, GEPDataType>();
			if (AParamHash == null)
				return Result;
			// Hashtable keys are unique, so Add cannot throw on duplicates. Columns follow the
			// Hashtable's enumeration order, which is not defined.
			foreach (string LKey in AParamHash.Keys)
			{
				LTemList.Add(LKey.ToString(), this.Params[LKey]);
			}
			//临时表
			foreach (KeyValuePair<string, GEPDataType> LParam in LTemList)
			{
				LType = LParam.Value;
				LValueKey = LParam.Key;
				if( (LType == GEPDataType.String_4) ||
					(LType == GEPDataType.String_8) ||
					(LType == GEPDataType.Date) ||
					(LType == GEPDataType.Time) ||
					(LType == GEPDataType.DateTime) )
				{		
					// Drops the first character of the key, e.g. "@name" gives "@name As name".
					LValueKey = LValueKey.Substring(1);
					Result += ", " + String.Format("@{0} As {0}", LValueKey);
				}
			}

			if (!string.IsNullOrEmpty(Result))
			{
				// Removes the leading ", " left by the first appended item.
				Result = Result.Substring(2);
				Result = String.Format("SELECT {0} INTO {1}", Result,ATableName);
			}
			
			foreach (KeyValuePair<string, GEPDataType> LParam in LTemList)
			{
				LType = LParam.Value;
				LValueKey = LParam.Key;
				if ((LType == GEPDataType.Boolean) ||
					(LType == GEPDataType.Byte) ||
					(LType == GEPDataType.Long) ||
					(LType == GEPDataType.Integer) ||
					(LType == GEPDataType.Short) ||
					(LType == GEPDataType.Decimal))	
				{
					LValueKey = LParam.Key;
					LValueKey = LValueKey.Substring(1);
					// Numeric statements follow the SELECT ... INTO line when one exists,
					// separated by ";".
					if (Result == "")
						Result = String.Format("SELECT * INTO #{0} FROM @{0}", LValueKey);
					else
						Result = Result + ";" + Environment.NewLine + String.Format("SELECT * INTO #{0} FROM @{0}", LValueKey);
				}
			}
				

			return Result;
		}
		
		/// <summary>
		/// 根据主子表列映射扩展子SQL的From子句
		/// </summary>
		private void ExpandFieldInfos(TGQLMapInfos AMapInfos, string ATableName, string AAliasName, GQLTableRelationMap AJoinTableMap,
			TGQLSelectFields AFieldInfos, IGSPTable AFromTable, ref GQLSelectFieldInfos ASelectFieldInfos, ref List<GQLSubSelectField> ASubSelectFields,
			out IGSPTable ASubSelectFromTable)
		{

			// Compiles the select list under AAliasName and fills ASubSelectFields with one entry
			// per output column, giving its name, data type and, when known, its schema.
			// ASubSelectFromTable starts as AFromTable and is replaced by the table of each
			// wildcard seen, so the last wildcard wins. ATableName is overwritten by each
			// wildcard's qualifier.
			ASelectFieldInfos = new GQLSelectFieldInfos(FBizModel, ModelScriptsCenter, AAliasName,
				AAliasName, AFromTable, AFromTable, Params, TempTables, AJoinTableMap, 0,
				AFieldInfos, AMapInfos, FSimplifyExpr, OnAnalyzeVarCode);
			ASubSelectFromTable = AFromTable;
			string LTmpName;
			int LPos;
			for (int I = 0; I <= AFieldInfos.Count - 1; I++)
			{
				// The name is trimmed for wildcard parsing, while the untrimmed FieldName is what
				// gets stored.
				string LFieldName = AFieldInfos[I].FieldName.Trim();
				IGSPTable LFieldTable;
				int LOffset;
				List<string> LMaskList;
				//取偏移量
				LOffset = AFieldInfos[I].GetOffset(AMapInfos, "");
				LMaskList = new List<string>();
				//无别名的通配符
				if (TransferUtils.ExtractWildCard(LFieldName, out ATableName, LMaskList))
				{
					//主表所有字段
					if (ATableName == "")
						LFieldTable = AFromTable;
					//别名通配符时，突破别名限制,寻找表名
					else
					{
						// An alias qualifier is resolved through the join map. An origin name is
						// looked up as a table, while an empty origin name falls back to the table
						// stored in the map.
						LTmpName = ATableName;
						if (AJoinTableMap != null)
						{
							LTmpName = AJoinTableMap.FindOriginName(ATableName);
							if (LTmpName == "")
								LFieldTable = AJoinTableMap.FindOriginTable(ATableName);
							else
								LFieldTable = FindTable(LTmpName);
						}
						else
							LFieldTable = FindTable(LTmpName);

						if (LFieldTable == null)
							throw new GQLException.GQLTransferException(String.Format("字段定义[{0}]非法", LFieldName), 1);
					}
						
					// Without exclusions, a single wildcard entry (flag true) is kept. Exclusions
					// expand into one entry per remaining field, with its type converted from the
					// schema.
					ASubSelectFromTable = LFieldTable;
					//无排除的通配符
					if (LMaskList.Count == 0)
						ASelectFieldInfos.Add(ATableName, AFieldInfos[I].FieldName, AFieldInfos[I].Expression, GEPDataType.UnKnown, true);
					else
					{
						for (int J = 0; J <= LFieldTable.TableSchema.FieldSchemas.Count - 1; J++)
						{
							IGSPFieldSchema LFieldSchema = LFieldTable.TableSchema.FieldSchemas[J];
							// Mask entries are compared against the lower-cased field name, so
							// exclusions match only when the mask holds lower-case names.
							if (LMaskList.IndexOf(LFieldSchema.FieldName.ToLower()) == -1)
								ASelectFieldInfos.Add(ATableName, LFieldSchema.FieldName, "", (GEPDataType)BRITETIXHelper.TransDataType(LFieldSchema.DataType), false);
						}
					}
					//子查询所有字段
					for (int J = 0; J <= LFieldTable.TableSchema.FieldSchemas.Count - 1; J++)
					{
						// Every non-excluded field of the wildcard's table is added as a
						// sub-select column, whether or not the wildcard was expanded above.
						IGSPFieldSchema LFieldSchema = LFieldTable.TableSchema.FieldSchemas[J];
						if (LMaskList.IndexOf(LFieldSchema.FieldName.ToLower()) == -1)
						{
							GQLSubSelectField lField = new GQLSubSelectField();
							lField.TableName = ATableName;
							lField.Expr = "";
							lField.FieldName = LFieldSchema.FieldName;
							lField.DataType = LFieldSchema.DataType;
							lField.FieldSchema = LFieldSchema;
							ASubSelectFields.Add(lField);
						}
					}
				}
				else
				{
					// A bare name that matches a source field's AliasName, ignoring case, is
					// rewritten in place to that field's real name as its expression.
					if ((AFromTable != null) && (!String.IsNullOrEmpty(AFieldInfos[I].FieldName)) && (AFieldInfos[I].Expression == ""))
					{
						IGSPFieldSchema LFieldSchema = AFromTable.TableSchema.FieldSchemas.Find(AFieldInfos[I].FieldName);
						if ((LFieldSchema != null) && (String.Equals(LFieldSchema.AliasName, AFieldInfos[I].FieldName, StringComparison.OrdinalIgnoreCase)))
							AFieldInfos[I].Expression = LFieldSchema.FieldName;
					}
					ASelectFieldInfos.Add("", LFieldName, AFieldInfos[I].Expression, GEPDataType.UnKnown, false);
					// The info just added is the last item; it is read back for its compiled
					// parser and data type.
					GQLSelectFieldInfo LThisField = ASelectFieldInfos[ASelectFieldInfos.Count - 1];
					GQLSubSelectField LField = new GQLSubSelectField();
					LField.TableName = "";
					LField.Expr = AFieldInfos[I].Expression;
					if (!String.IsNullOrEmpty(AFieldInfos[I].FieldName))
						LField.FieldName = AFieldInfos[I].FieldName;
					else
					{

						// An unnamed column is allowed only when its expression is a single
						// variable or field reference. Otherwise an "AS" is required and a
						// transfer exception is thrown at the field's offset.
						if (LThisField.Parser.SingleVarCode == "")
							throw new GQLException.GQLTransferException(string.Format("字段定义[{0}]缺少AS子句", LThisField.Expr), LOffset);
						String ls = AFieldInfos[I].Expression;
						// The column name is the text after the last dot, e.g. "m.Code" gives
						// "Code", and it is also written back to the compiled field info.
						LPos = ls.LastIndexOf('.');
						if (LPos > 0)
						{
							LField.FieldName = ls.Substring(LPos + 1);
							LThisField.FieldName = LField.FieldName;
						}
						else
							LField.FieldName = ls;
					}
					// Expression columns take the compiled expression's type and have no schema.
					// Bare field columns must exist in AFromTable's schema, or a transfer
					// exception is thrown.
					if (!String.IsNullOrEmpty(AFieldInfos[I].Expression))
					{
						LField.DataType = BRITETIXHelper.TransDataType((byte)LThisField.DataType);
						LField.FieldSchema = null;
					}
					else
					{
						IGSPFieldSchema LFieldSchema = AFromTable.TableSchema.FieldSchemas.Find(LField.FieldName);
						if (LFieldSchema == null)
							throw new GQLException.GQLTransferException(String.Format("字段[{0}]非法", LField.FieldName), LOffset);
						LField.DataType = LFieldSchema.DataType;
						LField.FieldSchema = LFieldSchema;
					}
					ASubSelectFields.Add(LField);
				}
			}
		}
	}
}
