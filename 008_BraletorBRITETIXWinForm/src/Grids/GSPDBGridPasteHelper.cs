/*
 * Supports pasting clipboard rows into a table while keeping aggregate master links. DoBeforePaste
 * runs first: for each aggregate foreign key of the target table, it finds the master table's
 * current record through data sources, searching upward through component owners. DoBeforeInsert
 * then runs for each row. Rows of the target table get each foreign key set to the captured
 * master's ID. Rows of a captured master table are refused when a current record was captured for
 * it. Each handler then forwards to its optional user callback.
 */
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridPasteHelper
    {
        /// <summary>
        /// The grid is the starting point of the upward data-source search.
        /// </summary>
        private GSPDBGrid FGrid;

        /// <summary>
        /// Index-aligned with FAggregateMasterRecords; entry k of one describes entry k of the
        /// other.
        /// </summary>
        private System.Collections.Generic.IList<string> FAggregateMasterTableNames;
        private System.Collections.Generic.IList<IGSPRecord> FAggregateMasterRecords;


        private TGSPBeforePasteFromClipbrdEventHandler FOnBeforePasteFromClipbrd;
        private TGSPClipbrdBeforeInsertEventHandler FOnClipbrdBeforeInsert;

        public GSPDBGridPasteHelper(GSPDBGrid AGrid)
        {
            FGrid = AGrid;
            FAggregateMasterTableNames = new System.Collections.Generic.List<string>();
            FAggregateMasterRecords = new System.Collections.Generic.List<IGSPRecord>();
        }

        public TGSPBeforePasteFromClipbrdEventHandler OnBeforePasteFromClipbrd
        {
            get { return FOnBeforePasteFromClipbrd; }
            set { this.FOnBeforePasteFromClipbrd = value; }
        }

        public TGSPClipbrdBeforeInsertEventHandler OnClipbrdBeforeInsert
        {
            get { return FOnClipbrdBeforeInsert; }
            set { this.FOnClipbrdBeforeInsert = value; }
        }

        public void DoBeforeInsert(object Sender, TGSPClipbrdBeforeInsertEventArgs e)
        {
            // The rule's table name and the record's table full name are compared without regard
            // to case.
            if (e.Rule.TableName.ToLower().Equals(e.Record.Table.FullName.ToLower()))
            {
                for (int i = 0; i < e.Record.FieldCount; i++)
                {
                    // Field i of the record is paired with field schema i of its table. For each
                    // foreign-key field, the first non-null captured record from the schema's
                    // master table supplies the value.
                    if (e.Record.GetFields(i).FieldKind == TGSPFieldKind.fkForeignKey)
                    {
                        for (int j = 0; j < FAggregateMasterRecords.Count; j++)
                        {
                            if (FAggregateMasterRecords[j] != null &&
                                FAggregateMasterRecords[j].Table ==
                                    ((IGSPForeignKeyFieldSchema)e.Record.Table.TableSchema.FieldSchemas[i]).
                                        MasterTableSchema.Table)
                            {
                                // The master's ID is written as an integer, and the break stops
                                // further matches for this field.
                                e.Record.GetFields(i).AsInteger = FAggregateMasterRecords[j].ID;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                int AggregateMasterIndex;
                // Unlike the lower-cased comparisons elsewhere, IndexOf matches the full name
                // exactly, including case.
                AggregateMasterIndex = FAggregateMasterTableNames.IndexOf(e.Record.Table.FullName);
                if (AggregateMasterIndex != -1)
                {
                    if (FAggregateMasterRecords[AggregateMasterIndex] != null)
                    {
                        // The insert is refused only when a current master record was captured; if
                        // none was found (null), the row may still be inserted.
                        e.CanInsert = false;
                    }
                }
            }

            // The user handler runs after the built-in logic, so it sees, and can change,
            // CanInsert and the keys set above.
            if (FOnClipbrdBeforeInsert != null)
            {
                FOnClipbrdBeforeInsert(this, e);
            }
        }

        /// <summary>
        /// Looks for a child with this name at each level, starting at the given owner and moving
        /// up through its owners. It returns null once it passes the top owner.
        /// </summary>
        private static IGSPComponent RecurUpFindComponent(IGSPComponent owner, string componentName)
        {
            if (owner == null)
            {
                return null;
            }
            IGSPComponent component = owner.Childs.Find(componentName);
            if (component == null)
            {
                component = RecurUpFindComponent(owner.Owner, componentName);
            }
            return component;
        }

        /// <summary>
        /// At each level, scans the direct children for a GSPDBDataSource with a view provider
        /// whose non-empty table name matches, ignoring case, and returns the first hit. Otherwise
        /// it repeats on the owner, and returns null once past the top.
        /// </summary>
        public GSPDBDataSource DoBeforePaste_RecurFindDataSource(IGSPComponent AOwner, string ATableName)
        {
            GSPDBDataSource result;
            if (AOwner == null)
            {
                return null; 
            }
            result = null;
            for (int i = 0; i < AOwner.Childs.Count; i++)
            {
                if (AOwner.Childs[i] is GSPDBDataSource)
                {
                    GSPDBDataSource vDataSource = (GSPDBDataSource)AOwner.Childs[i];
                    for (int j = 0; j < vDataSource.ViewProviders.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(vDataSource.ViewProviders[j].TableName) && 
                            vDataSource.ViewProviders[j].TableName.ToLower().Equals(ATableName.ToLower()))
                        {
                            result = vDataSource;
                            return result; 
                        }  
                    }
                }
            }
            return DoBeforePaste_RecurFindDataSource(AOwner.Owner, ATableName);
        }

        public IGSPRecord DoBeforePaste_FindCurRecord(string ATableName)
        {
            IGSPRecord result;
            // Starting from the grid means the grid's own children are searched before its owners.
            GSPDBDataSource tempDs = DoBeforePaste_RecurFindDataSource(FGrid, ATableName);
            // A data source can hold several view providers, so its current record counts only if
            // it belongs to the requested table.
            if (tempDs != null &&
                tempDs.CurrentRecord != null &&
                tempDs.CurrentRecord.Table.FullName.ToLower().Equals(ATableName.ToLower()))
            {
                result = tempDs.CurrentRecord; 
            }
            else
            {
                result = null;
            }
            return result;  
        }

        /// <summary>
        /// Captures the current master record of each aggregate foreign key before rows are
        /// inserted. The names and records lists stay index-aligned, and null is stored when no
        /// current record exists. Entries from an earlier paste are cleared first.
        /// </summary>
        public void DoBeforePaste(object Sender, TGSPBeforePasteFromClipbrdEventArgs e)
        {
            // The lists are cleared only after the table lookup, and both are rebuilt together.
            IGSPTable table = e.Model.TableByName(e.Rule.TableName, "");
            FAggregateMasterTableNames.Clear();
            FAggregateMasterRecords.Clear();
            for (int i = 0; i < table.TableSchema.FieldSchemas.Count; i++)
            {
                if (table.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkForeignKey)
                {
                    IGSPForeignKeyFieldSchema tempSchema = (IGSPForeignKeyFieldSchema)table.TableSchema.FieldSchemas[i];
                    // Only aggregate foreign keys are captured; ordinary keys are left to
                    // DoBeforeInsert's normal path and receive no value.
                    if (tempSchema.Aggregate)
                    {
                        FAggregateMasterTableNames.Add(tempSchema.MasterTableName);
                        // The record may be null when no data source or current record is found.
                        FAggregateMasterRecords.Add(DoBeforePaste_FindCurRecord(tempSchema.MasterTableName));
                    }
                }
            } // for i


            // The user handler runs after the lists are filled.
            if (FOnBeforePasteFromClipbrd != null)
            {
                FOnBeforePasteFromClipbrd(this, e);
            }
        }
    }
}
