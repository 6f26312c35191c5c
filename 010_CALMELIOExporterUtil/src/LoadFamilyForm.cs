/*
 * Shows each family file in a two-column list and lets the caller fill in its state as loading
 * goes on.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 族文件载入进度：每个文件一行，载入后显示成功或失败
    /// </summary>
    public class LoadFamilyForm : Form
    {
        private readonly ListView m_listView = new ListView();

        public LoadFamilyForm(List<string> files)
        {
            Text = "Load family";
            Width = 700;
            Height = 500;
            m_listView.Dock = DockStyle.Fill;
            m_listView.View = View.Details;
            m_listView.Columns.Add("File", 540);
            m_listView.Columns.Add("State", 120);
            foreach (string file in files)
            {
                ListViewItem item = m_listView.Items.Add(file);
                // The item's name key is the file path, which lets SetItemState find the item with
                // Items.Find.
                item.Name = file;
                item.SubItems.Add("");
            }
            Controls.Add(m_listView);
        }

        public void SetItemState(string file, LoadState state)
        {
            // Find matches the name key set above; an unknown file is ignored, and when a path is
            // listed twice only its first item is updated.
            ListViewItem[] items = m_listView.Items.Find(file, false);
            if (items.Length == 0)
                return;
            items[0].SubItems[1].Text = state.ToString();
            items[0].EnsureVisible();
            // DoEvents lets the list repaint and scroll between updates even when the caller keeps
            // the UI thread busy.
            Application.DoEvents();
        }
    }
}
