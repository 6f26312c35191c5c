/*
 * Replaces a combo box's own list with a tree shown in a drop-down below it. Left clicks on the
 * box open the tree instead of the native list. A click on a leaf selects the combo item whose
 * text is the parent's text, an underscore and the leaf's text, so the items must be filled in
 * that form for selection to work.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 下拉为树的组合框：点击叶节点时选中文本为 "父节点_节点" 的项
    /// </summary>
    public class ComboBoxTree : ComboBox
    {
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_LBUTTONDBLCLK = 0x203;

        private readonly TreeView m_treeView = new TreeView();
        private readonly ToolStripDropDown m_dropDown = new ToolStripDropDown();

        public TreeView TreeView
        {
            get { return m_treeView; }
        }

        public ComboBoxTree()
        {
            m_treeView.BorderStyle = BorderStyle.None;
            m_treeView.Size = new Size(240, 260);
            m_treeView.NodeMouseClick += TreeView_NodeMouseClick;
            ToolStripControlHost host = new ToolStripControlHost(m_treeView);
            host.AutoSize = false;
            host.Size = m_treeView.Size;
            host.Padding = Padding.Empty;
            m_dropDown.Padding = Padding.Empty;
            m_dropDown.Items.Add(host);
        }

        public void ShowTree()
        {
            // The tree is at least 240 pixels wide and widens to match the combo box, and the host
            // item is resized to the same width.
            m_treeView.Width = Math.Max(Width, 240);
            m_dropDown.Items[0].Width = m_treeView.Width;
            m_dropDown.Show(this, 0, Height);
            m_treeView.Focus();
        }

        void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Nodes with children and top-level nodes are ignored, so only a leaf under some
            // parent can select an item.
            if (e.Node.Nodes.Count > 0 || e.Node.Parent == null)
                return;
            int index = Items.IndexOf(e.Node.Parent.Text + "_" + e.Node.Text);
            // When no item has the combined text, the drop-down stays open and the selection is
            // unchanged.
            if (index < 0)
                return;
            m_dropDown.Close();
            SelectedIndex = index;
        }

        protected override void WndProc(ref Message m)
        {
            // Handling these left-button messages here and not passing them on keeps the native
            // list from opening.
            if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONDBLCLK)
            {
                ShowTree();
                return;
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
