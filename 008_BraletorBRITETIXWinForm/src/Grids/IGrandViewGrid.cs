/*
 * Declares the COM interface to the native grid used as a full view. It keeps the layout, editing,
 * merge and repaint members of the part-grid interface and adds a parent window handle, SetBounds,
 * an image list handle, a callback object and an event sink. It also exposes the selection list
 * and a source of cell attribute objects. A host places the grid through ParentWindow and
 * SetBounds, supplies an IGrandViewGridEvents object through Events, and drives it through the
 * remaining members.
 */
using System;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// Member order here fixes this interface's vtable and is not the same as IGrandPartGrid:
    /// CellRect and MouseToCell sit early and the merge lookups sit at the end. The two interfaces
    /// cannot stand in for each other even where member names match, and this order must stay as it
    /// is.
    /// </summary>
    [ComImport, Guid("A21CED31-9C81-4D63-B092-304ED9FC801F"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGrandViewGrid
    {
        TEditStyleDrawType EditStyleDrawType { get; set; }


        int ColCount { get; set; }

        int RowCount { get; set; }

        int GetColWidths(int Index);

        void SetColWidths(int Index, int Value);

        int GetRowHeights(int Index);

        void SetRowHeights(int Index, int Value);

        byte CellHorzMargin { get; set; }

        byte CellVertMargin { get; set; }

        bool DirectEditBool { get; set; }

        bool Flat { get; set; }

        bool IsTree { get; set; }

        bool ReadOnly { get; set; }

        bool ShowComment { get; set; }


        int GetCellCurrentBackColor(int ACol, int ARow);

        bool InExpandRegion(int X, int Y);

        bool IsMergeLeftTop(int ACol, int ARow);

        bool IsMergeLeft(int ACol, int ARow);

        bool IsMergeTop(int ACol, int ARow);

        bool IsMergeRight(int ACol, int ARow);

        bool IsMergeBottom(int ACol, int ARow);

        void HideEditor();

        void SetColSuitWidth(int ACol, bool AResetVectorGraphCellWidth);

        void SetRowSuitHeight(int ARow, bool AResetVectorGraphCellHeight, int AMinRowHeight);

        void Expand(int ARow, bool AExpand);

        void MoveColumn(int FromIndex, int ToIndex);

        void MoveRow(int FromIndex, int ToIndex);

        void FullSize();

        void BeginFreeze();

        void EndFreeze();
        // Properties

        int BoundLineColor { get; set; }

        int GridLineColor { get; set; }
        // Methods

        TGridRect CellRect(int ACol, int ARow);
        // Methods

        void MouseToCell(int X, int Y, ref int ACol, ref int ARow);
        // Properties

        int Col { get; set; }

        bool EditorMode { get; set; }

        int GridHeight { get; }

        int GridWidth { get; }

        TGridOptions Options { get; set; }

        TGridOptionExs OptionExs { get; set; }

        int LeftCol { get; set; }

        int Row { get; set; }

        int TopRow { get; set; }

        TBorderStyle BorderStyle { get; set; }

        int Color { get; set; }

        bool Ctl3D { get; set; }

        int DefaultColWidth { get; set; }

        bool DefaultDrawing { get; set; }

        int DefaultRowHeight { get; set; }

        bool DoubleBuffered { get; set; }

        short DragCursor { get; set; }

        TDragMode DragMode { get; set; }

        bool Enabled { get; set; }

        int FixedColor { get; set; }

        int FixedCols { get; set; }

        int FixedEditCols { get; set; }

        int FixedEditRows { get; set; }

        int FixedRows { get; set; }

        int GridLineWidth { get; set; }

        bool ParentColor { get; set; }

        bool ParentCtl3D { get; set; }

        TScrollStyle ScrollBars { get; set; }

        bool Visible { get; set; }

        int VisibleColCount { get; }

        int VisibleRowCount { get; }

        bool DesignMode { get; set; }


        bool CanEditHide();

        bool InSelection(int ACol, int ARow);

        void ReFocusCell();

        void FocusCell(int ACol, int ARow, bool MoveAnchor);

        void SetColRow(int ACol, int ARow);

        void Merge();

        void UnMerge();

        void CancelEditor();

        void UpdateRowCount(int ARowCount);

        void Invalidate();

        void InvalidateCell(int ACol, int ARow);

        void InvalidateCol(int ACol);

        void InvalidateRow(int ARow);

        void DeleteRow(int ARow);

        void InsertRow(int ARow);

        void BeginUpdate();

        void EndUpdate();

        bool CellSelectAllow { get; set; }


        string InplaceEditText { get; set; }

        bool DockSite { get; set; }

        bool DesignVisible { set; }

        bool AlignDisabled { get; }

        bool MouseInClient { get; }

        int VisibleDockClientCount { get; }

        bool UseDockManager { get; set; }
        // Methods

        int DrawTextBiDiModeFlagsReadingOnly();

        void InitiateAction();

        bool IsRightToLeft();

        bool UseRightToLeftReading();

        bool UseRightToLeftScrollBar();
        // Properties

        int ExplicitLeft { get; }

        int ExplicitTop { get; }

        int ExplicitWidth { get; }

        int ExplicitHeight { get; }

        bool AlignWithMargins { get; set; }
        // Methods

        ICellAttribute CreateCellAttribute();
        // Properties

        IGrandViewGridCallBack CallBack { set; }

        /// <summary>
        /// Any managed class that implements IGrandViewGridEvents can be assigned here; the runtime
        /// wraps it in a COM-callable wrapper so native code can call it.
        /// </summary>
        IGrandViewGridEvents Events { set; }

        /// <summary>
        /// ParentWindow and ImageListHandle take raw IntPtr handles, which are 4 bytes in a 32-bit
        /// process and 8 in a 64-bit one. Nothing on the managed side checks the values passed.
        /// </summary>
        IntPtr ParentWindow { set; }


        /// <summary>
        /// Takes left, top, width and height, not right and bottom as in the TGridRect values that
        /// CellRect returns. For example, a grid at left 10 and top 20 that is 300 wide and 200
        /// high reaches right 310 and bottom 220.
        /// </summary>
        void SetBounds(int ALeft, int ATop, int AWidth, int AHeight);

        IntPtr ImageListHandle { set; }

        void SetFocus();

        /// <summary>
        /// Returns an ISelections object whose Count and indexer read selection entries and whose
        /// Add and Clear change them.
        /// </summary>
        ISelections Selections { get; }


        TGridRect GetMergeRect(int ACol, int ARow);

        TGridCoord GetMergeLeftTop(int ACol, int ARow);

        TGridCoord GetMergeRightBottom(int ACol, int ARow);
    }
}
