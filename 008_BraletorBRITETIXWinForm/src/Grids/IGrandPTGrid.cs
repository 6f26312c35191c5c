/*
 * Declares the COM interface of a second native grid whose cells are exposed individually:
 * GetCells returns an IGrandPTCell for a given column and row. Callbacks and events are attached
 * through the CallBack and Events setters, typed IGrandPTGridCallBack and IGrandPTGridEvents. The
 * interface is IUnknown-based, so slots follow declaration order, including each property
 * accessor, while the #region blocks only group source lines and leave that order unchanged. Many
 * signatures repeat IGrandFilterGrid's, but this is a separate type with its own GUID and adds
 * column editing, file and clipboard loading, and the Explicit bounds.
 */
using System;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
  #region IGrandPTGrid
  /// <summary>
  /// Splitting the attributes across two lines has the same effect as combining them. The GUID must
  /// still equal the native IID.
  /// </summary>
  [ComImport, InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
  [GuidAttribute("2E15ACA2-67FD-413E-9DBE-7C08B45D517C")]
  public interface IGrandPTGrid
  {
    bool IsValidEditor();
    void AppendCol();
    void AppendRow();
    /// <summary>
    /// DeleteCol removes the column at AIndex, while DeleteCols takes no argument. The same holds
    /// for DeleteRow and DeleteRows.
    /// </summary>
    void DeleteCol(int AIndex);
    void DeleteCols();
    void DeleteRow(int ARow);
    void DeleteRows();
    void InsertCol(int AIndex);
    void InsertRow(int ARow);

    #region 读取与保存
    /// <summary>
    /// Takes a bool flag and reports its result as a bool.
    /// </summary>
    bool LoadFromClipboard(bool ASetSelection);
    /// <summary>
    /// The file name is passed as a BSTR, and SaveToFile below does the same.
    /// </summary>
    void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)]string AFileName);
    void SaveToFile([In, MarshalAs(UnmanagedType.BStr)]string AFileName);
    #endregion

    int ColCount { get; set; }
    int RowCount { get; set; }
    /// <summary>
    /// Widths and heights are reached through Get/Set pairs keyed by index, because C# interfaces
    /// have no named indexed properties.
    /// </summary>
    int GetColWidths(int Index);
    void SetColWidths(int Index, int Value);
    int GetRowHeights(int Index);
    void SetRowHeights(int Index, int Value);
    int LevelCol { get; set; }
    byte CellHorzMargin { get; set; }
    byte CellVertMargin { get; set; }
    bool DirectEditBool { get; set; }
    bool DoubleBuffered { get; set; }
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

    #region 调整行列方法
    void SetColSuitWidth(int ACol, bool AResetVectorGraphCellWidth);
    void SetRowSuitHeight(int ARow, bool AResetVectorGraphCellHeight, int AMinRowHeight);
    void Expand(int ARow, bool AExpand);
    void MoveColumn(int FromIndex, int ToIndex);
    void MoveRow(int FromIndex, int ToIndex);
    #endregion

    void FullSize();
    void BeginFreeze();
    void EndFreeze();

    int BoundLineColor { get; set; }
    int GridLineColor { get; set; }
    TGridRect CellRect(int ACol, int ARow);
    /// <summary>
    /// The cell under X,Y is returned through the ref arguments, which C# requires the caller to
    /// initialize first.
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
    short DragCursor { get; set; }
    TDragMode DragMode { get; set; }
    bool Enabled { get; set; }

    #region 固定行列属性
    int FixedColor { get; set; }
    int FixedCols { get; set; }
    int FixedEditCols { get; set; }
    int FixedEditRows { get; set; }
    int FixedRows { get; set; }
    #endregion

    int GridLineWidth { get; set; }
    bool ParentColor { get; set; }
    bool ParentCtl3D { get; set; }
    TScrollStyle ScrollBars { get; set; }
    bool Visible { get; set; }
    int VisibleColCount { get; }
    int VisibleRowCount { get; }
    bool DesignMode { get; set; }

    #region 行列格的方法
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
    void BeginUpdate();
    void EndUpdate();
    bool CellSelectAllow { get; set; }
    string InplaceEditText { get; set; }
    #endregion

    #region properties used for dock and align

    bool DockSite { get; set; }
    /// <summary>
    /// This property is write-only and has a single setter slot.
    /// </summary>
    bool DesignVisible { set; }
    bool AlignDisabled { get; }
    bool MouseInClient { get; }
    int VisibleDockClientCount { get; }
    bool UseDockManager { get; set; }
    int DrawTextBiDiModeFlagsReadingOnly();
    void InitiateAction();
    bool IsRightToLeft();
    bool UseRightToLeftReading();
    bool UseRightToLeftScrollBar();

    /// <summary>
    /// The four Explicit properties are get-only, with one getter slot each.
    /// </summary>
    int ExplicitLeft { get; }
    int ExplicitTop { get; }
    int ExplicitWidth { get; }
    int ExplicitHeight { get; }
    bool AlignWithMargins { get; set; }
    #endregion

    /// <summary>
    /// Returns a cell interface for the given column and row, whose members are the properties
    /// declared in IGrandPTCell.
    /// </summary>
    IGrandPTCell GetCells(int ACol, int ARow);

    #region 行列格的回调和事件
    ICellAttribute CreateCellAttribute();
    /// <summary>
    /// Callbacks and events are handed over through setters only and cannot be read back.
    /// </summary>
    IGrandPTGridCallBack CallBack { set; }
    IGrandPTGridEvents Events { set; }
    #endregion

    #region 窗口函数
    /// <summary>
    /// The parent window and image list are passed as pointer-sized handles.
    /// </summary>
    IntPtr ParentWindow { set; }
    void SetBounds(int ALeft, int ATop, int AWidth, int AHeight);
    IntPtr ImageListHandle { set; }
    void SetFocus();
    #endregion

    /// <summary>
    /// The merge area comes back by value as a TGridRect, and its corner cells as TGridCoord
    /// values.
    /// </summary>
    TGridRect GetMergeRect(int ACol, int ARow);
    TGridCoord GetMergeLeftTop(int ACol, int ARow);
    TGridCoord GetMergeRightBottom(int ACol, int ARow);
  }
  #endregion
}
