namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Runtime links between a provider built on a record or table (expression field, evaluator,
    /// view filter trigger) and the foreign-key fields its expression reaches its variables
    /// through. A foreign-key field unbinds and rebinds its linked providers when it changes, so
    /// they follow the new master record.
    /// </summary>
    public static class BRITETIXAssocInfoUtils
    {
        public static void SetAssocInfos(TGSPParser AParser, object AOwner, TGSPProvider AProvider)
        {
            DoVisitParser(AParser, AOwner, AProvider, true);
        }

        public static void ClearAssocInfos(TGSPParser AParser, object AOwner, TGSPProvider AProvider)
        {
            DoVisitParser(AParser, AOwner, AProvider, false);
        }

        private static void DoVisitParser(TGSPParser AParser, object AOwner, TGSPProvider AProvider, bool AAdd)
        {
            if (AParser == null || AOwner == null)
                return;
            for (int i = 0; i < AParser.VarCount; i++)
                DoVisitRefInfo(AParser.VarInfos[i], AOwner, AProvider, AAdd);
        }

        /// <summary>
        /// Walks the foreign keys of the path from the record it starts at: the owner record for a
        /// path through its own keys, the single record of a property table for a path that starts
        /// there. Other paths pass no foreign key of a record.
        /// </summary>
        private static void DoVisitRefInfo(TGSPRefInfo ARefInfo, object AOwner, TGSPProvider AProvider, bool AAdd)
        {
            if (ARefInfo.ForeignKeyCount == 0)
                return;
            TGSPRecord ownerRecord = AOwner as TGSPRecord;
            TGSPTable ownerTable = ownerRecord != null ? ownerRecord.Table : AOwner as TGSPTable;
            if (ownerTable == null)
                return;
            TGSPRecord record;
            int fromIndex;
            switch (ownerTable.TableSchema.AnalyzeRefPathType(ARefInfo))
            {
                case TGSPRefPathType.rptSelfParent:
                case TGSPRefPathType.rptAggregateMaster:
                case TGSPRefPathType.rptNotAggregateMaster:
                    record = ownerRecord;
                    fromIndex = 0;
                    break;
                case TGSPRefPathType.rptPropTableMaster:
                    TGSPTable propTable = (ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable;
                    record = (propTable == null || propTable.RecordCount == 0) ? null : propTable[0];
                    fromIndex = 1;
                    break;
                default:
                    return;
            }
            for (int i = fromIndex; i < ARefInfo.ForeignKeyCount && record != null; i++)
            {
                IGSPForeignKeyFieldSchema foreignKey = ARefInfo.ForeignKeys[i];
                if (foreignKey == null)
                    continue;
                TGSPForeignKeyField field = record.FieldObjs(foreignKey.Index) as TGSPForeignKeyField;
                if (field != null)
                {
                    if (AAdd)
                        field.AddAssocProvider(AProvider);
                    else
                        field.RemoveAssocProvider(AProvider);
                }
                record = record.GetMasterRecordObj(foreignKey);
            }
        }
    }
}
