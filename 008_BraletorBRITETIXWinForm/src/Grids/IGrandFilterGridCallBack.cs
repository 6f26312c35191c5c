/*
 * Declares the COM callback interface, in IUnknown layout, that IGrandFilterGrid.CallBack accepts,
 * so an implementation is handed to the grid through that setter. Most members begin with a
 * TGridPart argument. Values expected back travel through ref or out parameters, such as ACanMove
 * or AHandled: the implementation overwrites them and the caller reads them after the call
 * returns. Ref strings are marked In, Out as BSTR, so the caller's string goes in and a
 * replacement string can come back.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
  [ComImport,
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown),
    GuidAttribute("5EC144DF-2EF6-4687-BE18-4AAA20C7BAA2")]
  public interface IGrandFilterGridCallBack
  {
    /// <summary>
    /// AItems has no MarshalAs and so takes the COM default for strings, a BSTR. ASelItem can be
    /// replaced by the implementation.
    /// </summary>
    void PartBeforeDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string AItems, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string ASelItem);
    /// <summary>
    /// The old and new positions arrive by value, and whether the move proceeds is answered by
    /// overwriting ACanMove.
    /// </summary>
    void PartBeforeMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove);
    void PartColMoved(TGridPart AGridPart, int AFromIndex, int AToIndex);
    void PartColWidthsChanged(TGridPart AGridPart, int ACol);
    void PartDblClick(TGridPart AGridPart);
    void PartDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string ASelItem);
    void PartEditButtonClick(TGridPart AGridPart, int ACol, int ARow);
    void PartExit(TGridPart AGridPart);
    void PartFillChanged(TGridPart AGridPart, TGridRect ASrcRect, TGridRect ADesRect);
    /// <summary>
    /// AItems is an IStringList object, the type CreateStringList returns. ADropDownRows is a ref
    /// unsigned count that the implementation may change.
    /// </summary>
    void PartGetDropDownList(TGridPart AGridPart, int ACol, int ARow, IStringList AItems, ref uint ADropDownRows);
    void PartGetEditText(TGridPart AGridPart, int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string AValue);
    void PartGetTreeViewList(TGridPart AGridPart, int ACol, int ARow, ITreeNodes AItems);
    /// <summary>
    /// The key code is passed by ref as a short, so the implementation can alter or replace it.
    /// </summary>
    void PartKeyDown(TGridPart AGridPart, ref short Key, TShiftStates Shift);
    /// <summary>
    /// Key is a char here, while the events interface's OnKeyPress passes a short.
    /// </summary>
    void PartKeyPress(TGridPart AGridPart, ref char Key);
    void PartKeyUp(TGridPart AGridPart, ref short Key, TShiftStates Shift);
    void PartMouseDown(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y);
    void PartMouseUp(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y);
    /// <summary>
    /// In this member the part and move-reason enums are marshalled as one-byte values.
    /// </summary>
    void PartMoveCurrent([MarshalAs(UnmanagedType.U1)]TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, [MarshalAs(UnmanagedType.U1)]TMoveReason AMoveReason);
    /// <summary>
    /// The implementation receives the requested TCellAttributes flags together with an
    /// ICellAttribute object.
    /// </summary>
    void PartQueryCellAttr(TGridPart AGridPart, int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute);
    void PartQueryCellValue(TGridPart AGridPart, int ACol, int ARow, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string AValue);
    void PartQueryColWidthsChanged(TGridPart AGridPart, int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange);
    void PartQueryEditHide(TGridPart AGridPart, int ACol, int ARow, string AEditText, ref bool ACanHide, bool AShowErrDialog);
    void PartQueryEditorMode(TGridPart AGridPart, int ACol, int ARow, ref bool ACanShow, short AChar);
    void PartQueryEditStyle(TGridPart AGridPart, int ACol, int ARow, ref TEditStyle AEditStyle);
    /// <summary>
    /// AHandled is out, so every implementation must assign it before returning, unlike the ref
    /// AHandled of PartQueryRowParent.
    /// </summary>
    void PartQueryHasBrother(TGridPart AGridPart, int ARow, ref bool AHasBrother, out bool AHandled);
    void PartQueryReadonly(TGridPart AGridPart, int ACol, int ARow, ref bool AReadonly);
    /// <summary>
    /// The level is a ref byte, so only values from 0 to 255 can be returned.
    /// </summary>
    void PartQueryRowLevel(TGridPart AGridPart, int ARow, ref byte ALevel);
    void PartQueryRowParent(TGridPart AGridPart, int ARow, ref int AParentRow, ref bool AHandled);
    void PartResize(TGridPart AGridPart);
    void PartRowHeightsChanged(TGridPart AGridPart, int ARow);
    void PartTopLeftChanged(TGridPart AGridPart);
    void PartUpdateRowExpanded(TGridPart AGridPart, int ARow, bool AExpanded);
    void PartClick(TGridPart AGridPart);

    /// <summary>
    /// This member and HeaderGridDrawCell take no TGridPart argument, unlike the Part members.
    /// </summary>
    void GridDoVertBarChanged(bool AShow, ref bool AHandled);

    /// <summary>
    /// The cell rectangle and draw state arrive by value, and AHandled is written back by ref.
    /// </summary>
    void HeaderGridDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState, ref bool AHandled);
  }
}
