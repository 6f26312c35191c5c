/*
 * Wraps a native grid object in a WinForms control. Almost every property and method forwards
 * straight to NativeGrid, which holds the grid's state; the control itself keeps only the managed
 * ImageList. The constructor gets the grid from GrandGridFactory and registers this control as
 * both its CallBack and its Events sink, so the grid calls back through the explicit
 * IGrandViewGridEvents members, which turn some of those calls into public events. Query callbacks
 * copy their ref value into an args object, raise the event, then copy the value back. The grid
 * gets its parent window and bounds in OnCreateControl and is detached and released in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ToolboxBitmap(typeof(DataGrid))]
    [Designer("Braletor.BRITETIX.Design.GrandViewGridDesigner")]
    [ToolboxItem(true), DesignTimeVisible(true)]
    public class GrandViewGrid : Control, IGrandViewGridCallBack, IGrandViewGridEvents
    {
        /// <summary>
        /// Holds all grid state. It is set in the constructor and becomes null after Dispose, so
        /// any forwarding member used after disposal throws NullReferenceException.
        /// </summary>
        private IGrandViewGrid NativeGrid;
        /// <summary>
        /// Kept so the ImageList getter can return the managed object, because the native grid is
        /// given only the list's handle.
        /// </summary>
        ImageList FImageList;

        #region Inner Elements
        /// <summary>
        /// Delegate for the OnQueryRowLevel event. The other event delegate types used below come
        /// from Braletor.BRITETIX.Core.
        /// </summary>
        public delegate void TOnQueryRowLevelEventHandler(Object sender, TOnQueryRowLevelEventArgs e);
        #endregion

        #region Editor methods
        /// <summary>
        /// Forwards to the native grid with no veto check. The EditorMode setter calls it only
        /// after CanEditHide has agreed.
        /// </summary>
        public virtual void HideEditor()
        {
            NativeGrid.HideEditor();
        }

        public virtual void CancelEditor()
        {
            NativeGrid.CancelEditor();
        }
        /// <summary>
        /// Does nothing when no editor is shown. When the check passes, assigning EditorMode =
        /// false runs CanEditHide a second time inside the setter before HideEditor is called.
        /// </summary>
        public virtual void EndEdit()
        {
            if (EditorMode)
            {
                bool canHide = CanEditHide();
                if (canHide) EditorMode = false;
            }
        }

        /// <summary>
        /// Returns true at once when the native editor is not shown, so callers treat "no editor"
        /// as "may hide". Otherwise the native grid's own answer is returned unchanged.
        /// </summary>
        public virtual bool CanEditHide()
        {
            bool canHide = true;
            if (NativeGrid.EditorMode)
                canHide = NativeGrid.CanEditHide();
            return canHide;
        }
        #endregion

        #region Public method
        /// <summary>
        /// Moves the current cell in one call. SelectRow below uses this to jump to a row.
        /// </summary>
        public void SetColRow(int col, int row)
        {
            NativeGrid.SetColRow(col, row);
        }

        /// <summary>
        /// Converts the grid's edge-based rectangle into a Rectangle's origin plus size. For
        /// example, Left 10, Top 20, Right 110, Bottom 45 gives Rectangle(10, 20, 100, 25).
        /// </summary>
        public Rectangle CellRect(int ACol, int ARow)
        {
            TGridRect r = NativeGrid.CellRect(ACol, ARow);
            return new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
        }

        public ISelections Selections
        {
            get { return NativeGrid.Selections; }
        }

        public bool Flat
        {
            get { return NativeGrid.Flat; }
            set { NativeGrid.Flat = value; }
        }

        public bool ReadOnly
        {
            get { return NativeGrid.ReadOnly; }
            set { NativeGrid.ReadOnly = value; }
        }

        /// <summary>
        /// Gives callers the raw native interface for members this wrapper does not expose. It is
        /// hidden from the designer and from serialization because it is runtime-only.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGrandViewGrid GridIntf
        {
            get
            {
                return NativeGrid;
            }
        }

        [Category("外观"),
        Description("网格控件的选项")]
        public TGridOptions Options
        {
            get { return NativeGrid.Options; }
            set { NativeGrid.Options = value; }
        }
        #endregion

        public int Col
        {
            get { return NativeGrid.Col; }
            set { NativeGrid.Col = value; }
        }

        public int Row
        {
            get { return NativeGrid.Row; }
            set { NativeGrid.Row = value; }
        }

        #region 外观类别

        [Category("外观"),
        Description("网格控件的固定行数")]
        public int FixedRows
        {
            get { return NativeGrid.FixedRows; }
            set { NativeGrid.FixedRows = value; }
        }

        [Category("外观"),
        Description("网格控件的固定列数")]
        public int FixedCols
        {
            get { return NativeGrid.FixedCols; }
            set { NativeGrid.FixedCols = value; }
        }

        [Category("外观"),
        Description("网格控件的列数"),
        DefaultValue(5)]
        public int ColCount
        {
            get { return NativeGrid.ColCount; }
            set { NativeGrid.ColCount = value; }
        }

        public int GetColWidths(int ACol)
        {
            return NativeGrid.GetColWidths(ACol);
        }

        // 列宽度
        public void SetColWidths(int ACol, int AWidth)
        {
            NativeGrid.SetColWidths(ACol, AWidth);
        }

        // 行高度
        public int GetRowHeights(int ARow)
        {
            return NativeGrid.GetRowHeights(ARow);
        }

        public void SetRowHeights(int ARow, int AHeight)
        {
            NativeGrid.SetRowHeights(ARow, AHeight);
        }

        // 网格操作快速方法
        public void SelectRow(int ARow)
        {
            // Always places the current cell in column 1 of the given row, whatever column was
            // current before.
            NativeGrid.SetColRow(1, ARow);
        }


        public void FocusCell(int ACol, int ARow)
        {
            // Moves the native focus cell first and then gives keyboard focus to the native grid.
            NativeGrid.FocusCell(ACol, ARow, true);
            NativeGrid.SetFocus();
        }

        public void SetRowExpand(int ARow)
        {
            NativeGrid.Expand(ARow, true);
        }

        [Category("外观"),
        Description("网格控件的行数"),
        DefaultValue(5)]
        public int RowCount
        {
            get { return NativeGrid.RowCount; }
            set { NativeGrid.RowCount = value; }
        }

        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ImageList ImageList
        {
            get { return FImageList; }
            // A null list clears the native grid's image handle by passing IntPtr.Zero. Otherwise
            // reading ImageList.Handle creates the list's Win32 handle if it does not exist yet,
            // and that handle is passed on.
            set
            {
                FImageList = value;
                if (FImageList == null)
                    NativeGrid.ImageListHandle = IntPtr.Zero;
                else
                    NativeGrid.ImageListHandle = FImageList.Handle;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// These events are raised only by the explicit IGrandViewGridEvents members below that
        /// test them for null. Each is raised on the thread that makes the native callback.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryCellValue OnQueryCellValue;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryCellAttribute OnQueryCellAttribute;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryEditStyle OnQueryEditStyle;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnGetTreeViewList OnGetTreeViewList;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnEditButtonClick OnEditButtonClick;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryEditHide OnQueryEditHide;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryReadOnly OnQueryReadOnly;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnUpdateCellValue OnUpdateCellValue;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryEditMode OnQueryEditorMode;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnGetDropDownList OnGetDropDownList;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnDropDownListSelected OnDropDownListSelected;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnGetEditText OnGetEditText;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnQueryRowLevelEventHandler OnQueryRowLevel;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnMoveCurrentEventHandler OnMoveCurrent;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnKeyDownEventHandler OnKeyDown;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnKeyUpEventHandler OnKeyUp;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnMouseDownEventHandler OnMouseDown;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnMouseUpEventHandler OnMouseUp;
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TOnDblClickEventHandler OnDblClick;
        #endregion


        #region IGrandViewGridEvents Members

        /// <summary>
        /// Explicit interface implementations can be reached only through an IGrandViewGridEvents
        /// reference, such as the one the native grid holds through Events. They do not show on the
        /// control's public surface.
        /// </summary>
        void IGrandViewGridEvents.OnDrawColSizingLine(int ASizingPos)
        {
        }

        void IGrandViewGridEvents.OnDrawRowSizingLine(int ASizingPos)
        {
        }

        /// <summary>
        /// Returns without changing AValue, so the grid keeps the text it passed in.
        /// </summary>
        void IGrandViewGridEvents.OnGetEditText(int ACol, int ARow, ref string AValue)
        {
            return;
        }

        void IGrandViewGridEvents.OnInplaceEditChanged(int ACol, int ARow, string AText)
        {
        }

        /// <summary>
        /// ACellAttribute is passed to handlers as the same object, so any changes a handler makes
        /// to it are visible to the grid. Nothing is copied back.
        /// </summary>
        void IGrandViewGridEvents.OnQueryCellAttribute(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
        {
            if (OnQueryCellAttribute != null)
                OnQueryCellAttribute(this, new TOnQueryCellAttributeEventArgs(ACol, ARow, ACellAttrs, ACellAttribute));
        }

        void IGrandViewGridEvents.OnUpdateCellAttribute(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
        {
            return;
        }

        /// <summary>
        /// If there are no subscribers, AValue stays as the grid passed it. If a handler sets
        /// e.Value to "12", the grid receives "12". The last handler to write e.Value wins.
        /// </summary>
        void IGrandViewGridEvents.OnQueryCellValue(int ACol, int ARow, ref string AValue)
        {
            if (OnQueryCellValue != null)
            {
                TOnQueryCellValueEventArgs e = new TOnQueryCellValueEventArgs(ACol, ARow, AValue);
                OnQueryCellValue(this, e);
                AValue = e.Value;
            }
        }

        /// <summary>
        /// ACanChange is left unchanged, so the value the grid passed in decides whether the width
        /// change goes ahead.
        /// </summary>
        void IGrandViewGridEvents.OnQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange)
        {
            return;
        }

        void IGrandViewGridEvents.OnQueryRowExpanded(int ARow, ref bool AExpanded)
        {
            return;
        }

        void IGrandViewGridEvents.OnQueryRowHeightsChanged(int ARow, int AOldHeight, int ANewHeight, ref bool ACanChange)
        {
            return;
        }

        /// <summary>
        /// ALevel is a byte, so the level a handler can return is limited to 0 to 255 by the args
        /// type.
        /// </summary>
        void IGrandViewGridEvents.OnQueryRowLevel(int ARow, ref byte ALevel)
        {
            if (OnQueryRowLevel != null)
            {
                TOnQueryRowLevelEventArgs e = new TOnQueryRowLevelEventArgs(ARow, ALevel);
                OnQueryRowLevel(this, e);
                ALevel = e.Level;
            }
        }

        /// <summary>
        /// Notification only. The old and new coordinates and the reason are handed to handlers,
        /// and nothing is returned to the grid.
        /// </summary>
        void IGrandViewGridEvents.OnMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
        {
            if (OnMoveCurrent != null)
            {
                TOnMoveCurrentEventArgs e = new TOnMoveCurrentEventArgs(AOldCurrent, ANewCurrent, AMoveReason);
                OnMoveCurrent(this, e);
            }
        }

        void IGrandViewGridEvents.OnQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled)
        {
            return;
        }

        void IGrandViewGridEvents.OnQueryRowStyle(int ARow, ref TRowStyle ARowStyle)
        {
        }

        void IGrandViewGridEvents.OnQueryVectorGraphCellHeight(int ACol, int ARow, ref int ACellHeight)
        {
        }

        void IGrandViewGridEvents.OnQueryVectorGraphCellWidth(int ACol, int ARow, ref int ACellWidth)
        {
        }

        /// <summary>
        /// Handlers receive the new text after the grid has committed it. There is no ref
        /// parameter, so they cannot reject or alter it here.
        /// </summary>
        void IGrandViewGridEvents.OnUpdateCellValue(int ACol, int ARow, string AValue)
        {
            if (OnUpdateCellValue != null)
                OnUpdateCellValue(this, new TOnUpdateCellValueEventArgs(ACol, ARow, AValue));
        }

        void IGrandViewGridEvents.OnUpdateRowExpanded(int ARow, bool AExpanded)
        {
        }

        void IGrandViewGridEvents.OnClick()
        {
        }

        void IGrandViewGridEvents.OnColWidthsChanged(int ACol)
        {
        }

        /// <summary>
        /// Raised with only the sender, because the native callback carries no coordinates or
        /// buttons.
        /// </summary>
        void IGrandViewGridEvents.OnDblClick()
        {
            if (OnDblClick != null)
                OnDblClick(this);
        }

        /// <summary>
        /// Passes the chosen item text through unchanged. No result flows back to the grid.
        /// </summary>
        void IGrandViewGridEvents.OnDropDownListSelected(int ACol, int ARow, string ASelItem)
        {
            if (OnDropDownListSelected != null)
            {
                TOnDropDownListSelectedEventArgs e = new TOnDropDownListSelectedEventArgs(ACol, ARow, ASelItem);
                OnDropDownListSelected(this, e);
            }
        }

        void IGrandViewGridEvents.OnEditButtonClick(int ACol, int ARow)
        {
            if (OnEditButtonClick != null)
                OnEditButtonClick(this, new TOnEditButtonClickEventArgs(ACol, ARow));
        }

        void IGrandViewGridEvents.OnEditorModeChanged()
        {
        }

        void IGrandViewGridEvents.OnKeyPress(ref short Key)
        {
        }

        /// <summary>
        /// ACanHide goes round through e.CanHide. If the grid passes true and a handler sets
        /// e.CanHide = false, ACanHide comes back false.
        /// </summary>
        void IGrandViewGridEvents.OnQueryEditHide(int ACol, int ARow, string AEditText, ref bool ACanHide)
        {
            if (OnQueryEditHide != null)
            {
                TOnQueryEditHideEventArgs e = new TOnQueryEditHideEventArgs(ACol, ARow, AEditText, ACanHide);
                OnQueryEditHide(this, e);
                ACanHide = e.CanHide;
            }
        }

        /// <summary>
        /// Only ACanShow goes round through the args object. A handler can block the editor by
        /// setting e.CanShow to false.
        /// </summary>
        void IGrandViewGridEvents.OnQueryEditorMode(int ACol, int ARow, ref bool ACanShow, short AChar)
        {
            if (OnQueryEditorMode != null)
            {
                TOnQueryEditorModeEventArgs e = new TOnQueryEditorModeEventArgs(ACol, ARow, ACanShow);
                OnQueryEditorMode(this, e);
                ACanShow = e.CanShow;
            }
        }

        /// <summary>
        /// The edit style the grid proposes is placed in e.EditStyle. Whatever a handler leaves
        /// there is written back to AEditStyle.
        /// </summary>
        void IGrandViewGridEvents.OnQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle)
        {
            if (OnQueryEditStyle != null)
            {
                TOnQueryEditStyleEventArgs e = new TOnQueryEditStyleEventArgs(ACol, ARow, AEditStyle);
                OnQueryEditStyle(this, e);
                AEditStyle = e.EditStyle;
            }
        }

        void IGrandViewGridEvents.OnQueryListStyle(int ACol, int ARow, ref TListBoxStyle AListStyle, ref int AItemHeight)
        {
            return;
        }

        /// <summary>
        /// With no subscribers, AReadOnly keeps the grid's incoming value. Otherwise the value
        /// comes from e.ReadOnly after all handlers have run.
        /// </summary>
        void IGrandViewGridEvents.OnQueryReadOnly(int ACol, int ARow, ref bool AReadOnly)
        {
            if (OnQueryReadOnly != null)
            {
                TOnQueryReadOnlyEventArgs e = new TOnQueryReadOnlyEventArgs(ACol, ARow, AReadOnly);
                OnQueryReadOnly(this, e);
                AReadOnly = e.ReadOnly;
            }
        }

        void IGrandViewGridEvents.OnQueryRowChange(int ARow, ref bool ACanChange)
        {
        }

        void IGrandViewGridEvents.OnQuerySpecRegion(int X, int Y, ref bool ASpec)
        {
        }

        void IGrandViewGridEvents.OnRowHeightsChanged(int ARow)
        {
        }

        void IGrandViewGridEvents.OnColumnMoved(int AFromIndex, int AToIndex)
        {
        }

        void IGrandViewGridEvents.OnGetEditMask(int ACol, int ARow, ref string AValue)
        {
        }
        
        void IGrandViewGridEvents.OnRowMoved(int AFromIndex, int AToIndex)
        {
        }

        void IGrandViewGridEvents.OnTopLeftChanged()
        {
        }

        void IGrandViewGridEvents.OnSelectCell(int ACol, int ARow, ref bool ACanSelect)
        {
        }

        void IGrandViewGridEvents.OnResize()
        {
        }

        /// <summary>
        /// AItems is handed over as the grid's own node collection, so handlers fill it in place
        /// and nothing needs copying back.
        /// </summary>
        void IGrandViewGridEvents.OnGetTreeViewList(int ACol, int ARow, ITreeNodes AItems)
        {
            if (OnGetTreeViewList != null)
                OnGetTreeViewList(this, new TOnGetTreeViewListEventArgs(ACol, ARow, AItems));
        }

        /// <summary>
        /// Handlers add entries to AItems directly. Only the row count for the drop-down is copied
        /// back through e.DropDownRows.
        /// </summary>
        void IGrandViewGridEvents.OnGetDropDownList(int ACol, int ARow, IStringList AItems, ref uint ADropDownRows)
        {
            if (OnGetDropDownList != null)
            {
                TOnGetDropDownListEventArgs e = new TOnGetDropDownListEventArgs(ACol, ARow, AItems, ADropDownRows);
                OnGetDropDownList(this, e);
                ADropDownRows = e.DropDownRows;
            }
        }

        void IGrandViewGridEvents.OnKeyDown(ref short AKey, TShiftStates AShift)
        {
            if (OnKeyDown != null)
            {
                // The key is passed by ref into the args constructor. Whether a handler's change
                // reaches AKey depends on TOnKeyDownEventArgs, and nothing is assigned back here.
                TOnKeyDownEventArgs e = new TOnKeyDownEventArgs(ref AKey, AShift);
                OnKeyDown(this, e);
            }
        }

        void IGrandViewGridEvents.OnKeyUp(ref short AKey, TShiftStates AShift)
        {
            if (OnKeyUp != null)
            {
                TOnKeyUpEventArgs e = new TOnKeyUpEventArgs(ref AKey, AShift);
                OnKeyUp(this, e);
            }
        }

        void IGrandViewGridEvents.OnMouseDown(TMouseButton AButton, TShiftStates AShift, int AX, int AY)
        {
            if (OnMouseDown != null)
            {
                // Coordinates and shift state are passed through as the native grid reports them,
                // with no conversion to MouseEventArgs.
                TOnMouseDownEventArgs e = new TOnMouseDownEventArgs(AButton, AShift, AX, AY);
                OnMouseDown(this, e);
            }
        }

        void IGrandViewGridEvents.OnMouseUp(TMouseButton AButton, TShiftStates AShift, int AX, int AY)
        {
            if (OnMouseUp != null)
            {
                TOnMouseUpEventArgs e = new TOnMouseUpEventArgs(AButton, AShift, AX, AY);
                OnMouseUp(this, e);
            }
        }

        #endregion    

        /// <summary>
        /// There is no cached state: the getter reads the native grid each time. It is hidden from
        /// serialization, so designer-generated code never sets it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditorMode
        {
            get
            {
                bool ret = NativeGrid.EditorMode;
                return ret;
            }
            set
            {
                // Returns early when the mode already matches, so showing an open editor or hiding
                // a closed one does nothing.
                if (EditorMode == value)
                    return;

                if (value == true)
                {
                    // Showing the editor goes straight to the native grid without any
                    // CanEditHide-style check.
                    NativeGrid.EditorMode = true;
                }
                else if (value == false)
                {
                    // If CanEditHide returns false, the editor stays shown, no error is raised,
                    // and a later read of EditorMode still returns true.
                    if (CanEditHide())
                        this.HideEditor();
                }
            }
        }


        public GrandViewGrid()
            : base()
        {
            // The grid is created with no parent window (IntPtr.Zero), because this control has no
            // handle yet. The parent is assigned in OnCreateControl.
            NativeGrid = GrandGridFactory.Instance.CreateViewGrid(IntPtr.Zero);
            // Both callback interfaces point at this control, and it must stay alive while the
            // grid can still call back. Dispose clears both before releasing the grid.
            NativeGrid.CallBack = this;
            NativeGrid.Events = this;
        }

        protected override void Dispose(bool disposing)
        {
            if (NativeGrid != null)
            {
                // The callback links are cleared before the grid is released, so the grid holds no
                // reference back to this control during or after its release.
                NativeGrid.CallBack = null;
                NativeGrid.Events = null;
                // DisposeObject releases a COM grid (or disposes a managed one); NativeGrid is set to
                // null afterwards so a second Dispose call skips this block.
                Braletor.Common.GrandSysUtils.DisposeObject(NativeGrid, false);
                NativeGrid = null;
            }
            base.Dispose(disposing);
        }


        protected override Size DefaultSize
        {
            get
            {
                // A grid dropped from the toolbox with no explicit size starts 360 pixels wide and
                // 100 high.
                return new Size(360, 100);
            }
        }

        /// <summary>
        /// The handle exists only once the control has been created, so parenting the native grid
        /// has to wait until this point.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Trace.Assert(NativeGrid != null);
            NativeGrid.ParentWindow = this.Handle;
            // The grid fills the whole control from its top-left corner; for example, a 360×100
            // control gives bounds 0, 0, 360, 100.
            NativeGrid.SetBounds(0, 0, Width, Height);
            // Hooked up here rather than in the constructor, so no resize reaches the grid before
            // it has a parent window.
            Resize += new EventHandler(DoResizeGrid);
        }

        /// <summary>
        /// Re-applies the full-size bounds on every Resize, so the native grid always covers the
        /// control exactly.
        /// </summary>
        private void DoResizeGrid(object sender, EventArgs e)
        {
            NativeGrid.SetBounds(0, 0, Width, Height);
        }

    }
}
