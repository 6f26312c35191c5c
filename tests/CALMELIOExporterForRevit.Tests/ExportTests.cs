/*
 * Runs the exporter end to end. Helpers build an in-memory Revit document, and LoadRules copies
 * the shipped English config into a fresh temp folder with one text replaced. Export then drives
 * the wizard by reaching its private dialogs, fields and click handlers through reflection, and
 * the written E5D file is read back as XML. Timers close the modal dialogs the wizard and config
 * dialog open, so the calls return. The class sits in the "App" collection because App.Rules,
 * App.Manager and the storage path are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using Xunit;

// in the collection of AddInTests: both use App's static state
[Collection("App")]
public class ExportTests
{
    /// <summary>
    /// This is millimetres per foot. Model lengths are in feet, so 100 / FT2MM is 100 mm expressed
    /// in feet.
    /// </summary>
    const double FT2MM = 304.8;

    /// <summary>
    /// Registers the element, gives it a Workset parameter, and adds a Family name only when one is
    /// passed. It then sets the type and level when given, and returns the same element so that
    /// calls can nest.
    /// </summary>
    static T Add<T>(Document doc, T element, Element type = null, string family = null, Level level = null) where T : Element
    {
        doc.AddElement(element);
        // every Revit element carries its workset id, and a type its family name
        element.AddParameter(new Parameter(new InternalDefinition("Workset", BuiltInParameterGroup.INVALID, BuiltInParameter.ELEM_PARTITION_PARAM), 0));
        if (family != null)
            element.AddParameter(new Parameter(new InternalDefinition("Family", BuiltInParameterGroup.INVALID, BuiltInParameter.ALL_MODEL_FAMILY_NAME), family));
        if (type != null)
            element.ChangeTypeId(type.Id);
        if (level != null)
            element.LevelId = level.Id;
        return element;
    }

    /// <summary>
    /// Builds an axis-aligned box extruded upward from z = 0 by height, with its corners given in
    /// feet.
    /// </summary>
    static GeometryElement Box(double x0, double y0, double x1, double y1, double height)
    {
        return new GeometryElement(new[] { Solid.CreateExtrusion(new[] { new XYZ(x0, y0, 0), new XYZ(x1, y0, 0), new XYZ(x1, y1, 0), new XYZ(x0, y1, 0) }, new XYZ(0, 0, height)) });
    }

    /// <summary>
    /// Each call creates its own Family and a symbol named "T" that carries the family name. The
    /// instance on the level gets a 1 × 1 × 10 box spanning x to x+1 and y 2 to 3.
    /// </summary>
    static FamilyInstance Instance(Document doc, string family, Level level, double x)
    {
        FamilySymbol symbol = Add(doc, new FamilySymbol(Add(doc, new Family { Name = family })) { Name = "T" }, null, family);
        FamilyInstance instance = Add(doc, new FamilyInstance(), symbol, null, level);
        instance.SetGeometry(Box(x, 2, x + 1, 3, 10));
        return instance;
    }

    /// <summary>
    /// Invokes a private event handler with a null sender and EventArgs.Empty, as a click would. If
    /// the method is missing, GetMethod returns null and the test fails with a
    /// NullReferenceException.
    /// </summary>
    static object Call(object target, string method)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { null, EventArgs.Empty });
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // loads the shipped English rules with one text replaced; returns the folder
    static string LoadRules(string oldText, string newText)
    {
        // A new folder per call keeps each test's rules apart. Replace changes every occurrence of
        // oldText, and identical texts simply copy the shipped config. The config file is named
        // "Revit2BIM5DCfg_EN.BRITETIX", so with s_bIsChinese false, reInitBRITETIX reads the copy
        // from s_path.
        string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Revit2BIM5DCfg_EN.BRITETIX"));
        File.WriteAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX", config.Replace(oldText, newText));
        BRITETIXStorage.s_path = dir;
        App.s_bIsChinese = false;
        App.reInitBRITETIX();
        return dir;
    }

    /// <summary>
    /// The type is named "Exterior" in family "Basic Wall". Its layers are 100 mm of the given
    /// function on the outside, then 200 mm of structure, for 300 mm in all.
    /// </summary>
    static WallType NewWallType(Document doc, MaterialFunctionAssignment outer)
    {
        WallType wallType = Add(doc, new WallType { Name = "Exterior" }, null, "Basic Wall");
        wallType.SetCompoundStructure(new CompoundStructure(new[] {
            new CompoundStructureLayer(100 / FT2MM, outer, ElementId.InvalidElementId),
            new CompoundStructureLayer(200 / FT2MM, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }));
        return wallType;
    }

    [Fact]
    public void HandleRuleTellsExactAmbiguousFuzzyAndUnknownElements()
    {
        // a wall finish rule for the walls with a finish layer, and a fuzzy column rule for "Box"
        const string pipeRule = "<o:Record>7,'系统族:Pipe Types','true',6006,0,0,,1</o:Record>";
        // The two records are inserted right after the existing pipe record, so the rest of the
        // config stays as shipped.
        LoadRules(pipeRule, pipeRule + "<o:Record>8,'系统族:Basic Wall','layer finish1',3003,0,0,,1</o:Record><o:Record>9,'Box','true',1042,1,0,,1</o:Record>");
        Document doc = new Document("model", "");

        ElementData plain = App.Rules.HandleRule(Add(doc, new Wall(), NewWallType(doc, MaterialFunctionAssignment.Substrate)));
        // The Substrate wall has no Finish1 layer, so only the shipped wall rule matches and flag
        // 0 comes with a single ResRule. The Finish1 wall also meets the added layer rule, which
        // gives flag 2, two candidates in VecRule and no ResRule.
        Assert.Equal(0, plain.GetFlagRule());
        Assert.Equal(GeoPool.ElementTypeEnum.墙, plain.ResRule.ElementType);
        ElementData finished = App.Rules.HandleRule(Add(doc, new Wall(), NewWallType(doc, MaterialFunctionAssignment.Finish1)));
        Assert.Equal(2, finished.GetFlagRule());
        Assert.Null(finished.ResRule);
        Assert.Equal(2, finished.VecRule.size());
        ElementData fuzzy = App.Rules.HandleRule(Instance(doc, "Box", null, 0));
        Assert.Equal(3, fuzzy.GetFlagRule());
        Assert.Equal(GeoPool.ElementTypeEnum.柱, fuzzy.ResRule.ElementType);
        // No rule names the family "Other", so the element stays unknown but keeps its family
        // name.
        ElementData unknown = App.Rules.HandleRule(Instance(doc, "Other", null, 0));
        Assert.False(unknown.IsKnow());
        Assert.Equal("Other", unknown.FamilyName);

        // pipe insulation is exported as its host pipe, which carries it
        Element pipe = Add(doc, new Autodesk.Revit.DB.Plumbing.Pipe(), Add(doc, new Autodesk.Revit.DB.Plumbing.PipeType { Name = "Standard" }, null, "Pipe Types"));
        Autodesk.Revit.DB.Plumbing.PipeInsulation insulation = Add(doc, new Autodesk.Revit.DB.Plumbing.PipeInsulation { HostElementId = pipe.Id });
        // HandleRule switches to the insulation's host. Element_D is the pipe, PipeInsulation_D
        // keeps the insulation, and the rule chosen is the pipe's.
        ElementData insulated = App.Rules.HandleRule(insulation);
        Assert.Same(pipe, insulated.Element_D);
        Assert.Same(insulation, insulated.PipeInsulation_D);
        Assert.Equal(GeoPool.ElementTypeEnum.WaterPipe, insulated.ResRule.ElementType);
    }

    [Fact]
    public void ExportWritesTheBuildingFloorsElementsAxesAndUnknowns()
    {
        // the shipped rules, the wall's picking its two layers
        string dir = LoadRules("'系统族:Basic Wall','true'", "'系统族:Basic Wall','layer finish1 structure'");

        Document doc = new Document("model", "");
        Level l1 = Add(doc, new Level { Name = "L1", ProjectElevation = 0 });
        Level l2 = Add(doc, new Level { Name = "L2", ProjectElevation = 10 });
        // The wall runs 10 ft along x with its orientation pointing to +y. The box below centres
        // its 300 mm thickness on that line, from −150 to +150 mm.
        Wall wall = Add(doc, new Wall { Orientation = new XYZ(0, 1, 0), Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) }, NewWallType(doc, MaterialFunctionAssignment.Finish1), null, l1);
        wall.SetGeometry(Box(0, -150 / FT2MM, 10, 150 / FT2MM, 10));
        // Revit's computed volume (ft³) and a material of the wall's type
        wall.AddParameter(new Parameter(new InternalDefinition("体积", BuiltInParameterGroup.INVALID, BuiltInParameter.HOST_VOLUME_COMPUTED) { ParameterType = ParameterType.Volume }, 10 * 300 / FT2MM * 10));
        doc.GetElement(wall.GetTypeId()).AddParameter(new Parameter(new InternalDefinition("Structural Material", BuiltInParameterGroup.PG_MATERIALS), "Brick", "Brick"));
        Instance(doc, "Concrete-Rectangular-Column", l1, 0);
        Instance(doc, "Box", l1, 5);
        GridType gridType = Add(doc, new GridType { Name = "Bubble" }, null, "Grid");
        Add(doc, new Grid { Name = "A", Curve = Line.CreateBound(new XYZ(0, -5, 0), new XYZ(0, 5, 0)) }, gridType);

        UserOptions.ExportAxisGrid = true;
        // No levels are named, so every floor node is ticked. The axis assertion at the end relies
        // on ExportAxisGrid being set just above.
        XElement root = Export(doc, dir + "model.E5D", "m_radioCivil");
        XElement building = Assert.Single(root.Elements("building"));
        // the levels highest first, as the collector walks them
        Assert.Equal(new[] { "L2", "L1" }, building.Elements("floor").Select(f => (string)f.Attribute("name")));
        XElement floor1 = building.Elements("floor").Last();
        Assert.True((bool)floor1.Attribute("isFirst"));
        // The 3.048 m height matches the 10 ft from L1 up to L2.
        Assert.Equal(3.048, (double)floor1.Attribute("height"), 6);

        XElement[] edos = root.Elements("edo").ToArray();
        XElement wallEdo = edos.Single(e => (string)e.Attribute("name") == "Basic Wall");
        Assert.Equal((string)floor1.Attribute("id"), (string)wallEdo.Attribute("floor"));
        Assert.Contains(wallEdo.Elements("attr"), a => (string)a.Attribute("displayName") == "Type Name" && (string)a.Attribute("value") == "Exterior");
        Assert.Contains(wallEdo.Elements("attr"), a => (string)a.Attribute("displayName") == "Material" && (string)a.Attribute("value") == "Brick");
        Assert.Equal(3.048 * 0.3 * 3.048, (double)wallEdo.Elements("attr").Single(a => (string)a.Attribute("displayName") == "Volume").Attribute("value"), 6);
        // one mesh a layer: the 100 mm finish outside (y > 50 mm), the structure inside
        XElement[] meshes = wallEdo.Elements("mesh").ToArray();
        Assert.Equal(2, meshes.Length);
        // Ys returns each vertex's y in feet. Multiplying by FT2MM gives the 50..150 mm finish
        // layer on the +y side and the −150..50 mm structure layer.
        double[] ys0 = Ys(meshes[0]), ys1 = Ys(meshes[1]);
        Assert.Equal(50, ys0.Min() * FT2MM, 6);
        Assert.Equal(150, ys0.Max() * FT2MM, 6);
        Assert.Equal(-150, ys1.Min() * FT2MM, 6);
        Assert.Equal(50, ys1.Max() * FT2MM, 6);

        Assert.Single(edos.Single(e => (string)e.Attribute("name") == "Concrete-Rectangular-Column").Elements("mesh"));
        XElement unknown = edos.Single(e => (string)e.Attribute("name") == "Box");
        // These are the shipped rules without the added "Box" rule, so the Box family is written
        // as an unknown edo. Its Type attribute is the unknown text from the resources, and it
        // still has a mesh.
        Assert.Contains(unknown.Elements("attr"), a => (string)a.Attribute("name") == "Type" && (string)a.Attribute("value") == CALMELIOExporterUtil.Properties.Resources.mainForm_unknow);
        Assert.Single(unknown.Elements("mesh"));
        Assert.Equal("A", (string)Assert.Single(root.Descendants("axis")).Attribute("name"));
    }

    // the wizard as the export command runs it: the floors ticked (all when none is named), the export type, a file, Export
    static XElement Export(Document doc, string file, string type, params string[] levels)
    {
        // Handle prepares the wizard for the file, and the floor dialog's private tree and radio
        // buttons are then set. Export must end with the wizard back at step 0 before the dialog
        // is closed and the file is loaded.
        ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new UIDocument(doc)));
        App.Manager.Handle(file, ref commandData);
        SelectFloorForm floors = Field<SelectFloorForm>(App.Manager, "m_dlgFloor");
        // A node is ticked when no levels are named or when its text is among them.
        foreach (TreeNode node in Field<TreeNode>(floors, "m_rootNode").Nodes)
            node.Checked = levels.Length == 0 || levels.Contains(node.Text);
        Field<RadioButton>(floors, type).Checked = true;
        // A WinForms Timer ticks on the UI thread, and the modal dialog's loop keeps pumping
        // messages. Its handler can therefore close the dialog that button_NextStep_Click opens,
        // while leaving the export progress bar open.
        using (Timer timer = new Timer { Interval = 100 })
        {
            // the save dialog is cancelled: the path given to the manager is kept
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is ExportProgressBar)).ToList().ForEach(f => f.Close());
            timer.Start();
            Call(App.Manager, "button_NextStep_Click");
        }
        Call(App.Manager, "button_Exprot_Click");
        Assert.Equal(0, Field<MainForm>(App.Manager, "m_dlgMainForm").CurStep());
        Call(App.Manager, "button_Close_Click");
        return XDocument.Load(file).Root;
    }

    // read by the host's reader: a column on each of two storeys, and a family no rule names
    static XElement[] ExportModel(string type, params string[] levels)
    {
        // The texts are identical, so this only copies the shipped rules into a fresh folder that
        // also holds m.model.
        string dir = LoadRules("'true'", "'true'");
        // The file sets up levels at 0 and 3000, and a 300 × 300 × 3000 column type placed once on
        // each level. It also places one 900-cube instance of family "Tree", which no rule names.
        File.WriteAllText(dir + "m.model", "[Level L1]\nelevation = 0\n[Level L2]\nelevation = 3000\n"
            + "[FamilySymbol C]\nfamily = Concrete-Rectangular-Column\nbox = -150,-150,0 150,150,3000\n[FamilySymbol T]\nfamily = Tree\nbox = 0,0,0 900,900,900\n"
            + "[FamilyInstance C1]\ntype = C\nlevel = L1\nat = 0,0,0\n[FamilyInstance C2]\ntype = C\nlevel = L2\nat = 0,0,3000\n[FamilyInstance T1]\ntype = T\nlevel = L1\nat = 2000,0,0\n");
        // The host's ModelReader is found by assembly-qualified name, and its static Read is
        // invoked with a null target.
        Document doc = (Document)Type.GetType("RevitHost.ModelReader, RevitHost").GetMethod("Read").Invoke(null, new object[] { dir + "m.model" });
        return Export(doc, dir + "m.E5D", type, levels).Elements("edo").ToArray();
    }

    [Fact]
    public void OnlyTheTickedStoreysElementsAreExported()
    {
        // Only L1 is ticked, so of the two columns only C1 is exported.
        Assert.Single(ExportModel("m_radioCivil", "L1"), e => (string)e.Attribute("name") == "Concrete-Rectangular-Column");
    }

    [Fact]
    public void ASiteExportWritesAnUnmappedFamilyAsASiteComponent()
    {
        XElement tree = ExportModel("m_radioSite").Single(e => (string)e.Attribute("name") == "Tree");
        // In a site export the unmapped Tree family gets type 场地构件 instead of being written as
        // unknown.
        Assert.Equal((int)GeoPool.ElementTypeEnum.场地构件, (int)tree.Attribute("type"));
    }

    [Fact]
    public void AColumnsVolumeIsItsBoxVolume()
    {
        XElement column = ExportModel("m_radioCivil").First(e => (string)e.Attribute("name") == "Concrete-Rectangular-Column");
        // 0.3 m × 0.3 m × 3 m = 0.27 m³, matching the column box in m.model.
        Assert.Equal(0.27, (double)column.Elements("attr").Single(a => (string)a.Attribute("displayName") == "Volume").Attribute("value"), 6);
    }

    [Fact]
    public void AConditionSavedInTheConfigDialogIsReloadedByTheNextCommand()
    {
        LoadRules("'true'", "'true'"); // the shipped rules, in a folder of their own
        ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new UIDocument(new Document("model", ""))));
        string message = null;
        Exception error = null;   // held, so that a failure in the dialog fails the test instead of stopping at Mono's error window
        // the dialog ConfigCommand opens: the wall family's condition edited and saved, then closed
        using (Timer boxes = new Timer { Interval = 50 })
        using (Timer timer = new Timer { Interval = 50 })
        {
            // This closes any form whose type name contains "MessageBox", such as one raised while
            // saving.
            boxes.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList().ForEach(f => f.Close());
            timer.Tick += (s, e) =>
            {
                // The timer waits until the config dialog is visible, then stops itself so the
                // edits run only once.
                MetaConfigForm form = Application.OpenForms.OfType<MetaConfigForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                try
                {
                    // Selecting the Wall row fills the family grid. Cell 2 of row 0 holds the
                    // condition. Setting Value from code does not raise CellEndEdit, so the
                    // handler is invoked by hand before saving.
                    Field<DataGridView>(form, "dataGridViewElementType").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Wall").Selected = true;
                    DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                    families.Rows[0].Cells[2].Value = "type = 'x'";
                    form.GetType().GetMethod("dataElement_CellEndEdit_1", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { families, new DataGridViewCellEventArgs(2, 0) });
                    Call(form, "saveToolStripButton_Click");
                }
                catch (Exception ex) { error = ex; }
                form.Close();
            };
            boxes.Start();
            timer.Start();
            new ConfigCommand().Execute(commandData, ref message, null);
        }
        Assert.Null(error);
        // Saving in the dialog leaves App.Rules as it was. The edited condition only shows up
        // after the next Command rebuilds the rules.
        Assert.Equal("true", App.Rules.GetElementRule(GeoPool.ElementTypeEnum.墙).Condition);

        new Command().Execute(commandData, ref message, null);
        Assert.Equal("type = 'x'", App.Rules.GetElementRule(GeoPool.ElementTypeEnum.墙).Condition);
        // Command leaves the export wizard open, so it is closed here.
        Call(App.Manager, "button_Close_Click");
    }

    static double[] Ys(XElement mesh)
    {
        // "vertices" holds space-separated x y z triples in invariant culture. Every third value
        // from index 1 is a y; for example "0 1 2 3 4 5" gives 1 and 4.
        double[] v = ((string)mesh.Attribute("vertices")).Split(' ').Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return Enumerable.Range(0, v.Length / 3).Select(i => v[3 * i + 1]).ToArray();
    }
}
