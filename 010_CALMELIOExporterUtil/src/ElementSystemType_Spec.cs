/*
 * A Windows Forms dialog that maps each system type name to one of six discipline labels, chosen
 * from a drop-down laid over the grid. Callers pass a label-to-systems table through
 * SetSpecToSystem and a document through SetCommandData. Clear then resets the rows and, on first
 * use or after ClearExpand, reloads saved pairs from the document's "FamilyToSpec" extended data.
 * AddFamilyType is called once per type to fill the rows. OkSet copies the grid into m_dicRes and
 * marks it dirty so SaveExpandData writes it back, and GetEleType answers lookups from the same
 * dictionary.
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
    public class ElementSystemType_Spec : Form
    {
        #region member
        /// <summary>
        /// Raised while CellMouseUp sets the combo text, so the SelectedIndexChanged that follows
        /// does not copy that value onto the selected rows.
        /// </summary>
        bool m_isChanging = false;
        Document m_doc = null;
        /// <summary>
        /// Set only by OkSet; SaveExpandData writes nothing while it is false and clears it before
        /// writing.
        /// </summary>
        bool m_isModifed = false;
        /// <summary>
        /// Working result keyed by system type name, with the discipline label as value; filled
        /// from saved data, from AddFamilyType defaults and from combo edits.
        /// </summary>
        Dictionary<string, string> m_dicRes = new Dictionary<string, string>();
        
        /// <summary>
        /// Types already given a row since the last Clear; AddFamilyType ignores repeats.
        /// </summary>
        List<string> m_listType = new List<string>();

        /// <summary>
        /// Single editor for column 2, parented to the grid so its Left and Top are in grid
        /// coordinates.
        /// </summary>
        ComboBox cmb_Temp = new ComboBox();

        /// <summary>
        /// Starts true so the first Clear loads saved data; Clear resets it, so later Clear calls
        /// keep in-memory edits until ClearExpand is called.
        /// </summary>
        bool m_isClearExpData = true;

        /// <summary>
        /// System name to discipline label, built by SetSpecToSystem and used by AddFamilyType for
        /// defaults.
        /// </summary>
        Dictionary<string, string> m_dicSystemToSpec = new Dictionary<string, string>();
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.DataGridView dataGridViewFamily;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

        public ElementSystemType_Spec()
        {
            InitializeComponent();

            cmb_Temp.Visible = false;
            cmb_Temp.SelectedIndexChanged += new EventHandler(cmb_Temp_SelectedIndexChanged);
            this.dataGridViewFamily.Controls.Add(cmb_Temp);
            cmb_Temp.DropDownStyle = ComboBoxStyle.DropDownList;
            cmb_Temp.Items.Add("给排水");
            cmb_Temp.Items.Add("采暖燃气");
            cmb_Temp.Items.Add("电气");
            cmb_Temp.Items.Add("消防");
            cmb_Temp.Items.Add("通风空调");
            cmb_Temp.Items.Add("智控弱电");

            // Column 2 is read-only in InitializeComponent; the colour marks it as the column
            // edited through the overlay combo.
            this.dataGridViewFamily.Columns[2].DefaultCellStyle.BackColor = Color.Aqua;

            CenterToScreen();
        }


        /// <summary>
        /// Inverts a label-to-systems table whose systems are joined by ';', so {"L": "a;b"} yields
        /// a→L and b→L. A system listed under two labels keeps the one enumerated last, and entries
        /// from earlier calls stay unless overwritten.
        /// </summary>
        public void SetSpecToSystem(Dictionary<string, string> dicSpecToSystem)
        {
            foreach (string k in dicSpecToSystem.Keys)
            {
                string v = dicSpecToSystem[ k];
                var parts = v.Split(';').ToList();
                for (int i = 0; i < parts.Count; i++)
                {
                    m_dicSystemToSpec[parts[i]] = k;
                }
            }
        }

        public void SetCommandData(Document doc)
        {
            m_doc = doc;
        }

        /// <summary>
        /// Applies the chosen label to every selected row and records it in m_dicRes under the type
        /// name in column 1.
        /// </summary>
        void cmb_Temp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_isChanging)
            {
                return;
            }

            for (int i = 0; i < this.dataGridViewFamily.SelectedRows.Count; i++)
            {
                this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[2].Value = (sender as ComboBox).Text;
                m_dicRes[this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[1].Value.ToString()] = this.dataGridViewFamily.Rows[this.dataGridViewFamily.SelectedRows[i].Index].Cells[2].Value.ToString();
            }
        }

        /// <summary>
        /// Makes the next Clear discard m_dicRes and reparse the saved pairs.
        /// </summary>
        public void ClearExpand()
        {
            m_isClearExpData = true;
        }
        /// <summary>
        /// Rows and the duplicate list are reset on every call, and DialogResult stays Cancel until
        /// OK is pressed.
        /// </summary>
        public void Clear()
        {
            this.DialogResult = DialogResult.Cancel;
            this.dataGridViewFamily.Rows.Clear();
            
            m_listType.Clear();

            if (m_isClearExpData)
            {
                // Reads from the document given to SetCommandData, so that call must come first.
                string strTemp = GeometryUtils.GetDocExpandData(m_doc, "FamilyToSpec");
                m_isClearExpData = false;
                m_dicRes.Clear();

                //解析 统计扩展数据
                if (strTemp != null && strTemp.Length > 2)
                {
                    // Expected form is "type:label;type:label". A piece that does not split into
                    // exactly two parts on ':' is skipped, and a later duplicate type overrides an
                    // earlier one.
                    var parts = strTemp.Split(';').ToList();
                    for (int j = 0; j < parts.Count; j++)
                    {
                        var partType_Spec = parts[j].Split(':').ToList();
                        if (partType_Spec.Count == 2)
                        {
                            m_dicRes[partType_Spec[0]] = partType_Spec[1];
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Equals the number of distinct types added since the last Clear.
        /// </summary>
        public int RecordCount()
        {
            if (this.dataGridViewFamily == null)
            {
                return 0;
            }
            return this.dataGridViewFamily.Rows.Count;
        }

        /// <summary>
        /// Column 0 gets a 1-based row number. Column 2 gets a remembered label from m_dicRes;
        /// otherwise the label of the longest m_dicSystemToSpec key found inside sysType; otherwise
        /// the first combo item.
        /// </summary>
        public void AddFamilyType(string sysType)
        {
            if (m_listType.Contains(sysType))
            {
                return;
            }
            m_listType.Add(sysType);
            DataGridViewRow dr = new DataGridViewRow();
            dr.CreateCells(this.dataGridViewFamily);

            dr.Cells[0].Value = (this.dataGridViewFamily.Rows.Count + 1).ToString();
            dr.Cells[1].Value = sysType;
            if (m_dicRes.ContainsKey(sysType))
            {
                dr.Cells[2].Value = m_dicRes[sysType];
            }
            else
            {
                //1) 统计已有的dic中，是否有拿一个 和这个sysType相似的，
                //2）如果多个相似，则取出最长的那个相似数据

                var listSame = new List<string>();
                // Ordinal substring test. With keys "Pipe" and "Pipe Supply" and type "Pipe Supply
                // Hot", both keys match and "Pipe Supply" wins because it is longer.
                foreach(string k in m_dicSystemToSpec.Keys)
                {
                    if (sysType.Contains(k))
                    {
                        listSame.Add(k);
                    }
                }
                string strLongKey = null;
                if (listSame.Count > 0)
                {
                    strLongKey = listSame[0];
                }
                // Only a strictly longer key replaces the current one, so among equal lengths the
                // first key enumerated wins.
                for (int i = 1; i < listSame.Count; i++)
                {
                    if (listSame[i].Length > strLongKey.Length)
                    {
                        strLongKey = listSame[i];
                    }
                }

                if (strLongKey != null && m_dicSystemToSpec.ContainsKey(strLongKey))
                {
                    string spec = m_dicSystemToSpec[strLongKey];
                    dr.Cells[2].Value = spec;
                    // Defaults are stored back so GetEleType gives the same answer even if the
                    // dialog is cancelled.
                    m_dicRes[sysType] = spec;
                }
                else
                {
                    // Same text as the first combo item.
                    dr.Cells[2].Value = "给排水";
                    m_dicRes[sysType] = "给排水";
                }
            }
            this.dataGridViewFamily.Rows.Add(dr);
        }
        /// <summary>
        /// Copies every row into m_dicRes before closing with OK; the dirty flag is left to OkSet.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;

            for (int i = 0; i < this.dataGridViewFamily.Rows.Count; i++)
            {
                m_dicRes[this.dataGridViewFamily.Rows[i].Cells[1].Value.ToString()] = this.dataGridViewFamily.Rows[i].Cells[2].Value.ToString();
            }

            cmb_Temp.Visible = false;
            Close();
        }

        /// <summary>
        /// Same copy as the OK button, plus the dirty mark that SaveExpandData needs.
        /// </summary>
        public void OkSet()
        {
            cmb_Temp.Visible = false;

            for (int i = 0; i < this.dataGridViewFamily.Rows.Count; i++)
            {
                m_dicRes[this.dataGridViewFamily.Rows[i].Cells[1].Value.ToString()] = this.dataGridViewFamily.Rows[i].Cells[2].Value.ToString();
            }
            m_isModifed = true;
        }

        /// <summary>
        /// Serialises m_dicRes into the "type:label;..." form that Clear parses, skipping null or
        /// empty keys, and stores it in the document given to SetCommandData. A type or label
        /// containing ':' or ';' would not split back into the same pair.
        /// </summary>
        public void SaveExpandData(Document doc)
        {
            if (!m_isModifed)
            {
                return;
            }
            m_isModifed = false;
            string strTemp = "";
            int j = 0;
            foreach (string k in m_dicRes.Keys)
            {
                string v = m_dicRes[k];
                if (k != null && k != "")
                {
                    // j counts written pairs so ';' goes only between them; two pairs give
                    // "a:x;b:y".
                    j++;
                    string strbuf=k+":"+v;
                    if (j > 1)
                    {
                        strTemp = strTemp + ";" + strbuf;
                    }
                    else
                    {
                        strTemp = strbuf;
                    }
                }
            }
            GeometryUtils.SetDocExpandData(m_doc, "FamilyToSpec", strTemp);
        }

        /// <summary>
        /// Returns an empty string, not null, for an unknown type.
        /// </summary>
        public string GetEleType(string eleType)
        {
            if (!m_dicRes.ContainsKey(eleType))
            {
                return "";
            }
            return m_dicRes[eleType];
        }
        /// <summary>
        /// Cancel keeps any combo edits already recorded in m_dicRes.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {

            cmb_Temp.Visible = false;

            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The combo is placed in fixed pixel coordinates, so any scroll leaves it over the wrong
        /// cell.
        /// </summary>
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
        /// Clicks outside column 2 hide the overlay. A column 2 click moves the overlay onto that
        /// cell and shows its current value.
        /// </summary>
        private void dataGridViewFamily_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.dataGridViewFamily.CurrentCell == null)
            {
                return;
            }
            if (e.ColumnIndex != 2)
            {
                cmb_Temp.Visible = false;
                return;
            }

            try
            {
                // If the clicked row is outside the selection, the selection becomes that row
                // alone; a multi-row edit needs the click on one of the selected rows.
                bool bSele = false;
                for (int i = 0; i < this.dataGridViewFamily.SelectedRows.Count; i++)
                {
                    if (this.dataGridViewFamily.SelectedRows[i].Index == e.RowIndex)
                    {
                        bSele = true;
                    }
                }
                if (!bSele)
                {
                    this.dataGridViewFamily.ClearSelection();
                    this.dataGridViewFamily.Rows[e.RowIndex].Selected = true;
                }

                Rectangle r = this.dataGridViewFamily.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);//获取Cell(其实应该是Control)矩形区域
                string strV = this.dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                // Guarded so that setting Text does not copy the old value onto the selected rows.
                m_isChanging = true;
                cmb_Temp.Text = strV;
                m_isChanging = false;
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column order fixes the cell indexes used above: Column3 is index 0 (frozen row number),
        /// Column1 is index 1 (type name) and Column2 is index 2 (label). Both named columns are
        /// read-only, and FullRowSelect makes SelectedRows match the highlighted rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementSystemType_Spec));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.dataGridViewFamily = new System.Windows.Forms.DataGridView();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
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
            // dataGridViewFamily
            // 
            resources.ApplyResources(this.dataGridViewFamily, "dataGridViewFamily");
            this.dataGridViewFamily.AllowUserToAddRows = false;
            this.dataGridViewFamily.AllowUserToDeleteRows = false;
            this.dataGridViewFamily.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewFamily.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFamily.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column1,
            this.Column2});
            this.dataGridViewFamily.Name = "dataGridViewFamily";
            this.dataGridViewFamily.RowTemplate.Height = 23;
            this.dataGridViewFamily.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewFamily.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewFamily_CellMouseDown);
            this.dataGridViewFamily.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewFamily_CellMouseUp);
            this.dataGridViewFamily.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewFamily_ColumnWidthChanged);
            this.dataGridViewFamily.CurrentCellChanged += new System.EventHandler(this.dataGridViewFamily_CurrentCellChanged);
            this.dataGridViewFamily.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewFamily_Scroll);
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column3.FillWeight = 30.45685F;
            this.Column3.Frozen = true;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // Column1
            // 
            this.Column1.FillWeight = 134.7716F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 134.7716F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewFamily, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ElementSystemType_Spec
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ElementSystemType_Spec";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
