/*
 * Makes a target model match a source model in databases, tables, field schemas, table-level
 * definitions and data, matching items by name at every level. Synchronize removes target
 * databases whose names are absent from the source. It then either syncs matching ones in place
 * through DoSyncDatabase, DoSyncTable and DoSyncFieldSchemas, or builds a missing one from the
 * source schema written to a memory stream. Each level then reorders the target into the source
 * order. Data is copied last and pairs databases by index, so the reordering must be finished
 * before it.
 */
using System;
using Braletor.Common.IO;
using Braletor.BRITETIX.Graph;
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 模型同步
    /// 
    /// 说明：同步功能主要是用于客户化历程全量升级，用于将研发历程中的模型数据同步至客户历程中
    /// </summary>
    public class TGSPModelSynchronize
    {
        
        public static void Synchronize(IGSPModel sourceModel, IGSPModel targetModel)
        {
            BRITETIXDebug.Assert(sourceModel != null, "");
            BRITETIXDebug.Assert(targetModel != null, "");

            // Target data is cleared first, in load mode, because all of it is copied again from
            // the source at the end. The schema edits that follow run in design mode.
            targetModel.Mode = TGSPMode.gmLoad;
            
            targetModel.ClearData();
            targetModel.Mode = TGSPMode.gmDesign;

            // Walks backwards so that deleting index i does not shift the databases that have not
            // yet been checked.
            for (int i = targetModel.DatabaseCount - 1; i >= 0; i--)
            {
                if (sourceModel.Find(targetModel[i].Name) == null)
                {
                    targetModel.Delete(i);
                }
            }

            // One buffer serves every new database schema and every data copy. Each use rewinds it
            // to position 0 before writing and again before reading back what was just written.
            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                for (int i = 0; i < sourceModel.DatabaseCount; i++)
                {
                    IGSPDatabase targetDatabase = targetModel.Find(sourceModel[i].Name);
                    if (targetDatabase != null)
                    {
                        DoSyncDatabase(sourceModel[i], targetDatabase);
                    }
                    else
                    {
                        // A database missing from the target is created blank, filled from the
                        // source schema through the stream, and only then added to the model.
                        targetDatabase = targetModel.New("", "");

                        stream.Flush();
                        stream.Position = 0;
                        TGSPDatabaseStreamBuilder.WriteSchema(stream, sourceModel[i]);
                        stream.Position = 0;
                        TGSPDatabaseStreamBuilder.ReadSchema(stream, targetDatabase);

                        targetModel.Add(targetDatabase);
                    }
                }

                // After the deletions and additions, every source name has a counterpart in the
                // target, so the two database counts are expected to be equal.
                BRITETIXDebug.Assert(sourceModel.DatabaseCount == targetModel.DatabaseCount, "");
                // 同步Database顺序
                for (int i = sourceModel.DatabaseCount - 1; i >= 0; i--)
                {
                    // Working from the last index down, the target database that has the name of
                    // source database i is moved to index i, so the target ends up in source
                    // order.
                    int targetIndex = targetModel.IndexOf(sourceModel[i].Name);
                    if (targetIndex != i)
                    {
                        // 调整Database顺序
                        targetModel.Move(targetIndex, i);
                    }
                }


                // Data is copied in load mode, and databases are paired by index rather than by
                // name, which depends on the reordering above.
                targetModel.Mode = TGSPMode.gmLoad;
                for (int i = 0; i < targetModel.DatabaseCount; i++)
                {

                    stream.Flush();
                    stream.Position = 0;
                    TGSPDatabaseStreamBuilder.WriteData(stream, sourceModel[i], true);

                    stream.Position = 0;
                    TGSPDatabaseStreamBuilder.ReadData(stream, targetModel[i], false);

                }
            }
            // The target is left in runtime mode once both its schema and its data match the
            // source.
            targetModel.Mode = TGSPMode.gmRuntime;
        }
        
        /// <summary>
        /// Aligns the tables of one database pair by FullName. It removes extra target tables,
        /// syncs existing ones in place, and creates missing ones of the source TableKind from a
        /// serialized schema. It then moves the target tables into source order.
        /// </summary>
        private static void DoSyncDatabase(IGSPDatabase sourceDatabase, IGSPDatabase targetDatabase)
        {
            // 同步Database中多余的Table
            for (int i = targetDatabase.Tables.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so that a deletion does not skip the next table.
                if (sourceDatabase.Tables.Find(targetDatabase.Tables[i].FullName) == null)
                {
                    targetDatabase.Tables.Delete(i);
                }
            }

            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                for (int i = 0; i < sourceDatabase.Tables.Count; i++)
                {
                    IGSPTable targetTable = targetDatabase.Tables.Find(sourceDatabase.Tables[i].FullName);
                    if (targetTable != null)
                    {
                        DoSyncTable(sourceDatabase.Tables[i], targetTable);
                    }
                    else
                    {
                        // A new table must have the source TableKind, because New takes the kind
                        // before the schema is read into the table.
                        targetTable = targetDatabase.Tables.New(sourceDatabase.Tables[i].TableKind);
                        stream.Flush();
                        stream.Position = 0;
                        TGSPTableStreamBuilder.WriteSchema(stream, sourceDatabase.Tables[i]);
                        stream.Position = 0;
                        TGSPTableStreamBuilder.ReadSchema(stream, targetTable);

                        targetDatabase.Tables.Add(targetTable);
                    }
                }
            }

            // 同步Table顺序
            BRITETIXDebug.Assert(sourceDatabase.Tables.Count == targetDatabase.Tables.Count, "");
            for (int i = sourceDatabase.Tables.Count - 1; i >= 0; i--)
            {
                int targetIndex = targetDatabase.Tables.IndexOf(sourceDatabase.Tables[i].FullName);
                if (targetIndex != i)
                {
                    // 调整Table顺序
                    targetDatabase.Tables.Move(targetIndex, i);
                }
            }
        }

        /// <summary>
        /// Field schemas are matched by FieldName. A target field whose FieldKind differs from the
        /// source field of the same name is deleted and then re-added below with the source kind,
        /// rather than changed in place.
        /// </summary>
        private static void DoSyncFieldSchemas(IGSPFieldSchemas sourceFieldSchemas, IGSPFieldSchemas targetFieldSchemas)
        {
            for (int i = targetFieldSchemas.Count - 1; i >= 0; i--)
            {
                IGSPFieldSchema sourceFieldSchema = sourceFieldSchemas.Find(targetFieldSchemas[i].FieldName);
                if (sourceFieldSchema == null || sourceFieldSchema.FieldKind != targetFieldSchemas[i].FieldKind)
                {
                    targetFieldSchemas.Delete(i);
                }
            }

            for (int i = 0; i < sourceFieldSchemas.Count; i++)
            {
                IGSPFieldSchema targetFieldSchema = targetFieldSchemas.Find(sourceFieldSchemas[i].FieldName);
                if (targetFieldSchema == null)
                {
                    targetFieldSchema = targetFieldSchemas.Add(sourceFieldSchemas[i].FieldKind);
                }

                // Every field schema, whether kept or newly added, is overwritten from its source
                // counterpart through a stream of its own.
                using (MemoryStreamEx stream = new MemoryStreamEx())
                {
                    stream.Flush();
                    stream.Position = 0;
                    BRITETIXFieldSchemaStreamBuilder.Write(stream, sourceFieldSchemas[i]);
                    stream.Position = 0;
                    BRITETIXFieldSchemaStreamBuilder.Read(stream, targetFieldSchema);
                }
            }

            BRITETIXDebug.Assert(sourceFieldSchemas.Count == targetFieldSchemas.Count, "");
            for (int i = sourceFieldSchemas.Count - 1; i >= 0; i--)
            {
                int targetIndex = targetFieldSchemas.IndexOf(sourceFieldSchemas[i].FieldName);
                // Every source field name was found or added above, so each name is expected to
                // resolve to an index here.
                BRITETIXDebug.Assert(targetIndex != -1, "");
                if (targetIndex != i)
                {
                    // 调整FieldSchema顺序
                    targetFieldSchemas.Move(targetIndex, i);
                }
            }
        }

        /// <summary>
        /// A rule definition set is copied whole by serialization, with a fresh stream for each
        /// set.
        /// </summary>
        private static void DoSyncRuleDef(IGSPRuleDefs sourceRuleDef, IGSPRuleDefs targetRuleDef)
        {
            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                BRITETIXRuleDefsStreamBuilder.Write(stream, sourceRuleDef);
                stream.Position = 0;
                BRITETIXRuleDefsStreamBuilder.Read(stream, targetRuleDef);
            }
        }

        /// <summary>
        /// Updates an existing table's schema in place, part by part. The order is base info,
        /// custom macros, the key-value macro, constants, the insert, delete, move and modify
        /// rules, and the read-only rules. Field schemas are synced last, after the shared stream
        /// is disposed.
        /// </summary>
        private static void DoSyncTable(IGSPTable sourceTable, IGSPTable targetTable)
        {
            IGSPTableSchema sourceTableSchema = sourceTable.TableSchema;
            IGSPTableSchema targetTableSchema = targetTable.TableSchema;

            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                stream.Flush();
                stream.Position = 0;
                BRITETIXTableSchemaStreamBuilder.DoWriteBaseInfo(stream, sourceTableSchema);

                stream.Position = 0;
                BRITETIXTableSchemaStreamBuilder.DoReadBaseInfo(stream, targetTableSchema);

                stream.Flush();
                stream.Position = 0;
                BRITETIXCustomMacroDefsStreamBuilder.Write(stream, sourceTableSchema.CustomMacroDefs);
                stream.Position = 0;
                BRITETIXCustomMacroDefsStreamBuilder.Read(stream, targetTableSchema.CustomMacroDefs);

                stream.Flush();
                stream.Position = 0;
                BRITETIXKeyValueMacroDefStreamBuilder.Write(stream, sourceTableSchema.KeyValueMacroDef);
                stream.Position = 0;
                BRITETIXKeyValueMacroDefStreamBuilder.Read(stream, targetTableSchema.KeyValueMacroDef);

                stream.Flush();
                stream.Position = 0;
                BRITETIXConstDefsStreamBuilder.Write(stream, sourceTableSchema.ConstDefs);
                stream.Position = 0;
                BRITETIXConstDefsStreamBuilder.Read(stream, targetTableSchema.ConstDefs);

                DoSyncRuleDef(sourceTableSchema.InsertRuleDefs, targetTableSchema.InsertRuleDefs);
                DoSyncRuleDef(sourceTableSchema.DeleteRuleDefs, targetTableSchema.DeleteRuleDefs);
                DoSyncRuleDef(sourceTableSchema.MoveRuleDefs, targetTableSchema.MoveRuleDefs);
                DoSyncRuleDef(sourceTableSchema.ModifyRuleDefs, targetTableSchema.ModifyRuleDefs);

                stream.Flush();
                stream.Position = 0;
                BRITETIXReadonlyRuleDefsStreamBuilder.Write(stream, sourceTableSchema.ReadonlyRuleDefs);
                stream.Position = 0;
                BRITETIXReadonlyRuleDefsStreamBuilder.Read(stream, targetTableSchema.ReadonlyRuleDefs);
            }

            DoSyncFieldSchemas(sourceTableSchema.FieldSchemas, targetTableSchema.FieldSchemas);
        }
    }
}
