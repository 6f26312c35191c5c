namespace CALMELIOExporterUtil
{
    partial class MetaConfigForm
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

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetaConfigForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dataGridViewElementType = new CollapseDataGridView();
            this.分组 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.编码 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ElementTypeID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.specialtyComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox1SearchElement = new System.Windows.Forms.ToolStripTextBox();
            this.export = new System.Windows.Forms.ToolStripButton();
            this.import = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_Family = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip_Family = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_FUp = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_FDown = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.dataGridViewFamily = new System.Windows.Forms.DataGridView();
            this._ModelElementTypeID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._ModelType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Condition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Remark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.复制ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.粘贴ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tabControlProp = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel_Prop = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip_PropMove = new System.Windows.Forms.ToolStrip();
            this.MoveUP = new System.Windows.Forms.ToolStripButton();
            this.MoveDown = new System.Windows.Forms.ToolStripButton();
            this.dataElementProp = new System.Windows.Forms.DataGridView();
            this._Code = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._PropValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._Unit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._ValueType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._EnumValues = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._RemarkProp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuProp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.克隆至本构件其他族CtrlWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.复制到剪贴板ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.粘贴值CtrlNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.col_Country = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Gender = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Height = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Weight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Item = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.克隆至本构件其他族CtrlWToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewElementType)).BeginInit();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tableLayoutPanel_Family.SuspendLayout();
            this.toolStrip_Family.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.tabControlProp.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tableLayoutPanel_Prop.SuspendLayout();
            this.toolStrip_PropMove.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataElementProp)).BeginInit();
            this.contextMenuProp.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dataGridViewElementType);
            this.groupBox1.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dataGridViewElementType
            // 
            this.dataGridViewElementType.AllowUserToAddRows = false;
            this.dataGridViewElementType.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewElementType.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewElementType.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.分组,
            this.名称,
            this.编码,
            this.ElementTypeID});
            resources.ApplyResources(this.dataGridViewElementType, "dataGridViewElementType");
            this.dataGridViewElementType.GroupEvenColor = System.Drawing.Color.Gainsboro;
            this.dataGridViewElementType.GroupOddColor = System.Drawing.Color.White;
            this.dataGridViewElementType.ImageHeight = 15;
            this.dataGridViewElementType.ImageWidth = 15;
            this.dataGridViewElementType.ImgCollapse = ((System.Drawing.Image)(resources.GetObject("dataGridViewElementType.ImgCollapse")));
            this.dataGridViewElementType.ImgExpand = ((System.Drawing.Image)(resources.GetObject("dataGridViewElementType.ImgExpand")));
            this.dataGridViewElementType.IsFreezeGroupHeader = true;
            this.dataGridViewElementType.MultiSelect = false;
            this.dataGridViewElementType.Name = "dataGridViewElementType";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(41);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewElementType.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewElementType.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewElementType.RowTemplate.Height = 23;
            this.dataGridViewElementType.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewElementType.SelectionChanged += new System.EventHandler(this.ElementTypeChanged);
            // 
            // 分组
            // 
            this.分组.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.分组.FillWeight = 76.14214F;
            this.分组.Frozen = true;
            resources.ApplyResources(this.分组, "分组");
            this.分组.Name = "分组";
            this.分组.ReadOnly = true;
            this.分组.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // 名称
            // 
            this.名称.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.名称.FillWeight = 111.9289F;
            resources.ApplyResources(this.名称, "名称");
            this.名称.Name = "名称";
            this.名称.ReadOnly = true;
            this.名称.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // 编码
            // 
            this.编码.FillWeight = 111.9289F;
            resources.ApplyResources(this.编码, "编码");
            this.编码.Name = "编码";
            this.编码.ReadOnly = true;
            this.编码.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ElementTypeID
            // 
            resources.ApplyResources(this.ElementTypeID, "ElementTypeID");
            this.ElementTypeID.Name = "ElementTypeID";
            this.ElementTypeID.ReadOnly = true;
            this.ElementTypeID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripButton,
            this.toolStripSeparator1,
            this.specialtyComboBox1,
            this.toolStripLabel1,
            this.toolStripTextBox1SearchElement,
            this.export,
            this.import,
            this.toolStripButton1});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.saveToolStripButton, "saveToolStripButton");
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // specialtyComboBox1
            // 
            this.specialtyComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.specialtyComboBox1.Items.AddRange(new object[] {
            resources.GetString("specialtyComboBox1.Items"),
            resources.GetString("specialtyComboBox1.Items1"),
            resources.GetString("specialtyComboBox1.Items2")});
            this.specialtyComboBox1.Name = "specialtyComboBox1";
            resources.ApplyResources(this.specialtyComboBox1, "specialtyComboBox1");
            this.specialtyComboBox1.SelectedIndexChanged += new System.EventHandler(this.On选择专业);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripTextBox1SearchElement
            // 
            this.toolStripTextBox1SearchElement.Name = "toolStripTextBox1SearchElement";
            resources.ApplyResources(this.toolStripTextBox1SearchElement, "toolStripTextBox1SearchElement");
            this.toolStripTextBox1SearchElement.KeyDown += new System.Windows.Forms.KeyEventHandler(this.keyPress);
            this.toolStripTextBox1SearchElement.TextChanged += new System.EventHandler(this.searchElement);
            // 
            // export
            // 
            this.export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.export, "export");
            this.export.Name = "export";
            this.export.Click += new System.EventHandler(this.export_Click);
            // 
            // import
            // 
            this.import.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.import, "import");
            this.import.Name = "import";
            this.import.Click += new System.EventHandler(this.import_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.tabControl1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tabControlProp);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.tableLayoutPanel_Family);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_Family
            // 
            resources.ApplyResources(this.tableLayoutPanel_Family, "tableLayoutPanel_Family");
            this.tableLayoutPanel_Family.Controls.Add(this.toolStrip_Family, 0, 0);
            this.tableLayoutPanel_Family.Controls.Add(this.dataGridViewFamily, 0, 1);
            this.tableLayoutPanel_Family.Name = "tableLayoutPanel_Family";
            // 
            // toolStrip_Family
            // 
            resources.ApplyResources(this.toolStrip_Family, "toolStrip_Family");
            this.toolStrip_Family.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_FUp,
            this.toolStripButton_FDown,
            this.toolStripSeparator2,
            this.toolStripLabel2});
            this.toolStrip_Family.Name = "toolStrip_Family";
            // 
            // toolStripButton_FUp
            // 
            this.toolStripButton_FUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_FUp, "toolStripButton_FUp");
            this.toolStripButton_FUp.Name = "toolStripButton_FUp";
            this.toolStripButton_FUp.Click += new System.EventHandler(this.toolStripButton_FUp_Click);
            // 
            // toolStripButton_FDown
            // 
            this.toolStripButton_FDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_FDown, "toolStripButton_FDown");
            this.toolStripButton_FDown.Name = "toolStripButton_FDown";
            this.toolStripButton_FDown.Click += new System.EventHandler(this.toolStripButton_FDown_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            // 
            // dataGridViewFamily
            // 
            this.dataGridViewFamily.AllowUserToAddRows = false;
            this.dataGridViewFamily.AllowUserToDeleteRows = false;
            this.dataGridViewFamily.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewFamily.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewFamily.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFamily.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._ModelElementTypeID,
            this._ModelType,
            this._Condition,
            this._Remark});
            this.dataGridViewFamily.ContextMenuStrip = this.contextMenu;
            resources.ApplyResources(this.dataGridViewFamily, "dataGridViewFamily");
            this.dataGridViewFamily.Name = "dataGridViewFamily";
            this.dataGridViewFamily.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewFamily.RowTemplate.Height = 23;
            this.dataGridViewFamily.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataElement_CellBeginEdit);
            this.dataGridViewFamily.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewFamily_CellDoubleClick);
            this.dataGridViewFamily.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataElement_CellEndEdit_1);
            this.dataGridViewFamily.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataElement_CellMouseDown);
            this.dataGridViewFamily.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataElement_ColumnWidthChanged);
            this.dataGridViewFamily.CurrentCellChanged += new System.EventHandler(this.dataElement_CurrentCellChanged);
            this.dataGridViewFamily.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataElement_Scroll);
            this.dataGridViewFamily.SelectionChanged += new System.EventHandler(this.dataElement_SelectionChanged);
            this.dataGridViewFamily.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridViewFamily_KeyDown);
            this.dataGridViewFamily.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewFamily_MouseDown);
            // 
            // _ModelElementTypeID
            // 
            resources.ApplyResources(this._ModelElementTypeID, "_ModelElementTypeID");
            this._ModelElementTypeID.Name = "_ModelElementTypeID";
            this._ModelElementTypeID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _ModelType
            // 
            resources.ApplyResources(this._ModelType, "_ModelType");
            this._ModelType.Name = "_ModelType";
            this._ModelType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _Condition
            // 
            resources.ApplyResources(this._Condition, "_Condition");
            this._Condition.Name = "_Condition";
            // 
            // _Remark
            // 
            resources.ApplyResources(this._Remark, "_Remark");
            this._Remark.Name = "_Remark";
            this._Remark.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.复制ToolStripMenuItem,
            this.粘贴ToolStripMenuItem});
            this.contextMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // 复制ToolStripMenuItem
            // 
            this.复制ToolStripMenuItem.Name = "复制ToolStripMenuItem";
            resources.ApplyResources(this.复制ToolStripMenuItem, "复制ToolStripMenuItem");
            // 
            // 粘贴ToolStripMenuItem
            // 
            this.粘贴ToolStripMenuItem.Name = "粘贴ToolStripMenuItem";
            resources.ApplyResources(this.粘贴ToolStripMenuItem, "粘贴ToolStripMenuItem");
            // 
            // tabPage4
            // 
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabPage5
            // 
            resources.ApplyResources(this.tabPage5, "tabPage5");
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // tabControlProp
            // 
            this.tabControlProp.Controls.Add(this.tabPage1);
            this.tabControlProp.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControlProp, "tabControlProp");
            this.tabControlProp.Name = "tabControlProp";
            this.tabControlProp.SelectedIndex = 0;
            this.tabControlProp.SelectedIndexChanged += new System.EventHandler(this.tabControlProp_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tableLayoutPanel_Prop);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel_Prop
            // 
            resources.ApplyResources(this.tableLayoutPanel_Prop, "tableLayoutPanel_Prop");
            this.tableLayoutPanel_Prop.Controls.Add(this.toolStrip_PropMove, 0, 0);
            this.tableLayoutPanel_Prop.Controls.Add(this.dataElementProp, 0, 1);
            this.tableLayoutPanel_Prop.Name = "tableLayoutPanel_Prop";
            // 
            // toolStrip_PropMove
            // 
            resources.ApplyResources(this.toolStrip_PropMove, "toolStrip_PropMove");
            this.toolStrip_PropMove.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MoveUP,
            this.MoveDown});
            this.toolStrip_PropMove.Name = "toolStrip_PropMove";
            // 
            // MoveUP
            // 
            this.MoveUP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.MoveUP, "MoveUP");
            this.MoveUP.Name = "MoveUP";
            this.MoveUP.Click += new System.EventHandler(this.MoveUP_Click);
            // 
            // MoveDown
            // 
            this.MoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.MoveDown, "MoveDown");
            this.MoveDown.Name = "MoveDown";
            this.MoveDown.Click += new System.EventHandler(this.MoveDown_Click);
            // 
            // dataElementProp
            // 
            this.dataElementProp.AllowDrop = true;
            this.dataElementProp.AllowUserToAddRows = false;
            this.dataElementProp.AllowUserToDeleteRows = false;
            this.dataElementProp.AllowUserToResizeRows = false;
            this.dataElementProp.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataElementProp.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataElementProp.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataElementProp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._Code,
            this._Name,
            this._PropValue,
            this._Unit,
            this._ValueType,
            this._EnumValues,
            this._RemarkProp});
            this.dataElementProp.ContextMenuStrip = this.contextMenuProp;
            resources.ApplyResources(this.dataElementProp, "dataElementProp");
            this.dataElementProp.Name = "dataElementProp";
            this.dataElementProp.RowTemplate.Height = 23;
            this.dataElementProp.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataElementProp_CellBeginEdit);
            this.dataElementProp.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataElementProp_CellDoubleClick);
            this.dataElementProp.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataElementProp_CellEndEdit);
            this.dataElementProp.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataElementProp_ColumnWidthChanged);
            this.dataElementProp.CurrentCellChanged += new System.EventHandler(this.dataElementProp_CurrentCellChanged);
            this.dataElementProp.RowContextMenuStripNeeded += new System.Windows.Forms.DataGridViewRowContextMenuStripNeededEventHandler(this.dataElementProp_RowContextMenuStripNeeded);
            this.dataElementProp.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataElementProp_Scroll);
            this.dataElementProp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataElementProp_KeyDown);
            this.dataElementProp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataElementProp_MouseDown);
            // 
            // _Code
            // 
            this._Code.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this._Code.FillWeight = 60F;
            this._Code.Frozen = true;
            resources.ApplyResources(this._Code, "_Code");
            this._Code.Name = "_Code";
            this._Code.ReadOnly = true;
            this._Code.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _Name
            // 
            this._Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this._Name.FillWeight = 90F;
            this._Name.Frozen = true;
            resources.ApplyResources(this._Name, "_Name");
            this._Name.Name = "_Name";
            this._Name.ReadOnly = true;
            // 
            // _PropValue
            // 
            this._PropValue.FillWeight = 80F;
            resources.ApplyResources(this._PropValue, "_PropValue");
            this._PropValue.Name = "_PropValue";
            this._PropValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _Unit
            // 
            this._Unit.FillWeight = 50F;
            resources.ApplyResources(this._Unit, "_Unit");
            this._Unit.Name = "_Unit";
            this._Unit.ReadOnly = true;
            // 
            // _ValueType
            // 
            this._ValueType.FillWeight = 50F;
            resources.ApplyResources(this._ValueType, "_ValueType");
            this._ValueType.Name = "_ValueType";
            this._ValueType.ReadOnly = true;
            this._ValueType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _EnumValues
            // 
            this._EnumValues.FillWeight = 90F;
            resources.ApplyResources(this._EnumValues, "_EnumValues");
            this._EnumValues.Name = "_EnumValues";
            this._EnumValues.ReadOnly = true;
            this._EnumValues.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _RemarkProp
            // 
            this._RemarkProp.FillWeight = 60F;
            resources.ApplyResources(this._RemarkProp, "_RemarkProp");
            this._RemarkProp.Name = "_RemarkProp";
            this._RemarkProp.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // contextMenuProp
            // 
            this.contextMenuProp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.克隆至本构件其他族CtrlWToolStripMenuItem,
            this.复制到剪贴板ToolStripMenuItem,
            this.粘贴值CtrlNToolStripMenuItem});
            this.contextMenuProp.Name = "contextMenuProp";
            resources.ApplyResources(this.contextMenuProp, "contextMenuProp");
            this.contextMenuProp.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuProp_ItemClicked);
            // 
            // 克隆至本构件其他族CtrlWToolStripMenuItem
            // 
            this.克隆至本构件其他族CtrlWToolStripMenuItem.Name = "克隆至本构件其他族CtrlWToolStripMenuItem";
            resources.ApplyResources(this.克隆至本构件其他族CtrlWToolStripMenuItem, "克隆至本构件其他族CtrlWToolStripMenuItem");
            // 
            // 复制到剪贴板ToolStripMenuItem
            // 
            this.复制到剪贴板ToolStripMenuItem.Name = "复制到剪贴板ToolStripMenuItem";
            resources.ApplyResources(this.复制到剪贴板ToolStripMenuItem, "复制到剪贴板ToolStripMenuItem");
            // 
            // 粘贴值CtrlNToolStripMenuItem
            // 
            this.粘贴值CtrlNToolStripMenuItem.Name = "粘贴值CtrlNToolStripMenuItem";
            resources.ApplyResources(this.粘贴值CtrlNToolStripMenuItem, "粘贴值CtrlNToolStripMenuItem");
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // col_Country
            // 
            this.col_Country.DataPropertyName = "Country";
            resources.ApplyResources(this.col_Country, "col_Country");
            this.col_Country.Name = "col_Country";
            this.col_Country.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Name
            // 
            this.col_Name.DataPropertyName = "Name";
            resources.ApplyResources(this.col_Name, "col_Name");
            this.col_Name.Name = "col_Name";
            this.col_Name.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Gender
            // 
            this.col_Gender.DataPropertyName = "Gender";
            resources.ApplyResources(this.col_Gender, "col_Gender");
            this.col_Gender.Name = "col_Gender";
            this.col_Gender.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Height
            // 
            this.col_Height.DataPropertyName = "Height";
            resources.ApplyResources(this.col_Height, "col_Height");
            this.col_Height.Name = "col_Height";
            this.col_Height.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Weight
            // 
            this.col_Weight.DataPropertyName = "Weight";
            resources.ApplyResources(this.col_Weight, "col_Weight");
            this.col_Weight.Name = "col_Weight";
            this.col_Weight.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Item
            // 
            this.col_Item.DataPropertyName = "Item";
            resources.ApplyResources(this.col_Item, "col_Item");
            this.col_Item.Name = "col_Item";
            this.col_Item.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // 克隆至本构件其他族CtrlWToolStripMenuItem1
            // 
            this.克隆至本构件其他族CtrlWToolStripMenuItem1.Name = "克隆至本构件其他族CtrlWToolStripMenuItem1";
            resources.ApplyResources(this.克隆至本构件其他族CtrlWToolStripMenuItem1, "克隆至本构件其他族CtrlWToolStripMenuItem1");
            // 
            // MetaConfigForm
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer1);
            this.KeyPreview = true;
            this.Name = "MetaConfigForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MetaConfigForm_FormClosing);
            this.Load += new System.EventHandler(this.MetaConfigForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.keyPress);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Form_PreviewKeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewElementType)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tableLayoutPanel_Family.ResumeLayout(false);
            this.tableLayoutPanel_Family.PerformLayout();
            this.toolStrip_Family.ResumeLayout(false);
            this.toolStrip_Family.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFamily)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.tabControlProp.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tableLayoutPanel_Prop.ResumeLayout(false);
            this.tableLayoutPanel_Prop.PerformLayout();
            this.toolStrip_PropMove.ResumeLayout(false);
            this.toolStrip_PropMove.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataElementProp)).EndInit();
            this.contextMenuProp.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1SearchElement;
        private System.Windows.Forms.ToolStripComboBox specialtyComboBox1;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Country;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Gender;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Height;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Weight;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Item;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.DataGridView dataGridViewFamily;
        private System.Windows.Forms.DataGridView dataElementProp;
        private CollapseDataGridView dataGridViewElementType;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 复制ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 粘贴ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuProp;
        private System.Windows.Forms.ToolStripMenuItem 克隆至本构件其他族CtrlWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.TabControl tabControlProp;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStrip toolStrip_PropMove;
        private System.Windows.Forms.ToolStripButton MoveUP;
        private System.Windows.Forms.ToolStripButton MoveDown;
        private System.Windows.Forms.ToolStripButton export;
        private System.Windows.Forms.ToolStripButton import;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Prop;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Family;
        private System.Windows.Forms.ToolStrip toolStrip_Family;
        private System.Windows.Forms.ToolStripButton toolStripButton_FUp;
        private System.Windows.Forms.ToolStripButton toolStripButton_FDown;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.ToolStripMenuItem 克隆至本构件其他族CtrlWToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 复制到剪贴板ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 粘贴值CtrlNToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.DataGridViewTextBoxColumn 分组;
        private System.Windows.Forms.DataGridViewTextBoxColumn 名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn 编码;
        private System.Windows.Forms.DataGridViewTextBoxColumn ElementTypeID;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ModelElementTypeID;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ModelType;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Condition;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Remark;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Code;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn _PropValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn _Unit;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ValueType;
        private System.Windows.Forms.DataGridViewTextBoxColumn _EnumValues;
        private System.Windows.Forms.DataGridViewTextBoxColumn _RemarkProp;
    }
}
