/*
 * Hosts a grid where each Revit family and type pair gets a spec string and an export flag, and
 * turns those choices into element IDs through GetElementIDFromFamily. Callers fill the pairs with
 * AddFamilyTypeAndSpecAndElement (tab one) or AddUnKnowElementFamily (tab two); InitUi then binds
 * the rows for the selected tab. Every pair is keyed as family + "_" + type in m_dicFamilyToSpec
 * and m_dicElement_Export, and the grid handlers write user edits back to those dictionaries.
 * Clear can reload the mapping from the document's "TuJianFamilyToSpec" data, and SaveExpandData
 * writes it back, but only after OkSet has been called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;

namespace CALMELIOExporterUtil
{
    public partial class PolysemyConfigure : Form
    {
        Dictionary<String,List<String>> m_dicFamily_Spec = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps the "family_type" key to the chosen spec text, such as "Spec_Element", which
        /// GetElementIDFromFamily looks up in m_dicElement.
        /// </summary>
        Dictionary<String, String> m_dicFamilyToSpec = new Dictionary<string, String>();

        /// <summary>
        /// Family name to its list of type names, shown on the first tab; each type is stored only
        /// once per family.
        /// </summary>
        Dictionary<String, List<String>> m_dicSimilar_Element = new Dictionary<string, List<string>>();
        /// <summary>
        /// Spec text to element ID, as passed in by the caller; GetElementIDFromFamily returns
        /// these values.
        /// </summary>
        Dictionary<String,int> m_dicElement = new Dictionary<String,int>();
        /// <summary>
        /// Spec name to its element names; SetIsSite builds the drop-down tree from it.
        /// </summary>
        Dictionary<String, List<String>> m_dicSpec_Element = new Dictionary<string, List<string>>();
        /// <summary>
        /// Export flag per "family_type" key; both Add methods set it to true, and the check-box
        /// column edits it.
        /// </summary>
        Dictionary<string, bool> m_dicElement_Export = new Dictionary<string, bool>();

        /// <summary>
        /// Same shape as m_dicSimilar_Element, but filled by AddUnKnowElementFamily and shown on
        /// the second tab.
        /// </summary>
        Dictionary<String, List<String>> m_dicUnKnow_Element = new Dictionary<string, List<string>>();

        /// <summary>
        /// Drop-down laid over spec cells (column 2) by CellMouseUp; SetIsSite replaces it with a
        /// new instance.
        /// </summary>
        ComboBoxTree cmb_Spec_Element = new ComboBoxTree();

        /// <summary>
        /// Set by OkSet; SaveExpandData writes nothing while it is false and clears it once it
        /// writes.
        /// </summary>
        bool m_isModifed = false;
        /// <summary>
        /// True while tabChange rebinds rows, so CellValueChanged ignores the values the binding
        /// writes.
        /// </summary>
        bool m_isChanging = false;
        /// <summary>
        /// True while CellMouseUp sets the combo text, so cmb_Element_SelectedIndexChanged does not
        /// write that text back to the rows.
        /// </summary>
        bool m_isSetting = false;

        bool m_isSite = false;
        Document m_doc;

        /// <summary>
        /// Distinct row indexes selected at mouse down, kept so a check-box edit can apply to the
        /// whole selection.
        /// </summary>
        List<Int32> m_selRows = new List<int>();

        /// <summary>
        /// When true, the next Clear reloads m_dicFamilyToSpec from the document and then sets this
        /// back to false.
        /// </summary>
        bool m_isClearExpData = true;

        string unKnowStr = "";
        string unKnowStr_unknow = "";

        /// <summary>
        /// dicSpecElement and dicElement are kept by reference, not copied. OnBindDataDetail is
        /// hooked here, so every row the grid binds gets filled in by
        /// cdgvElementItemInfo_OnBindDataDetail.
        /// </summary>
        public PolysemyConfigure(Dictionary<String, List<String>> dicSpecElement, Dictionary<String, int> dicElement)
        {
            unKnowStr = Properties.Resources.mainForm_unknow;
            unKnowStr_unknow = Properties.Resources.mainForm_unknow_unknow;

            InitializeComponent();

            dataGridViewZuConfigure.OnBindDataDetail += new CollapseDataGridView.BindDataDetailHandler(cdgvElementItemInfo_OnBindDataDetail);
            m_dicSpec_Element = dicSpecElement;
            m_dicElement = dicElement;
            // Column 2 holds the spec, the only column the user edits through the drop-down, so
            // its cells get their own background colour.
            this.dataGridViewZuConfigure.Columns[2].DefaultCellStyle.BackColor = System.Drawing.Color.Aqua;
            this.CenterToScreen();
        }

        /// <summary>
        /// Rebuilds the drop-down from scratch and sets the site flag; the spec named "场地" is left
        /// out of the list unless isSite is true.
        /// </summary>
        public void SetIsSite(bool isSite)
        {
            this.cmb_Spec_Element.Visible = false;
            // The old instance is only hidden and dropped here, not removed from the grid's
            // controls.
            cmb_Spec_Element = null;

            cmb_Spec_Element = new ComboBoxTree();
            cmb_Spec_Element.Visible = false;
            // The new combo is added to the grid's own controls, so the cell rectangles
            // CellMouseUp reads line up with the grid's client area.
            cmb_Spec_Element.SelectedIndexChanged += new EventHandler(cmb_Element_SelectedIndexChanged);
            this.dataGridViewZuConfigure.Controls.Add(cmb_Spec_Element);
            cmb_Spec_Element.DropDownStyle = ComboBoxStyle.DropDownList;

            m_isSite = isSite;

            cmb_Spec_Element.TreeView.Nodes.Clear();
            foreach (String specName in m_dicSpec_Element.Keys)
            {
                if (specName == "场地" && m_isSite == false)
                {
                    continue;
 
                }
                TreeNode nodeSpec = cmb_Spec_Element.TreeView.Nodes.Add(specName);
                nodeSpec.Expand();
                List<String> lstEle = m_dicSpec_Element[specName];
                for (int j = 0; j < lstEle.Count; j++)
                {
                    nodeSpec.Nodes.Add(lstEle[j]);
                    // The flat item text is "spec_element". This matches the form of the values
                    // the Add methods store, so a stored value can be found by its text.
                    cmb_Spec_Element.Items.Add(specName + "_" + lstEle[j]);
                }
            }

            {
                // An entry for unknown elements is always added after the real specs.
                TreeNode nodeSpec = cmb_Spec_Element.TreeView.Nodes.Add(unKnowStr);
                nodeSpec.Expand();
                nodeSpec.Nodes.Add(unKnowStr);
                cmb_Spec_Element.TreeView.Nodes.Add("");
                cmb_Spec_Element.Items.Add(unKnowStr_unknow);
            }

            // Outside site mode, every mapping whose spec text contains "场地" is dropped. The keys
            // are gathered first because a Dictionary cannot be changed while it is being
            // enumerated.
            if (m_isSite == false)
            {

                List<String> lstRemove = new List<string>();
                foreach (string key in m_dicFamilyToSpec.Keys)
                {
                    string spec = m_dicFamilyToSpec[key];
                    if(spec.Contains( "场地"))
                    {
                        lstRemove.Add(key);
                    }

                }

                for (int i = 0; i < lstRemove.Count; i++)
                {
                    m_dicFamilyToSpec.Remove(lstRemove[i]);
                }

            }

        }

        /// <summary>
        /// Makes the next Clear reload the saved mapping from the document instead of keeping the
        /// one in memory.
        /// </summary>
        public void ClearExpand()
        {
            this.m_isClearExpData = true;
        }

        /// <summary>
        /// Must be called before a Clear that reloads or a SaveExpandData, since both read m_doc.
        /// </summary>
        public void SetCommandData(Document doc)
        {
            this.m_doc = doc;
        }

        /// <summary>
        /// Writes the chosen combo text into column 2 and into the mapping for each distinct
        /// selected row. Rows whose Tag is not an ElementItem still get the cell text but no
        /// mapping entry.
        /// </summary>
        void cmb_Element_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isSetting == true)
            {
                return;
            }
            List<Int32> selIds = new List<int>();
            for (int i = 0; i < this.dataGridViewZuConfigure.SelectedCells.Count; i++)
            {
                if (selIds.Contains(dataGridViewZuConfigure.SelectedCells[i].RowIndex) == false)
                {
                    selIds.Add(dataGridViewZuConfigure.SelectedCells[i].RowIndex);
                }
            }
            for (int i = 0; i < selIds.Count; i++)
            {
                dataGridViewZuConfigure.Rows[selIds[i]].Cells[2].Value = ((ComboBox)sender).Text;
                ElementItem tsi = dataGridViewZuConfigure.Rows[selIds[i]].Tag as ElementItem;
                if (tsi != null)
                {
                    string keys = tsi.FamilyName + "_" + tsi.FamilyType;
                    m_dicFamilyToSpec[keys] = ((ComboBox)sender).Text;
                }
               
            }
        }

        /// <summary>
        /// Adds a pair to the first tab and marks it for export. An existing spec mapping, for
        /// example one loaded from the document, is kept; familySpec + "_" + elementName is stored
        /// only when the key has none yet. Calling it twice with the same family and type adds
        /// nothing new.
        /// </summary>
        public void AddFamilyTypeAndSpecAndElement(String family, String familyType, String familySpec, String elementName)
        {
            string key = family + "_" + familyType;
            m_dicElement_Export[key] = true;
            if (m_dicSimilar_Element.ContainsKey(family))
            {
                List<String> lstType = m_dicSimilar_Element[family];
                if (lstType.Contains(familyType) == false)
                {
                    lstType.Add(familyType);
                    m_dicSimilar_Element[family] = lstType;
                }
                if (m_dicFamilyToSpec.ContainsKey(key) == false)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;
                }
                
            }
            else
            {
                List<String> lstType = new List<string>();
                lstType.Add(familyType);
                m_dicSimilar_Element[family] = lstType;

                if (m_dicFamilyToSpec.ContainsKey(key) == false)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;
            
                }
            }
        }

        /// <summary>
        /// Same as AddFamilyTypeAndSpecAndElement but fills the second tab, and in site mode it
        /// overwrites any existing mapping. For example, with m_isSite true, ("F","T","S","E") sets
        /// "F_T" to "S_E" even if "F_T" was already mapped.
        /// </summary>
        public void AddUnKnowElementFamily(String family, String familyType, String familySpec, String elementName)
        {
            string key = family + "_" + familyType;
            m_dicElement_Export[key] = true;
            if (m_dicUnKnow_Element.ContainsKey(family))
            {
                List<String> lstType = m_dicUnKnow_Element[family];
                if (lstType.Contains(familyType) == false)
                {
                    lstType.Add(familyType);
                    m_dicUnKnow_Element[family] = lstType;
                }

                if (m_isSite == true)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;
                }
                else if (m_dicFamilyToSpec.ContainsKey(key) == false)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;
                }
             
            }
            else
            {
                List<String> lstType = new List<string>();
                lstType.Add(familyType);
                m_dicUnKnow_Element[family] = lstType;

                if (m_isSite == true)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;
                }
                else if (m_dicFamilyToSpec.ContainsKey(key) == false)
                {
                    m_dicFamilyToSpec[key] = familySpec + "_" + elementName;

                }
            }

        }

        /// <summary>
        /// Empties the rows and both tab sources, but keeps the export flags. The spec mapping is
        /// kept too, unless a reload is pending.
        /// </summary>
        public void Clear()
        {
            this.dataGridViewZuConfigure.Rows.Clear();
            m_dicFamily_Spec.Clear();
            m_dicSimilar_Element.Clear();
            m_dicUnKnow_Element.Clear();

            if (m_isClearExpData == true)
            {
                m_isClearExpData = false;
                m_dicFamilyToSpec.Clear();

                // The stored text has the form "key:spec;key:spec". For "A_1:S_E;B_2:S_F" this
                // gives "A_1"→"S_E" and "B_2"→"S_F". A null value, or one of two characters or
                // fewer, loads nothing.
                string exp = GeometryUtils.GetDocExpandData(this.m_doc, "TuJianFamilyToSpec");
                if (exp != null && exp.Length > 2)
                {
                    List<String> list = exp.Split(';').ToList();
                    for (int i = 0; i < list.Count; i++)
                    {
                        List<String> keys = list[i].Split(':').ToList();
                        // Entries that do not split into exactly two parts, because of a missing
                        // ':' or an extra one, are skipped.
                        if (keys.Count == 2)
                        {
                            if (keys[0] == unKnowStr)
                            {
                                m_dicFamilyToSpec[keys[0]] = unKnowStr;
                            }
                            else
                            {
                                m_dicFamilyToSpec[keys[0]] = keys[1];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mapped spec text for the pair, or "" when family is null or the pair has no
        /// mapping.
        /// </summary>
        public string GetSpecNameFromFamily(string family, string systemType)
        {
            if (family == null)
            {
                return "";
            }
            string key = family + "_" + systemType;
            if (m_dicFamilyToSpec.ContainsKey(key))
            {
                return m_dicFamilyToSpec[key];
            }
            return "";
        }

        /// <summary>
        /// Returns 0 when family is null, when the pair was never added, or when its spec has no ID
        /// in m_dicElement. It returns -1 when the user turned export off for the pair; otherwise
        /// it returns the ID for the mapped spec.
        /// </summary>
        public int GetElementIDFromFamily(string family, string systemType)
        {
            if (family == null)
            {
                return 0;
            }
            string key = family + "_" + systemType;

            if (m_dicElement_Export.ContainsKey(key) == false)
            {
                return 0;
            }
            bool isExp = m_dicElement_Export[key];
            if (isExp == false)
            {
                return -1;
            }

            if (m_dicFamilyToSpec.ContainsKey(key))
            {
               
                string spec = m_dicFamilyToSpec[key];
                if (m_dicElement.ContainsKey(spec) == false)
                {
                    return 0;
                }
                return m_dicElement[spec];
            }
            return 0;
        }

        /// <summary>
        /// Always selects the first tab and rebinds it; the return value is always true.
        /// </summary>
        public bool InitUi()
        {
            tabControl_tab.SelectedIndex = 0;
            tabChange();
            return true;
        }

        /// <summary>
        /// Rebinds the grid for the selected tab, with m_isChanging set so that the values written
        /// during binding are not taken as user edits.
        /// </summary>
        void tabChange()
        {
            m_isChanging = true;
            if (tabControl_tab.SelectedIndex == 0)
            {
                InitSimilarElement();
            }
            else if (tabControl_tab.SelectedIndex == 1)
            {
                InitUnKnowElement();
            }

            m_isChanging = false;
        }

        /// <summary>
        /// Builds one group per family from m_dicSimilar_Element. Every pair must have an entry in
        /// m_dicFamilyToSpec, since the indexer throws on a missing key.
        /// </summary>
        void InitSimilarElement()
        {
            ElementItemGroupList datas = new ElementItemGroupList();

            foreach (string key in m_dicSimilar_Element.Keys)
            {
                ElementItemGroup data = new ElementItemGroup();

                data.Name = key;
                List<String> lstType = m_dicSimilar_Element[key];
                for (int i = 0; i < lstType.Count; i++)
                {
                    ElementItem item = new ElementItem();
                    item.FamilyName = key;
                    item.FamilyType = lstType[i];

                    string keys = item.FamilyName + "_" + item.FamilyType;
                    item.FamilySpec = m_dicFamilyToSpec[keys];
                    item.Group = data;
                    data.Add(item);
                }
                datas.Add(data);
            }

            dataGridViewZuConfigure.Rows.Clear();
            dataGridViewZuConfigure.BindDataSource<ElementItemGroupList, ElementItem>(datas);

        }

        /// <summary>
        /// Mirrors InitSimilarElement for m_dicUnKnow_Element, with the same need for a mapping per
        /// pair.
        /// </summary>
        void InitUnKnowElement()
        {
            ElementItemGroupList datas = new ElementItemGroupList();

            foreach (string key in m_dicUnKnow_Element.Keys)
            {
                ElementItemGroup data = new ElementItemGroup();

                data.Name = key;
                List<String> lstType = m_dicUnKnow_Element[key];
                for (int i = 0; i < lstType.Count; i++)
                {
                    ElementItem item = new ElementItem();
                    item.FamilyName = key;
                    item.FamilyType = lstType[i];

                    string keys = item.FamilyName + "_" + item.FamilyType;
                    item.FamilySpec = m_dicFamilyToSpec[keys];
                    item.Group = data;
                    data.Add(item);
                }
                datas.Add(data);
            }

            dataGridViewZuConfigure.Rows.Clear();
            dataGridViewZuConfigure.BindDataSource<ElementItemGroupList, ElementItem>(datas);
        }

        /// <summary>
        /// Called by the grid for each bound row. Only a group's main row shows the family name;
        /// the other rows leave it blank, so each family name appears once. Column 3 reads the
        /// export flag, which must exist for the pair.
        /// </summary>
        void cdgvElementItemInfo_OnBindDataDetail(object item, int rowIndex, bool isMainItem)
        {
            DataGridViewRow dgvRow = this.dataGridViewZuConfigure.Rows[rowIndex];
            ElementItem ele_type = item as ElementItem;

            if (isMainItem)
            {
                dgvRow.Cells[this._Family.Index].Value = ele_type.Group.Name;
            }
            else
            {
                dgvRow.Cells[this._Family.Index].Value = "";
            }

            dgvRow.Cells[this._FamilyType.Index].Value = ele_type.FamilyType;
            dgvRow.Cells[this._FamilySpec.Index].Value = ele_type.FamilySpec;

            dgvRow.Cells[3].Value = m_dicElement_Export[ele_type.FamilyName + "_" + ele_type.FamilyType];

        }

        /// <summary>
        /// Hides the drop-down and records the selection before the click can change it, so
        /// CellValueChanged can apply a check-box change to all the rows that were selected.
        /// </summary>
        private void dataGridViewZuConfigure_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            cmb_Spec_Element.Visible = false;

            this.m_selRows.Clear();
            for (int i = 0; i < this.dataGridViewZuConfigure.SelectedCells.Count; i++)
            {
                if (m_selRows.Contains(dataGridViewZuConfigure.SelectedCells[i].RowIndex) == false)
                {
                    m_selRows.Add(dataGridViewZuConfigure.SelectedCells[i].RowIndex);
                }
            }
        }

        
        /// <summary>
        /// Sets the clicked menu item's text as the spec for each distinct selected row that
        /// carries an ElementItem, in both the grid and the mapping.
        /// </summary>
        private void contextMenuSpec_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            List<Int32> selIds = new List<int>();
            for (int i = 0; i < this.dataGridViewZuConfigure.SelectedCells.Count; i++)
            {
                if (selIds.Contains(dataGridViewZuConfigure.SelectedCells[i].RowIndex) == false)
                {
                    selIds.Add(dataGridViewZuConfigure.SelectedCells[i].RowIndex);
                }
            }
            List<string> specs = new List<string>();
            for (int i = 0; i < selIds.Count; i++)
            {
                ElementItem tsi = dataGridViewZuConfigure.Rows[selIds[i]].Tag as ElementItem;
                if (tsi != null)
                {
                    dataGridViewZuConfigure.Rows[selIds[i]].Cells[2].Value = e.ClickedItem.Text;
                    string keys = tsi.FamilyName + "_" + tsi.FamilyType;
                    m_dicFamilyToSpec[keys] = e.ClickedItem.Text;
                }
            }
        }

        private void dataGridViewZuConfigure_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            cmb_Spec_Element.Visible = false;
        }

        private void dataGridViewZuConfigure_CurrentCellChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Joins each non-empty key as "key:spec" with ';' between them, the format Clear parses.
        /// For example, "A_1"→"S_E" and "B_2"→"S_F" give "A_1:S_E;B_2:S_F". It writes to m_doc, not
        /// to the doc argument.
        /// </summary>
        public void SaveExpandData(Document doc)
        {
            if (m_isModifed == false)
            {
                return;
            }
            m_isModifed = false;
            
            string exp = "";
            int orders = 0;
            foreach (string famiy in this.m_dicFamilyToSpec.Keys)
            {
                string spec = this.m_dicFamilyToSpec[famiy];
                if (famiy == null || famiy == "")
                {
                    continue;
                }
                // orders counts written entries, so a ';' goes only between entries and not before
                // the first one.
                orders++;
                string tmp = famiy + ":" + spec;
                if (orders > 1)
                {
                    exp = exp + ";" + tmp;
                }
                else
                {
                    exp = tmp;
                }
            }
            GeometryUtils.SetDocExpandData(m_doc, "TuJianFamilyToSpec", exp);
        }

        /// <summary>
        /// Marks the mapping as changed so the next SaveExpandData writes it.
        /// </summary>
        public void OkSet()
        {
            this.m_isModifed = true;
        }
        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes with Cancel and does not set m_isModifed.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The drop-down is placed at fixed coordinates, so it is hidden on scroll, on column
        /// resize and on tab change to keep it from sitting over the wrong cell.
        /// </summary>
        private void dataGridViewZuConfigure_Scroll(object sender, ScrollEventArgs e)
        {
            this.cmb_Spec_Element.Visible = false;
        }

        private void tabControl_tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cmb_Spec_Element.Visible = false;
            // The one grid instance is moved onto the selected tab page and then rebound with that
            // tab's data.
            this.tabControl_tab.TabPages[this.tabControl_tab.SelectedIndex].Controls.Add(this.dataGridViewZuConfigure);
            tabChange();
        }

        /// <summary>
        /// Handles only the export check box in column 3. If the changed row was part of the
        /// selection recorded at mouse down, the new value goes to all of those rows; otherwise
        /// only that row changes. The loop also sets each row's cell, which raises this event again
        /// for rows in m_selRows and writes the same value.
        /// </summary>
        private void dataGridViewZuConfigure_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_isChanging == true)
            {
                return;
            }
            if (e.RowIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == 3)
            {
                bool isValue = false;
                isValue = (bool)dataGridViewZuConfigure.Rows[e.RowIndex].Cells[3].Value;

                if (m_selRows.Contains(e.RowIndex) == false)
                {
                    m_selRows.Clear();
                    m_selRows.Add(e.RowIndex);
                }

                for (int i = 0; i < m_selRows.Count;i++)
                {
                    dataGridViewZuConfigure.Rows[m_selRows[i]].Cells[3].Value = isValue;
                    ElementItem tsi = dataGridViewZuConfigure.Rows[m_selRows[i]].Tag as ElementItem;
                    if (tsi != null)
                    {
                        string keys = tsi.FamilyName + "_" + tsi.FamilyType;
                        m_dicElement_Export[keys] = isValue;
                        dataGridViewZuConfigure.Rows[m_selRows[i]].Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// A check box click would otherwise stay uncommitted until the cell loses focus, so it is
        /// committed at once, which makes CellValueChanged fire right away.
        /// </summary>
        private void dataGridViewZuConfigure_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridViewZuConfigure.IsCurrentCellDirty)
            {
                dataGridViewZuConfigure.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// For a click on a spec cell, it lays the drop-down over that cell and fills in the cell's
        /// current text. A click on any other column hides the drop-down.
        /// </summary>
        private void dataGridViewZuConfigure_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (dataGridViewZuConfigure.CurrentCell == null)
            {
                return;
            }
            if (e.ColumnIndex != 2)
            {
                cmb_Spec_Element.Visible = false;
                return;
            }
            try
            {
                List<String> list = new List<string>();

                if (e.ColumnIndex == 2)
                {
                    Rectangle Rec = this.dataGridViewZuConfigure.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    string str = dataGridViewZuConfigure.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    // m_isSetting stops the programmatic text change from being treated as a user
                    // choice and copied to the selected rows.
                    m_isSetting = true;
                    cmb_Spec_Element.Text = str;
                    m_isSetting = false;
                    cmb_Spec_Element.Left = Rec.Left;
                    cmb_Spec_Element.Top = Rec.Top;
                    cmb_Spec_Element.Width = Rec.Width;
                    cmb_Spec_Element.Height = Rec.Height;
                    cmb_Spec_Element.Visible = true;
                }
                else
                {
                    cmb_Spec_Element.Visible = false;
                }

            }
            catch
            {
            }
        }
    }

}
