/*
 * Declares the event sink handed to IGrandViewGrid.Events, with one method per notification or
 * query about cells, rows, columns, the editor, keys and the mouse. Query methods take coordinates
 * in and give answers back through ref parameters. A handler that leaves a ref value untouched
 * therefore hands back whatever value the caller put in.
 */
using System;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// As a ComImport IUnknown interface, its method order sets the vtable slots that callers
    /// dispatch through. New handlers go at the end, and existing ones must not move.
    /// </summary>
    [ComImport, Guid("275DACBB-568A-4C22-92A5-09FD6893111D"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGrandViewGridEvents
    {
        void OnColumnMoved(int AFromIndex, int AToIndex);

        void OnDrawColSizingLine(int ASizingPos);

        void OnDrawRowSizingLine(int ASizingPos);

        /// <summary>
        /// The In, Out BStr ref string carries the current value in as a BSTR, and any string the
        /// handler assigns is marshaled back as a new BSTR.
        /// </summary>
        void OnGetEditMask(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string AValue);

        void OnGetEditText(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string AValue);

        void OnGetTreeViewList(int ACol, int ARow, ITreeNodes AItems);

        void OnInplaceEditChanged(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string AText);

        void OnQueryCellAttribute(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute);

        void OnUpdateCellAttribute(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute);

        void OnQueryCellValue(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string AValue);

        /// <summary>
        /// The handler reports its answer by writing ACanChange. AOldWidth and ANewWidth let it
        /// compare the two sizes: 80 to 40, for example, is a shrink of 40.
        /// </summary>
        void OnQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange);

        void OnQueryRowExpanded(int ARow, ref bool AExpanded);

        void OnQueryRowHeightsChanged(int ARow, int AOldHeight, int ANewHeight, ref bool ACanChange);

        void OnQueryRowLevel(int ARow, ref byte ALevel);

        void OnQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled);

        void OnQueryRowStyle(int ARow, ref TRowStyle ARowStyle);

        void OnQueryVectorGraphCellHeight(int ACol, int ARow, ref int ACellHeight);

        void OnQueryVectorGraphCellWidth(int ACol, int ARow, ref int ACellWidth);

        void OnUpdateCellValue(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string AValue);

        void OnUpdateRowExpanded(int ARow, bool AExpanded);

        void OnClick();

        void OnColWidthsChanged(int ACol);

        void OnDblClick();

        void OnDropDownListSelected(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string ASelItem);

        void OnEditButtonClick(int ACol, int ARow);

        void OnEditorModeChanged();

        /// <summary>
        /// The key code arrives as a short by ref, so the handler can replace it. OnKeyDown and
        /// OnKeyUp do the same with AKey and also receive TShiftStates flags, so Shift plus Ctrl
        /// arrives as 1 + 4 = 5.
        /// </summary>
        void OnKeyPress(ref short Key);

        void OnQueryEditHide(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string AEditText,
                             ref bool ACanHide);

        void OnQueryEditorMode(int ACol, int ARow, ref bool ACanShow, short AChar);

        void OnQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle);

        void OnQueryListStyle(int ACol, int ARow, ref TListBoxStyle AListStyle, ref int AItemHeight);

        void OnQueryReadOnly(int ACol, int ARow, ref bool AReadOnly);

        void OnQueryRowChange(int ARow, ref bool ACanChange);

        void OnQuerySpecRegion(int X, int Y, ref bool ASpec);

        void OnResize();

        void OnRowHeightsChanged(int ARow);

        void OnRowMoved(int AFromIndex, int AToIndex);

        void OnSelectCell(int ACol, int ARow, ref bool ACanSelect);

        void OnTopLeftChanged();

        /// <summary>
        /// The handler can fill AItems through IStringList.Add, and it writes the unsigned
        /// ADropDownRows count back by ref.
        /// </summary>
        void OnGetDropDownList(int ACol, int ARow, IStringList AItems, ref uint ADropDownRows);

        void OnMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason);

        void OnKeyDown(ref short AKey, TShiftStates AShift);

        void OnKeyUp(ref short AKey, TShiftStates AShift);

        void OnMouseDown(TMouseButton AButton, TShiftStates AShift, int AX, int AY);

        void OnMouseUp(TMouseButton AButton, TShiftStates AShift, int AX, int AY);
    }
}
