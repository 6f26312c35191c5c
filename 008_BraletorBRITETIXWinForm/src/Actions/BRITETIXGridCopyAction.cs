/*
 * Copies the selected grid records through a CopyOperator, guided by a clipboard rule that says
 * which related tables travel with each record. The rule is parsed from XML held in
 * PersistentValue, read from the file it names, or built by walking the master and detail schemas
 * of the current view's table. EnableState loads the rule lazily through TryLoadClipbrdRule, which
 * leaves it null on any failure. Execution reloads it with LoadClipbrdRule, so errors there reach
 * the caller. Changing PersistentStyle or PersistentValue discards the loaded rule so that the
 * next check rebuilds it. Cell selections are copied as plain text unless AllowCellCopy is false.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms.Design;
    using Braletor.Common;
    using Braletor.Common.Text;
    using Braletor.Common.Xml;
    using Braletor.BRITETIX.Core;
    using Braletor.BRITETIX.WinForm.Actions.Clipboard;
    using Braletor.BRITETIX.WinForm.Actions.Operators;
    using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
    using Braletor.BRITETIX.WinForm.Grids;

    [BRITETIXActionAttribute]
    public class BRITETIXGridCopyAction : BRITETIXGridOperatorAction
    {
        /// <summary>
        /// Backing values for PersistentValue and PersistentStyle; a real change to either clears
        /// ClipbrdRule.
        /// </summary>
        private string _persistentValue;
        private PersistentStyle _persistentStyle;

        /// <summary>
        /// Typed view of the operator that the constructor obtains from CreateOperator.
        /// </summary>
        private CopyOperator Operator
        {
            get
            {
                return DataSourceOperator as CopyOperator;
            }
        }

        /// <summary>
        /// Null means the rule is not loaded yet or failed to load; TryLoadClipbrdRule only does
        /// work while it is null.
        /// </summary>
        protected BRITETIXClipbrdRule ClipbrdRule { get; private set; }

        /// <summary>
        /// Checks run cheapest first: design mode, then base state and row count, then the
        /// selection, and only then the rule. The rule is loaded and consulted just for row
        /// selections; any other non-empty selection enables the action.
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }

                bool state = base.EnableState && GridBodyRowCount > 0;
                if (!state)
                {
                    return false;
                }

                int[] rows = GetSelectedRecordRows();
                if (rows == null || rows.Length == 0)
                {
                    return false;
                }

                if(IsRowSelection)
                {
                    TryLoadClipbrdRule();
                    return ClipbrdRule != null && Operator.CanCopy(rows, ClipbrdRule);
                }
                return true;
            }
        }

        /// <summary>
        /// Yields PersistentValue only in the psFromFile style and null otherwise, which
        /// LoadClipbrdRule treats as an empty file name.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual string FileName
        {
            get
            {
                if(PersistentStyle == PersistentStyle.psFromFile)
                {
                    return PersistentValue;
                }
                return null;
            }
        }

        /// <summary>
        /// The handler is attached to the operator instance current at subscription time, and the
        /// operator raises the event itself.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event DSCanCopyEventHandler QueryCanCopy
        {
            add
            {
                Operator.QueryCanCopy += value;
            }
            remove
            {
                Operator.QueryCanCopy -= value;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event TGSPBeforeCopyToClipbrdEventHandler BeforeCopyToClipbrd
        {
            add
            {
                Operator.BeforeCopyToClipbrd += value;
            }
            remove
            {
                Operator.BeforeCopyToClipbrd -= value;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public event TGSPQueryClipbrdFmtStrEventHandler QueryClipbrdFmtStr
        {
            add
            {
                Operator.QueryClipbrdFmtStr += value;
            }
            remove
            {
                Operator.QueryClipbrdFmtStr -= value;
            }
        }
        /// <summary>
        /// When false, AutoGenClipbrdRule returns at once, so an empty PersistentValue leaves the
        /// fresh, empty rule created by LoadClipbrdRule.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [DefaultValue(true)]
        public bool AutoClipbrdRule { get; set; }

        /// <summary>
        /// When false, even cell selections go through the rule-based record copy instead of
        /// Grid.CopyTextToClipbrd.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [DefaultValue(true)]
        public bool AllowCellCopy { get; set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [DefaultValue(PersistentStyle.psFromFile)]
        public PersistentStyle PersistentStyle
        {
            get
            {
                return _persistentStyle;
            }
            set
            {
                // Only a real change clears the rule, so assigning the same style keeps the loaded
                // rule.
                if (value != _persistentStyle)
                {
                    _persistentStyle = value;
                    ClipbrdRule = null;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        public string PersistentValue
        {
            get
            {
                return _persistentValue;
            }
            set
            {
                // The value is trimmed before comparison, so " a.xml " and "a.xml" count as equal
                // and do not clear the rule; two nulls also compare equal.
                if (value != null)
                {
                    value = value.Trim();
                }
                if (String.Compare(value, _persistentValue) == 0)
                {
                    return;
                }

                _persistentValue = value;
                ClipbrdRule = null;
            }
        }

        /// <summary>
        /// A virtual CreateOperator runs here before any derived constructor body. If psFromFile
        /// differs from the enum's default, the last assignment clears ClipbrdRule, and the first
        /// EnableState check then loads it.
        /// </summary>
        public BRITETIXGridCopyAction()
        {
            DataSourceOperator = CreateOperator() as CopyOperator;
            ClipbrdRule = new BRITETIXClipbrdRule();
            AutoClipbrdRule = true;
            AllowCellCopy = true;
            PersistentStyle = PersistentStyle.psFromFile;
        }

        /// <summary>
        /// Hook for derived actions to supply their own operator; it is called from the
        /// constructor.
        /// </summary>
        protected virtual AbstractOperator CreateOperator()
        {
            return new CopyOperator();
        }

        /// <summary>
        /// Rules are always generated for the table behind the grid's current view.
        /// </summary>
        private IGSPTable GetCopyTable()
        {
            IGSPView view = Grid.GetCurView();
            return view.Table;
        }

        /// <summary>
        /// Builds a fresh rule rooted at the current table and walks its relations recursively. It
        /// then deduplicates the filter field lists and clears the visit markers that the walk
        /// leaves in each entry's Tag.
        /// </summary>
        protected void AutoGenClipbrdRule()
        {
            if (!AutoClipbrdRule)
            {
                return;
            }
            ClipbrdRule = new BRITETIXClipbrdRule();
            IGSPTable table = GetCopyTable();
            ClipbrdRule.RefModel = table.Model;
            ClipbrdRule.Table.DatabaseName = table.Database.Name;
            ClipbrdRule.Table.TableName = table.FullName;
            DoAutoGenClipbrdRule(table, ClipbrdRule.RefModel, ClipbrdRule);
            DeleteDuplicateItem(ClipbrdRule);
        }

        /// <summary>
        /// The walk can append the same foreign key field more than once to a list. This pass
        /// dedupes each list and resets Tag to 0 on every table entry.
        /// </summary>
        private void DeleteDuplicateItem(BRITETIXClipbrdRule clipbrdRule)
        {
            for (int i = 0; i < clipbrdRule.Tables.Count; i++)
            {
                TGSPClipbrdTable table = clipbrdRule.Tables[i];
                table.Tag = 0;
                table.FilterByMasterFieldNames =
                    DoDeleteDuplicateItem(table.FilterByMasterFieldNames);
                table.FilterMasterFieldNames =
                    DoDeleteDuplicateItem(table.FilterMasterFieldNames);
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each name in order: "CustId,OrderId,CustId" becomes
        /// "CustId,OrderId".
        /// </summary>
        private string DoDeleteDuplicateItem(string items)
        {
            TDelimiterStrings list = new TDelimiterStrings(',', true, true);
            list.AsString = items;

            TDelimiterStrings result = new TDelimiterStrings(',', true, true);
            for (int i = 0; i < list.Count; i++)
            {
                if (result.IndexOf(list[i]) == -1)
                {
                    result.Add(list[i]);
                }
            }

            return result.AsString;
        }

        /// <summary>
        /// Recursive walk where Tag 1 marks a table entry already expanded, so cycles between
        /// master and detail tables end. Each master reachable through a foreign key field of this
        /// table gets an override-and-append entry, and that field is added to this table's
        /// FilterMasterFieldNames. Each aggregate detail gets an append entry filtered by its
        /// foreign key field. Masters are recursed before details, and both only after this table
        /// is fully processed.
        /// </summary>
        private void DoAutoGenClipbrdRule(IGSPTable table, IGSPModel model, BRITETIXClipbrdRule clipbrdRule)
        {
            TGSPClipbrdTable tableRule = clipbrdRule.Tables.Find(table.Database.Name, table.FullName);
            if (tableRule.Tag == 1)
            {
                return;
            }

            tableRule.Tag = 1;
            List<IGSPTable> masterTables = new List<IGSPTable>();
            List<IGSPTable> detailTables = new List<IGSPTable>();
            // A master is kept for recursion only if some foreign key field of this table names it
            // by FullName.
            for (int i = 0; i < table.TableSchema.MasterTableSchemas.Length; i++)
            {
                IGSPTableSchema tableSchema = table.TableSchema.MasterTableSchemas[i];
                string databaseName = tableSchema.Table.Database.Name;
                string tableName = tableSchema.FullName;
                string primaryKey = tableSchema.PrimaryKey;

                bool exists = false;
                for (int j = 0; j < table.TableSchema.FieldSchemas.Count; j++)
                {
                    IGSPFieldSchema field = table.TableSchema.FieldSchemas[j];
                    if (field.FieldKind == TGSPFieldKind.fkForeignKey)
                    {
                        IGSPForeignKeyFieldSchema fkField = field as IGSPForeignKeyFieldSchema;
                        // Every matching foreign key field is handled, so two keys to the same
                        // master add two filter field names.
                        if (String.Compare(fkField.MasterTableName, tableName) == 0)
                        {
                            exists = true;
                            TGSPClipbrdTable newtable = clipbrdRule.Tables.Find(databaseName, tableName);
                            if (newtable == null)
                            {
                                // A new master entry matches existing rows by its primary key, or
                                // by its first default field when it has no primary key. Matched
                                // rows are imported but not overridden.
                                TGSPClipbrdTable tableCopyRule = clipbrdRule.Tables.Insert(-1);
                                tableCopyRule.DatabaseName = databaseName;
                                tableCopyRule.TableName = tableName;
                                tableCopyRule.TransferMode = TGSPTransferMode.gtmOverrideAndAppend;
                                tableCopyRule.IgnoreDetailRecordWhenOverride = false;
                                tableCopyRule.Fields[0].IsImportField = true;
                                tableCopyRule.Fields[0].IsOverrideField = false;
                                if (String.IsNullOrEmpty(primaryKey))
                                {
                                    tableCopyRule.Fields[0].IsMatchKey = true;
                                }
                                else
                                {
                                    TGSPClipbrdField fieldCopyRule = tableCopyRule.Fields.Insert(-1);
                                    fieldCopyRule.FieldName = primaryKey;
                                    fieldCopyRule.IsMatchKey = true;
                                    fieldCopyRule.IsImportField = true;
                                    fieldCopyRule.IsOverrideField = false;
                                }
                            }
                            else if (newtable.Tag == 1)
                            {
                                // This continue leaves only the inner field loop. The master still
                                // counts as existing and is queued, but its recursion returns at
                                // once because of Tag, and this field is not added as a filter.
                                continue;
                            }
                            tableRule.FilterMasterFieldNames = AddFilterFieldName(fkField.FieldName,
                                tableRule.FilterMasterFieldNames);
                        }
                    }
                }

                if (exists)
                {
                    masterTables.Add(tableSchema.Table);
                }
            }
            // Only aggregate detail relations are followed; other detail tables are left out of
            // the rule.
            IGSPForeignKeyFieldSchemaList detailForeignKeys = table.TableSchema.DirectDetailTableForeignKeys;
            for (int i = 0; i < detailForeignKeys.Count; i++)
            {
                if(!detailForeignKeys[i].Aggregate)
                {
                    continue;
                }
                string databaseName = detailForeignKeys[i].TableSchema.Table.Database.Name;
                string tableName = detailForeignKeys[i].TableSchema.FullName;

                TGSPClipbrdTable tableCopyRule = clipbrdRule.Tables.Find(databaseName, tableName);
                if (tableCopyRule == null)
                {
                    // New detail entries use append mode and match on their first default field.
                    tableCopyRule = clipbrdRule.Tables.Insert(-1);
                    tableCopyRule.DatabaseName = databaseName;
                    tableCopyRule.TableName = tableName;
                    tableCopyRule.TransferMode = TGSPTransferMode.gtmAppend;
                    tableCopyRule.Fields[0].IsMatchKey = true;
                }
                else if (tableCopyRule.Tag == 1)
                {
                    continue;
                }
                tableCopyRule.FilterByMasterFieldNames = AddFilterFieldName(
                    detailForeignKeys[i].FieldName, tableCopyRule.FilterByMasterFieldNames);
                detailTables.Add(detailForeignKeys[i].TableSchema.Table);
            }
            // Recursion runs only after both lists are complete, so the entries for this level are
            // already in the rule when child tables look them up.
            foreach (IGSPTable masterTable in masterTables)
            {
                DoAutoGenClipbrdRule(masterTable, model, clipbrdRule);
            }

            foreach (IGSPTable detailTable in detailTables)
            {
                DoAutoGenClipbrdRule(detailTable, model, clipbrdRule);
            }
        }

        /// <summary>
        /// ("CustId", null) gives "CustId", and ("OrderId", "CustId") gives "CustId,OrderId";
        /// duplicates are removed later by DeleteDuplicateItem.
        /// </summary>
        private string AddFilterFieldName(string fieldName, string filterFieldNames)
        {
            if (String.IsNullOrEmpty(filterFieldNames))
            {
                return fieldName;
            }
            return filterFieldNames + ',' + fieldName;
        }


        /// <summary>
        /// An empty PersistentValue means the rule is generated automatically. Otherwise it is
        /// parsed from XML, or read from a file whose path must be non-empty and must exist; if
        /// not, a BRITETIXComponentException is thrown.
        /// </summary>
        protected virtual void LoadClipbrdRule()
        {
            // The rule is replaced before any parsing, so a throw leaves an empty rule behind.
            // TryLoadClipbrdRule then resets it to null, while OnExecuteTarget lets the exception
            // propagate.
            ClipbrdRule = new BRITETIXClipbrdRule();
            if (!String.IsNullOrEmpty(PersistentValue))
            {
                // In psFromDFM style PersistentValue holds the rule's XML text itself.
                if (PersistentStyle == PersistentStyle.psFromDFM)
                {
                    IXMLDocument doc = XMLUtils.Create(false);
                    doc.XML = PersistentValue;
                    ClipbrdRule.LoadFromXML(doc.DocumentElement);
                }
                else
                {
                    // Any style other than psFromDFM reaches here, and FileName is non-null only
                    // for psFromFile.
                    if (String.IsNullOrEmpty(FileName))
                    {
                        throw new BRITETIXComponentException(this, String.Format(Resources.SFileNameIsEmpty, ToString()));
                    }
                    if (!System.IO.File.Exists(FileName))
                    {
                        throw new BRITETIXComponentException(this, String.Format(Resources.SInvalidFileName, ToString(), FileName));
                    }
                    ClipbrdRule.LoadFromFile(FileName);
                }
            }
            else
            {
                AutoGenClipbrdRule();
            }
        }

        /// <summary>
        /// Loads once and caches; every exception is swallowed so that an enablement check never
        /// throws.
        /// </summary>
        protected virtual void TryLoadClipbrdRule()
        {
            if(ClipbrdRule != null)
            {
                return;
            }

            try
            {
                LoadClipbrdRule();
            }
            catch
            {
                ClipbrdRule = null;
            }
        }

        /// <summary>
        /// Pending window messages are processed before copying. The rule is reloaded on every
        /// rule-based copy rather than taken from the cache, so file or setting changes are picked
        /// up. Only the first selection's type decides the path.
        /// </summary>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            base.OnExecuteTarget(sender, e);
            if (Grid.Selections.Count <= 0)
            {
                return;
            }
            if (!AllowCellCopy ||
                Grid.Selections[0].Type == TSelectionType.stRowSelection)
            {
                LoadClipbrdRule();
                int[] rows = GetSelectedRecordRows();
                if (rows == null || rows.Length == 0)
                {
                    return;
                }
                Operator.Copy(rows, ClipbrdRule);
            }
            else
            {
                // Cell selection with AllowCellCopy set: the grid copies its own text and no rule
                // is involved.
                Grid.CopyTextToClipbrd();
            }
        }
    }
}
