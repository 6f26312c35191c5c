/*
 * Builds a grid whose rows come in groups, each led by a header row that records how many rows
 * follow it, so that clicking the header's row header hides or shows exactly those rows.
 * BindDataSource appends the groups in order and hands each new row to OnBindDataDetail to fill.
 * Collapse, Expand and the click handler all rely on a group's rows sitting together directly
 * after its header, and the paint override draws the state icon from IsCollapse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 分组的首行：行头画折叠/展开图标，点击行头折叠或展开本组其余各行
    /// </summary>
    public class CollapseDataGridViewRow : DataGridViewRow
    {
        /// <summary>
        /// True while the group's other rows are hidden; SetGroupVisible sets it, and it picks both
        /// the click action and the icon.
        /// </summary>
        public bool IsCollapse { get; set; }

        /// <summary>
        /// 紧随首行的本组行数
        /// </summary>
        public int GroupCount { get; set; }
    }

    /// <summary>
    /// 分组表格：BindDataSource 按组逐项加行（Tag 为数据项），各组交替着色，可折叠
    /// </summary>
    public class CollapseDataGridView : DataGridView
    {
        public delegate void BindDataDetailHandler(object item, int rowIndex, bool isMainItem);

        /// <summary>
        /// 每加一行触发一次，由使用者填写单元格
        /// </summary>
        public event BindDataDetailHandler OnBindDataDetail;

        public Color GroupEvenColor { get; set; } = Color.White;
        public Color GroupOddColor { get; set; } = Color.White;
        public int ImageWidth { get; set; } = 15;
        public int ImageHeight { get; set; } = 15;
        public Image ImgCollapse { get; set; }
        public Image ImgExpand { get; set; }
        public bool IsFreezeGroupHeader { get; set; }

        /// <summary>
        /// Rows are added with Rows.Add, so the groups are appended after any rows already in the
        /// grid rather than replacing them.
        /// </summary>
        public void BindDataSource<TList, TItem>(TList groups) where TList : IEnumerable<List<TItem>>
        {
            int groupIndex = 0;
            foreach (List<TItem> items in groups)
            {
                // An empty group adds no rows and does not advance groupIndex, so the colours
                // still alternate over the groups that are shown.
                if (items.Count == 0)
                    continue;
                CollapseDataGridViewRow header = new CollapseDataGridViewRow();
                for (int i = 0; i < items.Count; i++)
                {
                    // The first item's row is the header, so a one-item group gets GroupCount 0
                    // and has neither an icon nor click toggling.
                    DataGridViewRow row = i == 0 ? header : new DataGridViewRow();
                    row.CreateCells(this);
                    row.Tag = items[i];
                    row.DefaultCellStyle.BackColor = groupIndex % 2 == 0 ? GroupEvenColor : GroupOddColor;
                    // The handler receives the index returned by Rows.Add, which is the index
                    // Collapse and Expand later expect.
                    int rowIndex = Rows.Add(row);
                    if (OnBindDataDetail != null)
                        OnBindDataDetail(items[i], rowIndex, i == 0);
                }
                header.GroupCount = items.Count - 1;
                groupIndex++;
            }
        }

        public void Collapse(int rowIndex)
        {
            SetGroupVisible(rowIndex, false);
        }

        public void Expand(int rowIndex)
        {
            SetGroupVisible(rowIndex, true);
        }

        void SetGroupVisible(int rowIndex, bool visible)
        {
            CollapseDataGridViewRow header = Rows[rowIndex] as CollapseDataGridViewRow;
            if (header == null)
                return;
            // The GroupCount rows after the header are taken to be its group; for example, a
            // header at 5 with GroupCount 3 toggles rows 6, 7 and 8.
            for (int i = 1; i <= header.GroupCount; i++)
            {
                Rows[rowIndex + i].Visible = visible;
            }
            header.IsCollapse = !visible;
            InvalidateRow(rowIndex);
        }

        protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnRowHeaderMouseClick(e);
            // A click on the column header row gives RowIndex -1, which is filtered out before
            // Rows is indexed.
            CollapseDataGridViewRow header = e.RowIndex >= 0 ? Rows[e.RowIndex] as CollapseDataGridViewRow : null;
            if (header == null || header.GroupCount == 0)
                return;
            if (header.IsCollapse)
                Expand(e.RowIndex);
            else
                Collapse(e.RowIndex);
        }

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            CollapseDataGridViewRow header = Rows[e.RowIndex] as CollapseDataGridViewRow;
            if (header == null || header.GroupCount == 0 || !RowHeadersVisible)
                return;
            // A collapsed group shows the expand image and an expanded one the collapse image; a
            // null image draws nothing.
            Image img = header.IsCollapse ? ImgExpand : ImgCollapse;
            if (img != null)
            {
                // Centres the icon vertically and places it 4 pixels from the left: a 25-pixel row
                // with a 15-pixel image is drawn 5 pixels below the row top.
                int top = e.RowBounds.Top + (e.RowBounds.Height - ImageHeight) / 2;
                e.Graphics.DrawImage(img, e.RowBounds.Left + 4, top, ImageWidth, ImageHeight);
            }
        }
    }
}
