/*
 * A Windows Forms dialog that lets the user pick one type per family for the listed elements,
 * choosing from each row's option list through a combo laid over column 3. Clear resets rows and
 * element links and, on first use or after ClearExpand, the remembered family choices.
 * AddFamilyType then adds one row per element and seeds its choice. The choice is held per family,
 * so every element of a family shares it: OkSet marks it dirty, SaveExpandData writes it to each
 * element, and GetEleType reads it. Double-clicking a row selects and shows an element of that
 * family in Revit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MessageBox = System.Windows.Forms.MessageBox;
using ComboBox = System.Windows.Forms.ComboBox;
using Form = System.Windows.Forms.Form;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CALMELIOExporterUtil
{
    public class ElementTypeSet : Form
    {
        #region member
        /// <summary>
        /// Raised while CellMouseUp sets the combo text so the change handler does not write it
        /// back.
        /// </summary>
        bool m_isSetting=false;
        UIDocument m_uidoc = null;
        /// <summary>
        /// Set by OkSet; SaveExpandData does nothing until then.
        /// </summary>
        bool m_isModifed = false;
        /// <summary>
        /// Each element added since the last Clear, mapped to its family name; many elements can
        /// share one family.
        /// </summary>
        Dictionary<Element, string> m_dicEle_Family = new Dictionary<Element, string>();

        /// <summary>
        /// Chosen type per family, shared by all its elements; survives Clear unless ClearExpand
        /// was called.
        /// </summary>
        Dictionary<string, string> m_dicFamily_FamilyType = new Dictionary<string, string>();
       
        /// <summary>
        /// Editor for column 3; its items are rebuilt on each click.
        /// </summary>
        ComboBox cmb_Temp = new ComboBox();

        bool m_isClearExpData = true;

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridViewFamily;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;

        public ElementTypeSet()
        {
            InitializeComponent();

            cmb_Temp.Visible = false;
            cmb_Temp.SelectedIndexChanged += new EventHandler(cmb_Temp_SelectedIndexChanged);
            this.dataGridViewFamily.Controls.Add(cmb_Temp);
            cmb_Temp.DropDownStyle = ComboBoxStyle.DropDownList;

            // Column 3 is the only data column left editable; the colour marks it.
            this.dataGridViewFamily.Columns[3].DefaultCellStyle.BackColor = Color.Aqua;

            CenterToScreen();
        }
        /// <summary>
        /// Makes the next Clear forget remembered family choices.
        /// </summary>
        public void ClearExpand()
        {
            m_isClearExpData = true;
        }
         
        public void SetUiDoc(UIDocument uidoc)
        {
            m_uidoc=uidoc;
        }
        /// <summary>
        /// Writes the chosen text into column 3 of each selected row and sets that family's entry.
        /// Elements in unselected rows of the same family save with the new value, though their
        /// rows keep showing the old text.
        /// </summary>
        void cmb_Temp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isSetting)
            {
                return;
            }

            for (int i = 0; i < this.dataGridViewFamily.SelectedRows.Count; i++)
            {
                this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[3].Value = (sender as ComboBox).Text;

                string strFamily=this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[1].Value.ToString();
                string strV=(sender as ComboBox).Text;
                m_dicFamily_FamilyType[strFamily] = strV;
            }
        }
        /// <summary>
        /// Element links are dropped on every call, so rows must be added again after each Clear.
        /// </summary>
        public void Clear()
        {
            this.DialogResult = DialogResult.Cancel;
            this.dataGridViewFamily.Rows.Clear();
            if (m_isClearExpData)
            {
                m_isClearExpData = false;
                m_dicFamily_FamilyType.Clear();
            }
            m_dicEle_Family.Clear(); //族普遍为真  而族类型则可以不同
        }
        public int RecordCount()
        {
            if (this.dataGridViewFamily == null)
            {
                return 0;
            }
            return this.dataGridViewFamily.Rows.Count;
        }
        /// <summary>
        /// Adds a row on every call with no duplicate check; column 2 shows the raw option string
        /// and column 3 the choice.
        /// </summary>
        public void AddFamilyType(Element ele,string family ,string familyType)
        {
            // Options split on ',' and fall back to ';' when ',' gives one piece: "A,B" gives A
            // and B, "A;B" gives A and B, and "A" gives A.
            string[] vals = familyType.Split(',');
            if (vals.Length <= 1)
            {
                vals = familyType.Split(';');
            }
            string strSpecial = GeometryUtils.GetExpandData(ele);  

            DataGridViewRow dr = new DataGridViewRow();
            dr.CreateCells(this.dataGridViewFamily);
            dr.Cells[0].Value = (this.dataGridViewFamily.Rows.Count + 1).ToString();
            dr.Cells[1].Value = family;
            dr.Cells[2].Value = familyType;

            // Priority is the remembered family choice, then the element's own extended data, then
            // the first option. The first element added therefore decides for its family: if it
            // has saved "B" and a later element has "C", both rows show "B".
            if (m_dicFamily_FamilyType.ContainsKey(family))
            {
                strSpecial = m_dicFamily_FamilyType[family];
            }
            else if (strSpecial == null || strSpecial == "")
            {
                strSpecial = vals[0];
            }
            dr.Cells[3].Value = strSpecial;
            this.dataGridViewFamily.Rows.Add(dr);

            // Both maps are filled so GetEleType and SaveExpandData reach the choice through the
            // family.
            m_dicEle_Family[ele]=family;

            m_dicFamily_FamilyType[family] = strSpecial;
        }
        /// <summary>
        /// Closes with OK without marking dirty; OkSet does that.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            cmb_Temp.Visible = false;
            Close();
        }

        public void OkSet()
        {
            cmb_Temp.Visible = false;
            m_isModifed = true;
        }

        /// <summary>
        /// Writes each listed element's family choice through GeometryUtils.SetExpandData with the
        /// given document. Runs only if OkSet was called since the last save, and clears the flag
        /// first.
        /// </summary>
        public void SaveExpandData(Document doc)
        {
            if (!m_isModifed)
            {
                return;
            }
            m_isModifed = false;

            if (m_dicEle_Family.Count == 0)
            {
                return;
            }

            foreach (Element ele in  m_dicEle_Family.Keys)
            {
                GeometryUtils.SetExpandData(ele, m_dicFamily_FamilyType[m_dicEle_Family[ele]], doc);
            }
        }
        /// <summary>
        /// Returns null for an element not added since the last Clear.
        /// </summary>
        public string  GetEleType(Element ele)
        {
            if (!m_dicEle_Family.ContainsKey(ele))
            {
                return null;
            }
            return m_dicFamily_FamilyType[ m_dicEle_Family[ele]];
        }
        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

            cmb_Temp.Visible = false;
            Close();
        }

        private void dataGridViewFamily_Scroll(object sender, ScrollEventArgs e)
        {
            cmb_Temp.Visible = false;
        }

        private void dataGridViewFamily_CurrentCellChanged(object sender, EventArgs e)
        {

        }

        private void dataGridViewFamily_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            cmb_Temp.Visible = false;
        }

        private void dataGridViewFamily_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        /// <summary>
        /// Shows the combo only for column 3 and fills it with the options that all selected rows
        /// share.
        /// </summary>
        private void dataGridViewFamily_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.dataGridViewFamily.CurrentCell == null)
            {
                return;
            }

            if (e.ColumnIndex != 3)
            {
                cmb_Temp.Visible = false;
                return;
            }

            try
            {
                cmb_Temp.Items.Clear();
                List<string> listCommon = new List<string>();
                bool bSele = false;
                // Intersect keeps the first list's order and drops duplicates: "A,B,C" and "B;C;D"
                // give B and C. Rows that share nothing give an empty combo.
                for (int i = 0; i < this.dataGridViewFamily.SelectedRows.Count; i++)
                {
                    if (this.dataGridViewFamily.SelectedRows[i].Index == e.RowIndex)
                    {
                        bSele = true;
                    }

                    string strFamilyType = this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[2].Value.ToString();
                    List<string> parts = strFamilyType.Split(',').ToList();
                    if (parts.Count <= 1)
                    {
                        parts = strFamilyType.Split(';').ToList();
                    }
                    if (i == 0)
                    {
                        listCommon = parts;
                    }
                    else
                    {
                        listCommon = listCommon.Intersect(parts).ToList();
                    }
                }
                // A click outside the selection uses only that row's options and makes it the sole
                // selected row.
                if (!bSele)
                {
                    string strFamilyType = this.dataGridViewFamily.Rows[e.RowIndex].Cells[2].Value.ToString();
                    List<string> parts = strFamilyType.Split(',').ToList();
                    if (parts.Count <= 1)
                    {
                        parts = strFamilyType.Split(';').ToList();
                    }
                    listCommon = parts;

                    this.dataGridViewFamily.ClearSelection();
                    this.dataGridViewFamily.Rows[e.RowIndex].Selected = true;
                }
                for (int i = 0; i < listCommon.Count; i++)
                {
                    cmb_Temp.Items.Add(listCommon[i]);
                }

                Rectangle r = this.dataGridViewFamily.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);//获取Cell(其实应该是Control)矩形区域
                string strV = this.dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                // Keeps the handler from copying the cell's current value onto the selection.
                m_isSetting = true;
                cmb_Temp.Text = strV;
                m_isSetting = false;
                cmb_Temp.Left = r.Left;
                cmb_Temp.Top = r.Top;
                cmb_Temp.Width = r.Width;
                cmb_Temp.Height = r.Height;
                cmb_Temp.Visible = true;
            }
            catch
            {
            }

           
        }
        /// <summary>
        /// Finds the first recorded element of the row's family and adds it to the current Revit
        /// selection, then shows it. Nothing happens without a UI document or when the element is
        /// no longer valid.
        /// </summary>
        private void dataGridViewFamily_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report row index -1.
            if (e.RowIndex < 0)
            {
                return;
            }

            if (this.m_uidoc == null)
            {
                return;
            }

            string strFamily = this.dataGridViewFamily.Rows[e.RowIndex].Cells[1].Value.ToString();
            if (!m_dicEle_Family.ContainsValue(strFamily))
            {
                return;
            }

            // ContainsValue above ensures a match, so Key comes from a real entry.
            Element ele = m_dicEle_Family.FirstOrDefault(q => q.Value == strFamily).Key;
            if (ele == null || !ele.IsValidObject)
            {
                return;
            }
            ElementId eid = ele.Id;
            List<ElementId> intList = new List<ElementId>();
            intList.Add(eid);

            Selection sel = m_uidoc.Selection;
            SelElementSet selIds = sel.Elements;
            // The existing selection is kept and the element added to it; the set is reassigned
            // after ShowElements.
            selIds.Insert( ele);

            m_uidoc.ShowElements(intList);
            sel.Elements = selIds;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column order fixes the cell indexes used above: Column4 is index 0 (frozen number),
        /// Column1 is index 1 (family), Column2 is index 2 (option string) and Column3 is index 3
        /// (choice). Column1 and Column2 are read-only.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementTypeSet));
            this.dataGridViewFamily = new System.Windows.Forms.DataGridView();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewFamily
            // 
            resources.ApplyResources(this.dataGridViewFamily, "dataGridViewFamily");
            this.dataGridViewFamily.AllowUserToAddRows = false;
            this.dataGridViewFamily.AllowUserToDeleteRows = false;
            this.dataGridViewFamily.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewFamily.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFamily.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column4,
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridViewFamily.Name = "dataGridViewFamily";
            this.dataGridViewFamily.RowTemplate.Height = 23;
            this.dataGridViewFamily.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewFamily.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewFamily_CellDoubleClick);
            this.dataGridViewFamily.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewFamily_CellMouseDown);
            this.dataGridViewFamily.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewFamily_CellMouseUp);
            this.dataGridViewFamily.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewFamily_ColumnWidthChanged);
            this.dataGridViewFamily.CurrentCellChanged += new System.EventHandler(this.dataGridViewFamily_CurrentCellChanged);
            this.dataGridViewFamily.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewFamily_Scroll);
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column4.FillWeight = 40.60914F;
            this.Column4.Frozen = true;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            // 
            // Column1
            // 
            this.Column1.FillWeight = 119.797F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 119.797F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.FillWeight = 119.797F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Name = "panel1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewFamily, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ElementTypeSet
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ElementTypeSet";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
