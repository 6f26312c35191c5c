/*
 * Exercises the family-mapping dialogs against an in-memory Document: each test builds a dialog,
 * clears it, adds family rows and checks the element id, specialty or type name each row resolves
 * to. Where a user pick matters, the test raises the dialog's private UI handler by reflection.
 * OkSet followed by SaveExpandData then writes the choices, which GeometryUtils reads back from
 * the document or from the element. Two tests also start another Transaction on the document and
 * check that a store attempted meanwhile returns false and leaves the earlier value.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Builds a PolysemyConfigure for one specialty "土建" holding "墙" and "门". The id map is
        /// keyed "specialty_element", the same text the grid shows and the stored mapping uses. The
        /// same document is bound through SetCommandData, which lets a second dialog on that
        /// document see the mapping saved by the first.
        /// </summary>
        static PolysemyConfigure NewPolysemy(Document doc)
        {
            var specElements = new Dictionary<string, List<string>> { { "土建", new List<string> { "墙", "门" } } };
            var ids = new Dictionary<string, int> { { "土建_墙", 1 }, { "土建_门", 5 } };
            PolysemyConfigure dlg = new PolysemyConfigure(specElements, ids);
            dlg.SetCommandData(doc);
            dlg.Clear();
            dlg.SetIsSite(false);
            return dlg;
        }

        [Fact]
        public void PolysemyConfigureReturnsTheChoiceAndKeepsItOnTheDocument()
        {
            Document doc = new Document("model", "");
            using (PolysemyConfigure dlg = NewPolysemy(doc))
            {
                // The detected pair 土建/门 gives the door id 5. The family added as unknown resolves
                // to 0, and a family that was never added resolves to 0 as well.
                dlg.AddFamilyTypeAndSpecAndElement("M_Door", "900", "土建", "门");
                dlg.AddUnKnowElementFamily("Box", "A", Properties.Resources.mainForm_unknow, Properties.Resources.mainForm_unknow);
                Assert.True(dlg.InitUi());
                Assert.Equal(5, dlg.GetElementIDFromFamily("M_Door", "900"));
                Assert.Equal(0, dlg.GetElementIDFromFamily("Box", "A"));
                Assert.Equal(0, dlg.GetElementIDFromFamily("Other", "B"));

                // picking 土建 / 墙 in the tree of the spec picker re-maps the selected row
                CollapseDataGridView grid = MetaConfigFormTests.Field<CollapseDataGridView>(dlg, "dataGridViewZuConfigure");
                // The spec picker applies to the selected row, so row 0 (M_Door) must be selected
                // before the click.
                grid.Rows[0].Selected = true;
                ComboBoxTree picker = MetaConfigFormTests.Field<ComboBoxTree>(dlg, "cmb_Spec_Element");
                TreeNode wallNode = picker.TreeView.Nodes[0].Nodes[0];
                // The private NodeMouseClick handler is invoked directly to simulate a left click
                // on node 墙, the first child of the first specialty node.
                typeof(ComboBoxTree).GetMethod("TreeView_NodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(picker, new object[] { picker.TreeView, new TreeNodeMouseClickEventArgs(wallNode, MouseButtons.Left, 1, 0, 0) });
                Assert.Equal(1, dlg.GetElementIDFromFamily("M_Door", "900"));
                Assert.Equal("土建_墙", grid.Rows[0].Cells[2].Value);
                // The stored text under "TuJianFamilyToSpec" joins "family_type:specialty_element"
                // entries with ';' in row order, as the assertion after the using block shows.
                dlg.OkSet();
                dlg.SaveExpandData(doc);
            }
            Assert.Equal("M_Door_900:土建_墙;Box_A:" + Properties.Resources.mainForm_unknow + "_" + Properties.Resources.mainForm_unknow, GeometryUtils.GetDocExpandData(doc, "TuJianFamilyToSpec"));

            // a new dialog on the same document starts from the stored mapping, not from detection
            using (PolysemyConfigure dlg = NewPolysemy(doc))
            {
                // Detection again reports 门, but the mapping stored on the document wins, so the
                // id stays 1 rather than 5.
                dlg.AddFamilyTypeAndSpecAndElement("M_Door", "900", "土建", "门");
                Assert.Equal(1, dlg.GetElementIDFromFamily("M_Door", "900"));
            }
        }

        [Fact]
        public void ElementTypeSetStoresTheSystemTypeOnTheElement()
        {
            Document doc = new Document("model", "");
            Element pipe = doc.AddElement(new FamilyInstance());
            using (ElementTypeSet dlg = new ElementTypeSet())
            {
                dlg.Clear();
                // The third argument is a comma-separated list of system types, and the first one,
                // "Water", becomes the default.
                dlg.AddFamilyType(pipe, "Pipe", "Water,Gas");
                Assert.Equal("Water", dlg.GetEleType(pipe));
                dlg.OkSet();
                dlg.SaveExpandData(doc);
            }
            // The value is stored on the element itself and is read through GetExpandData(pipe),
            // not through a document key.
            Assert.Equal("Water", GeometryUtils.GetExpandData(pipe));

            // while another transaction holds the document nothing is stored, and false is returned
            Transaction other = new Transaction(doc, "other");
            other.Start();
            // The transaction "other" is still open, so the store fails and returns false. After
            // the rollback the earlier "Water" is still there.
            Assert.False(GeometryUtils.SetExpandData(pipe, "Gas", doc));
            other.RollBack();
            Assert.Equal("Water", GeometryUtils.GetExpandData(pipe));
        }

        [Fact]
        public void ElementSystemTypeSpecTakesTheLongestMatchingSystemName()
        {
            Document doc = new Document("model", "");
            using (ElementSystemType_Spec dlg = new ElementSystemType_Spec())
            {
                // Each value is a ';'-separated list of system names. "湿式喷淋系统" contains both "喷淋"
                // (消防, two characters) and "湿式喷淋" (采暖燃气, four characters), and the longer match
                // wins. "消火栓系统" matches only 消火栓, so it maps to 消防.
                dlg.SetSpecToSystem(new Dictionary<string, string> { { "消防", "喷淋;消火栓" }, { "采暖燃气", "湿式喷淋" } });
                dlg.SetCommandData(doc);
                dlg.Clear();
                dlg.AddFamilyType("湿式喷淋系统");
                dlg.AddFamilyType("消火栓系统");
                Assert.Equal("采暖燃气", dlg.GetEleType("湿式喷淋系统"));
                dlg.OkSet();
                dlg.SaveExpandData(doc);
            }
            // Pairs are stored as "system:specialty" joined by ';' under the document key
            // "FamilyToSpec", in the order the rows were added.
            Assert.Equal("湿式喷淋系统:采暖燃气;消火栓系统:消防", GeometryUtils.GetDocExpandData(doc, "FamilyToSpec"));

            // while another transaction holds the document nothing is stored, and false is returned
            Transaction other = new Transaction(doc, "other");
            other.Start();
            Assert.False(GeometryUtils.SetDocExpandData(doc, "FamilyToSpec", ""));
            other.RollBack();
            Assert.Equal("湿式喷淋系统:采暖燃气;消火栓系统:消防", GeometryUtils.GetDocExpandData(doc, "FamilyToSpec"));
        }

        [Fact]
        public void MepConfigureDefaultsToTheFirstElementOfTheSpecialty()
        {
            Document doc = new Document("model", "");
            Element pipe = doc.AddElement(new FamilyInstance());
            Element box = doc.AddElement(new FamilyInstance());
            var specElements = new Dictionary<string, List<string>> { { "给排水", new List<string> { "管道", "阀门" } } };
            // The ids 50 and 51 are keyed "给排水_管道" and "给排水_阀门", the same "specialty_element" form
            // used by PolysemyConfigure.
            using (MepConfigure dlg = new MepConfigure(specElements, new Dictionary<string, int> { { "给排水_管道", 50 }, { "给排水_阀门", 51 } }))
            {
                dlg.SetCommandData(doc);
                dlg.Clear();
                // A family added with the known specialty 给排水 defaults to the first element in
                // that specialty's list (管道, id 50). The unknown family resolves to 0 but still
                // counts toward RecordCount, which gives 2.
                dlg.AddFamilyTypeAndSpec(pipe, "Pipe_1", "Pipe", "Water", "给排水");
                dlg.AddUnKnowElementFamily(box, "Box_2", "Water", "给排水", Properties.Resources.mainForm_unknow);
                Assert.Equal(50, dlg.GetElementIDFromFamily("Pipe_1", "Water"));
                Assert.Equal("给排水_管道", dlg.GetSpecNameFromFamily("Pipe_1", "Water"));
                Assert.Equal(0, dlg.GetElementIDFromFamily("Box_2", "Water"));
                Assert.Equal(2, dlg.RecordCount());

                // the family also fits a valve: picking it in the row's element list re-maps the row
                DataGridView grid = MetaConfigFormTests.Field<DataGridView>(dlg, "dataGridViewZuConfigure");
                // The current cell and the mouse-up event both point at column 3 of row 0. Once
                // that is done, setting cmb_Temp_Element to 阀门 re-maps that row to id 51.
                grid.CurrentCell = grid.Rows[0].Cells[3];
                typeof(MepConfigure).GetMethod("dataGridViewZuConfigure_CellMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dlg, new object[] { grid, new DataGridViewCellMouseEventArgs(3, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                MetaConfigFormTests.Field<ComboBox>(dlg, "cmb_Temp_Element").SelectedItem = "阀门";
                Assert.Equal(51, dlg.GetElementIDFromFamily("Pipe_1", "Water"));
            }
        }
    }
}
