/*
 * Drives the shared engine the way the add-in does and checks what comes back. Most tests build a
 * model through NewModel, change its schema in design mode, switch it to runtime so it compiles,
 * edit records through the typed setters, and then assert values, events, fetched commands,
 * command logs, SQL results or replays of apply-update. Each test works only on objects it creates
 * itself, but every model comes from the one engine instance. A common order is schema edits, then
 * the switch to runtime, then a FetchCommand that clears the pending command before the edits a
 * test inspects.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Xunit;

// Structure, mode switching, undo/redo and events of the model engine, through
// BRITETIXEngine.Instance() as the add-in gets it.
public class EngineCommandTests
{
    /// <summary>
    /// Builds a table that is not yet in db.Tables, so the caller must still add it. The field
    /// order is fixed: 0 ID, 1 Qty, 2 Name, then calc fields. Tests rely on FieldSchemas[1] being
    /// Qty and FieldSchemas[3] being the first calc field. calc is read as name/expression pairs,
    /// and a trailing odd element is ignored; for example, three strings give one calc field.
    /// </summary>
    static TGSPTable NewTable(TGSPDatabase db, string name, params string[] calc)
    {
        TGSPTable t = db.Tables.New(TGSPTableKind.tkNormalTable);
        t.TableSchema.Name = name;
        IGSPFieldSchema id = t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey);
        id.FieldName = "ID";
        IGSPFieldSchema qty = t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
        qty.FieldName = "Qty";
        qty.DataType = TGSPDataType.dtLongInt;
        IGSPFieldSchema text = t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
        text.FieldName = "Name";
        for (int i = 0; i + 1 < calc.Length; i += 2)
        {
            // Add returns the base field-schema interface, and CalcExpr exists only on the calc
            // interface, so the cast is needed.
            IGSPCalcFieldSchema c = (IGSPCalcFieldSchema)t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkCalc);
            c.FieldName = calc[i];
            c.CalcExpr = calc[i + 1];
        }
        return t;
    }

    // A runtime model with database DB and table T (ID, Qty, Name, Total = Qty * 2).
    static TGSPModel NewModel(out TGSPDatabase db, out TGSPTable t, bool runtime = true)
    {
        // With runtime false the model stays in design, so a caller can still change the schema
        // before the switch that compiles it.
        TGSPModel m = (TGSPModel)BRITETIXEngine.Instance().CreateModel(true, null);
        m.Mode = TGSPMode.gmDesign;
        db = m.New("DB");
        m.Add(db);
        t = NewTable(db, "T", "Total", "Qty * 2");
        db.Tables.Add(t);
        if (runtime)
            m.Mode = TGSPMode.gmRuntime;
        // Takes whatever command the setup left pending, so a test's own HasCommand and
        // FetchCommand checks see only its own edits.
        m.FetchCommand();
        return m;
    }

    /// <summary>
    /// The record is appended before its fields are set, so the writes are edits of a record
    /// already in the table. In the events test, the insert veto therefore sees only the append.
    /// </summary>
    static TGSPRecord AddRecord(TGSPTable t, int qty, string name)
    {
        TGSPRecord r = t.NewRecord();
        t.Append(r);
        r.SetAsInteger("Qty", qty);
        r.SetAsString("Name", name);
        return r;
    }

    [Fact]
    public void ModeSwitchCompilesAndCalcFieldsFollowTheirSources()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        Assert.Equal(TGSPMode.gmRuntime, t.Mode);
        TGSPRecord r = AddRecord(t, 3, "a");
        // Total is Qty * 2: Qty 3 gives 6, and after the write below, 5 gives 10.
        Assert.Equal(6, r.GetAsFloat("Total"));
        r.SetAsInteger("Qty", 5);
        Assert.Equal(10, r.GetAsFloat("Total"));

        // Back to design and to runtime again: the records survive and the graph is rebuilt.
        m.Mode = TGSPMode.gmDesign;
        m.Mode = TGSPMode.gmRuntime;
        // Looks the table up again by name after the round trip. Qty 7 gives Total 14 only if the
        // rebuilt graph links Total to Qty again.
        TGSPRecord again = db.TableByName("T")[0];
        again.SetAsInteger("Qty", 7);
        Assert.Equal(14, again.GetAsFloat("Total"));
    }

    [Fact]
    public void ATempTableWithoutAModelReadsTheVariablesOfItsOwnContext()
    {
        TGSPTable t = (TGSPTable)BRITETIXEngine.Instance().CreateTempTable("Temp");
        t.Mode = TGSPMode.gmDesign;
        t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey).FieldName = "ID";
        t.Mode = TGSPMode.gmRuntime;
        // Registers N = 5 in the table's context model, so "@N * 2" evaluates to 10 with no model
        // around the table.
        t.ContextModel.RegisterVar("N", Braletor.GEP.Core.TGEPDataType.dtInteger).Value.AsInteger = 5;
        Assert.Equal(10, t.EvalExpr("@N * 2").AsFloat);
    }

    [Fact]
    public void RuntimeTablesAreAddedMovedAndRemovedWithEventsAndAVeto()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        List<string> log = new List<string>();
        // The handlers log "+name" on insert and "-name" on delete, so the log records both the
        // order of events and which table each concerns.
        db.TableEventContainer.AfterInsertEventList.Attach(tb => log.Add("+" + tb.Name));
        db.TableEventContainer.AfterDeleteEventList.Attach(tb => log.Add("-" + tb.Name));

        TGSPTable u = NewTable(db, "U");
        db.Tables.Add(u);
        Assert.Equal(TGSPMode.gmRuntime, u.Mode);
        // The lowercase "u" still finds U, so table lookup by name is expected to ignore case.
        Assert.Same(u, db.TableByName("u"));
        // U was appended after T at index 1, and moving it to index 0 puts it first.
        db.Tables.Move(1, 0);
        Assert.Equal(0, db.Tables.IndexOf("U"));
        db.Tables.Remove("U");
        Assert.Null(db.FindTable("U"));
        Assert.Equal(new[] { "+U", "-U" }, log);
        // FindTable returned null for the removed table, while TableByName throws, here with code
        // 4016.
        BRITETIXException e = Assert.ThrowsAny<BRITETIXException>(() => db.TableByName("U"));
        Assert.Equal(4016, e.ErrorCode);

        // A before-insert handler that refuses keeps the table out.
        db.TableEventContainer.BeforeInsertEventList.Attach((int i, IGSPTable tb, ref bool ok) => ok = false);
        db.Tables.Add(NewTable(db, "V"));
        Assert.Null(db.FindTable("V"));
    }

    [Fact]
    public void ADuplicateDatabaseNameIsRefusedAndTheOthersStayFindable()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        m.Add(m.New("DB2"));
        // DB2 has a distinct name and is accepted, but a second "DB" throws 2002. The first DB
        // must still be found afterwards.
        BRITETIXException e = Assert.ThrowsAny<BRITETIXException>(() => m.Add(m.New("DB")));
        Assert.Equal(2002, e.ErrorCode);
        Assert.Same(db, m.FindDatabase("DB"));
    }

    [Fact]
    public void AnIndexedFilterWithTheConstantOnTheLeftFindsTheRightRows()
    {
        // The model stays in design so the index flag on Qty (field 1) is set before the compile
        // that builds the index.
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        t.TableSchema.FieldSchemas[1].IsIndexField = true;
        m.Mode = TGSPMode.gmRuntime;
        for (int i = 1; i <= 5; i++)
            AddRecord(t, i, "r");
        // Qty runs from 1 to 5. "2 < Qty" matches 3, 4 and 5, which is 3 rows, and "4 >= Qty"
        // matches 1 to 4, which is 4 rows. Both only hold if the constant on the left is read
        // mirrored.
        Assert.Equal(3, t.CreateRecordList("2 < Qty").Count);
        Assert.Equal(4, t.CreateRecordList("4 >= Qty").Count);
    }

    [Fact]
    public void RenamingAForeignKeyRewritesTheExpressionsThatGoThroughIt()
    {
        TGSPModel m = (TGSPModel)BRITETIXEngine.Instance().CreateModel(true, null);
        m.Mode = TGSPMode.gmDesign;
        TGSPDatabase db = m.New("DB");
        m.Add(db);
        TGSPTable master = NewTable(db, "M");
        TGSPTable detail = NewTable(db, "D", "C", "~MID.Name");
        ((IGSPFieldSchema)detail.TableSchema.FieldSchemas[3]).DataType = TGSPDataType.dtString;
        // The key is added after the calc, so FieldSchemas[3] stays the calc field.
        IGSPForeignKeyFieldSchema fk = (IGSPForeignKeyFieldSchema)detail.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkForeignKey);
        fk.FieldName = "MID";
        fk.MasterTableName = "M";
        db.Tables.Add(new IGSPTable[] { master, detail });
        // Renaming the key must also rewrite the calc expression that steps through it, changing
        // ~MID to ~MK.
        fk.Rename("MK");
        Assert.Equal("~MK.Name", ((IGSPCalcFieldSchema)detail.TableSchema.FieldSchemas[3]).CalcExpr);
        m.Mode = TGSPMode.gmRuntime;
        TGSPRecord d = AddRecord(detail, 0, "d");
        // The master record's ID goes into the renamed key field, and the calc C must then read
        // the master's Name "A".
        d.SetAsInteger("MK", AddRecord(master, 1, "A").ID);
        Assert.Equal("A", d.GetAsString("C"));
    }

    [Fact]
    public void ATableCreatedFromAUnionOfUnlikeSelectsGetsItsOwnKeys()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        AddRecord(t, 1, "a");
        AddRecord(t, 2, "b");
        // The first select yields 1.5 from the row with Qty 1, and the second yields 1 and 2. All
        // three values differ, so the union keeps 3 rows, and row 2 holds 2.
        m.ExecuteSQL("create table R select Qty * 1.5 as Q from T where Qty = 1 union select Qty as Q from T", false);
        TGSPTable r = db.TableByName("R");
        Assert.Equal(3, r.RecordCount);
        Assert.Equal(2, r[2].GetAsFloat("Q"));
    }

    [Fact]
    public void AnIntegerUnionColumnTakesAWholeFloatFromALaterSelect()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        AddRecord(t, 2, "a");
        // The first select makes Q an integer column holding 2. The second adds 2 * 1.5 = 3.0, a
        // whole float, which must read back as integer 3 in row 1.
        TGSPTable r = m.ExecuteSQL("select Qty as Q from T union all select Qty * 1.5 as Q from T", false);
        Assert.Equal(3, r[1].GetAsInteger("Q"));
    }

    [Fact]
    public void AUnionOfAKeyColumnWithAPlainColumnKeepsEveryRow()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        AddRecord(t, 5, "a");
        AddRecord(t, 6, "b");
        // Row 0 holds the first record's ID, and row 1 holds Qty 6 under the ID column. Both rows
        // must be kept even though one column is a key in one select and plain data in the other.
        TGSPTable r = m.ExecuteSQL("select ID, Name from T where Qty = 5 union select Qty, Name from T where Qty = 6", false);
        Assert.Equal(2, r.RecordCount);
        Assert.Equal(6, r[1].GetAsInteger("ID"));
    }

    [Fact]
    public void DuplicateTableNamesAreRefusedWhenTheModelCompiles()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        // The second table named T is accepted while in design. The clash is only reported when
        // the switch to runtime compiles the model.
        db.Tables.Add(NewTable(db, "T"));
        Assert.ThrowsAny<BRITETIXException>(() => m.Mode = TGSPMode.gmRuntime);
    }

    [Fact]
    public void FetchedCommandsUndoAndRedoTheEdits()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        TGSPRecord r = AddRecord(t, 1, "a");
        // Clears the append and field writes made by AddRecord, so the next check sees no command.
        m.FetchCommand();
        Assert.False(m.HasCommand());

        r.SetAsString("Name", "b");
        Assert.True(m.HasCommand());
        // A single edit comes out as a single field-update command rather than a group.
        IGSPCommand cmd = m.FetchCommand();
        Assert.Equal(BRITETIXCommandType.cmdUpdateField, cmd.CommandKind);
        cmd.Undo();
        Assert.Equal("a", r.GetAsString("Name"));
        cmd.Redo();
        Assert.Equal("b", r.GetAsString("Name"));

        // Several edits come out as one group, undone newest first.
        TGSPRecord r2 = AddRecord(t, 2, "c");
        IGSPCommand group = m.FetchCommand();
        Assert.Equal(BRITETIXCommandType.cmdCommandGroup, group.CommandKind);
        group.Undo();
        // Undoing the group removes the appended record, taking the count from 2 back to 1.
        Assert.Equal(1, t.RecordCount);
        group.Redo();
        Assert.Equal(2, t.RecordCount);
        Assert.Equal("c", t[1].GetAsString("Name"));
    }

    [Fact]
    public void RedoOfAMoveReappliesTheAdjustedRowReferences()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        // Row references are enabled in design before the compile. The expression below names
        // Qty1, which the values show means Qty of row 1, counted from 1.
        t.TableSchema.RowRefEnable = true;
        IGSPFieldSchema e = t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkExpr);
        e.FieldName = "E";
        e.DataType = TGSPDataType.dtDouble;
        m.Mode = TGSPMode.gmRuntime;
        AddRecord(t, 3, "a");
        TGSPRecord r = AddRecord(t, 4, "b");
        // Rows hold Qty 3 then Qty 4, so E = Qty1 * 10 evaluates to 30 on the second record.
        r.SetExpression("E", "Qty1 * 10");
        // Clears the setup commands, so cmd below holds only the move.
        m.FetchCommand();
        t.Move(0, 1);
        IGSPCommand cmd = m.FetchCommand();
        // The move swaps the two rows. The reference is rewritten to Qty2 so it still points at
        // the record with Qty 3, and E stays 30.
        Assert.Equal("Qty2 * 10", r.GetExpression("E"));
        cmd.Undo();
        Assert.Equal("Qty1 * 10", r.GetExpression("E"));
        cmd.Redo();
        Assert.Equal("Qty2 * 10", r.GetExpression("E"));
        Assert.Equal(30, r.GetAsFloat("E"));
    }

    [Fact]
    public void RollbackUndoesTheTransactionAndPausedCommandsAreNotHandedOn()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        TGSPRecord r = AddRecord(t, 1, "a");
        m.FetchCommand();

        m.BeginTransaction();
        r.SetAsString("Name", "b");
        AddRecord(t, 2, "c");
        // Rollback must undo both the name change and the append, and leave no command to fetch.
        m.Rollback();
        Assert.Equal(1, t.RecordCount);
        Assert.Equal("a", r.GetAsString("Name"));
        Assert.False(m.HasCommand());

        // Edits made between BeginPauseCommand and EndPauseCommand are not recorded, so the next
        // fetch returns null.
        m.BeginPauseCommand();
        r.SetAsString("Name", "d");
        m.EndPauseCommand();
        Assert.Null(m.FetchCommand());
    }

    [Fact]
    public void AMemoryCommandLogStoresAndReplaysAGroup()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        TGSPRecord r = AddRecord(t, 1, "a");
        m.FetchCommand();
        // The log is bound to model m and is disposed at the end of the using block.
        using (BRITETIXMemoryCommandLog log = new BRITETIXMemoryCommandLog(m))
        {
            r.SetAsString("Name", "b");
            r.SetAsInteger("Qty", 4);
            log.LogCommand(m.FetchCommand());
            // Undo returns the kind of entry it undid. The two edits were fetched as one group, so
            // both are reverted together.
            Assert.Equal(BRITETIXCommandType.cmdCommandGroup, log.Undo());
            Assert.Equal("a", r.GetAsString("Name"));
            Assert.Equal(1, r.GetAsInteger("Qty"));
            log.Redo();
            // Redo restores Qty 4, and the calc recomputes Total as 4 * 2 = 8.
            Assert.Equal(8, r.GetAsFloat("Total"));

            // A save point made after an edit past the old one is written to the header, which
            // loading the log reads back.
            r.SetAsString("Name", "c");
            log.LogCommand(m.FetchCommand());
            log.MakeSavePoint();
            log.Undo();
            r.SetAsString("Name", "d");
            log.LogCommand(m.FetchCommand());
            log.MakeSavePoint();
            int position = log.Position;
            // LoadFromCommandLog only reads the log here. The checks below require it to leave
            // Position and the clean state as the last save point set them.
            BRITETIXEngine.Instance().CreateApplyUpdateCommands().LoadFromCommandLog(log);
            Assert.Equal(position, log.Position);
            Assert.False(log.IsDirty);
            // The newest entry is the single edit to "d", so undoing it goes back to "b".
            Assert.Equal(BRITETIXCommandType.cmdUpdateField, log.Undo());
            Assert.Equal("b", r.GetAsString("Name"));
        }
    }

    [Fact]
    public void CustomMacrosCompileInDependencyOrderAndACycleIsReported()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        // MA is defined before MB but uses MB, so compilation must evaluate MB first: MA = 3 * 2 =
        // 6.
        TGSPCustomMacroDef a = t.TableSchema.CustomMacroDefs.Insert();
        a.Code = "MA";
        a.ValueExpr = "MB * 2";
        TGSPCustomMacroDef b = t.TableSchema.CustomMacroDefs.Insert();
        b.Code = "MB";
        b.ValueExpr = "3";
        m.Mode = TGSPMode.gmRuntime;
        Assert.Equal(6, t.EvalExpr("MA").AsFloat);
        AddRecord(t, 1, "o");
        AddRecord(t, 3, "o");
        // With Qty 1 and 3 named 'o', Sum is 4 and the count for 'x' is 0, giving 4. The filter
        // also spells the field as name and NAME.
        Assert.Equal(4, t.EvalExpr("Qty[name = 'o'].Sum + Qty[NAME = 'x'].Count").AsFloat);
        Assert.Equal("True", t.EvalExpr("Qty[name = 'o'].Exist").AsString);
        Assert.Equal("False", t.EvalExpr("Qty[name = 'x'].Exist").AsString);
        Assert.Equal("True", t.EvalExpr("Qty[name = 'o'].Unique").AsString);

        m.Mode = TGSPMode.gmDesign;
        // MB now uses MA while MA uses MB, so the compile on the switch to runtime must report the
        // cycle, here as code 5025.
        b.ValueExpr = "MA + 1";
        BRITETIXException e = Assert.ThrowsAny<BRITETIXException>(() => m.Mode = TGSPMode.gmRuntime);
        Assert.Equal(5025, e.ErrorCode);
    }

    [Fact]
    public void RecordAndFieldEventsFireAndAVetoStopsTheChange()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        TGSPRecord r = AddRecord(t, 1, "a");
        List<string> log = new List<string>();
        IGSPRecordEventContainer records = db.RecordEventContainer;
        IGSPFieldEventContainer fields = db.FieldEventContainer;
        fields.AfterUpdateEventList.Attach((f, isExpr) => log.Add(f.FieldName));
        // Vetoes any update whose new value is "x" by clearing ok.
        fields.BeforeUpdateEventList.Attach((IGSPField f, ref object v, bool isExpr, ref bool ok) => ok = !"x".Equals(v));
        // Allows an insert only while the table has fewer than two records.
        records.BeforeInsertEventList.Attach((int i, IGSPRecord rec, ref bool ok) => ok = t.RecordCount < 2);

        r.SetAsString("Name", "b");
        // The veto keeps "b", while the accepted write before it logged "Name".
        r.SetAsString("Name", "x");
        Assert.Equal("b", r.GetAsString("Name"));
        Assert.Contains("Name", log);
        // The count is 1 here, so this insert passes and the count becomes 2. The bare append
        // below is then refused.
        AddRecord(t, 2, "c");
        t.Append(t.NewRecord());
        Assert.Equal(2, t.RecordCount);
    }

    [Fact]
    public void ExpressionAndCalcFieldsFollowTheirForeignKey()
    {
        TGSPModel m = (TGSPModel)BRITETIXEngine.Instance().CreateModel(true, null);
        m.Mode = TGSPMode.gmDesign;
        TGSPDatabase db = m.New("DB");
        m.Add(db);
        TGSPTable master = NewTable(db, "M");
        TGSPTable detail = NewTable(db, "D", "C", "~MID.Name");
        ((IGSPFieldSchema)detail.TableSchema.FieldSchemas[3]).DataType = TGSPDataType.dtString;
        IGSPForeignKeyFieldSchema fk = (IGSPForeignKeyFieldSchema)detail.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkForeignKey);
        fk.FieldName = "MID";
        fk.MasterTableName = "M";
        // E is an expression field, so each record carries its own expression text, set below with
        // SetExpression.
        IGSPFieldSchema e = detail.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkExpr);
        e.FieldName = "E";
        e.DataType = TGSPDataType.dtString;
        db.Tables.Add(new IGSPTable[] { master, detail });
        m.Mode = TGSPMode.gmRuntime;
        TGSPRecord a = AddRecord(master, 1, "A");
        TGSPRecord b = AddRecord(master, 2, "B");
        TGSPRecord d = AddRecord(detail, 0, "d");
        d.SetAsInteger("MID", a.ID);
        d.SetExpression("E", "~MID.Name + '!'");
        Assert.Equal("A!", d.GetAsString("E"));
        // A chain of key steps alone names no field: the step MID is followed, and M has no key MID.
        Assert.Null(d.FindField("~MID.~MID"));

        // Pointing the key at b and then renaming b must refresh both the expression field E and
        // the calc field C.
        d.SetAsInteger("MID", b.ID);
        b.SetAsString("Name", "BB");
        Assert.Equal("BB!", d.GetAsString("E"));
        Assert.Equal("BB", d.GetAsString("C"));
    }

    [Fact]
    public void ApplyUpdateReplaysTheLoggedCommandsOnAnotherModel()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        // Apply-update is enabled on the table and on every field in design, before the compile.
        t.TableSchema.ApplyUpdateEnabled = true;
        IGSPFieldSchema big = t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
        big.FieldName = "Big";
        big.DataType = TGSPDataType.dtInt64;
        // The loop covers all five fields (ID, Qty, Name, Total, Big), because Big was added
        // before it.
        for (int i = 0; i < t.TableSchema.FieldSchemas.Count; i++)
            t.TableSchema.FieldSchemas[i].ApplyUpdateEnabled = true;
        m.Mode = TGSPMode.gmRuntime;
        TGSPRecord r = AddRecord(t, 1, "a");
        m.FetchCommand();
        // The copy is taken after the setup record was added and its commands fetched, so it
        // starts with record "a" only.
        TGSPModel copy = m.Clone(true, false);
        using (BRITETIXMemoryCommandLog log = new BRITETIXMemoryCommandLog(m))
        {
            r.SetAsString("Name", "b");
            log.LogCommand(m.FetchCommand());
            TGSPRecord n = t.NewRecord();
            // The value exceeds the 32-bit range, so it checks that the 64-bit value survives
            // logging and replay.
            n.SetAsInt64("Big", 5000000000L);
            n.SetAsString("Name", "c");
            t.Append(n);
            // Big and Name are set before the append and Qty after it, so the replay must carry
            // both kinds of write.
            n.SetAsInteger("Qty", 2);
            log.LogCommand(m.FetchCommand());
            IGSPApplyUpdateCommands commands = BRITETIXEngine.Instance().CreateApplyUpdateCommands();
            commands.LoadFromCommandLog(log);
            copy.ApplyUpdate(commands);
        }
        TGSPTable ct = copy[0].TableByName("T");
        Assert.Equal(2, ct.RecordCount);
        Assert.Equal("b", ct[0].GetAsString("Name"));
        // The copy recomputes its own calc field: Qty 2 gives Total 4.
        Assert.Equal(4, ct[1].GetAsFloat("Total"));
        Assert.Equal(5000000000L, ct[1].GetAsInt64("Big"));
        Assert.Equal("c", ct[1].GetAsString("Name"));
    }

    [Fact]
    public void ApplyUpdateOfASortUndoneBeforeTheSavePointRestoresTheOldOrder()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t, false);
        t.TableSchema.ApplyUpdateEnabled = true;
        m.Mode = TGSPMode.gmRuntime;
        AddRecord(t, 3, "a");
        AddRecord(t, 1, "b");
        AddRecord(t, 2, "c");
        m.FetchCommand();
        using (BRITETIXMemoryCommandLog log = new BRITETIXMemoryCommandLog(m))
        {
            // Sorting by Qty turns the order a, b, c (Qty 3, 1, 2) into b, c, a.
            t.Sort("Qty");
            log.LogCommand(m.FetchCommand());
            log.MakeSavePoint();
            // The copy is the saved, sorted state; the log then goes back before the sort.
            TGSPModel copy = m.Clone(true, false);
            log.Undo();
            IGSPApplyUpdateCommands commands = BRITETIXEngine.Instance().CreateApplyUpdateCommands();
            commands.LoadFromCommandLog(log);
            copy.ApplyUpdate(commands);
            TGSPTable ct = copy[0].TableByName("T");
            // Replaying the log that stepped back before the sort must restore the insertion order
            // a, b, c on the sorted copy.
            Assert.Equal(new[] { "a", "b", "c" }, new[] { ct[0].GetAsString("Name"), ct[1].GetAsString("Name"), ct[2].GetAsString("Name") });
        }
    }

    [Fact]
    public void AnApplyUpdateErrorThatIsIgnoredSkipsOnlyWhatFailed()
    {
        TGSPModel m = NewModel(out TGSPDatabase db, out TGSPTable t);
        TGSPRecord r = AddRecord(t, 1, "a");
        // The cast to the concrete class gives access to the Except event.
        BRITETIXApplyUpdateCommands commands = (BRITETIXApplyUpdateCommands)BRITETIXEngine.Instance().CreateApplyUpdateCommands();
        // A handler that keeps the default result: lookup and build errors are ignored.
        List<int> codes = new List<int>();
        commands.Except += (s, e) => codes.Add(e.ErrorCode);

        // The second record names a field without a stored value, so it cannot be built; the third
        // names a table the model does not have.
        BRITETIXApplyAppendRecordsCommand append = new BRITETIXApplyAppendRecordsCommand(commands);
        // Three records are built: one with no fields, one naming Qty, which has no stored value,
        // and one with no fields.
        foreach (string fields in new[] { "", "Qty", "" })
        {
            BRITETIXApplyInsertRecordInfo info = new BRITETIXApplyInsertRecordInfo();
            info.RecordInfo.DatabaseName = "DB";
            // CommandInfoCount counts the records added so far, 0, 1 and 2, so only the third
            // targets table X.
            info.RecordInfo.TableName = append.CommandInfoCount < 2 ? "T" : "X";
            info.RecordInfo.RecordID = -1;
            info.FieldNames = fields;
            append.Add(info);
        }
        commands.Add(append);

        // Commands whose database, table, record or field is missing.
        BRITETIXApplyInsertRecordCommand insert = new BRITETIXApplyInsertRecordCommand(commands);
        insert.CommandInfo = new BRITETIXApplyInsertRecordInfo();
        insert.CommandInfo.RecordInfo.DatabaseName = "DB";
        insert.CommandInfo.RecordInfo.TableName = "X";
        commands.Add(insert);
        // Builds a move of record `from` to record `to` in the given table. Here 99 stands for a
        // record ID that does not exist.
        void Move(string table, int to, int from)
        {
            BRITETIXApplyMoveRecordCommand move = new BRITETIXApplyMoveRecordCommand(commands);
            move.RecordInfo.DatabaseName = "DB";
            move.RecordInfo.TableName = table;
            move.RecordInfo.RecordID = to;
            move.FromRecordID = from;
            commands.Add(move);
        }
        // The source record 99 is missing; the next move lacks its target 99, and the one after
        // names the missing table X.
        Move("T", r.ID, 99);
        Move("T", 99, r.ID);
        Move("X", r.ID, r.ID);
        // The first sort names the missing database Y, and the second names DB with the missing
        // table X.
        foreach (string name in new[] { "Y", "DB" })
        {
            BRITETIXApplyTableSortCommand sort = new BRITETIXApplyTableSortCommand(commands);
            sort.DatabaseName = name;
            sort.TableName = "X";
            commands.Add(sort);
        }
        // Record 99 is missing, and on record r the field Z is missing.
        foreach (int id in new[] { 99, r.ID })
        {
            BRITETIXApplyUpdateFieldCommand update = new BRITETIXApplyUpdateFieldCommand(commands);
            update.RecordInfo.DatabaseName = "DB";
            update.RecordInfo.TableName = "T";
            update.RecordInfo.RecordID = id;
            update.FieldName = "Z";
            commands.Add(update);
        }

        m.ApplyUpdate(commands);
        // Only the first appended record is built, so the count goes from 1 to 2.
        Assert.Equal(2, t.RecordCount);
        // The append command as a whole ends as ignored even though one of its records was added.
        Assert.Equal(GSPAUCExecuteState.gaesIgnore, append.ExecuteState);
        // Traced in command order: the unbuildable record -103, its X record -102, the X insert
        // -102, the two moves with a missing record -103 each, the X move -102, the sort on Y
        // -101, the sort on X -102, record 99 -103, and field Z -104.
        Assert.Equal(new[] { -103, -102, -102, -103, -103, -102, -101, -102, -103, -104 }, codes);
    }
}
