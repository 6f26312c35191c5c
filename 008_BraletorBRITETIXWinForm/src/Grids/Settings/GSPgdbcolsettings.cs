/*
 * Keeps the per-column settings of a grid layout and keeps the other per-column structures of the
 * owning grid setting in step with them. GSPDBColSettings is the ordered list of GSPDBColSetting
 * items. Its Insert, Delete, Move and Clone apply the same position change to the field settings,
 * header rows and total rows of each table setting, and to the title and filter rows, so a column
 * sits at the same index in all of them. Each column writes itself to a stream in a fixed field
 * order, and Clone reuses that order to copy a column together with its cells. Compile groups
 * columns by their trimmed visibility expression so that columns with the same text share one
 * parser. RefreshVisibleState later builds a temporary parser in design state, or otherwise looks
 * up that shared parser; ClearCompileInfo and Dispose release those parsers.
 */
using System;
using System.Collections.Generic;

using System.Text;

using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.Common.IO;
using System.IO;


namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// Holds one column's width, visibility, fit type, identity and extension data. It stores no
    /// index of its own and asks Owner for its position, so Index, IsFixedCol and FullIdentity
    /// depend on the column being in Owner's list.
    /// </summary>
    public class GSPDBColSetting
    {
        /// <summary>
        /// Kept at zero or more by the DisplayWidth setter; LoadFromStream writes it directly
        /// without that clamp.
        /// </summary>
        private int _displayWidth;
        /// <summary>
        /// Raw stored visibility, saved and loaded as is. Displayable returns it directly, Visible
        /// also requires Enabled, and RefreshVisibleState overwrites it from the condition.
        /// </summary>
        private bool _visible;

        private string _visibleCondition = string.Empty;

        /// <summary>
        ///返回版式中列是否可显示,主要作用于XX打印编辑器的左边列表，显示可显示的列
        /// </summary>
        public bool Displayable
        {
            get { return _visible; }
        }
        public int DisplayWidth
        {
            get { return _displayWidth; }
            // Negative widths become 0, so -5 stores 0. Every set also resets CalcedWidth to the
            // stored width, which discards any earlier calculated value.
            set
            {
                if (value < 0)
                {
                    _displayWidth = 0;
                }
                else
                {
                    _displayWidth = value;
                }
                CalcedWidth = _displayWidth;
            }
        }

        public bool Enabled { get; set; }
        /// <summary>
        /// Set by DisplayWidth but serialized separately, so after LoadFromStream it can differ
        /// from DisplayWidth.
        /// </summary>
        public int CalcedWidth { get; set; }

        public int ZoomWidth { get; set; }
        public int OriginWidth { get; set; }
        public int OriginIndex { get; set; }


        public string VisibleCondition
        {
            get { return _visibleCondition; }
            set
            {
                // Changing the condition throws unless the grid setting is in design state.
                // LoadFromStream writes the field directly and so skips this check.
                if (!Owner.GridSetting.DesignState)
                {
                    throw new BRITETIXConfigurationException(Strings.SNeedRunState);
                }

                _visibleCondition = value;
            }
        }

        public bool Visible
        {
            // A column counts as visible only when both its stored flag and Enabled are true;
            // Enabled is not serialized.
            get { return _visible && Enabled; }
            set { _visible = value; }
        }

        public BRITETIXCellSuitType CellSuitType { get; set; }
        public int Index
        {
            // Recomputed from the owner's list on each read, so it changes after inserts, deletes
            // or moves before this column.
            get { return Owner.IndexOf(this); }
        }
        public bool IsFixedCol
        {
            // Fixed columns are the first FixedCols positions of the owner; with FixedCols 2, the
            // columns at 0 and 1 are fixed.
            get { return Index < Owner.GridSetting.FixedCols; }
        }

        public string Identity { get; set; }

        public string ExtData { get; set; }
        public BRITETIXExtPropDefs ExtPropDefs { get; private set; }



        public bool CloneFlag { get; set; }

        public bool CrossExtFlag { get; set; }

        public object Tag { get; set; }

        public GSPDBColSettings Owner { get; private set; }
        public string FullIdentity
        {
            get
            {
                // When Identity is empty and title rows exist, the captions of this column are
                // joined from top to bottom with "|". A caption equal, ignoring case, to the one
                // directly above it is skipped, so "Sales", "SALES", "Q1" gives "Sales|Q1".
                // Otherwise Identity is returned even if it is empty.
                if (string.IsNullOrEmpty(Identity) && Owner.GridSetting.TitleRows.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Owner.GridSetting.TitleRows[0][Index].Caption);
                    for (int i = 1; i < Owner.GridSetting.TitleRows.Count; i++)
                    {
                        GSPDBTitleRow titleRow = Owner.GridSetting.TitleRows[i];
                        if (string.Compare(titleRow[Index].Caption, Owner.GridSetting.TitleRows[i - 1][Index].Caption, true) != 0)
                        {
                            sb.Append("|");
                            sb.Append(titleRow[Index].Caption);
                        }
                    }

                    return sb.ToString();
                }
                else
                {
                    return Identity;
                }
            }
        }


        /// <summary>
        /// Maps an evaluation result to the stored flag: no result means visible, an invalid or
        /// null result means hidden, and anything else uses the result's boolean value.
        /// </summary>
        private void SetVisibleState(IGEPData resultData)
        {
            if (resultData == null)
            {
                _visible = true;
            }
            else if (resultData.IsInvalid || resultData.IsNull)
            {
                _visible = false;
            }
            else
            {
                _visible = resultData.AsBoolean;
            }
        }

        /// <summary>
        /// Re-evaluates the visibility condition for the given column position. When the condition
        /// is empty after TrimExpression, the stored flag is left unchanged.
        /// </summary>
        public void RefreshVisibleState(int col)
        {
            GSPDBGridSettingParser parser = null;

            string tempExpr = ConfigurationHelper.TrimExpression(_visibleCondition);
            if (!string.IsNullOrEmpty(tempExpr))
            {
                // In design state a temporary parser is built from the trimmed text, evaluated
                // with -1 for both indices, and disposed in finally even if evaluation throws.
                if (Owner.GridSetting.DesignState)
                {
                    parser = new GSPDBGridSettingParser(Owner.GridSetting, tempExpr, null);
                    try
                    {
                        // When the expression's data-source variables cannot be translated, the
                        // column is shown instead of evaluated.
                        if (!parser.DataSourceVarHandler.CanTransExpr)
                        {
                            _visible = true;
                        }
                        else
                        {
                            parser.Evaluate(-1, -1, null);
                            SetVisibleState(parser.Parser.Result);
                        }
                    }
                    finally
                    {
                        parser.Dispose();
                        parser = null;
                    }
                }
                else
                {
                    // Outside design state, the parser built by Compile for this column's
                    // expression group is reused.
                    parser = Owner.FindParser(this);

                    if (!parser.DataSourceVarHandler.CanTransExpr)
                    {
                        _visible = true;
                        return;
                    }
                    // Unlike the design path, this evaluation passes the column position.
                    parser.Evaluate(-1, col, null);
                    SetVisibleState(parser.Parser.Result);
                }
            }
        }

        /// <summary>
        /// A new column starts 80 wide in both display and calculated width, visible and enabled,
        /// with empty identity and extension data; its owner cannot be changed afterwards.
        /// </summary>
        public GSPDBColSetting(GSPDBColSettings owner)
        {
            Owner = owner;
            _displayWidth = 80;
            CalcedWidth = 80;
            _visible = true;
            Enabled = true;
            ExtPropDefs = new BRITETIXExtPropDefs();

            Identity = string.Empty;
            ExtData = string.Empty;
        }

        /// <summary>
        /// Reads fields in exactly the order SaveToStream writes them; both must change together,
        /// or saved layouts and Clone copies are misread. Enabled, CloneFlag, CrossExtFlag, Tag,
        /// and the zoom and origin values are not part of the stream.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            _displayWidth = StreamHelper.ReadIntFromStream(stream);
            _visible = StreamHelper.ReadBoolFromStream(stream);
            _visibleCondition = StreamHelper.ReadStrFromStream(stream);
            CellSuitType = (BRITETIXCellSuitType)StreamHelper.ReadIntFromStream(stream);
            Identity = StreamHelper.ReadStrFromStream(stream);
            CalcedWidth = StreamHelper.ReadIntFromStream(stream);
            ExtData = StreamHelper.ReadStrFromStream(stream);
            ExtPropDefs.LoadFromStream(stream);
        }

        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, _displayWidth);
            StreamHelper.WriteBoolToStream(stream, _visible);
            StreamHelper.WriteStrToStream(stream, _visibleCondition);
            StreamHelper.WriteIntToStream(stream, (int)CellSuitType);
            StreamHelper.WriteStrToStream(stream, Identity);
            StreamHelper.WriteIntToStream(stream, CalcedWidth);
            StreamHelper.WriteStrToStream(stream, ExtData);
            ExtPropDefs.SaveToStream(stream);
        }

        public void Compile()
        {

        }

        public void ClearCompileInfo()
        {

        }
    }

    /// <summary>
    /// The ordered column list of one grid setting, which also owns the visibility-condition
    /// parsers built by Compile.
    /// </summary>
    public class GSPDBColSettings : CollectionBase<GSPDBColSetting>, IDisposable
    {
        /// <summary>
        /// These two lists run in parallel: group i in the item list holds the columns whose
        /// condition parser i evaluates. Compile appends to both at once and ClearCompileInfo
        /// empties both; OnRefreshValue and FindParser rely on the positions matching.
        /// </summary>
        private List<GSPDBGridSettingParser> _visibleCondParsers;
        private List<List<GSPDBColSetting>> _visibleCondItems;
        public GSPDBGridSetting GridSetting { get; private set; }
        public GSPDBColSettings(GSPDBGridSetting gridSetting)
        {
            GridSetting = gridSetting;
            _visibleCondParsers = new List<GSPDBGridSettingParser>();
            _visibleCondItems = new List<List<GSPDBColSetting>>();
        }

        /// <summary>
        /// Finds the position of the parser that raised the event, takes the columns sharing its
        /// expression, and asks the grid setting to refresh only those columns.
        /// </summary>
        private void OnRefreshValue(object sender, RefreshValueEventArgs e)
        {
            int index;
            List<GSPDBColSetting> items;

            index = _visibleCondParsers.IndexOf(e.Parser);
            items = _visibleCondItems[index];
            GridSetting.RefreshCols(items);
        }

        /// <summary>
        /// Replaces all columns: it reads the count, clears this list, then creates, loads and
        /// appends each column. Appending uses the two-argument Insert with -1, not this class's
        /// one-argument Insert, which would also add cells to the other rows.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            int aCount;
            GSPDBColSetting item;
            aCount = StreamHelper.ReadIntFromStream(stream);
            this.Clear();
            for (int i = 0; i < aCount; i++)
            {
                item = new GSPDBColSetting(this);
                item.LoadFromStream(stream);
                Insert(-1, item);
            }
        }

        /// <summary>
        /// Writes the count followed by each column in order, which is the layout LoadFromStream
        /// reads.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, Count);
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        /// <summary>
        /// Counts columns whose Visible is true, so disabled columns are excluded.
        /// </summary>
        public int VisibleColCount
        {
            get
            {
                int result;
                result = 0;
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Visible)
                    {
                        result++;
                    }
                }

                return result;

            }
        }
        /// <summary>
        /// Returns the positions of columns whose fit type is cstSuitRowHeight, growing the array
        /// by one for each match. Matches at 1 and 4 give [1, 4]; no match gives an empty array.
        /// </summary>
        public int[] SuitRowHeightCols()
        {
            int[] result = new int[0];
            for (int i = 0; i < Count; i++)
            {
                if (this[i].CellSuitType == BRITETIXCellSuitType.cstSuitRowHeight)
                {
                    Array.Resize(ref result, result.Length + 1);
                    result[result.Length - 1] = i;
                }
            }
            return result;
        }
        /// <summary>
        /// 用文字查找  
        /// </summary>
        public GSPDBColSetting FindColSetting(string AIdentity)
        {
            for (int i = 0; i < Count; i++)
            {
                // Compares FullIdentity with the argument after ToLower on both and returns the
                // first match, or null; FullIdentity is rebuilt for each column compared.
                if (this[i].FullIdentity.ToLower().Equals(AIdentity.ToLower()))
                {
                    return this[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Counts columns whose position is below FixedCols. This equals the smaller of FixedCols
        /// and Count, or 0 when FixedCols is not positive; 5 columns with FixedCols 7 give 5.
        /// </summary>
        public int FixedColCount()
        {
            int result;

            result = 0;
            for (int i = 0; i < Count; i++)
            {
                if (this[i].IsFixedCol)
                {
                    result++;
                }
            }

            return result;
        }
        /// <summary>
        /// Same as SuitRowHeightCols, but for cstSuitColWidth.
        /// </summary>
        public int[] SuitColWidthCols()
        {
            int[] result = new int[0];
            for (int i = 0; i < Count; i++)
            {
                if (this[i].CellSuitType == BRITETIXCellSuitType.cstSuitColWidth)
                {
                    Array.Resize(ref result, result.Length + 1);
                    result[result.Length - 1] = i;
                }
            }
            return result;
        }
        /// <summary>
        /// Searches from the newest parser backwards for one whose original expression equals the
        /// text, ignoring case; returns -1 if none matches.
        /// </summary>
        public int Compile_FindParserIndex(string AExpr)
        {
            for (int i = _visibleCondParsers.Count - 1; i >= 0; i--)
            {
                if (_visibleCondParsers[i].OriginExpr.ToLower().Equals(AExpr.ToLower()))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Requires at least one visible non-fixed column, then compiles each column and groups
        /// columns by their trimmed visibility condition. Nothing already registered is cleared
        /// here; ClearCompileInfo does that.
        /// </summary>
        public void Compile()
        {
            int i, parserIndex;
            string temp;
            bool flag = false;


            //是否有列
            i = 0;
            while (i < Count)
            {
                // With FixedCols 2 and only columns 0 and 1 visible, no column qualifies, and the
                // exception is thrown before any parser is built.
                if (!this[i].IsFixedCol && this[i].Visible)
                {
                    flag = true; break;
                }
                i++;
            }

            if (!flag)
            {
                throw new GSPDBColSettingException(Strings.SNotExistVisibleCol);
            }


            i = 0;
            while (i < Count)
            {
                this[i].Compile();
                i++;
            }

            //列显示属性编译
            i = 0;
            while (i < Count)
            {
                temp = ConfigurationHelper.TrimExpression(this[i].VisibleCondition);
                if (!string.IsNullOrEmpty(temp))
                {

                    // A new expression gets a new parser and a one-item group at the same position
                    // in both lists; a repeated expression, matched ignoring case, only joins the
                    // existing group.
                    parserIndex = Compile_FindParserIndex(temp);
                    if (parserIndex == -1)
                    {
                        GSPDBGridSettingParser parser = new GSPDBGridSettingParser(GridSetting, temp, null);
                        _visibleCondParsers.Add(parser);
                        List<GSPDBColSetting> newItems = new List<GSPDBColSetting>();
                        newItems.Add(this[i]);
                        _visibleCondItems.Add(newItems);
                    }
                    else
                    {
                        List<GSPDBColSetting> items = _visibleCondItems[parserIndex];
                        items.Add(this[i]);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Clears compiled info for the grouped columns, empties the groups, disposes and drops
        /// every parser, then clears compiled info for every column in the list.
        /// </summary>
        public void ClearCompileInfo()
        {


            foreach (List<GSPDBColSetting> col in _visibleCondItems)
            {
                foreach (GSPDBColSetting c in col)
                {
                    c.ClearCompileInfo();
                }
            }
            this._visibleCondItems.Clear();

            foreach (GSPDBGridSettingParser parser in _visibleCondParsers)
            {
                if (parser != null)
                {
                    parser.Dispose();
                }
            }
            _visibleCondParsers.Clear();

            for (int i = 0; i < this.Count; i++)
            {
                this[i].ClearCompileInfo();
            }
        }

        /// <summary>
        /// 增加清除克隆标记的设置的函数
        /// </summary>
        public void ClearClonedColSetting()
        {
            // Walks backwards so that deleting a column does not shift positions still to be
            // visited; Delete also removes the matching cells and adjusts the fixed count.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].CloneFlag == true)
                {
                    this.Delete(i);
                }
            }
        }

        /// <summary>
        /// Inserts count new columns at insertIndex; a negative index appends them. Each new column
        /// gets a copy of the prototype column, plus its cell in every title row, filter row, and
        /// table field, header and total row, by serializing through one reused memory stream. Each
        /// new column keeps CloneFlag, because that flag is not in the stream, so
        /// ClearClonedColSetting can remove it later.
        /// </summary>
        public void Clone(GSPDBColSetting protoType, int insertIndex, int count)
        {
            int i, j, fromIndex, toIndex;
            GSPDBColSetting item;

            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                for (i = 0; i < count; i++)
                {
                    item = Insert(insertIndex);
                    item.CloneFlag = true;

                    // fromIndex is recomputed on every pass because inserting at or before the
                    // prototype shifts it. With the prototype at 3 and insertIndex 1, the first
                    // insert moves it to 4.
                    fromIndex = protoType.Index;
                    toIndex = item.Index;

                    // The stream is emptied and rewound for each copy so that a load reads only
                    // the bytes just saved.
                    stream.SetLength(0);
                    protoType.SaveToStream(stream);
                    stream.Position = 0;
                    item.LoadFromStream(stream);

                    for (j = 0; j < GridSetting.TitleRows.Count; j++)
                    {
                        stream.SetLength(0);
                        GridSetting.TitleRows[j][fromIndex].SaveToStream(stream);
                        stream.Position = 0;
                        GridSetting.TitleRows[j][toIndex].LoadFromStream(stream);
                    }
                    for (j = 0; j < GridSetting.FilterRows.Count; j++)
                    {
                        stream.SetLength(0);
                        GridSetting.FilterRows[j][fromIndex].SaveToStream(stream);
                        stream.Position = 0;
                        GridSetting.FilterRows[j][toIndex].LoadFromStream(stream);
                    }

                    for (j = 0; j < GridSetting.TableSettings.Count; j++)
                    {
                        stream.SetLength(0);
                        GridSetting.TableSettings[j].FieldSettings[fromIndex].SaveToStream(stream);
                        stream.Position = 0;
                        GridSetting.TableSettings[j].FieldSettings[toIndex].LoadFromStream(stream);

                        for (int k = 0; k < GridSetting.TableSettings[j].HeaderRowCount; k++)
                        {
                            stream.SetLength(0);
                            GridSetting.TableSettings[j].HeaderRows[k][fromIndex].SaveToStream(stream);
                            stream.Position = 0;
                            GridSetting.TableSettings[j].HeaderRows[k][toIndex].LoadFromStream(stream);
                        }

                        for (int k = 0; k < GridSetting.TableSettings[j].TotalRowCount; k++)
                        {

                            stream.SetLength(0);
                            GridSetting.TableSettings[j].TotalRows[k][fromIndex].SaveToStream(stream);
                            stream.Position = 0;
                            GridSetting.TableSettings[j].TotalRows[k][toIndex].LoadFromStream(stream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the column, then the cell at the same position in every table's field settings,
        /// header rows and total rows and in each title and filter row, keeping them aligned.
        /// FixedCols is not adjusted, so moving a column across the fixed boundary changes which
        /// columns are fixed.
        /// </summary>
        public override void Move(int fromIndex, int toIndex)
        {
            base.Move(fromIndex, toIndex);

            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                GridSetting.TableSettings[i].FieldSettings.Move(fromIndex, toIndex);
            }

            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                for (int j = 0; j < GridSetting.TableSettings[i].HeaderRowCount; j++)
                {
                    GridSetting.TableSettings[i].HeaderRows[j].Move(fromIndex, toIndex);
                }
            }
            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                for (int j = 0; j < GridSetting.TableSettings[i].TotalRowCount; j++)
                {
                    GridSetting.TableSettings[i].TotalRows[j].Move(fromIndex, toIndex);
                }
            }

            for (int i = 0; i < GridSetting.TitleRows.Count; i++)
            {
                GridSetting.TitleRows[i].Cells.Move(fromIndex, toIndex);
            }

            for (int i = 0; i < GridSetting.FilterRows.Count; i++)
            {
                GridSetting.FilterRows[i].Cells.Move(fromIndex, toIndex);
            }
        }

        public override void Delete(int index)
        {
            bool wholeFixedCol;

            // The fixed state must be read before removal because IsFixedCol depends on the
            // column's current position.
            wholeFixedCol = this[index].IsFixedCol;
            RemoveAt(index);

            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                GridSetting.TableSettings[i].FieldSettings.RemoveAt(index);
            }
            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                for (int j = 0; j < GridSetting.TableSettings[i].HeaderRowCount; j++)
                {
                    GridSetting.TableSettings[i].HeaderRows[j].RemoveAt(index);
                }
            }
            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                for (int j = 0; j < GridSetting.TableSettings[i].TotalRowCount; j++)
                {
                    GridSetting.TableSettings[i].TotalRows[j].RemoveAt(index);
                }
            }


            for (int i = 0; i < GridSetting.TitleRows.Count; i++)
            {
                GridSetting.TitleRows[i].Cells.RemoveAt(index);
            }

            for (int i = 0; i < GridSetting.FilterRows.Count; i++)
            {
                GridSetting.FilterRows[i].Cells.RemoveAt(index);
            }

            // After the cell at that position is removed from every parallel row, FixedCols drops
            // by one if a fixed column was removed; FixedCols 3 with column 1 deleted leaves 2.
            if (wholeFixedCol)
            {
                GridSetting.FixedCols--;
            }
        }

        /// <summary>
        /// Creates a column and inserts it, appending when index is negative, then inserts a fresh
        /// default cell at the same position in every table's field settings, header rows and total
        /// rows and in each title and filter row.
        /// </summary>
        public GSPDBColSetting Insert(int index)
        {
            GSPDBColSetting result = new GSPDBColSetting(this);

            if (index >= 0)
            {
                InnerList.Insert(index, result);
            }
            else
            {
                // In the append case index is rewritten to the old count, so the parallel cells
                // are appended too.
                index = InnerList.Count;
                InnerList.Add(result);
            }

            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                GSPDBTableSetting tableSetting = GridSetting.TableSettings[i];

                GSPDBFieldSettings fieldSettings = tableSetting.FieldSettings;
                fieldSettings.Insert(index, new GSPDBFieldSetting(fieldSettings));
                for (int k = 0; k < tableSetting.HeaderRowCount; k++)
                {
                    GSPDBHeaderRowFieldSettings headers = tableSetting.HeaderRows[k];
                    headers.Insert(index, new GSPDBHeaderRowFieldSetting(headers));
                }
                for (int k = 0; k < tableSetting.TotalRowCount; k++)
                {
                    GSPDBTotalRowFieldSettings totals = tableSetting.TotalRows[k];
                    totals.Insert(index, new GSPDBTotalRowFieldSetting(totals));
                }
            }

            for (int i = 0; i < GridSetting.TitleRows.Count; i++)
            {
                GridSetting.TitleRows[i].Cells.Insert(index, new GSPDBTitleCell(GridSetting.TitleRows[i]));
            }
            for (int i = 0; i < GridSetting.FilterRows.Count; i++)
            {
                GridSetting.FilterRows[i].Cells.Insert(index, new GSPDBFilterCell(GridSetting.FilterRows[i]));
            }
            return result;
        }

        //查找列的compiler parse
        internal GSPDBGridSettingParser FindParser(GSPDBColSetting item)
        {
            int i, k;
            List<GSPDBColSetting> items;
            for (i = 0; i < _visibleCondItems.Count; i++)
            {
                items = _visibleCondItems[i];
                for (k = 0; k < items.Count; k++)
                {
                    if (items[k] == item)
                    {
                        return _visibleCondParsers[i];
                    }
                }
            }

            return null;
        }

        public void SetCount(int count)
        {
            // A larger count adds columns and a smaller one removes trailing columns; field,
            // title and filter rows follow, but header and total rows are not touched.
            if (count == Count) return;

            int oldCount;

            oldCount = Count;
            if (count > Count)
            {
                for (int i = oldCount; i < count; i++)
                {
                    // New columns go through Add rather than this class's Insert, so the other
                    // rows are resized by the SetCount and SetCellCount calls below.
                    Add(new GSPDBColSetting(this));
                }
            }
            else
            {
                for (int i = oldCount - 1; i >= count; i--)
                {
                    RemoveAt(i);
                }
            }

            for (int i = 0; i < GridSetting.TableSettings.Count; i++)
            {
                GridSetting.TableSettings[i].FieldSettings.SetCount(count);
            }

            for (int i = 0; i < GridSetting.TitleRows.Count; i++)
            {
                GridSetting.TitleRows[i].SetCellCount(count);
            }

            for (int i = 0; i < GridSetting.FilterRows.Count; i++)
            {
                GridSetting.FilterRows[i].SetCellCount(count);
            }
        }
        /// <summary>
        /// Disposing only releases the compiled parsers and groups; the columns stay in the list.
        /// </summary>
        public void Dispose()
        {
            this.ClearCompileInfo();

        }
    }
}
