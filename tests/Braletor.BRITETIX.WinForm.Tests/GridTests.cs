/*
 * Tests the WinForms data layer over a small in-memory model. It covers data sources and datasets
 * that do not re-enter their own activation events, a tree view, GSPDBGrid and GSPDBRecordGrid
 * drawing and editing records, grid settings and .GSF files, rules, filter and total rows,
 * clipboard and expand actions, and Excel export and import. CreateModel and DataSource build
 * fresh data for each test. Grid puts a grid on a shown form, applies the setting file and tree
 * flag, then attaches the data source and activates. Cell coordinates are (column, row) with the
 * title rows first, so with default settings row 1 is the first record.
 */
using System;
using System.IO;
using System.Reflection;
using C1.C1Excel;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.GEP.Core;
using Xunit;

// GSPDBGrid and GSPDBRecordGrid over a model made here, drawn by the managed stand-in
// of the native grid engine; the grid actions; Excel export and import. Run under xvfb-run.
public class GridTests
{
    /// <summary>
    /// AddField adds a field of the given kind, names it and types it. It returns the schema so
    /// callers can cast it, as is done for the foreign key.
    /// </summary>
    static IGSPFieldSchema AddField(IGSPTable table, TGSPFieldKind kind, string name, TGSPDataType type)
    {
        IGSPFieldSchema f = table.TableSchema.FieldSchemas.Add(kind);
        f.FieldName = name;
        f.DataType = type;
        return f;
    }

    // Database "Cfg": Items (ID, Name, Qty: A 1, B 2) and Tree, whose MasterID points at itself
    // (root r with children c1, c2).
    static BRITETIXModelProxy CreateModel()
    {
        // Tables and fields can only be added while the model is in design mode. Records are
        // appended only after the switch to runtime.
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        model.Mode = TGSPMode.gmDesign;
        IGSPDatabase db = model.New("Cfg");
        model.Add(db);
        IGSPTable items = db.Tables.New(TGSPTableKind.tkNormalTable);
        items.TableSchema.Name = "Items";
        AddField(items, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(items, TGSPFieldKind.fkNormalData, "Name", TGSPDataType.dtString);
        AddField(items, TGSPFieldKind.fkNormalData, "Qty", TGSPDataType.dtLongInt);
        db.Tables.Add(items);
        IGSPTable tree = db.Tables.New(TGSPTableKind.tkNormalTable);
        tree.TableSchema.Name = "Tree";
        AddField(tree, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(tree, TGSPFieldKind.fkNormalData, "Name", TGSPDataType.dtString);
        ((IGSPForeignKeyFieldSchema)AddField(tree, TGSPFieldKind.fkForeignKey, "MasterID", TGSPDataType.dtLongInt)).MasterTableName = "Tree";
        db.Tables.Add(tree);
        model.Mode = TGSPMode.gmRuntime;
        // Each record is appended before its fields are set. Qty is 1 for A and 2 for B, the
        // values the rule and total tests rely on.
        foreach (string name in new[] { "A", "B" })
        {
            IGSPRecord r = items.NewRecord();
            items.Append(r);
            r.SetAsString("Name", name);
            r.SetAsInteger("Qty", name == "A" ? 1 : 2);
        }
        IGSPRecord root = null;
        // The first record becomes root. Later records have MasterID set to root's ID, so r has
        // the children c1 and c2 and no grandchildren.
        foreach (string name in new[] { "r", "c1", "c2" })
        {
            IGSPRecord r = tree.NewRecord();
            tree.Append(r);
            r.SetAsString("Name", name);
            if (root != null)
                r.SetAsInteger("MasterID", root.ID);
            else
                root = r;
        }
        // The proxy wraps the model interface. Data sources and databases are all built from this
        // one proxy, so they share the same records.
        return new BRITETIXModelProxy { ModelIntf = model };
    }

    /// <summary>
    /// Each call makes a new data source with one view over the named table in "Cfg". Two sources
    /// over one model see the same records but keep their own current record.
    /// </summary>
    static GSPDBDataSource DataSource(BRITETIXModelProxy model, string table)
    {
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        BRITETIXDatabase db = new BRITETIXDatabase { Model = model, DatabaseName = "Cfg" };
        // The data source reads the table through a BRITETIXTable view provider tied to a database
        // object that names "Cfg" in the same model.
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = new BRITETIXTable { Database = db, TableName = table } });
        return ds;
    }

    [Fact]
    public void DataSource_BeforeActiveAndBeforeDeactiveHandlersCallingAgainAreNotReentered()
    {
        GSPDBDataSource ds = DataSource(CreateModel(), "Items");
        int active = 0, deactive = 0;
        // The handler calls Active again from inside BeforeActive and would stop after three
        // calls. The counter staying at 1 shows the nested calls never raised the event again.
        ds.BeforeActive += (s, e) => { if (++active < 3) ds.Active(); };
        ds.BeforeDeactive += (s, e) => { if (++deactive < 3) ds.Deactive(); };
        ds.Active();
        // After one outer call, the event fired once and the source is active. The nested Active
        // did not undo or repeat the activation.
        Assert.Equal(1, active);
        Assert.True(ds.Actived);
        ds.Deactive();
        Assert.Equal(1, deactive);
        Assert.False(ds.Actived);
    }

    [Fact]
    public void DataSet_BeforeActiveAndBeforeDeactiveHandlersCallingAgainAreNotReentered()
    {
        BRITETIXDatabase db = new BRITETIXDatabase { Model = CreateModel(), DatabaseName = "Cfg" };
        BRITETIXDataSet set = new BRITETIXDataSet { ViewProvider = new BRITETIXTable { Database = db, TableName = "Items" } };
        int active = 0, deactive = 0;
        // This is the same guard as the data-source test, applied to BRITETIXDataSet directly with
        // its own view provider.
        set.BeforeActive += (s, e) => { if (++active < 3) set.Active(); };
        set.BeforeDeactive += (s, e) => { if (++deactive < 3) set.Deactive(); };
        set.Active();
        // As with the data source, the re-entrant call inside the handler returns without raising
        // BeforeActive a second time.
        Assert.Equal(1, active);
        set.Deactive();
        Assert.Equal(1, deactive);
    }

    [Fact]
    public void TreeView_DataSourceChangedWhileActiveFollowsTheNewSource()
    {
        BRITETIXModelProxy model = CreateModel();
        GSPDBDataSource items = DataSource(model, "Items"), tree = DataSource(model, "Tree");
        using (Form form = new Form())
        {
            GSPDBTreeView view = new GSPDBTreeView { DataSource = items };
            view.DisplayExprList.Add(new BRITETIXTreeViewDisplayExprItem { DisplayExpr = "Name" });
            form.Controls.Add(view);
            form.Show();
            view.Active();
            // The data source is swapped while the view is active. The nodes are rebuilt from
            // Tree, whose first top node is r.
            view.DataSource = tree;
            Assert.Equal("r", view.Nodes[0].Text);
            // Moving the Tree source to its last record selects c2, so the view follows the new
            // source and no longer the old Items source.
            tree.Last();
            Assert.Equal("c2", view.SelectedNode.Text);
        }
    }

    [Fact]
    public void TreeView_LastNodeIsTheLastNodeOfTheTree()
    {
        BRITETIXModelProxy model = CreateModel();
        IGSPTable table = model.ModelIntf.Find("Cfg").Tables.Find("Tree");
        IGSPRecord s = table.NewRecord();
        table.Append(s);
        s.SetAsString("Name", "s");
        using (Form form = new Form())
        {
            GSPDBTreeView view = new GSPDBTreeView { DataSource = DataSource(model, "Items") };
            view.DisplayExprList.Add(new BRITETIXTreeViewDisplayExprItem { DisplayExpr = "Name" });
            form.Controls.Add(view);
            form.Show();
            view.Active();
            Assert.Equal("B", view.GetLastNode(view.Nodes[0]).Text); // the first node has no children
            view.DataSource = DataSource(model, "Tree");
            Assert.Equal("s", view.GetLastNode(view.Nodes[0]).Text); // not c2, the last node under r
        }
    }

    /// <summary>
    /// Each call creates a new Form that is shown and not disposed. The setting file and ShowAsTree
    /// are assigned before DataSource and Active, so the grid is built with them. An existing grid
    /// can be passed in to test a subclass.
    /// </summary>
    static GSPDBGrid Grid(GSPDBDataSource ds, string settingFile = null, bool tree = false, GSPDBGrid grid = null)
    {
        Form form = new Form();
        grid = grid ?? new GSPDBGrid();
        grid.Dock = DockStyle.Fill;
        form.Controls.Add(grid);
        form.Show();
        // A null PersistentValue leaves the grid on settings built from the table's fields.
        grid.PersistentValue = settingFile;
        grid.GridSetting.ShowAsTree = tree;
        grid.DataSource = ds;
        grid.Active = true;
        return grid;
    }

    [Fact]
    public void Grid_ShowsRecordsInDefaultColumnsAndWritesAnEditBack()
    {
        GSPDBDataSource ds = DataSource(CreateModel(), "Items");
        GSPDBGrid grid = Grid(ds);
        // One title row plus the two Items records gives RowCount 3. The titles sit in row 0, so
        // Name's caption is read at (2, 0).
        Assert.Equal(1, grid.TitleRowCount);
        Assert.Equal(3, grid.RowCount);
        Assert.Equal("Name", grid.GetCellValue(2, 0));
        Assert.Equal("B", grid.GetCellValue(2, 2));
        // Moving the grid's cursor to row 2 makes the source's current record B. The edit below
        // then lands on B.
        grid.NativeGrid.SetColRow(2, 2);
        Assert.Equal("B", ds.CurrentRecord.GetAsString("Name"));
        // The edit is done the way a user would do it: enter editor mode, set the text, leave
        // editor mode. Leaving editor mode writes the text into the record and refreshes the cell.
        grid.NativeGrid.EditorMode = true;
        grid.NativeGrid.InplaceEditText = "Bee";
        grid.NativeGrid.EditorMode = false;
        Assert.Equal("Bee", ds.CurrentRecord.GetAsString("Name"));
        Assert.Equal("Bee", grid.GetCellValue(2, 2));
    }

    // A save rule on a '&' date-time field with a value saves the rule's date, not the typed text.
    [Fact]
    public void Grid_SaveRuleResultIsSavedIntoADateTimeField()
    {
        BRITETIXModelProxy model = CreateModel();
        model.ModelIntf.Mode = TGSPMode.gmDesign;
        IGSPTable items = model.ModelIntf.Find("Cfg").Tables.Find("Items");
        AddField(items, TGSPFieldKind.fkNormalData, "When", TGSPDataType.dtDateTime);
        model.ModelIntf.Mode = TGSPMode.gmRuntime;
        // When is set on the first record only, so row 1 has a value in the date-time field for
        // the save rule to replace.
        items[0].FindField("When").AsDateTime = new DateTime(2020, 1, 1);
        GSPDBGrid grid = Grid(DataSource(model, "Items"));
        // The grid is deactivated before its field settings change and reactivated after. The new
        // SaveFieldName and SaveRule take effect on that rebuild.
        grid.Active = false;
        grid.GridSetting.TableSettings[0].FieldSettings[4].SaveFieldName = "&When";
        grid.GridSetting.TableSettings[0].FieldSettings[4].SaveRule = "'2021-03-04'";
        grid.Active = true;
        // Column 4 is the When field added after Qty. Row 1 is record A.
        grid.SetCellValue(4, 1, "2022-05-06");
        // The stored date is the rule's literal 2021-03-04, not the 2022-05-06 that was typed.
        Assert.Equal(new DateTime(2021, 3, 4), items[0].FindField("When").AsDateTime);
    }

    // A pasted line with an empty cell keeps the values after it in their own columns.
    [Fact]
    public void Grid_PastedTextWithAnEmptyCellKeepsItsColumns()
    {
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"));
        grid.NativeGrid.SetColRow(2, 1);
        // The selection covers only cell (2, 1). The pasted line still spreads to the right, one
        // tab-separated value per column.
        grid.NativeGrid.Selections.Add(new TGridRect { Left = 2, Top = 1, Right = 2, Bottom = 1 }, TSelectionType.stRangeSelection);
        // The line starts with a tab, so its first value is empty and 5 is the second value.
        Clipboard.SetText("\t5");
        Assert.True(grid.PasteTextFromClipboard());
        // Name of record A becomes empty. The 5 lands in the Qty column, not shifted left into
        // Name.
        Assert.Equal("", grid.GetCellValue(2, 1));
        Assert.Equal("5", grid.GetCellValue(3, 1));
    }

    [Fact]
    public void Settings_ExtPropCodeIsReadFromExtPropsVariablesOnly()
    {
        // Only a name of the form ExtProps[...] yields a code, the text between the brackets. Any
        // other name, such as ColNo, gives an empty string.
        Assert.Equal("Abc", ConfigurationHelper.ExtractExtPropCode("ExtProps[Abc]"));
        Assert.Equal("", ConfigurationHelper.ExtractExtPropCode("ColNo"));
    }

    [Fact]
    public void Grid_DropDownItemSelectedInADataCellIsHandedItsField()
    {
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"));
        IGSPField field = null;
        // The handler stores the field that the grid passes in the event arguments.
        grid.DropDownListSelectedEvents += (s, e) => field = e.Field;
        ((IGrandFilterGridCallBack)grid).PartDropDownListSelected(TGridPart.gpBody, 2, 1, "A");
        Assert.Equal("Name", field?.FieldSchema.FieldName);
    }

    [Fact]
    public void Grid_ColumnTurnedFromLabelBackToFieldIsFocusableAgain()
    {
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"));
        grid.Active = false;
        // A DisplayExpr of "-" turns Name's column into a label that cannot take focus. "=Name"
        // turns it back into a bound, editable field.
        grid.GridSetting.TableSettings[0].FieldSettings[2].DisplayExpr = "-";
        grid.Active = true;
        // The grid is reactivated between the two settings. Each check sees a grid rebuilt from
        // the current DisplayExpr.
        Assert.False(grid.GetCellFocusable(2, 1));
        grid.Active = false;
        // The expression form "=Name" is enough for the column to become editable again and show A
        // in row 1.
        grid.GridSetting.TableSettings[0].FieldSettings[2].DisplayExpr = "=Name";
        grid.Active = true;
        Assert.True(grid.GetCellEditable(2, 1));
        Assert.Equal("A", grid.GetCellValue(2, 1));
    }

    [Fact]
    public void Grid_SettingsSaveToAGsfFileAndLoadBack()
    {
        BRITETIXModelProxy model = CreateModel();
        GSPDBGrid grid = Grid(DataSource(model, "Items"));
        // These changes cover a title caption, a column width, the tree flag, a total row and a
        // disabled rule. Each must come back from the saved file.
        grid.GridSetting.TitleRows[0][2].Caption = "名称";
        grid.GridSetting.ColSettings[3].DisplayWidth = 77;
        grid.GridSetting.ShowAsTree = true;
        GSPDBTableSetting items = grid.GridSetting.TableSettings[0];
        // A total row is added to the Items table setting. Its column-2 value is the literal
        // string '合计', shown without quotes.
        items.TotalRows.Add(new GSPDBTotalRowFieldSettings(items));
        items.TotalRows[0][2].Value = "'合计'";
        ((GSPDBEditFormRule)items.Rules.Insert(-1, BRITETIXGridRuleType.grtEditForm)).Enable = false;
        // The file name is fixed in the temp folder, so each run overwrites the last one.
        string file = Path.Combine(Path.GetTempPath(), "GridTests.GSF");
        grid.GridSetting.SaveToFile(file);
        GSPDBGrid loaded = Grid(DataSource(model, "Items"), file);
        Assert.True(loaded.GridSetting.ShowAsTree);
        // Four columns come from the default settings. The file keeps them, so the loaded grid
        // also has four.
        Assert.Equal(4, loaded.ColCount);
        Assert.Equal("名称", loaded.GetCellValue(2, 0));
        Assert.Equal(77, loaded.NativeGrid.GetColWidths(3));
        // The rows are the title, A, B and then the total row at row 3. Column 3 of B shows its
        // Qty of 2.
        Assert.Equal("2", loaded.GetCellValue(3, 2));
        // GetNodeType tells the total row apart from record rows at the same index.
        Assert.Equal(GSPDBGridRowType.grtTotal, loaded.GetNodeType(3));
        Assert.Equal("合计", loaded.GetCellValue(2, 3));
        Assert.False(((GSPDBEditFormRule)loaded.GridSetting.TableSettings[0].Rules[0]).Enable);
        // An old-format file keeps its options in one packed integer.
        File.WriteAllText(file, NameQtySetting.Replace("Version=\"2.2.3\">", "Version=\"2.0.2\"><a:Options>" + (1 << (int)BRITETIXGridOption.ggoShowAsTree) + "</a:Options>"));
        // The hand-written old-format file sets bit ggoShowAsTree in Options. Loading it restores
        // ShowAsTree just as the separate flag does in the current format.
        Assert.True(Grid(DataSource(model, "Items"), file).GridSetting.ShowAsTree);
    }

    // A total row's GridTotalExpr_[Table.]Field_Func cells: the statistic over the records of the row's view.
    [Fact]
    public void Grid_TotalRowOfAGsfFileShowsTheTotalsOfItsView()
    {
        BRITETIXModelProxy model = CreateModel();
        model.ModelIntf.Mode = TGSPMode.gmDesign;
        IGSPTable items = model.ModelIntf.Find("Cfg").Tables.Find("Items");
        AddField(items, TGSPFieldKind.fkNormalData, "Price", TGSPDataType.dtDouble);
        model.ModelIntf.Mode = TGSPMode.gmRuntime;
        items[0].SetAsFloat("Price", 1.5);
        items[1].SetAsFloat("Price", 2.25);
        string file = Path.Combine(Path.GetTempPath(), "GridTestsTotal.GSF");
        // Four total rows are added to the Name and Qty settings. Their cell values name the field
        // and statistic as GridTotalExpr_Field_Func. "Items.Qty" shows the table-qualified form.
        File.WriteAllText(file, NameQtySetting.Replace("</c:FieldSettings></o:TableSetting>", "</c:FieldSettings><c:TotalRows>" +
            "<o:TotalRow><c:FieldSettings><o:FieldSetting Index=\"1\" Value=\"=GridTotalExpr_Name_Count\"/><o:FieldSetting Index=\"2\" Value=\"=GridTotalExpr_Items.Qty_Sum\"/></c:FieldSettings></o:TotalRow>" +
            "<o:TotalRow><c:FieldSettings><o:FieldSetting Index=\"1\" Value=\"=GridTotalExpr_Price_Sum\"/><o:FieldSetting Index=\"2\" Value=\"=GridTotalExpr_Qty_Average\"/></c:FieldSettings></o:TotalRow>" +
            "<o:TotalRow><c:FieldSettings><o:FieldSetting Index=\"1\" Value=\"=GridTotalExpr_Price_Distinct\"/><o:FieldSetting Index=\"2\" Value=\"=GridTotalExpr_Qty_Distinct\"/></c:FieldSettings></o:TotalRow>" +
            "<o:TotalRow><c:FieldSettings><o:FieldSetting Index=\"1\" Value=\"=GridTotalExpr_Name_Distinct\"/></c:FieldSettings></o:TotalRow>" +
            "</c:TotalRows></o:TableSetting>"));
        GSPDBGrid grid = Grid(DataSource(model, "Items"), file);
        // Rows 1 and 2 are A and B, so the total rows start at row 3. The count of Name is 2, and
        // the sum of Qty is 1 + 2 = 3.
        Assert.Equal("2", grid.GetCellValue(1, 3));
        Assert.Equal("3", grid.GetCellValue(2, 3));
        // Row 4 holds the sum of Price, 1.5 + 2.25 = 3.75, and the average of Qty, 3 / 2 = 1.5.
        Assert.Equal("3.75", grid.GetCellValue(1, 4));
        Assert.Equal("1.5", grid.GetCellValue(2, 4));
        // Distinct lists each distinct value separated by ", ".
        Assert.Equal("1.5, 2.25", grid.GetCellValue(1, 5));
        Assert.Equal("1, 2", grid.GetCellValue(2, 5));
        // Distinct string values are quoted, unlike the numeric lists above.
        Assert.Equal("'A', 'B'", grid.GetCellValue(1, 6));
    }

    [Fact]
    public void Grid_FilterRowFiltersTheRecordsUnderAHeaderRow()
    {
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"));
        grid.Active = false;
        // The filter row and the header row are added while the grid is inactive and appear when
        // it is activated again.
        grid.GridSetting.FilterRows.Add(new GSPDBFilterRow(grid.GridSetting));
        GSPDBTableSetting items = grid.GridSetting.TableSettings[0];
        items.HeaderRows.Add(new GSPDBHeaderRowFieldSettings(items));
        items.HeaderRows[0][2].Value = "'Items'";
        grid.Active = true;
        // The filter row sits directly under the title at row 1. The Items header row follows at
        // row 2, then the records.
        Assert.Equal(GSPDBGridRowType.grtFilter, grid.GetNodeType(1));
        Assert.Equal("Items", grid.GetCellValue(2, 2));
        Assert.Equal("A", grid.GetCellValue(2, 3));
        // Typing B into the filter cell of the Name column filters the records under the header
        // row.
        grid.NativeGrid.SetColRow(2, 1);
        grid.NativeGrid.EditorMode = true;
        grid.NativeGrid.InplaceEditText = "B";
        grid.NativeGrid.EditorMode = false;
        // Title, filter, header and the one matching record give 4 rows. Record B now sits right
        // after the header.
        Assert.Equal(4, grid.RowCount);
        Assert.Equal("Items", grid.GetCellValue(2, 2));
        Assert.Equal("B", grid.GetCellValue(2, 3));
    }

    [Fact]
    public void Grid_RulesColourAndLockTheRowsTheyMatch()
    {
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"));
        grid.Active = false;
        GSPDBGridRules rules = grid.GridSetting.TableSettings[0].Rules;
        // Both rules use the same record condition, Qty > 1. It matches only B at row 2.
        rules.Insert(-1, BRITETIXGridRuleType.grtReadonly).RecordCondition = "=Qty>1";
        GSPDBBackColorRule red = (GSPDBBackColorRule)rules.Insert(-1, BRITETIXGridRuleType.grtBackColor);
        red.RecordCondition = "=Qty>1";
        red.BackColor = System.Drawing.Color.Red;
        grid.Active = true;
        // Row 1 (A, Qty 1) stays editable. Row 2 (B, Qty 2) is locked by the readonly rule.
        Assert.True(grid.GetCellEditable(2, 1));
        Assert.False(grid.GetCellEditable(2, 2));
        // Colours are compared as OLE colour values. Only B's row gets red.
        Assert.Equal(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red), grid.GetCellAttr(2, 2, TCellAttributes.caBackColor).BackColor);
        Assert.NotEqual(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red), grid.GetCellAttr(2, 1, TCellAttributes.caBackColor).BackColor);
        // ReadonlyExpr applies to the whole grid. "1=1" locks every row, and an empty expression
        // makes A editable again.
        grid.ReadonlyExpr = "1=1";
        Assert.False(grid.GetCellEditable(2, 1));
        grid.ReadonlyExpr = "";
        Assert.True(grid.GetCellEditable(2, 1));
    }

    [Fact]
    public void RecordGrid_ShowsFieldsOfSeveralDataSourcesAndWritesEditsBack()
    {
        BRITETIXModelProxy model = CreateModel();
        GSPDBDataSource items = DataSource(model, "Items"), tree = DataSource(model, "Tree");
        items.Active();
        items.Last();
        Form form = new Form();
        GSPDBRecordGrid grid = new GSPDBRecordGrid { Dock = DockStyle.Fill };
        form.Controls.Add(grid);
        form.Show();
        // A record grid lays out fixed cells. Each cell is bound to an edit field and a data
        // source index, instead of showing one row per record.
        grid.GridSetting.ColCount = 2;
        grid.GridSetting.RowCount = 2;
        grid.GridSetting.Cells(0, 0).DisplayExpr = "名称";
        grid.GridSetting.Cells(1, 0).EditFieldName = "Name";
        grid.GridSetting.Cells(1, 1).EditFieldName = "Name";
        // DataSourceID 1 points at the second entry of DataSourceList, Tree. Cell (1, 0) keeps the
        // default, the first entry, Items.
        grid.GridSetting.Cells(1, 1).DataSourceID = 1;
        grid.GridSetting.RecordSettings.Insert(-1).RefTableName = "Items";
        grid.GridSetting.RecordSettings.Insert(-1).RefTableName = "Tree";
        // The order in which sources are added decides their DataSourceID. Items is 0 and Tree is
        // 1.
        grid.DataSourceList.Add(items);
        grid.DataSourceList.Add(tree);
        grid.Active = true;
        Assert.Equal("名称", grid.GetCellValue(0, 0));
        // Items was moved to its last record before the grid was built, so the Items cell shows B.
        Assert.Equal("B", grid.GetCellValue(1, 0));
        // Tree was never moved, so its current record is still its first, r.
        Assert.Equal("r", grid.GetCellValue(1, 1));
        grid.NativeGrid.SetColRow(1, 1);
        grid.NativeGrid.EditorMode = true;
        grid.NativeGrid.InplaceEditText = "root";
        grid.NativeGrid.EditorMode = false;
        Assert.Equal("root", tree.CurrentRecord.GetAsString("Name"));
    }

    /// <summary>
    /// SelectRow puts the cursor in column 1 of the row. It then replaces any selection with one
    /// row selection spanning every column, which is what the copy, cut and delete actions act on.
    /// </summary>
    static void SelectRow(GSPDBGrid grid, int row)
    {
        grid.NativeGrid.SetColRow(1, row);
        grid.NativeGrid.Selections.Clear();
        grid.NativeGrid.Selections.Add(new TGridRect { Left = 0, Top = row, Right = grid.ColCount - 1, Bottom = row }, TSelectionType.stRowSelection);
    }

    /// <summary>
    /// The clipboard rule names database Cfg, table Items and only the Name field. A record copied
    /// with it carries Name alone.
    /// </summary>
    const string ItemsRule =
        "<BRITETIXClipbrdRule xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\">" +
        "<c:ClipbrdTables><o:ClipbrdTable>" +
        "<a:DatabaseName>Cfg</a:DatabaseName><a:TableName>Items</a:TableName>" +
        "<c:Fields><o:Field><a:FieldName>Name</a:FieldName></o:Field></c:Fields>" +
        "</o:ClipbrdTable></c:ClipbrdTables></BRITETIXClipbrdRule>";

    [Fact]
    public void GridActions_CopyCutPasteDeleteRowsAndExpandCollapse()
    {
        BRITETIXModelProxy model = CreateModel();
        GSPDBDataSource ds = DataSource(model, "Items");
        GSPDBGrid grid = Grid(ds);
        SelectRow(grid, 2);
        // Copy with the explicit Name-only rule copies record B. Paste then appends a new record
        // with that Name, giving 4 rows with the copy at row 3.
        new BRITETIXGridCopyAction { Grid = grid, PersistentStyle = PersistentStyle.psFromDFM, PersistentValue = ItemsRule }.Execute();
        new BRITETIXGridPasteAction { Grid = grid }.Execute();
        Assert.Equal(4, grid.RowCount);
        Assert.Equal("B", grid.GetCellValue(2, 3));
        SelectRow(grid, 1);
        // Deleting the selected row 1 removes record A. B moves up to row 1 and 3 rows remain.
        new BRITETIXGridDeleteAction { Grid = grid }.Execute();
        Assert.Equal(3, grid.RowCount);
        Assert.Equal("B", grid.GetCellValue(2, 1));
        SelectRow(grid, 2);
        // This cut has no rule of its own. It removes the row at 2 (the pasted B), and the paste
        // restores it at row 2.
        new BRITETIXGridCutAction { Grid = grid }.Execute(); // the rule built from the table (AutoClipbrdRule)
        Assert.Equal(2, grid.RowCount);
        new BRITETIXGridPasteAction { Grid = grid }.Execute();
        Assert.Equal("B", grid.GetCellValue(2, 2));

        // The Tree grid is shown as a tree. c1 and c2 are children of r.
        GSPDBGrid tree = Grid(DataSource(model, "Tree"), null, true);
        // Expanded, the grid shows the title plus r, c1 and c2, which is 4 visible rows.
        // Collapsing at r leaves 2.
        Assert.Equal(4, tree.NativeGrid.VisibleRowCount);
        Assert.Equal("c1", tree.GetCellValue(2, 2));
        tree.NativeGrid.SetColRow(2, 1);
        new BRITETIXGridCollapseAction { Grid = tree }.Execute();
        Assert.Equal(2, tree.NativeGrid.VisibleRowCount);
        new BRITETIXGridExpandAction { Grid = tree, ExpandType = BRITETIXExpandType.getExpandAll }.Execute();
        Assert.Equal(4, tree.NativeGrid.VisibleRowCount);
    }

    /// <summary>
    /// ActionGrid overrides the factory methods for the grid's own copy and cut actions. Keyboard
    /// copy then uses the Name-only rule, and cut uses a plain action.
    /// </summary>
    class ActionGrid : GSPDBGrid
    {
        protected override BRITETIXGridCopyAction CreateCopyAction()
        {
            return new BRITETIXGridCopyAction { Grid = this, PersistentStyle = PersistentStyle.psFromDFM, PersistentValue = ItemsRule };
        }

        protected override BRITETIXGridCutAction CreateCutAction()
        {
            return new BRITETIXGridCutAction { Grid = this };
        }
    }

    // Ctrl+C and Ctrl+X run the grid's own copy and cut actions, whose records stay on the clipboard.
    [Fact]
    public void GridActions_CtrlCAndCtrlXLeaveTheRecordsOfTheGridsActions()
    {
        // The ActionGrid instance is passed into Grid, so the keyboard shortcuts go through the
        // overridden factories.
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"), null, false, new ActionGrid());
        SelectRow(grid, 2);
        // 67 is the key code of C. With ssCtrl it makes Ctrl+C.
        short key = 67;
        ((IGrandFilterGridCallBack)grid).PartKeyDown(TGridPart.gpBody, ref key, TShiftStates.ssCtrl);
        // The paste appends the B copied by Ctrl+C as row 3.
        new BRITETIXGridPasteAction { Grid = grid }.Execute();
        Assert.Equal("B", grid.GetCellValue(2, 3));
        SelectRow(grid, 1);
        // 88 is the key code of X. Ctrl+X on row 1 cuts A. The later paste adds A back at row 3,
        // after the two B rows.
        key = 88;
        ((IGrandFilterGridCallBack)grid).PartKeyDown(TGridPart.gpBody, ref key, TShiftStates.ssCtrl);
        new BRITETIXGridPasteAction { Grid = grid }.Execute();
        Assert.Equal("A", grid.GetCellValue(2, 3));
    }

    // The export and import entry points ask for the file in a file dialog; the test hands the
    // file to the steps behind them and answers the import form and the closing message box.
    static object Call(object target, string method, params object[] args)
    {
        // Call invokes a private instance method by name through reflection. It throws if no such
        // method exists.
        return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
    }

    static void Import(GSPDBGrid grid, string file)
    {
        // The import shows modal forms while running. A WinForms timer ticks every 100 ms in their
        // message loop and answers them so DoImport can return.
        Timer answer = new Timer { Interval = 100 };
        answer.Tick += (s, e) =>
        {
            // The open forms are copied into an ArrayList first, because clicking or closing a
            // form changes Application.OpenForms during the loop.
            foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                if (form is BRITETIXGirdExcelImportForm)
                    ((Button)typeof(BRITETIXGirdExcelImportForm).GetField("btnImportAndClose", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
                else if (form.Modal)
                    form.DialogResult = DialogResult.OK;
        };
        answer.Start();
        // The file and 0 are the two arguments DoImport takes. Its bool result must be true.
        object[] args = { file, 0 };
        Assert.True((bool)Call(new GSPDBGridFromExcel(grid), "DoImport", args));
        // The timer is disposed after the import so it stops answering forms in later tests.
        answer.Dispose();
    }

    // Columns: the row number, Name and Qty (the key ID is left to the table).
    const string NameQtySetting =
        "<o:GridSetting xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\" Version=\"2.2.3\">" +
        "<a:FixedCols>1</a:FixedCols><c:ColSettings><o:ColSetting/><o:ColSetting/><o:ColSetting/></c:ColSettings>" +
        "<c:TitleRows><o:TitleRow><c:TitleCells><o:TitleCell Index=\"1\" Caption=\"Name\"/><o:TitleCell Index=\"2\" Caption=\"Qty\"/>" +
        "</c:TitleCells></o:TitleRow></c:TitleRows><c:TableSettings><o:TableSetting><a:RefTableName>Items</a:RefTableName>" +
        "<c:FieldSettings><o:FieldSetting Index=\"0\" DisplayExpr=\"=@RowNo\"/><o:FieldSetting Index=\"1\" EditFieldName=\"Name\"/>" +
        "<o:FieldSetting Index=\"2\" EditFieldName=\"Qty\"/></c:FieldSettings></o:TableSetting></c:TableSettings></o:GridSetting>";

    [Fact]
    public void Grid_ExportsToXlsAndImportsBackFromXlsAndXlsx()
    {
        string setting = Path.Combine(Path.GetTempPath(), "GridTestsNameQty.GSF");
        File.WriteAllText(setting, NameQtySetting);
        GSPDBGrid grid = Grid(DataSource(CreateModel(), "Items"), setting);
        string xls = Path.Combine(Path.GetTempPath(), "GridTests.xls");
        // GSPDBGridToExcel keeps its workbook in the private _xlBook field. The test fetches it,
        // exports into its first sheet and saves it itself, skipping the file dialog.
        GSPDBGridToExcel export = new GSPDBGridToExcel(grid);
        C1XLBook book = (C1XLBook)typeof(GSPDBGridToExcel).GetField("_xlBook", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(export);
        Call(export, "DoExport", book.Sheets[0], grid);
        book.Save(xls);
        C1XLBook saved = new C1XLBook();
        saved.Load(xls);
        // Excel indices are [row, column]. Row 0 holds the titles and rows 1 and 2 hold A and B.
        // Column 1 is Name because column 0 holds the row number.
        Assert.Equal("Name", saved.Sheets[0][0, 1].Text);
        Assert.Equal("B", saved.Sheets[0][2, 1].Text);
        Import(grid, xls);
        // The import appends the sheet's A and B to the existing ones. Title plus four records
        // gives 5 rows, with the imported B at row 4.
        Assert.Equal(5, grid.RowCount);
        Assert.Equal("B", grid.GetCellValue(1, 4));
        Assert.Equal("2", grid.GetCellValue(2, 4));

        string xlsx = Path.Combine(Path.GetTempPath(), "GridTests.xlsx");
        // The .xlsx file is written with NPOI and has only a Name column. The import matches the
        // column by its title, appending C as row 5.
        NPOI.XSSF.UserModel.XSSFWorkbook workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();
        NPOI.SS.UserModel.ISheet sheet = workbook.CreateSheet("Items");
        sheet.CreateRow(0).CreateCell(0).SetCellValue("Name");
        sheet.CreateRow(1).CreateCell(0).SetCellValue("C");
        using (FileStream stream = File.Create(xlsx))
            workbook.Write(stream);
        Import(grid, xlsx);
        Assert.Equal(6, grid.RowCount);
        Assert.Equal("C", grid.GetCellValue(1, 5));
    }
}
