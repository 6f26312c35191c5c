// Stand-in for the native GrandGrid COM grid engine (GrandGridFactory and the grids behind
// IGrandFilterGrid, IGrandPartGrid and IGrandViewGrid): a managed WinForms control that asks its host
// through the callbacks for row levels, cell values and attributes, paints them, and drives the
// in-place editor, the selection and the tree expand. Only the members the grids call do work.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// Hands out one WinForms control class, GrandGridEngine, that serves as the filter grid, part
    /// grid and view grid. The control asks its host for row levels, cell values, cell attributes
    /// and read-only state: it uses the filter-grid callback when one is set, and the view-grid
    /// events otherwise. It paints only the visible rows, which are the fixed rows followed by the
    /// rows from TopRow that are not under a collapsed row. The same visible-row list drives
    /// painting, hit testing, cell rectangles and arrow-key moves. Every change of the current cell
    /// goes through MoveCurrent, which clamps the position, lets the host refuse the move, commits
    /// an open editor, scrolls and then notifies the host. The in-place editor is a TextBox laid
    /// over the current cell; its text goes to the host when the editor hides, Enter commits it and
    /// Escape cancels it, while many other members only store what is set.
    /// </summary>
    public class GrandGridFactory
    {
        public static readonly GrandGridFactory Instance = new GrandGridFactory();

        public IGrandFilterGrid CreateFilterGrid(IntPtr AParentWindow)
        {
            return Create(AParentWindow);
        }

        public IGrandViewGrid CreateViewGrid(IntPtr AParentWindow)
        {
            return Create(AParentWindow);
        }

        private static GrandGridEngine Create(IntPtr AParentWindow)
        {
            GrandGridEngine grid = new GrandGridEngine();
            if (AParentWindow != IntPtr.Zero)
                grid.ParentWindow = AParentWindow;
            return grid;
        }
    }

    public class GrandGridEngine : Control, IGrandFilterGrid, IGrandPartGrid, IGrandViewGrid
    {
        private IGrandFilterGridCallBack _CallBack;
        private IGrandViewGridEvents _ViewEvents;
        private int _ColCount, _RowCount, _Col, _Row, _TopRow, _LeftCol;
        private readonly Dictionary<int, int> _ColWidths = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _RowHeights = new Dictionary<int, int>();
        private readonly HashSet<int> _Collapsed = new HashSet<int>();
        private readonly GrandSelections _Selections = new GrandSelections();
        private readonly GrandInplaceEdit _Editor;
        private GrandGridEngine _HeaderGrid, _FooterGrid;
        private bool _EditorShown;
        private const int TreeIndent = 14;

        public GrandGridEngine()
        {
            _Editor = new GrandInplaceEdit(this);
            DefaultColWidth = 64;
            DefaultRowHeight = 20;
            GridLineWidth = 1;
            Options = TGridOptions.goVertLine | TGridOptions.goHorzLine | TGridOptions.goFixedVertLine | TGridOptions.goFixedHorzLine;
            Color = ColorTranslator.ToOle(SystemColors.Window);
            GridLineColor = ColorTranslator.ToOle(SystemColors.ControlDark);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
            TabStop = true;
        }

        #region 宿主回调
        IGrandFilterGridCallBack IGrandFilterGrid.CallBack { set { _CallBack = value; } }
        IGrandFilterGridEvents IGrandFilterGrid.Events { set { } }
        IGrandViewGridCallBack IGrandViewGrid.CallBack { set { } }
        IGrandViewGridEvents IGrandViewGrid.Events { set { _ViewEvents = value; } }

        private string QueryCellValue(int ACol, int ARow)
        {
            string value = string.Empty;
            if (_CallBack != null) _CallBack.PartQueryCellValue(TGridPart.gpBody, ACol, ARow, ref value);
            else if (_ViewEvents != null) _ViewEvents.OnQueryCellValue(ACol, ARow, ref value);
            return value ?? string.Empty;
        }

        private GrandCellAttribute QueryCellAttr(int ACol, int ARow)
        {
            GrandCellAttribute attr = new GrandCellAttribute { BackColor = ARow < FixedRows || ACol < FixedCols ? ColorTranslator.ToOle(SystemColors.Control) : Color };
            TCellAttributes all = (TCellAttributes)0x3FFFFFF;
            if (_CallBack != null) _CallBack.PartQueryCellAttr(TGridPart.gpBody, ACol, ARow, all, attr);
            else if (_ViewEvents != null) _ViewEvents.OnQueryCellAttribute(ACol, ARow, all, attr);
            return attr;
        }

        private int QueryRowLevel(int ARow)
        {
            byte level = 0;
            if (_CallBack != null) _CallBack.PartQueryRowLevel(TGridPart.gpBody, ARow, ref level);
            else if (_ViewEvents != null) _ViewEvents.OnQueryRowLevel(ARow, ref level);
            return level;
        }

        private bool QueryReadonly(int ACol, int ARow)
        {
            bool readOnly = ReadOnly || !HasOption(TGridOptions.goEditing);
            if (_CallBack != null) _CallBack.PartQueryReadonly(TGridPart.gpBody, ACol, ARow, ref readOnly);
            else if (_ViewEvents != null) _ViewEvents.OnQueryReadOnly(ACol, ARow, ref readOnly);
            return readOnly;
        }

        private bool HasOption(TGridOptions AOption)
        {
            return (Options & AOption) == AOption;
        }
        #endregion

        #region 行列与布局
        public int ColCount { get { return _ColCount; } set { _ColCount = Math.Max(0, value); Invalidate(); } }
        public int RowCount
        {
            get { return _RowCount; }
            set
            {
                if (_RowCount != value)
                    _Collapsed.Clear();
                _RowCount = Math.Max(0, value);
                if (_Row >= _RowCount) _Row = Math.Max(0, _RowCount - 1);
                Invalidate();
            }
        }
        public int GetColWidths(int Index) { int w; return _ColWidths.TryGetValue(Index, out w) ? w : DefaultColWidth; }
        public void SetColWidths(int Index, int Value) { _ColWidths[Index] = Value > 0 ? Value : DefaultColWidth; Invalidate(); }
        public void UpdateColWidths(int ACol, int AWidth) { SetColWidths(ACol, AWidth); }
        public int GetRowHeights(int Index) { int h; return _RowHeights.TryGetValue(Index, out h) ? h : DefaultRowHeight; }
        public void SetRowHeights(int Index, int Value) { _RowHeights[Index] = Value > 0 ? Value : DefaultRowHeight; Invalidate(); }
        public void UpdateRowHeights(int ARow, int AHeight) { SetRowHeights(ARow, AHeight); }
        public void UpdateRowCount(int ARowCount) { RowCount = ARowCount; }
        public int HeaderRowCount { get; set; }
        public int FooterRowCount { get; set; }
        public int BodyRowCount { get { return RowCount; } set { RowCount = value; } }
        public int FixedCols { get; set; }
        public int FixedRows { get; set; }
        public int FixedEditCols { get; set; }
        public int FixedEditRows { get; set; }
        public int DefaultColWidth { get; set; }
        public int DefaultRowHeight { get; set; }
        public int TopRow { get { return _TopRow; } set { _TopRow = Math.Max(FixedRows, Math.Min(value, RowCount - 1)); Invalidate(); } }
        public int LeftCol { get { return _LeftCol; } set { _LeftCol = Math.Max(FixedCols, Math.Min(value, ColCount - 1)); Invalidate(); } }
        public int GridHeight { get { return ClientSize.Height; } }
        public int GridWidth { get { return ClientSize.Width; } }
        public int ClientHeight { get { return ClientSize.Height; } }
        public int ClientWidth { get { return ClientSize.Width; } }
        public int VisibleColCount { get { return Math.Max(0, ColCount - LeftCol); } }
        public int VisibleRowCount { get { return VisibleRows().Count; } }

        /// <summary>The rows drawn, in order: fixed rows, then the rows from TopRow whose parents are expanded.</summary>
        private List<int> VisibleRows()
        {
            List<int> rows = new List<int>();
            for (int r = 0; r < Math.Min(FixedRows, RowCount); r++)
                rows.Add(r);
            int hiddenBelowLevel = int.MaxValue;
            for (int r = FixedRows; r < RowCount; r++)
            {
                int level = IsTree ? QueryRowLevel(r) : 0;
                if (level > hiddenBelowLevel)
                    continue;
                hiddenBelowLevel = IsTree && _Collapsed.Contains(r) ? level : int.MaxValue;
                if (r >= _TopRow)
                    rows.Add(r);
            }
            return rows;
        }

        private List<int> VisibleCols()
        {
            List<int> cols = new List<int>();
            for (int c = 0; c < ColCount; c++)
                if (c < FixedCols || c >= _LeftCol)
                    cols.Add(c);
            return cols;
        }

        public TGridRect CellRect(int ACol, int ARow)
        {
            TGridRect rect = new TGridRect();
            int x = 0, y = 0;
            bool found = false;
            foreach (int c in VisibleCols()) { if (c == ACol) { found = true; break; } x += GetColWidths(c); }
            if (!found) return rect;
            found = false;
            foreach (int r in VisibleRows()) { if (r == ARow) { found = true; break; } y += GetRowHeights(r); }
            if (!found) return rect;
            rect.Left = x; rect.Top = y; rect.Right = x + GetColWidths(ACol); rect.Bottom = y + GetRowHeights(ARow);
            return rect;
        }

        public void MouseToCell(int X, int Y, ref int ACol, ref int ARow)
        {
            ACol = -1; ARow = -1;
            int x = 0, y = 0;
            foreach (int c in VisibleCols()) { if (X >= x && X < x + GetColWidths(c)) { ACol = c; break; } x += GetColWidths(c); }
            foreach (int r in VisibleRows()) { if (Y >= y && Y < y + GetRowHeights(r)) { ARow = r; break; } y += GetRowHeights(r); }
        }

        public TGridRect GetMergeRect(int ACol, int ARow) { return new TGridRect { Left = ACol, Top = ARow, Right = ACol, Bottom = ARow }; }
        public TGridCoord GetMergeLeftTop(int ACol, int ARow) { return new TGridCoord { X = ACol, Y = ARow }; }
        public TGridCoord GetMergeRightBottom(int ACol, int ARow) { return new TGridCoord { X = ACol, Y = ARow }; }
        public bool IsMergeLeftTop(int ACol, int ARow) { return true; }
        public bool IsMergeLeft(int ACol, int ARow) { return true; }
        public bool IsMergeTop(int ACol, int ARow) { return true; }
        public bool IsMergeRight(int ACol, int ARow) { return true; }
        public bool IsMergeBottom(int ACol, int ARow) { return true; }
        #endregion

        #region 当前单元与选择
        public int Col { get { return _Col; } set { SetColRow(value, _Row); } }
        public int Row { get { return _Row; } set { SetColRow(_Col, value); } }
        public ISelections Selections { get { return _Selections; } }

        public void SetColRow(int ACol, int ARow)
        {
            MoveCurrent(ACol, ARow, TMoveReason.mrProgram);
        }

        public void FocusCell(int ACol, int ARow, bool MoveAnchor)
        {
            MoveCurrent(ACol, ARow, TMoveReason.mrProgram);
        }

        private void MoveCurrent(int ACol, int ARow, TMoveReason AReason)
        {
            ACol = Math.Max(0, Math.Min(ACol, ColCount - 1));
            ARow = Math.Max(0, Math.Min(ARow, RowCount - 1));
            if (ACol == _Col && ARow == _Row)
                return;
            TGridCoord oldCurrent = new TGridCoord { X = _Col, Y = _Row };
            TGridCoord newCurrent = new TGridCoord { X = ACol, Y = ARow };
            bool canMove = true;
            if (_CallBack != null) _CallBack.PartBeforeMoveCurrent(TGridPart.gpBody, oldCurrent, newCurrent, AReason, ref canMove);
            if (!canMove || (EditorMode && !CanEditHide()))
                return;
            _Col = ACol;
            _Row = ARow;
            ScrollToCurrent();
            if (_CallBack != null) _CallBack.PartMoveCurrent(TGridPart.gpBody, oldCurrent, newCurrent, AReason);
            else if (_ViewEvents != null) _ViewEvents.OnMoveCurrent(oldCurrent, newCurrent, AReason);
            Invalidate();
        }

        /// <summary>Moves TopRow so that the current row is drawn whole.</summary>
        private void ScrollToCurrent()
        {
            if (_Row < FixedRows)
                return;
            if (_Row < _TopRow)
                _TopRow = _Row;
            while (_TopRow < _Row && RowBottom(_Row) > ClientSize.Height)
                _TopRow++;
        }

        private int RowBottom(int ARow)
        {
            int y = 0;
            foreach (int r in VisibleRows())
            {
                y += GetRowHeights(r);
                if (r == ARow)
                    return y;
            }
            return int.MaxValue;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            TopRow = _TopRow - e.Delta / 40;
            if (_CallBack != null) _CallBack.PartTopLeftChanged(TGridPart.gpBody);
        }

        public bool InSelection(int ACol, int ARow)
        {
            for (int i = 0; i < _Selections.Count; i++)
            {
                TGridRect r = _Selections[i].Selection;
                if (ACol >= r.Left && ACol <= r.Right && ARow >= r.Top && ARow <= r.Bottom)
                    return true;
            }
            return false;
        }
        #endregion

        #region 树
        public bool IsTree { get; set; }
        public bool GetRowExpanded(int ARow) { return !_Collapsed.Contains(ARow); }
        public void SetRowExpanded(int ARow, bool Value) { Expand(ARow, Value); }

        public void Expand(int ARow, bool AExpand)
        {
            if (GetRowExpanded(ARow) == AExpand)
                return;
            if (AExpand) _Collapsed.Remove(ARow); else _Collapsed.Add(ARow);
            if (_CallBack != null) _CallBack.PartUpdateRowExpanded(TGridPart.gpBody, ARow, AExpand);
            else if (_ViewEvents != null) _ViewEvents.OnUpdateRowExpanded(ARow, AExpand);
            Invalidate();
        }

        private bool HasChildren(int ARow)
        {
            return ARow + 1 < RowCount && ARow >= FixedRows && QueryRowLevel(ARow + 1) > QueryRowLevel(ARow);
        }

        public bool InExpandRegion(int X, int Y)
        {
            int col = -1, row = -1;
            MouseToCell(X, Y, ref col, ref row);
            if (!IsTree || row < FixedRows || col != FixedCols || !HasChildren(row))
                return false;
            TGridRect rect = CellRect(col, row);
            int x = rect.Left + QueryRowLevel(row) * TreeIndent;
            return X >= x && X < x + TreeIndent;
        }
        #endregion

        #region 编辑器
        public bool ReadOnly { get; set; }
        public IInplaceEdit InplaceEditor { get { return _Editor; } }

        public bool EditorMode
        {
            get { return _EditorShown; }
            set { if (value) ShowEditor(); else if (EditorMode) CanEditHide(); }
        }

        public string InplaceEditText
        {
            get { return _Editor.Box.Text; }
            set { _Editor.Box.Text = value; }
        }

        private void ShowEditor()
        {
            if (EditorMode || QueryReadonly(_Col, _Row))
                return;
            bool canShow = true;
            if (_CallBack != null) _CallBack.PartQueryEditorMode(TGridPart.gpBody, _Col, _Row, ref canShow, 0);
            if (!canShow)
                return;
            string text = QueryCellValue(_Col, _Row);
            if (_CallBack != null) _CallBack.PartGetEditText(TGridPart.gpBody, _Col, _Row, ref text);
            TGridRect rect = CellRect(_Col, _Row);
            _Editor.Box.SetBounds(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            _Editor.Box.Text = text;
            if (_Editor.Box.Parent != this)
                Controls.Add(_Editor.Box);
            _Editor.Box.Visible = true;
            _EditorShown = true;
            // Focus moves into the editor only from the grid itself; taking it from the host
            // control would make the host commit the edit on its focus loss.
            if (Focused)
                _Editor.Box.Focus();
        }

        /// <summary>Hands the edited text to the host; the editor closes when the host accepts it.</summary>
        public bool CanEditHide()
        {
            if (!EditorMode)
                return true;
            bool canHide = true;
            if (_CallBack != null) _CallBack.PartQueryEditHide(TGridPart.gpBody, _Col, _Row, _Editor.Box.Text, ref canHide, true);
            else if (_ViewEvents != null) _ViewEvents.OnUpdateCellValue(_Col, _Row, _Editor.Box.Text);
            if (canHide)
                CancelEditor();
            return canHide;
        }

        public void HideEditor() { CanEditHide(); }

        public void CancelEditor()
        {
            if (!_EditorShown)
                return;
            _EditorShown = false;
            _Editor.Box.Visible = false;
            Invalidate();
            if (CanFocus) Focus();
        }
        #endregion

        #region 绘制与输入
        public void InvalidateCell(int ACol, int ARow) { Invalidate(); }
        public void InvalidateCol(int ACol) { Invalidate(); }
        public void InvalidateRow(int ARow) { Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(ColorTranslator.FromOle(Color));
            List<int> cols = VisibleCols();
            int y = 0;
            using (Pen line = new Pen(ColorTranslator.FromOle(GridLineColor)))
            {
                foreach (int r in VisibleRows())
                {
                    int h = GetRowHeights(r), x = 0;
                    if (y > ClientSize.Height) break;
                    foreach (int c in cols)
                    {
                        int w = GetColWidths(c);
                        if (x > ClientSize.Width) break;
                        PaintCell(g, line, c, r, new Rectangle(x, y, w, h));
                        x += w;
                    }
                    y += h;
                }
            }
        }

        private void PaintCell(Graphics g, Pen line, int c, int r, Rectangle rect)
        {
            GrandCellAttribute attr = QueryCellAttr(c, r);
            bool selected = (c == _Col && r == _Row) || InSelection(c, r);
            using (Brush back = new SolidBrush(selected && r >= FixedRows ? SystemColors.Highlight : ColorTranslator.FromOle(attr.BackColor)))
                g.FillRectangle(back, rect);
            Rectangle text = rect;
            if (IsTree && c == FixedCols && r >= FixedRows)
            {
                int indent = QueryRowLevel(r) * TreeIndent;
                if (HasChildren(r))
                    g.DrawString(GetRowExpanded(r) ? "-" : "+", Font, Brushes.Black, rect.Left + indent, rect.Top + 2);
                text.X += indent + TreeIndent; text.Width -= indent + TreeIndent;
            }
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis |
                (attr.HorzAlign == THorzAlignment.haRightJustify ? TextFormatFlags.Right : attr.HorzAlign == THorzAlignment.haCenter ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
            TextRenderer.DrawText(g, QueryCellValue(c, r), Font, text, selected && r >= FixedRows ? SystemColors.HighlightText : ColorTranslator.FromOle(attr.FontColor), flags);
            if (GridLineWidth > 0)
                g.DrawRectangle(line, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int col = -1, row = -1;
            MouseToCell(e.X, e.Y, ref col, ref row);
            if (InExpandRegion(e.X, e.Y))
                Expand(row, !GetRowExpanded(row));
            else if (col >= 0 && row >= 0)
            {
                if ((ModifierKeys & Keys.Shift) != 0 && HasOption(TGridOptions.goRangeSelect))
                {
                    _Selections.Clear();
                    _Selections.Add(new TGridRect { Left = Math.Min(col, _Col), Top = Math.Min(row, _Row), Right = Math.Max(col, _Col), Bottom = Math.Max(row, _Row) }, TSelectionType.stRangeSelection);
                }
                else
                {
                    if ((ModifierKeys & Keys.Control) == 0 || !HasOption(TGridOptions.goMultiSelection))
                        _Selections.Clear();
                    MoveCurrent(Math.Max(col, FixedCols), Math.Max(row, FixedRows), TMoveReason.mrMouse);
                    _Selections.Add(new TGridRect { Left = col, Top = row, Right = col, Bottom = row }, TSelectionType.stRangeSelection);
                }
                Invalidate();
            }
            if (_CallBack != null) _CallBack.PartMouseDown(TGridPart.gpBody, e.Button == MouseButtons.Right ? TMouseButton.mbRight : TMouseButton.mbLeft, 0, e.X, e.Y);
        }

        protected override void OnClick(EventArgs e) { base.OnClick(e); if (_CallBack != null) _CallBack.PartClick(TGridPart.gpBody); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); if (_CallBack != null) _CallBack.PartDblClick(TGridPart.gpBody); ShowEditor(); }

        protected override bool IsInputKey(Keys keyData)
        {
            return (keyData & Keys.KeyCode) >= Keys.PageUp && (keyData & Keys.KeyCode) <= Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            short key = (short)e.KeyCode;
            if (_CallBack != null) _CallBack.PartKeyDown(TGridPart.gpBody, ref key, 0);
            if (key == 0) return;
            List<int> rows = VisibleRows();
            int index = rows.IndexOf(_Row);
            switch (e.KeyCode)
            {
                case Keys.Up: if (index > 0) MoveCurrent(_Col, Math.Max(rows[index - 1], FixedRows), TMoveReason.mrKey); break;
                case Keys.Down: if (index >= 0 && index < rows.Count - 1) MoveCurrent(_Col, rows[index + 1], TMoveReason.mrKey); break;
                case Keys.Left: MoveCurrent(Math.Max(_Col - 1, FixedCols), _Row, TMoveReason.mrKey); break;
                case Keys.Right: case Keys.Tab: MoveCurrent(_Col + 1, _Row, TMoveReason.mrKey); break;
                case Keys.F2: case Keys.Enter: ShowEditor(); break;
                case Keys.Add: Expand(_Row, true); break;
                case Keys.Subtract: Expand(_Row, false); break;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            char key = e.KeyChar;
            if (_CallBack != null) _CallBack.PartKeyPress(TGridPart.gpBody, ref key);
            if (key >= ' ' && !EditorMode)
            {
                ShowEditor();
                if (EditorMode) { _Editor.Box.Text = key.ToString(); _Editor.Box.SelectionStart = 1; }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_CallBack != null) _CallBack.PartResize(TGridPart.gpBody);
            Invalidate();
        }

        internal void EditorKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; CanEditHide(); }
            else if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true; CancelEditor(); }
        }
        #endregion

        #region 窗口与工厂
        public IntPtr ParentWindow
        {
            set
            {
                Control parent = value == IntPtr.Zero ? null : Control.FromHandle(value);
                if (parent != null && Parent != parent)
                    parent.Controls.Add(this);
            }
        }
        public bool HandleAllocated { get { return IsHandleCreated; } }
        public IntPtr ImageListHandle { set { } }
        public void SetFocus() { Focus(); }
        public ICellAttribute CreateCellAttribute() { return new GrandCellAttribute(); }
        public IStringList CreateStringList() { return new GrandStringList(); }
        public IGrandPartGrid HeaderGrid { get { return _HeaderGrid ?? (_HeaderGrid = new GrandGridEngine()); } }
        public IGrandPartGrid FooterGrid { get { return _FooterGrid ?? (_FooterGrid = new GrandGridEngine()); } }

        public int MinTextHeight(string AText, string AFontName, int AFontSize, FontStyle AFontStyles, int AWidth, TCellDataType ACellDataType)
        {
            using (Font font = new Font(string.IsNullOrEmpty(AFontName) ? Font.Name : AFontName, AFontSize > 0 ? AFontSize : Font.Size, AFontStyles))
                return TextRenderer.MeasureText(AText ?? string.Empty, font, new Size(Math.Max(AWidth, 1), 0), TextFormatFlags.WordBreak).Height;
        }

        public int MinTextWidth(string AText, string AFontName, int AFontSize, FontStyle AFontStyles, TCellDataType ACellDataType)
        {
            using (Font font = new Font(string.IsNullOrEmpty(AFontName) ? Font.Name : AFontName, AFontSize > 0 ? AFontSize : Font.Size, AFontStyles))
                return TextRenderer.MeasureText(AText ?? string.Empty, font).Width;
        }

        public byte GetScrollBarSize(byte ABar) { return 0; }
        public int GetCellCurrentBackColor(int ACol, int ARow) { return QueryCellAttr(ACol, ARow).BackColor; }
        #endregion

        #region 保存状态的属性（引擎不解读）
        public TGridOptions Options { get; set; }
        public TGridOptionExs OptionExs { get; set; }
        public TEditStyleDrawType EditStyleDrawType { get; set; }
        public byte CellHorzMargin { get; set; }
        public byte CellVertMargin { get; set; }
        public bool DirectEditBool { get; set; }
        public bool Flat { get; set; }
        public bool ShowComment { get; set; }
        public int BoundLineColor { get; set; }
        public int GridLineColor { get; set; }
        public new TBorderStyle BorderStyle { get; set; }
        public int Color { get; set; }
        public bool Ctl3D { get; set; }
        public bool DefaultDrawing { get; set; }
        public new bool DoubleBuffered { get; set; }
        public short DragCursor { get; set; }
        public TDragMode DragMode { get; set; }
        public int FixedColor { get; set; }
        public int GridLineWidth { get; set; }
        public bool ParentColor { get; set; }
        public bool ParentCtl3D { get; set; }
        public TScrollStyle ScrollBars { get; set; }
        public bool CellSelectAllow { get; set; }
        public bool DockSite { get; set; }
        public bool DesignVisible { set { } }
        public bool AlignDisabled { get { return false; } }
        public bool MouseInClient { get { return ClientRectangle.Contains(PointToClient(MousePosition)); } }
        public int VisibleDockClientCount { get { return 0; } }
        public bool UseDockManager { get; set; }
        public bool AlignWithMargins { get; set; }
        public TGridState GridState { get { return TGridState.gsNormal; } }
        public bool UseBlendColor { get; set; }
        public bool SetFocusCellByKeyBoard { get { return false; } }
        public new bool DesignMode { get; set; }
        public int ExplicitLeft { get { return Left; } }
        public int ExplicitTop { get { return Top; } }
        public int ExplicitWidth { get { return Width; } }
        public int ExplicitHeight { get { return Height; } }
        public ICanvas Canvas { get { return null; } }
        public int DrawTextBiDiModeFlagsReadingOnly() { return 0; }
        public bool IsRightToLeft() { return false; }
        public bool UseRightToLeftReading() { return false; }
        public bool UseRightToLeftScrollBar() { return false; }
        public void BeginFreeze() { }
        public void EndFreeze() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void DeleteRow(int ARow) { RowCount--; }
        public void InsertRow(int ARow) { RowCount++; }
        public void FullSize() { }
        public void InitiateAction() { }
        public void Merge() { }
        public void UnMerge() { }
        public void ReFocusCell() { Invalidate(); }
        public void MoveColumn(int FromIndex, int ToIndex) { if (_CallBack != null) _CallBack.PartColMoved(TGridPart.gpBody, FromIndex, ToIndex); Invalidate(); }
        public void MoveRow(int FromIndex, int ToIndex) { Invalidate(); }
        public void SetColSuitWidth(int ACol, bool AResetVectorGraphCellWidth) { }
        public void SetRowSuitHeight(int ARow, bool AResetVectorGraphCellHeight, int AMinRowHeight) { }
        public void ClearMergeIDCaches() { }
        public void ClearRowCaches() { }
        public void DefaultDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState) { }
        public void EnableEvent(TFilterGridEvent AEvent) { }
        public void DisableEvent(TFilterGridEvent AEvent) { }
        public void EnableCellAttributesCallBack(TCellAttributes ACellAttrs) { }
        #endregion
    }

    /// <summary>The attributes the host fills in PartQueryCellAttr.</summary>
    public class GrandCellAttribute : ICellAttribute
    {
        public GrandCellAttribute()
        {
            FontColor = ColorTranslator.ToOle(SystemColors.WindowText);
            BackColor = ColorTranslator.ToOle(SystemColors.Window);
            ImageIndex = -1;
        }

        public string FontName { get; set; }
        public int FontSize { get; set; }
        public int FontColor { get; set; }
        public FontStyle FontStyles { get; set; }
        public int BackColor { get; set; }
        public byte RightLine { get; set; }
        public byte BottomLine { get; set; }
        public byte Diagonal { get; set; }
        public byte AntiDiagonal { get; set; }
        public THorzAlignment HorzAlign { get; set; }
        public TVertAlignment VertAlign { get; set; }
        public TCellDataType DataType { get; set; }
        public uint MergeID { get; set; }
        public TCellStyle Style { get; set; }
        public string Format { get; set; }
        public byte LeftMargin { get; set; }
        public byte TopMargin { get; set; }
        public byte RightMargin { get; set; }
        public byte BottomMargin { get; set; }
        public bool HandleSymbol { get; set; }
        public int ImageIndex { get; set; }
        public TCellImageLayout ImageLayout { get; set; }
        public bool ShowComment { get; set; }
        public string Comment { get; set; }
        public int Tag { get; set; }
        public byte HorzMargin { get; set; }
        public byte VertMargin { get; set; }
    }

    public class GrandStringList : List<string>, IStringList
    {
        public new int Add(string AItem) { base.Add(AItem); return Count - 1; }
        public void Delete(int AIndex) { RemoveAt(AIndex); }
        public void Exchange(int AIndex1, int AIndex2) { string s = this[AIndex1]; this[AIndex1] = this[AIndex2]; this[AIndex2] = s; }
        public void Move(int AFromIndex, int AToIndex) { string s = this[AFromIndex]; RemoveAt(AFromIndex); Insert(AToIndex, s); }
        public new void Remove(string AItem) { base.Remove(AItem); }
        string IStringList.this[int AIndex] { get { return this[AIndex]; } }
    }

    public class GrandSelection : ISelection
    {
        public TGridRect Selection { get; set; }
        public TSelectionType Type { get; set; }
    }

    public class GrandSelections : ISelections
    {
        private readonly List<GrandSelection> _Items = new List<GrandSelection>();
        public int Count { get { return _Items.Count; } }
        public ISelection this[int Index] { get { return _Items[Index]; } }
        public void Add(TGridRect ARect, TSelectionType AType) { _Items.Add(new GrandSelection { Selection = ARect, Type = AType }); }
        public void Clear() { _Items.Clear(); }
    }

    /// <summary>The in-place editor: a text box over the current cell.</summary>
    public class GrandInplaceEdit : IInplaceEdit
    {
        internal readonly TextBox Box = new TextBox { Visible = false, BorderStyle = BorderStyle.None };

        public GrandInplaceEdit(GrandGridEngine AGrid)
        {
            Box.KeyDown += (s, e) => AGrid.EditorKeyDown(e);
        }

        public int PickListItemIndex { get; set; }
        public string PasswordChar { get { return Box.PasswordChar == '\0' ? string.Empty : Box.PasswordChar.ToString(); } set { Box.PasswordChar = string.IsNullOrEmpty(value) ? '\0' : value[0]; } }
        public string Text { get { return Box.Text; } set { Box.Text = value; } }
        public void SetFocus() { Box.Focus(); }
        public void SelectAll() { Box.SelectAll(); }
        public int Width { get { return Box.Width; } set { Box.Width = value; } }
        public int Height { get { return Box.Height; } set { Box.Height = value; } }
        public IntPtr Handle { get { return Box.Handle; } }
        public TGridRect ClientRect { get { return new TGridRect { Right = Box.ClientSize.Width, Bottom = Box.ClientSize.Height }; } }
        public void RefreshPickList() { }
        public ITreeNodes PickTreeViewNodes { get { return null; } }
        public TGridRect GetPickListItemRect(int Value) { return new TGridRect(); }
        public IntPtr PickListHandle { get { return IntPtr.Zero; } }
    }
}
