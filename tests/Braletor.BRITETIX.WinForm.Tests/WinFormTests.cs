/*
 * Exercises the WinForms layer over an in-memory model that CreateModel builds: database "Cfg"
 * with Orders, Lines and the self-referencing Tree. AddTable, AddField and AddRow build schema and
 * rows. Table and MasterDetail wrap the model in proxy, database and table components, and a
 * GSPDBDataSource flattens them into RowNodes, which the tests check through Rows and Current.
 * Each test builds its own model, so edits made in one test never reach another. The component
 * manager and the system clipboard are shared by every test, so tests that touch them use distinct
 * component names or format names, or clear the clipboard first.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Xunit;

// The components, data source, bound controls, actions and dataset mirror of
// Braletor.BRITETIX.WinForm over a model made here. WinForms parts run under xvfb-run.
public class WinFormTests
{
    /// <summary>
    /// Adds a field of the given kind to the table schema and returns its schema, so callers can
    /// cast it to the foreign-key, nested-table or calculated interface. Every caller switches the
    /// model to gmDesign before calling it.
    /// </summary>
    static IGSPFieldSchema AddField(IGSPTable table, TGSPFieldKind kind, string name, TGSPDataType type)
    {
        IGSPFieldSchema f = table.TableSchema.FieldSchemas.Add(kind);
        f.FieldName = name;
        f.DataType = type;
        return f;
    }

    /// <summary>
    /// Every table gets an ID primary key and a Name string. A non-null masterName also adds a
    /// MasterID foreign key to that table, which may be the table itself, as Tree shows. The table
    /// joins the database through Tables.Add only after its fields exist.
    /// </summary>
    static IGSPTable AddTable(IGSPDatabase db, string name, string masterName = null)
    {
        IGSPTable t = db.Tables.New(TGSPTableKind.tkNormalTable);
        t.TableSchema.Name = name;
        AddField(t, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Name", TGSPDataType.dtString);
        if (masterName != null)
            ((IGSPForeignKeyFieldSchema)AddField(t, TGSPFieldKind.fkForeignKey, "MasterID", TGSPDataType.dtLongInt)).MasterTableName = masterName;
        db.Tables.Add(t);
        return t;
    }

    /// <summary>
    /// The record is appended before its fields are set. MasterID takes master.ID, so the master
    /// must be a record the caller already added.
    /// </summary>
    static IGSPRecord AddRow(IGSPTable t, string name, IGSPRecord master = null)
    {
        IGSPRecord r = t.NewRecord();
        t.Append(r);
        r.SetAsString("Name", name);
        if (master != null)
            r.SetAsInteger("MasterID", master.ID);
        return r;
    }

    // Database "Cfg": Orders (A, B, numbered 1, 2 in _SeqNo, Done unset) with Lines (a1, a2 under A; b1 under B, also named in their
    // OrderName), and Tree, a table
    // whose MasterID points at itself (root r with children c1, c2).
    static IGSPModel CreateModel()
    {
        // Schema may only change in design mode here; the switch back to runtime comes before the
        // first AddRow.
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        model.Mode = TGSPMode.gmDesign;
        IGSPDatabase db = model.New("Cfg");
        model.Add(db);
        IGSPTable orders = AddTable(db, "Orders");
        // _SeqNo is the order field that Actions_InsertNumbersTheRecordInTheOrderField expects to
        // be renumbered 1, 2, 3.
        AddField(orders, TGSPFieldKind.fkNormalData, "_SeqNo", TGSPDataType.dtLongInt);
        AddField(orders, TGSPFieldKind.fkNormalData, "Done", TGSPDataType.dtBoolean);
        IGSPTable lines = AddTable(db, "Lines", "Orders");
        // OrderName repeats the master's Name, so DataSource_LinksDetailsByAStringKey can join
        // Lines to Orders by text instead of by MasterID.
        AddField(lines, TGSPFieldKind.fkNormalData, "OrderName", TGSPDataType.dtString);
        IGSPTable tree = AddTable(db, "Tree", "Tree");
        // Rows are added only after this switch, once the schema is fixed.
        model.Mode = TGSPMode.gmRuntime;
        IGSPRecord a = AddRow(orders, "A");
        IGSPRecord b = AddRow(orders, "B");
        // Numbers are set after both appends, giving A 1 and B 2.
        a.SetAsInteger("_SeqNo", 1);
        b.SetAsInteger("_SeqNo", 2);
        AddRow(lines, "a1", a).SetAsString("OrderName", "A");
        AddRow(lines, "a2", a).SetAsString("OrderName", "A");
        AddRow(lines, "b1", b).SetAsString("OrderName", "B");
        IGSPRecord r = AddRow(tree, "r");
        AddRow(tree, "c1", r);
        AddRow(tree, "c2", r);
        return model;
    }

    static BRITETIXTable Table(BRITETIXModelProxy model, string name)
    {
        // A new database component is created on each call, but every one of them points at the
        // same proxy, so all tables built from one proxy share the same records.
        BRITETIXDatabase db = new BRITETIXDatabase { Model = model, DatabaseName = "Cfg" };
        return new BRITETIXTable { Database = db, TableName = name };
    }

    /// <summary>
    /// The model proxy is handed back through out so command-log tests can enable logging on it.
    /// The Lines provider uses MasterIndex 0, which nests each line under its order. Active then
    /// builds five rows: A, a1, a2, B, b1.
    /// </summary>
    static GSPDBDataSource MasterDetail(out BRITETIXModelProxy model)
    {
        model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Lines"), MasterIndex = 0 });
        ds.Active();
        return ds;
    }

    static string Current(GSPDBDataSource ds)
    {
        // Reads Name from the record under the data source's cursor.
        return ds.CurrentRecord.GetAsString("Name");
    }

    [Fact]
    public void Table_ActivatesAndRebuildsWithEvents()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        BRITETIXTable table = Table(model, "Orders");
        // Each event appends one letter, so the final string shows both the order and the number
        // of times each event fired.
        string log = "";
        table.AfterActive += (s, e) => log += "A";
        table.AfterRebuild += (s, e) => log += "R";
        table.AfterDeactive += (s, e) => log += "D";
        // Activating fires AfterActive once; table[1] is then the second record, B.
        table.Active();
        Assert.Equal(2, table.RecordCount);
        Assert.Equal("B", table[1].GetAsString("Name"));
        // Renaming the table while it is active reloads it from Lines (3 records) and fires only
        // AfterRebuild, not a second AfterActive.
        table.TableName = "Lines";
        Assert.Equal(3, table.RecordCount);
        table.Deactive();
        Assert.Equal("ARD", log);
    }

    [Fact]
    public void DataSource_CursorWalksMastersWithTheirDetails()
    {
        GSPDBDataSource ds = MasterDetail(out _);
        // Five rows: the two orders, each followed by its own lines.
        Assert.Equal(5, ds.RowNodes.Count);
        ds.First();
        Assert.True(ds.IsFirst);
        Assert.Equal("A", Current(ds));
        ds.Next();
        Assert.Equal("a1", Current(ds));
        // From a1, two steps go through a2 to B, so the cursor walks details before moving to the
        // next master.
        ds.Next();
        ds.Next();
        Assert.Equal("B", Current(ds));
        ds.Next();
        Assert.Equal("b1", Current(ds));
        Assert.True(ds.IsLast);
        ds.Prior();
        Assert.Equal("B", Current(ds));
        ds.Last();
        Assert.Equal("b1", Current(ds));
        // Row 0 is A and row 2 is a2, its line, so they are related. Row 4 is b1, a line of B, so
        // A and b1 are unrelated.
        Assert.Equal(RowRelation.MasterDetail, ds.RowNodes.GetRowRelation(0, 2));
        Assert.Equal(RowRelation.None, ds.RowNodes.GetRowRelation(0, 4));
    }

    [Fact]
    public void DataSource_TreeTableNestsChildrenUnderTheirParent()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        // No ModelProvider is set; the table component alone supplies the rows.
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Tree") });
        ds.Active();
        // r sits at row 0 with level 0. Its children c1 and c2 follow at level 1, and both name
        // row 0 as their parent row.
        Assert.Equal(3, ds.RowNodes.Count);
        Assert.Equal("r", ds.RowNodes[0].RecordIntf.GetAsString("Name"));
        Assert.Equal(1, ds.RowNodes[1].Level);
        Assert.Equal(0, ds.RowNodes[2].ParentRowIndex);
    }

    [Fact]
    public void DataSet_MirrorsTheViewAndFollowsItsChanges()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        BRITETIXTable orders = Table(model, "Orders");
        // The dataset mirrors the Orders table component as a System.Data DataTable.
        BRITETIXDataSet set = new BRITETIXDataSet { ViewProvider = orders };
        set.Active();
        DataTable table = set.Tables[0];
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal("A", table.Rows[0]["Name"]);
        // The record is appended straight to the model table, not through the dataset. Tables[0]
        // is read again afterwards, and it already holds the new third row C.
        AddRow(orders.TableIntf, "C");
        Assert.Equal(3, set.Tables[0].Rows.Count);
        Assert.Equal("C", set.Tables[0].Rows[2]["Name"]);
    }

    /// <summary>
    /// Exposes OnLeave as Commit. The test relies on leaving the box to write its text into the
    /// field.
    /// </summary>
    class TestTextBox : GSPDBTextBox
    {
        public void Commit() { OnLeave(EventArgs.Empty); }
    }

    [Fact]
    public void BoundControls_ShowTheCurrentFieldAndWriteAnEditBack()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.Active();
        using (Form form = new Form())
        {
            // The box is disabled on record B through EnableExpr. The check box is hidden on B
            // through VisibleExpr.
            TestTextBox box = new TestTextBox { DataSource = ds, FieldName = "Name", EnableExpr = "Name <> 'B'" };
            GSPDBCheckBox check = new GSPDBCheckBox { DataSource = ds, FieldName = "Done", VisibleExpr = "Name <> 'B'" };
            form.Controls.Add(box);
            form.Controls.Add(check);
            form.Show();
            ds.First();
            Assert.Equal("A", box.Text);
            Assert.True(box.Enabled);
            box.Text = "Z";
            // Only after the leave does the typed "Z" reach the current record's Name.
            box.Commit();
            Assert.Equal("Z", ds.CurrentRecord.GetAsString("Name"));
            // A change to the check state is written to the Done field at once, with no leave.
            check.CheckState = CheckState.Checked;
            Assert.True(ds.CurrentRecord.FindField("Done").AsBoolean);
            Assert.True(check.Visible);
            ds.Next();
            Assert.Equal("B", box.Text);
            Assert.False(box.Enabled);
            // B's Done was never set, so the check box shows Indeterminate rather than Unchecked.
            Assert.Equal(CheckState.Indeterminate, check.CheckState);
            Assert.False(check.Visible);
            ds.Prior();
            // Back on the first record, the stored true value from the earlier check shows again
            // as Checked.
            Assert.Equal(CheckState.Checked, check.CheckState);
        }
    }

    [Fact]
    public void RadioButtons_WriteTheValueOfTheOneChecked()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.Active();
        using (Form form = new Form())
        {
            // Both buttons are bound to the same field. Each one is checked when Name equals its
            // CheckedFieldValue.
            GSPDBRadioButton a = new GSPDBRadioButton { DataSource = ds, FieldName = "Name", CheckedFieldValue = "A" };
            GSPDBRadioButton b = new GSPDBRadioButton { DataSource = ds, FieldName = "Name", CheckedFieldValue = "B" };
            form.Controls.Add(a);
            form.Controls.Add(b);
            form.Show();
            ds.Last();
            Assert.True(b.Checked);
            ds.First();
            Assert.Equal("A", ds.CurrentRecord.GetAsString("Name"));
            Assert.True(a.Checked);
            // Checking b writes "B" into the current record, which was A. The field no longer
            // matches a's value, so a clears.
            b.Checked = true;
            Assert.Equal("B", ds.CurrentRecord.GetAsString("Name"));
            Assert.False(a.Checked);
        }
    }

    [Fact]
    public void TextBox_EnableFollowsAVariableOfAnotherDataSource()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource orders = new GSPDBDataSource { Name = "OrdersOfTextBoxTest" };
        orders.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        orders.Active();
        // Registration makes the data source reachable by its Name from expressions in other
        // controls. The manager is shared by all tests, so the name is kept unique to this test.
        BRITETIXComponentManager.Instance.Register(orders);
        GSPDBDataSource lines = new GSPDBDataSource();
        lines.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Lines") });
        lines.Active();
        using (Form form = new Form())
        {
            // The box is bound to lines, but its enable state follows the cursor of the registered
            // orders source through the @Name.Field reference.
            GSPDBTextBox box = new GSPDBTextBox { DataSource = lines, FieldName = "Name", EnableExpr = "@OrdersOfTextBoxTest.Name = 'A'" };
            form.Controls.Add(box);
            form.Show();
            orders.First();
            Assert.True(box.Enabled);
            // Moving orders to B makes the expression false, with no change on lines.
            orders.Next();
            Assert.False(box.Enabled);
        }
    }

    [Fact]
    public void Actions_NavigateFromButtons()
    {
        GSPDBDataSource ds = MasterDetail(out _);
        using (Form form = new Form())
        {
            ActionList actions = new ActionList();
            BRITETIXNextAction next = new BRITETIXNextAction { DataSource = ds };
            BRITETIXLastAction last = new BRITETIXLastAction { DataSource = ds };
            actions.Actions.Add(next);
            actions.Actions.Add(last);
            Button nextButton = new Button();
            Button lastButton = new Button();
            form.Controls.Add(nextButton);
            form.Controls.Add(lastButton);
            // SetAction ties each button to its action; the button's text then comes from the
            // action, as the next assert shows.
            actions.SetAction(nextButton, next);
            actions.SetAction(lastButton, last);
            form.Show();
            ds.First();
            Assert.Equal("下一行", nextButton.Text);
            // From A, Next lands on a1, the first line under A. Last then goes to b1, the final
            // row.
            nextButton.PerformClick();
            Assert.Equal("a1", Current(ds));
            lastButton.PerformClick();
            Assert.Equal("b1", Current(ds));
        }
    }

    [Fact]
    public void Actions_InsertDeleteUndoAndRedoThroughTheCommandLog()
    {
        BRITETIXModelProxy model;
        GSPDBDataSource ds = MasterDetail(out model);
        // Logging is switched on in the model before the log activates against it, so that later
        // edits are recorded.
        model.AllowLogCommand = true;
        GSPDBStreamCommandLog log = new GSPDBStreamCommandLog { TargetModel = model };
        log.Active();
        // The cast succeeds because the provider Table put in at index 0 is a BRITETIXTable.
        BRITETIXTableProvider orders = (BRITETIXTableProvider)ds.ViewProviders[0].ViewProvider;
        BRITETIXInsertAction append = new BRITETIXInsertAction { DataSource = ds, ViewProvider = orders, Kind = BRITETIXInsertKind.gikAppend };
        BRITETIXDeleteAction delete = new BRITETIXDeleteAction { DataSource = ds };
        BRITETIXUndoAction undo = new BRITETIXUndoAction { CommandLogger = log };
        // gikAppend adds a third order with no lines, so the row count goes from 5 to 6.
        append.Execute();
        Assert.True(append.Successed);
        Assert.Equal(3, orders.RecordCount);
        Assert.Equal(6, ds.RowNodes.Count);
        ds.First();
        ds.Next();
        Assert.Equal("a1", Current(ds));
        // Deleting a1 at row 1 shifts a2 up into row 1.
        delete.Execute();
        Assert.Equal(5, ds.RowNodes.Count);
        Assert.Equal("a2", ds.RowNodes[1].RecordIntf.GetAsString("Name"));
        // Undo restores a1 at row 1 from the log. Redo then deletes it again, leaving a2 at row 1
        // once more.
        undo.Execute();
        Assert.Equal(6, ds.RowNodes.Count);
        Assert.Equal("a1", ds.RowNodes[1].RecordIntf.GetAsString("Name"));
        new BRITETIXRedoAction { CommandLogger = log }.Execute();
        Assert.Equal("a2", ds.RowNodes[1].RecordIntf.GetAsString("Name"));
    }

    static string Rows(GSPDBDataSource ds)
    {
        // Builds tokens of level followed by name, for example "0r 1c1". The trailing space is
        // trimmed, and an empty source gives "".
        string names = "";
        for (int i = 0; i < ds.RowNodes.Count; i++)
            names += ds.RowNodes[i].Level + ds.RowNodes[i].RecordIntf.GetAsString("Name") + " ";
        return names.Trim();
    }

    // Tree in record order r, c1, c2, then g2 (under c2), g1 (under c1) and z (under r); the grid shows r c1 g1 c2 g2 z.
    static GSPDBDataSource TreeWithGrandchildren()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        BRITETIXTable tree = Table(model, "Tree");
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = tree });
        ds.Active();
        // Parents are picked by row index right after Active, when the rows are 0 r, 1 c1, 2 c2.
        // The rows are added straight to the model table, and the grid shows them.
        AddRow(tree.TableIntf, "g2", ds.RowNodes[2].RecordIntf);
        AddRow(tree.TableIntf, "g1", ds.RowNodes[1].RecordIntf);
        AddRow(tree.TableIntf, "z", ds.RowNodes[0].RecordIntf);
        ds.First();
        return ds;
    }

    [Fact]
    public void Actions_DeletingATreeRowHandsItsChildrenToThePreviousSiblingAfterItsOwn()
    {
        GSPDBDataSource ds = TreeWithGrandchildren();
        // From r, three Next steps go through c1 and g1 and reach c2.
        Assert.Equal("0r 1c1 2g1 1c2 2g2 1z", Rows(ds));
        ds.Next();
        ds.Next();
        ds.Next();
        // With IsTree false only c2 itself is deleted. Its child g2 moves to c1, the previous
        // sibling, and is placed after c1's own child g1.
        new BRITETIXDeleteAction { DataSource = ds, IsTree = false }.Execute();
        Assert.Equal("0r 1c1 2g1 2g2 1z", Rows(ds));
        // Also when the sibling's last child is the last record of the table: w (under z) is added before y (under c2).
        ds = TreeWithGrandchildren();
        IGSPTable tree = ds.RowNodes[0].RecordIntf.Table;
        // Row 5 is z and row 3 is c2. The grid becomes r c1 g1 c2 g2 y z w, so Last then Prior
        // puts the cursor on z.
        AddRow(tree, "w", ds.RowNodes[5].RecordIntf);
        AddRow(tree, "y", ds.RowNodes[3].RecordIntf);
        ds.Last();
        ds.Prior();
        // Deleting z hands w to c2, the previous sibling, after c2's children g2 and y. w is still
        // the table's last record.
        new BRITETIXDeleteAction { DataSource = ds, IsTree = false }.Execute();
        Assert.Equal("0r 1c1 2g1 1c2 2g2 2y 2w", Rows(ds));
    }

    [Fact]
    public void Actions_DeletingAFirstTreeRowHandsItsChildrenToItsParentInItsPlace()
    {
        GSPDBDataSource ds = TreeWithGrandchildren();
        // c1 is r's first child and has no previous sibling. Its child g1 goes up to r at level 1,
        // in c1's old place before c2.
        ds.Next();
        new BRITETIXDeleteAction { DataSource = ds, IsTree = false }.Execute();
        Assert.Equal("0r 1g1 1c2 2g2 1z", Rows(ds));
    }

    [Fact]
    public void Actions_DeletingAnOrderInListModeHandsItsLinesToThePreviousOrder()
    {
        GSPDBDataSource ds = MasterDetail(out _);
        // Last is b1 and Prior is B. Deleting B moves b1 under A, after a1 and a2.
        ds.Last();
        ds.Prior();
        new BRITETIXDeleteAction { DataSource = ds, IsTree = false }.Execute();
        Assert.Equal("0A 1a1 1a2 1b1", Rows(ds));
    }

    // c1 and its child g1 deleted in one batch: g1 goes with c1 and is not handed on to r first.
    [Fact]
    public void Actions_ABatchDeleteLeavesTheKeysOfRowsDeletedWithIt()
    {
        GSPDBDataSource ds = TreeWithGrandchildren();
        // c1's key is taken before the delete, so the handler can tell whether a record being
        // deleted still points at c1.
        int c1 = ds.RowNodes[1].RecordIntf.ID;
        string seen = "";
        // The operator works on the data source's inner DataSource, not on the GSPDBDataSource
        // itself.
        var delete = new Braletor.BRITETIX.WinForm.Actions.Operators.DeleteOperator { DataSource = ds.DataSource };
        delete.BeforeDelete += (s, e) => seen += e.Record.GetAsString("Name") + (e.Record.GetAsInteger("MasterID") == c1 ? "<c1 " : " ");
        // Rows 1 and 2 are c1 and g1. The handler sees g1 with MasterID still equal to c1's key,
        // so it was not moved to r first.
        delete.Delete(new[] { 1, 2 }, false, true);
        Assert.Equal("c1 g1<c1", seen.Trim());
        Assert.Equal("0r 1c2 2g2 1z", Rows(ds));
    }

    [Fact]
    public void CommandLog_AReplacedLogNoLongerRecords()
    {
        BRITETIXModelProxy model;
        GSPDBDataSource ds = MasterDetail(out model);
        model.AllowLogCommand = true;
        GSPDBStreamCommandLog old = new GSPDBStreamCommandLog { TargetModel = model };
        old.Active();
        // Activating a second log on the same model takes recording over from the first.
        GSPDBStreamCommandLog log = new GSPDBStreamCommandLog { TargetModel = model };
        log.Active();
        ds.Last();
        // Only the newer log can undo the delete; the old one recorded nothing.
        new BRITETIXDeleteAction { DataSource = ds }.Execute();
        Assert.True(log.CanUndo);
        Assert.False(old.CanUndo);
    }

    [Fact]
    public void Actions_InsertNumbersTheRecordInTheOrderField()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        BRITETIXTable orders = Table(model, "Orders");
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = orders });
        ds.Active();
        ds.Last();
        // With the cursor on B, the default insert kind adds a record before B, since B ends up at
        // index 2. The order field is then renumbered: A 1, the new record 2, B 3.
        new BRITETIXInsertAction { DataSource = ds, ViewProvider = orders }.Execute();
        Assert.Equal("B", orders[2].GetAsString("Name"));
        Assert.Equal(new[] { 1, 2, 3 }, new[] { orders[0].GetAsInteger("_SeqNo"), orders[1].GetAsInteger("_SeqNo"), orders[2].GetAsInteger("_SeqNo") });
    }

    [Fact]
    public void TreeView_ShowsDisplayExpressionsAndFollowsTheCursor()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Tree") });
        ds.Active();
        using (Form form = new Form())
        {
            TestTreeView tree = new TestTreeView();
            // Each node's text is computed from the expression, so r shows as "r!".
            tree.DisplayExprList.Add(new BRITETIXTreeViewDisplayExprItem { DisplayExpr = "Name + '!'" });
            form.Controls.Add(tree);
            form.Show();
            // The data source is set after the form is shown, and the tree then builds its nodes
            // on Active.
            tree.DataSource = ds;
            tree.Active();
            // One top node r holds c1 and c2, and c2 is its second child.
            Assert.Equal(1, tree.Nodes.Count);
            Assert.Equal("r!", tree.Nodes[0].Text);
            Assert.Equal("c2!", tree.Nodes[0].Nodes[1].Text);
            // Moving the data source cursor to c2 selects c2's node in the tree.
            ds.Last();
            Assert.Equal("c2!", tree.SelectedNode.Text);
            // The query message is answered directly by the control's WndProc; 1 is the reply the
            // test expects.
            Assert.Equal(1, tree.Query(CM.QUERY_FIRST).ToInt32());
            ((IGSPComponentStateSetter)tree).SetState("Readonly", false);
            Assert.True(tree.LabelEdit);
            // A field change made on the record alone updates the matching node's text, with no
            // new Active.
            ds.RowNodes[1].RecordIntf.SetAsString("Name", "x");
            Assert.Equal("x!", tree.Nodes[0].Nodes[0].Text);
        }
    }

    class TestTreeView : GSPDBTreeView
    {
        /// <summary>
        /// Builds a message for the control's Handle, which creates the handle if needed, and runs
        /// it through WndProc to read back m.Result.
        /// </summary>
        public IntPtr Query(CM query)
        {
            Message m = Message.Create(Handle, (int)query, IntPtr.Zero, IntPtr.Zero);
            WndProc(ref m);
            return m.Result;
        }

        public void EditLabel(TreeNode node, string label)
        {
            // Stands in for a user's label edit: the before handler runs first, and the after
            // handler, which writes the label into the record, runs only if the edit was not
            // cancelled.
            NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, label);
            OnBeforeLabelEdit(e);
            if (!e.CancelEdit)
                OnAfterLabelEdit(e);
        }
    }

    // Under a root node, which shows no record, a top row's label edit writes its own field.
    [Fact]
    public void TreeView_LabelEditUnderARootNodeWritesTheRowsField()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Tree") });
        ds.Active();
        using (Form form = new Form())
        {
            // The root node shows no record, so the first data row r is its first child,
            // Nodes[0].Nodes[0].
            TestTreeView tree = new TestTreeView { HasRootNode = true, DataSource = ds };
            tree.DisplayExprList.Add(new BRITETIXTreeViewDisplayExprItem { DisplayExpr = "Name" });
            form.Controls.Add(tree);
            form.Show();
            tree.Active();
            // The edit on r's node writes "q" into row 0, which is r.
            tree.EditLabel(tree.Nodes[0].Nodes[0], "q");
            Assert.Equal("q", ds.RowNodes[0].RecordIntf.GetAsString("Name"));
        }
    }

    /// <summary>
    /// A serialized temporary table named Temp with an ID and a Name field and two records, A and
    /// B. BRITETIXTempTable reads it when PersistentStyle is psFromDFM.
    /// </summary>
    const string TempTableXml =
        "<BRITETIXTempTable DataFormatVersion=\"2.3.11\" xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\">" +
        "<o:TableSchema>" +
        "<a:Name>Temp</a:Name><c:FieldSchemas>" +
        "<o:FieldSchema FieldKind=\"0\"><a:FieldName>ID</a:FieldName><a:DataType>2</a:DataType></o:FieldSchema>" +
        "<o:FieldSchema FieldKind=\"2\"><a:FieldName>Name</a:FieldName></o:FieldSchema>" +
        "</c:FieldSchemas></o:TableSchema><o:TableData><c:Records Format=\"0\">" +
        "<o:Record><ID>0</ID><Name>A</Name></o:Record><o:Record><ID>1</ID><Name>B</Name></o:Record>" +
        "</c:Records></o:TableData></BRITETIXTempTable>";

    [Fact]
    public void Model_LoadsAFileAndProxyAndTempTableExposeTables()
    {
        // A fresh file name under the temp folder keeps parallel runs from sharing a file; the
        // finally block deletes it even if an assert fails.
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        try
        {
            BRITETIXModelHelper.SaveModelToXMLFile(CreateModel(), file, false, false);
            // The model component loads from the path in PersistentValue. Activating the Lines
            // table below activates the model as well, as Actived then shows.
            BRITETIXModel model = new BRITETIXModel { PersistentValue = file };
            BRITETIXTable lines = new BRITETIXTable { Database = new BRITETIXDatabase { Model = model, DatabaseName = "Cfg" }, TableName = "Lines" };
            lines.Active();
            Assert.True(model.Actived);
            Assert.Equal(3, lines.RecordCount);
            // A proxy wrapped round a table interface is active as soon as it is created, with no
            // Active call.
            BRITETIXTableProxy proxy = new BRITETIXTableProxy { TableIntf = model.ModelIntf.GetDatabases(0).TableByName("Tree") };
            Assert.True(proxy.Actived);
            // Locate returns the first record whose Name matches, here c1.
            Assert.Equal("c1", proxy.Locate("Name", "c1").GetAsString("Name"));
            BRITETIXTempTable temp = new BRITETIXTempTable { PersistentStyle = PersistentStyle.psFromDFM, PersistentValue = TempTableXml };
            temp.Active();
            Assert.Equal(2, temp.RecordCount);
            Assert.Equal("B", temp[1].GetAsString("Name"));
        }
        finally
        {
            System.IO.File.Delete(file);
        }
    }

    [Fact]
    public void Actions_MoveAndIndentTreeRows()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Tree") });
        ds.Active();
        // Last is c2. Moving it up in tree mode swaps it with c1, so c2 becomes row 1.
        ds.Last();
        new BRITETIXMoveUpAction { DataSource = ds, IsTree = true }.Execute();
        Assert.Equal("c2", ds.RowNodes[1].RecordIntf.GetAsString("Name"));
        // Last is now c1 at row 2. LevelDown makes it a child of c2, at level 2 under row 1, and
        // LevelUp brings it back to level 1.
        ds.Last();
        new BRITETIXLevelDownAction { DataSource = ds, IsTree = true }.Execute();
        Assert.Equal(2, ds.RowNodes[2].Level);
        Assert.Equal(1, ds.RowNodes[2].ParentRowIndex);
        new BRITETIXLevelUpAction { DataSource = ds, IsTree = true }.Execute();
        Assert.Equal(1, ds.RowNodes[2].Level);
    }

    [Fact]
    public void DataSource_LinksDetailsByAStringKey()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        // IsDefault false replaces the MasterID link with the fields named here: a line belongs to
        // the order whose Name equals the line's OrderName.
        ds.ViewProviders.Add(new BRITETIXViewProviderItem
        {
            ViewProvider = Table(model, "Lines"), MasterIndex = 0, IsDefault = false,
            ForeignKeyFieldName = "OrderName", MasterPrimaryKeyFieldName = "Name", PrimaryKeyFieldName = "ID"
        });
        ds.Active();
        // The rows are the same five as with the key link, with b1 last under B.
        Assert.Equal(5, ds.RowNodes.Count);
        Assert.Equal("b1", ds.RowNodes[4].RecordIntf.GetAsString("Name"));
    }

    [Fact]
    public void Actions_MoveRowsOfAListTable()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource();
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.Active();
        // Moving B up gives B A. First then goes to B, and moving it down without its children
        // restores A B.
        ds.Last();
        new BRITETIXMoveUpAction { DataSource = ds, IsTree = false }.Execute();
        Assert.Equal("0B 0A", Rows(ds));
        ds.First();
        new BRITETIXMoveDownAction { DataSource = ds, IsTree = false, IncludeChild = false }.Execute();
        Assert.Equal("0A 0B", Rows(ds));
    }

    // A moved down past its first line a1: with no order before A, a listener of the foreign-key query gives a1 to B.
    [Fact]
    public void Actions_MovingAMasterDownPastItsLineKeepsTheMasterAListenerGives()
    {
        GSPDBDataSource ds = MasterDetail(out _);
        var move = new Braletor.BRITETIX.WinForm.Actions.Operators.MoveDownOperator { DataSource = ds.DataSource };
        // B's key is read before the move. The handler gives a1 that key and sets IsDone to end
        // the query.
        int b = ds.RowNodes[3].RecordIntf.ID;
        move.QueryForeignKeyVal += (s, e) => { e.Record.SetAsInteger("MasterID", b); e.IsDone = true; };
        // A moves below its first line a1, which leaves a1 with no order above it. The listener
        // makes a1 a line of B, so the rows become A a2 B a1 b1.
        move.MoveDown(0, false, false, "");
        Assert.Equal("0A 1a2 0B 1a1 1b1", Rows(ds));
    }

    /// <summary>
    /// A clipboard rule that copies Orders records of database Cfg with only the Name field. Other
    /// tests derive variants from it with string replacements.
    /// </summary>
    const string OrdersRule =
        "<BRITETIXClipbrdRule xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\">" +
        "<c:ClipbrdTables><o:ClipbrdTable>" +
        "<a:DatabaseName>Cfg</a:DatabaseName><a:TableName>Orders</a:TableName>" +
        "<c:Fields><o:Field><a:FieldName>Name</a:FieldName></o:Field></c:Fields>" +
        "</o:ClipbrdTable></c:ClipbrdTables></BRITETIXClipbrdRule>";

    [Fact]
    public void ClipboardExecuter_PastesFromAStreamWithoutTheClipboard()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        IGSPTable orders = model.ModelIntf.GetDatabases(0).TableByName("Orders");
        BRITETIXClipbrdRule rule = new BRITETIXClipbrdRule();
        IXMLDocument doc = XMLUtils.Create(false);
        doc.XML = OrdersRule;
        // This loads from the document element, while LoadRule passes the whole document.
        rule.LoadFromXML(doc.DocumentElement);
        TGSPClipbrdExecuter executer = new TGSPClipbrdExecuter();
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
        {
            // Record 1 (B) is copied into the stream. The stream is rewound so the paste reads it
            // from the start.
            executer.DoCopy(0, orders.GetRecords(1), rule, stream);
            stream.Position = 0;
            // Clearing the clipboard shows that the paste reads only from the stream.
            Clipboard.Clear();
            executer.DoPaste(0, orders, -1, stream);
        }
        // The pasted copy of B ends up as a third record at index 2.
        Assert.Equal(3, orders.RecordCount);
        Assert.Equal("B", orders.GetRecords(2).GetAsString("Name"));
    }

    static BRITETIXClipbrdRule LoadRule(string xml)
    {
        // Parses the XML text and loads the rule from the whole document, not from its root
        // element.
        BRITETIXClipbrdRule rule = new BRITETIXClipbrdRule();
        IXMLDocument doc = XMLUtils.Create(false);
        doc.XML = xml;
        rule.LoadFromXML(doc);
        return rule;
    }

    [Fact]
    public void ClipboardExecuter_ABeforePasteHandlerVetoesThePaste()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        IGSPTable orders = model.ModelIntf.GetDatabases(0).TableByName("Orders");
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule);
        TGSPClipbrdExecuter executer = new TGSPClipbrdExecuter();
        // The handler refuses every paste, so the table keeps its two records.
        executer.OnBeforePasteFromClipbrd += (s, e) => e.CanPaste = false;
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
        {
            executer.DoCopy(0, orders.GetRecords(1), rule, stream);
            stream.Position = 0;
            executer.DoPaste(0, orders, -1, stream);
        }
        Assert.Equal(2, orders.RecordCount);
    }

    [Fact]
    public void ClipboardExecuter_AQueryHandlerNamesTheClipboardFormat()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        IGSPTable orders = model.ModelIntf.GetDatabases(0).TableByName("Orders");
        TGSPClipbrdExecuter executer = new TGSPClipbrdExecuter();
        // The handler gives the clipboard format name, unique to this test. DoCopy with no stream
        // writes under it, and CanPaste and DoPaste with no stream read it back.
        executer.OnQueryClipbrdFmtStr += (s, e) => e.FmtStr = "OrdersOfQueryTest";
        Clipboard.Clear();
        executer.DoCopy(0, orders.GetRecords(1), LoadRule(OrdersRule));
        Assert.True(Clipboard.ContainsData("OrdersOfQueryTest"));
        Assert.True(executer.CanPaste(0, orders));
        executer.DoPaste(0, orders, -1);
        Assert.Equal("B", orders.GetRecords(2).GetAsString("Name"));
    }

    [Fact]
    public void ClipboardExecuter_CopiesUnderTheClipboardNameSetOnTheRule()
    {
        IGSPTable orders = CreateModel().GetDatabases(0).TableByName("Orders");
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule);
        // A ClipbrdName on the rule is used as the clipboard format name for the copy.
        rule.ClipbrdName = "OrdersOfNameTest";
        Clipboard.Clear();
        new TGSPClipbrdExecuter().DoCopy(0, orders.GetRecords(1), rule);
        Assert.True(Clipboard.ContainsData("OrdersOfNameTest"));
    }

    // Orders gets a nested table field Items. A rule on Orders listing "*" or "Items" gives the
    // transfer rule a source and a target table for it, named like the nested table schema, and a
    // table rule with one record rule of its own.
    [Fact]
    public void ClipboardRule_NamesTheTransferTablesOfANestedTable()
    {
        IGSPModel model = CreateModel();
        model.Mode = TGSPMode.gmDesign;
        IGSPTable orders = model.GetDatabases(0).TableByName("Orders");
        // The nested table needs its own primary-key field ID, which is added while still in
        // design mode.
        IGSPNestedTableFieldSchema items = (IGSPNestedTableFieldSchema)AddField(orders, TGSPFieldKind.fkNestedTable, "Items", TGSPDataType.dtTable);
        items.NestedTableSchema.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey).FieldName = "ID";
        model.Mode = TGSPMode.gmRuntime;
        // Listing "*" takes in every field of Orders, the nested Items among them. Index 0 holds
        // Orders itself and index 1 the nested table.
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule.Replace(">Name<", ">*<"));
        rule.RefModel = model;
        Braletor.BRITETIX.WinForm.Actions.Transfer.Rule.BRITETIXDataTransferRule transfer = rule.BuildDataTransferRule();
        Assert.Equal("Cfg.Orders.Items", transfer.SourceTables[1].FullName);
        Assert.Equal("Cfg.Orders.Items", transfer.TargetTables[1].FullName);
        Assert.Equal(1, transfer.TableRules[0].RecordRules.Count);
        Assert.Equal(1, transfer.TableRules[1].RecordRules.Count);
        // Naming Items alone still yields the nested table at index 1, with its own record rule.
        rule = LoadRule(OrdersRule.Replace(">Name<", ">Items<"));
        rule.RefModel = model;
        transfer = rule.BuildDataTransferRule();
        Assert.Equal("Cfg.Orders.Items", transfer.SourceTables[1].FullName);
        Assert.Equal(1, transfer.TableRules[1].RecordRules.Count);
    }

    // A calculated field listed in a rule on Orders gets no field rule; the listed Name does.
    [Fact]
    public void ClipboardRule_GivesACalculatedFieldNoFieldRule()
    {
        IGSPModel model = CreateModel();
        model.Mode = TGSPMode.gmDesign;
        ((IGSPCalcFieldSchema)AddField(model.GetDatabases(0).TableByName("Orders"), TGSPFieldKind.fkCalc, "Total", TGSPDataType.dtLongInt)).CalcExpr = "_SeqNo * 2";
        model.Mode = TGSPMode.gmRuntime;
        // The replacement lists Total ahead of Name, yet only Name gets a field rule.
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule.Replace("<o:Field>", "<o:Field><a:FieldName>Total</a:FieldName></o:Field><o:Field>"));
        rule.RefModel = model;
        Braletor.BRITETIX.WinForm.Actions.Transfer.Rule.BRITETIXFieldRules fieldRules = rule.BuildDataTransferRule().TableRules[0].RecordRules[0].FieldRules;
        Assert.Equal(1, fieldRules.Count);
        Assert.Equal("Name", fieldRules[0].TargetFieldName);
    }

    // A field listed as "&MasterID" goes into the copied sub-model as MasterID.
    [Fact]
    public void ClipboardRule_PutsAFieldListedWithAnAmpersandIntoTheSubModel()
    {
        // &amp; decodes to "&", so the rule on Lines lists "&MasterID".
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule.Replace(">Orders<", ">Lines<").Replace(">Name<", ">&amp;MasterID<"));
        rule.RefModel = CreateModel();
        Assert.Equal("MasterID", rule.BuildSubModelInfo().TableInfos[0].FieldInfos[0].FieldName);
    }

    // A rule on Lines whose table has no schema yet takes in its master table Orders ahead of it.
    [Fact]
    public void ClipboardRule_BuildsTheMasterTablesOfItsTable()
    {
        BRITETIXClipbrdRule rule = LoadRule(OrdersRule.Replace(">Orders<", ">Lines<"));
        rule.RefModel = CreateModel();
        // Orders is put ahead of Lines, because MasterID in Lines points at Orders.
        rule.BuildMasterTables();
        Assert.Equal("Orders", rule.Tables[0].TableName);
        Assert.Equal("Lines", rule.Tables[1].TableName);
    }

    [Fact]
    public void Actions_CopyAndPasteARecordByAClipboardRule()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.Active();
        // With psFromDFM the copy action takes its rule from the XML in PersistentValue.
        BRITETIXCopyAction copy = new BRITETIXCopyAction { DataSource = ds, PersistentStyle = PersistentStyle.psFromDFM };
        copy.PersistentValue = OrdersRule;
        ds.Last();
        copy.Execute();
        // The paste action has no rule of its own. The copy of B it adds becomes the third row.
        new BRITETIXPasteAction { DataSource = ds }.Execute();
        Assert.Equal(3, ds.RowNodes.Count);
        Assert.Equal("B", ds.RowNodes[2].RecordIntf.GetAsString("Name"));
    }

    [Fact]
    public void Actions_CutAnsweredNoLeavesTheRecordAndTheClipboard()
    {
        BRITETIXModelProxy model = new BRITETIXModelProxy { ModelIntf = CreateModel() };
        GSPDBDataSource ds = new GSPDBDataSource { ModelProvider = model };
        ds.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = Table(model, "Orders") });
        ds.Active();
        // ConfirmMsg makes Execute ask for confirmation in a MsgBox before the cut.
        BRITETIXCutAction cut = new BRITETIXCutAction { DataSource = ds, PersistentStyle = PersistentStyle.psFromDFM, ConfirmMsg = "Cut?" };
        cut.PersistentValue = OrdersRule;
        ds.Last();
        // Known text is put on the clipboard first, so the test can show that the cut did not
        // replace it.
        Clipboard.SetText("kept");
        // The timer ticks on the UI thread while the modal box runs its message loop. Setting
        // DialogResult to No closes the box, and Execute then returns.
        using (Timer no = new Timer { Interval = 100 })
        {
            no.Tick += (s, e) =>
            {
                // OpenForms is copied before the loop because closing a form changes that
                // collection.
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                    if (form is MsgBox)
                        form.DialogResult = DialogResult.No;
            };
            no.Start();
            cut.Execute();
        }
        // Answering No leaves both records and the clipboard text untouched.
        Assert.Equal(2, ds.RowNodes.Count);
        Assert.Equal("kept", Clipboard.GetText());
    }
}
