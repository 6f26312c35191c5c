/*
 * Holds a record grid's layout as one flat, row-major list of cells plus parallel lists with one
 * entry per row or per column. The RowCount and ColCount setters keep all of these lists the same
 * length as the counts. Row and column lists are saved as comma-joined strings, and the loaders
 * fill only entries that already exist, so the counts must be set before the strings are loaded.
 * Compile and ClearCompileInfo pass down to the record settings, the cells and the extension
 * definitions. GSPDBRecordSettings holds one GSPDBRecordSetting per data source, each with a table
 * name and its rules, and writes them to a stream in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// The settings of a record grid: ColCount × RowCount cells (FieldSettings, row by row), the
    /// row heights and the column widths, styles and identities, and one record setting per data
    /// source of the grid.
    /// </summary>
    public class GSPDBRecordGridSetting : GSPDBCustomGridSetting
    {
        /// <summary>
        /// The cells are stored row-major: the cell at (col, row) is at index row * ColCount + col.
        /// </summary>
        internal GSPDBRecordFieldSettings _fieldSettings;
        private int _colCount;
        private int _rowCount;
        /// <summary>
        /// One entry per row. The six column lists below each hold one entry per column, and all of
        /// them are resized together.
        /// </summary>
        private List<int> _rowHeights = new List<int>();
        private List<int> _colWidths = new List<int>();
        /// <summary>
        /// _colWidths holds the widths in use, _originColWidths the designed widths that get saved,
        /// and _zoomColWidths a third copy. All three start at CDefColWidth.
        /// </summary>
        private List<int> _originColWidths = new List<int>();
        private List<int> _zoomColWidths = new List<int>();
        private List<int> _minColWidths = new List<int>();
        private List<BRITETIXCellSuitType> _colStyles = new List<BRITETIXCellSuitType>();
        private List<string> _colIdentitys = new List<string>();

        public const int CDefRowHeight = 20;
        public const int CDefColWidth = 80;

        public GSPDBRecordGridSetting()
        {
            _fieldSettings = new GSPDBRecordFieldSettings(this);
            RecordSettings = new GSPDBRecordSettings(this);
            Editing = true;
            VertLine = true;
            HorzLine = true;
            ColSizing = true;
            ColMoving = true;
            RangeSelect = true;
            AllowSelectRow = true;
            AllowSelectCol = true;
            AllowSelectAll = true;
            MultiSelection = true;
            AutoThemeAdapt = true;
            ShowFixedRow = true;
            Allow3DStyle = true;
            AllowCopyPaste = true;
            BorderStyle = true;
            UseBlendColor = true;
            GridLineWidth = 1;
            GridLineColor = Color.Silver;
            GridColor = SystemColors.Window;
            BoundLineColor = Color.Black;
            PersistentStyle = PersistentStyle.psFromFile;
            DesignState = true;
        }

        public GSPDBRecordFieldSettings FieldSettings
        {
            get { return _fieldSettings; }
        }

        public GSPDBRecordSettings RecordSettings { get; private set; }

        /// <summary>
        /// A cell that fails to compile is kept without its expressions instead of failing the grid.
        /// </summary>
        public bool IgnoreInvalidCell { get; set; }

        public bool AllowLabelSelection { get; set; }

        /// <summary>
        /// Rows are added or dropped at the end, with their cells.
        /// </summary>
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                // A negative count is treated as 0.
                if (value < 0)
                    value = 0;
                while (_rowCount < value)
                {
                    // A new row appends ColCount cells at the end. With 2 columns and 1 row,
                    // setting RowCount to 2 adds cells 2 and 3, which become row 1.
                    for (int c = 0; c < _colCount; c++)
                        _fieldSettings.Insert(-1);
                    _rowHeights.Add(CDefRowHeight);
                    _rowCount++;
                }
                while (_rowCount > value)
                {
                    // Dropping a row removes the last ColCount cells, which are exactly the cells
                    // of the last row.
                    for (int c = 0; c < _colCount; c++)
                        _fieldSettings.RemoveAt(_fieldSettings.Count - 1);
                    _rowHeights.RemoveAt(_rowHeights.Count - 1);
                    _rowCount--;
                }
            }
        }

        /// <summary>
        /// Columns are added or dropped at the right of every row.
        /// </summary>
        public int ColCount
        {
            get { return _colCount; }
            set
            {
                if (value < 0)
                    value = 0;
                while (_colCount < value)
                {
                    // Rows are handled from last to first so each insert happens before any
                    // earlier row is touched, and its index still uses the old column count. With
                    // 2×2 cells [a0,a1,b0,b1], index 4 comes first and then index 2, giving
                    // [a0,a1,y,b0,b1,x].
                    for (int r = _rowCount - 1; r >= 0; r--)
                        _fieldSettings.Insert(r * _colCount + _colCount, new GSPDBRecordFieldSetting(_fieldSettings));
                    _colWidths.Add(CDefColWidth);
                    _originColWidths.Add(CDefColWidth);
                    _zoomColWidths.Add(CDefColWidth);
                    _minColWidths.Add(0);
                    _colStyles.Add(BRITETIXCellSuitType.cstFixed);
                    _colIdentitys.Add(string.Empty);
                    // _colCount is raised only after every row has been handled, because the
                    // insert index depends on the old value.
                    _colCount++;
                }
                while (_colCount > value)
                {
                    for (int r = _rowCount - 1; r >= 0; r--)
                        _fieldSettings.RemoveAt(r * _colCount + _colCount - 1);
                    _colWidths.RemoveAt(_colCount - 1);
                    _originColWidths.RemoveAt(_colCount - 1);
                    _zoomColWidths.RemoveAt(_colCount - 1);
                    _minColWidths.RemoveAt(_colCount - 1);
                    _colStyles.RemoveAt(_colCount - 1);
                    _colIdentitys.RemoveAt(_colCount - 1);
                    _colCount--;
                }
            }
        }

        public GSPDBRecordFieldSetting Cells(int col, int row)
        {
            // col must be below ColCount: in a 3-column grid, (1, 2) is index 7, and a larger col
            // would land in a later row.
            return _fieldSettings[row * _colCount + col];
        }

        #region Rows and columns
        public int GetRowHeights(int row) { return _rowHeights[row]; }
        public void SetRowHeights(int row, int value) { _rowHeights[row] = value; }
        public int GetColWidths(int col) { return _colWidths[col]; }
        public void SetColWidths(int col, int value) { _colWidths[col] = value; }
        public int GetOriginColWidths(int col) { return _originColWidths[col]; }
        public void SetOriginColWidths(int col, int value) { _originColWidths[col] = value; }
        public void SetColZoomWidths(int col, int value) { _zoomColWidths[col] = value; }
        public int GetMinColWidths(int col) { return _minColWidths[col]; }
        public BRITETIXCellSuitType GetColStyles(int col) { return _colStyles[col]; }
        public void SetColStyles(int col, BRITETIXCellSuitType value) { _colStyles[col] = value; }
        public string GetColIdentitys(int col) { return _colIdentitys[col]; }

        /// <summary>
        /// Moves a column with its cells in every row.
        /// </summary>
        public void MoveCol(int fromIndex, int toIndex)
        {
            // Moves the cell within each row only. Both indexes are offset by the row's start.
            for (int r = 0; r < _rowCount; r++)
                _fieldSettings.Move(r * _colCount + fromIndex, r * _colCount + toIndex);
            MoveItem(_colWidths, fromIndex, toIndex);
            MoveItem(_originColWidths, fromIndex, toIndex);
            MoveItem(_zoomColWidths, fromIndex, toIndex);
            MoveItem(_minColWidths, fromIndex, toIndex);
            MoveItem(_colStyles, fromIndex, toIndex);
            MoveItem(_colIdentitys, fromIndex, toIndex);
        }

        /// <summary>
        /// Removes first and then inserts, so toIndex counts in the shortened list: [A,B,C] moving
        /// 0 to 2 gives [B,C,A].
        /// </summary>
        private static void MoveItem<T>(List<T> list, int fromIndex, int toIndex)
        {
            T item = list[fromIndex];
            list.RemoveAt(fromIndex);
            list.Insert(toIndex, item);
        }

        /// <summary>
        /// The columns whose cells set their width to fit the text (cstSuitColWidth).
        /// </summary>
        public int[] SuitColWidthCols()
        {
            return ColsOfStyle(BRITETIXCellSuitType.cstSuitColWidth);
        }

        /// <summary>
        /// The columns whose cells set the row height to fit the text (cstSuitRowHeight).
        /// </summary>
        public int[] SuitRowHeightCols()
        {
            return ColsOfStyle(BRITETIXCellSuitType.cstSuitRowHeight);
        }

        /// <summary>
        /// Returns column indexes in ascending order, or an empty array when no column has the
        /// style.
        /// </summary>
        private int[] ColsOfStyle(BRITETIXCellSuitType style)
        {
            List<int> cols = new List<int>();
            for (int c = 0; c < _colCount; c++)
            {
                if (_colStyles[c] == style)
                    cols.Add(c);
            }
            return cols.ToArray();
        }
        #endregion

        #region Delimited strings (the XML form of the row and column lists)
        public string RowHeightsToStr() { return string.Join(",", _rowHeights); }
        /// <summary>
        /// The saved widths are the origin ones, so widths changed at run time or by zoom are not
        /// written.
        /// </summary>
        public string ColWidthsToStr() { return string.Join(",", _originColWidths); }
        public string MinColWidthsToStr() { return string.Join(",", _minColWidths); }
        public string ColIdentitysToStr() { return string.Join(",", _colIdentitys); }

        public string ColStylesToStr()
        {
            return string.Join(",", _colStyles.ConvertAll(ConfigurationHelper.CellSuitTypeToStr));
        }

        public void LoadRowHeightsFromStr(string text) { LoadInts(text, _rowHeights); }
        public void LoadMinColWidthsFromStr(string text) { LoadInts(text, _minColWidths); }

        /// <summary>
        /// One saved string fills all three width lists, so the current, origin and zoom widths
        /// start out equal.
        /// </summary>
        public void LoadColWidthsFromStr(string text)
        {
            LoadInts(text, _colWidths);
            LoadInts(text, _originColWidths);
            LoadInts(text, _zoomColWidths);
        }

        public void LoadColStylesFromStr(string text)
        {
            string[] items = Split(text);
            // Items beyond the column count are ignored, and columns past the end of the text keep
            // their values.
            for (int i = 0; i < items.Length && i < _colStyles.Count; i++)
                _colStyles[i] = ConfigurationHelper.StrToCellSuitType(items[i]);
        }

        public void LoadColIdentitysFromStr(string text)
        {
            string[] items = Split(text);
            for (int i = 0; i < items.Length && i < _colIdentitys.Count; i++)
                _colIdentitys[i] = items[i];
        }

        /// <summary>
        /// Fills the list from the front; a shorter text keeps the remaining values.
        /// </summary>
        private static void LoadInts(string text, List<int> list)
        {
            string[] items = Split(text);
            for (int i = 0; i < items.Length && i < list.Count; i++)
            {
                int value;
                if (int.TryParse(items[i], out value))
                    list[i] = value;
            }
        }

        private static string[] Split(string text)
        {
            // A null or empty text gives no items, so the list stays as it is.
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split(',');
        }
        #endregion

        #region Overrides
        protected override void DoLoadFromFile(string fileName)
        {
            // Loading and saving use the record-grid reader and writer, not the .GSF ones.
            GSPDBRecordGridSettingXMLReader.Read(fileName, this);
        }

        protected override void DoLoadFromXML(IXMLDocument xmlDoc)
        {
            GSPDBRecordGridSettingXMLReader.Read(xmlDoc, this);
        }

        protected override void DoSaveToXML(IXMLDocument xmlDoc)
        {
            GSPDBRecordGridSettingXMLWriter.Write(xmlDoc, this);
        }

        public override void SaveToFile(string fileName)
        {
            // Files saved this way are never file-system encrypted.
            GSPDBRecordGridSettingXMLWriter.Write(fileName, this, false);
        }

        protected override string GetSaveDialogDefaultExt()
        {
            return "britetix";
        }

        protected override string GetSaveDialogFilter()
        {
            return "RecordGridSetting Files(*.britetix)|*.britetix";
        }

        /// <summary>
        /// The loaded widths are the designed (origin) ones.
        /// </summary>
        protected override void LoadGridSetting()
        {
            // After loading, the current widths become the designed widths.
            for (int c = 0; c < _colCount; c++)
                _originColWidths[c] = _colWidths[c];
        }

        protected override void Compile()
        {
            // Record settings are compiled before the cells.
            RecordSettings.Compile();
            _fieldSettings.Compile();
            ExtPropDefs.Compile();
        }

        protected override void ClearCompileInfo()
        {
            RecordSettings.ClearCompileInfo();
            _fieldSettings.ClearCompileInfo();
            ExtPropDefs.ClearCompileInfo();
        }

        public override void ClearData()
        {
            // Rows go to zero first, so clearing columns afterwards has no cells to remove and
            // only trims the column lists.
            RowCount = 0;
            ColCount = 0;
            RecordSettings.Clear();
        }

        /// <summary>
        /// The order written here is the exact order LoadFromStream reads back.
        /// </summary>
        public override void SaveToStream(Stream stream)
        {
            base.SaveToStream(stream);
            StreamHelper.WriteBoolToStream(stream, IgnoreInvalidCell);
            StreamHelper.WriteBoolToStream(stream, AllowLabelSelection);
            StreamHelper.WriteIntToStream(stream, _rowCount);
            StreamHelper.WriteIntToStream(stream, _colCount);
            foreach (string text in new string[] { RowHeightsToStr(), ColWidthsToStr(), MinColWidthsToStr(), ColStylesToStr(), ColIdentitysToStr() })
                StreamHelper.WriteStrToStream(stream, text);
            RecordSettings.SaveToStream(stream);
            _fieldSettings.SaveToStream(stream);
        }

        public override void LoadFromStream(Stream stream)
        {
            // ClearData gives empty lists, so the counts below rebuild default cells and row and
            // column entries.
            ClearData();
            base.LoadFromStream(stream);
            IgnoreInvalidCell = StreamHelper.ReadBoolFromStream(stream);
            AllowLabelSelection = StreamHelper.ReadBoolFromStream(stream);
            // Rows are set before columns: with ColCount at 0 no cells are added, and then
            // ColCount inserts one cell per row for each new column. The string loaders below need
            // these entries to exist.
            RowCount = StreamHelper.ReadIntFromStream(stream);
            ColCount = StreamHelper.ReadIntFromStream(stream);
            LoadRowHeightsFromStr(StreamHelper.ReadStrFromStream(stream));
            LoadColWidthsFromStr(StreamHelper.ReadStrFromStream(stream));
            LoadMinColWidthsFromStr(StreamHelper.ReadStrFromStream(stream));
            LoadColStylesFromStr(StreamHelper.ReadStrFromStream(stream));
            LoadColIdentitysFromStr(StreamHelper.ReadStrFromStream(stream));
            RecordSettings.LoadFromStream(stream);
            _fieldSettings.LoadFromStream(stream);
        }
        #endregion
    }

    /// <summary>
    /// The table a record grid's data source shows, with the grid rules that apply to its record.
    /// BRITETIXRecord is the data source's current record while the grid is bound.
    /// </summary>
    public class GSPDBRecordSetting
    {
        public GSPDBRecordSetting(GSPDBRecordSettings owner)
        {
            Owner = owner;
            RefDatabaseName = string.Empty;
            RefTableName = string.Empty;
            Rules = new GSPDBRecordGridRules();
        }

        public GSPDBRecordSettings Owner { get; private set; }

        public string RefDatabaseName { get; set; }

        public string RefTableName { get; set; }

        public string RefFullName
        {
            // "db" and "t" give "db.t". An empty or null database name gives just "t".
            get { return string.IsNullOrEmpty(RefDatabaseName) ? RefTableName : RefDatabaseName + "." + RefTableName; }
        }

        public GSPDBRecordGridRules Rules { get; private set; }

        public IGSPRecord BRITETIXRecord { get; set; }

        public void Compile()
        {
            // Without a bound record, the rules are compiled with a null schema and a null table.
            IGSPTable table = BRITETIXRecord == null ? null : BRITETIXRecord.Table;
            Rules.Compile(this, table == null ? null : table.TableSchema, table);
        }

        public void ClearCompileInfo()
        {
            Rules.ClearCompileInfo();
        }
    }

    public class GSPDBRecordSettings : List<GSPDBRecordSetting>
    {
        public GSPDBRecordSettings(GSPDBRecordGridSetting gridSetting)
        {
            GridSetting = gridSetting;
        }

        public GSPDBRecordGridSetting GridSetting { get; private set; }

        /// <summary>
        /// Adds a new record setting at index, or at the end for -1.
        /// </summary>
        public GSPDBRecordSetting Insert(int index)
        {
            // This overload creates the setting with this list as its owner, unlike List.Insert,
            // which takes an existing item.
            GSPDBRecordSetting setting = new GSPDBRecordSetting(this);
            if (index == -1)
                Add(setting);
            else
                Insert(index, setting);
            return setting;
        }

        public void Compile()
        {
            foreach (GSPDBRecordSetting setting in this)
                setting.Compile();
        }

        public void ClearCompileInfo()
        {
            foreach (GSPDBRecordSetting setting in this)
                setting.ClearCompileInfo();
        }

        public void SaveToStream(Stream stream)
        {
            // Each setting is written as its database name, then its table name, then its rules,
            // after the count.
            StreamHelper.WriteIntToStream(stream, Count);
            foreach (GSPDBRecordSetting setting in this)
            {
                StreamHelper.WriteStrToStream(stream, setting.RefDatabaseName);
                StreamHelper.WriteStrToStream(stream, setting.RefTableName);
                setting.Rules.SaveToStream(stream);
            }
        }

        public void LoadFromStream(Stream stream)
        {
            // Clear runs first so the loaded settings replace the existing ones. Insert(-1) then
            // appends them in stream order.
            Clear();
            int count = StreamHelper.ReadIntFromStream(stream);
            for (int i = 0; i < count; i++)
            {
                GSPDBRecordSetting setting = Insert(-1);
                setting.RefDatabaseName = StreamHelper.ReadStrFromStream(stream);
                setting.RefTableName = StreamHelper.ReadStrFromStream(stream);
                setting.Rules.LoadFromStream(stream);
            }
        }
    }
}
