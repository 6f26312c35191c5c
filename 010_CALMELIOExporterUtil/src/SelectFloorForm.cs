/*
 * Lists the document's levels as checkable children under one root node, keeps the root's check
 * mark in step with its children, and reports which levels and which export type were chosen. Init
 * must run first: it stores the document, rebuilds the tree and starts a one-second timer. When
 * the level count changes, a tick calls Init again and restores the checks by level name. OkSet
 * copies the axis-grid choice into UserOptions, and StopTimer or Dispose end the polling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 向导第一步：勾选要导出的楼层（按标高从高到低排序，即 ElementCollectorUtil.GetLevel 所需的顺序），选择导出类型（土建/机电/场地）及是否导出轴网。
    /// 计时器每秒检查文档的楼层数，楼层增删后重建列表。
    /// </summary>
    public class SelectFloorForm : System.Windows.Forms.Form
    {
        private readonly TreeView m_treeFloor = new TreeView();
        private readonly RadioButton m_radioCivil = new RadioButton();
        private readonly RadioButton m_radioMep = new RadioButton();
        private readonly RadioButton m_radioSite = new RadioButton();
        private readonly CheckBox m_checkAxisGrid = new CheckBox();
        private readonly Timer m_timer = new Timer();
        private TriTreeNode m_rootNode;
        private Document m_doc;
        /// <summary>
        /// The AfterCheck handler sets Checked on other nodes, which raises AfterCheck again. This
        /// flag makes those nested calls return at once.
        /// </summary>
        private bool m_isChecking = false;

        public SelectFloorForm()
        {
            Size = new Size(600, 480);
            m_treeFloor.Dock = DockStyle.Fill;
            m_treeFloor.CheckBoxes = true;
            m_treeFloor.AfterCheck += treeFloor_AfterCheck;

            FlowLayoutPanel panelType = new FlowLayoutPanel();
            panelType.Dock = DockStyle.Right;
            panelType.Width = 180;
            panelType.FlowDirection = FlowDirection.TopDown;
            // No radio button starts checked, so TempType gives -1 until the user picks one. The
            // three share panelType, so WinForms keeps at most one of them checked.
            m_radioCivil.Text = "Civil";
            m_radioMep.Text = "MEP";
            m_radioSite.Text = "Site";
            m_checkAxisGrid.Text = "Axis grid";
            // The checkbox starts from the saved option, and only OkSet writes it back.
            m_checkAxisGrid.Checked = UserOptions.ExportAxisGrid;
            panelType.Controls.AddRange(new Control[] { m_radioCivil, m_radioMep, m_radioSite, m_checkAxisGrid });

            Controls.Add(m_treeFloor);
            Controls.Add(panelType);

            m_timer.Interval = 1000;
            m_timer.Tick += timer_Tick;
        }

        private List<Level> CollectLevels()
        {
            // Levels are sorted by elevation from highest to lowest. For example, levels at 0, 3.5
            // and 7 feet are listed as 7, 3.5, 0.
            return new FilteredElementCollector(m_doc).OfClass(typeof(Level)).ToElements()
                .OfType<Level>().OrderByDescending(level => level.Elevation).ToList();
        }

        public void Init(Document doc)
        {
            m_doc = doc;
            List<Level> levels = CollectLevels();
            // Clearing the tree drops any checks. timer_Tick saves them by name first and restores
            // them after this call.
            m_treeFloor.Nodes.Clear();
            m_rootNode = new TriTreeNode(Properties.Resources.metaForm_allfloor);
            foreach (Level level in levels)
            {
                TriTreeNode node = new TriTreeNode(level.Name);
                node.Level = level;
                m_rootNode.Nodes.Add(node);
            }
            m_treeFloor.Nodes.Add(m_rootNode);
            m_rootNode.Expand();
            m_timer.Start();
        }

        void treeFloor_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (m_isChecking)
                return;
            m_isChecking = true;
            // Checking or unchecking the root sets every child to match. The AfterCheck events
            // these changes raise return early because of m_isChecking.
            if (e.Node == m_rootNode)
            {
                foreach (TreeNode node in m_rootNode.Nodes)
                    node.Checked = m_rootNode.Checked;
            }
            m_rootNode.CheckNumChild = m_rootNode.Nodes.Cast<TreeNode>().Count(node => node.Checked);
            // The root is checked only if there is at least one child and every child is checked.
            // For example, with 2 of 3 levels checked, CheckNumChild is 2 and the root is
            // unchecked.
            m_rootNode.Checked = m_rootNode.Nodes.Count > 0 && m_rootNode.CheckNumChild == m_rootNode.Nodes.Count;
            m_isChecking = false;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (m_doc == null || m_rootNode == null)
                return;
            // Only the count is compared, so a level that is renamed or moved without any level
            // being added or removed leaves the list unchanged.
            if (CollectLevels().Count != m_rootNode.Nodes.Count)
            {
                List<string> checkedNames = GetSelectedLevels().Select(level => level.Name).ToList();
                Init(m_doc);
                foreach (TriTreeNode node in m_rootNode.Nodes)
                    node.Checked = checkedNames.Contains(node.Text);
            }
        }

        public IEnumerable<Level> GetSelectedLevels()
        {
            // Before Init has run there is no tree, so an empty list is returned.
            if (m_rootNode == null)
                return new List<Level>();
            return m_rootNode.Nodes.Cast<TriTreeNode>().Where(node => node.Checked).Select(node => node.Level).ToList();
        }

        public bool IsMEP()
        {
            return m_radioMep.Checked;
        }

        public bool IsSite()
        {
            return m_radioSite.Checked;
        }

        /// <summary>
        /// 导出类型：0 土建，1 机电，2 场地，-1 未选
        /// </summary>
        public int TempType()
        {
            if (m_radioCivil.Checked)
                return 0;
            if (m_radioMep.Checked)
                return 1;
            if (m_radioSite.Checked)
                return 2;
            return -1;
        }

        /// <summary>
        /// 确认本步的选择
        /// </summary>
        public void OkSet()
        {
            UserOptions.ExportAxisGrid = m_checkAxisGrid.Checked;
        }

        public void StopTimer()
        {
            m_timer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
