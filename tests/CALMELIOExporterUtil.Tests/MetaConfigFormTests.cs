/*
 * Drives MetaConfigForm on rule files written into a new folder and checks what a save writes.
 * NewRules writes two small BRITETIX files. OpenForm points the static BRITETIXStorage.s_path at a
 * folder, opens the storage and shows the form. Tests then change the grids through private
 * handlers reached by reflection, and AnsweringModals fills in the modal windows those handlers
 * open. After saving, each test reads the file back through BRITETIXStorage or as raw text.
 * Because s_path is static, a storage opened after a save reads from whichever folder was set
 * last.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class MetaConfigFormTests
    {
        // fields and methods of the form, or of the base class that declares them (Mono's dialogs)
        internal static T Field<T>(object o, string name) => (T)Member(o.GetType(), t => t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(o);

        /// <summary>
        /// Finds a non-public instance method the same way and invokes it with the arguments as
        /// given, so event handlers receive (sender, EventArgs).
        /// </summary>
        static void Call(object o, string name, params object[] args) => Member(o.GetType(), t => t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)).Invoke(o, args);

        /// <summary>
        /// Returns the first member found, starting at the given type and recursing into its base
        /// type.
        /// </summary>
        static T Member<T>(Type type, Func<Type, T> find) where T : MemberInfo => find(type) ?? Member(type.BaseType, find);

        /// <summary>
        /// Runs the action while answering the modal windows it opens: message boxes are closed,
        /// the expression editor gets the given expression and OK, a file dialog the given file.
        /// </summary>
        internal static void AnsweringModals(Action action, string expression = null, string file = null)
        {
            // A WinForms Timer ticks on the UI thread whenever a message loop runs. A modal window
            // runs its own loop, so the ticks keep firing while the action is blocked in
            // ShowDialog.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied first because closing a form changes the collection
                    // during enumeration.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f.GetType().Name.Contains("MessageBox"))
                            f.Close();
                        else if (f is ExpressionEdit && f.Visible)
                        {
                            // Setting DialogResult to OK ends the editor's modal loop, with the
                            // expression already in its text box.
                            Field<TextBox>(f, "m_textExpression").Text = expression;
                            f.DialogResult = DialogResult.OK;
                        }
                        else if (f.GetType().Name == "DialogForm" && f.Visible)
                        {
                            // The FileDialog that owns the visible form is taken from its "owner"
                            // field. Typing the file name and invoking the open/save button
                            // accepts that file.
                            FileDialog dialog = Field<FileDialog>(f, "owner");
                            Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
                            Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
                        }
                    }
                };
                timer.Start();
                // The action runs synchronously. The timer is disposed when the using block ends,
                // so modals opened later are no longer answered.
                action();
            }
        }

        /// <summary>
        /// Writes a minimal rule set and returns its folder, which callers join directly with file
        /// names. It holds a group record "Walls" and a type "Wall" (ElementTypeID 5), two family
        /// mappings to type 5, and the properties Thick (Index 1) and High (Index 2). It also
        /// writes a family file with one property, Width.
        /// </summary>
        static string NewRules()
        {
            string dir = RuleModel.NewFolder();
            // Each row is a comma-separated literal in the column order of its table, with text
            // values in single quotes.
            RuleModel.Write(dir + "Revit2BIM5DCfg_EN.BRITETIX",
                RuleModel.Table("ElementType", new[] { "ID:0:2", "PID:2:2", "NodeType:2:2", "Name:2:0", "Code:2:0", "ElementTypeID:2:2", "SpecialtyID:2:2", "Visible:2:1" },
                    "1,0,1,'Walls','01',0,1,1", "2,1,2,'Wall','0101',5,1,1"),
                RuleModel.Table("ModelElementType", new[] { "ModelElementTypeID:0:2", "ModelType:2:0", "Condition:2:0", "ElementTypeID:2:2", "IsBlur:2:1", "IsCustomFamily:2:1", "Remark:2:0", "ModelSoftwareID:2:2" },
                    "1,'系统族:基本墙','true',5,0,0,'',0", "2,'系统族:叠层墙','true',5,0,0,'',0"),
                RuleModel.Table("ElementTypeProp", new[] { "ElementTypePropID:0:2", "ElementTypeID:2:2", "Code:2:0", "Name:2:0", "ValueType:2:2", "Unit:2:0", "IsSpec:2:1", "Index:2:2" },
                    "1,5,'Thick','Thickness',11,'m',0,1", "2,5,'High','Height',11,'m',0,2"),
                RuleModel.Table("ElementTypeQty", new[] { "ElementTypeQtyID:0:2", "ElementTypeID:2:2", "Code:2:0", "Name:2:0", "ValueType:2:2", "Unit:2:0", "IsEnableSum:2:1", "Index:2:2" }),
                RuleModel.Table("ModelProp", new[] { "ID:0:2", "ElementTypePropID:2:2", "ModelElementTypeID:2:2", "ModelProp:2:0", "Remark:2:0" }),
                RuleModel.Table("ModelQty", new[] { "ID:0:2", "ElementTypeQtyID:2:2", "ModelElementTypeID:2:2", "ModelQty:2:0", "Remark:2:0" }),
                RuleModel.Table("Function", new[] { "ID:0:2", "Name:2:0", "Remark:2:0" }, "1,'Round','rounds a number'"));
            RuleModel.Write(dir + "RevitFamilyAndProp_EN.BRITETIX",
                RuleModel.Table("Tool_RevitFamily", new[] { "ID:0:2", "Caption:2:0", "PropList:2:0" }, "1,'系统族:基本墙','1'"),
                RuleModel.Table("Tool_RevitFamilyProp", new[] { "ID:0:2", "Caption:2:0", "PropType:2:2", "ValueType:2:2" }, "1,'Width',1,2"));
            return dir;
        }

        [Fact]
        public void ListsTheTypesAndEditsTheFamiliesMappedToOne()
        {
            // s_path must be set before the storage is constructed and opened, because the storage
            // is located only by file name.
            BRITETIXStorage.s_path = NewRules();
            BRITETIXStorage storage = new BRITETIXStorage("Revit2BIM5DCfg_EN.BRITETIX");
            storage.Open();
            // Reset first, so the assertion after the save proves that the save is what set the
            // flag.
            MetaConfigForm.isNeedReLoad = false;
            ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new UIDocument(new Document("model", ""))));
            using (MetaConfigForm form = new MetaConfigForm(storage, commandData, out string message, null, false))
            {
                form.Show();
                Application.DoEvents();
                DataGridView types = Field<DataGridView>(form, "dataGridViewElementType");
                // Only the type record becomes a row in the grid; the group record "Walls" does
                // not.
                Assert.Equal("Wall", Assert.Single(types.Rows.Cast<DataGridViewRow>()).Cells[1].Value);

                types.Rows[0].Selected = true;
                DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                // Selecting the type lists its ModelElementType rows in record order.
                Assert.Equal(new object[] { "系统族:基本墙", "系统族:叠层墙" }, families.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));

                families.CurrentCell = families.Rows[1].Cells[1];
                Call(form, "toolStripButton_FUp_Click", null, EventArgs.Empty);
                Assert.Equal("系统族:叠层墙", families.Rows[0].Cells[1].Value);

                // the menu items carry the resource commands: add, delete, copy, paste
                ContextMenuStrip menu = Field<ContextMenuStrip>(form, "contextMenu");
                // Copy (item 2) then paste (item 3) adds a third row. Deleting row 1 leaves 2, and
                // add (item 0) brings the count back to 3. The handler is passed the item's text,
                // so it dispatches on that text.
                Call(form, "contextMenuElement", menu.Items[2].Text);
                Call(form, "contextMenuElement", menu.Items[3].Text);
                Assert.Equal(3, families.Rows.Count);
                families.ClearSelection();
                families.CurrentCell = families.Rows[1].Cells[1];
                Call(form, "contextMenuElement", menu.Items[1].Text);
                Assert.Equal(2, families.Rows.Count);
                Call(form, "contextMenuElement", menu.Items[0].Text);
                Assert.Equal(3, families.Rows.Count);

                // the condition of a family is edited through the expression editor
                families.CurrentCell = families.Rows[0].Cells[2];
                // The editor is answered with "family = 'x'", which lands in column 2, the
                // Condition cell of the current family row.
                AnsweringModals(() => Call(form, "btn_Expression_Click_Family", null, EventArgs.Empty), "family = 'x'");
                Assert.Equal("family = 'x'", families.Rows[0].Cells[2].Value);

                // and a property expression of that family
                DataGridView props = Field<DataGridView>(form, "dataElementProp");
                props.CurrentCell = props.Rows[0].Cells["_PropValue"];
                AnsweringModals(() => Call(form, "btn_Expression_Click", null, EventArgs.Empty), "Width * 2");
                Assert.Equal("Width * 2", props.Rows[0].Cells["_PropValue"].Value);

                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                // Saving sets the static isNeedReLoad flag.
                Assert.True(MetaConfigForm.isNeedReLoad);
            }
            // s_path still points at the folder from NewRules, so this reads back the file the
            // form just saved. Only membership is checked for the condition, because the rows were
            // moved and re-added.
            BRITETIXStorage saved = new BRITETIXStorage("Revit2BIM5DCfg_EN.BRITETIX");
            saved.Open();
            Braletor.BRITETIX.Core.IGSPTable table = saved.BRITETIXModel.GetDatabases(0).TableByName("ModelElementType");
            Assert.Equal(3, table.RecordCount);
            Assert.Contains(Enumerable.Range(0, 3), i => table[i].GetAsString("Condition") == "family = 'x'");
            Assert.Equal("Width * 2", saved.BRITETIXModel.GetDatabases(0).TableByName("ModelProp")[0].GetAsString("ModelProp"));
        }

        [Fact]
        public void AConditionEnteredInTheEditorWhileItsCellIsEditedIsSaved()
        {
            string dir = NewRules();
            using (MetaConfigForm form = OpenForm(dir))
            {
                DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                families.CurrentCell = families.Rows[0].Cells[2];
                families.BeginEdit(true);   // the "..." button shows on a cell being edited
                AnsweringModals(() => Call(form, "btn_Expression_Click_Family", null, EventArgs.Empty), "family = 'x'");
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
            }
            // The saved text doubles single quotes inside quoted values, so 'x' is written as
            // ''x''.
            Assert.Contains("family = ''x''", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));
        }

        [Fact]
        public void AnExpressionPastedOrClonedIsSaved()
        {
            string dir = NewRules();
            using (MetaConfigForm form = OpenForm(dir))
            {
                DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                DataGridView props = Field<DataGridView>(form, "dataElementProp");
                // Item 2 of the property menu pastes the clipboard into property 1 of family 1.
                // Ctrl+V then pastes a second value into family 2. Records are written as
                // ",ElementTypePropID,ModelElementTypeID,'ModelProp',", hence ",1,1," and ",1,2,".
                Clipboard.SetDataObject("Width + 1");
                props.CurrentCell = props.Rows[0].Cells["_PropValue"];
                Call(form, "contextMenuPropPro", Field<ContextMenuStrip>(form, "contextMenuProp").Items[2].Text);
                Clipboard.SetDataObject("Width + 2");
                families.CurrentCell = families.Rows[1].Cells[1];
                props.CurrentCell = props.Rows[0].Cells["_PropValue"];
                Call(form, "dataElementProp_KeyDown", props, new KeyEventArgs(Keys.Control | Keys.V));
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                string saved = File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX");
                Assert.Contains(",1,1,'Width + 1',", saved);
                Assert.Contains(",1,2,'Width + 2',", saved);

                // a clone onto families that have an expression already is saved too
                Call(form, "contextMenuPropPro", Field<ContextMenuStrip>(form, "contextMenuProp").Items[0].Text);
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                Assert.Contains(",1,1,'Width + 2',", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));

                // typing an expression that starts with W clones nothing; Ctrl+W clones
                Clipboard.SetDataObject("Width + 3");
                Call(form, "dataElementProp_KeyDown", props, new KeyEventArgs(Keys.Control | Keys.V));
                // A plain W with no Control leaves family 1 at "Width + 2". Only the Ctrl+W
                // further down copies "Width + 3" over.
                Call(form, "dataElementProp_KeyDown", props, new KeyEventArgs(Keys.W));
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                Assert.Contains(",1,1,'Width + 2',", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));
                Call(form, "dataElementProp_KeyDown", props, new KeyEventArgs(Keys.Control | Keys.W));
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                Assert.Contains(",1,1,'Width + 3',", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));

                // a remark typed and cleared again leaves the expression
                DataGridViewCell remark = props.Rows[0].Cells["_RemarkProp"];
                // The end-edit handler is raised after each value, just as it would be after
                // typing. The final empty remark is written as nothing after the expression's
                // comma.
                foreach (string text in new[] { "note", "" })
                {
                    remark.Value = text;
                    Call(form, "dataElementProp_CellEndEdit", props, new DataGridViewCellEventArgs(remark.ColumnIndex, 0));
                }
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                Assert.Contains(",1,2,'Width + 3',</o:Record>", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));
            }
        }

        [Fact]
        public void AMoveUpOrDownAloneIsSaved()
        {
            string dir = NewRules();
            using (MetaConfigForm form = OpenForm(dir))
            {
                DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                families.CurrentCell = families.Rows[1].Cells[1];
                // Each move is saved on its own, and the text order of the two family names shows
                // the saved row order: 叠层墙 comes first after Up and comes second again after Down.
                foreach (string move in new[] { "toolStripButton_FUp_Click", "toolStripButton_FDown_Click" })
                {
                    Call(form, move, null, EventArgs.Empty);
                    AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                    string saved = File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX");
                    Assert.Equal(move.Contains("Up"), saved.IndexOf("叠层墙") < saved.IndexOf("基本墙"));
                }

                // a property row moved up is saved: the two properties swap their Index
                DataGridView props = Field<DataGridView>(form, "dataElementProp");
                // Row 1 (High, Index 2) moves up, so after saving Thickness carries Index 2.
                props.CurrentCell = props.Rows[1].Cells[1];
                Call(form, "MoveUP_Click", null, EventArgs.Empty);
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
                Assert.Contains("'Thickness',11,'m',0,2", File.ReadAllText(dir + "Revit2BIM5DCfg_EN.BRITETIX"));
            }
        }

        [Fact]
        public void RowsAddedToTheShippedRulesStayOnTheirTabAndMoveAsShown()
        {
            string dir = RuleModel.NewFolder();
            // Starts from the rule files shipped beside the test assembly instead of the minimal
            // set.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.BRITETIX"))
                File.Copy(file, dir + Path.GetFileName(file));
            using (MetaConfigForm form = OpenForm(dir))
            {
                DataGridView families = Field<DataGridView>(form, "dataGridViewFamily");
                TabControl tabs = Field<TabControl>(form, "tabControl1");
                string add = Field<ContextMenuStrip>(form, "contextMenu").Items[0].Text;
                Call(form, "contextMenuElement", add);
                // After one add on each tab, tab 0 lists 2 family rows and tab 1 lists 1, so a row
                // added on one tab is not shown on the other.
                tabs.SelectedIndex = 1;
                Call(form, "contextMenuElement", add);
                tabs.SelectedIndex = 0;
                Assert.Equal(2, families.Rows.Count);
                tabs.SelectedIndex = 1;
                Assert.Equal(1, families.Rows.Count);

                // a row added below the slab's family moves up above it
                tabs.SelectedIndex = 0;
                DataGridView types = Field<DataGridView>(form, "dataGridViewElementType");
                // On the Slab type the add appends an empty row below "系统族:Floor". Moving that row
                // up puts the empty row first.
                types.CurrentCell = types.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Slab").Cells[1];
                Call(form, "contextMenuElement", add);
                families.CurrentCell = families.Rows[1].Cells[1];
                Call(form, "toolStripButton_FUp_Click", null, EventArgs.Empty);
                Assert.Equal(new object[] { "", "系统族:Floor" }, families.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
            }
        }

        [Fact]
        public void SearchingFindsATypeInACollapsedGroupAndShowsIt()
        {
            string dir = RuleModel.NewFolder();
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.BRITETIX"))
                File.Copy(file, dir + Path.GetFileName(file));
            using (MetaConfigForm form = OpenForm(dir))
            {
                CollapseDataGridView types = Field<CollapseDataGridView>(form, "dataGridViewElementType");
                types.ClearSelection();   // Mono keeps a row selected when another is, though MultiSelect is off
                // Group 0 is collapsed before the search, so the match has to be shown again.
                // Setting the text box's Text is enough to run the search.
                types.Collapse(0);
                Field<ToolStripTextBox>(form, "toolStripTextBox1SearchElement").TextBox.Text = "Beam";
                DataGridViewRow found = Assert.Single(types.SelectedRows.Cast<DataGridViewRow>());
                Assert.Equal("Beam", found.Cells[1].Value);
                Assert.True(found.Visible);
            }
        }

        [Fact]
        public void TheFamilyIdIsHiddenAndTheSearchBoxHasRoom()
        {
            using (MetaConfigForm form = OpenForm(NewRules()))
            {
                // The family id column is hidden, leaving only the model type, condition and
                // remark columns visible.
                Assert.Equal(new[] { "_ModelType", "_Condition", "_Remark" },
                    Field<DataGridView>(form, "dataGridViewFamily").Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
                Assert.Equal(100, Field<ToolStripTextBox>(form, "toolStripTextBox1SearchElement").TextBox.Width);
            }
        }

        /// <summary>
        /// Repeats the first test's setup for any folder. DoEvents lets the shown form handle its
        /// pending messages before the test reads the grids. The caller owns and disposes the
        /// returned form.
        /// </summary>
        static MetaConfigForm OpenForm(string dir)
        {
            BRITETIXStorage.s_path = dir;
            BRITETIXStorage storage = new BRITETIXStorage("Revit2BIM5DCfg_EN.BRITETIX");
            storage.Open();
            MetaConfigForm form = new MetaConfigForm(storage, new ExternalCommandData(new UIApplication(new UIDocument(new Document("model", "")))), out string message, null, false);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void ExportsAndImportsTheBundleOfTheTwoRuleFiles()
        {
            // the bundle holds rules whose two mappings are fuzzy, and another family file
            string source = NewRules(), bundle = source + "bundle.BRITETIX";
            // Both ModelElementType rows end in "'true',5,0,0", and the replacement sets their
            // IsBlur column (the one after ElementTypeID) to 1. The family file's property is
            // renamed to Height.
            File.WriteAllText(source + "Revit2BIM5DCfg_EN.BRITETIX", File.ReadAllText(source + "Revit2BIM5DCfg_EN.BRITETIX").Replace("'true',5,0,0", "'true',5,1,0"));
            File.WriteAllText(source + "RevitFamilyAndProp_EN.BRITETIX", File.ReadAllText(source + "RevitFamilyAndProp_EN.BRITETIX").Replace("'Width'", "'Height'"));
            using (MetaConfigForm form = OpenForm(source))
                AnsweringModals(() => Call(form, "export_Click", null, EventArgs.Empty), file: bundle);

            // imported into other rules: the fuzzy mappings are added and the family file replaced
            string target = NewRules();
            using (MetaConfigForm form = OpenForm(target))
            {
                // Import reads the same bundle, and the save writes the result into the target
                // folder.
                AnsweringModals(() => Call(form, "import_Click", null, EventArgs.Empty), file: bundle);
                AnsweringModals(() => Call(form, "saveToolStripButton_Click", null, EventArgs.Empty));
            }
            // OpenForm(target) set s_path last, so this reads the target's rules. Its two original
            // rows (IsBlur false) are followed by the two imported fuzzy rows (true).
            BRITETIXStorage saved = new BRITETIXStorage("Revit2BIM5DCfg_EN.BRITETIX");
            saved.Open();
            Braletor.BRITETIX.Core.IGSPTable table = saved.BRITETIXModel.GetDatabases(0).TableByName("ModelElementType");
            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, table.RecordCount).Select(i => table[i].GetAsBoolean("IsBlur")));
            Assert.Contains("'Height'", File.ReadAllText(target + "RevitFamilyAndProp_EN.BRITETIX"));
        }
    }
}
