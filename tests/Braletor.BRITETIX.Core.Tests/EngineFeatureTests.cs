/*
 * Exercises the engine's design and runtime features on small models that each test builds through
 * BRITETIXEngine.Instance(). NewModel and AddNested edit the structure in design mode. Switching
 * the model to runtime compiles that structure, so every structure edit has to come before the
 * switch, and CompileError reads the error code when the switch is refused. Add and Filled put
 * records in T, and Names reads them back in table order for the assertions. The later tests drive
 * rules, macros, command logs, SQL scripts, variables, sub-models, view observers and model events
 * on the same DB.T layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Xunit;

// Structure design, rules, macros, functions, command logs, SQL, sub-models, observers
// and variables, through BRITETIXEngine.Instance() as the add-in gets it.
public class EngineFeatureTests
{
    /// <summary>
    /// Structure edit, so it only works while the owning model or table is in design mode; the two
    /// throws at the end of DefinitionsThatCannotCompileAreRefused show that it is refused in
    /// runtime.
    /// </summary>
    static IGSPFieldSchema AddField(TGSPTable t, TGSPFieldKind kind, string name, TGSPDataType type = TGSPDataType.dtString)
    {
        IGSPFieldSchema f = t.TableSchema.FieldSchemas.Add(kind);
        f.FieldName = name;
        f.DataType = type;
        return f;
    }

    // Database DB with table T (ID, Qty, Name, Total = Qty * 2); runtime unless told otherwise.
    static TGSPModel NewModel(out TGSPTable t, bool runtime = true)
    {
        // The concrete TGSPModel is needed for members such as FetchCommand, Clone and ExecuteSQL.
        // The model starts in design mode because the schema below cannot be edited in runtime.
        TGSPModel m = (TGSPModel)BRITETIXEngine.Instance().CreateModel(true, null);
        m.Mode = TGSPMode.gmDesign;
        TGSPDatabase db = m.New("DB");
        m.Add(db);
        t = db.Tables.New(TGSPTableKind.tkNormalTable);
        t.TableSchema.Name = "T";
        AddField(t, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Qty", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Name");
        ((IGSPCalcFieldSchema)AddField(t, TGSPFieldKind.fkCalc, "Total", TGSPDataType.dtDouble)).CalcExpr = "Qty * 2";
        db.Tables.Add(t);
        // The switch to runtime compiles every definition and throws BRITETIXException if one is
        // refused. Callers that add more structure pass false and make the switch themselves.
        if (runtime)
            m.Mode = TGSPMode.gmRuntime;
        return m;
    }

    /// <summary>
    /// Sets only Qty and Name. Total is calculated, and the record is returned so the caller can
    /// edit or remove it later.
    /// </summary>
    static TGSPRecord Add(TGSPTable t, int qty, string name)
    {
        TGSPRecord r = t.NewRecord();
        r.SetAsInteger("Qty", qty);
        r.SetAsString("Name", name);
        t.Append(r);
        return r;
    }

    [Fact]
    public void DesignDatabasesTablesFieldsAndDefinitions()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        TGSPDatabase db = t.Database;
        TGSPDatabase other = m.New("Other");
        m.Add(other);
        // Other sits at index 1 behind DB, and Move(1, 0) brings it to the front.
        m.Move(1, 0);
        Assert.Equal(0, m.IndexOf("Other"));
        other.Name = "Renamed";
        Assert.Same(other, m.FindDatabase("Renamed"));
        // Removing by the new name leaves only DB, so the count is 1.
        m.Remove("Renamed");
        Assert.Equal(1, m.DatabaseCount);

        TGSPTable u = db.Tables.New(TGSPTableKind.tkNormalTable);
        u.TableSchema.Name = "U";
        db.Tables.Add(u);
        db.Tables.Move(1, 0);
        Assert.Equal(0, db.Tables.IndexOf("U"));
        db.Tables.Remove("U");
        // The test later finds the table as T2 through TableByName.
        t.TableSchema.Rename("T2");

        TGSPTableSchema s = t.TableSchema;
        // Insert(1) gives ID, Extra, Qty, Name, Total. Move(1, 3) then gives ID, Qty, Name, Extra,
        // Total, so Extra is at index 3, and Delete(3) removes it again.
        s.FieldSchemas.Insert(1, TGSPFieldKind.fkNormalData).FieldName = "Extra";
        s.FieldSchemas.Move(1, 3);
        Assert.Equal(3, s.FieldSchemas.IndexOf("Extra"));
        s.FieldSchemas.Delete(3);
        // Renaming the field rewrites Total's calc expression from "Qty * 2" to "Amount * 2", as
        // the next assertion checks.
        s.FieldSchemas.FindObj("Qty").Rename("Amount");
        Assert.Equal("Amount * 2", ((IGSPCalcFieldSchema)s.FieldSchemas.FindObj("Total")).CalcExpr);

        // Insert(-1) appends. The rule list below shows this: after Insert(0) adds "first" it
        // reads [first, rule], Move(0, 1) makes it [rule, first], and Delete(1) leaves rule alone
        // at index 0.
        IGSPConstDef k = s.ConstDefs.Insert(-1);
        k.Code = "K";
        k.Value = "10";
        ((IGSPCalcFieldSchema)s.FieldSchemas.FindObj("Total")).CalcExpr = "Amount * K";
        IGSPRuleDef rule = s.InsertRuleDefs.Insert(-1);
        rule.Constraint = "Amount >= 0";
        rule.ConstraintErrMsg = "negative";
        s.InsertRuleDefs.Insert(0).Name = "first";
        s.InsertRuleDefs.Move(0, 1);
        s.InsertRuleDefs.Delete(1);
        Assert.Same(rule, s.InsertRuleDefs[0]);
        TGSPCustomMacroDef macro = s.CustomMacroDefs.Insert();
        macro.Code = "MX";
        // MX evaluates to K + 1 = 11.
        macro.ValueExpr = "K + 1";
        // The text is parsed as name=value pairs separated by " | ", and each value is kept as
        // text ("2", not 2).
        s.ExtPropDefs.AsString = "a=1 | b=2";
        Assert.Equal("2", s.ExtPropDefs["b"].Value);

        m.Mode = TGSPMode.gmRuntime;
        // Once the model is in runtime, the renamed table is reached by its new name.
        TGSPTable t2 = db.TableByName("T2");
        TGSPRecord r = t2.NewRecord();
        r.SetAsInteger("Amount", 3);
        t2.Append(r);
        Assert.Equal(30, r.GetAsFloat("Total"));
        Assert.Equal(11, t2.EvalExpr("MX").AsFloat);
    }

    // Adds nested table field N (NID) to T and returns its schema.
    static TGSPTableSchema AddNested(TGSPTable t)
    {
        // The nested schema is reached through the concrete TGSPFieldSchema. It gets its own
        // primary key NID.
        TGSPTableSchema n = ((TGSPFieldSchema)AddField(t, TGSPFieldKind.fkNestedTable, "N", TGSPDataType.dtTable)).NestedTableSchema;
        IGSPFieldSchema id = n.FieldSchemas.Add(TGSPFieldKind.fkPrimaryKey);
        id.FieldName = "NID";
        id.DataType = TGSPDataType.dtLongInt;
        return n;
    }

    [Fact]
    public void ATableWithANestedTableFieldCompilesAndItsRecordsHoldNestedRecords()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        AddNested(t);
        m.Mode = TGSPMode.gmRuntime;
        // Each record of T holds its own nested table, read through GetAsTable on field N.
        TGSPTable nested = Add(t, 1, "a").GetAsTable("N");
        nested.Append(nested.NewRecord());
        Assert.Equal(1, nested.RecordCount);
    }

    [Fact]
    public void ANestedTablesMacroCompilesWhenItsOuterTableHasNone()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        TGSPTableSchema n = AddNested(t);
        // The first macro reads the second, so it compiles only on a later pass.
        TGSPCustomMacroDef macro = n.CustomMacroDefs.Insert();
        macro.Code = "M1";
        macro.ValueExpr = "M2 + 1";
        macro = n.CustomMacroDefs.Insert();
        macro.Code = "M2";
        macro.ValueExpr = "2 + 3";
        m.Mode = TGSPMode.gmRuntime;
        // M2 = 2 + 3 = 5, so M1 = 5 + 1 = 6 on the nested table of a new record.
        Assert.Equal(6, Add(t, 1, "a").GetAsTable("N").EvalExpr("M1").AsFloat);
    }

    [Fact]
    public void ACycleBetweenCalcFieldsIsTheEnginesError()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        ((IGSPCalcFieldSchema)AddField(t, TGSPFieldKind.fkCalc, "A", TGSPDataType.dtDouble)).CalcExpr = "B + 1";
        ((IGSPCalcFieldSchema)AddField(t, TGSPFieldKind.fkCalc, "B", TGSPDataType.dtDouble)).CalcExpr = "A + Total";
        // The switch to runtime passes; the cycle is raised only when the first record is added.
        m.Mode = TGSPMode.gmRuntime;
        Exception e = Assert.ThrowsAny<Braletor.BRITETIX.Graph.EGSPGraphCircularRefError>(() => Add(t, 1, "a"));
        Assert.Contains("循环引用", e.Message);
    }

    /// <summary>
    /// Applies one structure edit to a fresh design model and returns the ErrorCode of the refused
    /// switch to runtime. The test fails if the switch does not throw.
    /// </summary>
    static int CompileError(Action<TGSPTableSchema> design)
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        design(t.TableSchema);
        return Assert.ThrowsAny<BRITETIXException>(() => m.Mode = TGSPMode.gmRuntime).ErrorCode;
    }

    [Fact]
    public void DefinitionsThatCannotCompileAreRefused()
    {
        // The cases, in order: an insert rule with a message but no constraint, a delete rule, a
        // modify rule with a constraint but no message, a read-only rule with only a message, a
        // constant with no value, two constants with the same code, and a key-value macro whose
        // code and value are the same field. Each is matched to its own error code.
        Assert.Equal(13001, CompileError(s => s.InsertRuleDefs.Insert(-1).ConstraintErrMsg = "x"));
        Assert.Equal(13003, CompileError(s => { IGSPRuleDef r = s.DeleteRuleDefs.Insert(-1); r.Constraint = "1 > 0"; r.ConstraintErrMsg = "x"; }));
        Assert.Equal(8019, CompileError(s => s.ModifyRuleDefs.Insert(-1).Constraint = "Qty > 0"));
        Assert.Equal(13002, CompileError(s => s.ReadonlyRuleDefs.Insert(-1).ConstraintErrMsg = "x"));
        Assert.Equal(5017, CompileError(s => s.ConstDefs.Insert(-1).Code = "K"));
        Assert.Equal(5010, CompileError(s => { for (int i = 0; i < 2; i++) { IGSPConstDef c = s.ConstDefs.Insert(-1); c.Code = "K"; c.Value = "1"; } }));
        Assert.Equal(5003, CompileError(s => { s.KeyValueMacroDef.CodeFieldName = "Qty"; s.KeyValueMacroDef.ValueFieldName = "Qty"; }));

        // The structure is only edited in design mode.
        NewModel(out TGSPTable t);
        Assert.ThrowsAny<BRITETIXException>(() => t.TableSchema.InsertRuleDefs.Insert(-1));
        Assert.ThrowsAny<BRITETIXException>(() => t.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData));
    }

    [Fact]
    public void RulesAndFieldConstraintsRefuseWhatTheyShould()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        TGSPTableSchema s = t.TableSchema;
        // Insert rules are checked when a record is added, delete rules on removal, modify rules
        // on edits, and read-only rules stop edits to the fields they name.
        IGSPRuleDef rule = s.InsertRuleDefs.Insert(-1);
        rule.Constraint = "Qty >= 0";
        rule.ConstraintErrMsg = "negative";
        rule = s.DeleteRuleDefs.Insert(-1);
        rule.Constraint = "Name <> 'keep'";
        rule.ConstraintErrMsg = "kept";
        rule = s.ModifyRuleDefs.Insert(-1);
        rule.Constraint = "Qty < 100";
        rule.ConstraintErrMsg = "too big";
        rule = s.ModifyRuleDefs.Insert(-1);
        // Sums Qty over the records with Qty > 0. With keep at Qty 1, adding a record with Qty 60
        // gives 61, which breaks the rule, so Add(t, 60, "big") is refused.
        rule.Constraint = "Qty[Qty > 0].Sum < 50";
        rule.ConstraintErrMsg = "sum";
        IGSPReadonlyRuleDef ro = s.ReadonlyRuleDefs.Insert(-1);
        ro.RecordConstraint = "Name = 'locked'";
        ro.FieldConstraint = "FieldName = 'Qty'";
        ro.ConstraintErrMsg = "locked";
        s.FieldSchemas.FindObj("Name").Constraint = "Name <> 'bad'";
        s.FieldSchemas.FindObj("Name").ConstraintErrMsg = "bad name";
        m.Mode = TGSPMode.gmRuntime;

        Assert.Contains("negative", Assert.ThrowsAny<BRITETIXException>(() => Add(t, -1, "a")).Message);
        // The refused record was not appended.
        Assert.Equal(0, t.RecordCount);
        TGSPRecord keep = Add(t, 1, "keep");
        // The delete rule refuses to remove a record named 'keep'.
        Assert.Contains("kept", Assert.ThrowsAny<BRITETIXException>(() => t.Remove(keep)).Message);
        Assert.Contains("too big", Assert.ThrowsAny<BRITETIXException>(() => keep.SetAsInteger("Qty", 100)).Message);
        Assert.Contains("sum", Assert.ThrowsAny<BRITETIXException>(() => Add(t, 60, "big")).Message);
        Assert.Equal(1, t.RecordCount);
        Assert.Contains("bad name", Assert.ThrowsAny<BRITETIXException>(() => keep.SetAsString("Name", "bad")).Message);
        // Once Name is 'locked', the read-only rule forbids changing Qty, and Qty stays at 1.
        keep.SetAsString("Name", "locked");
        Assert.Contains("locked", Assert.ThrowsAny<BRITETIXException>(() => keep.SetAsInteger("Qty", 5)).Message);
        Assert.Equal(1, keep.GetAsInteger("Qty"));
        // Named 'free', the record matches neither the read-only rule nor the delete rule, so it
        // can be removed.
        keep.SetAsString("Name", "free");
        t.Remove(keep);
        Assert.Equal(0, t.RecordCount);
    }

    [Fact]
    public void KeyValueAndRowRefMacrosAndTheBRITETIXFunctionsEvaluate()
    {
        TGSPModel m = NewModel(out TGSPTable t, false);
        // Each record's Name becomes a macro code whose value is the Qty of that record. The two
        // rows give RATE = 3 and AREA = 4, so RATE + AREA = 7 and AREA - RATE = 1.
        t.TableSchema.KeyValueMacroDef.CodeFieldName = "Name";
        t.TableSchema.KeyValueMacroDef.ValueFieldName = "Qty";
        // Row references make a field name plus a row number resolve: Qty1 = 3 and Qty2 = 4, so
        // Qty1 * Qty2 = 12.
        t.TableSchema.RowRefEnable = true;
        AddField(t, TGSPFieldKind.fkExpr, "E", TGSPDataType.dtDouble);
        m.Mode = TGSPMode.gmRuntime;
        Add(t, 3, "RATE");
        TGSPRecord r = Add(t, 4, "AREA");
        Assert.Equal(7, t.EvalExpr("RATE + AREA").AsFloat);
        Assert.Equal(1, r.EvalExpr("AREA - RATE").AsFloat);
        // A variable skipped by "and" leaves a gap in the cache of resolved variables.
        Assert.True(t.EvalExpr("(Qty1 > 100) and (RATE > 0) or (AREA = 4)").AsBoolean);
        // In the record's context Qty is 4, so the first And fails, and the result comes from AREA
        // = 4 and RATE = 3.
        Assert.True(r.EvalExpr("(Qty > 100) and (RATE > 0) or (AREA = 4) and (RATE = 3)").AsBoolean);
        Assert.Equal(12, t.EvalExpr("Qty1 * Qty2").AsFloat);
        Assert.Equal("T", r.EvalExpr("GetTableName(Qty)").AsString);
        Assert.Equal(2, r.EvalExpr("GetRecordCount(Qty)").AsInteger);
        Assert.False(r.EvalExpr("DataIsNull(Name)").AsBoolean);
        // Finds T by name in _Model, finds the record again by its own ID, and returns that ID.
        Assert.Equal(r.ID, r.EvalExpr("GetRecordID(FindRecord(FindTable(_Model, 'T'), GetRecordID(_Record)))").AsInteger);
        Assert.Equal(0, r.EvalExpr("GetRecordTag(_Record) + GetTableTag(_Table)").AsInteger);
        // Evaluates 'Qty * 2' on the record Qty belongs to: 4 * 2 = 8.
        Assert.Equal(8, r.EvalExpr("EvalExpr(GetRecord(Qty), 'Qty * 2')").AsFloat);
        // The name 'rate' differs from the existing code RATE only in case, and the change is
        // refused.
        Assert.ThrowsAny<BRITETIXException>(() => r.SetAsString("Name", "rate"));

        // An expression that reads a key-value macro follows the value of the macro's record.
        r.SetExpression("E", "Qty * RATE");
        // The expression gives 4 * 3 = 12. Raising RATE's record to Qty 5 makes it 4 * 5 = 20
        // without setting E again.
        Assert.Equal(12, r.GetAsFloat("E"));
        t[0].SetAsInteger("Qty", 5);
        Assert.Equal(20, r.GetAsFloat("E"));
    }

    [Fact]
    public void AnExpressionThatFailsToParseLeavesNoUpdateOpen()
    {
        TGSPModel m = NewModel(out TGSPTable t);
        // A parse error comes back as EGEPError, and the model is not left inside an update
        // afterwards.
        Assert.ThrowsAny<EGEPError>(() => t.RegisterExpr("Qty +"));
        Assert.False(m.InUpdate());
    }

    // (x And y) Or (x And z), as the prefix list Or, And, x, y, And, x, z, becomes x And (y Or z).
    [Fact]
    public void AnOrWithACommonTermIsRewrittenWithTheTermAtItsHead()
    {
        // Strings become data items and operators become operator items, linked both ways into one
        // list in prefix order.
        object[] values = { TGSPLogicalOperatorType.lotOr, TGSPLogicalOperatorType.lotAnd, "x", "y", TGSPLogicalOperatorType.lotAnd, "x", "z" };
        TGSPLogicalExprItem[] items = new TGSPLogicalExprItem[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            items[i] = new TGSPLogicalExprItem { ItemType = values[i] is string ? TGSPLogicalExprItemType.itData : TGSPLogicalExprItemType.itOperator, Value = values[i] };
            if (i > 0)
            {
                items[i].Prev = items[i - 1];
                items[i - 1].Next = items[i];
            }
        }
        // Both references start at the Or item. Head comes back as the first item of the rewritten
        // list, which is walked below.
        TGSPLogicalExprItem or = items[0], head = items[0];
        // The two lists hold the x operand of each And.
        Assert.False(new TGSPLogicalExprOptimal().DealWithOr_DealWithCommonExpr(new List<TGSPLogicalExprItem> { items[2] },
            new List<TGSPLogicalExprItem> { items[5] }, 0, ref or, ref head));
        List<object> list = new List<object>();
        for (TGSPLogicalExprItem item = head; item != null; item = item.Next)
            list.Add(item.Value);
        Assert.Equal(new object[] { TGSPLogicalOperatorType.lotAnd, "x", TGSPLogicalOperatorType.lotOr, "y", "z" }, list);
    }

    // The file log outlives the program: a model saved at the save point gets the edits back,
    // also when an undo before the save point started a new branch.
    [Fact]
    public void AFileCommandLogRedoesItsCommandsOnTheSavedModel()
    {
        TGSPModel m = NewModel(out TGSPTable t);
        TGSPRecord r = Add(t, 1, "a");
        // Takes the pending command of the first Add, so 'a' belongs to the starting state and no
        // undo in the log reaches it.
        m.FetchCommand();
        TGSPModel saved;
        // A relative name: the log deletes files under the temp folder when it is disposed.
        string file = Guid.NewGuid() + ".log";
        try
        {
            using (BRITETIXFileCommandLog log = new BRITETIXFileCommandLog(m, file))
            {
                r.SetAsString("Name", "b");
                log.LogCommand(m.FetchCommand());
                log.MakeSavePoint();
                // The clone holds Name 'b' at the save point. The following Undo steps back before
                // the save point, and adding 'c' after it starts a new branch.
                saved = m.Clone(true, false);
                log.Undo();
                Add(t, 2, "c");
                log.LogCommand(m.FetchCommand());
                Assert.True(log.IsDirty);
                // Undoing the insert of 'c' leaves only 'a'. Redo brings 'c' back after it.
                Assert.Equal(BRITETIXCommandType.cmdInsertRecord, log.Undo());
                Assert.Equal(1, t.RecordCount);
                log.Redo();
                Assert.Equal(new[] { "a", "c" }, Names(t));
            }
            using (BRITETIXFileCommandLog log = new BRITETIXFileCommandLog(saved, file))
            {
                // Although the clone has 'b', the replay of the log from the save point turns it
                // into 'a' and 'c'. The replayed 'c' also gets its calc value, 2 * 2 = 4.
                log.RedoFromSavePoint();
                TGSPTable st = saved[0].TableByName("T");
                Assert.Equal(new[] { "a", "c" }, Names(st));
                Assert.Equal(4, st[1].GetAsFloat("Total"));
            }
        }
        finally
        {
            // Also runs when an assertion fails, and removes the relative file name used above.
            File.Delete(file);
        }
    }

    static string[] Names(TGSPTable t)
    {
        string[] names = new string[t.RecordCount];
        for (int i = 0; i < names.Length; i++)
            names[i] = t[i].GetAsString("Name");
        return names;
    }

    static TGSPModel Filled(out TGSPTable t)
    {
        TGSPModel m = NewModel(out t);
        // The third insert gives a value for each of the four fields in schema order: ID 7, Qty 2,
        // Name 'c', Total 0. T then holds a (Qty 3), b (Qty 1) and c (Qty 2).
        m.ExecuteSQL("insert into T (Qty, Name) values (3, 'a'); insert into T (Qty, Name) values (1, 'b'); insert into T values (7, 2, 'c', 0)", false);
        return m;
    }

    [Fact]
    public void SqlSelectsInsertsUpdatesDeletesAndCreatesTables()
    {
        TGSPModel m = Filled(out TGSPTable t);
        Assert.Equal(new[] { "a", "b", "c" }, Names(t));
        // Qty > 1 keeps a (3) and c (2), and ordering by Qty puts c first.
        Assert.Equal(new[] { "c", "a" }, Names(m.ExecuteSQL("select Name, Qty from T where Qty > 1 order by Qty", false)));
        Assert.Equal(new[] { "b", "c" }, Names(t.ExecuteSQL("select Name from T where Qty in [1, 2]")));
        // The union keeps the order of its selects: b (Qty 1) comes before a (Qty 3).
        Assert.Equal(new[] { "b", "a" }, Names(m.ExecuteSQL("select Name from T where Qty = 1 union select Name from T where Qty = 3", false)));
        Assert.Equal(30, m.ExecuteSQL("select Qty * 10 as Q from T where Name = 'a'", false)[0].GetAsFloat("Q"));
        // The subquery keeps b (1) and c (2), which are then ordered by Qty and cut to two rows.
        Assert.Equal(new[] { "b", "c" }, Names(m.ExecuteSQL("select Name, Qty from (select * from T where Qty < 3) order by Qty top 2", false)));
        // Adds a second 'a' with Qty 4. Groups: a = 3 + 4 = 7, b = 1, c = 2. Having S > 1 drops b.
        TGSPTable sums = m.ExecuteSQL("insert into T (Qty, Name) values (4, 'a'); select Name, Sum(Qty) as S from T group by Name having S > 1", false);
        Assert.Equal(new[] { "a", "c" }, Names(sums));
        Assert.Equal(7, sums[0].GetAsFloat("S"));
        // Both 'a' rows come from the second select: one of them stays.
        Assert.Equal(new[] { "b", "a" }, Names(m.ExecuteSQL("select Name from T where Qty = 1 union select Name from T where Qty > 2", false)));
        // Removes the extra 'a', so T again holds a, b and c.
        m.ExecuteSQL("delete from T where Qty = 4", false);
        // A group whose first row is null takes Max and Min from its other rows only.
        TGSPTable stats = NewModel(out TGSPTable g).ExecuteSQL("insert into T (Name) values ('n'); insert into T (Qty, Name) values (-5, 'n'); insert into T (Qty, Name) values (-2, 'n');"
            + "insert into T (Name) values ('p'); insert into T (Qty, Name) values (5, 'p'); insert into T (Qty, Name) values (2, 'p');"
            + "select Name, Max(Qty) as X, Min(Qty) as Y from T group by Name", false);
        // Group n holds null, -5 and -2, so Max is -2 and Min is -5; if the null counted as 0, Max
        // would be 0. Group p holds null, 5 and 2, so Max is 5 and Min is 2.
        Assert.Equal(new[] { -2, -5, 5, 2 }, new[] { stats[0].GetAsInteger("X"), stats[0].GetAsInteger("Y"), stats[1].GetAsInteger("X"), stats[1].GetAsInteger("Y") });
        // Max and Sum of a 64-bit value keep it whole.
        TGSPTable big = g.ExecuteSQL("select Name, Max(3000000000) as X, Sum(3000000000) as S from T group by Name", false);
        // Each group has three rows, so Sum is 3 * 3000000000 = 9000000000, which is beyond 32
        // bits.
        Assert.Equal(new[] { 3000000000L, 9000000000L }, new[] { big[0].GetAsInt64("X"), big[0].GetAsInt64("S") });

        // b goes to Qty 11, and the delete then removes it, leaving a and c.
        m.ExecuteSQL("update T set Qty = Qty + 10 where Name = 'b'; delete from T where Qty > 10", false);
        Assert.Equal(new[] { "a", "c" }, Names(t));
        // Each field is given as Name:[Property=Value;...]. The insert fills Code from Name for
        // the rows with Qty > 2, which is only a (3).
        m.ExecuteSQL("create table U (ID:[FieldKind=fkPrimaryKey;DataType=dtLongInt], Code:[DataType=dtString]);"
            + "insert into U select Name as Code from T where Qty > 2", false);
        TGSPTable u = m[0].TableByName("U");
        Assert.Equal("a", u[0].GetAsString("Code"));
        m.ExecuteSQL("remove table U", false);
        // FindTable gives null for a missing table.
        Assert.Null(m[0].FindTable("U"));
    }

    [Fact]
    public void SqlScriptsDeclareAssignBranchAndLoop()
    {
        TGSPModel m = Filled(out TGSPTable t);
        // @n = 5 takes the second branch, Qty = 2, which selects c.
        Assert.Equal(new[] { "c" }, Names(m.ExecuteSQL("declare @n : Integer; @n = 5;"
            + "if @n = 1 then select Name from T where Qty = 1 else if @n = 5 then select Name from T where Qty = 2 else select Name from T", false)));
        // The variable declared in the script is gone from the model once the script ends.
        Assert.Null(m.FindVar("n"));
        // The loop runs over the view a (3) and c (2), so @s = 5, and Qty = 3 selects a.
        Assert.Equal(new[] { "a" }, Names(m.ExecuteSQL("declare @s : Integer; declare @r : " + TGSPDataTypes.gdRecord + "; @s = 0;"
            + "for @r in (create view from T where Qty > 1) do @s = @s + @r.Qty; select Name from T where Qty = @s - 2", false)));
        // i = 1 gives @s = 1, i = 2 is skipped, i = 3 gives @s = 4, and i = 4 stops the loop. Qty
        // = 4 - 1 = 3 selects a.
        Assert.Equal(new[] { "a" }, Names(m.ExecuteSQL("declare @i : Integer; declare @s : Integer; @s = 0;"
            + "for @i in [1, 2, 3, 4] do (if @i = 2 then continue; if @i = 4 then break; @s = @s + @i); select Name from T where Qty = @s - 1", false)));

        // A parsed script is written back as text: a one-word source stays unbracketed.
        Assert.StartsWith("for @r in T do", TSQLParser.ParseSQL("for @r in T do break").GetSQLText());
        Assert.StartsWith("for @r in (select", TSQLParser.ParseSQL("for @r in (select * from T) do break").GetSQLText());

        // Update without its Set keyword gives a message naming Set. The next two scripts have
        // more values than fields and an unknown table.
        Assert.Contains("Set", Assert.ThrowsAny<BRITETIXException>(() => m.ExecuteSQL("update T Qty = 1", false)).Message);
        Assert.ThrowsAny<BRITETIXException>(() => m.ExecuteSQL("insert into T (Qty) values (1, 2)", false));
        Assert.ThrowsAny<BRITETIXException>(() => m.ExecuteSQL("select Name from Roof", false));
        // None of the refused scripts changed T's three records.
        Assert.Equal(3, t.RecordCount);
    }

    [Fact]
    public void VariablesAreRegisteredFoundAndReadInExpressionsAndSql()
    {
        TGSPModel m = Filled(out TGSPTable t);
        IGSPVariable v = m.RegisterVar("Limit", TGEPDataType.dtInteger);
        v.Value.AsInteger = 2;
        // The lookup ignores case.
        Assert.Same(v, m.FindVar("limit"));
        // Qty <= 2 matches b (1) and c (2). The next line gives a's 3 + 2 - 1 = 4.
        Assert.Equal(2, t.CreateRecordList("Qty <= @Limit").Count);
        Assert.Equal(4, t[0].EvalExpr("Qty + @Limit - 1").AsFloat);
        Assert.Equal(new[] { "b" }, Names(m.ExecuteSQL("select Name from T where Qty < @Limit", false)));

        // A second variable of the same code hides the first until it is disposed.
        IGSPVariable inner = m.RegisterVar("@Limit", TGEPDataType.dtInteger);
        inner.Value.AsInteger = 9;
        Assert.Equal(3, t.CreateRecordList("Qty <= @Limit").Count);
        inner.Dispose();
        Assert.Same(v, m.FindVar("Limit"));
        v.Dispose();
        Assert.Null(m.FindVar("Limit"));
    }

    // Master T (filtered by a parameter, two fields) and detail D (ID, Qty, Name, MID), whose
    // records follow the masters taken.
    [Fact]
    public void SubModelTakesTheNamedFieldsAndTheRecordsItsParametersSelect()
    {
        TGSPModel m = Filled(out TGSPTable t);
        m.ExecuteSQL("create table D (ID:[FieldKind=fkPrimaryKey;DataType=dtLongInt], Qty:[DataType=dtLongInt], Name,"
            + " MID:[FieldKind=fkForeignKey;MasterTableName=T])", false);
        // Each detail row points at its master through MID. 'db' belongs to b, which the master
        // filter drops.
        m.ExecuteSQL("insert into D (Name, MID) values ('da', 0); insert into D (Name, MID) values ('db', 1); insert into D (Name, MID) values ('dc', 7)", false);

        TGSPSubModelInfo info = (TGSPSubModelInfo)BRITETIXEngine.Instance().CreateSubModelInfo();
        // The filter below reads this parameter as @MinQty.
        info.Parameters.Add(new TGSPSubModelParameter(info.Parameters, "MinQty", TGEPDataType.dtInteger));
        info.Parameters[0].AsInteger = 2;
        TGSPSubModelTableInfo master = info.TableInfos.Add("DB", "T");
        // With MinQty 2, the masters a (Qty 3) and c (Qty 2) are taken and b (Qty 1) is left out.
        master.Filter = "Qty >= @MinQty";
        foreach (string name in new[] { "ID", "Name" })
            master.FieldInfos.Add(new TGSPSubModelFieldInfo(info.TableInfos) { FieldName = name });
        TGSPSubModelTableInfo detail = info.TableInfos.Add("DB", "D");
        detail.FilterByMasterFieldNames.Add("MID");
        // "*" takes every field of D.
        detail.FieldInfos.Add(new TGSPSubModelFieldInfo(info.TableInfos) { FieldName = "*" });
        TGSPModel sub = m.CreateSubModel((IGSPSubModelInfo)info, false, false, true);
        Assert.Equal(new[] { "a", "c" }, Names(sub[0].TableByName("T")));
        Assert.Equal(2, sub[0].TableByName("T").TableSchema.FieldSchemas.Count);
        Assert.Equal(new[] { "da", "dc" }, Names(sub[0].TableByName("D")));
        // The parameter is not left behind as a model variable.
        Assert.Null(m.FindVar("MinQty"));
    }

    /// <summary>
    /// Writes each notification to Log as short text. Sender keeps the view that sent the last
    /// field update.
    /// </summary>
    class Observer : IGSPViewObserver
    {
        public List<string> Log = new List<string>();
        public void OnInsertRecord(IGSPView AView, int AIndex) { Log.Add("+" + AIndex); }
        public void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord) { Log.Add("-" + ARecord.GetAsString("Name")); }
        public void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex) { Log.Add(AFromIndex + ">" + AToIndex); }
        public IGSPView Sender;
        public void OnUpdateField(IGSPView AView, IGSPField AField) { Log.Add(AField.FieldName); Sender = AView; }
        public void OnRebuild(IGSPView AView) { Log.Add("rebuild"); }
        public void OnException(Exception AExceptObject) { Log.Add("error"); }
        public void OnBeginUpdate() { }
        public void OnEndUpdate() { }
    }

    [Fact]
    public void ViewObserversAreToldOfChangesUnlessLocked()
    {
        TGSPModel m = Filled(out TGSPTable t);
        IGSPView view = t.CreateView("Qty < 5");
        Observer o = new Observer();
        view.AttachObserver(o);
        // A static view next to the filtered one; its observer f is only checked for the sender of
        // an edit.
        IGSPView fixedView = t.CreateStaticView("Qty < 5");
        Observer f = new Observer();
        fixedView.AttachObserver(f);
        // A record entering a filtered view rebuilds it; edits and removals are told one by one.
        TGSPRecord d = Add(t, 4, "d");
        Assert.Equal("rebuild", o.Log[0]);
        o.Log.Clear();
        // a (Qty 3) is inside the view, so renaming it is reported as "Name". Removing d is
        // reported as "-d".
        t[0].SetAsString("Name", "x");
        t.Remove(d);
        Assert.Equal(new[] { "Name", "-d" }, o.Log.ToArray());
        // A view's observers are told of an edit by the view they watch, not by its table.
        Assert.Same(fixedView, f.Sender);

        o.Log.Clear();
        // While observers are locked nothing reaches them. The notifications arrive after
        // EndLockObservers.
        m.BeginLockObservers();
        t[0].SetAsString("Name", "y");
        Assert.Empty(o.Log);
        m.EndLockObservers();
        Assert.NotEmpty(o.Log);
        // The view's wrapper disposes the view from its finalizer, so it must outlive the checks.
        GC.KeepAlive(view);
    }

    [Fact]
    public void ModelAndDatabaseEventsFireAndARefusalStopsTheChange()
    {
        TGSPModel m = Filled(out TGSPTable t);
        List<string> log = new List<string>();
        IGSPModelEventContainer model = m.ModelEventContainer;
        // Refuses every switch to design mode, so setting gmDesign below leaves the model in
        // runtime.
        model.BeforeModeChangeEventList.Attach((IGSPModel sender, TGSPMode mode, ref bool ok) => ok = mode != TGSPMode.gmDesign);
        model.AfterModeChangeEventList.Attach((sender, old) => log.Add("mode"));
        // Refuses every sub-model, so CreateSubModel at the end returns null.
        model.BeforeGetSubModelEventList.Attach((IGSPModel sender, IGSPSubModelInfo info, ref bool ok) => ok = false);
        // A database named "No" is refused and fires no after-insert event.
        m.DatabaseEventContainer.BeforeInsertEventList.Attach((int i, IGSPDatabase db, ref bool ok) => ok = db.Name != "No");
        m.DatabaseEventContainer.AfterInsertEventList.Attach(db => log.Add("+" + db.Name));
        m.DatabaseEventContainer.AfterDeleteEventList.Attach(db => log.Add("-" + db.Name));

        m.Mode = TGSPMode.gmDesign;
        Assert.Equal(TGSPMode.gmRuntime, m.Mode);
        m.Add(m.New("Yes"));
        m.Add(m.New("No"));
        Assert.Null(m.FindDatabase("No"));
        m.Remove("Yes");
        m.Mode = TGSPMode.gmLoad;
        // The refused switch to design logged nothing. Only the allowed switch to gmLoad logged
        // "mode".
        Assert.Equal(new[] { "+Yes", "-Yes", "mode" }, log);
        m.Mode = TGSPMode.gmRuntime;
        Assert.Null(m.CreateSubModel(BRITETIXEngine.Instance().CreateSubModelInfo(), false, false, true));
    }
}
