namespace CALMELIOExporterUtil
{
    partial class MepConfigure
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MepConfigure));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.contextMenuSpec = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl_tab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridViewZuConfigure = new System.Windows.Forms.DataGridView();
            this._Family = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._FamilyType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._FamilySpec = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._ElementType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Export = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.dataGridView_UnKnowFamily = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tabControl_tab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewZuConfigure)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_UnKnowFamily)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuSpec
            // 
            resources.ApplyResources(this.contextMenuSpec, "contextMenuSpec");
            this.contextMenuSpec.Name = "contextMenuSpec";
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
            this.tableLayoutPanel1.Controls.Add(this.tabControl_tab, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tabControl_tab
            // 
            resources.ApplyResources(this.tabControl_tab, "tabControl_tab");
            this.tabControl_tab.Controls.Add(this.tabPage1);
            this.tabControl_tab.Controls.Add(this.tabPage3);
            this.tabControl_tab.Name = "tabControl_tab";
            this.tabControl_tab.SelectedIndex = 0;
            this.tabControl_tab.SelectedIndexChanged += new System.EventHandler(this.tabControl_tab_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.dataGridViewZuConfigure);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dataGridViewZuConfigure
            // 
            resources.ApplyResources(this.dataGridViewZuConfigure, "dataGridViewZuConfigure");
            this.dataGridViewZuConfigure.AllowUserToAddRows = false;
            this.dataGridViewZuConfigure.AllowUserToDeleteRows = false;
            this.dataGridViewZuConfigure.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewZuConfigure.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewZuConfigure.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._Family,
            this._FamilyType,
            this._FamilySpec,
            this._ElementType,
            this._Export});
            this.dataGridViewZuConfigure.ContextMenuStrip = this.contextMenuSpec;
            this.dataGridViewZuConfigure.Name = "dataGridViewZuConfigure";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(41);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewZuConfigure.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewZuConfigure.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewZuConfigure.RowTemplate.Height = 23;
            this.dataGridViewZuConfigure.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewZuConfigure.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewZuConfigure_CellDoubleClick);
            this.dataGridViewZuConfigure.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewZuConfigure_CellMouseDown);
            this.dataGridViewZuConfigure.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewZuConfigure_CellMouseUp);
            this.dataGridViewZuConfigure.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewZuConfigure_CellValueChanged);
            this.dataGridViewZuConfigure.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewZuConfigure_ColumnWidthChanged);
            this.dataGridViewZuConfigure.CurrentCellChanged += new System.EventHandler(this.dataGridViewZuConfigure_CurrentCellChanged);
            this.dataGridViewZuConfigure.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewZuConfigure_CurrentCellDirtyStateChanged);
            this.dataGridViewZuConfigure.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewZuConfigure_Scroll);
            // 
            // _Family
            // 
            this._Family.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._Family.FillWeight = 47.7256F;
            resources.ApplyResources(this._Family, "_Family");
            this._Family.Name = "_Family";
            this._Family.ReadOnly = true;
            // 
            // _FamilyType
            // 
            this._FamilyType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._FamilyType.FillWeight = 40.06588F;
            resources.ApplyResources(this._FamilyType, "_FamilyType");
            this._FamilyType.Name = "_FamilyType";
            this._FamilyType.ReadOnly = true;
            // 
            // _FamilySpec
            // 
            this._FamilySpec.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._FamilySpec.FillWeight = 32.32074F;
            resources.ApplyResources(this._FamilySpec, "_FamilySpec");
            this._FamilySpec.Name = "_FamilySpec";
            this._FamilySpec.ReadOnly = true;
            // 
            // _ElementType
            // 
            this._ElementType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._ElementType.FillWeight = 40.99683F;
            resources.ApplyResources(this._ElementType, "_ElementType");
            this._ElementType.Name = "_ElementType";
            this._ElementType.ReadOnly = true;
            // 
            // _Export
            // 
            this._Export.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._Export.FillWeight = 28.94175F;
            resources.ApplyResources(this._Export, "_Export");
            this._Export.Name = "_Export";
            this._Export.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._Export.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.dataGridView_UnKnowFamily);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // dataGridView_UnKnowFamily
            // 
            resources.ApplyResources(this.dataGridView_UnKnowFamily, "dataGridView_UnKnowFamily");
            this.dataGridView_UnKnowFamily.AllowUserToAddRows = false;
            this.dataGridView_UnKnowFamily.AllowUserToDeleteRows = false;
            this.dataGridView_UnKnowFamily.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_UnKnowFamily.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_UnKnowFamily.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewCheckBoxColumn1});
            this.dataGridView_UnKnowFamily.Name = "dataGridView_UnKnowFamily";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(41);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_UnKnowFamily.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView_UnKnowFamily.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView_UnKnowFamily.RowTemplate.Height = 23;
            this.dataGridView_UnKnowFamily.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_UnKnowFamily.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_UnKnowFamily_CellDoubleClick);
            this.dataGridView_UnKnowFamily.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_UnKnowFamily_CellMouseDown);
            this.dataGridView_UnKnowFamily.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_UnKnowFamily_CellMouseUp);
            this.dataGridView_UnKnowFamily.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_UnKnowFamily_CellValueChanged);
            this.dataGridView_UnKnowFamily.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_UnKnowFamily_ColumnWidthChanged);
            this.dataGridView_UnKnowFamily.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView_UnKnowFamily_CurrentCellDirtyStateChanged);
            this.dataGridView_UnKnowFamily.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridView_UnKnowFamily_Scroll);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Name = "panel1";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.FillWeight = 47.7256F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.FillWeight = 40.06588F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.FillWeight = 32.32074F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn4.FillWeight = 40.99683F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewCheckBoxColumn1.FillWeight = 28.94175F;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // MepConfigure
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MepConfigure";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tabControl_tab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewZuConfigure)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_UnKnowFamily)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridViewZuConfigure;
        private System.Windows.Forms.ContextMenuStrip contextMenuSpec;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl_tab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.DataGridView dataGridView_UnKnowFamily;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Family;
        private System.Windows.Forms.DataGridViewTextBoxColumn _FamilyType;
        private System.Windows.Forms.DataGridViewTextBoxColumn _FamilySpec;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ElementType;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _Export;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
    }
}
