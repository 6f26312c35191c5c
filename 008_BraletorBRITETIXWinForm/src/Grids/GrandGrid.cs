/*
 * Wraps a native grid object, obtained from a factory, in a WinForms control: it forwards layout
 * and property access to that object and receives the object's notifications through two callback
 * interfaces, which it turns into .NET events. The constructor creates the native grid and
 * registers the control as both its CallBack and Events sink. OnCreateControl then attaches the
 * grid to the control's window and keeps it sized to the client area from then on. Every property
 * and width or height method passes straight through to the same NativeGrid reference, and Dispose
 * clears that reference. Of the callback methods, only the ones tied to the five public events do
 * work. The event argument classes carry column, row and other values to handlers, and the
 * constructor copies their settable properties back into the native ref parameters.
 */
namespace Braletor.BRITETIX.WinForm.Grids
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Diagnostics;
  using System.ComponentModel;
  using System.ComponentModel.Design;

  /// <summary>
  /// GrandGrid 网格控件
  /// </summary>
  [ToolboxBitmap(typeof(DataGrid))]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  public class GrandFilterGrid : System.Windows.Forms.Control, IGrandFilterGridCallBack, IGrandFilterGridEvents
  {
    /// <summary>
    /// The single native grid instance shared by every member. It is set once in the constructor
    /// and nulled in Dispose. Only GridIntf checks it for null; every other member dereferences it
    /// directly, so those members throw NullReferenceException after disposal.
    /// </summary>
    private IGrandFilterGrid NativeGrid;
    /// <summary>
    /// Keeps the managed ImageList so the getter can return it, while the native grid receives only
    /// its raw handle.
    /// </summary>
    private ImageList FImageList;

    public GrandFilterGrid()
    {
      // The parent is IntPtr.Zero because the control has no window handle yet during
      // construction. The real parent is assigned in OnCreateControl, once Handle exists.
      NativeGrid = GrandGridFactory.Instance.CreateFilterGrid(IntPtr.Zero);
      // Both registrations route native notifications into the explicit interface implementations
      // below. Without them, none of the public events can be raised.
      NativeGrid.CallBack = this;
      NativeGrid.Events = this;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        var isHandleCreated = this.IsHandleCreated;
      }
      // The native grid is released whether disposing is true or false. Nulling the field
      // afterwards makes a second Dispose call skip the release.
      if (NativeGrid != null)
      {
        Braletor.Common.GrandSysUtils.DisposeObject(NativeGrid, false);
        NativeGrid = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// WinForms uses this 360 by 100 size when the control is created without an explicit size, for
    /// example when dropped from the toolbox.
    /// </summary>
    protected override Size DefaultSize
    {
      get { return new Size(360, 100); }
    }
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      // Fails if the control's window is created after Dispose has cleared NativeGrid.
      Trace.Assert(NativeGrid != null);
      // Reading Handle here returns the control's freshly created window, which makes the native
      // grid a child of it.
      NativeGrid.ParentWindow = Handle;
      // Positioned at 0,0 in the parent's client coordinates with the control's full size, so the
      // grid covers the whole control.
      NativeGrid.SetBounds(0, 0, Width, Height);
      // The resize handler is attached only after the native grid has a parent window. Size
      // changes before this point are covered by the SetBounds call just above.
      Resize += new EventHandler(DoResizeGrid);
    }

    /// <summary>
    /// Converts the native edge-based rectangle into a location-and-size Rectangle. Example: left
    /// 10, top 20, right 110, bottom 45 becomes Rectangle(10, 20, 100, 25).
    /// </summary>
    public Rectangle CellRect(int ACol, int ARow)
    {
      var r = NativeGrid.CellRect(ACol, ARow);
      return new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
    }
    /// <summary>
    /// Forwards to the native method of the same name. Any difference from SetRowHeights lies in
    /// the native grid.
    /// </summary>
    public void UpdateRowHeights(int Index, int Value)
    {
      NativeGrid.UpdateRowHeights(Index, Value);
    }
    /// <summary>
    /// Forwards to the native method of the same name. Any difference from SetColWidths lies in the
    /// native grid.
    /// </summary>
    public void UpdateColWidths(int Index, int Value)
    {
      NativeGrid.UpdateColWidths(Index, Value);
    }

    /// <summary>
    /// Exposes the raw native interface for features this wrapper does not surface. It is hidden
    /// from the property grid and from designer serialization. It returns null after Dispose
    /// instead of throwing.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGrandFilterGrid GridIntf
    {
      get
      {
        if (NativeGrid == null)
        {
          return null;
        }
        return NativeGrid;
      }
    }
    /// <summary>
    /// 网格控件的选项
    /// </summary>
    [Category("外观"), Description("网格控件的选项")]
    public TGridOptions Options
    {
      // Nothing is cached in the wrapper. The designer reads and writes this value directly on the
      // native grid, as it does for every pass-through property below.
      get { return NativeGrid.Options; }
      set { NativeGrid.Options = value; }
    }
    /// <summary>
    /// 网格控件的当前光标的列索引
    /// </summary>
    public int Col
    {
      // The current cell column lives only in the native grid. Setting it hands the new index over
      // without range checks here.
      get { return NativeGrid.Col; }
      set { NativeGrid.Col = value; }
    }
    /// <summary>
    /// 网格控件的当前光标的行索引
    /// </summary>
    public int Row
    {
      // The current cell row, kept only in the native grid. Any range handling belongs to it.
      get { return NativeGrid.Row; }
      set { NativeGrid.Row = value; }
    }
    /// <summary>
    /// 网格控件的固定行数
    /// </summary>
    [Category("外观"), Description("网格控件的固定行数")]
    public int FixedRows
    {
      // The native grid stores and validates this count. The wrapper adds no limits.
      get { return NativeGrid.FixedRows; }
      set { NativeGrid.FixedRows = value; }
    }
    /// <summary>
    /// 网格控件的固定列数
    /// </summary>
    [Category("外观"), Description("网格控件的固定列数")]
    public int FixedCols
    {
      // The native grid stores and validates this count. The wrapper adds no limits.
      get { return NativeGrid.FixedCols; }
      set { NativeGrid.FixedCols = value; }
    }
    /// <summary>
    /// 网格控件的列数
    /// </summary>
    [Category("外观"), Description("网格控件的列数")]
    [DefaultValue(5)]
    public int ColCount
    {
      get { return NativeGrid.ColCount; }
      set { NativeGrid.ColCount = value; }
    }
    /// <summary>
    /// 网格控件的行数
    /// </summary>
    [Category("外观"), Description("网格控件的行数")]
    [DefaultValue(5)]
    public int BodyRowCount
    {
      get { return NativeGrid.BodyRowCount; }
      set { NativeGrid.BodyRowCount = value; }
    }
    /// <summary>
    /// 网格控件的标题行数
    /// </summary>
    [Category("外观"), Description("网格控件的标题行数")]
    public int HeaderRowCount
    {
      // Header rows are counted separately from BodyRowCount and FooterRowCount in the native
      // grid.
      get { return NativeGrid.HeaderRowCount; }
      set { NativeGrid.HeaderRowCount = value; }
    }
    /// <summary>
    /// 网格控件的脚注行数
    /// </summary>
    [Category("外观"), Description("网格控件的脚注行数")]
    public int FooterRowCount
    {
      // Footer rows are counted separately from body and header rows in the native grid.
      get { return NativeGrid.FooterRowCount; }
      set { NativeGrid.FooterRowCount = value; }
    }

    /// <summary>
    /// Reads one column's width by index. Out-of-range behaviour is the native grid's.
    /// </summary>
    public int GetColWidths(int ACol)
    {
      return NativeGrid.GetColWidths(ACol);
    }

    /// <summary>
    /// Sets one column's width by index on the native grid.
    /// </summary>
    public void SetColWidths(int ACol, int AWidth)
    {
      NativeGrid.SetColWidths(ACol, AWidth);
    }

    /// <summary>
    /// Reads one row's height by index. Out-of-range behaviour is the native grid's.
    /// </summary>
    public int GetRowHeights(int ARow)
    {
      return NativeGrid.GetRowHeights(ARow);
    }

    /// <summary>
    /// Sets one row's height by index on the native grid.
    /// </summary>
    public void SetRowHeights(int ARow, int AHeight)
    {
      NativeGrid.SetRowHeights(ARow, AHeight);
    }

    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ImageList ImageList
    {
      get
      {
        return FImageList;
      }
      set
      {
        // The managed reference is stored first, so the getter returns exactly what was assigned,
        // including null.
        FImageList = value;
        if (FImageList == null)
        {
          // Assigning null clears the native image list by passing a zero handle.
          NativeGrid.ImageListHandle = IntPtr.Zero;
        }
        else
        {
          // Reading Handle can create the image list's window handle. The native grid keeps only
          // this handle, so the ImageList must stay alive and undisposed while the grid uses it.
          NativeGrid.ImageListHandle = FImageList.Handle;
        }
      }
    }

    /// <summary>
    /// Raised from both the CallBack and the Events paths. With no subscriber, the native ref value
    /// is left as passed.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TOnQueryCellValue OnQueryCellValue;
    /// <summary>
    /// Raised from PartQueryCellAttr. Handlers act through the attribute objects in the arguments.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TOnQueryCellAttribute OnQueryCellAttribute;
    /// <summary>
    /// Raised only from the Events path (OnQueryEditStyle). Handlers choose a cell's edit style by
    /// setting EditStyle.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TOnQueryEditStyle OnQueryEditStyle;
    /// <summary>
    /// Raised from PartGetTreeViewList. Handlers fill the tree node collection given in the
    /// arguments.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TOnGetTreeViewList OnGetTreeViewList;
    /// <summary>
    /// Raised only from IGrandFilterGridEvents.OnEditButtonClick. The empty PartEditButtonClick
    /// does not raise it.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public event TOnEditButtonClick OnEditButtonClick;

    /// <summary>
    /// The callbacks are explicit interface implementations, so they are reachable only through the
    /// interface references handed to the native grid. An empty body leaves every ref argument,
    /// such as ASelItem, at the value the native grid passed.
    /// </summary>
    void IGrandFilterGridCallBack.PartBeforeDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string AItems, ref string ASelItem)
    {
    }

    /// <summary>
    /// Its empty body leaves ACanMove as the native grid passed it, so the move decision stays with
    /// the native grid.
    /// </summary>
    void IGrandFilterGridCallBack.PartBeforeMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove)
    {
    }

    void IGrandFilterGridCallBack.PartColMoved(TGridPart AGridPart, int AFromIndex, int AToIndex)
    {
    }

    void IGrandFilterGridCallBack.PartColWidthsChanged(TGridPart AGridPart, int ACol)
    {
    }

    void IGrandFilterGridCallBack.PartDblClick(TGridPart AGridPart)
    {
    }

    void IGrandFilterGridCallBack.PartDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string ASelItem)
    {
    }

    void IGrandFilterGridCallBack.PartEditButtonClick(TGridPart AGridPart, int ACol, int ARow)
    {
    }

    void IGrandFilterGridCallBack.PartExit(TGridPart AGridPart)
    {
    }

    void IGrandFilterGridCallBack.PartFillChanged(TGridPart AGridPart, TGridRect ASrcRect, TGridRect ADesRect)
    {
    }

    /// <summary>
    /// AItems and ADropDownRows stay as the native grid supplied them, since nothing is added here.
    /// </summary>
    void IGrandFilterGridCallBack.PartGetDropDownList(TGridPart AGridPart, int ACol, int ARow, IStringList AItems, ref uint ADropDownRows)
    {
    }

    void IGrandFilterGridCallBack.PartGetEditText(TGridPart AGridPart, int ACol, int ARow, ref string AValue)
    {
    }

    /// <summary>
    /// AItems is passed through as is. A handler adds nodes directly to the native collection, so
    /// nothing needs copying back afterwards.
    /// </summary>
    void IGrandFilterGridCallBack.PartGetTreeViewList(TGridPart AGridPart, int ACol, int ARow, ITreeNodes AItems)
    {
      if (OnGetTreeViewList != null)
      {
        // Column and row are passed on, but AGridPart is not, so handlers cannot tell which grid
        // part asked.
        OnGetTreeViewList(this, new TOnGetTreeViewListEventArgs(ACol, ARow, AItems));
      }
    }

    void IGrandFilterGridCallBack.PartKeyDown(TGridPart AGridPart, ref short Key, TShiftStates Shift)
    {
    }

    void IGrandFilterGridCallBack.PartKeyPress(TGridPart AGridPart, ref char Key)
    {
    }

    void IGrandFilterGridCallBack.PartKeyUp(TGridPart AGridPart, ref short Key, TShiftStates Shift)
    {
    }

    void IGrandFilterGridCallBack.PartMouseDown(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
    {
    }

    void IGrandFilterGridCallBack.PartMouseUp(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
    {
    }

    void IGrandFilterGridCallBack.PartMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
    {
    }

    /// <summary>
    /// The attribute objects are handed over as received. A handler's changes reach the native grid
    /// through those objects, not through a copy-back step.
    /// </summary>
    void IGrandFilterGridCallBack.PartQueryCellAttr(TGridPart AGridPart, int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
    {
      if (OnQueryCellAttribute != null)
      {
        OnQueryCellAttribute(this, new TOnQueryCellAttributeEventArgs(ACol, ARow, ACellAttrs, ACellAttribute));
      }
    }

    /// <summary>
    /// The value is passed by ref and the handler's result is copied back, so a subscriber
    /// changing args.Value sets the text the grid shows, as on the IGrandFilterGridEvents path below.
    /// </summary>
    void IGrandFilterGridCallBack.PartQueryCellValue(TGridPart AGridPart, int ACol, int ARow, ref string AValue)
    {
      // With no subscriber, AValue keeps the text the native grid supplied.
      if (OnQueryCellValue != null)
      {
        var args = new TOnQueryCellValueEventArgs(ACol, ARow, AValue);
        OnQueryCellValue(this, args);
        AValue = args.Value;
      }
    }

    void IGrandFilterGridCallBack.PartQueryColWidthsChanged(TGridPart AGridPart, int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange)
    {
    }

    void IGrandFilterGridCallBack.PartQueryEditHide(TGridPart AGridPart, int ACol, int ARow, string AEditText, ref bool ACanHide, bool AShowErrDialog)
    {
    }

    void IGrandFilterGridCallBack.PartQueryEditorMode(TGridPart AGridPart, int ACol, int ARow, ref bool ACanShow, short AChar)
    {
    }

    void IGrandFilterGridCallBack.PartQueryEditStyle(TGridPart AGridPart, int ACol, int ARow, ref TEditStyle AEditStyle)
    {
    }

    /// <summary>
    /// C# requires an out parameter to be assigned before returning. False is the only value ever
    /// given, and AHasBrother is left unchanged.
    /// </summary>
    void IGrandFilterGridCallBack.PartQueryHasBrother(TGridPart AGridPart, int ARow, ref bool AHasBrother, out bool AHandled)
    {
      AHandled = false;
    }

    void IGrandFilterGridCallBack.PartQueryReadonly(TGridPart AGridPart, int ACol, int ARow, ref bool AReadonly)
    {
    }

    void IGrandFilterGridCallBack.PartQueryRowLevel(TGridPart AGridPart, int ARow, ref byte ALevel)
    {
    }

    /// <summary>
    /// Here AHandled is ref, not out, so it keeps whatever value the native grid passed in.
    /// </summary>
    void IGrandFilterGridCallBack.PartQueryRowParent(TGridPart AGridPart, int ARow, ref int AParentRow, ref bool AHandled)
    {
    }

    void IGrandFilterGridCallBack.PartResize(TGridPart AGridPart)
    {
    }

    void IGrandFilterGridCallBack.PartRowHeightsChanged(TGridPart AGridPart, int ARow)
    {
    }

    void IGrandFilterGridCallBack.PartTopLeftChanged(TGridPart AGridPart)
    {
    }

    void IGrandFilterGridCallBack.PartUpdateRowExpanded(TGridPart AGridPart, int ARow, bool AExpanded)
    {
    }

    void IGrandFilterGridCallBack.PartClick(TGridPart AGridPart)
    {
    }

    /// <summary>
    /// Although AHandled is ref here, it is explicitly reset to false on every call, whatever value
    /// came in.
    /// </summary>
    void IGrandFilterGridCallBack.GridDoVertBarChanged(bool AShow, ref bool AHandled)
    {
      AHandled = false;
    }

    void IGrandFilterGridCallBack.HeaderGridDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState, ref bool AHandled)
    {
    }

    void IGrandFilterGridEvents.OnClick()
    {
    }

    void IGrandFilterGridEvents.OnColumnMoved(int AFromIndex, int AToIndex)
    {
    }

    void IGrandFilterGridEvents.OnColWidthsChanged(int ACol)
    {
    }

    void IGrandFilterGridEvents.OnDblClick()
    {
    }

    void IGrandFilterGridEvents.OnDrawColSizingLine(int ASizingPos)
    {
    }

    void IGrandFilterGridEvents.OnDrawRowSizingLine(int ASizingPos)
    {
    }

    void IGrandFilterGridEvents.OnDropDownListSelected(int ACol, int ARow, string ASelItem)
    {
    }

    /// <summary>
    /// This is the only place OnEditButtonClick is raised. Column and row reach the handler, and
    /// nothing is returned to the native grid.
    /// </summary>
    void IGrandFilterGridEvents.OnEditButtonClick(int ACol, int ARow)
    {
      if (OnEditButtonClick != null)
      {
        OnEditButtonClick(this, new TOnEditButtonClickEventArgs(ACol, ARow));
      }
    }

    void IGrandFilterGridEvents.OnEditorModeChanged()
    {
    }

    void IGrandFilterGridEvents.OnGetEditMask(int ACol, int ARow, ref string AValue)
    {
    }

    void IGrandFilterGridEvents.OnGetEditText(int ACol, int ARow, ref string AValue)
    {
    }

    void IGrandFilterGridEvents.OnInplaceEditChanged(int ACol, int ARow, string AText)
    {
    }

    void IGrandFilterGridEvents.OnKeyPress(ref short Key)
    {
    }

    /// <summary>
    /// Same behaviour as PartQueryCellValue, so one subscriber can be called from either native
    /// path. The arguments carry no indication of which path made the call.
    /// </summary>
    void IGrandFilterGridEvents.OnQueryCellValue(int ACol, int ARow, ref string AValue)
    {
      if (OnQueryCellValue != null)
      {
        var args = new TOnQueryCellValueEventArgs(ACol, ARow, AValue);
        OnQueryCellValue(this, args);
        AValue = args.Value;
      }
    }

    void IGrandFilterGridEvents.OnQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange)
    {
    }

    void IGrandFilterGridEvents.OnQueryEditHide(int ACol, int ARow, string AEditText, ref bool ACanHide)
    {
    }

    void IGrandFilterGridEvents.OnQueryEditorMode(int ACol, int ARow, ref bool ACanShow, short AChar)
    {
    }

    /// <summary>
    /// Only this path raises OnQueryEditStyle, since PartQueryEditStyle is empty. The handler's
    /// EditStyle is copied back into the ref. With no subscriber, the native default stays.
    /// </summary>
    void IGrandFilterGridEvents.OnQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle)
    {
      if (OnQueryEditStyle != null)
      {
        var args = new TOnQueryEditStyleEventArgs(ACol, ARow, AEditStyle);
        OnQueryEditStyle(this, args);
        // The value is copied back even if the handler did not touch it, which leaves it unchanged
        // in that case.
        AEditStyle = args.EditStyle;
      }
    }

    void IGrandFilterGridEvents.OnQueryListStyle(int ACol, int ARow, ref TListBoxStyle AListStyle, ref int AItemHeight)
    {
    }

    void IGrandFilterGridEvents.OnQueryReadOnly(int ACol, int ARow, ref bool AReadOnly)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowChange(int ARow, ref bool ACanChange)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowExpanded(int ARow, ref bool AExpanded)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowHeightsChanged(int ARow, int AOldHeight, int ANewHeight, ref bool ACanChange)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowLevel(int ARow, ref byte ALevel)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled)
    {
    }

    void IGrandFilterGridEvents.OnQueryRowStyle(int ARow, ref TRowStyle ARowStyle)
    {
    }

    void IGrandFilterGridEvents.OnQuerySpecRegion(int X, int Y, ref bool ASpec)
    {
    }

    void IGrandFilterGridEvents.OnQueryVectorGraphCellHeight(int ACol, int ARow, ref int ACellHeight)
    {
    }

    void IGrandFilterGridEvents.OnQueryVectorGraphCellWidth(int ACol, int ARow, ref int ACellWidth)
    {
    }

    void IGrandFilterGridEvents.OnResize()
    {
    }

    void IGrandFilterGridEvents.OnRowHeightsChanged(int ARow)
    {
    }

    void IGrandFilterGridEvents.OnRowMoved(int AFromIndex, int AToIndex)
    {
    }

    void IGrandFilterGridEvents.OnSelectCell(int ACol, int ARow, ref bool ACanSelect)
    {
    }

    void IGrandFilterGridEvents.OnTopLeftChanged()
    {
    }

    void IGrandFilterGridEvents.OnUpdateCellValue(int ACol, int ARow, string AValue)
    {
    }

    void IGrandFilterGridEvents.OnUpdateRowExpanded(int ARow, bool AExpanded)
    {
    }

    void IGrandFilterGridEvents.OnCreateHeaderGrid()
    {
    }

    void IGrandFilterGridEvents.OnCreateFooterGrid()
    {
    }

    /// <summary>
    /// Called on every Resize after OnCreateControl. It keeps the native child window the same size
    /// as the control, anchored at its top-left corner.
    /// </summary>
    private void DoResizeGrid(object sender, EventArgs e)
    {
      NativeGrid.SetBounds(0, 0, this.Width, this.Height);
    }
  }
  /// <summary>
  /// GrandGrid 事件参数
  /// </summary>
  public class TGrandGridEventArgs : EventArgs, IDisposable
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    public void Dispose()
    {
    }
  }

  /// <summary>
  /// TOnQueryCellValue CallBack 回调函数参数
  /// </summary>
  public class TOnQueryCellValueEventArgs : EventArgs
  {
    /// <summary>
    /// Column and row have private setters, so handlers can read them but not redirect the query to
    /// another cell.
    /// </summary>
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// The only writable member. Its final value becomes the cell text after the handler returns.
    /// </summary>
    public string Value { get; set; }
    public TOnQueryCellValueEventArgs(int ACol, int ARow, string AValue)
    {
      Col = ACol;
      Row = ARow;
      Value = AValue;
    }
  }

  /// <summary>
  /// TOnQueryCellAttribute CallBack 回调函数参数
  /// </summary>
  public class TOnQueryCellAttributeEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// Holds the value exactly as the native grid passed it to PartQueryCellAttr.
    /// </summary>
    public TCellAttributes CellAttrs { get; private set; }
    /// <summary>
    /// Holds the same reference the native grid passed, so changes made through it act on the
    /// native grid's attribute object.
    /// </summary>
    public ICellAttribute CellAttribute { get; private set; }
    public TOnQueryCellAttributeEventArgs(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
    {
      Col = ACol;
      Row = ARow;
      CellAttrs = ACellAttrs;
      CellAttribute = ACellAttribute;
    }
  }

  /// <summary>
  /// TOnQueryEditStyle CallBack 回调函数参数
  /// </summary>
  public class TOnQueryEditStyleEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// Writable so a handler can pick the style. OnQueryEditStyle reads it back into the native ref
    /// parameter.
    /// </summary>
    public TEditStyle EditStyle { get; set; }

    public TOnQueryEditStyleEventArgs(int ACol, int ARow, TEditStyle AEditStyle)
    {
      Col = ACol;
      Row = ARow;
      EditStyle = AEditStyle;
    }
  }


  /// <summary>
  /// TOnGetTreeViewList CallBack 回调函数参数
  /// </summary>
  public class TOnGetTreeViewListEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// The same node collection the native grid passed. The handler populates it in place.
    /// </summary>
    public ITreeNodes Items { get; private set; }
    public TOnGetTreeViewListEventArgs(int ACol, int ARow, ITreeNodes AItems)
    {
      Col = ACol;
      Row = ARow;
      Items = AItems;
    }
  }

  /// <summary>
  /// TOnEditButtonClick CallBack 回调函数参数
  /// </summary>
  public class TOnEditButtonClickEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    public TOnEditButtonClickEventArgs(int ACol, int ARow)
    {
      Col = ACol;
      Row = ARow;
    }
  }

  /// <summary>
  /// TOnQueryEditHide CallBack 回调函数参数
  /// </summary>
  public class TOnQueryEditHideEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    public string EditText { get; private set; }
    /// <summary>
    /// The constructor takes the starting value, so a handler sees the proposed answer and may
    /// overwrite it.
    /// </summary>
    public bool CanHide { get; set; }
    public TOnQueryEditHideEventArgs(int ACol, int ARow, string AEditText, bool ACanHide)
    {
      Col = ACol;
      Row = ARow;
      EditText = AEditText;
      CanHide = ACanHide;
    }
  }

  /// <summary>
  /// TOnQueryReadOnly CallBack 回调函数参数
  /// </summary>
  public class TOnQueryReadOnlyEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// The constructor seeds the starting value, and a handler may overwrite it.
    /// </summary>
    public bool ReadOnly { get; set; }
    public TOnQueryReadOnlyEventArgs(int ACol, int ARow, bool AReadOnly)
    {
      Col = ACol;
      Row = ARow;
      ReadOnly = AReadOnly;
    }
  }
  /// <summary>
  /// TOnUpdateCellValue CallBack 回调函数参数
  /// </summary>
  public class TOnUpdateCellValueEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    public string Value { get; private set; }
    public TOnUpdateCellValueEventArgs(int ACol, int ARow, string AValue)
    {
      Col = ACol;
      Row = ARow;
      Value = AValue;
    }
  }
  /// <summary>
  /// TOnQueryRowLevel CallBack 回调函数参数
  /// </summary>
  public class TOnQueryRowLevelEventArgs : EventArgs
  {
    public int Row { get; private set; }
    /// <summary>
    /// A byte, so levels range from 0 to 255. Its initial value comes from the constructor.
    /// </summary>
    public Byte Level { get; set; }
    public TOnQueryRowLevelEventArgs(int ARow, Byte ALevel)
    {
      Row = ARow;
      Level = ALevel;
    }
  }
  /// <summary>
  /// TOnMoveCurrent CallBack 回调函数参数
  /// </summary>
  public class TOnMoveCurrentEventArgs : EventArgs
  {
    /// <summary>
    /// The move arguments are read-only, so a handler can observe the old and new positions and the
    /// reason, but cannot change them.
    /// </summary>
    public TGridCoord OldCurrent { get; private set; }
    public TGridCoord NewCurrent { get; private set; }
    public TMoveReason MoveReason { get; private set; }
    public TOnMoveCurrentEventArgs(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
    {
      OldCurrent = AOldCurrent;
      NewCurrent = ANewCurrent;
      MoveReason = AMoveReason;
    }
  }
  /// <summary>
  /// TOnKeyDown CallBack 回调函数参数
  /// </summary>
  public class TOnKeyDownEventArgs : EventArgs
  {
    public short Key { get; set; }
    public TShiftStates Shift { get; private set; }
    /// <summary>
    /// AKey is copied into the Key property. Changing Key does not write through to the caller's
    /// variable, so a caller must read Key back after the handler runs.
    /// </summary>
    public TOnKeyDownEventArgs(ref short AKey, TShiftStates AShift)
    {
      Key = AKey;
      Shift = AShift;
    }
  }
  /// <summary>
  /// TOnKeyUp CallBack 回调函数参数
  /// </summary>
  public class TOnKeyUpEventArgs : EventArgs
  {
    public short Key { get; set; }
    public TShiftStates Shift { get; private set; }
    /// <summary>
    /// Like TOnKeyDownEventArgs, Key holds a copy of AKey. Changes made by a handler must be read
    /// back from the property.
    /// </summary>
    public TOnKeyUpEventArgs(ref short AKey, TShiftStates AShift)
    {
      Key = AKey;
      Shift = AShift;
    }
  }
  /// <summary>
  /// TOnMouseDown CallBack 回调函数参数
  /// </summary>
  public class TOnMouseDownEventArgs : EventArgs
  {
    public TMouseButton Button { get; private set; }
    public TShiftStates Shift { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }
    /// <summary>
    /// Button, shift state and coordinates are all fixed at construction and read-only afterwards.
    /// </summary>
    public TOnMouseDownEventArgs(TMouseButton AButton, TShiftStates AShift, int AX, int AY)
    {
      Button = AButton;
      Shift = AShift;
      X = AX;
      Y = AY;
    }
  }
  /// <summary>
  /// TOnMouseUp CallBack 回调函数参数
  /// </summary>
  public class TOnMouseUpEventArgs : EventArgs
  {
    public TMouseButton Button { get; private set; }
    public TShiftStates Shift { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }
    public TOnMouseUpEventArgs(TMouseButton AButton, TShiftStates AShift, int AX, int AY)
    {
      Button = AButton;
      Shift = AShift;
      X = AX;
      Y = AY;
    }
  }
  /// <summary>
  /// TOnQueryEditorMode CallBack 回调函数参数
  /// </summary>
  public class TOnQueryEditorModeEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    public bool CanShow { get; set; }
    /// <summary>
    /// The constructor supplies the starting value, and a handler may overwrite CanShow.
    /// </summary>
    public TOnQueryEditorModeEventArgs(int ACol, int ARow, Boolean canShow)
    {
      Col = ACol;
      Row = ARow;
      CanShow = canShow;
    }
  }
  /// <summary>
  /// TOnGetDropDownList CallBack 回调函数参数
  /// </summary>
  public class TOnGetDropDownListEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// A reference to the caller's list, so a handler can add items to it directly.
    /// </summary>
    public IStringList Items { get; private set; }
    /// <summary>
    /// The setter is private, so handlers can only read the row count supplied at construction.
    /// </summary>
    public uint DropDownRows { get; private set; }
    public TOnGetDropDownListEventArgs(int ACol, int ARow, IStringList AItems, uint ADropDownRows)
    {
      Col = ACol;
      Row = ARow;
      Items = AItems;
      DropDownRows = ADropDownRows;
    }

  }
  /// <summary>
  /// TOnDropDownListSelected CallBack 回调函数参数
  /// </summary>
  public class TOnDropDownListSelectedEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// SelItem is read-only: it reports the item that was picked.
    /// </summary>
    public string SelItem { get; private set; }
    public TOnDropDownListSelectedEventArgs(int ACol, int ARow, string ASelItem)
    {
      Col = ACol;
      Row = ARow;
      SelItem = ASelItem;
    }
  }
  /// <summary>
  /// TOnGetEditText CallBack 回调函数参数
  /// </summary>
  public class TOnGetEditTextEventArgs : EventArgs
  {
    public int Col { get; private set; }
    public int Row { get; private set; }
    /// <summary>
    /// Writable so a handler can replace the edit text. The initial value comes from the
    /// constructor.
    /// </summary>
    public string Value { get; set; }
    public TOnGetEditTextEventArgs(int ACol, int ARow, string value)
    {
      Col = ACol;
      Row = ARow;
      Value = value;
    }
  }
}
