/*
 * Lets the user choose, for each family id, which spec and element pair it maps to and whether it
 * is exported at all. Callers fill the form through the Add methods. These build two grids, one
 * for families with candidate pairs and one for families whose element is unknown, plus a map from
 * each family id to its chosen pair. The user edits the spec and element columns through two
 * floating combo boxes laid over the clicked cell, and ticks the export check box. After the
 * dialog closes, GetSpecNameFromFamily and GetElementIDFromFamily read each choice and export flag
 * back. A pair is one string, spec + "_" + element, split at its last underscore.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CALMELIOExporterUtil
{
    public partial class MepConfigure : Form
    {
        /// <summary>
        /// Stored by SetCommandData; no method shown here reads it.
        /// </summary>
        private Document m_doc = null;
        /// <summary>
        /// Needed only by the double-click handlers, which select and show the row's element in the
        /// model; while it is null they do nothing.
        /// </summary>
        private UIDocument m_uidoc = null;

        /// <summary>
        /// Candidate pairs per family, where the family is a family id with its last "_" part cut
        /// off. The first grid's combo lists are built from these lists.
        /// </summary>
        private Dictionary<string, List<string>> m_dicFamily_Spec = new Dictionary<string, List<string>>();
        /// <summary>
        /// The pair currently chosen for each family id. Rows of both grids write here, and the Get
        /// methods, IsPause and button1 read it.
        /// </summary>
        private Dictionary<string, string> m_dicResFamily_Spec_Element = new Dictionary<string, string>();
        /// <summary>
        /// Maps a whole pair string to the int that GetElementIDFromFamily returns; it comes from
        /// the constructor.
        /// </summary>
        private Dictionary<string, int> m_dicElement = new Dictionary<string, int>();
        /// <summary>
        /// Maps each spec to its element names. It fills the second grid's lists and expands specs
        /// in the five-argument AddFamilyTypeAndSpec.
        /// </summary>
        private Dictionary<string, List<string>> m_dicSpec_Element = new Dictionary<string, List<string>>();

        /// <summary>
        /// Raised while the code itself sets a combo's Text. The combo and cell-value handlers see
        /// it and do nothing, so that setup does not write back into rows.
        /// </summary>
        private bool m_isSetting = false;
        /// <summary>
        /// Each combo is a single shared control. It is moved over whichever spec or element cell
        /// was clicked, and it is hidden again on scroll, resize, tab change, mouse down and close.
        /// </summary>
        private ComboBox cmb_Temp_Spec = new ComboBox();
        private ComboBox cmb_Temp_Element = new ComboBox();

        /// <summary>
        /// Marker for a spec or element that could not be resolved. It is loaded from resources and
        /// compared by value throughout.
        /// </summary>
        string unKnowStr = "";

        /// <summary>
        /// Links each model element to the family id of its row, so a double-click on a row can
        /// find an element. Several elements may share one family id.
        /// </summary>
        Dictionary<Element, string> m_dicEle_Family = new Dictionary<Element, string>();

        /// <summary>
        /// Export flag per family id. The Add methods set it to true, and the check box column
        /// changes it.
        /// </summary>
        Dictionary<string, bool> m_dicElement_Export = new Dictionary<string, bool>();

        /// <summary>
        /// Row indexes snapshot on cell mouse down. The check-box handlers apply a toggle to all of
        /// them when the toggled row is among them.
        /// </summary>
        List<int> m_selRows = new List<int>();

        /// <summary>
        /// Both dictionaries are kept by reference rather than copied, so a change the caller makes
        /// to them later is seen here.
        /// </summary>
        public MepConfigure(Dictionary<string, List<string>> dicSpecElement, Dictionary<string, int> dicElement)
        {
            // Loaded before the grids are built, because every later comparison depends on this
            // marker.
            unKnowStr = Properties.Resources.mainForm_unknow;

            InitializeComponent();

            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Spec.SelectedIndexChanged += cmb_Temp_Spec_SelectedIndexChanged;

            // DropDownList lets the user pick only listed items, so a cell can only receive a
            // value that the mouse-up handlers offered.
            cmb_Temp_Spec.DropDownStyle = ComboBoxStyle.DropDownList;

            cmb_Temp_Element.Visible = false;
            cmb_Temp_Element.SelectedIndexChanged += cmb_Temp_Element_SelectedIndexChanged;

            cmb_Temp_Element.DropDownStyle = ComboBoxStyle.DropDownList;

            m_dicSpec_Element = dicSpecElement;
            m_dicElement = dicElement;

            // Aqua marks the spec and element columns, the only two where a click opens a combo.
            dataGridViewZuConfigure.Columns[2].DefaultCellStyle.BackColor = Color.Aqua;
            dataGridViewZuConfigure.Columns[3].DefaultCellStyle.BackColor = Color.Aqua;

            dataGridView_UnKnowFamily.Columns[2].DefaultCellStyle.BackColor = Color.Aqua;
            dataGridView_UnKnowFamily.Columns[3].DefaultCellStyle.BackColor = Color.Aqua;

            // Attaches the combos to the grid of the tab now selected, tab 0 at start, because
            // their coordinates are relative to that grid.
            initComboxControl();

            CenterToScreen();
        }

        public void SetCommandData(Document doc)
        {
            m_doc = doc;
        }

        /// <summary>
        /// Must be called before the dialog is shown if double-clicking a row should locate its
        /// element in the model.
        /// </summary>
        public void SetUiDoc(UIDocument uidoc)
        {
            m_uidoc = uidoc;
        }

        /// <summary>
        /// Applies the picked element name to every selected row of the current tab and stores the
        /// new pair for each row's family id.
        /// </summary>
        private void cmb_Temp_Element_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the programmatic Text set done while the combo is being shown.
            if (m_isSetting)
            {
                return;
            }

            string selText = ((ComboBox)sender).Text;
            // Tab 0: the spec is derived from the family's candidates. For example, with family id
            // "Pipe_12", family "Pipe" and candidates "A_X" and "B_Y", picking "Y" sets the spec
            // cell to "B" and stores "B_Y".
            if (tabControl_tab.SelectedIndex == 0)
            {
                for (int i = 0; i < dataGridViewZuConfigure.SelectedRows.Count; i++)
                {
                    dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[3].Value = selText;

                    string familyId = dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[0].Value.ToString();

                    string family = getFamilyFromFamilyId(familyId);

                    List<string> lstSpecEle = new List<string>();
                    string specText = unKnowStr;
                    // Only the first candidate whose element part matches is used, so when two
                    // specs share an element the spec listed earlier wins.
                    if (m_dicFamily_Spec.ContainsKey(family))
                    {
                        lstSpecEle = m_dicFamily_Spec[family];

                        for (int j = 0; j < lstSpecEle.Count; j++)
                        {
                            string eleName = getElementNameFromSpecEle(lstSpecEle[j]);
                            if (eleName == selText)
                            {
                                specText = getSpecNameFromSpecEle(lstSpecEle[j]);
                                dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[2].Value = specText;
                                break;
                            }
                        }
                    }

                    // The message box runs inside the loop, so it appears once for each selected
                    // row that has no match.
                    if (specText == unKnowStr)
                    {
                        MessageBox.Show(Properties.Resources.metaForm_error, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    // When nothing matched, the stored pair has the unknown marker as its spec,
                    // and IsPause will flag it.
                    m_dicResFamily_Spec_Element[familyId] = specText + "_" + selText;
                }
            }
            else
            {
                // Tab 1 applies no check. The cells are set first and read back, so the stored
                // pair is exactly what the row now shows.
                for (int i = 0; i < dataGridView_UnKnowFamily.SelectedRows.Count; i++)
                {
                    dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[3].Value = ((ComboBox)sender).Text;

                    string familyId = dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[0].Value.ToString();
                    string spec = dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[2].Value.ToString();
                    string ele = dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[3].Value.ToString();

                    m_dicResFamily_Spec_Element[familyId] = spec + "_" + ele;
                }
            }
        }

        /// <summary>
        /// Returns the text after the last "_", so spec names may contain underscores but element
        /// names may not. For example, "DN_100_Steel" gives "Steel". With no "_", it gives the
        /// unknown marker.
        /// </summary>
        private string getElementNameFromSpecEle(string specEle)
        {
            int index = specEle.LastIndexOf('_');
            string specEleName = unKnowStr;
            if (index >= 0)
            {
                specEleName = specEle.Substring(index + 1);
            }

            return specEleName;
        }

        /// <summary>
        /// The counterpart of getElementNameFromSpecEle: the text before the last "_". For example,
        /// "DN_100_Steel" gives "DN_100". With no "_", it gives the unknown marker.
        /// </summary>
        private string getSpecNameFromSpecEle(string specEle)
        {
            int index = specEle.LastIndexOf('_');
            string specEleName = unKnowStr;
            if (index >= 0)
            {
                specEleName = specEle.Substring(0, index);
            }

            return specEleName;
        }

        /// <summary>
        /// Applies the picked spec to every selected row and chooses an element to go with it, then
        /// stores the new pair per family id.
        /// </summary>
        private void cmb_Temp_Spec_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isSetting)
            {
                return;
            }

            string selText = ((ComboBox)sender).Text;
            // Tab 0 takes the element from the first candidate of the row's family with this spec.
            // For example, candidates "A_X", "A_Y" and "B_Z" with spec "A" picked give element
            // "X".
            if (tabControl_tab.SelectedIndex == 0)
            {
                for (int i = 0; i < dataGridViewZuConfigure.SelectedRows.Count; i++)
                {
                    dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[2].Value = selText;

                    string familyId = dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[0].Value.ToString();

                    string family = getFamilyFromFamilyId(familyId);

                    List<string> lstSpecEle = new List<string>();
                    string eleText = unKnowStr;
                    if (m_dicFamily_Spec.ContainsKey(family))
                    {
                        lstSpecEle = m_dicFamily_Spec[family];

                        for (int j = 0; j < lstSpecEle.Count; j++)
                        {
                            string specName = getSpecNameFromSpecEle(lstSpecEle[j]);
                            if (specName == selText)
                            {
                                eleText = getElementNameFromSpecEle(lstSpecEle[j]);
                                dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[3].Value = eleText;
                                break;
                            }
                        }
                    }

                    if (eleText == unKnowStr)
                    {
                        MessageBox.Show(Properties.Resources.metaForm_error, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    // The pair is built from the picked spec even when no element matched, giving
                    // spec + "_" + marker.
                    m_dicResFamily_Spec_Element[familyId] = selText + "_" + eleText;
                }
            }
            else
            {
                // Tab 1 takes the first element listed for the spec in the constructor's
                // dictionary, falling back to the marker. Picking the marker entry gives
                // "marker_marker" unless the marker is itself a key, which is the value
                // button1_Click asks about.
                string eleName = unKnowStr;
                if (m_dicSpec_Element.ContainsKey(selText))
                {
                    List<string> lstEle = m_dicSpec_Element[selText];
                    if (lstEle.Count > 0)
                    {
                        eleName = lstEle[0];
                    }
                }

                // Computed once, because every selected row receives the same spec and element.
                string specEle = selText + "_" + eleName;
                for (int i = 0; i < dataGridView_UnKnowFamily.SelectedRows.Count; i++)
                {
                    dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[2].Value = selText;
                    dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[3].Value = eleName;

                    string familyId = dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[0].Value.ToString();
                    m_dicResFamily_Spec_Element[familyId] = specEle;
                }
            }
        }

        /// <summary>
        /// Registers one candidate pair for a family. The first call for a family id also adds its
        /// row to the first grid, with that pair as the default choice. Later calls only widen the
        /// family's candidate list.
        /// </summary>
        public void AddFamilyTypeAndSpec(Element ele, string family_id, string family, string familyType, string familySpec, string elementName)
        {
            List<string> lstSpecEle = new List<string>();

            string specEle = familySpec + "_" + elementName;
            // Re-registering a family id turns its export flag back on, even if the user had
            // cleared it.
            m_dicElement_Export[family_id] = true;

            if (m_dicFamily_Spec.ContainsKey(family))
            {
                lstSpecEle = m_dicFamily_Spec[family];
                // Contains keeps the candidate list free of duplicates when the same pair is
                // reported for several elements.
                if (!lstSpecEle.Contains(specEle))
                {
                    lstSpecEle.Add(specEle);
                }
            }
            else
            {
                lstSpecEle.Add(specEle);
            }

            m_dicFamily_Spec[family] = lstSpecEle;

            // The row and the default choice are created only once per family id, so the grid gets
            // one row per id however many elements share it.
            if (!m_dicResFamily_Spec_Element.ContainsKey(family_id))
            {
                m_dicResFamily_Spec_Element[family_id] = specEle;

                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dataGridViewZuConfigure);
                row.Cells[0].Value = family_id;
                row.Cells[1].Value = familyType;
                row.Cells[2].Value = familySpec;
                row.Cells[3].Value = elementName;
                row.Cells[4].Value = true;

                dataGridViewZuConfigure.Rows.Add(row);
            }

            m_dicEle_Family[ele] = family_id;
        }

        /// <summary>
        /// Expands a spec into one candidate pair per element name that the constructor's
        /// dictionary lists for it. An unlisted spec, or an empty list, adds nothing: no row, no
        /// export flag and no element link.
        /// </summary>
        public void AddFamilyTypeAndSpec(Element ele, string family_id, string family, string familyType, string familySpec)
        {
            List<string> lstSpecEle = new List<string>();

            if (!m_dicSpec_Element.ContainsKey(familySpec))
            {
                return;
            }

            lstSpecEle = m_dicSpec_Element[familySpec];
            // The first element name becomes the row's default, because only the first pass finds
            // the family id unregistered.
            for (int i = 0; i < lstSpecEle.Count; i++)
            {
                string elementName = lstSpecEle[i];

                List<string> lstSpecEle2 = new List<string>();

                string specEle = familySpec + "_" + elementName;
                m_dicElement_Export[family_id] = true;

                if (m_dicFamily_Spec.ContainsKey(family))
                {
                    lstSpecEle2 = m_dicFamily_Spec[family];
                    if (!lstSpecEle2.Contains(specEle))
                    {
                        lstSpecEle2.Add(specEle);
                    }
                }
                else
                {
                    lstSpecEle2.Add(specEle);
                }

                m_dicFamily_Spec[family] = lstSpecEle2;

                if (!m_dicResFamily_Spec_Element.ContainsKey(family_id))
                {
                    m_dicResFamily_Spec_Element[family_id] = specEle;

                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(dataGridViewZuConfigure);
                    row.Cells[0].Value = family_id;
                    row.Cells[1].Value = familyType;
                    row.Cells[2].Value = familySpec;
                    row.Cells[3].Value = elementName;
                    row.Cells[4].Value = true;

                    dataGridViewZuConfigure.Rows.Add(row);
                }

                // Rewritten on every pass with the same id, so the element keeps a single link.
                m_dicEle_Family[ele] = family_id;
            }
        }

        /// <summary>
        /// Adds a row to the second grid. Its cells are created from the first grid's columns,
        /// which match this grid's four text columns and check box. The stored pair always ends in
        /// the marker, whatever element name the row shows, and no candidates are recorded for the
        /// family.
        /// </summary>
        public void AddUnKnowElementFamily(Element ele, string family_id, string familyType, string familySpec, string elementName)
        {
            m_dicElement_Export[family_id] = true;
            // There is no duplicate check here, so each call adds another row even for the same
            // family id.
            m_dicResFamily_Spec_Element[family_id] = familySpec + "_" + unKnowStr;

            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(dataGridViewZuConfigure);
            row.Cells[0].Value = family_id;
            row.Cells[1].Value = familyType;
            row.Cells[2].Value = familySpec;
            row.Cells[3].Value = elementName;
            row.Cells[4].Value = true;


            dataGridView_UnKnowFamily.Rows.Add(row);
            m_dicEle_Family[ele] = family_id;
        }

        /// <summary>
        /// Resets both grids, the candidates, the chosen pairs and the element links. Export flags
        /// and the constructor's dictionaries are kept, and the Add methods set flags to true
        /// again.
        /// </summary>
        public void Clear()
        {
            dataGridViewZuConfigure.Rows.Clear();
            dataGridView_UnKnowFamily.Rows.Clear();
            m_dicFamily_Spec.Clear();
            m_dicResFamily_Spec_Element.Clear();

            m_dicEle_Family.Clear();
        }

        /// <summary>
        /// Returns the chosen pair for a family id, or "" when the id is null, was never
        /// registered, or has export cleared.
        /// </summary>
        public string GetSpecNameFromFamily(string family_id, string systemType)
        {
            if (family_id == null)
            {
                return "";
            }

            if (!m_dicResFamily_Spec_Element.ContainsKey(family_id))
            {
                return "";
            }

            if (!m_dicElement_Export.ContainsKey(family_id))
            {
                return "";
            }

            if (!m_dicElement_Export[family_id])
            {
                return "";
            }

            return m_dicResFamily_Spec_Element[family_id];
        }

        /// <summary>
        /// Resolves the chosen pair to its int through the constructor's dictionary. It returns -1
        /// only when the user cleared export, and 0 when the id is null, unregistered, or its pair
        /// is not a key. For example, a pair containing the marker usually falls to 0.
        /// </summary>
        public int GetElementIDFromFamily(string family_id, string systemType)
        {
            if (family_id == null)
            {
                return 0;
            }

            if (!m_dicResFamily_Spec_Element.ContainsKey(family_id))
            {
                return 0;
            }

            if (!m_dicElement_Export.ContainsKey(family_id))
            {
                return 0;
            }

            if (!m_dicElement_Export[family_id])
            {
                return -1;
            }

            string specEle = m_dicResFamily_Spec_Element[family_id];
            if (!m_dicElement.ContainsKey(specEle))
            {
                return 0;
            }

            return m_dicElement[specEle];
        }

        /// <summary>
        /// The row total of both grids, so rows on either tab count.
        /// </summary>
        public int RecordCount()
        {
            if (dataGridViewZuConfigure == null || dataGridView_UnKnowFamily == null)
            {
                return 0;
            }

            return dataGridViewZuConfigure.Rows.Count + dataGridView_UnKnowFamily.Rows.Count;
        }

        /// <summary>
        /// Hides any open combo and snapshots the selected rows. The check-box handler then uses
        /// the snapshot to spread one toggle across a multi-row selection.
        /// </summary>
        private void dataGridViewZuConfigure_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;

            m_selRows.Clear();
            for (int i = 0; i < dataGridViewZuConfigure.SelectedRows.Count; i++)
            {
                m_selRows.Add(dataGridViewZuConfigure.SelectedRows[i].Index);
            }
        }

        /// <summary>
        /// The combos sit on fixed cell rectangles, so any change in column width would leave them
        /// misplaced.
        /// </summary>
        private void dataGridViewZuConfigure_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;
        }

        private void dataGridViewZuConfigure_CurrentCellChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns true when the caller should stop. At the first chosen pair that contains the
        /// marker in either part, the user is asked: Yes continues (false) and No pauses (true).
        /// Only one question is asked however many pairs are unresolved.
        /// </summary>
        public bool IsPause()
        {
            foreach (string speEle in m_dicResFamily_Spec_Element.Values)
            {
                if (speEle.Contains(unKnowStr))
                {
                    DialogResult result = MessageBox.Show(Properties.Resources.mepForm_prompt, Properties.Resources.mepForm_confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (result == DialogResult.Yes)
                    {
                        return false;
                    }
                    else if (result == DialogResult.No)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Confirms the dialog. It asks first only when some pair is exactly marker + "_" + marker,
        /// meaning both parts are unresolved; a pair with one part unresolved passes without a
        /// question here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (m_dicResFamily_Spec_Element.ContainsValue(unKnowStr + "_" + unKnowStr))
            {
                DialogResult result = MessageBox.Show(Properties.Resources.mepForm_prompt, Properties.Resources.mepForm_confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                {
                    DialogResult = DialogResult.OK;
                }
                else if (result == DialogResult.No)
                {
                    // Answering No leaves the form open so the user can keep editing.
                    return;
                }
            }

            DialogResult = DialogResult.OK;

            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;

            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;

            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;

            Close();
        }

        /// <summary>
        /// Lets a caller hide both floating combos from outside the form.
        /// </summary>
        public void OkSet()
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;
        }

        /// <summary>
        /// Scrolling moves the cells but not the combos, so they are hidden instead of left over
        /// the wrong row.
        /// </summary>
        private void dataGridViewZuConfigure_Scroll(object sender, ScrollEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;
        }

        /// <summary>
        /// Clears the selection of the grid being left, so that rows selected on a hidden tab do
        /// not linger there. It then moves the combos to the grid now shown.
        /// </summary>
        private void tabControl_tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;

            if (tabControl_tab.SelectedIndex == 0)
            {
                dataGridView_UnKnowFamily.ClearSelection();
            }
            else
            {
                dataGridViewZuConfigure.ClearSelection();
            }

            initComboxControl();
        }

        /// <summary>
        /// A control has a single parent, and GetCellDisplayRectangle gives coordinates relative to
        /// its grid, so both combos are re-parented to the active tab's grid.
        /// </summary>
        private void initComboxControl()
        {
            if (tabControl_tab.SelectedIndex == 0)
            {
                if (dataGridView_UnKnowFamily.Controls.Contains(cmb_Temp_Spec))
                {
                    dataGridView_UnKnowFamily.Controls.Remove(cmb_Temp_Spec);
                }

                if (dataGridView_UnKnowFamily.Controls.Contains(cmb_Temp_Element))
                {
                    dataGridView_UnKnowFamily.Controls.Remove(cmb_Temp_Element);
                }

                if (!dataGridViewZuConfigure.Controls.Contains(cmb_Temp_Spec))
                {
                    dataGridViewZuConfigure.Controls.Add(cmb_Temp_Spec);
                }

                if (!dataGridViewZuConfigure.Controls.Contains(cmb_Temp_Element))
                {
                    dataGridViewZuConfigure.Controls.Add(cmb_Temp_Element);
                }
            }
            else
            {
                if (dataGridViewZuConfigure.Controls.Contains(cmb_Temp_Spec))
                {
                    dataGridViewZuConfigure.Controls.Remove(cmb_Temp_Spec);
                }

                if (dataGridViewZuConfigure.Controls.Contains(cmb_Temp_Element))
                {
                    dataGridViewZuConfigure.Controls.Remove(cmb_Temp_Element);
                }

                if (!dataGridView_UnKnowFamily.Controls.Contains(cmb_Temp_Spec))
                {
                    dataGridView_UnKnowFamily.Controls.Add(cmb_Temp_Spec);
                }

                if (!dataGridView_UnKnowFamily.Controls.Contains(cmb_Temp_Element))
                {
                    dataGridView_UnKnowFamily.Controls.Add(cmb_Temp_Element);
                }
            }
        }

        /// <summary>
        /// Handles only the export check box (column 4). If the toggled row was part of the
        /// selection captured at mouse down, every row in it gets the same value and export flag.
        /// Otherwise the snapshot becomes just this row.
        /// </summary>
        private void dataGridViewZuConfigure_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_isSetting)
            {
                return;
            }

            if (e.RowIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == 4)
            {
                bool selValue = false;

                // The check box cells hold booleans, because every row is created with true in
                // column 4.
                selValue = (Boolean)dataGridViewZuConfigure.Rows[e.RowIndex].Cells[4].Value;

                if (!m_selRows.Contains(e.RowIndex))
                {
                    m_selRows.Clear();
                    m_selRows.Add(e.RowIndex);
                }

                for (int i = 0; i < m_selRows.Count; i++)
                {
                    dataGridViewZuConfigure.Rows[m_selRows[i]].Cells[4].Value = selValue;

                    // The export flag is keyed by the family id in column 0, the same key the Get
                    // methods use.
                    m_dicElement_Export[dataGridViewZuConfigure.Rows[m_selRows[i]].Cells[0].Value.ToString()] = selValue;
                    // Each affected row is selected again, so the group stays selected after the
                    // click.
                    dataGridViewZuConfigure.Rows[m_selRows[i]].Selected = true;
                }
            }
        }

        /// <summary>
        /// A check-box click only marks the cell dirty. Committing at once raises CellValueChanged
        /// immediately, instead of only when the user leaves the cell.
        /// </summary>
        private void dataGridViewZuConfigure_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridViewZuConfigure.IsCurrentCellDirty)
            {
                dataGridViewZuConfigure.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Same propagation as the first grid's handler, using the shared m_selRows snapshot taken
        /// from this grid's mouse down.
        /// </summary>
        private void dataGridView_UnKnowFamily_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_isSetting)
            {
                return;
            }

            if (e.RowIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == 4)
            {
                bool selValue = false;

                selValue = (Boolean)dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[4].Value;

                if (!m_selRows.Contains(e.RowIndex))
                {
                    m_selRows.Clear();
                    m_selRows.Add(e.RowIndex);
                }

                for (int i = 0; i < m_selRows.Count; i++)
                {
                    dataGridView_UnKnowFamily.Rows[m_selRows[i]].Cells[4].Value = selValue;

                    m_dicElement_Export[dataGridView_UnKnowFamily.Rows[m_selRows[i]].Cells[0].Value.ToString()] = selValue;
                    dataGridView_UnKnowFamily.Rows[m_selRows[i]].Selected = true;
                }
            }
        }

        /// <summary>
        /// Commits the check-box edit at once so the export flag changes on the click itself.
        /// </summary>
        private void dataGridView_UnKnowFamily_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView_UnKnowFamily.IsCurrentCellDirty)
            {
                dataGridView_UnKnowFamily.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Strips the last "_" part to get the key into m_dicFamily_Spec. For example, "Duct_42"
        /// gives "Duct". Unlike the pair helpers, it returns "" when there is no underscore.
        /// </summary>
        private string getFamilyFromFamilyId(string family_Id)
        {
            int index = family_Id.LastIndexOf('_');
            string familyName = "";
            if (index >= 0)
            {
                familyName = family_Id.Substring(0, index);
            }

            return familyName;
        }

        /// <summary>
        /// Opens the spec or element combo over the clicked cell. Its list holds only the values
        /// that every selected row's family can take, so one choice can apply to all of them.
        /// </summary>
        private void dataGridViewZuConfigure_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridViewZuConfigure.CurrentCell == null)
            {
                return;
            }

            // Spec list: the first selected row seeds the list with its family's spec names, and
            // each further row intersects with its own. For example, {A, B} and {B, C} leave {B}.
            // An empty result stops the loop early.
            if (e.ColumnIndex == 2)
            {
                try
                {
                    cmb_Temp_Spec.Items.Clear();

                    List<string> interList = new List<string>();

                    bool isSelected = false;
                    for (int i = 0; i < dataGridViewZuConfigure.SelectedRows.Count; i++)
                    {
                        if (dataGridViewZuConfigure.SelectedRows[i].Index == e.RowIndex)
                        {
                            isSelected = true;
                        }

                        string familyId = dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[0].Value.ToString();

                        string family = getFamilyFromFamilyId(familyId);

                        // A family with no candidate list makes this indexer throw, and the catch
                        // below then just hides both combos.
                        List<string> lstSpecEle = m_dicFamily_Spec[family];

                        List<string> tempList = new List<string>();

                        if (i == 0)
                        {                            
                            for (int j = 0; j < lstSpecEle.Count; j++)
                            {
                                interList.Add(getSpecNameFromSpecEle(lstSpecEle[j]));
                            }                           
                        }
                        else
                        {
                            for (int j = 0; j < lstSpecEle.Count; j++)
                            {
                                tempList.Add(getSpecNameFromSpecEle(lstSpecEle[j]));
                            }

                            interList = interList.Intersect(tempList).ToList();
                            if (interList.Count == 0)
                            {
                                break;
                            }
                        }
                    }

                    // When the click lands outside the selection, the selection collapses to the
                    // clicked row and that row's spec names are added to the list.
                    if (!isSelected)
                    {
                        string familyId = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[0].Value.ToString();

                        int index = familyId.LastIndexOf('_');
                        string family = "";
                        if (index >= 0)
                        {
                            family = familyId.Substring(0, index);
                        }

                        List<string> lstSpecEle = m_dicFamily_Spec[family];

                        for (int j = 0; j < lstSpecEle.Count; j++)
                        {
                            interList.Add(getSpecNameFromSpecEle(lstSpecEle[j]));
                        }

                        dataGridViewZuConfigure.ClearSelection();
                        dataGridViewZuConfigure.Rows[e.RowIndex].Selected = true;
                    }

                    // Distinct is needed because several pairs of one family can share a spec. For
                    // example, "A_X", "A_Y" and "B_Z" give A and B.
                    interList = interList.Distinct().ToList();
                    for (int i = 0; i < interList.Count; i++)
                    {
                        cmb_Temp_Spec.Items.Add(interList[i]);
                    }

                    Rectangle r = dataGridViewZuConfigure.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                    string text = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                    // Guarded so that showing the current value does not trigger the selection
                    // handler and rewrite the rows.
                    m_isSetting = true;
                    cmb_Temp_Spec.Text = text;
                    m_isSetting = false;

                    // The combo covers the cell exactly, using the display rectangle in grid
                    // coordinates.
                    cmb_Temp_Spec.Left = r.Left;
                    cmb_Temp_Spec.Top = r.Top;
                    cmb_Temp_Spec.Width = r.Width;
                    cmb_Temp_Spec.Height = r.Height;
                    cmb_Temp_Spec.Visible = true;
                    cmb_Temp_Element.Visible = false;
                }
                catch
                {
                    cmb_Temp_Spec.Visible = false;
                    cmb_Temp_Element.Visible = false;
                }
            }
            else if (e.ColumnIndex == 3)
            {
                // Element list: only elements paired with the clicked row's current spec are
                // offered, intersected across all selected rows in the same way as the spec list.
                try
                {
                    cmb_Temp_Element.Items.Clear();

                    bool isSelected = false;

                    List<string> lstInter = new List<string>();

                    string spec = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[2].Value.ToString();

                    for (int i = 0; i < dataGridViewZuConfigure.SelectedRows.Count; i++)
                    {
                        if (dataGridViewZuConfigure.SelectedRows[i].Index == e.RowIndex)
                        {
                            isSelected = true;
                        }

                        string familyId = dataGridViewZuConfigure.Rows[dataGridViewZuConfigure.SelectedRows[i].Index].Cells[0].Value.ToString();

                        string family = getFamilyFromFamilyId(familyId);

                        List<string> lstSpecEle = m_dicFamily_Spec[family];

                        List<string> tempList = new List<string>();

                        if (i == 0)
                        {
                            for (int j = 0; j < lstSpecEle.Count; j++)
                            {
                                string specName = getSpecNameFromSpecEle(lstSpecEle[j]);

                                if (spec == specName)
                                {
                                    lstInter.Add(getElementNameFromSpecEle(lstSpecEle[j]));
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < lstSpecEle.Count; j++)
                            {
                                string specName = getSpecNameFromSpecEle(lstSpecEle[j]);

                                if (spec == specName)
                                {
                                    tempList.Add(getElementNameFromSpecEle(lstSpecEle[j]));
                                }
                            }

                            lstInter = lstInter.Intersect(tempList).ToList();
                            if (lstInter.Count == 0)
                            {
                                break;
                            }
                        }
                    }

                    // For a click outside the selection, every element name of the row's family is
                    // added, without filtering by spec.
                    if (!isSelected)
                    {
                        string familyId = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[0].Value.ToString();
                        int index = familyId.LastIndexOf('_');
                        string family = "";
                        if (index >= 0)
                        {
                            family = familyId.Substring(0, index);
                        }

                        List<string> lstSpecEle = m_dicFamily_Spec[family];

                        for (int j = 0; j < lstSpecEle.Count; j++)
                        {
                            lstInter.Add(getElementNameFromSpecEle(lstSpecEle[j]));
                        }

                        dataGridViewZuConfigure.ClearSelection();
                        dataGridViewZuConfigure.Rows[e.RowIndex].Selected = true;
                    }

                    lstInter = lstInter.Distinct().ToList();

                    for (int i = 0; i < lstInter.Count; i++)
                    {
                        cmb_Temp_Element.Items.Add(lstInter[i]);
                    }

                    Rectangle r = dataGridViewZuConfigure.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                    string text = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                    m_isSetting = true;
                    cmb_Temp_Element.Text = text;
                    m_isSetting = false;

                    cmb_Temp_Element.Left = r.Left;
                    cmb_Temp_Element.Top = r.Top;
                    cmb_Temp_Element.Width = r.Width;
                    cmb_Temp_Element.Height = r.Height;
                    cmb_Temp_Element.Visible = true;
                    cmb_Temp_Spec.Visible = false;
                }
                catch
                {
                    cmb_Temp_Element.Visible = false;
                    cmb_Temp_Spec.Visible = false;
                }
            }
            else
            {
                cmb_Temp_Spec.Visible = false;
                cmb_Temp_Element.Visible = false;
            }
        }

        private void dataGridView_UnKnowFamily_Scroll(object sender, ScrollEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;
        }

        private void dataGridView_UnKnowFamily_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;
        }

        /// <summary>
        /// Opens a combo over a clicked cell of the second grid. These lists come from the
        /// constructor's spec dictionary rather than from per-family candidates, and they always
        /// end with the marker as a choice.
        /// </summary>
        private void dataGridView_UnKnowFamily_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridView_UnKnowFamily.CurrentCell == null)
            {
                return;
            }

            if (e.ColumnIndex == 2)
            {
                try
                {
                    cmb_Temp_Spec.Items.Clear();

                    bool isSelected = false;
                    for (int i = 0; i < dataGridView_UnKnowFamily.SelectedRows.Count; i++)
                    {
                        if (dataGridView_UnKnowFamily.SelectedRows[i].Index == e.RowIndex)
                        {
                            isSelected = true;
                        }
                    }

                    if (!isSelected)
                    {
                        dataGridView_UnKnowFamily.ClearSelection();
                        dataGridView_UnKnowFamily.Rows[e.RowIndex].Selected = true;
                    }

                    // Every known spec is offered whatever the selection, followed by the marker
                    // so a row can be set back to unresolved.
                    foreach (string spec in m_dicSpec_Element.Keys)
                    {
                        cmb_Temp_Spec.Items.Add(spec);
                    }

                    cmb_Temp_Spec.Items.Add(unKnowStr);

                    Rectangle r = dataGridView_UnKnowFamily.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                    string text = dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                    m_isSetting = true;
                    cmb_Temp_Spec.Text = text;
                    m_isSetting = false;

                    cmb_Temp_Spec.Left = r.Left;
                    cmb_Temp_Spec.Top = r.Top;
                    cmb_Temp_Spec.Width = r.Width;
                    cmb_Temp_Spec.Height = r.Height;
                    cmb_Temp_Spec.Visible = true;
                    cmb_Temp_Element.Visible = false;
                }
                catch
                {
                    cmb_Temp_Spec.Visible = false;
                    cmb_Temp_Element.Visible = false;
                }
            }
            else if (e.ColumnIndex == 3)
            {
                try
                {
                    cmb_Temp_Element.Items.Clear();
                    bool isSelected = false;

                    string spec = dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[2].Value.ToString();

                    // Element choices depend on the spec, so the handler checks that all selected
                    // rows share the clicked row's spec. The loop stops at the first difference.
                    bool isSpecSame = true;

                    for (int i = 0; i < dataGridView_UnKnowFamily.SelectedRows.Count; i++)
                    {
                        if (dataGridView_UnKnowFamily.SelectedRows[i].Index == e.RowIndex)
                        {
                            isSelected = true;
                        }

                        string temSpec = dataGridView_UnKnowFamily.Rows[dataGridView_UnKnowFamily.SelectedRows[i].Index].Cells[2].Value.ToString();
                        if (temSpec != spec)
                        {
                            isSpecSame = false;
                            break;
                        }
                    }

                    // With mixed specs the item list stays cleared, so the combo appears showing
                    // the current value but offers nothing to pick.
                    if (isSelected && !isSpecSame)
                    {
                        Rectangle r0 = dataGridView_UnKnowFamily.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                        string text0 = dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                        m_isSetting = true;
                        cmb_Temp_Element.Text = text0;
                        m_isSetting = false;

                        cmb_Temp_Element.Left = r0.Left;
                        cmb_Temp_Element.Top = r0.Top;
                        cmb_Temp_Element.Width = r0.Width;
                        cmb_Temp_Element.Height = r0.Height;

                        cmb_Temp_Element.Visible = true;
                        cmb_Temp_Spec.Visible = false;

                        return;
                    }

                    // A spec missing from the dictionary, such as the marker, yields only the
                    // marker entry.
                    if (m_dicSpec_Element.ContainsKey(spec))
                    {
                        List<string> lstEle = m_dicSpec_Element[spec];
                        for (int i = 0; i < lstEle.Count; i++)
                        {
                            cmb_Temp_Element.Items.Add(lstEle[i]);
                        }
                    }

                    cmb_Temp_Element.Items.Add(unKnowStr);

                    if (!isSelected)
                    {
                        dataGridView_UnKnowFamily.ClearSelection();
                        dataGridView_UnKnowFamily.Rows[e.RowIndex].Selected = true;
                    }

                    Rectangle r = dataGridView_UnKnowFamily.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);

                    string text = dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                    m_isSetting = true;
                    cmb_Temp_Element.Text = text;
                    m_isSetting = false;

                    cmb_Temp_Element.Left = r.Left;
                    cmb_Temp_Element.Top = r.Top;
                    cmb_Temp_Element.Width = r.Width;
                    cmb_Temp_Element.Height = r.Height;

                    cmb_Temp_Element.Visible = true;
                    cmb_Temp_Spec.Visible = false;
                }
                catch
                {
                    cmb_Temp_Element.Visible = false;
                    cmb_Temp_Spec.Visible = false;
                }
            }
            else
            {
                cmb_Temp_Spec.Visible = false;
                cmb_Temp_Element.Visible = false;
            }
        }

        /// <summary>
        /// Hides any open combo and captures this grid's selection, for use by the check-box
        /// handler of the same grid.
        /// </summary>
        private void dataGridView_UnKnowFamily_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            cmb_Temp_Spec.Visible = false;
            cmb_Temp_Element.Visible = false;

            m_selRows.Clear();
            for (int i = 0; i < dataGridView_UnKnowFamily.SelectedRows.Count; i++)
            {
                m_selRows.Add(dataGridView_UnKnowFamily.SelectedRows[i].Index);
            }
        }

        /// <summary>
        /// Finds the model element behind the double-clicked row and selects and shows it in the
        /// Revit view. It does nothing without a UI document, a linked element, or when the element
        /// is no longer valid.
        /// </summary>
        private void dataGridViewZuConfigure_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (m_uidoc == null)
            {
                return;
            }

            string strFamily = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[0].Value.ToString();
            if (!m_dicEle_Family.ContainsValue(strFamily))
            {
                return;
            }

            // The lookup is by value, so when several elements share the family id the first one
            // found is used.
            Element ele = m_dicEle_Family.FirstOrDefault(q => q.Value == strFamily).Key;

            if (ele == null)
            {
                return;
            }

            // IsValidObject is false once the element has been deleted or its document closed, and
            // using it after that would fail.
            if (!ele.IsValidObject)
            {
                return;
            }

            ElementId ele_id = ele.Id;
            List<ElementId> idss = new List<ElementId>();
            idss.Add(ele_id);

            Autodesk.Revit.UI.Selection.Selection seles = m_uidoc.Selection;
            Autodesk.Revit.UI.Selection.SelElementSet eleSet = seles.Elements;
            // The element is inserted into the current selection set, so the elements already
            // selected stay selected.
            eleSet.Insert(ele);
            // ShowElements brings the element into view. The set is assigned back afterwards,
            // because changes to the set take effect only once it is given back to the selection.
            m_uidoc.ShowElements(idss);
            seles.Elements = eleSet;
        }

        /// <summary>
        /// Same locate behaviour as the first grid. The element links are shared, so rows from
        /// either grid resolve the same way.
        /// </summary>
        private void dataGridView_UnKnowFamily_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (m_uidoc == null)
            {
                return;
            }

            string strFamily = dataGridView_UnKnowFamily.Rows[e.RowIndex].Cells[0].Value.ToString();
            if (!m_dicEle_Family.ContainsValue(strFamily))
            {
                return;
            }

            Element ele = m_dicEle_Family.FirstOrDefault(q => q.Value == strFamily).Key;

            if (ele == null)
            {
                return;
            }

            if (!ele.IsValidObject)
            {
                return;
            }

            ElementId ele_id = ele.Id;
            List<ElementId> idss = new List<ElementId>();
            idss.Add(ele_id);

            Autodesk.Revit.UI.Selection.Selection seles = m_uidoc.Selection;
            Autodesk.Revit.UI.Selection.SelElementSet eleSet = seles.Elements;
            eleSet.Insert(ele);
            m_uidoc.ShowElements(idss);
            seles.Elements = eleSet;
        }
    }
}
