/*
 * Drives the engine through its interfaces on a model with database Cfg and table ElementType,
 * filled with three rows: Wall (1, false), Door (2, true) and Window (2, false). Each test builds
 * its own model, then queries, edits, saves or reloads it, or loads hand-written or unreadable
 * files and checks the engine's errors. The save tests write to unique files under the temp folder
 * and delete them in finally blocks, and one test changes the current directory and restores it.
 * Label = Name + '!' is used after edits and reloads to show that calc fields are still computed.
 */
using System;
using System.IO;
using System.Text;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Xunit;

// Create, load, query, edit and save a model through BRITETIXEngine.Instance() and
// BRITETIXModelHelper, the way the add-in uses the engine.
public class EngineTests
{
    /// <summary>
    /// Structure edit: the caller has to put the model or temp table into design mode first.
    /// </summary>
    static IGSPFieldSchema AddField(IGSPTable table, TGSPFieldKind kind, string name, TGSPDataType type)
    {
        IGSPFieldSchema f = table.TableSchema.FieldSchemas.Add(kind);
        f.FieldName = name;
        f.DataType = type;
        return f;
    }

    // Database "Cfg" with ElementType (ID, Name, Kind, IsBlur, Label = Name + '!'), in runtime.
    static IGSPModel CreateCfgModel()
    {
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        model.Mode = TGSPMode.gmDesign;
        IGSPDatabase db = model.New("Cfg");
        model.Add(db);
        IGSPTable table = db.Tables.New(TGSPTableKind.tkNormalTable);
        table.TableSchema.Name = "ElementType";
        AddField(table, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(table, TGSPFieldKind.fkNormalData, "Name", TGSPDataType.dtString);
        AddField(table, TGSPFieldKind.fkNormalData, "Kind", TGSPDataType.dtLongInt);
        AddField(table, TGSPFieldKind.fkNormalData, "IsBlur", TGSPDataType.dtBoolean);
        ((IGSPCalcFieldSchema)AddField(table, TGSPFieldKind.fkCalc, "Label", TGSPDataType.dtString)).CalcExpr = "Name + '!'";
        db.Tables.Add(table);
        // In runtime, appended records get their Label calculated.
        model.Mode = TGSPMode.gmRuntime;
        return model;
    }

    static IGSPRecord AddRow(IGSPTable table, string name, int kind, bool blur)
    {
        IGSPRecord r = table.NewRecord();
        r.SetAsString("Name", name);
        r.SetAsInteger("Kind", kind);
        r.SetAsBoolean("IsBlur", blur);
        table.Append(r);
        return r;
    }

    static IGSPTable Filled()
    {
        IGSPTable t = CreateCfgModel().GetDatabases(0).TableByName("ElementType");
        AddRow(t, "Wall", 1, false);
        AddRow(t, "Door", 2, true);
        AddRow(t, "Window", 2, false);
        return t;
    }

    [Fact]
    public void CreateModel_TablesWithKeyNormalAndCalcFields()
    {
        IGSPTable t = Filled();
        Assert.Equal(3, t.RecordCount);
        IGSPRecord door = t[1];
        // FindByID returns the same record object, and every record gets its own ID.
        Assert.Equal("Door!", door.GetAsString("Label"));
        Assert.Same(door, t.FindByID(door.ID));
        Assert.True(t[0].ID != t[2].ID);
    }

    // A program that evaluates a GEP expression before its first model; a fresh AppDomain, because
    // the engines are statics that the other tests have already made.
    [Fact]
    public void CreateModel_AfterAGEPExpression()
    {
        // The new domain takes the current setup information, so it can load the same assemblies.
        // An exception thrown there fails the test, and the domain is unloaded even then.
        AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(GEPExpressionThenModel);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    /// <summary>
    /// Runs in the fresh domain: the GEP parser is used first, and then a model must still
    /// calculate Label.
    /// </summary>
    static void GEPExpressionThenModel()
    {
        IGEPParser p = TGEPEngineSvr.GEPEngine().CreateParser();
        p.SetExpression("1 + 1");
        p.Evaluate();
        if (Filled()[1].GetAsString("Label") != "Door!")
            throw new Exception("wrong calc value");
    }

    [Fact]
    public void Query_FiltersLocateAndViews()
    {
        IGSPTable t = Filled();
        // Only Door matches both terms. IsBlur = False matches Wall and Window.
        IGSPRecordList list = t.CreateRecordList("(Kind = 2) and (Name = 'Door')");
        Assert.Equal(1, list.Count);
        Assert.Equal("Door", list[0].GetAsString("Name"));
        Assert.Equal(2, t.CreateRecordList("IsBlur = False").Count);
        Assert.Equal("Window", t.Locate("Name", "Window").GetAsString("Name"));
        // Locate gives null when no record matches.
        Assert.Null(t.Locate("Name", "Roof"));
        IGSPView view = t.CreateView("Kind = 2");
        Assert.Equal(2, view.RecordCount);
        // The view holds Door and Window. Sorting by name puts Door first, and Move(0, 1) puts
        // Window back in front.
        view.Sort("Name");
        Assert.Equal("Door", view[0].GetAsString("Name"));
        view.Move(0, 1);
        Assert.Equal("Window", view[0].GetAsString("Name"));
    }

    // Locate compares an Int64 field with the value sought.
    [Fact]
    public void Query_LocateByAnInt64Field()
    {
        IGSPModel model = CreateCfgModel();
        IGSPTable t = model.GetDatabases(0).TableByName("ElementType");
        // The new field needs design mode, and the switch back compiles it.
        model.Mode = TGSPMode.gmDesign;
        AddField(t, TGSPFieldKind.fkNormalData, "Size", TGSPDataType.dtInt64);
        model.Mode = TGSPMode.gmRuntime;
        AddRow(t, "Wall", 1, false).SetAsInt64("Size", 7);
        IGSPRecord big = AddRow(t, "Door", 2, true);
        big.SetAsInt64("Size", 5000000000L);
        // The value sought is beyond 32 bits, and Locate still finds the record object itself.
        Assert.Same(big, t.Locate("Size", 5000000000L));
    }

    // What the WinForm data source and evaluator rest on: a view sorted by a text field is sought
    // by a bare key, and a field read through an expression gives its value.
    [Fact]
    public void SeekByTextKeyAndValueOfAFieldExpression()
    {
        IGSPTable t = Filled();
        // Sorted by name, the rows read Door, Wall, Window, so Seek finds Wall at index 1.
        IGSPView view = t.CreateStaticView();
        view.Sort("Name");
        Assert.Equal(1, view.Seek("Wall", TGSPSeekOption.gsoFirst));
        Assert.Equal("Door", t[1].EvalExpr("Name").AsVariant);
        // Equal on object compares with the boxed value, so Kind must come back as an int 2.
        Assert.Equal(2, t[1].EvalExpr("Kind").AsVariant);
    }

    // A temp table written by the table XML writer reads back through the reader.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TempTableXml_WrittenAndReadBack(bool compress)
    {
        // A temp table has its own mode and no model.
        IGSPTable t = BRITETIXEngine.Instance().CreateTempTable("Temp");
        t.Mode = TGSPMode.gmDesign;
        AddField(t, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Name", TGSPDataType.dtString);
        t.Mode = TGSPMode.gmRuntime;
        // The comma inside "Door, single" has to survive the written records.
        foreach (string name in new[] { "Wall", "Door, single" })
        {
            IGSPRecord r = t.NewRecord();
            r.SetAsString("Name", name);
            t.Append(r);
        }
        Braletor.Common.Xml.IXMLDocument doc = Braletor.Common.Xml.XMLUtils.Create();
        BRITETIXEngine.Instance().CreateTableXMLWriter().Write(doc, t, compress);
        // The second table gets no fields of its own; the reader takes both schema and records
        // from the document.
        IGSPTable t2 = BRITETIXEngine.Instance().CreateTempTable();
        BRITETIXEngine.Instance().CreateTableXMLReader().Read(doc, t2);
        Assert.Equal(2, t2.RecordCount);
        Assert.Equal("Door, single", t2[1].GetAsString("Name"));
    }

    [Fact]
    public void Edit_InsertRemoveAndBatchRemove()
    {
        IGSPTable t = Filled();
        IGSPRecord roof = t.NewRecord();
        roof.SetAsString("Name", "Roof");
        t.Insert(0, roof);
        Assert.Equal("Roof", t[0].GetAsString("Name"));
        // Editing after the insert recalculates Label to "Slab!".
        roof.SetAsString("Name", "Slab");
        Assert.Equal("Slab!", t[0].GetAsString("Label"));
        t.Remove(roof);
        Assert.Equal(3, t.RecordCount);
        // Removes Door and Window, which have Kind 2, in one call and leaves Wall.
        t.Database.Model.BatchRemoveRecord(t.CreateRecordList("Kind = 2"));
        Assert.Equal(1, t.RecordCount);
        Assert.Equal("Wall", t[0].GetAsString("Name"));
    }

    // A blob field set and read by its name.
    [Fact]
    public void Edit_BlobFieldByName()
    {
        IGSPTable t = BRITETIXEngine.Instance().CreateTempTable("Temp");
        t.Mode = TGSPMode.gmDesign;
        AddField(t, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Data", TGSPDataType.dtBlob);
        t.Mode = TGSPMode.gmRuntime;
        IGSPRecord r = t.NewRecord();
        r.SetAsBlob("Data", new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, r.GetAsBlob("Data"));
    }

    // A signed ShortInt field holds a negative value: it, and calc fields of the small integer
    // types, read as a float and an Int64, and it and the other small integers survive the
    // compressed (binary record) table XML.
    [Fact]
    public void Edit_NegativeShortInt()
    {
        IGSPTable t = BRITETIXEngine.Instance().CreateTempTable("Temp");
        t.Mode = TGSPMode.gmDesign;
        AddField(t, TGSPFieldKind.fkPrimaryKey, "ID", TGSPDataType.dtLongInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Level", TGSPDataType.dtShortInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Depth", TGSPDataType.dtSmallInt);
        AddField(t, TGSPFieldKind.fkNormalData, "Width", TGSPDataType.dtWord);
        ((IGSPCalcFieldSchema)AddField(t, TGSPFieldKind.fkCalc, "Same", TGSPDataType.dtShortInt)).CalcExpr = "Level";
        ((IGSPCalcFieldSchema)AddField(t, TGSPFieldKind.fkCalc, "Twice", TGSPDataType.dtSmallInt)).CalcExpr = "Level * 2";
        t.Mode = TGSPMode.gmRuntime;
        IGSPRecord r = t.NewRecord();
        // -5 is signed for ShortInt, -300 for SmallInt, and 60000 is above the Int16 range for
        // Word. Twice = -5 * 2 = -10.
        r.SetAsInteger("Level", -5);
        r.SetAsInteger("Depth", -300);
        r.SetAsInteger("Width", 60000);
        t.Append(r);
        Assert.Equal(-5.0, r.GetAsFloat("Level"));
        Assert.Equal(-5L, r.GetAsInt64("Level"));
        Assert.Equal(-5.0, r.GetAsFloat("Same"));
        Assert.Equal(-10.0, r.GetAsFloat("Twice"));
        Braletor.Common.Xml.IXMLDocument doc = Braletor.Common.Xml.XMLUtils.Create();
        // Compressed, so the reread values come from the binary record form.
        BRITETIXEngine.Instance().CreateTableXMLWriter().Write(doc, t, true);
        IGSPTable t2 = BRITETIXEngine.Instance().CreateTempTable();
        BRITETIXEngine.Instance().CreateTableXMLReader().Read(doc, t2);
        Assert.Equal(-5, t2[0].GetAsInteger("Level"));
        Assert.Equal(-5.0, t2[0].GetAsFloat("Level"));
        Assert.Equal(-300.0, t2[0].GetAsFloat("Depth"));
        Assert.Equal(60000L, t2[0].GetAsInt64("Width"));
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void SaveToXml_AndReload(bool compress, bool encrypt)
    {
        IGSPTable t = Filled();
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        try
        {
            BRITETIXModelHelper.SaveModelToXMLFile(t.Database.Model, file, compress, encrypt);
            // An encrypted file does not start with the XML declaration; a plain one does.
            Assert.Equal(!encrypt, File.ReadAllText(file).StartsWith("<?xml "));
            IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
            BRITETIXModelHelper.LoadModelFromFile(model, file, true, false);
            IGSPTable t2 = model.GetDatabases(0).TableByName("ElementType");
            Assert.Equal(3, t2.RecordCount);
            // The reloaded records keep the IDs of the originals.
            Assert.Equal("Door", t2.FindByID(t[1].ID).GetAsString("Name"));
            Assert.True(t2.FindByID(t[1].ID).GetAsBoolean("IsBlur"));
        }
        finally
        {
            File.Delete(file);
        }
    }

    // The add-in may save to a bare file name, which lands in the current directory.
    [Fact]
    public void SaveToBareFileName()
    {
        IGSPTable t = Filled();
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string cwd = Environment.CurrentDirectory;
        try
        {
            // The file names are bare, so both files are written in the current folder, which is
            // dir here.
            Environment.CurrentDirectory = dir;
            BRITETIXModelHelper.SaveModelToXMLFile(t.Database.Model, "Cfg.BRITETIX", false, false);
            BRITETIXModelHelper.SaveModelToBinFile(t.Database.Model, "Cfg.bin", false);
            Assert.True(File.Exists(Path.Combine(dir, "Cfg.BRITETIX")) && File.Exists(Path.Combine(dir, "Cfg.bin")));
        }
        finally
        {
            // Restored before the delete, so dir is no longer the current directory when it is
            // removed.
            Environment.CurrentDirectory = cwd;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void SaveToBinaryStream_AndReload()
    {
        IGSPTable t = Filled();
        MemoryStream ms = new MemoryStream();
        BRITETIXModelHelper.SaveModelToBinStream(t.Database.Model, ms, true);
        // Writing leaves the position at the end, so it is rewound before reading.
        ms.Position = 0;
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        BRITETIXModelHelper.LoadModelFromStream(model, ms, false, false);
        IGSPTable t2 = model.GetDatabases(0).TableByName("ElementType");
        Assert.Equal(new[] { "Wall", "Door", "Window" }, new[] { t2[0].GetAsString("Name"), t2[1].GetAsString("Name"), t2[2].GetAsString("Name") });
        Assert.Equal("Door!", t2[1].GetAsString("Label"));
        Assert.Equal("Roof!", AddRow(t2, "Roof", 3, false).GetAsString("Label"));   // the reloaded model is in runtime
    }

    // A custom macro's ExtData is saved as itself and read back.
    [Fact]
    public void SaveToXml_KeepsACustomMacrosExtData()
    {
        IGSPTable t = Filled();
        // A custom macro can only be added in design mode.
        t.Database.Model.Mode = TGSPMode.gmDesign;
        IGSPCustomMacroDef macro = t.TableSchema.CustomMacroDefs.Insert();
        macro.Code = "M";
        macro.ValueExpr = "3";
        macro.ExtData = "ext";
        t.Database.Model.Mode = TGSPMode.gmRuntime;
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        try
        {
            BRITETIXModelHelper.SaveModelToXMLFile(t.Database.Model, file, false, false);
            IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
            BRITETIXModelHelper.LoadModelFromFile(model, file, false, false);
            Assert.Equal("ext", model.GetDatabases(0).TableByName("ElementType").TableSchema.CustomMacroDefs[0].ExtData);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // Clearing a model is recorded as a command that undoes and redoes.
    [Fact]
    public void ClearModel_UndoAndRedo()
    {
        TGSPModel model = (TGSPModel)Filled().Database.Model;
        // Takes the pending commands, so the next FetchCommand holds only the Clear.
        model.FetchCommand();
        model.Clear();
        IGSPCommand cmd = model.FetchCommand();
        // Undo brings the databases back with their records. Redo clears them again.
        cmd.Undo();
        Assert.Equal("Door", model[0].TableByName("ElementType")[1].GetAsString("Name"));
        cmd.Redo();
        Assert.Equal(0, model.DatabaseCount);
    }

    // A table value as text (Base64 of the table XML) reads back into a table.
    [Fact]
    public void TableValueAsText_ReadsBack()
    {
        TGEPTableData data = new TGEPTableData();
        data.AsInterface = Filled();
        TGEPTableData copy = new TGEPTableData();
        // Assigning the text to a second wrapper reads a new table back out of it.
        copy.AsString = data.AsString;
        IGSPTable t2 = (IGSPTable)copy.AsInterface;
        Assert.Equal(3, t2.RecordCount);
        Assert.Equal("Door", t2[1].GetAsString("Name"));
    }

    // A file written by hand in the reader's format, as the add-in's configuration files are.
    static IGSPTable LoadXml(string fields, string records, bool simple)
    {
        // Puts the given field schemas after the ID field. Records use Format 1, with
        // comma-separated values in field order and text in single quotes.
        string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
            + "<BRITETIXModel xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\" DataFormatVersion=\"2.3.11\">"
            + "<a:Name>Revit2BIM5DCfg</a:Name><a:Mode>2</a:Mode>"
            + "<c:Databases><o:Database><a:Name>Cfg</a:Name><c:Tables>"
            + "<o:Table TableKind=\"0\"><o:TableSchema><a:Name>ElementType</a:Name><c:FieldSchemas>"
            + "<o:FieldSchema FieldKind=\"0\"><a:FieldName>ID</a:FieldName><a:DataType>2</a:DataType></o:FieldSchema>"
            + fields + "</c:FieldSchemas></o:TableSchema>"
            + "<o:TableData><c:Records Format=\"1\">" + records + "</c:Records></o:TableData></o:Table>"
            + "</c:Tables></o:Database></c:Databases></BRITETIXModel>";
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        // Written as UTF-8 without a byte-order mark.
        File.WriteAllBytes(file, new UTF8Encoding(false).GetBytes(xml));
        try
        {
            IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
            BRITETIXModelHelper.LoadModelFromFile(model, file, simple, false);
            // The table is found under the lower-case name "elementtype".
            return model.GetDatabases(0).TableByName("elementtype");
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void LoadHandWrittenXml()
    {
        // Name has a StrLength and no DataType. The IsBlur value 1 reads back as true, and the
        // quotes keep the comma in 'Door, single'.
        IGSPTable t = LoadXml("<o:FieldSchema FieldKind=\"2\"><a:FieldName>Name</a:FieldName><a:StrLength>255</a:StrLength></o:FieldSchema>"
            + "<o:FieldSchema FieldKind=\"2\"><a:FieldName>IsBlur</a:FieldName><a:DataType>1</a:DataType></o:FieldSchema>",
            "<o:Record>1,'Wall',0</o:Record><o:Record>7,'Door, single',1</o:Record>", true);
        Assert.Equal(2, t.RecordCount);
        Assert.Equal("Door, single", t.FindByID(7).GetAsString("Name"));
        Assert.True(t.FindByID(7).GetAsBoolean("IsBlur"));
        Assert.Equal(1, t.CreateRecordList("(ID = 1) and (IsBlur = False)").Count);
    }

    // In simple mode an expression field is read as "_Qty_Value" plus a text field "Qty" with the
    // expression, so the fields after it move one place on.
    [Fact]
    public void LoadHandWrittenXml_SimpleModeExpressionField()
    {
        IGSPTable t = LoadXml("<o:FieldSchema FieldKind=\"4\"><a:FieldName>Qty</a:FieldName><a:DataType>2</a:DataType></o:FieldSchema>"
            + "<o:FieldSchema FieldKind=\"2\"><a:FieldName>Name</a:FieldName></o:FieldSchema>",
            "<o:Record>1,5:'2+3','Wall'</o:Record>", true);
        IGSPRecord r = t.FindByID(1);
        Assert.Equal(5, r.GetAsInteger("_Qty_Value"));
        Assert.Equal("2+3", r.GetAsString("Qty"));
        Assert.Equal("Wall", r.GetAsString("Name"));
    }

    [Fact]
    public void WrongFilterOrMissingTable_RaiseTheEnginesError()
    {
        IGSPTable t = Filled();
        // TableByName throws for a missing table, where FindTable gives null.
        Assert.ThrowsAny<BRITETIXException>(() => t.Database.TableByName("Roof"));
        // A syntax error comes from the GEP parser; an unknown field comes from the engine.
        Assert.ThrowsAny<EGEPError>(() => t.CreateRecordList("(Kind = "));
        Assert.ThrowsAny<BRITETIXException>(() => t.CreateRecordList("Height = 1"));
    }

    // Reading the data of a file into a model whose table the file does not hold.
    [Fact]
    public void ReadDataOfAMissingTable_RaisesTheEnginesError()
    {
        IGSPTable t = Filled();
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        try
        {
            BRITETIXModelHelper.SaveModelToXMLFile(t.Database.Model, file, false, false);
            // After the rename the model expects a table Roof, which the saved file does not hold,
            // and the error names it.
            t.Database.Model.Mode = TGSPMode.gmDesign;
            t.TableSchema.Name = "Roof";
            var ex = Assert.ThrowsAny<BRITETIXException>(() => BRITETIXEngine.Instance().CreateModelXMLReader().ReadData(file, t.Database.Model));
            Assert.Contains("Roof", ex.Message);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // A file that is no model, neither XML, binary nor encrypted.
    [Fact]
    public void LoadJunkFile_RaisesTheEnginesError()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".BRITETIX");
        File.WriteAllText(file, "this is no model, only some junk text");
        try
        {
            IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
            // Text that is no model in any of the formats fails to load with the engine's error.
            Assert.ThrowsAny<BRITETIXException>(() => BRITETIXModelHelper.LoadModelFromFile(model, file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    // A sub-model's table flags set to true survive a save to XML and a load.
    [Fact]
    public void SubModelInfoXml_KeepsTrueTableFlags()
    {
        TGSPSubModelInfo info = (TGSPSubModelInfo)BRITETIXEngine.Instance().CreateSubModelInfo();
        TGSPSubModelTableInfo table = info.TableInfos.Add("Cfg", "ElementType");
        // All three flags are set to true, and each has to read back true.
        table.IsPropTable = true;
        table.DiscardMacroDefs = true;
        table.IsIntersectionSet = true;
        Braletor.Common.Xml.IXMLDocument doc = Braletor.Common.Xml.XMLUtils.Create(true, true);
        info.SaveToXML(doc);
        TGSPSubModelInfo copy = (TGSPSubModelInfo)BRITETIXEngine.Instance().CreateSubModelInfo();
        copy.LoadFromXML(doc);
        Assert.True(copy.TableInfos[0].IsPropTable);
        Assert.True(copy.TableInfos[0].DiscardMacroDefs);
        Assert.True(copy.TableInfos[0].IsIntersectionSet);
    }

    // A sub-model parameter made without an owner list takes the engine's data types.
    [Fact]
    public void SubModelParameterWithoutOwner()
    {
        // Made without an owner list, the parameter still holds and returns its value.
        TGSPSubModelParameter p = new TGSPSubModelParameter("MinQty", TGEPDataType.dtInteger);
        p.AsInteger = 2;
        Assert.Equal(2, p.Value.AsInteger);
    }
}
