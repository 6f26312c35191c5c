/*
 * Declares the managed view of a grid object that lives outside the runtime and is reached through
 * COM. Callers use it to read and change layout, appearance, focus and editing state, to query
 * merged cells and cell rectangles, and to request row and column moves, inserts, deletes and
 * repaints. The interface holds no state of its own: each member call goes through the interface
 * pointer to the object behind it. Small value types such as TGridRect and the option enums are
 * shared with the view-grid interface, and the editor and drawing surface come back as
 * IInplaceEdit and ICanvas objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// ComImport with InterfaceIsIUnknown binds members to vtable slots in declaration order, and
    /// each property accessor takes its own slot. Adding, removing or reordering members here
    /// therefore shifts every later slot and sends calls to the wrong native method. The Guid must
    /// equal the interface identifier the native object answers to.
    /// </summary>
    [ComImport, Guid("A24F84D9-E6FB-4702-BDE8-8E608EE99E68"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGrandPartGrid
    {
        TEditStyleDrawType EditStyleDrawType { get; set; }


        int ColCount { get; set; }

        int RowCount { get; set; }

        /// <summary>
        /// Column widths are reached by index through this getter and SetColWidths rather than
        /// through an indexed property, so each index costs one call across the COM boundary.
        /// </summary>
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


        /// <summary>
        /// The result comes back only through the two ref arguments, because the return type is
        /// void; callers pass variables that receive the column and row for the point X, Y.
        /// </summary>
        void MouseToCell(int X, int Y, ref int ACol, ref int ARow);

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

        /// <summary>
        /// Setter only, so it takes a single vtable slot and cannot be read back through this
        /// interface.
        /// </summary>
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

        bool UseBlendColor { get; set; }


        /// <summary>
        /// InplaceEditor and Canvas return further COM interface pointers, and each read is a
        /// separate call through the vtable.
        /// </summary>
        IInplaceEdit InplaceEditor { get; }

        ICanvas Canvas { get; }


        /// <summary>
        /// CellRect and the merge lookups return their structs by value, copied out of the native
        /// call.
        /// </summary>
        TGridRect CellRect(int ACol, int ARow);

        TGridRect GetMergeRect(int ACol, int ARow);

        TGridCoord GetMergeLeftTop(int ACol, int ARow);

        TGridCoord GetMergeRightBottom(int ACol, int ARow);

        void DefaultDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState);

        void SetFocus();
    }
}
