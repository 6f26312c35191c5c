/*
 * Declares the managed view of a native grid control reached through COM. Because the interface is
 * IUnknown-based, its members map onto the native object's vtable in declaration order, and each
 * property adds its get and set accessors as separate slots in that order. The sequence here
 * therefore has to match the native declaration exactly. It also links to the other interfaces in
 * this namespace: the CallBack and Events setters take IGrandFilterGridCallBack and
 * IGrandFilterGridEvents objects, and CreateCellAttribute and CreateStringList return
 * ICellAttribute and IStringList, which are the types the callback members receive.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
namespace Braletor.BRITETIX.WinForm.Grids
{
  /// <summary>
  /// ComImport marks the interface as defined by the native side. The GUID is the interface
  /// identifier used when the runtime queries the native object, so it has to equal the native IID
  /// or the cast to this interface fails. InterfaceIsIUnknown means no IDispatch slots precede the
  /// members below.
  /// </summary>
  [ComImport,
    GuidAttribute("18382867-767C-4833-ABE3-A0A5100E9986"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IGrandFilterGrid
  {
    // Properties
    int ColCount { get; set; }
    int RowCount { get; set; }
    /// <summary>
    /// C# interfaces have no named indexed properties, so per-column widths are reached through
    /// this Get/Set pair keyed by column index. The row-height pair below follows the same pattern.
    /// </summary>
    int GetColWidths(int Index);
    void SetColWidths(int Index, int Value);
    int GetRowHeights(int Index);
    void SetRowHeights(int Index, int Value);
    int HeaderRowCount { get; set; }
    int FooterRowCount { get; set; }
    int BodyRowCount { get; set; }
    byte CellHorzMargin { get; set; }
    byte CellVertMargin { get; set; }
    bool DirectEditBool { get; set; }
    bool Flat { get; set; }
    bool IsTree { get; set; }
    bool ReadOnly { get; set; }
    bool ShowComment { get; set; }
    int BoundLineColor { get; set; }
    int GridLineColor { get; set; }
    int Col { get; set; }
    bool EditorMode { get; set; }
    /// <summary>
    /// Read-only properties such as this one occupy a single getter slot, so adding a setter would
    /// shift every later slot.
    /// </summary>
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
    bool CellSelectAllow { get; set; }
    string InplaceEditText { get; set; }
    bool DockSite { get; set; }
    bool AlignDisabled { get; }
    bool MouseInClient { get; }
    int VisibleDockClientCount { get; }
    bool UseDockManager { get; set; }
    bool AlignWithMargins { get; set; }
    TGridState GridState { get; }
    bool UseBlendColor { get; set; }

    /// <summary>
    /// The expanded state of a row is exposed as a Get/Set pair keyed by row index rather than as a
    /// property.
    /// </summary>
    bool GetRowExpanded(int ARow);
    void SetRowExpanded(int ARow, bool Value);
    int ClientHeight { get; }
    int ClientWidth { get; }
    IntPtr Handle { get; }
    bool HandleAllocated { get; }
    /// <summary>
    /// Despite its name, this is a read-only bool property, not a method.
    /// </summary>
    bool SetFocusCellByKeyBoard { get; }
    bool DesignMode { get; set; }

    // Methods
    bool CanEditHide();
    int DrawTextBiDiModeFlagsReadingOnly();
    int GetCellCurrentBackColor(int ACol, int ARow);
    byte GetScrollBarSize(byte ABar);
    bool InExpandRegion(int X, int Y);
    bool InSelection(int ACol, int ARow);
    bool IsMergeBottom(int ACol, int ARow);
    bool IsMergeLeft(int ACol, int ARow);
    bool IsMergeLeftTop(int ACol, int ARow);
    bool IsMergeRight(int ACol, int ARow);
    bool IsMergeTop(int ACol, int ARow);
    bool IsRightToLeft();
    bool UseRightToLeftReading();
    bool UseRightToLeftScrollBar();
    void BeginFreeze();
    void BeginUpdate();
    void CancelEditor();
    void DeleteRow(int ARow);
    void EndFreeze();
    void EndUpdate();
    void Expand(int ARow, bool AExpand);
    void FocusCell(int ACol, int ARow, bool MoveAnchor);
    void FullSize();
    void HideEditor();
    void InitiateAction();
    void InsertRow(int ARow);
    void Invalidate();
    void InvalidateCell(int ACol, int ARow);
    void InvalidateCol(int ACol);
    void InvalidateRow(int ARow);
    void Merge();
    TGridRect CellRect(int ACol, int ARow);
    /// <summary>
    /// The cell under point X,Y comes back through the two ref arguments, and C# requires the
    /// caller to initialize both before the call.
    /// </summary>
    void MouseToCell(int X, int Y, ref int ACol, ref int ARow);
    void MoveColumn(int FromIndex, int ToIndex);
    void MoveRow(int FromIndex, int ToIndex);
    void ReFocusCell();
    void SetColRow(int ACol, int ARow);
    void SetColSuitWidth(int ACol, bool AResetVectorGraphCellWidth);
    /// <summary>
    /// This write-only property sits among the methods, and its position is part of the vtable
    /// layout just like theirs.
    /// </summary>
    bool DesignVisible { set; }
    void SetRowSuitHeight(int ARow, bool AResetVectorGraphCellHeight, int AMinRowHeight);
    void UnMerge();
    void UpdateRowCount(int ARowCount);
    void UpdateRowHeights(int ARow, int AHeight);
    void UpdateColWidths(int ACol, int AWidth);
    /// <summary>
    /// The returned ICellAttribute is the same type that PartQueryCellAttr receives, and the
    /// IStringList from the next member is the type PartGetDropDownList receives.
    /// </summary>
    ICellAttribute CreateCellAttribute();
    IStringList CreateStringList();
    IGrandPartGrid HeaderGrid { get; }
    IGrandPartGrid FooterGrid { get; }
    IInplaceEdit InplaceEditor { get; }
    ISelections Selections { get; }
    /// <summary>
    /// This property is write-only, so the grid receives the callback object but this interface
    /// offers no way to read it back. Events works the same way.
    /// </summary>
    IGrandFilterGridCallBack CallBack { set; }
    IGrandFilterGridEvents Events { set; }
    /// <summary>
    /// The parent window and image list are passed as pointer-sized handles through setters only.
    /// </summary>
    IntPtr ParentWindow { set; }
    void SetBounds(int ALeft, int ATop, int AWidth, int AHeight);
    IntPtr ImageListHandle { set; }
    void SetFocus();
    void ClearMergeIDCaches();
    void ClearRowCaches();
    /// <summary>
    /// Text and font name cross as BSTRs, and AFontStyles is the System.Drawing FontStyle flags
    /// enum. MinTextWidth below takes the same arguments except AWidth.
    /// </summary>
    int MinTextHeight([In, MarshalAs(UnmanagedType.BStr)] string AText, [In, MarshalAs(UnmanagedType.BStr)] string AFontName, int AFontSize, FontStyle AFontStyles, int AWidth, TCellDataType ACellDataType);
    int MinTextWidth([In, MarshalAs(UnmanagedType.BStr)] string AText, [In, MarshalAs(UnmanagedType.BStr)] string AFontName, int AFontSize, FontStyle AFontStyles, TCellDataType ACellDataType);
    /// <summary>
    /// The merge area is returned by value as a TGridRect, and its corner cells as TGridCoord
    /// values.
    /// </summary>
    TGridRect GetMergeRect(int ACol, int ARow);
    TGridCoord GetMergeLeftTop(int ACol, int ARow);
    TGridCoord GetMergeRightBottom(int ACol, int ARow);

    /// <summary>
    /// Events are switched on and off by TFilterGridEvent value.
    /// </summary>
    void EnableEvent(TFilterGridEvent AEvent);
    void DisableEvent(TFilterGridEvent AEvent);
    /// <summary>
    /// This takes the same TCellAttributes type that PartQueryCellAttr receives.
    /// </summary>
    void EnableCellAttributesCallBack(TCellAttributes ACellAttrs); 
  }
}
