namespace CALMELIOExporterUtil
{
    partial class PolysemyConfigure
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolysemyConfigure));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.contextMenuSpec = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl_tab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridViewZuConfigure = new CALMELIOExporterUtil.CollapseDataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this._Family = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._FamilyType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._FamilySpec = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Export = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tabControl_tab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewZuConfigure)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuSpec
            // 
            resources.ApplyResources(this.contextMenuSpec, "contextMenuSpec");
            this.contextMenuSpec.Name = "contextMenuSpec";
            this.contextMenuSpec.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuSpec_ItemClicked);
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
            this.tabControl_tab.Controls.Add(this.tabPage2);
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
            this.dataGridViewZuConfigure.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewZuConfigure.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._Family,
            this._FamilyType,
            this._FamilySpec,
            this._Export});
            this.dataGridViewZuConfigure.ContextMenuStrip = this.contextMenuSpec;
            this.dataGridViewZuConfigure.GroupEvenColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridViewZuConfigure.GroupOddColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridViewZuConfigure.ImageHeight = 15;
            this.dataGridViewZuConfigure.ImageWidth = 15;
            this.dataGridViewZuConfigure.ImgCollapse = ((System.Drawing.Image)(resources.GetObject("dataGridViewZuConfigure.ImgCollapse")));
            this.dataGridViewZuConfigure.ImgExpand = ((System.Drawing.Image)(resources.GetObject("dataGridViewZuConfigure.ImgExpand")));
            this.dataGridViewZuConfigure.IsFreezeGroupHeader = true;
            this.dataGridViewZuConfigure.Name = "dataGridViewZuConfigure";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(41);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewZuConfigure.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewZuConfigure.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewZuConfigure.RowTemplate.Height = 23;
            this.dataGridViewZuConfigure.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewZuConfigure.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewZuConfigure_CellMouseDown);
            this.dataGridViewZuConfigure.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewZuConfigure_CellMouseUp);
            this.dataGridViewZuConfigure.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewZuConfigure_CellValueChanged);
            this.dataGridViewZuConfigure.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewZuConfigure_ColumnWidthChanged);
            this.dataGridViewZuConfigure.CurrentCellChanged += new System.EventHandler(this.dataGridViewZuConfigure_CurrentCellChanged);
            this.dataGridViewZuConfigure.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridViewZuConfigure_CurrentCellDirtyStateChanged);
            this.dataGridViewZuConfigure.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewZuConfigure_Scroll);
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Name = "panel1";
            // 
            // _Family
            // 
            this._Family.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._Family.FillWeight = 116.4129F;
            resources.ApplyResources(this._Family, "_Family");
            this._Family.Name = "_Family";
            this._Family.ReadOnly = true;
            // 
            // _FamilyType
            // 
            this._FamilyType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._FamilyType.FillWeight = 116.4129F;
            resources.ApplyResources(this._FamilyType, "_FamilyType");
            this._FamilyType.Name = "_FamilyType";
            this._FamilyType.ReadOnly = true;
            // 
            // _FamilySpec
            // 
            this._FamilySpec.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._FamilySpec.FillWeight = 116.4129F;
            resources.ApplyResources(this._FamilySpec, "_FamilySpec");
            this._FamilySpec.Name = "_FamilySpec";
            this._FamilySpec.ReadOnly = true;
            // 
            // _Export
            // 
            this._Export.FillWeight = 50.76142F;
            resources.ApplyResources(this._Export, "_Export");
            this._Export.Name = "_Export";
            this._Export.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._Export.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // PolysemyConfigure
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PolysemyConfigure";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tabControl_tab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewZuConfigure)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CollapseDataGridView dataGridViewZuConfigure;
        private System.Windows.Forms.ContextMenuStrip contextMenuSpec;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl_tab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Family;
        private System.Windows.Forms.DataGridViewTextBoxColumn _FamilyType;
        private System.Windows.Forms.DataGridViewTextBoxColumn _FamilySpec;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _Export;


    }
}
