/*
 * Shows a GSPDBDataSource in a native filter grid. GSPDBGridDataSource flattens the source's
 * RowNodes into grid rows, dropping records the filter row rejects and framing each run of one
 * view's records with that view's header and total rows. GSPDBGrid.Bind activates the source,
 * registers as its observer, prepares the grid setting, builds the row model and filter source,
 * and sizes the native grid; UnBind undoes this. Grid row r holds RowNodes[r - DataRowOffset].
 * Cursor and record-bind notifications move the current row or rebuild rows, and native grid
 * callbacks go to the Do methods, gated by _Active, _Loaded and _EventEnabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// A grid row: a record of the data source, or a header or total row of a table setting.
    /// </summary>
    public class GSPDBGridRowNode
    {
        /// <summary>
        /// Header, total or record; set by GSPDBGridDataSource.Build.
        /// </summary>
        public GSPDBGridRowType NodeType { get; set; }
        /// <summary>
        /// Position of a header or total row among its table setting's header (or total) rows,
        /// counting from 0; record rows leave it at 0.
        /// </summary>
        public int ExpandRowIndex { get; set; }
        public ViewNode ViewNode { get; set; }
        /// <summary>
        /// Null on header and total rows, which carry only the view and level.
        /// </summary>
        public IGSPRecord RecordIntf { get; set; }
        /// <summary>
        /// Tree level, used for the native grid's row level and by the sibling and expand searches.
        /// </summary>
        public int DisplayLevel { get; set; }
    }

    /// <summary>
    /// A record row; IndexInDataSource is its row in GSPDBDataSource.RowNodes.
    /// </summary>
    public class GSPDBGridRecordRowNode : GSPDBGridRowNode
    {
        public int IndexInDataSource { get; set; }
    }

    /// <summary>
    /// The grid's row model over a GSPDBDataSource: the data rows of the source that pass the
    /// filter row, with the header rows of a table before each run of its records and the total
    /// rows after it.
    /// </summary>
    public class GSPDBGridDataSource
    {
        public GSPDBGridDataSource(GSPDBDataSource dataSource, GSPDBGridSetting gridSetting)
        {
            DataSource = dataSource;
            GridSetting = gridSetting;
            RowNodes = new List<GSPDBGridRowNode>();
            // The row model is built at construction; later data or filter changes need an
            // explicit Build.
            Build();
        }

        public GSPDBDataSource DataSource { get; private set; }
        public GSPDBGridSetting GridSetting { get; private set; }
        public List<GSPDBGridRowNode> RowNodes { get; private set; }

        /// <summary>The condition of the filter row; records it rejects are left out.</summary>
        public string Filter { get; set; }

        public ViewNodeCollection ViewNodes
        {
            get { return DataSource.ViewNodes; }
        }

        public void Build()
        {
            RowNodes.Clear();
            RowNodeCollection rows = DataSource.RowNodes;
            RowNode last = null;
            for (int i = 0; i < rows.Count; i++)
            {
                RowNode row = rows[i];
                // A blank Filter keeps every row; otherwise a row stays only if its record
                // evaluates the expression to true.
                if (!string.IsNullOrEmpty(Filter) && !row.RecordIntf.EvalExpr(Filter).AsBoolean)
                    continue;
                // A new run starts when the view differs from that of the last kept row. Rows A1,
                // A2, B1, A3 (views A, B) give header A, A1, A2, total A, header B, B1, total B,
                // header A, A3, total A. Since last only advances on kept rows, A1, B1, A2 with B1
                // filtered out gives header A, A1, A2, total A.
                if (last == null || last.ViewNode != row.ViewNode)
                {
                    if (last != null)
                        AddExpandRows(GSPDBGridRowType.grtTotal, last);
                    AddExpandRows(GSPDBGridRowType.grtHeader, row);
                }
                RowNodes.Add(new GSPDBGridRecordRowNode
                {
                    NodeType = GSPDBGridRowType.grtRecord, ViewNode = row.ViewNode, RecordIntf = row.RecordIntf,
                    DisplayLevel = row.DisplayLevel, IndexInDataSource = i
                });
                last = row;
            }
            // The final run gets its total rows; an empty or fully filtered source produces no
            // rows at all.
            if (last != null)
                AddExpandRows(GSPDBGridRowType.grtTotal, last);
        }

        /// <summary>The header (total) rows of the table setting of a row's view, at the row's level.</summary>
        private void AddExpandRows(GSPDBGridRowType nodeType, RowNode row)
        {
            GSPDBTableSetting tableSetting = GetTableSetting(row.ViewNode);
            // A view with no table setting gets no header or total rows.
            int count = tableSetting == null ? 0 : nodeType == GSPDBGridRowType.grtHeader ? tableSetting.HeaderRowCount : tableSetting.TotalRowCount;
            for (int k = 0; k < count; k++)
                RowNodes.Add(new GSPDBGridRowNode { NodeType = nodeType, ExpandRowIndex = k, ViewNode = row.ViewNode, DisplayLevel = row.DisplayLevel });
        }

        private GSPDBTableSetting GetTableSetting(ViewNode viewNode)
        {
            // Table settings pair with views by position in ViewNodes. A view past the end of
            // TableSettings, or any view when GridSetting is null, gets none.
            int index = ViewNodes.IndexOf(viewNode);
            if (GridSetting == null || index < 0 || index >= GridSetting.TableSettings.Count)
                return null;
            return GridSetting.TableSettings[index];
        }
    }

    /// <summary>
    /// The table/tree grid: the records of a GSPDBDataSource in the columns of a grid setting
    /// (.GSF), with title, filter, header and total rows.
    /// </summary>
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(System.Windows.Forms.DataGrid))]
    public class GSPDBGrid : GSPDBCustomGrid, IGrandFilterGridCallBack, IGSPDataSourceObserver, IGSPGridObserver
    {
        private GSPDBDataSource _DataSource;
        private GSPDBGridDataSource _GridDataSource;
        private GSPDBGridFilterDataSource _FilterDataSource;
        private GSPDBGridCols _GridCols;
        private GSPDBGridRows _GridRows;
        /// <summary>
        /// Maps each grid column to a column setting index, holding only visible settings in order;
        /// filled by BindGridSetting.
        /// </summary>
        private List<int> _VisibleCols = new List<int>();

        public GSPDBGrid()
            : base()
        {
            _GridCols = new GSPDBGridCols(this);
            _GridRows = new GSPDBGridRows(this);
        }

        #region 属性
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new GSPDBGridSetting GridSetting
        {
            get { return (GSPDBGridSetting)_GridSetting; }
        }

        /// <summary>psFromFile: PersistentValue names a .GSF file; psFromDFM: it holds the XML text.</summary>
        [Category("BRITETIX")]
        public PersistentStyle PersistentStyle
        {
            get { return GridSetting.PersistentStyle; }
            set { GridSetting.PersistentStyle = value; }
        }

        [Category("BRITETIX")]
        public string PersistentValue
        {
            get { return GridSetting.PersistentValue; }
            set { GridSetting.PersistentValue = value; }
        }

        public GSPDBDataSource DataSource
        {
            get { return _DataSource; }
            set
            {
                if (_DataSource == value)
                    return;
                // Unbinds before switching, and rebinds only if the grid was active and the new
                // source is not null.
                bool active = _Active;
                Active = false;
                _DataSource = value;
                Active = active && value != null;
            }
        }

        [Browsable(false)]
        public GSPDBGridDataSource GridDataSource
        {
            get { return _GridDataSource; }
        }

        [Browsable(false)]
        public GSPDBGridFilterDataSource FilterDataSource
        {
            get { return _FilterDataSource; }
        }

        [Browsable(false)]
        public GSPDBGridCols GridCols
        {
            get { return _GridCols; }
        }

        [Browsable(false)]
        public GSPDBGridRows GridRows
        {
            get { return _GridRows; }
        }

        public bool Active
        {
            get { return _Active; }
            set
            {
                if (_Active == value)
                    return;
                // Bind can return without activating when no DataSource is set, leaving Active
                // false.
                if (value)
                    Bind();
                else
                    UnBind();
            }
        }

        public int TitleRowCount
        {
            get { return GridSetting.TitleRows.Count; }
        }

        public int FilterRowCount
        {
            get { return GridSetting.FilterRows.Count; }
        }

        public int FixedCols
        {
            get { return NativeGrid == null ? 0 : NativeGrid.FixedCols; }
        }

        public int FixedRows
        {
            get { return NativeGrid == null ? 0 : NativeGrid.FixedRows; }
        }

        public int FixedEditCols
        {
            get { return NativeGrid == null ? 0 : NativeGrid.FixedEditCols; }
        }

        public int FixedEditRows
        {
            get { return NativeGrid == null ? 0 : NativeGrid.FixedEditRows; }
        }
        #endregion

        #region 重载方法
        protected override void CreateNativeGrid()
        {
            if (NativeGrid != null)
                return;
            // Created once. The grid calls back into this control and is parented to its window
            // handle at the control's full size.
            NativeGrid = GrandGridFactory.Instance.CreateFilterGrid((IntPtr)0);
            NativeGrid.CallBack = this;
            NativeGrid.ParentWindow = this.Handle;
            NativeGrid.SetBounds(0, 0, this.Width, this.Height);
            NativeGrid.ImageListHandle = _ImageList == null ? IntPtr.Zero : _ImageList.Handle;
        }

        protected override void Dispose(bool disposing)
        {
            // Deactivates only on an explicit dispose. The callback is cleared in every case, so
            // the native grid stops calling into this control.
            if (disposing && !IsDisposed)
                Active = false;
            if (NativeGrid != null)
                NativeGrid.CallBack = null;
            base.Dispose(disposing);
        }

        protected override void GMRebind(bool ARebuildDataSource, bool ARebuildGridSetting)
        {
            // Both flags are ignored: every request does a full UnBind and Bind, and only while
            // active.
            ReBind();
        }

        /// <summary>After an edit the current row follows the saved record.</summary>
        protected override void GMFocusRecord(IGSPRecord ARecord)
        {
            // The current row stays when it already shows the record; otherwise the grid moves to
            // the first row that does, keeping the column. Nothing moves when the grid is inactive
            // or no row shows the record.
            IList<int> rows = _Active ? _GridRows.FindRows(ARecord) : null;
            if (rows != null && rows.Count > 0 && !rows.Contains(Row))
                NativeGrid.SetColRow(Col, rows[0]);
        }

        protected override GSPDBCustomGridHandler CreateGridHandler()
        {
            return new GSPDBGridHandler(this);
        }

        protected override GSPDBCustomGridSetting CreateGridSetting()
        {
            return new GSPDBGridSetting();
        }

        protected override void DoActive()
        {
            Bind();
        }

        protected override void DoDeactive()
        {
            UnBind();
        }

        protected override BRITETIXModelProvider GetModelProvider()
        {
            return _DataSource == null ? null : _DataSource.ModelProvider;
        }

        protected override GSPDBDataSource GetDataSource()
        {
            return _DataSource;
        }

        /// <summary>@RowNo: the 1-based number of a record row in the data source, -1 on other rows.</summary>
        protected override int GetRowNo(int ARow)
        {
            GSPDBGridRecordRowNode node = GetRowNode(ARow) as GSPDBGridRecordRowNode;
            // Counts in the unfiltered data source: with the first record filtered out, the top
            // record row shows 2.
            return node == null ? -1 : node.IndexInDataSource + 1;
        }

        protected override int GetCurrentRowNo()
        {
            return GetRowNo(Row);
        }

        /// <summary>
        /// Data, header and total cells: the merge ID of their setting, then the rules of their
        /// table (the cell format is already applied).
        /// </summary>
        protected override void DoGetCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
        {
            // Cells are left as they are while binding, before loading, or when inactive.
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            if (HasAttribute(ACellAttrs, TCellAttributes.caMergeID))
            {
                // For the merge ID, a header or total row's own setting wins over the column's
                // field setting; GetIsHeader chooses which of the two expand getters to ask.
                GSPDBExpandRowFieldSetting expandSetting = GridHandler.GetIsHeader(ACol, ARow) ? (GSPDBExpandRowFieldSetting)GridHandler.GetHeaderRowFieldSetting(ACol, ARow) : GridHandler.GetTotalRowFieldSetting(ACol, ARow);
                GSPDBCustomFieldSetting fieldSetting = GridHandler.GetFieldSetting(ACol, ARow);
                if (expandSetting != null)
                    ACellAttribute.MergeID = (uint)expandSetting.MergeID;
                else if (fieldSetting != null)
                    ACellAttribute.MergeID = (uint)fieldSetting.MergeID;
            }
            DoGetCellAttrByRule(ACol, ARow, ACellAttrs, ACellAttribute);
        }

        protected override bool CanFilter(int ACol, int ARow)
        {
            // Without filter rows there is no filter data source, so no column can be filtered.
            return _FilterDataSource != null && _FilterDataSource.CanFilter(ACol);
        }

        protected override string DoGetCellFilterValue(int ACol, int ARow)
        {
            return _FilterDataSource == null ? string.Empty : _FilterDataSource.GetFilter(ACol);
        }

        /// <summary>Text typed in the filter row filters the records; other cells go to the base.</summary>
        public override void SetCellValue(int ACol, int ARow, string AValue)
        {
            // Filter-row text never reaches the base class; without a filter data source it is
            // dropped.
            if (GridHandler.GetIsFilter(ACol, ARow))
            {
                if (_FilterDataSource != null)
                    _FilterDataSource.DoFilter(ACol, AValue);
                return;
            }
            base.SetCellValue(ACol, ARow, AValue);
        }

        protected override void DoQueryRowLevel(int ARow, ref byte ALevel)
        {
            GSPDBGridRowNode node = GetRowNode(ARow);
            // Rows outside the row model keep the level the grid passed in.
            if (node != null)
                ALevel = (byte)node.DisplayLevel;
        }

        protected override void DoQueryHasBrother(int ARow, ref bool AHasBrother, out bool AHandled)
        {
            // Handled only for model rows. A row has a brother when a later row at its level
            // exists before any shallower row.
            AHandled = GetRowNode(ARow) != null;
            if (AHandled)
                AHasBrother = GetNextSiblingRow(ARow) >= 0;
        }
        #endregion

        #region 绑定
        public void Bind()
        {
            // With no data source nothing is bound and _Active stays false.
            if (_DataSource == null)
                return;
            CreateNativeGrid();
            // The source is activated and observed before the setting is prepared; the default
            // setting and the table-view links below read its ViewNodes.
            _DataSource.Active();
            _DataSource.AttachObserver(this);
            _DataSourceAttached = true;
            GridSetting.Owner = this;
            GridSetting.Active();
            // A setting with no columns gets one built from the data source's views.
            if (GridSetting.ColSettings.Count == 0)
                BuildDefaultSetting();
            // Links table settings to views by position, up to the shorter of the two lists.
            for (int i = 0; i < GridSetting.TableSettings.Count && i < _DataSource.ViewNodes.Count; i++)
                GridSetting.TableSettings[i].View = _DataSource.ViewNodes[i].ViewIntf;
            GridSetting.DesignState = false;
            // The row model is built here from the current data. The filter data source exists
            // only when the setting has filter rows.
            _GridDataSource = new GSPDBGridDataSource(_DataSource, GridSetting);
            _FilterDataSource = FilterRowCount > 0 ? new GSPDBGridFilterDataSource(this) : null;
            OnBeginBind();
            // Events stay off while the native grid and triggers are set up, so cell-attribute and
            // cursor callbacks are ignored until the flags below are set.
            _EventEnabled = false;
            BindGridSetting();
            _GridCols.Rebuild();
            _GridCols.RegisterColTrigger();
            RegisterRowTriggers();
            _Active = true;
            _Loaded = true;
            _EventEnabled = true;
            // Once the rows exist, the current row is placed on the data source's cursor.
            FocusCursor();
            NativeGrid.Invalidate();
            OnEndBind();
        }

        public void UnBind()
        {
            // Events go off first, so callbacks during teardown are ignored. The observer is
            // detached only if Bind attached it.
            _EventEnabled = false;
            if (_DataSourceAttached)
                _DataSource.DetachObserver(this);
            _DataSourceAttached = false;
            _GridCols.ClearCellTriggers();
            _GridRows.Clear();
            _GridDataSource = null;
            _FilterDataSource = null;
            GridSetting.DesignState = true;
            _Active = false;
            _Loaded = false;
            if (NativeGrid != null)
            {
                // The grid keeps its columns but shows no rows.
                NativeGrid.RowCount = 0;
                NativeGrid.Invalidate();
            }
        }

        public void ReBind()
        {
            if (!_Active)
                return;
            // A full rebind picks up new settings, columns and rows; an inactive grid stays
            // inactive.
            UnBind();
            Bind();
        }

        /// <summary>
        /// Without a settings file: one table setting per view, the fixed columns showing the row
        /// number, then a titled column per field of the first view.
        /// </summary>
        private void BuildDefaultSetting()
        {
            // Example: with two views, the first having 3 fields, and FixedCols 1, this builds two
            // table settings and 4 column settings. Column 0 shows =@RowNo in both table settings.
            // Columns 1..3 are titled with each field's DisplayName (FieldName when blank) and
            // edit that field in both table settings, all from the first view's schema.
            ViewNodeCollection views = _DataSource.ViewNodes;
            // Nothing is built when the source has no views, so the setting keeps no columns.
            if (views.Count == 0)
                return;
            for (int i = 0; i < views.Count; i++)
                GridSetting.TableSettings.Add(new GSPDBTableSetting(GridSetting.TableSettings) { RefTableName = views[i].ViewIntf.Table.TableSchema.Name });
            IGSPTableSchema schema = views[0].ViewIntf.Table.TableSchema;
            GridSetting.TitleRows.SetCount(1);
            GridSetting.ColSettings.SetCount(schema.FieldSchemas.Count + GridSetting.FixedCols);
            for (int t = 0; t < GridSetting.TableSettings.Count; t++)
                for (int col = 0; col < GridSetting.FixedCols; col++)
                    GridSetting.TableSettings[t].FieldSettings[col].DisplayExpr = "=@RowNo";
            for (int i = 0; i < schema.FieldSchemas.Count; i++)
            {
                int col = i + GridSetting.FixedCols;
                IGSPFieldSchema field = schema.FieldSchemas[i];
                GridSetting.TitleRows[0][col].Caption = string.IsNullOrEmpty(field.DisplayName) ? field.FieldName : field.DisplayName;
                for (int t = 0; t < GridSetting.TableSettings.Count; t++)
                    GridSetting.TableSettings[t].FieldSettings[col].EditFieldName = field.FieldName;
            }
        }

        private void BindGridSetting()
        {
            _VisibleCols.Clear();
            // Only visible settings become grid columns, in setting order.
            for (int i = 0; i < GridSetting.ColSettings.Count; i++)
                if (GridSetting.ColSettings[i].Visible)
                    _VisibleCols.Add(i);
            int fixedCols = 0;
            // Fixed columns are counted among the visible settings only, so a hidden fixed setting
            // adds nothing.
            foreach (int index in _VisibleCols)
                if (GridSetting.ColSettings[index].IsFixedCol)
                    fixedCols++;
            NativeGrid.ColCount = _VisibleCols.Count;
            // Title and filter rows come first and are the fixed rows; then there is one grid row
            // per row node.
            NativeGrid.RowCount = DataRowOffset0 + _GridDataSource.RowNodes.Count;
            NativeGrid.FixedRows = DataRowOffset0;
            NativeGrid.FixedEditRows = 0;
            NativeGrid.FixedCols = fixedCols;
            // Editable fixed columns are capped at the number of fixed columns actually shown.
            NativeGrid.FixedEditCols = Math.Min(GridSetting.FixedEditCols, fixedCols);
            NativeGrid.IsTree = GridSetting.ShowAsTree;
            // Editing is switched on or off from the setting. Multi-selection only adds its flags,
            // and leaves existing ones when the setting is off.
            NativeGrid.Options = GridSetting.Editing ? NativeGrid.Options | TGridOptions.goEditing : NativeGrid.Options & ~TGridOptions.goEditing;
            if (GridSetting.MultiSelection)
                NativeGrid.Options |= TGridOptions.goMultiSelection | TGridOptions.goRangeSelect;
            // Colors are converted to OLE colors for the native grid.
            NativeGrid.GridLineColor = ColorTranslator.ToOle(GridSetting.GridLineColor);
            NativeGrid.Color = ColorTranslator.ToOle(GridSetting.GridColor);
            // Each grid column takes its width from the column setting it shows.
            for (int i = 0; i < _VisibleCols.Count; i++)
                NativeGrid.SetColWidths(i, GridSetting.ColSettings[_VisibleCols[i]].DisplayWidth);
            for (int i = 0; i < TitleRowCount; i++)
                NativeGrid.SetRowHeights(i, GridSetting.TitleRows[i].RowHeight);
        }

        private int DataRowOffset0
        {
            get { return TitleRowCount + FilterRowCount; }
        }

        private void RebuildRows()
        {
            if (!_Active)
                return;
            // Rebuilds only the rows, after a filter or record change; the columns and setting
            // stay as bound.
            _GridDataSource.Build();
            NativeGrid.RowCount = DataRowOffset + _GridDataSource.RowNodes.Count;
            RegisterRowTriggers();
            FocusCursor();
            NativeGrid.Invalidate();
        }

        /// <summary>The expression triggers that repaint the cells of every data row.</summary>
        private void RegisterRowTriggers()
        {
            // Every row node, header and total rows included, is registered at its grid row.
            List<int> rows = new List<int>();
            for (int i = 0; i < _GridDataSource.RowNodes.Count; i++)
                rows.Add(i + DataRowOffset);
            _GridRows.Rebuild(rows);
        }

        /// <summary>Puts the grid's current row on the data source's cursor.</summary>
        private void FocusCursor()
        {
            // Only record rows can match, so if the cursor's record is filtered out the current
            // row stays. The column is kept, but moved past the fixed columns.
            int cursor = _DataSource.Cursor;
            for (int i = 0; i < _GridDataSource.RowNodes.Count; i++)
            {
                GSPDBGridRecordRowNode node = _GridDataSource.RowNodes[i] as GSPDBGridRecordRowNode;
                if (node != null && node.IndexInDataSource == cursor)
                {
                    if (NativeGrid.Row != i + DataRowOffset)
                        NativeGrid.SetColRow(Math.Max(NativeGrid.Col, NativeGrid.FixedCols), i + DataRowOffset);
                    return;
                }
            }
        }
        #endregion

        #region 公共方法
        public GSPDBGridRowNode GetRowNode(int ARow)
        {
            if (_GridDataSource == null)
                return null;
            // Grid row ARow maps to RowNodes[ARow - DataRowOffset]. Title and filter rows, rows
            // past the end, and any row of an unbound grid give null.
            int index = ARow - DataRowOffset;
            return index >= 0 && index < _GridDataSource.RowNodes.Count ? _GridDataSource.RowNodes[index] : null;
        }

        public GSPDBGridRowType GetNodeType(int ARow)
        {
            if (ARow < TitleRowCount)
                return GSPDBGridRowType.grtTitle;
            if (ARow < DataRowOffset)
                return GSPDBGridRowType.grtFilter;
            GSPDBGridRowNode node = GetRowNode(ARow);
            // Rows past the row model count as record rows.
            return node == null ? GSPDBGridRowType.grtRecord : node.NodeType;
        }

        /// <summary>The column setting index shown in grid column ACol, or -1.</summary>
        public int GetColSettingIndex(int ACol)
        {
            // Example: settings 0..4 with setting 2 hidden give _VisibleCols [0, 1, 3, 4], so grid
            // column 2 shows setting 3 and GetColIndex(2) is -1.
            return ACol >= 0 && ACol < _VisibleCols.Count ? _VisibleCols[ACol] : -1;
        }

        /// <summary>The grid column that shows column setting AIndex, or -1 when it is hidden.</summary>
        public int GetColIndex(int AIndex)
        {
            return _VisibleCols.IndexOf(AIndex);
        }

        public GSPDBColSetting GetColSetting(int ACol)
        {
            int index = GetColSettingIndex(ACol);
            return index < 0 ? null : GridSetting.ColSettings[index];
        }

        public void InvalidateCell(int ACol, int ARow)
        {
            if (NativeGrid != null)
                NativeGrid.InvalidateCell(ACol, ARow);
        }

        public IGSPView GetCurView()
        {
            GSPDBGridRowNode node = GetRowNode(Row);
            if (node != null)
                return node.ViewNode.ViewIntf;
            // Off the row model the first view is used, or null when the source has no views.
            return _DataSource.ViewNodes.Count > 0 ? _DataSource.ViewNodes[0].ViewIntf : null;
        }

        public int GetNextSiblingRow(int ARow)
        {
            GSPDBGridRowNode node = GetRowNode(ARow);
            if (node == null)
                return -1;
            // Scans down through model rows: a shallower row ends the search with -1, and the
            // first row at the same level is the sibling. With levels 1, 2, 2, 1 starting at row
            // r, row r gets r+3.
            for (int r = ARow + 1; GetRowNode(r) != null; r++)
            {
                int level = GetRowNode(r).DisplayLevel;
                if (level < node.DisplayLevel)
                    return -1;
                if (level == node.DisplayLevel)
                    return r;
            }
            return -1;
        }

        public int GetPrevSiblingRow(int ARow)
        {
            GSPDBGridRowNode node = GetRowNode(ARow);
            if (node == null)
                return -1;
            // The same scan as GetNextSiblingRow, going upward.
            for (int r = ARow - 1; GetRowNode(r) != null; r--)
            {
                int level = GetRowNode(r).DisplayLevel;
                if (level < node.DisplayLevel)
                    return -1;
                if (level == node.DisplayLevel)
                    return r;
            }
            return -1;
        }

        /// <summary>The rows of the selections, or the current row when nothing is selected.</summary>
        public IList<int> GetSelectedRows(bool AIncludeFixed)
        {
            List<int> rows = new List<int>();
            int from = AIncludeFixed ? 0 : DataRowOffset;
            for (int i = 0; i < NativeGrid.Selections.Count; i++)
            {
                TGridRect rect = NativeGrid.Selections[i].Selection;
                // Each selection is clipped to rows from 'from' up to the last row, merged without
                // duplicates, and the result is sorted.
                for (int r = Math.Max(rect.Top, from); r <= rect.Bottom && r < RowCount; r++)
                    if (!rows.Contains(r))
                        rows.Add(r);
            }
            // With no selected rows the current row is returned, unless it lies before 'from'.
            if (rows.Count == 0 && Row >= from)
                rows.Add(Row);
            rows.Sort();
            return rows;
        }

        public void ExpandAll(int ALevel)
        {
            // Covers the first data row to the last grid row; starting at the first data row makes
            // levels count from 0.
            SetExpanded(DataRowOffset, RowCount - 1, ALevel, true);
        }

        public void CollapseAll(int ALevel)
        {
            SetExpanded(DataRowOffset, RowCount - 1, ALevel, false);
        }

        public void ExpandCurRow(int ALevel)
        {
            // The current row and the rows nested under it.
            SetExpanded(Row, LastDescendantRow(Row), ALevel, true);
        }

        public void CollapseCurRow(int ALevel)
        {
            SetExpanded(Row, LastDescendantRow(Row), ALevel, false);
        }

        /// <summary>
        /// Expands (collapses) the rows of a range whose level is below ALevel levels under the
        /// range's first row; ALevel 0 or less means every level.
        /// </summary>
        private void SetExpanded(int AFromRow, int AToRow, int ALevel, bool AExpand)
        {
            GSPDBGridRowNode first = GetRowNode(AFromRow);
            if (first == null)
                return;
            // Levels count from 0 at the first data row, and otherwise from the range's first row.
            // Example: a range starting at a level-1 row with ALevel 2 expands rows at levels 1
            // and 2, but not 3.
            int baseLevel = AFromRow == DataRowOffset ? 0 : first.DisplayLevel;
            // Walked bottom-up; rows outside the row model are skipped.
            for (int r = AToRow; r >= AFromRow; r--)
            {
                GSPDBGridRowNode node = GetRowNode(r);
                if (node != null && (ALevel <= 0 || node.DisplayLevel - baseLevel < ALevel))
                    NativeGrid.Expand(r, AExpand);
            }
        }

        private int LastDescendantRow(int ARow)
        {
            GSPDBGridRowNode node = GetRowNode(ARow);
            int r = ARow;
            // Extends while the next row is deeper than ARow; a row outside the model returns
            // itself.
            while (node != null && GetRowNode(r + 1) != null && GetRowNode(r + 1).DisplayLevel > node.DisplayLevel)
                r++;
            return r;
        }

        /// <summary>Shows only the records that meet the filter row's conditions, AFilter in column ACol.</summary>
        public void DoFilterChanged(int ACol, string AFilter)
        {
            // Needs the filter data source, which exists only when the setting has filter rows.
            // The built condition replaces the previous one and the rows are rebuilt.
            _GridDataSource.Filter = _FilterDataSource.BuildCondition(ACol, AFilter);
            RebuildRows();
        }
        #endregion

        #region IGSPDataSourceObserver, IGSPGridObserver 成员
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        public void OnAfterRecordChange(IGSPRecord record)
        {
        }

        public void OnAfterCursorChange(int cursor)
        {
            // Cursor changes while binding or inactive are ignored; Bind places the cursor itself.
            if (_Active && _EventEnabled)
                FocusCursor();
        }

        public void OnBeginBindRecords()
        {
        }

        public void OnEndBindRecords()
        {
            // Rebuilds the rows after the source rebinds its records; ignored while inactive.
            RebuildRows();
        }
        #endregion

        #region IGrandFilterGridCallBack 成员
        void IGrandFilterGridCallBack.PartBeforeDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string AItems, ref string ASelItem) { DoBeforeDropDownListSelected(ACol, ARow, AItems, ref ASelItem); }
        void IGrandFilterGridCallBack.PartBeforeMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove) { DoBeforeMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason, ref ACanMove); }
        void IGrandFilterGridCallBack.PartColMoved(TGridPart AGridPart, int AFromIndex, int AToIndex) { DoColMoved(AFromIndex, AToIndex); }
        /// <summary>
        /// Width changes are not reported while _ColWidthChanging is set.
        /// </summary>
        void IGrandFilterGridCallBack.PartColWidthsChanged(TGridPart AGridPart, int ACol) { if (!_ColWidthChanging) DoColWidthsChanged(AGridPart, ACol); }
        void IGrandFilterGridCallBack.PartClick(TGridPart AGridPart) { DoClick(); }
        void IGrandFilterGridCallBack.PartDblClick(TGridPart AGridPart) { DoDoubleClick(); }
        void IGrandFilterGridCallBack.PartDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string ASelItem) { DoDropDownListSelected(ACol, ARow, ASelItem); }
        void IGrandFilterGridCallBack.PartEditButtonClick(TGridPart AGridPart, int ACol, int ARow) { DoEditButtonClick(ACol, ARow); }
        void IGrandFilterGridCallBack.PartExit(TGridPart AGridPart) { DoExit(); }
        void IGrandFilterGridCallBack.PartFillChanged(TGridPart AGridPart, TGridRect ASrcRect, TGridRect ADesRect) { DoFillChanged(ASrcRect, ADesRect); }
        void IGrandFilterGridCallBack.PartGetDropDownList(TGridPart AGridPart, int ACol, int ARow, IStringList AItems, ref uint ADropDownRows) { DoGetDropDownList(ACol, ARow, AItems, ref ADropDownRows); }
        void IGrandFilterGridCallBack.PartGetTreeViewList(TGridPart AGridPart, int ACol, int ARow, ITreeNodes AItems) { DoGetTreeViewList(ACol, ARow, AItems); }
        /// <summary>
        /// Edit text is asked for only once the grid is loaded and active.
        /// </summary>
        void IGrandFilterGridCallBack.PartGetEditText(TGridPart AGridPart, int ACol, int ARow, ref string AValue) { if (_Loaded && _Active) DoGetEditText(ACol, ARow, ref AValue); }
        void IGrandFilterGridCallBack.PartKeyDown(TGridPart AGridPart, ref short Key, TShiftStates Shift) { DoKeyDown(ref Key, Shift); }
        void IGrandFilterGridCallBack.PartKeyPress(TGridPart AGridPart, ref char Key) { DoKeyPress(ref Key); }
        void IGrandFilterGridCallBack.PartKeyUp(TGridPart AGridPart, ref short Key, TShiftStates Shift) { DoKeyUp(ref Key, Shift); }
        void IGrandFilterGridCallBack.PartMouseDown(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
        {
            int lvCol = -1, lvRow = -1;
            // The mouse position is converted to a cell before the handler runs; the cell starts
            // at -1, -1.
            NativeGrid.MouseToCell(X, Y, ref lvCol, ref lvRow);
            DoMouseDown(Button, Shift, X, Y, lvCol, lvRow);
        }
        void IGrandFilterGridCallBack.PartMouseUp(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
        {
            int lvCol = -1, lvRow = -1;
            NativeGrid.MouseToCell(X, Y, ref lvCol, ref lvRow);
            DoMouseUp(Button, Shift, X, Y, lvCol, lvRow);
        }
        void IGrandFilterGridCallBack.PartMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
        {
            DoMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason);
            // After the base handling, landing on a record row moves the data source's cursor to
            // its record. Header, total and fixed rows leave the cursor alone, and an unchanged
            // cursor is not reassigned.
            GSPDBGridRecordRowNode node = GetRowNode(ANewCurrent.Y) as GSPDBGridRecordRowNode;
            if (_Active && _EventEnabled && node != null && _DataSource.Cursor != node.IndexInDataSource)
                _DataSource.Cursor = node.IndexInDataSource;
        }
        void IGrandFilterGridCallBack.PartQueryCellAttr(TGridPart AGridPart, int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) { DoQueryCellAttr(ACol, ARow, ACellAttrs, ACellAttribute); }
        void IGrandFilterGridCallBack.PartQueryCellValue(TGridPart AGridPart, int ACol, int ARow, ref string AValue) { DoQueryCellValue(ACol, ARow, ref AValue); }
        void IGrandFilterGridCallBack.PartQueryColWidthsChanged(TGridPart AGridPart, int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange) { DoQueryColWidthsChanged(ACol, AOldWidth, ANewWidth, ref ACanChange); }
        void IGrandFilterGridCallBack.PartQueryEditHide(TGridPart AGridPart, int ACol, int ARow, string AEditText, ref bool ACanHide, bool AShowErrDialog)
        {
            // Guards against reentry: a nested call returns without running and leaves ACanHide as
            // passed. The finally block clears the flag even when the handler throws.
            if (_InQueryEditHide)
                return;
            _InQueryEditHide = true;
            try
            {
                DoQueryEditHide(ACol, ARow, AEditText, ref ACanHide, AShowErrDialog);
            }
            finally
            {
                _InQueryEditHide = false;
            }
        }
        void IGrandFilterGridCallBack.PartQueryEditorMode(TGridPart AGridPart, int ACol, int ARow, ref bool ACanShow, short AChar) { DoQueryEditorMode(ACol, ARow, ref ACanShow); }
        void IGrandFilterGridCallBack.PartQueryEditStyle(TGridPart AGridPart, int ACol, int ARow, ref TEditStyle AEditStyle) { DoQueryEditStyle(ACol, ARow, ref AEditStyle); }
        void IGrandFilterGridCallBack.PartQueryHasBrother(TGridPart AGridPart, int ARow, ref bool AHasBrother, out bool AHandled) { DoQueryHasBrother(ARow, ref AHasBrother, out AHandled); }
        void IGrandFilterGridCallBack.PartQueryReadonly(TGridPart AGridPart, int ACol, int ARow, ref bool AReadonly) { DoQueryReadonly(ACol, ARow, ref AReadonly); }
        void IGrandFilterGridCallBack.PartQueryRowLevel(TGridPart AGridPart, int ARow, ref byte ALevel) { DoQueryRowLevel(ARow, ref ALevel); }
        void IGrandFilterGridCallBack.PartQueryRowParent(TGridPart AGridPart, int ARow, ref int AParentRow, ref bool AHandled) { DoQueryRowParent(ARow, ref AParentRow, ref AHandled); }
        void IGrandFilterGridCallBack.PartResize(TGridPart AGridPart) { DoResize(); }
        void IGrandFilterGridCallBack.PartRowHeightsChanged(TGridPart AGridPart, int ARow) { DoRowHeightsChanged(ARow); }
        void IGrandFilterGridCallBack.PartTopLeftChanged(TGridPart AGridPart) { DoTopLeftChanged(); }
        void IGrandFilterGridCallBack.PartUpdateRowExpanded(TGridPart AGridPart, int ARow, bool AExpanded) { DoUpdateRowExpanded(ARow, AExpanded); }
        void IGrandFilterGridCallBack.GridDoVertBarChanged(bool AShow, ref bool AHandled) { DoVertBarChanged(AShow, ref AHandled); }
        /// <summary>
        /// Empty: header cells are left to the native grid.
        /// </summary>
        void IGrandFilterGridCallBack.HeaderGridDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState, ref bool AHandled) { }
        #endregion
    }
}
