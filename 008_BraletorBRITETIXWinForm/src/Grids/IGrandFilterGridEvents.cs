/*
 * Declares the COM event-sink interface accepted by IGrandFilterGrid.Events, laid out as an
 * IUnknown vtable whose order must match the native declaration. Unlike IGrandFilterGridCallBack,
 * its members carry no TGridPart argument. Query members return answers by overwriting ref
 * arguments such as ACanChange, AReadOnly or ALevel, and strings travel as BSTRs.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
  [ComImport,
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown),
    GuidAttribute("ED31A9CA-38B4-44D8-BA76-E000D2F9005A")]
  public interface IGrandFilterGridEvents
  {
    void OnClick();
    void OnColumnMoved(int AFromIndex, int AToIndex);
    void OnColWidthsChanged(int ACol);
    void OnDblClick();
    void OnDrawColSizingLine(int ASizingPos);
    void OnDrawRowSizingLine(int ASizingPos);
    /// <summary>
    /// ASelItem is marked In only, so changes made to it are not returned to the caller.
    /// </summary>
    void OnDropDownListSelected(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string ASelItem);
    void OnEditButtonClick(int ACol, int ARow);
    void OnEditorModeChanged();
    /// <summary>
    /// Marked In, Out, so the implementation can hand back a mask string in AValue.
    /// </summary>
    void OnGetEditMask(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)]ref string AValue);
    void OnGetEditText(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)]ref string AValue);
    void OnInplaceEditChanged(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)]string AText);
    /// <summary>
    /// The key is a ref short here, so the implementation can change it.
    /// </summary>
    void OnKeyPress(ref short Key);
    void OnQueryCellValue(int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)]ref string AValue);
    /// <summary>
    /// Both the old and new widths are supplied, and the implementation answers by setting
    /// ACanChange. The row-height query below works the same way.
    /// </summary>
    void OnQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange);
    void OnQueryEditHide(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)]string AEditText, ref bool ACanHide);
    void OnQueryEditorMode(int ACol, int ARow, ref bool ACanShow, short AChar);
    void OnQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle);
    /// <summary>
    /// Two values come back by ref: the list style and the item height.
    /// </summary>
    void OnQueryListStyle(int ACol, int ARow, ref TListBoxStyle AListStyle, ref int AItemHeight);
    void OnQueryReadOnly(int ACol, int ARow, ref bool AReadOnly);
    void OnQueryRowChange(int ARow, ref bool ACanChange);
    void OnQueryRowExpanded(int ARow, ref bool AExpanded);
    void OnQueryRowHeightsChanged(int ARow, int AOldHeight, int ANewHeight, ref bool ACanChange);
    void OnQueryRowLevel(int ARow, ref byte ALevel);
    /// <summary>
    /// AParentRow and AHandled are both ref, so the implementation can set the parent row and
    /// report that it did so.
    /// </summary>
    void OnQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled);
    void OnQueryRowStyle(int ARow, ref TRowStyle ARowStyle);
    /// <summary>
    /// The point is given in X and Y coordinates, and ASpec is written back by ref.
    /// </summary>
    void OnQuerySpecRegion(int X, int Y, ref bool ASpec);
    void OnQueryVectorGraphCellHeight(int ACol, int ARow, ref int ACellHeight);
    void OnQueryVectorGraphCellWidth(int ACol, int ARow, ref int ACellWidth);
    void OnResize();
    void OnRowHeightsChanged(int ARow);
    void OnRowMoved(int AFromIndex, int AToIndex);
    void OnSelectCell(int ACol, int ARow, ref bool ACanSelect);
    void OnTopLeftChanged();
    void OnUpdateCellValue(int ACol, int ARow, [In, MarshalAs(UnmanagedType.BStr)] string AValue);
    void OnUpdateRowExpanded(int ARow, bool AExpanded);
    void OnCreateHeaderGrid();
    void OnCreateFooterGrid();
  }
}
