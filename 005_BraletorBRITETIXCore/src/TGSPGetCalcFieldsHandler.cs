namespace Braletor.BRITETIX.Core {
    using System.Linq;
    using System;

    public class TGSPGetCalcFieldsHandler {

        /// <summary>
        /// Collects every field whose calculation depends on the given source fields by walking the
        /// calculated-field schema graph. A source field that is not yet flagged
        /// fdsCalcFieldHandled is flagged, added and looked up as a vertex. Its edges are then
        /// followed depth-first, and each dependent field is added before the next source is taken.
        /// Already-flagged sources are skipped along with their dependents. The flag is what stops
        /// a field being added twice or a cycle looping forever, and nothing here clears it, so
        /// flags left from an earlier run make those fields look handled.
        /// </summary>
        public static void GetRefByCalcFields(TGSPCalcFieldSchemaGraph ACalcFieldSchemasGraph, TGSPFieldObjectList ASourceFields,
            TGSPFieldObjectList ATargetFields) {
            TGSPCalcFieldSchemaVertice lvSourceVertice;
            foreach (TGSPField lvSourceField in ASourceFields)
            {
                if ((lvSourceField.DataStatus & TGSPFieldDataStatus.fdsCalcFieldHandled) != TGSPFieldDataStatus.fdsCalcFieldHandled)
                {
                    lvSourceField.IncludeDataStatus(TGSPFieldDataStatus.fdsCalcFieldHandled);
                    ATargetFields.Add(lvSourceField);
                    lvSourceVertice = ((TGSPCalcFieldSchemaVertice)(ACalcFieldSchemasGraph.Find(lvSourceField.TFieldSchema)));

                    // A null vertex means the schema is not in the graph, and zero edges means
                    // nothing depends on it. In either case only the source itself is added.
                    if (lvSourceVertice != null && lvSourceVertice.EdgeCount != default(int)) {
                        DoHandleOneVertice(ATargetFields, lvSourceField, lvSourceVertice);
                    }
                }
            }
        }

        private static void DoHandleOneVertice(TGSPFieldObjectList ATargetFields, TGSPField ASourceField, TGSPCalcFieldSchemaVertice ASourceVertice) {
            BRITETIXDebug.Assert((ASourceVertice != null));
            // Edges[i] is paired with RefFieldInfos[i] by index, so both must have the same length
            // and order.
            for (int i = 0; (i < ASourceVertice.EdgeCount); i = (i + 1)) {
                DoHandleOneEdge(ATargetFields, ASourceField, ((TGSPCalcFieldSchemaVertice)(ASourceVertice.Edges[i])), ASourceVertice.RefFieldInfos[i]);
            }
        }

        /// <summary>
        /// This overload is used when one step yields several fields, so the detail records of all
        /// of them are gathered into one list.
        /// </summary>
        private static void DoHandleOneVertice(TGSPFieldObjectList ATargetFields, TGSPFieldObjectList ASourceFields, TGSPCalcFieldSchemaVertice ASourceVertice) {
            BRITETIXDebug.Assert((ASourceVertice != null));
            for (int i = 0; (i < ASourceVertice.EdgeCount); i = (i + 1)) {
                DoHandleOneEdge(ATargetFields, ASourceFields, ((TGSPCalcFieldSchemaVertice)(ASourceVertice.Edges[i])), ASourceVertice.RefFieldInfos[i]);
            }
        }

        private static void DoHandleOneEdge(TGSPFieldObjectList ATargetFields, TGSPField ASourceField,
            TGSPCalcFieldSchemaVertice ATargetVertice, TGSPRefFieldInfo ARefFieldInfo) {
            // The target vertex key is the dependent field's schema. Its byte Index selects the
            // field slot in each record.
            byte lvFieldIndex = ((TGSPFieldSchema)(ATargetVertice.Key)).Index;
            TGSPTableSchema lvTableSchema = ((TGSPFieldSchema)(ATargetVertice.Key)).TableSchema;
            // The same table and no foreign key on the path mean the dependent field lives in the
            // same record as the source, namely its Owner.
            if (((lvTableSchema == ASourceField.TFieldSchema.TableSchema) 
                            && (ARefFieldInfo.ForeignKeyCount == 0))) {
                // Null comes back when that field is already flagged, which also ends the
                // recursion along this edge.
                TGSPField lvCalcField = DoGetCalcField(ASourceField.Owner, lvFieldIndex);
                if (lvCalcField != null) {
                    ATargetFields.Add(lvCalcField);
                    if ((ATargetVertice.EdgeCount > 0)) {
                        DoHandleOneVertice(ATargetFields, lvCalcField, ATargetVertice);
                    }
                }
            }
            else {
                // Otherwise this gathers the records of the target table that are reached from the
                // source record through ARefFieldInfo. Finding none ends this edge.
                TGSPRecordList lvRefByRecords = new TGSPRecordList();
                ASourceField.Owner.DoGetDetailRecords(lvTableSchema, ARefFieldInfo, lvRefByRecords);
                if (lvRefByRecords.Count == 0) {
                    return;
                }
                // All sibling fields are collected and added before any recursion, so they appear
                // in ATargetFields ahead of their own dependents.
                TGSPFieldObjectList lvTempRefByFieldList = new TGSPFieldObjectList();
                for (int i = 0; (i < lvRefByRecords.Count); i = (i + 1)) {
                    TGSPField lvCalcField = DoGetCalcField(lvRefByRecords[i], lvFieldIndex);
                    if (lvCalcField != null) {
                        lvTempRefByFieldList.Add(lvCalcField);
                    }
                }
                for (int i = 0; (i < lvTempRefByFieldList.Count); i = (i + 1)) {
                    ATargetFields.Add(lvTempRefByFieldList[i]);
                }
                if (((ATargetVertice.EdgeCount > 0) 
                            && (lvTempRefByFieldList.Count > 0))) {
                    // One field goes to the single-field overload and several go to the list
                    // overload, which asserts a count above one.
                    if (lvTempRefByFieldList.Count == 1) {
                        DoHandleOneVertice(ATargetFields, lvTempRefByFieldList[0], ATargetVertice);
                    }
                    else {
                        DoHandleOneVertice(ATargetFields, lvTempRefByFieldList, ATargetVertice);
                    }
                }
            }
        }

        private static void DoHandleOneEdge(TGSPFieldObjectList ATargetFields, TGSPFieldObjectList ASourceFields,
            TGSPCalcFieldSchemaVertice ATargetVertice, TGSPRefFieldInfo ARefFieldInfo) {
            // Only the first field's table is compared, so the whole list is treated as coming
            // from one table.
            BRITETIXDebug.Assert((ASourceFields.Count > 1));
            byte lvFieldIndex = ((TGSPFieldSchema)(ATargetVertice.Key)).Index;
            TGSPTableSchema lvTableSchema = ((TGSPFieldSchema)(ATargetVertice.Key)).TableSchema;
            TGSPFieldObjectList lvTempRefByFieldList = new TGSPFieldObjectList();
            if (lvTableSchema == ASourceFields[0].TFieldSchema.TableSchema && 
                ARefFieldInfo.ForeignKeyCount == 0)
            {
                for (int i = 0; i < ASourceFields.Count; i++)
                {
                    TGSPField lvCalcField = DoGetCalcField(ASourceFields[i].Owner, lvFieldIndex);
                    if (lvCalcField != null)
                    {
                        lvTempRefByFieldList.Add(lvCalcField);
                    }
                }
            }
            else
            {
                TGSPRecordList lvRefByRecords = new TGSPRecordList();
                for (int i = 0; i < ASourceFields.Count; i++)
                {
                    // Every source record appends to the same list. A record reached from two
                    // sources appears twice, but DoGetCalcField returns null the second time, so
                    // its field is added only once.
                    ASourceFields[i].Owner.DoGetDetailRecords(lvTableSchema, ARefFieldInfo, lvRefByRecords);
                }
                if (lvRefByRecords.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < lvRefByRecords.Count; i++)
                {
                    TGSPField lvCalcField = DoGetCalcField(lvRefByRecords[i], lvFieldIndex);
                    if (lvCalcField != null)
                    {
                        lvTempRefByFieldList.Add(lvCalcField);
                    }
                }
            }
            for (int i = 0; (i < lvTempRefByFieldList.Count); i = (i + 1)) {
                ATargetFields.Add(lvTempRefByFieldList[i]);
            }
            if (((ATargetVertice.EdgeCount > 0) 
                        && (lvTempRefByFieldList.Count > 0))) {
                if (lvTempRefByFieldList.Count == 1) {
                    DoHandleOneVertice(ATargetFields, lvTempRefByFieldList[0], ATargetVertice);
                }
                else {
                    DoHandleOneVertice(ATargetFields, lvTempRefByFieldList, ATargetVertice);
                }
            }
        }

        private static TGSPField DoGetCalcField(TGSPRecord ARecord, byte AFieldIndex) {
            // A null Field means the slot was never created, so it is created here. Both new and
            // unflagged fields are flagged and returned, while an already-flagged field gives
            // null.
            TGSPField lvCalcField = ARecord.FieldList[AFieldIndex].Field;
            if (lvCalcField == null) {
                lvCalcField = ARecord.CreateField(AFieldIndex);
            }
            else {
                if ((lvCalcField.DataStatus & TGSPFieldDataStatus.fdsCalcFieldHandled) == TGSPFieldDataStatus.fdsCalcFieldHandled) {
                    lvCalcField = null;
                    return lvCalcField;
                }
            }
            lvCalcField.IncludeDataStatus(TGSPFieldDataStatus.fdsCalcFieldHandled);
            return lvCalcField;
        }
    }
}
