// Stand-in for ComponentOne C1Excel (C1.C1Excel), handing on to NPOI: a sheet held in memory with its rows,
// columns, cells and merged ranges. Sizes are in twips; -1 leaves a row height or column width at the default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace C1.C1Excel
{
    public class XLSheet
    {
        internal XLSheet(string AName)
        {
            Name = AName;
            Rows = new XLRowCollection();
            Columns = new XLColumnCollection(this);
            MergedCells = new XLCellRangeCollection();
            ShowGridLines = true;
            OutlinesBelow = true;
            DefaultRowHeight = 255;
            DefaultColumnWidth = 8 * C1XLBook.TwipsPerChar;
        }

        public string Name { get; set; }

        public XLRowCollection Rows { get; }

        public XLColumnCollection Columns { get; }

        public XLCellRangeCollection MergedCells { get; }

        public bool ShowGridLines { get; set; }

        /// <summary>False puts the outline button on the row above its grouped rows.</summary>
        public bool OutlinesBelow { get; set; }

        public int DefaultRowHeight { get; internal set; }

        public int DefaultColumnWidth { get; internal set; }

        /// <summary>The cell at the position, made (with the rows and columns up to it) when it is not there yet.</summary>
        public XLCell this[int ARow, int ACol]
        {
            get
            {
                while (Rows.Count <= ARow) Rows.Add();
                while (Columns.Count <= ACol) Columns.Add();
                List<XLCell> LCells = Rows[ARow].FCells;
                while (LCells.Count <= ACol) LCells.Add(null);
                return LCells[ACol] ?? (LCells[ACol] = new XLCell());
            }
        }

        /// <summary>The cell at the position, or null where none was set or read.</summary>
        public XLCell GetCell(int ARow, int ACol)
        {
            if (ARow < 0 || ACol < 0 || ARow >= Rows.Count) return null;
            List<XLCell> LCells = Rows[ARow].FCells;
            return ACol < LCells.Count ? LCells[ACol] : null;
        }
    }

    public class XLSheetCollection
    {
        private readonly List<XLSheet> FSheets = new List<XLSheet>();

        public int Count => FSheets.Count;

        public XLSheet this[int AIndex] => FSheets[AIndex];

        /// <summary>Adds a sheet named "SheetN" with the first N not in use.</summary>
        public XLSheet Add()
        {
            int LNo = FSheets.Count + 1;
            while (FSheets.Exists(s => string.Equals(s.Name, "Sheet" + LNo, StringComparison.OrdinalIgnoreCase))) LNo++;
            return Add(new XLSheet("Sheet" + LNo));
        }

        internal XLSheet Add(XLSheet ASheet)
        {
            FSheets.Add(ASheet);
            return ASheet;
        }

        internal void Clear() => FSheets.Clear();
    }

    public class XLRow
    {
        internal readonly List<XLCell> FCells = new List<XLCell>();

        public int Height { get; set; } = -1;

        public int OutlineLevel { get; set; }
    }

    public class XLColumn
    {
        public int Width { get; set; } = -1;
    }

    public class XLRowCollection
    {
        private readonly List<XLRow> FRows = new List<XLRow>();

        public int Count => FRows.Count;

        public XLRow this[int AIndex] => FRows[AIndex];

        public XLRow Add()
        {
            XLRow LRow = new XLRow();
            FRows.Add(LRow);
            return LRow;
        }

        /// <summary>Removes the rows with their cells.</summary>
        public void Clear() => FRows.Clear();
    }

    public class XLColumnCollection
    {
        private readonly List<XLColumn> FColumns = new List<XLColumn>();
        private readonly XLSheet FSheet;

        internal XLColumnCollection(XLSheet ASheet)
        {
            FSheet = ASheet;
        }

        public int Count => FColumns.Count;

        public XLColumn this[int AIndex] => FColumns[AIndex];

        public XLColumn Add()
        {
            XLColumn LColumn = new XLColumn();
            FColumns.Add(LColumn);
            return LColumn;
        }

        /// <summary>Removes the columns with their cells.</summary>
        public void Clear()
        {
            FColumns.Clear();
            for (int i = 0; i < FSheet.Rows.Count; i++) FSheet.Rows[i].FCells.Clear();
        }
    }

    public class XLCell
    {
        public object Value { get; set; }

        /// <summary>The value as text; empty when the cell has no value.</summary>
        public string Text => Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.CurrentCulture);

        /// <summary>Null until a style is given.</summary>
        public XLStyle Style { get; set; }
    }

    public class XLCellRange
    {
        public XLCellRange(int ARowFrom, int ARowTo, int AColFrom, int AColTo)
        {
            RowFrom = ARowFrom;
            RowTo = ARowTo;
            ColumnFrom = AColFrom;
            ColumnTo = AColTo;
        }

        public int RowFrom { get; }

        public int RowTo { get; }

        public int ColumnFrom { get; }

        public int ColumnTo { get; }
    }

    /// <summary>The merged ranges of a sheet. The Excel import form reads FRanges by reflection.</summary>
    public class XLCellRangeCollection : IEnumerable<XLCellRange>
    {
        private readonly List<XLCellRange> FRanges = new List<XLCellRange>();

        public void Add(XLCellRange ARange) => FRanges.Add(ARange);

        public IEnumerator<XLCellRange> GetEnumerator() => FRanges.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
