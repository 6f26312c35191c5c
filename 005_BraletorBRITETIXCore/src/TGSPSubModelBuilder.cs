/*
 * Builds a sub-model, which is a design-mode model whose tables, field definitions, rules and
 * selected records are derived from a runtime source model as a sub-model description directs.
 * Execute sets the order of work. CreateTable builds each target schema and records source/target
 * pairs, DoCheckRefValidaty demotes or drops definitions whose references were not carried over,
 * and BuildTableRecords orders tables by their foreign-key filters, gathers chosen source records
 * in one hash and appends them to the targets. Three shared maps carry state between these steps,
 * and schema building must fill the pairs map before record work reads it.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
using Microsoft.Win32;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Holds the three maps for one build. Its members expect those maps to be set before they run.
    /// </summary>
    public class TGSPSubModelBuilder
    {
        /// <summary>
        /// For each table info, holds the foreign keys gathered by sequence analysis.
        /// FFilterByMasterFields holds keys whose chosen master records select this table's
        /// records. FFilterMasterFields holds keys whose chosen detail records pull master records
        /// into this table. Execute creates it from the table infos; CheckRefValidaty leaves it
        /// unset because the reference checks never read it.
        /// </summary>
        public TGSPSubModelCompileInfoHash CompileInfoHash {get;set;}
        /// <summary>
        /// Maps each target field schema to what fills it: either the source field schema it was
        /// copied from, or, for a new field with an Expression, a parser compiled against the
        /// source table. DoAppendRecord and the reference checks branch on which of the two a value
        /// is. Demoting a field's kind re-keys its entry with ChangeKey, so the link survives the
        /// field object being replaced.
        /// </summary>
        public TGSPSubModelFieldSchemaHash TargetFieldSchemaHash { get; set; }
        /// <summary>
        /// Pairs source and target table schemas, nested schemas included. It is looked up with
        /// source schemas, giving the copy in the sub-model or null when the table was not carried
        /// over. It is also looked up with target schemas, giving the original whose parsers and
        /// macros are checked.
        /// </summary>
        public TGSPSubModelTableSchemaPairs TableSchemaPairs { get; set; }

        /// <summary>
        /// Private, so instances are created only by Execute and CheckRefValidaty, which set the
        /// maps before any other member runs.
        /// </summary>
        private TGSPSubModelBuilder()
            : base()
        {
        }

        #region 分析表建立顺序 - 构造TableSequences方法分解

        /// <summary>
        /// Resolves a FilterByMaster or FilterMaster field name against a source table to its
        /// foreign key definition. A name with a dot is split at the first dot only. For
        /// "Items.Code", the part before the dot must name a nested-table field of ATableSchema and
        /// "Code" is looked up in that nested schema; "A.B.C" looks for "B.C" inside nested table
        /// A. Errors go through BRITETIXErrorFmt, with AErrMsg naming the property and
        /// ASourceFullName the table, when the name is unknown, the prefix is not a nested table,
        /// or the field is not a foreign key.
        /// </summary>
        public TGSPForeignKeyFieldSchema AnalyzeSubModelTableSequences_QueryFilterByForeignKeyFieldSchema(TGSPTableSchema ATableSchema, string AFieldName, string ASourceFullName, string AErrMsg)
        {
            // 返回外键字段定义，异常返回nil
            TGSPForeignKeyFieldSchema result;
            //检查是否存在嵌入表字段名
            int n = AFieldName.IndexOf('.');
            TGSPFieldSchema LFieldSchema;
            string LFieldName;
            TGSPTableSchema LTableSchema;
            if (n == -1)
            {
                LFieldName = AFieldName;
                LTableSchema = ATableSchema;
            }
            else
            {
                // Both parts are trimmed, so "Items . Code" resolves the same way as "Items.Code".
                LFieldName = AFieldName.Substring(0, n).Trim();
                LFieldSchema = ATableSchema.FieldSchemas.FindObj(LFieldName);
                if (LFieldSchema.FieldKind != TGSPFieldKind.fkNestedTable)
                {
                    BRITETIXException.BRITETIXErrorFmt(String.Format("Invalid FieldName: [{0}] in {1} of [{2}]",
                        AFieldName, AErrMsg, ASourceFullName), -1);
                }
                LTableSchema = LFieldSchema.NestedTableSchema;
                LFieldName = AFieldName.Substring(n + 1).Trim();
            }
            // The lookup uses the nested schema when a prefix was given, and ATableSchema itself
            // otherwise.
            LFieldSchema = LTableSchema.FieldSchemas.FindObj(LFieldName);
            if (LFieldSchema == null)
            {
                BRITETIXException.BRITETIXErrorFmt(String.Format("Invalid FieldName: [{0}] in {1} of [{2}]",
                    AFieldName, AErrMsg, ASourceFullName), -1);
            }
            if (LFieldSchema.FieldKind != TGSPFieldKind.fkForeignKey)
            {
                BRITETIXException.BRITETIXErrorFmt(String.Format("Need ForeignKeyFieldName: [{0}] in {1} of [{2}]",
                    AFieldName, AErrMsg, ASourceFullName), -1);
            }
            // The cast rests on the fkForeignKey check just above.
            result = (TGSPForeignKeyFieldSchema)LFieldSchema;
            return result;
        }

        /// <summary>
        /// Finds the table info that copies the master table of a foreign key, matching on the
        /// master's database name and full name. When none does, the key's own table is mapped
        /// through TableSchemaPairs to its target copy. If that copy still has a field named
        /// AFieldName, the key was imported without its master, which is reported as an error.
        /// Otherwise -1 is returned and callers add no graph edge for the key. CreateTable must
        /// already have filled the pairs for this lookup to work.
        /// </summary>
        public int AnalyzeSubModelTableSequences_QueryMasterTableInfoIndex(TGSPSubModelTableInfos ATableInfos, TGSPForeignKeyFieldSchema AForeignKeyFieldSchema, string AFieldName, string ASourceFullName, string AErrMsg)
        {
            // 返回主表表信息序号，异常、根表或新表时返回-1
            int result;
            TGSPTableSchema LMasterTableSchema = AForeignKeyFieldSchema.MasterTableSchema;
            result = ATableInfos.IndexOfBySource(LMasterTableSchema.Database.Name, LMasterTableSchema.FullName);
            if (result == -1)
            {
                // Indexed with a source schema, so this yields the target copy built by
                // BuildTableSchema.
                bool imported = TableSchemaPairs[AForeignKeyFieldSchema.TableSchema].FieldSchemas.IndexOf(AFieldName) != -1;
                if (imported)
                {
                    BRITETIXException.BRITETIXErrorFmt(String.Format("MasterTable not exist: [{0}] in {1} of [{2}]",
                        AFieldName, AErrMsg, ASourceFullName), -1);
                }
            }
            return result;
        }

        /// <summary>
        /// Handles one table info's FilterByMasterFieldNames. Each named foreign key is stored in
        /// this table info's FFilterByMasterFields, where the master-driven and parent-tree record
        /// steps read it. When the master table is in the sub-model and is a different table, an
        /// edge master -&gt; detail is added, so the master's records are chosen before the
        /// detail's. Example: info 2 filters by a key to the table copied by info 0, which gives
        /// edge 0 -&gt; 2.
        /// </summary>
        public void AnalyzeSubModelTableSequences_BuildFilterByMasterEdge(TGSPSubModelTableInfos ATableInfos, TGSPGraph AGraph,
            TGSPTable ATable, TGSPSubModelTableInfo ATableInfo, int ADetailTableInfoIndex)
        {
            for (int I = 0; I < ATableInfo.FilterByMasterFieldNames.Count; I++)
            {
                // Surrounding spaces are removed before the name is resolved.
                string LFieldName = ATableInfo.FilterByMasterFieldNames[I].Trim();
                // 根据FilterByMasterFieldNames中指定字段名(可包含嵌入表字段名，用"."分隔)找出外键字段定义
                TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = AnalyzeSubModelTableSequences_QueryFilterByForeignKeyFieldSchema(ATable.TableSchema,
                   LFieldName, ATableInfo.SourceFullName, "FilterByMasterFieldNames");
                // 外键定义所在表（详表）必定是非嵌入表
                if (LForeignKeyFieldSchema.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
                {
                    // A key inside a nested table is rejected here, because the record step that
                    // uses these keys walks only the top-level source table's records.
                    BRITETIXException.BRITETIXErrorFmt(String.Format("Invalid FieldName: [{0}] in FilterByMasterFieldNames of [{1}]",
                    LFieldName, ATableInfo.SourceFullName), -1);
                }
                //查找外键对应的主表表信息序号
                int LMasterTableInfoIndex = AnalyzeSubModelTableSequences_QueryMasterTableInfoIndex(ATableInfos,
                    LForeignKeyFieldSchema, LFieldName, ATableInfo.SourceFullName, "FilterByMasterFieldNames");
                // Duplicates are skipped, so a key named twice is stored once.
                List<TGSPForeignKeyFieldSchema> LFForeignKeyFields = CompileInfoHash[ATableInfo].FFilterByMasterFields;
                if (LFForeignKeyFields.IndexOf(LForeignKeyFieldSchema) == -1)
                {
                    LFForeignKeyFields.Add(LForeignKeyFieldSchema);
                }
                // 若外键对应的主表表信息序号有效，且外键不是树状关系，并且以本表表信息为终点的边不存在
                // 则增加以主表表信息为起点、以本表表信息为终点的边
                if (LMasterTableInfoIndex != -1 && LForeignKeyFieldSchema.MasterTableSchema != LForeignKeyFieldSchema.TableSchema &&
                    !AGraph.EdgeExist(LMasterTableInfoIndex, ADetailTableInfoIndex))
                {
                    // A self-referencing key, whose master table is its own table, gets no edge.
                    // DoBuildTableRecords_BuildFilterByParentRecords handles it within the table
                    // rather than through table order.
                    AGraph.AddEdge(LMasterTableInfoIndex, ADetailTableInfoIndex);
                }
            }
        }

        /// <summary>
        /// Handles FilterMasterFieldNames, where this table's chosen records pull in the master
        /// records they reference. The key is stored in the master table info's
        /// FFilterMasterFields, not this one's, because
        /// DoBuildTableRecords_BuildFilterMasterRecords runs while the master table is processed
        /// and walks the detail records. The edge therefore points detail -&gt; master. If master
        /// -&gt; detail already exists from a FilterByMaster setting, the pair forms a cycle, and
        /// the master index is recorded once in oCircularInputs for the repeated pass in
        /// BuildTableRecords.
        /// </summary>
        public void AnalyzeSubModelTableSequences_BuildFilterMasterEdge(TGSPSubModelTableInfos ATableInfos, TGSPGraph AGraph,
            TGSPTable ATable, TGSPSubModelTableInfo ATableInfo, int ADetailTableInfoIndex, List<int> oCircularInputs)
        {
            for (int I = 0; I < ATableInfo.FilterMasterFieldNames.Count; I++)
            {
                string LFieldName = ATableInfo.FilterMasterFieldNames[I];
                // 根据FilterMasterFieldNames中指定字段名(可包含嵌入表字段名，用"."分隔)找出外键字段定义
                TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = AnalyzeSubModelTableSequences_QueryFilterByForeignKeyFieldSchema(ATable.TableSchema,
                    LFieldName, ATableInfo.SourceFullName, "FilterMasterFieldNames");
                // 根据外键字段定义查找主表信息序列
                int LMasterTableInfoIndex = AnalyzeSubModelTableSequences_QueryMasterTableInfoIndex(ATableInfos,
                    LForeignKeyFieldSchema, LFieldName, ATableInfo.SourceFullName, "FilterMasterFieldNames");
                // 若找到主表信息序列，将外键定义加到ForeignKeyFields，
                // 并且若外键不是树状关系，将由本表信息指向主表信息的边加入图中，若有环，将主表序号加入环入口
                if (LMasterTableInfoIndex != -1)
                {
                    // This is the master's compile info, so a self-referencing key lands in this
                    // table's own list and is used by
                    // DoBuildTableRecords_BuildFilterByChildRecords.
                    List<TGSPForeignKeyFieldSchema> LFForeignKeyFields = CompileInfoHash[ATableInfos[LMasterTableInfoIndex]].FFilterMasterFields;
                    if (LFForeignKeyFields.IndexOf(LForeignKeyFieldSchema) == -1)
                    {
                        LFForeignKeyFields.Add(LForeignKeyFieldSchema);
                    }
                    // Tree keys get no edge and never mark a cycle.
                    if (LForeignKeyFieldSchema.MasterTableSchema != LForeignKeyFieldSchema.TableSchema)
                    {
                        // Example: info 0 filters info 1 by master (edge 0 -> 1), and info 1 also
                        // lists the same key here. Instead of adding 1 -> 0, index 0 goes into
                        // oCircularInputs.
                        if (!AGraph.EdgeExist(LMasterTableInfoIndex, ADetailTableInfoIndex))
                        {
                            AGraph.AddEdge(ADetailTableInfoIndex, LMasterTableInfoIndex);
                        }
                        else
                        {
                            if (oCircularInputs.IndexOf(LMasterTableInfoIndex) == -1)
                            {
                                oCircularInputs.Add(LMasterTableInfoIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders table infos for record selection. Every table info becomes a vertex, and both
        /// filter kinds add edges for source-backed tables; new tables get no edges but are still
        /// vertices. The topological sort output is read back to front into ATableSequences. When
        /// cycles were found, the circular entry points are sorted on the same graph and, reversed
        /// the same way, form ACircularTableSequences. Both lists are created when passed as null
        /// and appended to otherwise.
        /// </summary>
        private void AnalyzeSubModelTableSequences(TGSPSubModelTableInfos ATableInfos, TGSPModel ASourceModel, ref List<int> ATableSequences, ref List<int> ACircularTableSequences)
        {
            if (ATableSequences == null)
            {
                ATableSequences = new List<int>();
            }
            if (ACircularTableSequences == null)
            {
                ACircularTableSequences = new List<int>();
            }
            TGSPGraph graph = new TGSPGraph();
            List<int> LTopoSortInput = new List<int>();
            List<int> LCircularInputs = new List<int>();
            for (int I = 0; I < ATableInfos.Count; I++)
            {
                graph.AddVertice(I);
                LTopoSortInput.Add(I);
            }
            for (int I = 0; I < ATableInfos.Count; I++)
            {
                TGSPSubModelTableInfo LTableInfo = ATableInfos[I];
                // A new table has no source table, so it has no foreign keys to analyse.
                if (!LTableInfo.IsNewTable)
                {
                    TGSPTable LTable=ASourceModel.FindTable(LTableInfo.SourceDatabaseName, LTableInfo.SourceTableName);
                     // Each source table named by an info must exist; in Execute, CreateTable has
                     // already reported a missing one before this runs.
                     BRITETIXDebug.Assert(LTable!=null,"");
                    // This table's FilterByMaster edges, which point into it, are added before its
                    // FilterMaster keys test for an existing master -> detail edge.
                    AnalyzeSubModelTableSequences_BuildFilterByMasterEdge(ATableInfos, graph, LTable, LTableInfo, I);
                    AnalyzeSubModelTableSequences_BuildFilterMasterEdge(ATableInfos, graph, LTable, LTableInfo, I, LCircularInputs);
                }
            }
            List<int> LTopoSortOutput = new List<int>();
            // The sort starts from all vertices, and the loop below reads its output in reverse to
            // get the processing order.
            graph.TopoSort(LTopoSortInput, LTopoSortOutput, TGSPTopoSortDirection.tsdRefBy, false);
            for (int I = LTopoSortOutput.Count - 1; I >= 0; I--)
            {
                ATableSequences.Add(LTopoSortOutput[I]);
            }
            if (LCircularInputs.Count > 0)
            {
                LTopoSortOutput.Clear();
                // Only the circular entry points are sorted here. This gives the set of tables
                // that BuildTableRecords re-runs until no new record is chosen.
                graph.TopoSort(LCircularInputs, LTopoSortOutput, TGSPTopoSortDirection.tsdRefBy, false);
                for (int I = LTopoSortOutput.Count - 1; I >= 0; I--)
                {
                    ACircularTableSequences.Add(LTopoSortOutput[I]);
                }
            }
        }

        #endregion

        #region 建立子模型记录 - BuildTableRecords方法分解
        /// <summary>
        /// Marks a record as chosen. The hash maps each chosen record to itself, so a non-null
        /// lookup means the record is already chosen. Returns true only when the record is newly
        /// added, and callers combine these results to learn whether anything changed.
        /// </summary>
        public bool DoBuildTableRecords_DoSetRecordSelected(TGSPRecord ARecord, BraletorHashtable ARecordHash)
        {
            bool result;
            if (ARecordHash[ARecord] != null)
            {
                result = false;
            }
            else
            {
                ARecordHash.Add(ARecord, ARecord);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Selects records by the table info's own Filter expression. With no Filter but with
        /// filter keys present, "False" is used, so records come only from the key-driven steps.
        /// Returns true when any new record was chosen.
        /// </summary>
        public bool DoBuildTableRecords_BuildFilterRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            bool result = false;
            int I;
            TGSPSubModelCompileInfo LCompileInfo = CompileInfoHash[ATableInfo];
            string LfilterExpr = ATableInfo.Filter;
            if (String.IsNullOrEmpty(LfilterExpr))
            {
                if (LCompileInfo.FFilterByMasterFields.Count > 0 || LCompileInfo.FFilterMasterFields.Count > 0)
                {
                    LfilterExpr = "False"; // 如果设置了FilterMasterFieldName或FilterMasterFieldNames属性，则需由其它过滤条件选择记录
                }
            }
            // Matching records are gathered in a list and then registered one by one, so records
            // already chosen by an earlier step do not count as new.
            TGSPRecordList LSelectedRecords = ASourceTable.CreateRecordObjectList(LfilterExpr, false, false);
            for (I = 0; I < LSelectedRecords.Count; I++)
            {
                if (DoBuildTableRecords_DoSetRecordSelected(LSelectedRecords[I], ARecordHash))
                {
                    result = true;
                }
            }
            return result;
        }
  
        /// <summary>
        /// Chooses detail records whose master record, reached through a non-tree key in
        /// FFilterByMasterFields, is already chosen. The master table comes earlier in the order,
        /// so its records are in the hash by now. Example: a detail record pointing to master
        /// record m is taken only if m is in ARecordHash, and a record whose key has no master
        /// record is not taken.
        /// </summary>
        public bool DoBuildTableRecords_BuildFilterByMasterRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            bool result = false;
            int I, J;
            TGSPSubModelCompileInfo LCompileInfo = CompileInfoHash[ATableInfo];
            for (I = 0; I < LCompileInfo.FFilterByMasterFields.Count; I++)
            {
                TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = LCompileInfo.FFilterByMasterFields[I];
                // Self-referencing keys are left to
                // DoBuildTableRecords_BuildFilterByParentRecords.
                if (LForeignKeyFieldSchema.MasterTableSchema != LForeignKeyFieldSchema.TableSchema)// 忽略树状关系
                {
                    for (J = 0; J < ASourceTable.RecordCount; J++)
                    {
                        // Every source record is tested, including ones already chosen;
                        // DoBuildTableRecords_DoSetRecordSelected keeps them from counting twice.
                        TGSPRecord LMasterRecord = ASourceTable[J].GetMasterRecordObj(LForeignKeyFieldSchema);
                        if (LMasterRecord != null && ARecordHash[LMasterRecord] != null)
                        {
                            if (DoBuildTableRecords_DoSetRecordSelected(ASourceTable[J], ARecordHash))
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        //BuildFilterMasterRecord各种情况考虑(递归，结构简单不超过两个表，但可能循环往复,故循环中又递归)
        //明细表外键引用的主表，在FilterMasterFieldNames中定义做过滤
        //明细表记录选择的引用的主表记录，建立后明细表记录会自动引用到这些主表记录
        //自关联的情况下，在此会选择到他的引用的父亲表记录（即引用的记录）,后面会在建立自父子树引用记录中循环直到没有子结点
        //FieldNames中定义的外键字段，在BuildTableRecords时会选择外键引用的主表记录
        public bool DoBuildTableRecords_BuildFilterMasterRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            // Runs for the master table. For every non-tree key in its FFilterMasterFields, it
            // walks the detail table that holds the key and adds the master records referenced by
            // chosen detail records. Records go straight into ARecordHash, and result becomes true
            // only for masters not chosen before. That result is what ends the repeated pass over
            // circular tables.
            bool result = false;
            int I, J, K, L;
            TGSPSubModelCompileInfo LCompileInfo = CompileInfoHash[ATableInfo];
            for (I = 0; I < LCompileInfo.FFilterMasterFields.Count; I++)
            {
                TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = LCompileInfo.FFilterMasterFields[I];
                if (LForeignKeyFieldSchema.MasterTableSchema != LForeignKeyFieldSchema.TableSchema)// 忽略树状关系
                {
                    // The key sits inside a nested table. Nested records are never put in the hash
                    // themselves, so the owning top-level record decides whether its nested rows
                    // count as chosen.
                    if (LForeignKeyFieldSchema.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
                    {
                        // L is the nested-table field's index in the owner schema, and it is used
                        // to open each owner record's nested table.
                        L = LForeignKeyFieldSchema.TableSchema.OwnerFieldSchema.Index;
                        TGSPTable LOwnerTable = (TGSPTable)((LForeignKeyFieldSchema.TableSchema.OwnerFieldSchema.TableSchema as TGSPTableSchema).OwnerIntf);
                        for (J = 0; J < LOwnerTable.RecordCount; J++)
                        {
                            if (ARecordHash[LOwnerTable[J]] != null)
                            {
                                TGSPTable LNestedTable = LOwnerTable[J].FieldObjs(L).AsTable;
                                for (K = 0; K < LNestedTable.RecordCount; K++)
                                {
                                    TGSPRecord LMasterRecord = LNestedTable[K].GetMasterRecordObj(LForeignKeyFieldSchema);
                                    if (LMasterRecord != null && ARecordHash[LMasterRecord] == null)
                                    {
                                        ARecordHash.Add(LMasterRecord, LMasterRecord);
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a top-level key, the detail table is the one whose schema holds the
                        // key, and it is found through OwnerIntf rather than through the table
                        // infos.
                        TGSPTableSchema LTableSchema = LForeignKeyFieldSchema.TableSchema;
                        TGSPTable LTable = (TGSPTable)LTableSchema.OwnerIntf;
                        for (J = 0; J < LTable.RecordCount; J++)
                        {
                            if (ARecordHash[LTable[J]] != null)
                            {
                                TGSPRecord LMasterRecord = LTable[J].GetMasterRecordObj(LForeignKeyFieldSchema);
                                if (LMasterRecord != null && ARecordHash[LMasterRecord] == null)
                                {
                                    ARecordHash.Add(LMasterRecord, LMasterRecord);
                                    result = true;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        // 递归选择记录
        public void DoBuildTableRecords_RecurSelectRecord(ref bool result, int APID, int AParentKeyIndex, TGSPIndexFile AIndexFile, bool ASelected, BraletorHashtable ARecordHash)
        {
            // Walks a parent-key tree depth first. APID -1 starts at the node of records with a
            // null parent key; any other value gives the node listing the children of record APID.
            // A child is chosen when ASelected says its parent is chosen. Example: with roots A
            // (chosen) and B, A's child C and C's child D get chosen, while B's children do not.
            int I;
            TGSPIndexRecordNode LIndexRecordNode;
            if (APID == -1)
            {
                LIndexRecordNode = AIndexFile.VarFind(null);
            }
            else
            {
                LIndexRecordNode = AIndexFile.IntFind(APID);
            }
            // No node means no children, so the recursion ends here.
            if (LIndexRecordNode == null)
            {
                return;
            }
            for (I = 0; I < LIndexRecordNode.RecordCount; I++)
            {
                if (ASelected)
                {
                    if (DoBuildTableRecords_DoSetRecordSelected(LIndexRecordNode.Records[I], ARecordHash))
                    {
                        result = true;
                    }
                }
                // The child's own hash membership, not ASelected, is passed down. A child already
                // chosen by an earlier step therefore also brings in its subtree.
                DoBuildTableRecords_RecurSelectRecord(ref result, LIndexRecordNode.Records[I].ID, AParentKeyIndex, AIndexFile, ARecordHash[LIndexRecordNode.Records[I]] != null, ARecordHash);
            }
        }

        // 将当前记录的子记录列表加到父记录键所对应的索引文件中
       public bool DoBuildTableRecords_BuildFilterByParentRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            // Applies self-referencing FilterByMaster keys. The walk starts at the roots with
            // ASelected false, so roots are never chosen here; only descendants of records already
            // chosen are. The index file for the parent-key field is found by the key's field
            // index.
            bool result = false;
            int I;
            TGSPForeignKeyFieldSchema LForeignKeyFieldSchema;
            TGSPSubModelCompileInfo LCompileInfo = CompileInfoHash[ATableInfo];
            for (I = 0; I < LCompileInfo.FFilterByMasterFields.Count; I++)
            {
                LForeignKeyFieldSchema = LCompileInfo.FFilterByMasterFields[I];
                if (LForeignKeyFieldSchema.MasterTableSchema == LForeignKeyFieldSchema.TableSchema)// 树状关系
                {
                    int LParentKeyIndex = LForeignKeyFieldSchema.Index;
                    DoBuildTableRecords_RecurSelectRecord(ref result, -1, LParentKeyIndex, ASourceTable.IndexFiles.Find(LParentKeyIndex), false, ARecordHash);
                }
            }
            return result;
        }

        /// <summary>
        /// Appends tree records in pre-order, so each record comes before all of its descendants
        /// and roots come first. It uses the same index-file lookups as
        /// DoBuildTableRecords_RecurSelectRecord.
        /// </summary>
        public void DoBuildTableRecords_CreateParentKeyTreeRecordList_RecurAddRecord(int APID, TGSPIndexFile AIndexFile, TGSPRecordList result)
        {
            int I;
            TGSPIndexRecordNode LIndexRecordNode;
            if (APID == -1)
            {
                LIndexRecordNode = AIndexFile.VarFind(null);
            }
            else
            {
                LIndexRecordNode = AIndexFile.IntFind(APID);
            }
            if (LIndexRecordNode == null)
            {
                return;
            }
            for (I = 0; I < LIndexRecordNode.RecordCount; I++)
            {
                result.Add(LIndexRecordNode.Records[I]);
                DoBuildTableRecords_CreateParentKeyTreeRecordList_RecurAddRecord(LIndexRecordNode.Records[I].ID, AIndexFile, result);
            }
        }

        /// <summary>
        /// Returns a new list of the tree reached from the null-parent roots; records not reachable
        /// from a root do not appear.
        /// </summary>
        public TGSPRecordList DoBuildTableRecords_CreateParentKeyTreeRecordList(TGSPTable ATable, int AParentKeyIndex)
        {
            TGSPRecordList ReturnValue = new TGSPRecordList();
            DoBuildTableRecords_CreateParentKeyTreeRecordList_RecurAddRecord(-1, ATable.IndexFiles.Find(AParentKeyIndex), ReturnValue);
            return ReturnValue;
        }

        // 将当前记录的父记录增加到记录集中
        public bool DoBuildTableRecords_BuildFilterByChildRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            // Applies self-referencing FilterMaster keys: each chosen record pulls in its parent.
            // The pre-order list is read back to front, so descendants come before ancestors, and
            // a parent added in this pass is itself tested later in the same pass. Example: with
            // list A, B, C and only C chosen, reading C adds B, then reading B adds A, giving all
            // ancestors in one pass.
            bool result = false;
            int I, J;
            TGSPRecord LRecord, LMasterRecord;

            TGSPForeignKeyFieldSchema LForeignKeyFieldSchema;
            TGSPSubModelCompileInfo LCompileInfo = CompileInfoHash[ATableInfo];
            for (I = 0; I < LCompileInfo.FFilterMasterFields.Count; I++)
            {
                LForeignKeyFieldSchema = LCompileInfo.FFilterMasterFields[I];
                if (LForeignKeyFieldSchema.TableSchema == LForeignKeyFieldSchema.MasterTableSchema)// 树状关系
                {
                    TGSPRecordList LTreeRecords = DoBuildTableRecords_CreateParentKeyTreeRecordList(ASourceTable, LForeignKeyFieldSchema.Index);
                    for (J = LTreeRecords.Count - 1; J >= 0; J--)
                    {
                        LRecord = LTreeRecords[J];
                        if (ARecordHash[LRecord] != null)
                        {
                            LMasterRecord = LRecord.GetMasterRecordObj(LForeignKeyFieldSchema);
                            if (LMasterRecord != null && ARecordHash[LMasterRecord] == null)
                            {
                                ARecordHash.Add(LMasterRecord, LMasterRecord);
                                result = true;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the five selection steps in a fixed order for one table and returns true if any of
        /// them chose a new record. The Filter step seeds the table first. Then come master-driven
        /// keys and master-pulling keys, then tree descendants, and last tree ancestors.
        /// </summary>
        private bool DoBuildTableRecords(TGSPTable ASourceTable, TGSPSubModelTableInfo ATableInfo, BraletorHashtable ARecordHash)
        {
            bool result = false;
            if (DoBuildTableRecords_BuildFilterRecords(ASourceTable, ATableInfo, ARecordHash))
            {
                result = true;
            }
            if (DoBuildTableRecords_BuildFilterByMasterRecords(ASourceTable, ATableInfo, ARecordHash))
            {
                result = true;
            }
            if (DoBuildTableRecords_BuildFilterMasterRecords(ASourceTable, ATableInfo, ARecordHash))
            {
                result = true;
            }
            if (DoBuildTableRecords_BuildFilterByParentRecords(ASourceTable, ATableInfo, ARecordHash))
            {
                result = true;
            }
            if (DoBuildTableRecords_BuildFilterByChildRecords(ASourceTable, ATableInfo, ARecordHash))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Selects records and copies them into the target tables built earlier.
        /// AnalyzeSubModelTableSequences supplies the table order. One pass over that order runs
        /// all selection steps for each source-backed table. Tables in cycles are then re-run as a
        /// group until a full round adds nothing, since each can enlarge the other's selection.
        /// Only then are chosen records appended, again in table order, so DoAppendRecord's
        /// foreign-key test sees the final selection.
        /// </summary>
        private void BuildTableRecords(TGSPSubModelTableInfos ATableInfos, TGSPModel ASourceModel, TGSPModel ATargetModel)
        {
            List<int> LTableSequences = null;
            List<int> LCircularTableSequences = null;
            TGSPTable LSourceTable, LTargetTable;

            AnalyzeSubModelTableSequences(ATableInfos, ASourceModel, ref LTableSequences, ref LCircularTableSequences);
            bool result;
            // A single hash is shared by all tables. Membership in it is what every selection step
            // and DoAppendRecord test.
            BraletorHashtable LRecordHash = new BraletorHashtable();
            // Reference providers used when new-field parsers are evaluated on source records.
            // They are disposed in the finally block.
            TGSPRefProviders LRefProviders = new TGSPRefProviders();
            try
            {
                //first pass 复制非环引用
                foreach (int I in LTableSequences)
                {
                    if (!ATableInfos[I].IsNewTable)
                    {
                        LSourceTable = ASourceModel.FindTable(ATableInfos[I].SourceDatabaseName, ATableInfos[I].SourceTableName);
                        DoBuildTableRecords(LSourceTable, ATableInfos[I], LRecordHash);
                    }
                }
                // second pass 为了解决环引用
                if (LCircularTableSequences.Count > 0)
                {
                    // Any table that chose a new record sets result false, so the loop stops after
                    // the first round with no change. Selection only grows, so each round either
                    // adds records or ends the loop.
                    do
                    {
                        result = true;
                        foreach (int I in LCircularTableSequences)
                        {
                            LSourceTable = ASourceModel.FindTable(ATableInfos[I].SourceDatabaseName, ATableInfos[I].SourceTableName);
                            if (DoBuildTableRecords(LSourceTable, ATableInfos[I], LRecordHash))
                            {
                                result = false;
                            }
                        }
                    }
                    while (!result);
                }
                //将选择的记录添加到目标表中
                foreach (int I in LTableSequences)
                {
                    if (!ATableInfos[I].IsNewTable)
                    {
                        LSourceTable = ASourceModel.FindTable(ATableInfos[I].SourceDatabaseName, ATableInfos[I].SourceTableName);
                        LTargetTable = ATargetModel.FindTable(ATableInfos[I].ResultDatabaseName, ATableInfos[I].ResultTableName);
                        // Records are appended in their source-table order, not in the order they
                        // were chosen.
                        for (int J = 0; J < LSourceTable.RecordCount; J++)
                        {
                            if (LRecordHash.ContainsKey(LSourceTable[J]))
                            {
                                DoAppendRecord(LSourceTable[J], LTargetTable, LRefProviders, LRecordHash);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (LRefProviders != null)
                {
                    ((IDisposable)LRefProviders).Dispose();
                }
            }
        }

        #endregion

        #region 建立子模型表定义 - BuildTableSchema方法分解
        /// <summary>
        /// Records a source/target schema pair. For a nested pair the fields are also mapped by
        /// position, which is why the field counts must match. DoAppendRecord relies on the same
        /// positions when it fixes nested expression columns.
        /// </summary>
        public void BuildTableSchema_DoSetTableSchemaPairs(TGSPTableSchema ASourceTableSchema, TGSPTableSchema ATargetTableSchema)
        {
            TableSchemaPairs.Add(ASourceTableSchema, ATargetTableSchema);
            if (ATargetTableSchema.TableKind == TGSPTableKind.tkNestedTable && ASourceTableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                BRITETIXDebug.Assert(ASourceTableSchema.FieldSchemas.Count == ATargetTableSchema.FieldSchemas.Count, "");
                for (int I = 0; I < ATargetTableSchema.FieldSchemas.Count; I++)
                {
                    TargetFieldSchemaHash.Add(ATargetTableSchema.FieldSchemas[I], ASourceTableSchema.FieldSchemas[I]); // 需要以原字段定义回填公式或宏
                }
            }
        }

        /// <summary>
        /// True when AFieldInfo lists the property among UsePropNames, meaning the sub-model
        /// overrides it instead of inheriting it from the source field.
        /// </summary>
        public bool BuildTableSchema_DoCreateExistField_PropUsed(string APropName, TGSPSubModelFieldInfo AFieldInfo)
        {
            bool result = AFieldInfo.UsePropNames.Existed(APropName);
            return result;
        }

        /// <summary>
        /// Creates a target field for an existing source field. It copies everything from the
        /// source and then overlays each property named in UsePropNames. If FieldKind is overridden
        /// to a different kind, the field is created with that kind; an expression field may only
        /// become normal data, and then becomes a string so DoAppendRecord can store the expression
        /// text. The field is mapped back to its source, and a nested-table field has its computed
        /// columns demoted and its schema paired.
        /// </summary>
        public void BuildTableSchema_DoCreateExistField(TGSPTableSchema ASourceTableSchema, TGSPTableSchema ATargetTableSchema, TGSPSubModelFieldInfo AFieldInfo)
        {
            BRITETIXDebug.Assert(ASourceTableSchema != null, "");
            // The source field must exist; the error message names the source table and the field.
            TGSPFieldSchema LSourceFieldSchema = ASourceTableSchema.FieldSchemas.FindObj(AFieldInfo.FieldName);
            if (LSourceFieldSchema == null)
            {
                BRITETIXException.BRITETIXErrorFmt(String.Format("表[{0}]字段名[{1}]对应字段不存在", ASourceTableSchema.FullName, AFieldInfo.FieldName), -1);
            }
            bool LChangeFieldKind = BuildTableSchema_DoCreateExistField_PropUsed("FieldKind", AFieldInfo) && LSourceFieldSchema.FieldKind != AFieldInfo.FieldKind;
            TGSPFieldSchema LTargetFieldSchema;
            if (!LChangeFieldKind)
            {
                // Without an override the info takes the source kind, so the kind-specific switch
                // below follows the field actually created.
                AFieldInfo.FieldKind = LSourceFieldSchema.FieldKind;
                LTargetFieldSchema = ATargetTableSchema.FieldSchemas.Add(AFieldInfo.FieldKind) as TGSPFieldSchema;
            }
            else
            {
                LTargetFieldSchema = ATargetTableSchema.FieldSchemas.Add(AFieldInfo.FieldKind) as TGSPFieldSchema;
                if (LSourceFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                {
                    BRITETIXDebug.Assert(AFieldInfo.FieldKind == TGSPFieldKind.fkNormalData, "");
                    AFieldInfo.DataType = TGSPDataType.dtString;
                    if (!AFieldInfo.IsNewField)
                    {
                        // DataType is marked as used, so the override to string is applied further
                        // down when it differs from the copied type. That override also turns off
                        // ApplyUpdateEnabled and drops any default expression.
                        AFieldInfo.UsePropNames.Add("DataType");
                    }
                }
            }
            // Assign copies the source definition onto the new field, and the overrides below come
            // after it so they are not overwritten.
            LTargetFieldSchema.Assign(LSourceFieldSchema);
            // Copied fields start with updates back to the source enabled. Calculated and
            // null-expression fields also enable this for their computed result.
            LTargetFieldSchema.ApplyUpdateEnabled = true;
            if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkCalc)
            {
                ((IGSPCalcFieldSchema)LTargetFieldSchema).CalcResultApplyUpdateEnabled = true;
            }
            else if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
            {
                ((IGSPNullExprDataFieldSchema)LTargetFieldSchema).CalcResultApplyUpdateEnabled = true;
            }
            TargetFieldSchemaHash.Add(LTargetFieldSchema, LSourceFieldSchema); // 需要以原字段定义回填公式或宏
            // Each block below overlays one property only when it is listed in UsePropNames, so
            // unlisted properties keep the copied source values.
            if (BuildTableSchema_DoCreateExistField_PropUsed("AliasName", AFieldInfo))
            {
                LTargetFieldSchema.AliasName = AFieldInfo.AliasName;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("DisplayName", AFieldInfo))
            {
                LTargetFieldSchema.DisplayName = AFieldInfo.DisplayName;
            }
            // A real type change turns ApplyUpdateEnabled off. An existing default expression is
            // removed together with Required and its message.
            if (BuildTableSchema_DoCreateExistField_PropUsed("DataType", AFieldInfo) && LTargetFieldSchema.DataType != AFieldInfo.DataType)
            {
                LTargetFieldSchema.DataType = AFieldInfo.DataType;
                LTargetFieldSchema.ApplyUpdateEnabled = false;
                if (!String.IsNullOrEmpty(LTargetFieldSchema.DefaultExpr))
                {
                    LTargetFieldSchema.DefaultExpr = "";
                    LTargetFieldSchema.Required = false;
                    LTargetFieldSchema.RequiredErrMsg = "";
                }
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("ExtPropDefs", AFieldInfo))
            {
                LTargetFieldSchema.ExtPropDefs.AsString = AFieldInfo.ExtPropDefs.AsString;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("IgnoreZero", AFieldInfo))
            {
                LTargetFieldSchema.IgnoreZero = AFieldInfo.IgnoreZero;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("TrimSpace", AFieldInfo))
            {
                LTargetFieldSchema.TrimSpace = AFieldInfo.TrimSpace;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("CaseSensitive", AFieldInfo))
            {
                LTargetFieldSchema.CaseSensitive = AFieldInfo.CaseSensitive;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("IsUnique", AFieldInfo))
            {
                LTargetFieldSchema.IsUnique = AFieldInfo.IsUnique;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("IsUniqueErrMsg", AFieldInfo))
            {
                LTargetFieldSchema.IsUniqueErrMsg = AFieldInfo.IsUniqueErrMsg;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("Required", AFieldInfo))
            {
                LTargetFieldSchema.Required = AFieldInfo.Required;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("RequiredErrMsg", AFieldInfo))
            {
                LTargetFieldSchema.RequiredErrMsg = AFieldInfo.RequiredErrMsg;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupKind", AFieldInfo))
            {
                LTargetFieldSchema.LookupKind = AFieldInfo.LookupKind;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupTableName", AFieldInfo))
            {
                LTargetFieldSchema.LookupTableName = AFieldInfo.LookupTableName;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupList", AFieldInfo))
            {
                LTargetFieldSchema.LookupList = AFieldInfo.LookupList;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupSQL", AFieldInfo))
            {
                LTargetFieldSchema.LookupSQL = AFieldInfo.LookupSQL;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupDescription", AFieldInfo))
            {
                LTargetFieldSchema.LookupDescription = AFieldInfo.LookupDescription;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupResult", AFieldInfo))
            {
                LTargetFieldSchema.LookupResult = AFieldInfo.LookupResult;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupCondition", AFieldInfo))
            {
                LTargetFieldSchema.LookupCondition = AFieldInfo.LookupCondition;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("LookupNullStr", AFieldInfo))
            {
                LTargetFieldSchema.LookupNullStr = AFieldInfo.LookupNullStr;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("DefaultExpr", AFieldInfo))
            {
                LTargetFieldSchema.DefaultExpr = AFieldInfo.DefaultExpr;
            }
            if (BuildTableSchema_DoCreateExistField_PropUsed("ReadonlyExpr", AFieldInfo))
            {
                LTargetFieldSchema.ReadonlyExpr = AFieldInfo.ReadonlyExpr;
            }
            // The kind-specific overrides switch on AFieldInfo.FieldKind, which equals the created
            // kind; each is-check skips its block when the created object is of another class.
            switch (AFieldInfo.FieldKind)
            {
                case TGSPFieldKind.fkForeignKey:     // 外键
                    if (LTargetFieldSchema is TGSPForeignKeyFieldSchema)
                    {
                        TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = (TGSPForeignKeyFieldSchema)LTargetFieldSchema;
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Aggregate", AFieldInfo))
                        {
                            LForeignKeyFieldSchema.Aggregate = AFieldInfo.Aggregate;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Relationship", AFieldInfo))
                        {
                            LForeignKeyFieldSchema.Relationship = AFieldInfo.Relationship;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("MasterTableName", AFieldInfo))
                        {
                            LForeignKeyFieldSchema.MasterTableName = AFieldInfo.MasterTableName;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("ConstraintErrMsg", AFieldInfo))
                        {
                            LForeignKeyFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                        }
                    }
                    break;
                case TGSPFieldKind.fkCalc:     // 计算
                    if (LTargetFieldSchema is TGSPCalcFieldSchema)
                    {
                        TGSPCalcFieldSchema LCalcFieldSchema = (TGSPCalcFieldSchema)LTargetFieldSchema;
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Expression", AFieldInfo))
                        {
                            LCalcFieldSchema.CalcExpr = AFieldInfo.Expression;
                        }
                    }
                    break;
                case TGSPFieldKind.fkNullExprData:     // 空表达式
                    if (LTargetFieldSchema is TGSPNullExprDataFieldSchema)
                    {
                        TGSPNullExprDataFieldSchema LNullExprDataFieldSchema = (TGSPNullExprDataFieldSchema)LTargetFieldSchema;
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Expression", AFieldInfo))
                        {
                            LNullExprDataFieldSchema.NullExpr = AFieldInfo.Expression;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("ConstraintErrMsg", AFieldInfo))
                        {
                            LNullExprDataFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                        }
                    }
                    break;
                case TGSPFieldKind.fkExpr:	  //自定义表达式，会编译
                    if (LTargetFieldSchema is TGSPExprFieldSchema)
                    {
                        TGSPExprFieldSchema LTargetFieldSchemaExprField = (TGSPExprFieldSchema)LTargetFieldSchema;
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Expression", AFieldInfo))
                        {
                            LTargetFieldSchemaExprField.NullExpr = AFieldInfo.Expression;
                        }
                    }
                    break;
                case TGSPFieldKind.fkNormalData:     // 普通数据
                    if (LTargetFieldSchema is TGSPNormalDataFieldSchema)
                    {
                        TGSPNormalDataFieldSchema LNormalDataFieldSchema = (TGSPNormalDataFieldSchema)LTargetFieldSchema;
                        if (BuildTableSchema_DoCreateExistField_PropUsed("IsIndexField", AFieldInfo))
                        {
                            LNormalDataFieldSchema.IsIndexField = AFieldInfo.IsIndexField;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("Constraint", AFieldInfo))
                        {
                            LNormalDataFieldSchema.Constraint = AFieldInfo.Constraint;
                        }
                        if (BuildTableSchema_DoCreateExistField_PropUsed("ConstraintErrMsg", AFieldInfo))
                        {
                            LNormalDataFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                        }
                    }
                    break;
                case TGSPFieldKind.fkEnum:     // 枚举
                    if (LTargetFieldSchema is TGSPEnumFieldSchema)
                    {
                        if (BuildTableSchema_DoCreateExistField_PropUsed("EnumNames", AFieldInfo))
                        {
                            ((TGSPEnumFieldSchema)LTargetFieldSchema).EnumNames = AFieldInfo.EnumNames;
                        }
                    }
                    break;
            }
            // A nested-table field copies its nested schema from the source. Calculated,
            // null-expression and expression columns there are turned into normal data. Expression
            // columns become strings and lose their default and Required setting.
            if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable) // 嵌入表
            {
                // 嵌入表定义不能存储总体计算定义，故将总体计算改为普通定义
                for (int I = 0; I < LTargetFieldSchema.NestedTableSchema.FieldSchemas.Count; I++)
                {
                    TGSPFieldSchema LFieldSchema = LTargetFieldSchema.NestedTableSchema.FieldSchemas[I];
                    if (LFieldSchema.FieldKind == TGSPFieldKind.fkCalc || LFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData || LFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                    {
                        if (LFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                        {
                            LFieldSchema.DataType = TGSPDataType.dtString;
                            if (!String.IsNullOrEmpty(LFieldSchema.DefaultExpr))
                            {
                                LFieldSchema.DefaultExpr = "";
                                LFieldSchema.Required = false;
                                LFieldSchema.RequiredErrMsg = "";
                            }
                        }
                        LTargetFieldSchema.NestedTableSchema.FieldSchemas.ChangeFieldKind(I, TGSPFieldKind.fkNormalData);
                    }
                }
                // Pairing happens after demotion, so TargetFieldSchemaHash maps the demoted nested
                // columns, position by position, to their source columns.
                BuildTableSchema_DoSetTableSchemaPairs(LSourceFieldSchema.NestedTableSchema, LTargetFieldSchema.NestedTableSchema);
            }
        }

        /// <summary>
        /// Creates a field that has no source counterpart, built entirely from AFieldInfo.
        /// Calculated and null-expression fields keep Expression as their own formula. For any
        /// other kind, a non-empty Expression is compiled against the source table and stored in
        /// TargetFieldSchemaHash, and DoAppendRecord evaluates it on each source record to fill the
        /// value. For a new table, ASourceTableSchema is null here.
        /// </summary>
        public void BuildTableSchema_DoCreateNewField(TGSPTableSchema ASourceTableSchema, TGSPTableSchema ATargetTableSchema, TGSPSubModelTableInfo ATableInfo, TGSPSubModelFieldInfo AFieldInfo)
        {
            TGSPFieldSchema LTargetFieldSchema;
            if (AFieldInfo.FieldKind == TGSPFieldKind.fkCalc)     // 计算,会编译
            {
                LTargetFieldSchema = ATargetTableSchema.FieldSchemas.Add(TGSPFieldKind.fkCalc) as TGSPFieldSchema;
                ((TGSPCalcFieldSchema)LTargetFieldSchema).CalcExpr = AFieldInfo.Expression;
            }
            else if (AFieldInfo.FieldKind == TGSPFieldKind.fkNullExprData)     // 空表达式
            {
                LTargetFieldSchema = (TGSPFieldSchema)ATargetTableSchema.FieldSchemas.Add(TGSPFieldKind.fkNullExprData);
                ((TGSPNullExprDataFieldSchema)LTargetFieldSchema).NullExpr = AFieldInfo.Expression;
            }
            else
            {
                LTargetFieldSchema = (TGSPFieldSchema)ATargetTableSchema.FieldSchemas.Add(AFieldInfo.FieldKind);
                if (AFieldInfo.FieldKind == TGSPFieldKind.fkNormalData ||
                    AFieldInfo.FieldKind == TGSPFieldKind.fkEnum)
                {
                    LTargetFieldSchema.IsIndexField = AFieldInfo.IsIndexField;
                }
                if (!String.IsNullOrEmpty(AFieldInfo.Expression))
                {
                    TargetFieldSchemaHash.Add(LTargetFieldSchema, TGSPParserFactory.CreateParser(AFieldInfo.Expression, true, true, ASourceTableSchema));
                }
            }
            // New fields never write back to the source.
            LTargetFieldSchema.ApplyUpdateEnabled = false;
            LTargetFieldSchema.FieldName = AFieldInfo.FieldName;
            LTargetFieldSchema.AliasName = AFieldInfo.AliasName;
            LTargetFieldSchema.DisplayName = AFieldInfo.DisplayName;
            LTargetFieldSchema.DataType = AFieldInfo.DataType;
            LTargetFieldSchema.ExtPropDefs.AsString = AFieldInfo.ExtPropDefs.AsString;
            // Precision applies only to decimals, and StrLength only to string and text; both are
            // cast to the target's byte and ushort types.
            if (AFieldInfo.DataType == TGSPDataType.dtDecimal)
            {
                LTargetFieldSchema.Precision = (byte)(AFieldInfo.Precision);
            }
            else if (AFieldInfo.DataType == TGSPDataType.dtString || AFieldInfo.DataType == TGSPDataType.dtText)
            {
                LTargetFieldSchema.StrLength = (ushort)(AFieldInfo.StrLength);
            }
            LTargetFieldSchema.IgnoreZero = AFieldInfo.IgnoreZero;
            LTargetFieldSchema.TrimSpace = AFieldInfo.TrimSpace;
            LTargetFieldSchema.CaseSensitive = AFieldInfo.CaseSensitive;
            // These flags and messages are only set from the info, never cleared. When the info
            // leaves them false or empty, whatever the field was created with stays.
            if (AFieldInfo.IsUnique)
            {
                LTargetFieldSchema.IsUnique = true;
            }
            if (!String.IsNullOrEmpty(AFieldInfo.IsUniqueErrMsg))
            {
                LTargetFieldSchema.IsUniqueErrMsg = AFieldInfo.IsUniqueErrMsg;
            }
            if (AFieldInfo.Required)
            {
                LTargetFieldSchema.Required = true;
            }
            if (!String.IsNullOrEmpty(AFieldInfo.RequiredErrMsg))
            {
                LTargetFieldSchema.RequiredErrMsg = AFieldInfo.RequiredErrMsg;
            }
            // Only the lookup source that matches LookupKind is copied. Description and result go
            // with table and SQL lookups, while condition and null text go with every lookup kind.
            if (AFieldInfo.LookupKind != TGSPLookupKind.lkNone)
            {
                //LookupTableName和LookupList只能选其一
                switch (AFieldInfo.LookupKind)
                {
                    case TGSPLookupKind.lkTable:
                        LTargetFieldSchema.LookupTableName = AFieldInfo.LookupTableName;
                        break;
                    case TGSPLookupKind.lkList:
                        LTargetFieldSchema.LookupList = AFieldInfo.LookupList;
                        break;
                    case TGSPLookupKind.lkSQL:
                        LTargetFieldSchema.LookupSQL = AFieldInfo.LookupSQL;
                        break;
                }
                if (AFieldInfo.LookupKind != TGSPLookupKind.lkList) //LookupDescription 只对LookupTableName/LookupSQL有效。
                {
                    LTargetFieldSchema.LookupDescription = AFieldInfo.LookupDescription;
                    LTargetFieldSchema.LookupResult = AFieldInfo.LookupResult;
                }
                LTargetFieldSchema.LookupCondition = AFieldInfo.LookupCondition;
                LTargetFieldSchema.LookupNullStr = AFieldInfo.LookupNullStr;
            }
            if (!String.IsNullOrEmpty(AFieldInfo.DefaultExpr))
            {
                LTargetFieldSchema.DefaultExpr = AFieldInfo.DefaultExpr;
            }
            if (!String.IsNullOrEmpty(AFieldInfo.ReadonlyExpr))
            {
                LTargetFieldSchema.ReadonlyExpr = AFieldInfo.ReadonlyExpr;
            }
            // These casts hold because the field was created with AFieldInfo.FieldKind. For
            // fkNullExprData, NullExpr is set a second time with the same value.
            switch (AFieldInfo.FieldKind)
            {
                case TGSPFieldKind.fkForeignKey:     // 外键
                    TGSPForeignKeyFieldSchema LForeignKeyFieldSchema = (TGSPForeignKeyFieldSchema)LTargetFieldSchema;
                    LForeignKeyFieldSchema.Aggregate = AFieldInfo.Aggregate;
                    LForeignKeyFieldSchema.Relationship = AFieldInfo.Relationship;
                    LForeignKeyFieldSchema.MasterTableName = AFieldInfo.MasterTableName;
                    LForeignKeyFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                    break;
                case TGSPFieldKind.fkNullExprData:     // 空表达式，会编译
                    TGSPNullExprDataFieldSchema LNullExprDataFieldSchema = (TGSPNullExprDataFieldSchema)LTargetFieldSchema;
                    LNullExprDataFieldSchema.NullExpr = AFieldInfo.Expression;
                    LNullExprDataFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                    break;
                case TGSPFieldKind.fkNormalData:     // 普通数据
                    TGSPNormalDataFieldSchema LNormalDataFieldSchema = (TGSPNormalDataFieldSchema)LTargetFieldSchema;
                    LNormalDataFieldSchema.IsIndexField = AFieldInfo.IsIndexField;
                    LNormalDataFieldSchema.Constraint = AFieldInfo.Constraint;
                    LNormalDataFieldSchema.ConstraintErrMsg = AFieldInfo.ConstraintErrMsg;
                    break;
                case TGSPFieldKind.fkEnum:     // 枚举
                    ((TGSPEnumFieldSchema)LTargetFieldSchema).EnumNames = AFieldInfo.EnumNames;
                    break;
            }
        }

        /// <summary>
        /// Clears the five rule lists copied from the source. With ADiscardMacroDefs it also drops
        /// custom macros, row references and the key-value macro settings. Without it, custom
        /// macros stay as copied and are later pruned by DoCheckRefValidaty_DoCheckCustomMacroDefs.
        /// </summary>
        public void BuildTableSchema_DoRemoveRuleDefs(TGSPTableSchema ATableSchema, bool ADiscardMacroDefs)
        {
            ATableSchema.InsertRuleDefs.Clear();
            ATableSchema.DeleteRuleDefs.Clear();
            ATableSchema.MoveRuleDefs.Clear();
            ATableSchema.ModifyRuleDefs.Clear();
            ATableSchema.ReadonlyRuleDefs.Clear();
            if (ADiscardMacroDefs)
            {
                ATableSchema.CustomMacroDefs.Clear();
                ATableSchema.RowRefEnable = false;
                ATableSchema.KeyValueMacroDef.CodeFieldName = "";
                ATableSchema.KeyValueMacroDef.DescriptionFieldName = "";
                ATableSchema.KeyValueMacroDef.ValueFieldName = "";
                ATableSchema.KeyValueMacroFriendTableNames = "";
            }
        }

        /// <summary>
        /// Adds each sub-model rule to the schema list through Insert(-1), copying its constraint,
        /// message and remark.
        /// </summary>
        public void BuildTableSchema_DoAddRuleDefs_DoAddRuleDef(TGSPSubModelRuleDefs ASubModelRuleDefs, TGSPRuleDefs ARuleDefs)
        {
            for (int I = 0; I < ASubModelRuleDefs.Count; I++)
            {
                IGSPRuleDef LRuleDef = ARuleDefs.Insert(-1);
                LRuleDef.Constraint = ASubModelRuleDefs[I].Constraint;
                LRuleDef.ConstraintErrMsg = ASubModelRuleDefs[I].ConstraintErrMsg;
                LRuleDef.Remark = ASubModelRuleDefs[I].Remark;
            }
        }

        /// <summary>
        /// Readonly rules also carry a field constraint, so each entry is cast to
        /// TGSPSubModelReadonlyRuleDef to read it; the rule's Constraint becomes the record
        /// constraint.
        /// </summary>
        public void BuildTableSchema_DoAddRuleDefs_DoAddReadonlyRuleDef(TGSPSubModelRuleDefs ASubModelRuleDefs, IGSPReadonlyRuleDefs ARuleDefs)
        {
            for (int I = 0; I < ASubModelRuleDefs.Count; I++)
            {
                IGSPReadonlyRuleDef LRuleDef = ARuleDefs.Insert(-1);
                LRuleDef.FieldConstraint = ((TGSPSubModelReadonlyRuleDef)ASubModelRuleDefs[I]).FieldConstraint;
                LRuleDef.RecordConstraint = ASubModelRuleDefs[I].Constraint;
                LRuleDef.ConstraintErrMsg = ASubModelRuleDefs[I].ConstraintErrMsg;
                LRuleDef.Remark = ASubModelRuleDefs[I].Remark;
            }
        }

        /// <summary>
        /// For source tables this runs after the copied rules were cleared, so the target ends up
        /// with only the sub-model's rules.
        /// </summary>
        public void BuildTableSchema_DoAddRuleDefs(TGSPTableSchema ATableSchema, TGSPSubModelTableInfo ATableInfo)
        {
            BuildTableSchema_DoAddRuleDefs_DoAddRuleDef(ATableInfo.InsertRuleDefs, ATableSchema.InsertRuleDefs);
            BuildTableSchema_DoAddRuleDefs_DoAddRuleDef(ATableInfo.DeleteRuleDefs, ATableSchema.DeleteRuleDefs);
            BuildTableSchema_DoAddRuleDefs_DoAddRuleDef(ATableInfo.MoveRuleDefs, ATableSchema.MoveRuleDefs);
            BuildTableSchema_DoAddRuleDefs_DoAddRuleDef(ATableInfo.ModifyRuleDefs, ATableSchema.ModifyRuleDefs);
            BuildTableSchema_DoAddRuleDefs_DoAddReadonlyRuleDef(ATableInfo.ReadonlyRuleDefs, ATableSchema.ReadonlyRuleDefs);
        }

        // First copy original fields.
        // Second apply additional field property to original field.
        // Third add additional field to compile informations.
        // Last add additional to table schema
        private void BuildTableSchema(TGSPTableSchema ASourceTableSchema, TGSPTableSchema ATargetTableSchema, TGSPSubModelTableInfo ATableInfo)
        {
            // Fills ATargetTableSchema. A null source means a new table, built only from new
            // fields; otherwise the source schema is assigned, renamed, stripped of rules and
            // paired. Fields are then rebuilt from scratch in FieldInfos order. A name starting
            // with '*' turns on match-all, which appends every source field not yet named after
            // all listed fields, wherever the '*' entry appears. Rule lists of the target's nested
            // tables are cleared last.
            int I;
            TGSPFieldSchema LSourceFieldSchema, LTargetFieldSchema;
            bool LIsNewTable, useMatchAll;
            List<String> LexistedField = new List<String>();
            LIsNewTable = ASourceTableSchema == null;
            if (LIsNewTable)
            {
                ATargetTableSchema.ApplyUpdateEnabled = false;
                ATargetTableSchema.FullName = ATableInfo.ResultTableName;
            }
            else
            {
                ATargetTableSchema.Assign(ASourceTableSchema);
                ATargetTableSchema.FullName = ATableInfo.ResultTableName;
                ATargetTableSchema.ApplyUpdateEnabled = ATableInfo.ApplyUpdateEnable;
                BuildTableSchema_DoRemoveRuleDefs(ATargetTableSchema, ATableInfo.DiscardMacroDefs);
                BuildTableSchema_DoSetTableSchemaPairs(ASourceTableSchema, ATargetTableSchema);
            }
            // Sub-model rules are added for both new and existing tables.
            BuildTableSchema_DoAddRuleDefs(ATargetTableSchema, ATableInfo);

            if (!String.IsNullOrEmpty(ATableInfo.DisplayName))
            {
                ATargetTableSchema.DisplayName = ATableInfo.DisplayName;
            }
            if (!String.IsNullOrEmpty(ATableInfo.AliasName))
            {
                ATargetTableSchema.AliasName = ATableInfo.AliasName;
            }
            if (!String.IsNullOrEmpty(ATableInfo.Catalog))
            {
                ATargetTableSchema.Catalog = ATableInfo.Catalog;
            }
            // A PrimaryKeyMinVal of 1 is treated as not set, so the copied or default value stays.
            if (ATableInfo.PrimaryKeyMinVal != 1)
            {
                ATargetTableSchema.PrimaryKeyMinVal = ATableInfo.PrimaryKeyMinVal;
            }
            if (!String.IsNullOrEmpty(ATableInfo.ExtData))
            {
                ATargetTableSchema.ExtData = ATableInfo.ExtData;
            }
            ATargetTableSchema.CommandEnable = ATableInfo.CommandEnable;
            // The fields copied by Assign are discarded, and only the loop below decides which
            // fields the target has.
            ATargetTableSchema.FieldSchemas.Clear();
            useMatchAll = false;
            for (I = 0; I < ATableInfo.FieldInfos.Count; I++)
            {
                TGSPSubModelFieldInfo LFieldInfo = ATableInfo.FieldInfos[I];
                if (!LFieldInfo.IsNewField)
                {
                    if (LIsNewTable)
                    {
                        // A new table has no source fields, so it accepts only new fields.
                        BRITETIXException.BRITETIXError("新表只允许定义新字段", -1);
                    }
                    if (LFieldInfo.FieldName.Length > 0 && LFieldInfo.FieldName[0] == '*')
                    {
                        useMatchAll = true;
                        // LexistedField is passed to the helper, and any name in it when the
                        // match-all loop runs is skipped. A false result is reported as a missing
                        // field.
                        if (!BRITETIXHelper.ExtractMatchAllFieldNames(LFieldInfo.FieldName, LexistedField))
                        {
                            BRITETIXException.BRITETIXErrorFmt(String.Format("表[{0}]字段名[{1}]对应字段不存在", ASourceTableSchema.FullName, LFieldInfo.FieldName), -1);
                        }
                    }
                    else
                    {
                        BuildTableSchema_DoCreateExistField(ASourceTableSchema, ATargetTableSchema, LFieldInfo);
                        // Recorded so match-all does not add the same source field a second time.
                        LexistedField.Add(LFieldInfo.FieldName);
                    }
                }
                else // 即新字段
                {
                    BuildTableSchema_DoCreateNewField(ASourceTableSchema, ATargetTableSchema, ATableInfo, LFieldInfo);
                    // A new field's name is recorded too, so match-all does not add a source field
                    // of the same name.
                    LexistedField.Add(LFieldInfo.FieldName);
                }
            }
            if (useMatchAll)			    //建立其余没有添加过的字段定义
            {
                BRITETIXDebug.Assert(ASourceTableSchema != null, "");
                for (I = 0; I < ASourceTableSchema.FieldSchemas.Count; I++)
                {
                    LSourceFieldSchema = ASourceTableSchema.FieldSchemas[I];
                    if (LexistedField.IndexOf(LSourceFieldSchema.FieldName) == -1)
                    {
                        // Match-all copies fields without UsePropNames overrides. Unlike
                        // BuildTableSchema_DoCreateExistField, it leaves computed columns in
                        // nested tables as they are.
                        LTargetFieldSchema = (TGSPFieldSchema)ATargetTableSchema.FieldSchemas.Add(LSourceFieldSchema.FieldKind);
                        LTargetFieldSchema.Assign(LSourceFieldSchema);
                        LTargetFieldSchema.ApplyUpdateEnabled = true;
                        if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkCalc)
                        {
                            ((IGSPCalcFieldSchema)LTargetFieldSchema).CalcResultApplyUpdateEnabled = true;
                        }
                        else if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
                        {
                            ((IGSPNullExprDataFieldSchema)LTargetFieldSchema).CalcResultApplyUpdateEnabled = true;
                        }
                        TargetFieldSchemaHash.Add(LTargetFieldSchema, LSourceFieldSchema); // 需要以原字段定义回填公式或宏
                        if (LSourceFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                        {
                            BuildTableSchema_DoSetTableSchemaPairs(LSourceFieldSchema.NestedTableSchema, LTargetFieldSchema.NestedTableSchema);
                        }
                    }
                }
            }
            // 清除嵌入表中的规则定义
            for (I = 0; I < ATargetTableSchema.FieldCount; I++)
            {
                // This covers nested tables coming from both explicit fields and match-all fields.
                TGSPFieldSchema LTargetFieldSchema1 = ATargetTableSchema.FieldSchemas[I];
                if (LTargetFieldSchema1.FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    BuildTableSchema_DoRemoveRuleDefs(LTargetFieldSchema1.NestedTableSchema, ATableInfo.DiscardMacroDefs);
                }
            }
        }
         
        #endregion

        #region 检查子模型表间的引用关系的合法性
        /// <summary>
        /// Resolves a master table name, which may carry a database prefix, in the target model,
        /// with ATable passed to FindTable. Null means the master was not carried into the
        /// sub-model.
        /// </summary>
        public TGSPTableSchema DoCheckRefValidaty_FindTableSchema(TGSPModel ATargetModel, TGSPTable ATable, String ATableName)
        {
            TGSPTableSchema result;
            string resultDatabaseName, resultTableName;
            BRITETIXHelper.ExtractTableName(ATableName, out resultDatabaseName, out resultTableName, false);
            TGSPTable LTable = ATargetModel.FindTable(resultDatabaseName, resultTableName, ATable);
            if (LTable != null)
            {
                result = LTable.TableSchema;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Turns foreign keys whose master table is missing from the sub-model into plain
        /// long-integer data, so the copied key values remain but no longer point at a table. Keys
        /// declared as new fields in the sub-model are left alone. Only schemas whose Owner is a
        /// TGSPTable are checked. When the field has a source mapping, the mapping is re-keyed to
        /// the replacing field object so DoAppendRecord still copies the value.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckForeignKeyDefs(TGSPModel ATargetModel, TGSPSubModelInfo ASubModelInfo, TGSPTableSchema ATableSchema)
        {
            int I;
            TGSPSubModelFieldInfo LSubModelFieldInfo = null;
            for (I = 0; I < ATableSchema.FieldSchemas.Count; I++)
            {
                TGSPFieldSchema LTargetFieldSchema = ATableSchema.FieldSchemas[I];
                if (LTargetFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey)
                {
                    // The table info is found by the schema's result database and full name. A
                    // field without an info entry counts as copied.
                    LSubModelFieldInfo = ASubModelInfo.TableInfos.FindByResult(ATableSchema.Database.Name, ATableSchema.FullName).FieldInfos.Find(LTargetFieldSchema.FieldName);
                    if (LSubModelFieldInfo == null || !LSubModelFieldInfo.IsNewField)
                    {
                        string LMasterTableName = ((TGSPForeignKeyFieldSchema)LTargetFieldSchema).MasterTableName;
                        if ((ATableSchema.Owner is TGSPTable))
                        {
                            TGSPTableSchema LMasterTableSchema = DoCheckRefValidaty_FindTableSchema(ATargetModel, (TGSPTable)(ATableSchema.Owner), LMasterTableName);
                            if (LMasterTableSchema == null)
                            {
                               object LSourceFieldSchema = this.TargetFieldSchemaHash[LTargetFieldSchema];
                               ATableSchema.FieldSchemas.ChangeFieldKind(I, TGSPFieldKind.fkNormalData);// 改为一般数据
                                if (LSourceFieldSchema != null)
                                {
                                    TargetFieldSchemaHash.ChangeKey(LTargetFieldSchema, ATableSchema.FieldSchemas[I]);
                                }
                                ATableSchema.FieldSchemas[I].DataType = TGSPDataType.dtLongInt;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the check to every top-level table and to each nested-table schema one level
        /// down.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckForeignKeyDefs(TGSPModel ATargetModel, TGSPSubModelInfo ASubModelInfo)
        {
            foreach (TGSPTable table in ATargetModel)
            {
                DoCheckRefValidaty_DoCheckForeignKeyDefs(ATargetModel, ASubModelInfo, table.TableSchema);
                foreach (TGSPFieldSchema f in table.TableSchema.FieldSchemas)
                {
                    if (f.FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        DoCheckRefValidaty_DoCheckForeignKeyDefs(ATargetModel, ASubModelInfo, f.NestedTableSchema);
                    }
                }
            }

        }

        /// <summary>
        /// Tells whether every variable a source parser refers to still exists in the sub-model; a
        /// null parser passes. Each variable's source table must have a paired target schema.
        /// Fields and parameters must exist there by code. A condition macro needs its field to
        /// exist and its own condition parser to pass, checked recursively. Table and record custom
        /// macros need a macro of that code in the target schema. Other variable kinds are not
        /// checked, and the first failure returns false.
        /// </summary>
        public bool DoCheckRefValidaty_DoCheckParser(TGSPParser AParser)
        {
            bool result;
            if (AParser == null)
            {
                result = true;
            }
            else
            {
                result = false;
                IGSPTableSchema LTableSchema;
                for (int I = 0; I < AParser.VarCount; I++)
                {
                    // Indexed with the source schema the variable belongs to; null means that
                    // table was not copied.
                    LTableSchema = TableSchemaPairs[AParser.VarInfos[I].TableSchema];
                    if (LTableSchema == null)
                    {
                        return result;
                    }
                    switch (AParser.VarInfos[I].RefVarType())
                    {
                        case TGSPRefVarType.rvtField:
                        case TGSPRefVarType.rvtParam:
                            if (LTableSchema.FieldSchemas.IndexOf(AParser.VarInfos[I].VarCode) == -1)
                            {
                                return result;
                            }
                            break;
                        case TGSPRefVarType.rvtConditionMacro:
                            if (LTableSchema.FieldSchemas.IndexOf(((TGSPRefConditionMacroInfo)AParser.VarInfos[I]).MacroDef.FieldSchema.FieldName) == -1)
                            {
                                return result;
                            }
                            if (!DoCheckRefValidaty_DoCheckParser(((TGSPRefConditionMacroInfo)AParser.VarInfos[I]).MacroDef.ConditionParser))
                            {
                                return result;
                            }
                            break;
                        case TGSPRefVarType.rvtTableCustomMacro:
                        case TGSPRefVarType.rvtRecordCustomMacro:
                            if (LTableSchema.CustomMacroDefs.IndexOf(AParser.VarInfos[I].VarCode) == -1)
                            {
                                return result;
                            }
                            break;
                    }
                }
                result = true;
            }
            return result;
        }

        public bool DoCheckRefValidaty_DoCheckCustomMacroDefs(TGSPTableSchema ATableSchema, TGSPTableSchema ASourceTableSchema)
        {
            bool result = false;
            for (int I = ATableSchema.CustomMacroDefs.Count - 1; I >= 0; I--)
            {
                int LSourceMacroIndex = ASourceTableSchema.CustomMacroDefs.IndexOf(ATableSchema.CustomMacroDefs[I].Code);
                BRITETIXDebug.Assert(LSourceMacroIndex != -1, "");
                TGSPParser LParser = ASourceTableSchema.CustomMacroDefs[LSourceMacroIndex].Parser;
                if (!DoCheckRefValidaty_DoCheckParser(LParser))
                {
                    ATableSchema.CustomMacroDefs.Delete(I);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Repeats the prune over all tables until a round deletes nothing, because a macro may
        /// refer to another macro that was just deleted. Example: macro X uses macro Y, and Y uses
        /// a field that was not copied. The first round deletes Y, and a later round deletes X if
        /// it was visited before Y. Nested tables are checked only when their top-level table has a
        /// source pair.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckCustomMacroDefs(TGSPModel ATargetModel)
        {
            TGSPTableSchema LTableSchema, LSourceTableSchema;
            bool result;
            do
            {
                result = true;
                foreach (TGSPTable table in ATargetModel)
                {
                    LSourceTableSchema = TableSchemaPairs[table.TableSchema];
                    if (LSourceTableSchema != null)
                    {
                        if (DoCheckRefValidaty_DoCheckCustomMacroDefs(table.TableSchema, LSourceTableSchema))
                        {
                            result = false;
                        }
                        foreach (TGSPFieldSchema f in table.TableSchema.FieldSchemas)
                        {
                            if (f.FieldKind == TGSPFieldKind.fkNestedTable)
                            {
                                LTableSchema = f.NestedTableSchema;
                                LSourceTableSchema = TableSchemaPairs[LTableSchema];
                                if (DoCheckRefValidaty_DoCheckCustomMacroDefs(LTableSchema, LSourceTableSchema))
                                {
                                    result = false;
                                }
                            }
                        }
                    }
                }
            }
            while (!result);
        }

        /// <summary>
        /// Demotes inherited calculated fields whose formula no longer resolves. A field counts as
        /// inherited when it maps to a source calc field with the same CalcExpr, so an overridden
        /// formula is left alone. The demoted field becomes normal data, keeps its mapping through
        /// ChangeKey and turns on ApplyUpdateEnabled. DoAppendRecord then copies the stored source
        /// value, since it skips only calculated fields.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckCalcFields(TGSPTableSchema ATableSchema)
        {
            for (int I = 0; I < ATableSchema.FieldSchemas.Count; I++)
            {
                TGSPFieldSchema LTargetFieldSchema = ATableSchema.FieldSchemas[I];
                TGSPCalcFieldSchema LSourceCalcFieldSchema;
                object fieldSchema;
                fieldSchema = TargetFieldSchemaHash[LTargetFieldSchema];
                if (fieldSchema != null && LTargetFieldSchema.FieldKind == TGSPFieldKind.fkCalc && fieldSchema is TGSPCalcFieldSchema)
                {
                    LSourceCalcFieldSchema = (TGSPCalcFieldSchema)fieldSchema;
                    // 表达式相等表示是引用原公式定义
                    if (LSourceCalcFieldSchema.CalcExpr == ((TGSPCalcFieldSchema)LTargetFieldSchema).CalcExpr && !DoCheckRefValidaty_DoCheckParser(LSourceCalcFieldSchema.Parser))
                    {
                        ATableSchema.FieldSchemas.ChangeFieldKind(I, TGSPFieldKind.fkNormalData);   // 表达式中的引用丢失，改为一般数据
                        TargetFieldSchemaHash.ChangeKey(LTargetFieldSchema, ATableSchema.FieldSchemas[I]);
                        ATableSchema.FieldSchemas[I].ApplyUpdateEnabled = true;
                    }
                }
            }
        }

        public void DoCheckRefValidaty_DoCheckCalcField(TGSPModel ATargetModel)
        {
            foreach (TGSPTable table in ATargetModel)
            {
                DoCheckRefValidaty_DoCheckCalcFields(table.TableSchema);
                foreach (TGSPFieldSchema f in table.TableSchema.FieldSchemas)
                {
                    if (f.FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        DoCheckRefValidaty_DoCheckCalcFields(f.NestedTableSchema);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same demotion to null-expression fields. A field counts as inherited from a
        /// source null-expression field with the same NullExpr, or from a source calc field whose
        /// CalcExpr became this NullExpr through a FieldKind override. In either case a failing
        /// source parser turns the field into normal data.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckNullExprDataField(TGSPTableSchema ATableSchema)
        {
            for (int i = 0; i < ATableSchema.FieldSchemas.Count; i++)
            {
                TGSPFieldSchema LTargetFieldSchema = ATableSchema.FieldSchemas[i];
                TGSPCalcFieldSchema LSourceFieldSchemaCalcFieldSchema;
                TGSPNullExprDataFieldSchema LSourceCalcFieldSchema;
                object targetFieldSchema;
                // 如果是空表达式，那么对应原定义必须是空表达式，否则认为原定义中的NullExpr属性被清空了
                // 此时将附属定义改为一般数据对应的定义
                targetFieldSchema = TargetFieldSchemaHash[LTargetFieldSchema];
                //NullExpr check
                if (targetFieldSchema != null && LTargetFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData && targetFieldSchema is TGSPNullExprDataFieldSchema)
                {
                    LSourceCalcFieldSchema = (TGSPNullExprDataFieldSchema)targetFieldSchema;
                    // 表达式相等表示是引用原公式定义
                    if (LSourceCalcFieldSchema.NullExpr == ((TGSPNullExprDataFieldSchema)LTargetFieldSchema).NullExpr && !DoCheckRefValidaty_DoCheckParser(LSourceCalcFieldSchema.Parser))
                    {
                        ATableSchema.FieldSchemas.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);   // 表达式中的引用丢失，改为一般数据
                        TargetFieldSchemaHash.ChangeKey(LTargetFieldSchema, ATableSchema.FieldSchemas[i]);
                        ATableSchema.FieldSchemas[i].ApplyUpdateEnabled = true;
                    }
                }
                //converted calcExpr data field to nullexpr data field
                else if (targetFieldSchema != null && LTargetFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData && targetFieldSchema is TGSPCalcFieldSchema)
                {
                    LSourceFieldSchemaCalcFieldSchema = (TGSPCalcFieldSchema)targetFieldSchema;
                    // 表达式相等表示是引用原公式定义
                    if (LSourceFieldSchemaCalcFieldSchema.CalcExpr == ((TGSPNullExprDataFieldSchema)LTargetFieldSchema).NullExpr && !DoCheckRefValidaty_DoCheckParser(LSourceFieldSchemaCalcFieldSchema.Parser))
                    {
                        ATableSchema.FieldSchemas.ChangeFieldKind(i, TGSPFieldKind.fkNormalData);   // 表达式中的引用丢失，改为一般数据
                        TargetFieldSchemaHash.ChangeKey(LTargetFieldSchema, ATableSchema.FieldSchemas[i]);
                        ATableSchema.FieldSchemas[i].ApplyUpdateEnabled = true;
                    }
                }
            }
        }

        public void DoCheckRefValidaty_DoCheckNullExprDataField(TGSPModel ATargetModel)
        {
            foreach (TGSPTable table in ATargetModel)
            {
                DoCheckRefValidaty_DoCheckNullExprDataField(table.TableSchema);
                foreach (TGSPFieldSchema f in table.TableSchema.FieldSchemas)
                {
                    if (f.FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        DoCheckRefValidaty_DoCheckNullExprDataField(f.NestedTableSchema);
                    }
                }
            }
        }

        /// <summary>
        /// Drops field-level references that did not survive the copy. Readonly and default
        /// expressions are cleared when their source parsers fail. A table lookup is switched off
        /// when its lookup table was not copied or when its description, result or condition parser
        /// fails. Only entries mapped to a source field schema are checked; fields backed by a
        /// parser are skipped.
        /// </summary>
        public void DoCheckRefValidaty_DoCheckFieldRefRule(TGSPTableSchema ATableSchema)
        {
            for (int I = 0; I < ATableSchema.FieldSchemas.Count; I++)
            {
                TGSPFieldSchema LTargetFieldSchema = ATableSchema.FieldSchemas[I];
                TGSPFieldSchema LSourceFieldSchema;
                object targetFieldSchema;
                targetFieldSchema = TargetFieldSchemaHash[LTargetFieldSchema];
                if (targetFieldSchema != null && targetFieldSchema is TGSPFieldSchema)
                {
                    LSourceFieldSchema = (TGSPFieldSchema)targetFieldSchema;
                    if (!DoCheckRefValidaty_DoCheckParser(LSourceFieldSchema.ReadonlyParser))
                    {
                        LTargetFieldSchema.ReadonlyExpr = "";
                    }
                    if (!DoCheckRefValidaty_DoCheckParser(LSourceFieldSchema.DefaultExprParser))
                    {
                        LTargetFieldSchema.DefaultExpr = "";
                    }
                    if (LSourceFieldSchema.LookupKind == TGSPLookupKind.lkTable)
                    {
                        if (TableSchemaPairs[LSourceFieldSchema.LookupTableSchema] == null)
                        {
                            LTargetFieldSchema.LookupKind = TGSPLookupKind.lkNone;
                        }
                        else if (!DoCheckRefValidaty_DoCheckParser(LSourceFieldSchema.LookupDescriptionParser) ||
                                !DoCheckRefValidaty_DoCheckParser(LSourceFieldSchema.LookupResultParser) ||
                                !DoCheckRefValidaty_DoCheckParser(LSourceFieldSchema.LookupConditionParser))
                        {
                            LTargetFieldSchema.LookupKind = TGSPLookupKind.lkNone;
                        }
                    }
                }
            }
        }

        public void DoCheckRefValidaty_DoCheckFieldRefRule(TGSPModel ATargetModel)
        {
            foreach (TGSPTable table in ATargetModel)
            {
                DoCheckRefValidaty_DoCheckFieldRefRule(table.TableSchema);
                foreach (TGSPFieldSchema f in table.TableSchema.FieldSchemas)
                {
                    if (f.FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        DoCheckRefValidaty_DoCheckFieldRefRule(f.NestedTableSchema);
                    }
                }
            }
        }

        /// <summary>
        /// Custom macros are pruned before the field checks, so those checks test macro references
        /// against the pruned lists. AForceForeignKey keeps foreign keys even when their master
        /// table is missing.
        /// </summary>
        private void DoCheckRefValidaty(TGSPModel ATargetModel, TGSPSubModelInfo ASubModelInfo, bool AForceForeignKey)
        {
            if (!AForceForeignKey)
            {
                DoCheckRefValidaty_DoCheckForeignKeyDefs(ATargetModel, ASubModelInfo);
            }
            DoCheckRefValidaty_DoCheckCustomMacroDefs(ATargetModel);
            DoCheckRefValidaty_DoCheckCalcField(ATargetModel);
            DoCheckRefValidaty_DoCheckNullExprDataField(ATargetModel);
            DoCheckRefValidaty_DoCheckFieldRefRule(ATargetModel);
        }
        #endregion

        #region 建立子模型的表 - CreateTable方法分解
        /// <summary>
        /// Creates one target table. A new table is a property table or a normal table, as the info
        /// says; otherwise the source table must exist and its kind is copied. The target database
        /// defaults to "Business" and is created when missing, taking alias, display name and
        /// constants from the source database when there is one. The schema is built before the
        /// table is added to its database.
        /// </summary>
        private void CreateTable(TGSPModel ASourceModel, TGSPModel ATargetModel, TGSPSubModelTableInfo ATableInfo)
        {
            BRITETIXDebug.Assert(ATargetModel.Mode == TGSPMode.gmDesign, "");
            // A result table name may be used only once in the target model.
            if (ATargetModel.FindTable(ATableInfo.ResultDatabaseName, ATableInfo.ResultTableName) != null)
            {
                BRITETIXException.BRITETIXErrorFmt(String.Format("表名称[{0}]已存在", ATableInfo.ResultFullName), -1);
            }

            TGSPTable LSourceTable, LTargetTable;
            IGSPDatabase LTargetDatabase;
            TGSPTableKind LTableKind;
            if (ATableInfo.IsNewTable)
            {
                LSourceTable = null;
                if (ATableInfo.IsPropTable)
                {
                    LTableKind = TGSPTableKind.tkPropTable;
                }
                else
                {
                    LTableKind = TGSPTableKind.tkNormalTable;
                }
            }
            else
            {
                LSourceTable = ASourceModel.FindTable(ATableInfo.SourceDatabaseName, ATableInfo.SourceTableName);
                if (LSourceTable == null)
                {
                    BRITETIXException.BRITETIXErrorFmt(String.Format("表名{0}非法，", ATableInfo.SourceFullName), -1);
                }
                LTableKind = LSourceTable.TableKind;
            }
            string resultDatabaseName;
            if (String.IsNullOrEmpty(ATableInfo.ResultDatabaseName))
            {
                resultDatabaseName = "Business";
            }
            else
            {
                resultDatabaseName = ATableInfo.ResultDatabaseName;
            }
            LTargetDatabase = ATargetModel.Find(resultDatabaseName);
            if (LTargetDatabase == null)
            {
                LTargetDatabase = ATargetModel.New(resultDatabaseName, "");
                if (LSourceTable != null)
                {
                    LTargetDatabase.AliasName = LSourceTable.Database.AliasName;
                    LTargetDatabase.DisplayName = LSourceTable.Database.DisplayName;
                    LTargetDatabase.ConstDefs.Assign(LSourceTable.Database.ConstDefs);
                }
                ATargetModel.Add(LTargetDatabase);
            }
            LTargetTable = ModelIntf2Obj.ImplObjOf(LTargetDatabase.Tables.New(LTableKind));
            if (!ATableInfo.IsNewTable)
            {
                BuildTableSchema(LSourceTable.TableSchema, LTargetTable.TableSchema, ATableInfo);
            }
            else
            {
                BuildTableSchema(null, LTargetTable.TableSchema, ATableInfo);
            }
            LTargetDatabase.Tables.Add(LTargetTable);
        }

        /// <summary>
        /// Copies one chosen source record into ATargetTable. A property table reuses its first
        /// record, and only other tables get a new record appended. Calculated fields are skipped.
        /// Every other field with a TargetFieldSchemaHash entry is filled either from the mapped
        /// source field by index or by evaluating a parser on the source record. Fields without an
        /// entry keep their new-record values.
        /// </summary>
        private void DoAppendRecord(TGSPRecord ASourceRecord, TGSPTable ATargetTable, TGSPRefProviders ARefProviders, BraletorHashtable ARecordHash)
        {
            BRITETIXDebug.Assert(ASourceRecord.Table != ATargetTable, "");
            int I, J, K, LFieldIndex;
            TGSPFieldSchema LFieldSchema;
            TGSPRecord LTargetRecord;
            if (ATargetTable.TableKind == TGSPTableKind.tkPropTable)
            {
                LTargetRecord = ATargetTable[0];
            }
            else
            {
                LTargetRecord = ATargetTable.CreateRecord();
            }
            for (I = 0; I < ATargetTable.TableSchema.FieldSchemas.Count; I++)
            {
                LFieldSchema = ATargetTable.TableSchema.FieldSchemas[I];
                if (LFieldSchema.FieldKind != TGSPFieldKind.fkCalc)
                {
                    TGSPField LTargetRecordField = BRITETIXModelUtils.ProxyField(LTargetRecord, I, false);
                    object TargetFieldSchemaObject = this.TargetFieldSchemaHash[LFieldSchema];
                    if (TargetFieldSchemaObject != null)
                    {
                        if (TargetFieldSchemaObject is TGSPFieldSchema)
                        {

                            LFieldIndex = ((TGSPFieldSchema)TargetFieldSchemaObject).Index;
                            TGSPField LSourceFieldField = BRITETIXModelUtils.ProxyField(ASourceRecord, LFieldIndex, false);
                            // A foreign key whose master record was not chosen is set to null, so
                            // the copied record does not keep a key to a master outside the
                            // sub-model.
                            if (LFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey && LSourceFieldField.FieldKind == TGSPFieldKind.fkForeignKey &&
                                (LSourceFieldField.MasterRecord == null || !ARecordHash.ContainsKey(LSourceFieldField.MasterRecord)))
                            {
                                LTargetRecordField.IsNull = true;
                            }
                            else
                            {
                                LTargetRecordField.DoAssignData(LSourceFieldField);
                            }
                            // Expression fields demoted to strings receive the source expression
                            // text rather than its value.
                            if (LSourceFieldField.FieldKind == TGSPFieldKind.fkExpr)
                            {
                                if (LTargetRecordField.FieldKind != TGSPFieldKind.fkExpr)
                                {
                                    BRITETIXDebug.Assert(LTargetRecordField.FieldSchema.DataType == TGSPDataType.dtString, "");
                                    LTargetRecordField.AsString = LSourceFieldField.Expression;
                                }
                            }
                            else if (LSourceFieldField.FieldKind == TGSPFieldKind.fkNestedTable)
                            {
                                // Expression columns in a nested table were demoted by
                                // BuildTableSchema_DoCreateExistField. After the nested data is
                                // assigned, each such column is overwritten row by row with the
                                // source expression text at the same column position.
                                BRITETIXDebug.Assert(LTargetRecordField.FieldKind == TGSPFieldKind.fkNestedTable, "");
                                TGSPTable LSourceNestedTable = LSourceFieldField.AsTable;
                                TGSPTable LTargetNestedTable = LTargetRecordField.AsTable;
                                BRITETIXDebug.Assert(LTargetNestedTable.RecordCount == LSourceNestedTable.RecordCount, "");
                                for (J = 0; J < LSourceNestedTable.TableSchema.FieldSchemas.Count; J++)
                                {
                                    if (LSourceNestedTable.TableSchema.FieldSchemas[J].FieldKind == TGSPFieldKind.fkExpr)
                                    {
                                        for (K = 0; K < LTargetNestedTable.RecordCount; K++)
                                        {
                                            LTargetNestedTable[K].Fields(J).AsString = LSourceNestedTable[K].Fields(J).Expression;
                                        }
                                    }
                                }
                            }
                        }
                        else // TargetFieldSchemaObject is TGSPParser
                        {
                            // A new field with an Expression is evaluated against the source
                            // record with the shared providers, and the result is copied into the
                            // target field.
                            TGSPParser LCalcFieldExpr = (TGSPParser)TargetFieldSchemaObject;
                            ASourceRecord.Evaluate(LCalcFieldExpr, ARefProviders);
                            LTargetRecordField.DoAssignData(LCalcFieldExpr.ResultData);
                        }
                    }
                }
            }
            if (ATargetTable.TableKind != TGSPTableKind.tkPropTable)
            {
                ATargetTable.Append(LTargetRecord);
            }
        }
        #endregion

        #region 建立子模型 - Execute方法分解
        /// <summary>
        /// Makes the sub-model's parameters available to expressions on the source model. Each
        /// parameter is registered as a variable with its data type and value, and a "_ResultModel"
        /// variable points at the model being built. Execute disposes the returned list in its
        /// finally block.
        /// </summary>
        public System.Collections.Generic.List<IGSPVariable> Execute_RegisterParameters(TGSPModel ASourceModel, TGSPSubModelInfo ASubModelInfo, IGSPModel AResultModel)
        {
            System.Collections.Generic.List<IGSPVariable> LTempVariables = new System.Collections.Generic.List<IGSPVariable>();
            int I;
            IGSPVariable LTempVariable;
            for (I = 0; I < ASubModelInfo.Parameters.Count; I++)
            {
                TGSPSubModelParameter LSubModelParameter = ASubModelInfo.Parameters[I];
                LTempVariable = ASourceModel.RegisterVar(LSubModelParameter.Code, (byte)LSubModelParameter.DataType);
                LTempVariable.Value.Assign(LSubModelParameter.Value);
                LTempVariables.Add(LTempVariable);
            }
            LTempVariable = ASourceModel.RegisterVar("_ResultModel", TGEPDataType.dtInterface);
            LTempVariable.Value.AsInterface = AResultModel;
            LTempVariables.Add(LTempVariable);
            return LTempVariables;
        }

        /// <summary>
        /// Sorts each result table whose info names sort fields; Execute calls it only after
        /// records are added.
        /// </summary>
        public void DoSortTable(TGSPModel AResultModel, TGSPSubModelInfo ASubModelInfo)
        {
            for (int I = 0; I < ASubModelInfo.TableInfos.Count; I++)
            {
                TGSPSubModelTableInfo LTableInfo = ASubModelInfo.TableInfos[I];
                if (LTableInfo.SortFieldNames.Count > 0)
                {
                    AResultModel.TableByName(LTableInfo.ResultTableName, LTableInfo.ResultDatabaseName).Sort(LTableInfo.SortFieldNames.AsString);
                }
            }
        }

        /// <summary>
        /// Lets event handlers veto the build, returning true unless a handler clears it. With
        /// events disabled or no handlers, nothing runs and the build proceeds. Handlers run
        /// between BeginDoEvents and EndDoEvents, and the finally keeps that pairing when a handler
        /// throws. The first argument tells handlers whether a command mode is active.
        /// </summary>
        public bool DoBeforeGetSubModel(TGSPModel ASourceModel, IGSPSubModelInfo ASubModelInfo)
        {
            bool ReturnValue = true;
            if (!ASourceModel.EventEnabled)
            {
                return ReturnValue;
            }
            // 事件交由基础框架调，以便在基础框架中转换工作模式的切换为操作模式的切换，解决事件外挂内部临时切换工作模式的问题
            if (ASourceModel.ModelEventContainer.BeforeGetSubModelEventList.Count > 0)
            {
                ASourceModel.BeginDoEvents();
                try
                {
                    ASourceModel.FModelEventContainer.BeforeGetSubModelEventList.DoEvent(ASourceModel.DoCommandMode != TGSPDoCommandMode.dcmNone, ASourceModel, ASubModelInfo, ref ReturnValue);
                }
                finally
                {
                    ASourceModel.EndDoEvents();
                }
            }
            return ReturnValue;
        }

        /// <summary>
        /// Notifies handlers once the sub-model is built, using the same BeginDoEvents/EndDoEvents
        /// bracketing; nothing runs when events are disabled or no handler is registered.
        /// </summary>
        public void DoAfterGetSubModel(TGSPModel ASourceModel, IGSPModel ASubModel, IGSPSubModelInfo ASubModelInfo)
        {

            if (!ASourceModel.EventEnabled)
            {
                return;
            }
            if (ASourceModel.ModelEventContainer.AfterGetSubModelEventList.Count > 0)									// 事件交由基础框架调，以便在基础框架中转换工作模式的切换为操作模式的切换，解决事件外挂内部临时切换工作模式的问题
            {
                ASourceModel.BeginDoEvents();
                try
                {
                    ASourceModel.FModelEventContainer.AfterGetSubModelEventList.DoEvent(ASourceModel.DoCommandMode != TGSPDoCommandMode.dcmNone, ASourceModel, (TGSPModel)ASubModel, ASubModelInfo);
                }
                finally
                {
                    ASourceModel.EndDoEvents();
                }
            }
        }

        /// <summary>
        /// Runs the reference checks on a target model that already exists. The maps are rebuilt by
        /// name: each target table is paired with the source table of the same database and full
        /// name, and each of its fields with the source field of the same name. Nested schemas are
        /// not paired here. CompileInfoHash is left unset because the checks do not read it.
        /// </summary>
        public static void CheckRefValidaty(TGSPModel ASourceModel, TGSPModel ATargetModel, TGSPSubModelInfo ASubModelInfo, bool AForceForeignKey)
        {
            TGSPSubModelBuilder LSubModelBuilder;
            TGSPTable LSourceTable;
            TGSPFieldSchemas LTargetFieldSchemas;
            int I;
            TGSPFieldSchema LTargetFieldSchema;
            IGSPFieldSchema LSourceFieldSchema;
            BRITETIXDebug.Assert(ATargetModel.Mode == TGSPMode.gmDesign, "");
            LSubModelBuilder = new TGSPSubModelBuilder();
            LSubModelBuilder.TargetFieldSchemaHash = new TGSPSubModelFieldSchemaHash();
            LSubModelBuilder.TableSchemaPairs = new TGSPSubModelTableSchemaPairs();
            foreach (TGSPTable table in ATargetModel)
            {
                LSourceTable = ASourceModel.FindTable(table.Database.Name, table.FullName);
                if (LSourceTable != null)
                {
                    LSubModelBuilder.TableSchemaPairs.Add(LSourceTable.TableSchema, table.TableSchema); // 以下对表间公式引用关系有用
                    LTargetFieldSchemas = table.TableSchema.FieldSchemas;
                    for (I = 0; I < LTargetFieldSchemas.Count; I++)
                    {
                        LTargetFieldSchema = LTargetFieldSchemas[I];
                        LSourceFieldSchema = LSourceTable.TableSchema.FieldSchemas.Find(LTargetFieldSchema.FieldName);
                        if (LSourceFieldSchema != null)
                        {
                            LSubModelBuilder.TargetFieldSchemaHash.Add(LTargetFieldSchema, LSourceFieldSchema); // 以下对表间公式引用关系有用
                        }
                    }
                }
            }
            LSubModelBuilder.DoCheckRefValidaty(ATargetModel, ASubModelInfo, AForceForeignKey);
        }

        /// <summary>
        /// Builds and returns a sub-model of a runtime source model inside a source transaction;
        /// any exception rolls the transaction back and is rethrown. Pre-SQL runs first, then the
        /// before-event. If the event vetoes, null is returned, but post-SQL and EndTransaction
        /// still run. Otherwise tables are created, references are checked when ACheckValid is set,
        /// and unless ASchemaOnly the model switches to load mode and records are copied. Temporary
        /// variables are always disposed.
        /// </summary>
        public static TGSPModel Execute(TGSPModel ASourceModel, TGSPSubModelInfo ASubModelInfo, bool ALogCommand, bool ASchemaOnly = false, bool ACheckValid = true)
        {
            BRITETIXDebug.Assert(ASourceModel != null, "");
            BRITETIXDebug.Assert(ASubModelInfo != null, "");
            if (ASourceModel.Mode != TGSPMode.gmRuntime)
            {
                BRITETIXException.BRITETIXError("当前操作只能在运行期执行", -1);
            }
            TGSPModel ReturnValue = null;
            TGSPSubModelBuilder LSubModelBuilder = new TGSPSubModelBuilder();
            List<IGSPVariable> LTempVariables = null;
            try
            {
                LSubModelBuilder.CompileInfoHash = new TGSPSubModelCompileInfoHash(ASubModelInfo.TableInfos);
                LSubModelBuilder.TargetFieldSchemaHash = new TGSPSubModelFieldSchemaHash();
                LSubModelBuilder.TableSchemaPairs = new TGSPSubModelTableSchemaPairs();

                // The previous update count is kept and then restored by the inner finally,
                // whether the build succeeds or throws.
                int originalDoneCount = ASourceModel.Context.ProviderCenter.ClearUpdateCount();
                ASourceModel.BeginTransaction();
                ReturnValue = new TGSPModel(ALogCommand, ASourceModel.GEPEngine);
                // Registered before the inner try, so the outer finally disposes them even when
                // building fails.
                LTempVariables = LSubModelBuilder.Execute_RegisterParameters(ASourceModel, ASubModelInfo, ReturnValue);
                try
                {
                    // The result starts in design mode because CreateTable asserts it, and it
                    // moves to load mode only before records are copied.
                    ReturnValue.Mode = TGSPMode.gmDesign;
                    ReturnValue.Name = ASourceModel.Name;
                    ReturnValue.AliasName = ASourceModel.AliasName;
                    ReturnValue.DisplayName = ASourceModel.DisplayName;
                    ReturnValue.ConstDefs.Assign(ASourceModel.ConstDefs);
                    for (int i = 0; i < ASubModelInfo.PreSQLInfos.Count; i++)
                    {
                        // ASchemaOnly is passed on to each pre-SQL statement.
                        TGSPSQLExecutor.Execute(ASourceModel, ASubModelInfo.PreSQLInfos[i].SQLText, ASchemaOnly);
                    }
                    if (!LSubModelBuilder.DoBeforeGetSubModel(ASourceModel, ASubModelInfo))
                    {
                        // 建立子模型记录通过事件供外挂参与时，可能会产生异常，此时要确保释放已建立的子模型记录对象
                        // 由事件自行确保会通过ResultSubModel抛回
                        ReturnValue = null;
                    }
                    else
                    {
                        for (int i = 0; i < ASubModelInfo.TableInfos.Count; i++)
                        {
                            // All tables are created before any records are copied, so
                            // TableSchemaPairs is complete when sequence analysis resolves master
                            // tables.
                            LSubModelBuilder.CreateTable(ASourceModel, ReturnValue, ASubModelInfo.TableInfos[i]);
                        }
                        if (ACheckValid)
                        {
                            // ForceForeignKey comes from the table infos.
                            LSubModelBuilder.DoCheckRefValidaty(ReturnValue, ASubModelInfo, ASubModelInfo.TableInfos.ForceForeignKey);
                        }
                        if (!ASchemaOnly)
                        {
                            ReturnValue.Mode = TGSPMode.gmLoad;
                            LSubModelBuilder.BuildTableRecords(ASubModelInfo.TableInfos, ASourceModel, ReturnValue);
                        }
                        LSubModelBuilder.DoAfterGetSubModel(ASourceModel, ReturnValue, ASubModelInfo);
                    }
                    // Post-SQL runs on the source model even when the before-event vetoed the
                    // build.
                    for (int i = 0; i < ASubModelInfo.PostSQLInfos.Count; i++)
                    {
                        TGSPSQLExecutor.Execute(ASourceModel, ASubModelInfo.PostSQLInfos[i].SQLText, ASchemaOnly);
                    }
                }
                finally
                {
                    ASourceModel.Context.ProviderCenter.ResetUpdateCount(originalDoneCount);
                }
                // Sorting happens after the update count is restored, and only when records were
                // built.
                if (!ASchemaOnly && ReturnValue != null)
                {
                    LSubModelBuilder.DoSortTable(ReturnValue, ASubModelInfo);
                }

                ASourceModel.EndTransaction();

            }
            catch
            {
                // Any failure inside the outer try, including one from events or SQL, rolls back
                // the source transaction before the exception is rethrown.
                ASourceModel.Rollback();
                throw;
            }
            finally
            {
                // The variables were registered on the source model, so they are disposed here
                // whether or not the build succeeded.
                if (LTempVariables != null)
                {
                    for (int I = 0; I < LTempVariables.Count; I++)
                    {
                        LTempVariables[I].Dispose();
                    }
                    LTempVariables.Clear();
                }
            }
            return ReturnValue;
        }
        #endregion
    }
}
