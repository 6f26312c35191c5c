/*
 * Models the per-column cells of a table setting. These are a data cell list kept as long as the
 * grid's columns, and header or total rows whose cells hold quoted text or expressions. Each
 * setting reaches its grid through its owner chain, from owner to table setting to grid setting.
 * It finds its own position by searching the owner list and uses that position to read the
 * matching column setting. Compile builds expression parsers and ClearCompileInfo disposes them,
 * while stream methods walk each list in order.
 */
using System.IO;
using Braletor.BRITETIX.Core;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// A data cell setting of a GSPDBGrid table setting: one per column.
    /// </summary>
    public class GSPDBFieldSetting : GSPDBCustomFieldSetting
    {
        /// <summary>
        /// The owner is fixed here; every table, schema and grid lookup below goes through it.
        /// </summary>
        public GSPDBFieldSetting(GSPDBFieldSettings owner)
        {
            Owner = owner;
        }

        public GSPDBFieldSettings Owner { get; private set; }

        public GSPDBTableSetting TableSetting
        {
            get { return Owner.TableSetting; }
        }

        public GSPDBGridSetting GridSetting
        {
            get { return TableSetting.GridSetting; }
        }

        /// <summary>
        /// Looks up the column setting at this setting's position, so the data cell list must stay
        /// parallel to ColSettings.
        /// </summary>
        public bool IsFixedCol
        {
            get { return GridSetting.ColSettings[Index].IsFixedCol; }
        }

        public bool IsDefaultCellIdentity
        {
            get { return string.IsNullOrEmpty(CellIdentity); }
        }

        public override GSPDBCustomGridSetting CustomGridSetting
        {
            get { return GridSetting; }
        }

        /// <summary>
        /// The position is searched on each call rather than stored, so it follows insertions and
        /// removals in the owner list.
        /// </summary>
        public override int Index
        {
            get { return Owner.IndexOf(this); }
        }

        /// <summary>
        /// Design mode follows the grid setting's DesignState, not the WinForms designer.
        /// </summary>
        protected override bool DesignMode
        {
            get { return GridSetting.DesignState; }
        }

        protected override int TableIndex
        {
            get { return TableSetting.Index; }
        }

        protected override string RefFullName
        {
            get { return TableSetting.RefFullName; }
        }

        /// <summary>
        /// Invalidate only queues a repaint of the owner grid, unlike RefreshRule, which repaints
        /// at once. Owners that are not controls are ignored.
        /// </summary>
        protected override void OnRefreshValue(object sender, RefreshValueEventArgs e)
        {
            System.Windows.Forms.Control grid = GridSetting.Owner as System.Windows.Forms.Control;
            if (grid != null)
                grid.Invalidate();
        }

        public override IGSPTable Table
        {
            get { return TableSetting.Table; }
        }

        public override IGSPTableSchema TableSchema
        {
            get { return TableSetting.TableSchema; }
        }
    }

    /// <summary>
    /// The data cell settings of a table setting, parallel to the grid's column settings.
    /// </summary>
    public class GSPDBFieldSettings : GSPDBCustomFieldSettings<GSPDBFieldSetting>
    {
        public GSPDBFieldSettings(GSPDBTableSetting tableSetting)
        {
            TableSetting = tableSetting;
        }

        public GSPDBTableSetting TableSetting { get; private set; }

        /// <summary>
        /// Grows by appending new settings and shrinks from the end, so existing settings keep
        /// their positions. For example, SetCount(3) on five items removes the items at 4 and then
        /// 3.
        /// </summary>
        public void SetCount(int count)
        {
            while (Count < count)
                Add(new GSPDBFieldSetting(this));
            while (Count > count)
                RemoveAt(Count - 1);
        }

        public void Compile()
        {
            for (int i = 0; i < Count; i++)
                this[i].Compile();
        }

        public void ClearCompileInfo()
        {
            for (int i = 0; i < Count; i++)
                this[i].ClearCompileInfo();
        }

        /// <summary>The count is not stored: the table setting sizes the list to the columns first.</summary>
        public void LoadFromStream(Stream stream)
        {
            // Reads exactly Count entries, so the list must already have the length it had when
            // saved, or every later read in the stream is shifted.
            for (int i = 0; i < Count; i++)
                this[i].LoadFromStream(stream);
        }

        public void SaveToStream(Stream stream)
        {
            for (int i = 0; i < Count; i++)
                this[i].SaveToStream(stream);
        }
    }

    /// <summary>
    /// A cell of a header or total row: a quoted text or an expression over the rows it belongs to.
    /// </summary>
    public class GSPDBExpandRowFieldSetting
    {
        protected IGSPDBExpandRowFieldSettings _owner;

        public GSPDBExpandRowFieldSetting(IGSPDBExpandRowFieldSettings owner)
        {
            _owner = owner;
            // An empty Value counts as a simple string, so a new cell is never parsed.
            Value = string.Empty;
            CellFormat = new GSPDBCellFormat();
        }

        public IGSPDBExpandRowFieldSettings Owner
        {
            get { return _owner; }
        }

        public string Value { get; set; }

        public int MergeID { get; set; }

        public GSPDBCellFormat CellFormat { get; set; }

        public GSPDBGridSettingExpandRowParser Parser { get; private set; }

        public int Index
        {
            get { return _owner.IndexOf(this); }
        }

        public bool IsFixedCol
        {
            get { return _owner.TableSetting.GridSetting.ColSettings[Index].IsFixedCol; }
        }

        /// <summary>Empty, or one quoted text with no quote inside: shown as it is, never parsed.</summary>
        public bool IsSimpleStr
        {
            get
            {
                // The test works on trimmed text. For example, "''" has length 2, the search count
                // is 0 and finds no quote, so it is simple. "'a'b'" finds a quote at 2, so it is
                // parsed. "Sum(x)" does not start with a quote, so it is parsed.
                string v = Value == null ? string.Empty : Value.Trim();
                if (v.Length == 0)
                    return true;
                return v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'' && v.IndexOf('\'', 1, v.Length - 2) < 0;
            }
        }

        public System.Collections.Generic.IList<string> VarCodes
        {
            // Before compiling, or for simple text, this returns a new empty list each time, so
            // additions to it are lost.
            get { return Parser == null ? new System.Collections.Generic.List<string>() : Parser.VarCodes; }
        }

        public int VarCount
        {
            get { return Parser == null ? 0 : Parser.VarCount; }
        }

        public void Compile()
        {
            // Clearing first disposes any previous parser, so compiling twice does not leave an
            // old one attached.
            ClearCompileInfo();
            if (!IsSimpleStr)
                Parser = new GSPDBGridSettingExpandRowParser(_owner.TableSetting.GridSetting, Value, _owner.TableSetting.Table);
        }

        public void ClearCompileInfo()
        {
            if (Parser != null)
                Parser.Dispose();
            Parser = null;
        }

        public void LoadFromStream(Stream stream)
        {
            // The order MergeID, Value, CellFormat must match SaveToStream.
            MergeID = StreamHelper.ReadIntFromStream(stream);
            Value = StreamHelper.ReadMemoFromStream(stream);
            CellFormat.LoadFromStream(stream);
        }

        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, MergeID);
            StreamHelper.WriteMemoToStream(stream, Value);
            CellFormat.SaveToStream(stream);
        }
    }

    /// <summary>
    /// One header or total row of a table setting: a cell per column and the row height.
    /// </summary>
    public abstract class GSPDBExpandRowFieldSettings<T> : CollectionBase<T>, IGSPDBExpandRowFieldSettings
        where T : GSPDBExpandRowFieldSetting
    {
        /// <summary>
        /// Creates one cell per column as they exist at construction. Visible starts true and
        /// RowHeight starts 0.
        /// </summary>
        protected GSPDBExpandRowFieldSettings(GSPDBTableSetting tableSetting)
        {
            TableSetting = tableSetting;
            Visible = true;
            for (int i = 0; i < tableSetting.GridSetting.ColSettings.Count; i++)
                Add(CreateNew());
        }

        protected abstract T CreateNew();

        public GSPDBTableSetting TableSetting { get; private set; }

        public int RowHeight { get; set; }

        public bool Visible { get; set; }

        public int IndexOf(GSPDBExpandRowFieldSetting item)
        {
            // Searches the underlying list, and returns -1 for a cell that does not belong to this
            // row.
            return List.IndexOf(item);
        }

        public void Compile()
        {
            for (int i = 0; i < Count; i++)
                this[i].Compile();
        }

        public void ClearCompileInfo()
        {
            for (int i = 0; i < Count; i++)
                this[i].ClearCompileInfo();
        }

        /// <summary>
        /// Returns the raw text of each cell, quotes included, in column order.
        /// </summary>
        public string[] ToValueArray()
        {
            string[] result = new string[Count];
            for (int i = 0; i < Count; i++)
                result[i] = this[i].Value;
            return result;
        }

        /// <summary>
        /// Unlike the data cell list, this row stores its own count. Existing cells are dropped and
        /// new uncompiled ones are created, so the loaded row may differ from the current column
        /// count. Compile must run again before the parsers exist.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            RowHeight = StreamHelper.ReadIntFromStream(stream);
            int count = StreamHelper.ReadIntFromStream(stream);
            Clear();
            for (int i = 0; i < count; i++)
            {
                T item = CreateNew();
                item.LoadFromStream(stream);
                Add(item);
            }
        }

        public void SaveToStream(Stream stream)
        {
            // Writes RowHeight, then Count, then the cells. Visible is not streamed, so a loaded
            // row keeps its current value.
            StreamHelper.WriteIntToStream(stream, RowHeight);
            StreamHelper.WriteIntToStream(stream, Count);
            for (int i = 0; i < Count; i++)
                this[i].SaveToStream(stream);
        }
    }
}
