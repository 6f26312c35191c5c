/*
 * Holds a clipboard copy rule as an ordered list of table entries. It stores the rule as XML in
 * streams, files or documents, and turns it into either a data-transfer rule or a sub-model
 * description. Callers set RefModel before building: both builders compile every table against it
 * so that table and field schemas resolve, and they throw BRITETIXException when it is missing.
 * The first table entry acts as the main table: DatabaseName, TableName and Table read it,
 * BuildMasterTables expands the list around it, and the transfer rule keeps it from being ignored.
 * Two static helpers carry a serialized stream through the Windows clipboard as Base64 text.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using Braletor.Common.Xml;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    public class BRITETIXClipbrdRule
    {
        private string _clipbrdName;
        private string _databaseName;
        private string _tableName;
        private IGSPModel _refModel;
        private TGSPClipbrdTables _clipbrdTables;
        public IGSPTableSchema TableSchema;
        /// <summary>
        /// 剪贴名
        /// </summary>
        public string ClipbrdName
        {
            get { return _clipbrdName; }
            set
            {
                if (_clipbrdName != value)
                    _clipbrdName = value;
            }
        }

        /// <summary>
        /// Reads the first table entry, and returns null when the list is empty, e.g. after
        /// ClearData or after loading XML that has no c:ClipbrdTables node. After BuildMasterTables
        /// the first entry can be a master table rather than the table originally listed.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                if (Tables.Count == 0)
                    return null;
                return Tables[0].DatabaseName;

            }

        }

        /// <summary>
        /// Same source and the same empty-list rule as DatabaseName.
        /// </summary>
        public string TableName
        {
            get
            {
                if (Tables.Count == 0)
                    return null;
                return Tables[0].TableName;
            }

        }

        /// <summary>
        /// Unlike DatabaseName and TableName, this does not check for an empty list before reading
        /// the first entry.
        /// </summary>
        public TGSPClipbrdTable Table
        {
            get { TGSPClipbrdTable result = Tables[0]; return result; }
        }

        public TGSPClipbrdTables Tables
        {
            get { return _clipbrdTables; }
        }

        public IGSPModel RefModel
        {
            get { return _refModel; }
            set { _refModel = value; }
        }

        /// <summary>
        /// Only the empty initial value is held here, because nothing in this class assigns
        /// _version. SaveToXML writes it as a:Version, and LoadFromXML hands the value it reads
        /// down to the tables as oldVersion.
        /// </summary>
        public string Version
        {
            get { return _version; }
        }

        private string _version = "";

        /// <summary>
        /// A new rule starts with one blank table entry, so Tables[0] exists before anything is
        /// loaded.
        /// </summary>
        public BRITETIXClipbrdRule() 
        {
            _clipbrdTables = new TGSPClipbrdTables();
            _clipbrdTables.Insert(0);
        }

        /// <summary>
        /// BuildDataTransferRule and BuildSubModelInfo call this with RefModel before they read any
        /// TableSchema.
        /// </summary>
        public void Compile(IGSPModel model)
        {
            _clipbrdTables.Compile(model);
        }

        public void ClearData()
        {
            _clipbrdTables.Clear();
        }

        /// <summary>
        /// Parses the stream as an XML document and loads the rule from its root element, replacing
        /// the current tables.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            IXMLDocument doc = XMLUtils.LoadFromStream(stream, true, true, true);
            LoadFromXML(doc.DocumentElement);
        }

        public void SaveToStream(Stream stream)
        {
            // Builds a fresh document whose ClipbrdRule element receives the rule, then writes the
            // document out.
            IXMLDocument doc = XMLUtils.Create(true, true);
            IXMLNode node = doc.CreateElement("ClipbrdRule");
            SaveToXML(node);
            doc.SaveToStream(stream);
        }

        /// <summary>
        /// Replaces the whole rule. The table list is cleared first, so the blank entry from the
        /// constructor is gone, and without a c:ClipbrdTables child the rule ends with no tables. A
        /// missing a:Version reads as "", which the table entries handle as the ';'-delimited form
        /// of the master field lists.
        /// </summary>
        public void LoadFromXML(IXMLNode node)
        {
            _clipbrdTables.Clear();
            _clipbrdName = XmlHelper.ReadStrFromXML(node, "a:ClipbrdName", null);
            string oldVersion = XmlHelper.ReadStrFromXML(node, "a:Version", "");
            IXMLNode childNode = node.Childs["c:ClipbrdTables"];
            if (childNode != null)
                _clipbrdTables.LoadFromXML(childNode, oldVersion);
        }

        public void LoadFromXML(IXMLDocument doc)
        {
            LoadFromXML(doc.DocumentElement);
        }

        public void SaveToXML(IXMLNode node)
        {
            // Declares the prefixes used in element names: a: for scalar values, c: for
            // collections and o: for collection items such as o:Field.
            node.Attributes["xmlns:a"].AsString = "attribute";
            node.Attributes["xmlns:c"].AsString = "collection";
            node.Attributes["xmlns:o"].AsString = "object";

            XmlHelper.WriteStrToXML(node, "a:ClipbrdName", _clipbrdName, null);
            XmlHelper.WriteStrToXML(node, "a:Version", Version, null);
            _clipbrdTables.SaveToXML(node.AddChild("c:ClipbrdTables"));
        }

        /// <summary>
        /// Reuses an existing root by clearing its children and renaming it ClipbrdRule, so
        /// repeated saves into one document do not pile up content; otherwise a new root is
        /// created.
        /// </summary>
        public void SaveToXML(IXMLDocument doc)
        {
            if (doc.DocumentElement != null)
            {
                doc.DocumentElement.Childs.Clear();
                doc.DocumentElement.Name = "ClipbrdRule";
            }
            else
            {
                doc.CreateElement("ClipbrdRule");
            }
            SaveToXML(doc.DocumentElement);
        }

        public void LoadFromFile(string fileName)
        {
            IXMLDocument doc = XMLUtils.LoadXMLDocument(fileName);
            LoadFromXML(doc.DocumentElement);
        }

        public void SaveToFile(string fileName)
        {
            // Checks for a read-only file first, so a protected file raises BRITETIXException instead
            // of a write failure.
            if (File.Exists(fileName) && IsFileReadOnly(fileName))
                throw new BRITETIXException(string.Format("文件{0}只读", fileName));
            IXMLDocument doc = XMLUtils.Create(true, true);
            SaveToXML(doc.CreateElement("ClipbrdRule"));
            doc.SaveToFile(fileName);
        }
        private bool IsFileReadOnly(string FileName)
        {
            FileInfo info = new FileInfo(FileName);
            return info.IsReadOnly;
        }

        /// <summary>
        /// Adds an entry for each master table of the first table that is not listed yet, matched
        /// by database name and full table name. Without RefModel, or when the first table's
        /// database or table cannot be found, it returns unchanged instead of throwing as Compile
        /// does. Only the first entry is compiled here.
        /// </summary>
        public void BuildMasterTables()
        {
            if (_refModel == null)
                return;
            if (_clipbrdTables[0].TableSchema == null)
            {
                IGSPDatabase db = _refModel.Find(_clipbrdTables[0].DatabaseName);
                if (db == null)
                    return;
                IGSPTable table = db.Tables.Find(_clipbrdTables[0].TableName);
                if (table == null)
                    return;
                _clipbrdTables[0].Compile(_refModel);
            }
            // The master schemas are read once before the loop, so the inserts below do not change
            // what is iterated.
            IGSPTableSchema[] masterTableSchemas = Tables[0].TableSchema.MasterTableSchemas;
            for (int i = 0; i < masterTableSchemas.Length; i++)
            {
                if (_clipbrdTables.Find(masterTableSchemas[i].Table.Database.Name, masterTableSchemas[i].Table.FullName) == null)
                {
                    // Inserts at position i, ahead of the original first table. Example: masters A
                    // and B, neither listed, list [T]: A goes to 0 giving [A, T], then B goes to 1
                    // giving [A, B, T]. Afterwards Tables[0] is a master, and the new entries
                    // carry no schema until they are compiled.
                    TGSPClipbrdTable clipbrdTable = _clipbrdTables.Insert(i);
                    clipbrdTable.DatabaseName = masterTableSchemas[i].Table.Database.Name;
                    clipbrdTable.TableName = masterTableSchemas[i].Table.FullName;
                }
            }
        }
        public void BuildDetailTables()
        {
        }

        /// <summary>
        /// Compiles against the reference model first, so every table has a schema. An unknown
        /// database or table throws BRITETIXException here. Each clipboard table yields one source
        /// table, one target table and one table rule, which pair up by index.
        /// </summary>
        public BRITETIXDataTransferRule BuildDataTransferRule()
        {
            if (_refModel == null)
                throw new BRITETIXException("请选择参考模型");
            Compile(_refModel);
            BRITETIXDataTransferRule BRITETIXDataTransferRule1 = new BRITETIXDataTransferRule();
            for (int i = 0; i < _clipbrdTables.Count; i++)
            {
                // Source and target carry the same database and table names. The source also takes
                // IgnoreDetailRecordWhenOverride, and the target takes the entry's TransferMode.
                BRITETIXSourceTable t = new BRITETIXSourceTable();
                BRITETIXDataTransferRule1.SourceTables.Add(t);
                t.DatabaseName = Tables[i].DatabaseName;
                t.TableName = Tables[i].TableName;
                t.IgnoreDetailRecordWhenOverride = Tables[i].IgnoreDetailRecordWhenOverride;

                BRITETIXTargetTable tt = new BRITETIXTargetTable();
                BRITETIXDataTransferRule1.TargetTables.Add(tt);
                tt.DatabaseName = Tables[i].DatabaseName;
                tt.TableName = Tables[i].TableName;
                BRITETIXDataTransferRule1.TargetTables[BRITETIXDataTransferRule1.TargetTables.Count - 1].TransferMode = Tables[i].TransferMode;


                // The table rule is constructed with the collection it joins. It is linked to the
                // source and target just added, which are the last items of their lists.
                BRITETIXTableRule tableRule = new BRITETIXTableRule(BRITETIXDataTransferRule1.TableRules);
                BRITETIXDataTransferRule1.TableRules.Add(tableRule);
                tableRule.SourceTable = BRITETIXDataTransferRule1.SourceTables[BRITETIXDataTransferRule1.SourceTables.Count - 1];
                tableRule.TargetTable = BRITETIXDataTransferRule1.TargetTables[BRITETIXDataTransferRule1.TargetTables.Count - 1];
                BRITETIXRecordRule recordRule = new BRITETIXRecordRule();
                tableRule.RecordRules.Add(recordRule);
                // This record rule holds the plain field rules only; nested and calculated fields
                // are left out by BuildFieldRules and handled by the loop below.
                BuildFieldRules(recordRule.FieldRules, Tables[i]);

                // Nested-table fields, expanded from a wildcard or listed explicitly, each get a
                // table rule of their own, whose one record rule copies every field ("*").
                for (int k = 0; k < Tables[i].Fields.Count; k++)
                {
                    TGSPClipbrdField field = Tables[i].Fields[k];
                    // A wildcard entry expands to every nested-table field in the schema except
                    // those whose field name or alias appears in ExcludeFieldNames. Here the names
                    // are compared exactly as the schema gives them.
                    if (field.IsWildcard == true)
                    {
                        for (int j = 0; j < Tables[i].TableSchema.FieldSchemas.Count; j++)
                        {
                            if (Tables[i].TableSchema.FieldSchemas[j].FieldKind == TGSPFieldKind.fkNestedTable)
                            {
                                string fieldName = Tables[i].TableSchema.FieldSchemas[j].FieldName;
                                string aliasName = Tables[i].TableSchema.FieldSchemas[j].AliasName;
                                if (Tables[i].Fields.ExcludeFieldNames.IndexOf(fieldName) != -1 || Tables[i].Fields.ExcludeFieldNames.IndexOf(aliasName) != -1)
                                { continue; }
                                // The nested data becomes its own source and target named table
                                // plus '.' plus field. Example: table ORDERS with nested field
                                // ITEMS gives ORDERS.ITEMS on both sides.
                                BRITETIXSourceTable t1 = new BRITETIXSourceTable();
                                BRITETIXDataTransferRule1.SourceTables.Add(t1);
                                t1.DatabaseName = Tables[i].DatabaseName;
                                t1.TableName = Tables[i].TableName + '.' + fieldName;//假定嵌套字段为数据表，通配符根据数据表规则进行数据导入导出
                                BRITETIXTargetTable tt1 = new BRITETIXTargetTable();
                                BRITETIXDataTransferRule1.TargetTables.Add(tt1);
                                tt1.DatabaseName = Tables[i].DatabaseName;
                                tt1.TableName = Tables[i].TableName + '.' + fieldName;
                                BRITETIXTableRule tableRule1 = new BRITETIXTableRule(BRITETIXDataTransferRule1.TableRules);
                                BRITETIXDataTransferRule1.TableRules.Add(tableRule1);
                                tableRule1.SourceTable = BRITETIXDataTransferRule1.SourceTables[BRITETIXDataTransferRule1.SourceTables.Count - 1];
                                tableRule1.TargetTable = BRITETIXDataTransferRule1.TargetTables[BRITETIXDataTransferRule1.TargetTables.Count - 1];
                                BRITETIXRecordRule recordRule1 = new BRITETIXRecordRule();
                                tableRule1.RecordRules.Add(recordRule1);
                                BuildNestedTableFieldRules(recordRule1.FieldRules, field);
                            }
                        }
                    }
                    else if (field.IsNestedField == true)
                    {
                        BRITETIXSourceTable t1 = new BRITETIXSourceTable();
                        BRITETIXDataTransferRule1.SourceTables.Add(t1);
                        t1.DatabaseName = Tables[i].DatabaseName;
                        t1.TableName = Tables[i].TableName + '.' + field.FieldName;
                        BRITETIXTargetTable tt1 = new BRITETIXTargetTable();
                        BRITETIXDataTransferRule1.TargetTables.Add(tt1);
                        tt1.DatabaseName = Tables[i].DatabaseName;
                        tt1.TableName = Tables[i].TableName + '.' + field.FieldName;
                        BRITETIXTableRule tableRule1 = new BRITETIXTableRule(BRITETIXDataTransferRule1.TableRules);
                        BRITETIXDataTransferRule1.TableRules.Add(tableRule1);
                        tableRule1.SourceTable = BRITETIXDataTransferRule1.SourceTables[BRITETIXDataTransferRule1.SourceTables.Count - 1];
                        tableRule1.TargetTable = BRITETIXDataTransferRule1.TargetTables[BRITETIXDataTransferRule1.TargetTables.Count - 1];
                        BRITETIXRecordRule recordRule1 = new BRITETIXRecordRule();
                        tableRule1.RecordRules.Add(recordRule1);
                        BuildNestedTableFieldRules(recordRule1.FieldRules, field);
                    }
                }
            }
            if (RefModel != null)
            {
                //设置主表只能追加,只能追加器不见
                string databaseName = Tables[0].DatabaseName;
                string tableName = Tables[0].TableName;
                IGSPTable masterTable = RefModel.FindTable(databaseName, tableName);
                // A source table gets AllowIgnore false when its database and table names exactly
                // match the first entry (case-sensitive), or when the main table's schema reports
                // its name as a master table. Nested sources such as ORDERS.ITEMS go through the
                // same test.
                for (int i = 0; i < BRITETIXDataTransferRule1.SourceTables.Count; i++)
                {
                    if (((string.Compare(BRITETIXDataTransferRule1.SourceTables[i].DatabaseName, databaseName) == 0) && (string.Compare(BRITETIXDataTransferRule1.SourceTables[i].TableName, tableName) == 0)) ||
                        masterTable.TableSchema.IsMasterTable(BRITETIXDataTransferRule1.SourceTables[i].TableName))
                    {
                        BRITETIXDataTransferRule1.SourceTables[i].AllowIgnore = false;
                    }
                }
            }
            return BRITETIXDataTransferRule1;
        }

        /// <summary>
        /// Builds the field rules for fields that are neither nested nor calculated, in list order.
        /// </summary>
        private void BuildFieldRules(BRITETIXFieldRules fieldRules, TGSPClipbrdTable table)
        {
            for (int i = 0; i < table.Fields.Count; i++)
            {
                if (!table.Fields[i].IsNestedField)
                {
                    // Fields with no FieldSchema skip the kind check and always get a rule.
                    if (table.Fields[i].FieldSchema != null)
                    {
                        if (new ArrayList(new object[] { TGSPFieldKind.fkCalc, TGSPFieldKind.fkNestedTable }).Contains(table.Fields[i].FieldSchema.FieldKind))
                            continue;
                    }
                    // The field name becomes the SourceExpr in every case, but only names not
                    // starting with '&' (or empty ones) also set TargetFieldName. Example:
                    // "&PRICE" gives SourceExpr "&PRICE" with no target field, while "PRICE" sets
                    // both.
                    BRITETIXFieldRule t = new BRITETIXFieldRule();
                    fieldRules.Add(t);
                    t.SourceExpr = table.Fields[i].FieldName;
                    if ((string.IsNullOrEmpty(table.Fields[i].FieldName)) || (table.Fields[i].FieldName[0] != '&'))
                    {
                        t.TargetFieldName = table.Fields[i].FieldName;
                    }
                    t.IsMatchKeyField = table.Fields[i].IsMatchKey;
                    t.IsImportField = table.Fields[i].IsImportField;
                    t.IsOverrideField = table.Fields[i].IsOverrideField;
                }
            }
        }

        /// <summary>
        /// Adds one rule that targets "*" and is marked for import, with no SourceExpr; every
        /// nested table gets this same rule.
        /// </summary>
        public void BuildNestedTableFieldRules(BRITETIXFieldRules fieldRules, TGSPClipbrdField field)
        {
            BRITETIXFieldRule result = new BRITETIXFieldRule();
            fieldRules.Add(result);
            result.TargetFieldName = "*";
            result.IsImportField = true;
        }

        /// <summary>
        /// Produces one TGSPSubModelTableInfo per clipboard table, in list order, with source
        /// names, master-field filter lists and filter copied over and macro definitions discarded;
        /// the fields come from BuildFieldInfos. Compile runs first, so each TableSchema read there
        /// is set, and an unknown name throws before anything is built.
        /// </summary>
        public TGSPSubModelInfo BuildSubModelInfo()
        {
            TGSPSubModelInfo SubModelInfo = null;
            if (_refModel == null)
                throw new BRITETIXException("请选择参考模型");
            Compile(_refModel);
            SubModelInfo = new TGSPSubModelInfo(BRITETIXEngine.Instance().DefaultGEPEngine );
            for (int i = 0; i < _clipbrdTables.Count; i++)
            {
                TGSPSubModelTableInfo subModelTable = SubModelInfo.TableInfos.Add();
                subModelTable.DiscardMacroDefs = true;
                subModelTable.SourceDatabaseName = Tables[i].DatabaseName;
                subModelTable.SourceTableName = Tables[i].TableName;

                // The filter lists pass as ','-joined strings, which is what the table's
                // properties return; an empty list gives "".
                subModelTable.FilterByMasterFieldNames.AsString = Tables[i].FilterByMasterFieldNames;
                subModelTable.FilterMasterFieldNames.AsString = Tables[i].FilterMasterFieldNames;
                subModelTable.Filter = Tables[i].Filter;
                BuildFieldInfos(subModelTable, Tables[i]);
            }
            return SubModelInfo;
        }

        /// <summary>
        /// Builds the field list in three steps. First the listed non-wildcard fields, in their
        /// order. Then, if a wildcard is present, each schema field not already listed and not
        /// excluded. Last, the primary key, if the schema has one and it is still absent. Example:
        /// fields [ID, *] on a schema ID, NAME, ITEMS with NAME excluded give ID, then ITEMS
        /// rewritten as normal data of table type.
        /// </summary>
        private void BuildFieldInfos(TGSPSubModelTableInfo subModelTable, TGSPClipbrdTable clipbrdTable)
        {
            IGSPFieldSchema fieldSchema = null;
            TGSPSubModelFieldInfo newFieldInfo = null;
            for (int i = 0; i < clipbrdTable.Fields.Count; i++)
            {
                if (clipbrdTable.Fields[i].IsWildcard != true)
                {
                    newFieldInfo = subModelTable.FieldInfos.Insert(-1, clipbrdTable.Fields[i].FieldName);
                    // For a name starting with '&', the '&' is dropped before the schema lookup,
                    // as when the field compiled. For example, "&PRICE" becomes "PRICE".
                    if ((!string.IsNullOrEmpty(clipbrdTable.Fields[i].FieldName)) && clipbrdTable.Fields[i].FieldName[0] == '&')
                    {
                        newFieldInfo.FieldName = clipbrdTable.Fields[i].FieldName.Substring(1);
                        fieldSchema = clipbrdTable.TableSchema.FieldSchemas.Find(newFieldInfo.FieldName);
                    }
                    else
                    {
                        newFieldInfo.FieldName = clipbrdTable.Fields[i].FieldName;
                        fieldSchema = clipbrdTable.TableSchema.FieldSchemas.Find(newFieldInfo.FieldName);
                    }
                    // Calculated and nested fields are described as plain schema fields
                    // with an explicit data type. Nested fields use the table type.
                    if (new ArrayList(new object[] { TGSPFieldKind.fkCalc, TGSPFieldKind.fkNestedTable }).Contains(fieldSchema.FieldKind))
                    {
                        newFieldInfo.UsePropNames.Add("FieldKind");
                        newFieldInfo.FieldKind = TGSPFieldKind.fkNormalData;
                        newFieldInfo.UsePropNames.Add("DataType");
                        if (fieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                            newFieldInfo.DataType = TGSPDataType.dtTable;
                        else
                            newFieldInfo.DataType = fieldSchema.DataType;

                    }
                }
            }
            // HasWildcard reflects the last Compile of the fields, which BuildSubModelInfo has
            // just run.
            if (clipbrdTable.Fields.HasWildcard == true)
            {
                for (int i = 0; i < clipbrdTable.TableSchema.FieldSchemas.Count; i++)
                {
                    fieldSchema = clipbrdTable.TableSchema.FieldSchemas[i];
                    // Find matches the schema name against the listed names exactly, so a schema
                    // field already taken in the first step is not added twice.
                    if ((clipbrdTable.Fields.Find(fieldSchema.FieldName) == null) &&
                        clipbrdTable.Fields.ExcludeFieldNames.IndexOf(fieldSchema.FieldName.ToUpper()) == -1)
                    {
                        newFieldInfo = subModelTable.FieldInfos.Insert(-1, fieldSchema.FieldName);
                        newFieldInfo.FieldName = fieldSchema.FieldName;

                        if (new ArrayList(new object[] { TGSPFieldKind.fkNestedTable, TGSPFieldKind.fkCalc }).Contains(fieldSchema.FieldKind))
                        {
                            newFieldInfo.UsePropNames.Add("FieldKind");
                            newFieldInfo.FieldKind = TGSPFieldKind.fkNormalData;
                            newFieldInfo.UsePropNames.Add("DataType");
                            if (fieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                                newFieldInfo.DataType = TGSPDataType.dtTable;
                            else
                                newFieldInfo.DataType = fieldSchema.DataType;
                        }
                    }
                }
            }
            // A PrimaryKeyFieldIndex of -1 means the schema has no key; otherwise the key is
            // appended last when FieldInfos.IndexOf does not find it.
            if (clipbrdTable.TableSchema.PrimaryKeyFieldIndex != -1 && subModelTable.FieldInfos.IndexOf(clipbrdTable.TableSchema.PrimaryKey) == -1)
            {
                subModelTable.FieldInfos.Insert(-1, clipbrdTable.TableSchema.PrimaryKey);
            }
        }
        /// <summary>
        /// Reverses CopyStreamToClipBoard. It reads the clipboard entry for the format as a Base64
        /// string and writes the decoded bytes to the stream at its current position. A non-string
        /// entry fails the cast with InvalidCastException, and a missing entry gives null, which
        /// Convert.FromBase64String rejects with ArgumentNullException.
        /// </summary>
        public static void GetStreamFromClipBoard(Stream oStream, string format)
        {
            string data = (string)System.Windows.Forms.Clipboard.GetData(format);
            byte[] bytData = Convert.FromBase64String(data);
            int si64DataSize = bytData.Length;
            oStream.Write(bytData, 0, si64DataSize);
        }

        /// <summary>
        /// Sizes the buffer to the full stream length but reads from the current position, so the
        /// stream should be at position 0. The bytes go to the clipboard as Base64 text under the
        /// given format name.
        /// </summary>
        public static void CopyStreamToClipBoard(Stream stream, string format)
        {
            string str;
            byte[] bytData = new byte[stream.Length];
            stream.Read(bytData, 0, bytData.Length);
            str = Convert.ToBase64String(bytData);
            System.Windows.Forms.Clipboard.SetData(format, str);
        }
    }
}
