using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Braletor.Common;


namespace Braletor.BRITETIX.WinForm.Grids
{
	/// <summary>
	/// 窗体表格控件基类
	/// </summary>
	public class GSPDBCustomGrid: System.Windows.Forms.Control, IGSPComponent, IGSPComponentStateSetter
	{
		#region 常量
		private static readonly object EventEditButtonClick = new object();

		public const int GM_FocusRecord = 0xBD1;

		public const int GM_Rebind = 0xBD2;
		#endregion

		#region 变量定义
		public IGrandFilterGrid NativeGrid ;

		protected ImageList _ImageList ;
		private bool _AutoFetchCommand;

		/// <summary>
		/// 是否已经激活
		/// </summary>
		protected bool _Active ;

		/// <summary>
		/// 是否已经加载完成
		/// </summary>
		protected bool _Loaded ;

		/// <summary>
		/// 事件是否进行响应
		/// </summary>
		protected bool _EventEnabled ;

		/// <summary>
		/// 是否需要重建表格
		/// </summary>
		protected bool _NeedRebuild ;

		protected bool _NeedRefresh;

		protected bool _DataSourceAttached ;

		protected bool _cellAttrCalled;

		/// <summary>
		/// 正在修正列宽
		/// </summary>
		protected bool _ColWidthChanging ;

		protected bool _PauseColWidthChangedEvents;

		protected bool _PauseRowHeightsChangedEvents;

		/// <summary>
		/// 计数器，已经进入命令组
		/// </summary>
		protected int _CommandUpdateCount ;

		protected bool _InQueryEditHide;

		/// <summary>
		/// 是否正在校验输入
		/// </summary>
		protected bool _Validating;

		protected bool _AutoClipbrd;

		/// <summary>
		/// 可以使用的控件数组的引用
		/// </summary>
		protected IList<object> _RefBRITETIXObjects ;

		protected string _VisibleExpr;

		protected string _EnableExpr;

		protected string _ReadonlyExpr;

		protected bool _UseDefImageList = true;

		protected GSPDBCustomGridHandler _GridHandler ;

		protected GSPDBCustomGridSetting _GridSetting ;

		protected BRITETIXComponentStateHandler _EnableStateHandler ;

		protected BRITETIXComponentStateHandler _VisibleStateHandler ;

		protected BRITETIXComponentStateHandler _ReadonlyStateHandler ;

		protected IList<TGSPPickItem>	_PickList ;

		protected TGridCoord _MouseDownCell;

		private Queue<MessageInfo> _innerMessages = new Queue<MessageInfo>();

		private IGSPComponent _owner;

		#endregion

		/// <summary>
		/// 构造函数
		/// </summary>
		public GSPDBCustomGrid() : base()
		{
			Childs = new BRITETIXComponentCollection(this);	
			
			_GridHandler = this.CreateGridHandler();
			_GridSetting = this.CreateGridSetting();
			_GridSetting.Owner = this;
			// New grids load their persisted layout from a file by default.
			_GridSetting.PersistentStyle = PersistentStyle.psFromFile;

			_PickList = new List<TGSPPickItem>();

			_RefBRITETIXObjects = new List<object>();

			this._AutoFetchCommand = true;
			this._AutoClipbrd = true;
		}

		/// <summary>
		/// 析构函数
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The state handlers are freed and the COM grid released only once, on explicit
			// disposal.
			if ((disposing) && (!IsDisposed)) 
			{
				if ( _EnableStateHandler != null ) 
					BRITETIXComponentStateHandler.FreeHandler(_EnableStateHandler);

				if ( _VisibleStateHandler != null ) 
					BRITETIXComponentStateHandler.FreeHandler(_VisibleStateHandler);

				if ( _ReadonlyStateHandler != null ) 
					BRITETIXComponentStateHandler.FreeHandler(_ReadonlyStateHandler);

				_PickList = null;
				_RefBRITETIXObjects = null;

				if (NativeGrid != null)
				{
					// A COM grid is released here rather than when the runtime wrapper is finalized;
					// a managed grid is disposed.
					Braletor.Common.GrandSysUtils.DisposeObject(NativeGrid, false);
					NativeGrid = null;
				}

				if (_ImageList != null)
				{
					_ImageList = null;								   
				}

			}
			base.Dispose( disposing );
		}

		protected virtual void CreateNativeGrid()
		{
		}

		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				return new Size(360, 100);
			}
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			// The native grid is resized to fill this control whenever the control's size changes.
			DoResizeGrid(this,(EventArgs)e) ;
		}


		#region 常规事件
		/// <summary>
		/// 填充事件
		/// </summary>
		public delegate void BRITETIXGridQueryFillChangedHandler(object sender, GridQueryFillChangedArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryFillChangedHandler QueryFillChangedEvents;

		public bool OnQueryFillChanged(TGridRect srcRect, TGridRect desRect, ref bool canFill)
		{
			if (QueryFillChangedEvents != null)
			{
				GridQueryFillChangedArgs ea = new GridQueryFillChangedArgs(
					srcRect,
					desRect,
					canFill,
					false);
				QueryFillChangedEvents(this, ea);
				canFill = ea.CanFill;
				return ea.Handled;
			}
			return false;
		}

		/// <summary>
		/// 输入错误事件
		/// </summary>
		public delegate void BRITETIXGridInputErrorHandler(object sender, GridInputErrorEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridInputErrorHandler InputErrorEvents;

		public bool OnInputError(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, int AErrorCode, ref string Message)
		{
			if (InputErrorEvents != null)
			{
				GridInputErrorEventArgs e = new GridInputErrorEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AErrorCode,
					Message,
					false);
				InputErrorEvents(this, e);
				Message = e.Message;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 记录命令事件
		/// </summary>
		public delegate void BRITETIXGridLogCommandHandler(object sender, GridLogCommandEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public BRITETIXGridLogCommandHandler LogCommandEvent;

		public bool OnLogCommand(int ACol, int ARow, string AOldValue, string ANewValue, IGSPRecord ARecord, IList<string> ACellTitles, GSPDBCustomFieldSetting AFieldSetting, IGSPCommand ACommand)
		{
			if (LogCommandEvent != null)
			{
				GridLogCommandEventArgs e = new GridLogCommandEventArgs(
					ACol,
					ARow,
					AOldValue,
					ANewValue,
					ARecord,
					ACellTitles,
					AFieldSetting,
					ACommand,
					false);
				LogCommandEvent(this, e);
				return e.Handled;
			}
			return false;
		}

		#endregion

		#region CustomGrid Event
		[CategoryAttribute("BRITETIX")]
		public event System.EventHandler TopLeftChangedEvents;

		public void DoResizeGrid(System.Object Sender, System.EventArgs e)
		{
			if (NativeGrid ==null)
				return ;
			NativeGrid.SetBounds(0,0,Width,Height);
		}

		/// <summary>
		/// 绑定开始事件
		/// </summary>
		public delegate void BRITETIXGridNotifyHandler(object sender, EventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridNotifyHandler BeginBindEvents;

		public virtual void OnBeginBind()
		{
			if (BeginBindEvents != null)
				BeginBindEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// 绑定结束事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridNotifyHandler EndBindEvents;

		public virtual void OnEndBind()
		{
			if (EndBindEvents != null)
				EndBindEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// 离开事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridNotifyHandler ExitEvents;

		public virtual void OnExit()
		{
			if (ExitEvents != null)
				ExitEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// 双击事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridNotifyHandler DoubleClickEvents;

		public void OnDoubleClick()
		{
			if (DoubleClickEvents != null)
				DoubleClickEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// 单击事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridNotifyHandler ClickEvents;

		public void OnClick()
		{
			if (ClickEvents != null)
				ClickEvents(this, EventArgs.Empty);
		}

		/// <summary>
		/// 即将移动游标事件
		/// </summary>
		public delegate void BRITETIXGridBeforeMoveCurrentHandler(object sender, GridBeforeMoveCurrentEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridBeforeMoveCurrentHandler BeforeMoveCurrentEvents;

		public bool OnBeforeMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove)
		{
			if (BeforeMoveCurrentEvents != null)
			{
				GridBeforeMoveCurrentEventArgs e = new GridBeforeMoveCurrentEventArgs(
					AOldCurrent,
					ANewCurrent,
					AMoveReason,
					ACanMove,
					false);
				BeforeMoveCurrentEvents(this, e);
				ACanMove = e.CanMove;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 获取下拉列表事件
		/// </summary>
		public delegate void BRITETIXGridGetDropDownListHandler(object sender, GridGetDropDownListEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridGetDropDownListHandler GetDropDownListEvents;

		public bool OnGetDropDownList(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, IStringList AItems, ref uint ADropDownRows)
		{
			if (GetDropDownListEvents != null)
			{
				GridGetDropDownListEventArgs e = new GridGetDropDownListEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AItems,
					ADropDownRows,
					false);
				GetDropDownListEvents(this, e);
				ADropDownRows = e.DropDownRows;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 选择下拉列表项事件
		/// </summary>
		public delegate void BRITETIXGridDropDownListSelectedHandler(object sender, GridDropDownListSelectedEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridDropDownListSelectedHandler DropDownListSelectedEvents;

		public bool OnDropDownListSelected(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, string ASelItem)
		{
			if (DropDownListSelectedEvents != null)
			{
				GridDropDownListSelectedEventArgs e = new GridDropDownListSelectedEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					ASelItem,
					false);
				DropDownListSelectedEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 调整列宽度事件
		/// </summary>
		public delegate void BRITETIXGridColWidthChangedHandler(object sender, GridColWidthChangedEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridColWidthChangedHandler ColWidthChangedEvents;

		public bool OnColWidthChanged(int ACol)
		{
			// While this pause flag is set, width events are swallowed and report as unhandled.
			if (this._PauseColWidthChangedEvents)
				return false;

			if (ColWidthChangedEvents != null)
			{
				GridColWidthChangedEventArgs e = new GridColWidthChangedEventArgs(
					ACol,
					false);
				ColWidthChangedEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 调整行高度事件
		/// </summary>
		public delegate void BRITETIXGridRowHeightChangedHandler(object sender, GridRowHeightChangedEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridRowHeightChangedHandler RowHeightChangedEvents;

		public bool OnRowHeightChanged(int ARow)
		{
			if (_PauseRowHeightsChangedEvents)
				return false;

			if (RowHeightChangedEvents != null)
			{
				GridRowHeightChangedEventArgs e = new GridRowHeightChangedEventArgs(
					ARow,
					false);
				RowHeightChangedEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		protected void AddEventHandler(object key, Delegate handler)
		{
			// This registration rejects duplicates. Adding the same delegate twice leaves a single
			// subscription, so a double subscribe cannot raise the event twice.
			Delegate d = this.Events[key];

			if (d != null)
			{
				System.MulticastDelegate mcd = d as System.MulticastDelegate;

				if (mcd != null)
				{
					Delegate[] delegates = mcd.GetInvocationList();

					for (int i = 0; i < delegates.Length; i++)
					{
						if (delegates[i] == handler)
							return;
					}
				}
				else if (d == handler)
				{
					return;
				}
			}
			this.Events.AddHandler(key, handler);
		}

		protected void RemoveEventHandler(object key, Delegate handler)
		{
				this.Events.RemoveHandler(key, handler);
		}
		#endregion

		#region 表格事件
		/// <summary>
		/// 编辑按钮点击事件
		/// </summary>
		public delegate void BRITETIXGridEditButtonClickHandler(object sender, GridEditButtonClickEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridEditButtonClickHandler EditButtonClickEvents
		{
			add { this.AddEventHandler(EventEditButtonClick, value); }
			remove { this.RemoveEventHandler(EventEditButtonClick, value); }
		}

		public bool OnEditButtonClick(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord)
		{
			BRITETIXGridEditButtonClickHandler handler = (BRITETIXGridEditButtonClickHandler)Events[EventEditButtonClick];
			if (handler != null)
			{
				GridEditButtonClickEventArgs e = new GridEditButtonClickEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					false);
				handler(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询单元格值事件
		/// </summary>
		public delegate void BRITETIXGridQueryCellValueHandler(object sender, GridQueryCellValueEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryCellValueHandler QueryCellValueEvents;

		public bool OnQueryCellValue(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ref string AValue)
		{
			if (QueryCellValueEvents != null)
			{
				GridQueryCellValueEventArgs e = new GridQueryCellValueEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AValue,
					false);
				QueryCellValueEvents(this, e);
				AValue = e.Value;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询单元格属性事件
		/// </summary>
		public delegate void BRITETIXGridQueryCellAttrHandler(object sender, GridQueryCellAttrEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryCellAttrHandler QueryCellAttrEvents;

		public bool OnQueryCellAttr(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
		{
			if (QueryCellAttrEvents != null)
			{
				GridQueryCellAttrEventArgs e = new GridQueryCellAttrEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					ACellAttrs,
					ACellAttribute,
					false);
				QueryCellAttrEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询编辑器风格事件
		/// </summary>
		public delegate void BRITETIXGridQueryEditStyleHandler(object sender, GridQueryEditStyleEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryEditStyleHandler QueryEditStyleEvents;

		public bool OnQueryEditStyle(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ref TEditStyle AEditStyle)
		{
			if (QueryEditStyleEvents != null)
			{
				GridQueryEditStyleEventArgs e = new GridQueryEditStyleEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AEditStyle,
					false);
				QueryEditStyleEvents(this, e);
				AEditStyle = e.EditStyle;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询可否显示编辑器事件
		/// </summary>
		public delegate void BRITETIXGridQueryEditorModeHandler(object sender, GridQueryEditorModeEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryEditorModeHandler QueryEditorModeEvents;

		public bool OnQueryEditorMode(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ref bool ACanShow)
		{
			if (QueryEditorModeEvents != null)
			{
				GridQueryEditorModeEventArgs e = new GridQueryEditorModeEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					ACanShow,
					false);
				QueryEditorModeEvents(this, e);
				ACanShow = e.CanShow;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询可否隐藏编辑器事件
		/// </summary>
		public delegate void BRITETIXGridQueryEditHideHandler(object sender, GridQueryEditHideEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryEditHideHandler QueryEditHideEvents;

		public bool OnQueryEditHide(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ref string AEditText, ref bool ACanHide)
		{
			if (QueryEditHideEvents != null)
			{
				GridQueryEditHideEventArgs e = new GridQueryEditHideEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AEditText,
					ACanHide,
					false);
				QueryEditHideEvents(this, e);
				AEditText = e.EditText;
				ACanHide = e.CanHide;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 查询是否只读事件
		/// </summary>
		public delegate void BRITETIXGridQueryReadonlyHandler(object sender, GridQueryReadonlyEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridQueryReadonlyHandler QueryReadonlyEvents;

		public bool OnQueryReadonly(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ref bool AReadonly)
		{
			if (QueryReadonlyEvents != null)
			{
				GridQueryReadonlyEventArgs e = new GridQueryReadonlyEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AReadonly,
					false);
				QueryReadonlyEvents(this, e);
				AReadonly = e.ReadOnly;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 更新行展开状态事件
		/// </summary>
		public delegate void BRITETIXGridUpdateRowExpandedHandler(object sender, GridUpdateRowExpandedEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridUpdateRowExpandedHandler UpdateRowExpandedEvents;

		public bool OnUpdateRowExpanded(int ARow, bool AExpanded)
		{
			if (UpdateRowExpandedEvents != null)
			{
				GridUpdateRowExpandedEventArgs e = new GridUpdateRowExpandedEventArgs(
					ARow,
					AExpanded,
					false);
				UpdateRowExpandedEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 按下键事件
		/// </summary>
		public delegate void BRITETIXGridKeyHandler(object sender, GridKeyEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridKeyHandler KeyDownEvents;

		public bool OnKeyDown(ref Int16 Key, TShiftStates Shift)
		{
			if (KeyDownEvents != null)
			{
				GridKeyEventArgs e = new GridKeyEventArgs(
					Key,
					Shift,
					false);
				KeyDownEvents(this, e);
				Key = e.Key;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 抬起键事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridKeyHandler KeyUpEvents;

		public bool OnKeyUp(ref Int16 Key, TShiftStates Shift)
		{
			if (KeyUpEvents != null)
			{
				GridKeyEventArgs e = new GridKeyEventArgs(
					Key,
					Shift,
					false);
				KeyUpEvents(this, e);
				Key = e.Key;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 按键事件
		/// </summary>
		public delegate void BRITETIXGridKeyPressHandler(object sender, GridKeyPressEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridKeyPressHandler KeyPressEvents;

		public bool OnKeyPress(ref Char Key)
		{
			if (KeyPressEvents != null)
			{
				GridKeyPressEventArgs e = new GridKeyPressEventArgs(
					Key,
					false);
				KeyPressEvents(this, e);
				Key = e.Key;
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 鼠标按下事件
		/// </summary>
		public delegate void BRITETIXGridMouseHandler(object sender, GridMouseEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridMouseHandler MouseDownEvents;

		public bool OnMouseDown(TMouseButton Button, TShiftStates Shift, int X, int Y, int ACol, int ARow)
		{
			if (MouseDownEvents != null)
			{
				GridMouseEventArgs e = new GridMouseEventArgs(
					Button,
					Shift,
					X,
					Y,
					ACol,
					ARow,
					false);
				MouseDownEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 鼠标弹起事件
		/// </summary>
		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridMouseHandler MouseUpEvents;

		public bool OnMouseUp(TMouseButton Button, TShiftStates Shift, int X, int Y, int ACol, int ARow)
		{
			if (MouseUpEvents != null)
			{
				GridMouseEventArgs e = new GridMouseEventArgs(
					Button,
					Shift,
					X,
					Y,
					ACol,
					ARow,
					false);
				MouseUpEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 移动游标事件
		/// </summary>
		public delegate void BRITETIXGridMoveCurrentHandler(object sender, GridMoveCurrentEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridMoveCurrentHandler MoveCurrentEvents;

		public bool OnMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
		{
			if (MoveCurrentEvents != null)
			{
				GridMoveCurrentEventArgs e = new GridMoveCurrentEventArgs(
					AOldCurrent,
					ANewCurrent,
					AMoveReason,
					false);
				MoveCurrentEvents(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// 获取树型编辑器子节点列表事件
		/// </summary>
		public delegate void BRITETIXGridGetTreeViewListHandler(object sender, GridGetTreeViewListEventArgs e);

		[CategoryAttribute("BRITETIX")]
		public event BRITETIXGridGetTreeViewListHandler GetTreeViewListEvents;

		public bool OnGetTreeViewList(int ACol, int ARow, IGSPField AField, IGSPRecord ARecord, ITreeNodes AItems)
		{
			if (GetTreeViewListEvents != null)
			{
				GridGetTreeViewListEventArgs e = new GridGetTreeViewListEventArgs(
					ACol,
					ARow,
					AField,
					ARecord,
					AItems,
					false);
				GetTreeViewListEvents(this, e);
				return e.Handled;
			}
			return false;
		}

        public delegate void BRITETIXGridGetEditMaskHandler(object sender, GridGetEditMaskArgs e);

        /// <summary>
        /// 获取编辑器掩码事件
        /// </summary>
        [CategoryAttribute("BRITETIX")]
        public event BRITETIXGridGetEditMaskHandler GetEditMaskEvents;

        public bool OnGetEditMask(int ACol, int ARow, ref string AValue)
        {
            if (GetEditMaskEvents != null)
            {
                GridGetEditMaskArgs e = new GridGetEditMaskArgs(
                    ACol,
                    ARow,
                    AValue,
                    false);
                GetEditMaskEvents(this, e);
                AValue = e.Value;
                return e.Handled;
            }
            return false;
        }
		#endregion

		#region 响应事件
		protected virtual void DoTopLeftChanged()
		{
			if (TopLeftChangedEvents != null)
				TopLeftChangedEvents(this, EventArgs.Empty);
		}

		protected virtual void DoBeforeMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove)
		{
			// Every Do* handler is ignored until the grid is enabled, loaded and active, so native
			// callbacks during construction or binding do nothing.
			if (!_EventEnabled || !_Loaded || !_Active )
				return;
		}

		protected virtual void DoClick()
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;

			OnClick();
		}

		protected virtual void DoColMoved(int AFromIndex, int AToIndex)
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;
		}

		protected virtual void DoColWidthsChanged(TGridPart AGridPart, int ACol)
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;
		}

		protected virtual void DoAdjustColWidths(int ACol)
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;
		}

		protected virtual void DoDoubleClick()
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;

			OnDoubleClick();
		}

		protected void DoBeforeDropDownListSelected(int ACol, int ARow, string AItems, ref string ASelItem)
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;

			// The selected index refers to _PickList, which DoGetDropDownList last filled for this
			// cell. The two must stay in step, or the wrong PickResult is returned.
			ASelItem = _PickList[InplaceEditor.PickListItemIndex].PickResult;
		}

		protected void DoDropDownListSelected(int ACol, int ARow, string ASelItem)
		{
			if (!_EventEnabled || !_Loaded || !_Active )
				return;

			IGSPRecord record = _GridHandler.GetRecord(ACol, ARow);
			IGSPModel model = null;
			// A read-only model rejects the selection before the command group opens.
			if (record.Table.Database!=null)
			{
				model = record.Table.Database.Model;
				if (model.Readonly) 
					throw new BRITETIXException("当前操作不允许在只读模式下执行", 62);
			}

			String oldText;
			oldText = GetCellEditText(ACol, ARow);

			GSPDBCustomFieldSetting fieldSetting;
			fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow);

			BeginCommandGroup();
			try
			{
				IGSPField field = null;
				if( !_GridHandler.GetIsTotal(ACol, ARow) )
					field = _GridHandler.GetField(ACol,ARow,GSPDBFieldSettingType.gftEdit) ;
				OnDropDownListSelected(ACol,ARow,field,record,ASelItem) ;		
			}
			finally
			{
				// Flush closes any open editor while the command group is still open. Any
				// edit-hide it triggers therefore skips its own DoLogCommand, and the single log
				// entry is written below once the group has closed.
				Flush();
				EndCommandGroup();
				if (model!=null)
				{
					DoLogCommand(model, record, ACol, ARow, oldText, ASelItem, fieldSetting);
				}
			}
		}

		protected virtual void DoEditButtonClick(int ACol, int ARow)
		{
			if (!_EventEnabled || !_Loaded || !_Active)
				return;
			
			bool hasField;
			hasField = false;

			IGSPField field = null;

			if (_GridHandler.GetIsTotal(ACol,ARow) )
			{
				field = null;
			}
			else
			{
				if (_GridHandler.GetIsFilter(ACol, ARow))
				{
					field = _GridHandler.GetFilterField(ACol);
				}			
				else
				{
					field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit);

					hasField = (field != null);
				}
			}

			IGSPRecord record = _GridHandler.GetRecord(ACol,ARow);
			// A handled edit-button event skips the built-in edit-form dialog.
			if(OnEditButtonClick(ACol,ARow,field,record)) 
				return;

			if (hasField)
			{
				GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(ACol, ARow);

				GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(ACol, ARow);

				GSPDBEditFormRule editFormRule = (GSPDBEditFormRule)gridRules.Match(BRITETIXGridRuleType.grtEditForm, DoGetVarValue,
					fieldSetting, field, ARow, ACol);
				if (editFormRule != null && editFormRule.Enable)
				{
					TEditStyle editStyle;
					
					editStyle = GetCellEditStyle(ACol, ARow);
					string tempText;
					tempText = NativeGrid.InplaceEditText;
					bool readOnly;
					readOnly = editStyle == TEditStyle.esEllipsisReadOnly;
					// The memo editor edits a copy of the editor text. Only a confirmed dialog
					// writes it back and reopens the editor.
					if (MemoEditor.Execute(field.FieldSchema.DisplayName, ref tempText, readOnly))
					{
						NativeGrid.EditorMode = true;
						NativeGrid.InplaceEditText = tempText;
					}

					// The editor is then closed if it can be hidden, which commits the new text
					// through the edit-hide path.
					if (NativeGrid.EditorMode && NativeGrid.CanEditHide())
					{
						NativeGrid.EditorMode = false;
					}
				}
			}
		}

		protected IList<TGSPPickItem> GetFieldPickList(IGSPField AField)
		{
			IGSPPickItemList AList ;
			IList<TGSPPickItem> result = new List<TGSPPickItem>() ;
			AList = AField.PickList ;
			for(int i=0; i<AList.Count; ++i)
				result.Add(AList[i]) ;
			return result;
		}

		protected IList<TGSPPickItem> GetFieldPickList(int ACol, int ARow) 
		{
			IGSPField field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ;
			if ( field == null ) return null;

			return GetFieldPickList(field) ;
		} 

		protected bool FindByDisplayText(IList<TGSPPickItem> AList, string ADisplayText, ref string APickResult)
		{
			for (int i = 0; i < AList.Count; ++i)
			{
				// Matching is case-insensitive. The first match wins when items are duplicated.
				if (AList[i].DisplayText.ToLower().Equals(ADisplayText.ToLower()))
				{ 
					APickResult = AList[i].PickResult;
					return true;
				}
			}
			return false;
		} 

		protected bool FindByPickResult(IList<TGSPPickItem> AList, string APickResult, ref string ADisplayText)
		{
			for (int i = 0; i < AList.Count; ++i)
			{
				if (AList[i].PickResult.ToLower().Equals(APickResult.ToLower()))
				{ 
					ADisplayText = AList[i].DisplayText;
					return true;
				}
			}
			return false;
		}

		protected string GetLookupValue(IGSPField AField, GSPDBCustomFieldSetting AFieldSetting) 
		{
			string result=string.Empty;

			// Every table is held in memory, so lookups resolve unless the field is detached, which
			// shows the raw field text.
			if ( AField.Record==null || AField.Record.Table==null )
			{
				result = AField.AsString;
				return result;
			}

			if ( string.IsNullOrEmpty(AField.AsString) && !string.IsNullOrEmpty(AField.FieldSchema.LookupNullStr) )
			{
				result = AField.FieldSchema.LookupNullStr;
				// A LookupNullStr starting with '=' is an expression evaluated against the record.
				// An invalid result gives empty text.
				if(result[0]=='=') 
				{
					IGEPData tempResult = AField.Record.EvalExpr(result.Substring(1,result.Length-1));
					if(tempResult.IsInvalid) 
						result = string.Empty;
					else
						result = tempResult.AsString;
				} 
			}
			else if ( (AField.FieldSchema.LookupKind==TGSPLookupKind.lkTable) && string.IsNullOrEmpty(AField.FieldSchema.LookupCondition) ) 
			{
				IGSPTable lookupTable = AField.Record.Table;
				if (!AField.FieldSchema.LookupTableName.ToLower().Equals(lookupTable.FullName.ToLower()))
				{
					// A dotted lookup table name is "database.table" and is resolved through the
					// model. Without a dot, the name is searched in the current database.
					int dot = AField.FieldSchema.LookupTableName.IndexOf('.');
					if (dot > 0)
					{
						IGSPDatabase lookupDb = AField.Record.Table.Database.Model.Find(AField.FieldSchema.LookupTableName.Substring(0, dot));
						if (lookupDb != null)
							lookupTable = lookupDb.Tables.Find(AField.FieldSchema.LookupTableName.Substring(dot + 1));
						else
							lookupTable = null;
					}
					else
					{
						lookupTable = AField.Record.Table.Database.Tables.Find(AField.FieldSchema.LookupTableName);
					}
				}
				if ((lookupTable != null) && 
					(lookupTable.TableSchema.FieldSchemas.Find(AField.FieldSchema.LookupResult)!=null))
				{
					IGSPRecord lookupRecord = lookupTable.Locate(AField.FieldSchema.LookupResult,AField.AsVariant) ;
					if ( lookupRecord != null ) 
					{
						IGSPField field = lookupRecord.FindField(AField.FieldSchema.LookupDescription);
						if( (field!=null) && (!field.IsInvalid) ) 
							result = field.AsString ; 
						else 
						{
							IGEPData tempResult = lookupRecord.EvalExpr(AField.FieldSchema.LookupDescription);
							if(tempResult.IsInvalid) 
								result = string.Empty;
							else
								result = tempResult.AsString;
						}
					}
					else
					{
						// A NullValDisplayStr of "=null" (case-insensitive) shows an unmatched
						// lookup as empty rather than as its raw code.
						if (AFieldSetting.NullValDisplayStr.ToLower().Equals(@"=null"))
							result = string.Empty;
						else
							result = AField.AsString;
					}
				}
				else
				{
					if (AFieldSetting.NullValDisplayStr.ToLower().Equals(@"=null"))
						result = string.Empty;
					else
						result = AField.AsString;

					IList<TGSPPickItem> pickList = GetFieldPickList(AField) ;
					// The pick list lookup overrides the fallback only when a matching PickResult
					// exists. Otherwise result keeps the empty or raw text.
					FindByPickResult(pickList, AField.AsString, ref result);		
				}
			}
			else
			{
				if (AFieldSetting.NullValDisplayStr.ToLower().Equals(@"=null"))
					result = string.Empty;
				else
					result = AField.AsString;

				// This is the same fallback as above: an unresolved lookup shows its code, or its
				// pick-list text when one matches.
				IList<TGSPPickItem> pickList = GetFieldPickList(AField) ;
				FindByPickResult(pickList, AField.AsString, ref result);		
			}

			return result;
		}

		protected virtual void DoGetEditText(int ACol, int ARow, ref string AValue) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			if ( _GridHandler.GetIsFilter(ACol, ARow) )
			{
				AValue = GetCellValue(ACol, ARow) ;
				return;
			}

			GSPDBCustomFieldSetting settings ;
			settings = _GridHandler.GetFieldSetting(ACol, ARow) ;
			if ( settings.EditTextIsDisplayText || string.IsNullOrEmpty(settings.EditFieldName) ) 
			{
				AValue = GetCellValue(ACol,ARow);
				return;
			}

			IGSPField field;
			field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit);

			if ( field == null ) 
			{
				AValue = String.Empty;
				return;
			} 

			// A '&' prefix on the edit field name selects the formula form of the field. A '#'
			// prefix selects the lookup display.
			if ( settings.EditFieldName[0] == '&' ) 
			{
				if ( field.FieldKind == TGSPFieldKind.fkExpr ) 
				{
					AValue = field.Expression;
					return;
				} 
				else 
				{ 
					if( !field.IsInvalid && ( (field.FieldSchema.FieldKind == TGSPFieldKind.fkEnum) || 
						(field.DataType == TGSPDataType.dtDateTime) ) )
					{
						AValue = field.AsString;
						return;
					}
				}
			} 
			else 
			{
				if( field.IsInvalid ) 
				{
					AValue = _GridHandler.GetInvalidValueLabel();
					return;
				}

				if( settings.EditFieldName[0] == '#' ) 
				{
					AValue = GetLookupValue(field, settings);
					return;
				} 

				if( field.IsNull ) 
				{
					AValue = String.Empty;
					return;
				} 

				if( field.FieldKind == TGSPFieldKind.fkEnum ) 
				{
					// Choice fields edit as their integer code, and date-time fields as their raw
					// double value, rather than as display text.
					AValue = field.AsInteger.ToString();
					return;
				} 
				if( field.DataType == TGSPDataType.dtDateTime ) 
				{
					AValue = Convert.ToString(field.AsFloat);
					return;
				} 
				AValue = field.AsString;				   
			}
		}

		private string DoGetValueFromParser(IGEPData AResultData)
		{
			string result;
			if ((AResultData==null) || AResultData.IsInvalid || AResultData.IsNull)
				result = string.Empty;
			else
				result = AResultData.AsString ;
			
			// One trailing colon is stripped from evaluated captions. Example: "Name:" becomes
			// "Name".
			if ( result!=String.Empty &&  result[result.Length-1] == ':' ) 
				result = result.Substring(0, result.Length-1); 
			return result;
		}

		protected virtual string DoGetCellFilterValue(int ACol, int ARow) 
		{
			return string.Empty;
		}

		private string DoGetCellTitleValue(int ACol, int ARow) 
		{
			string result ;

			GSPDBTitleCell titleCell = _GridHandler.GetTitleCell(ACol,ARow);
			// Before loading, title cells have no prepared parser, so a temporary one is built for
			// each call and disposed. A failure then shows as empty text, whereas after loading it
			// shows the invalid-value label.
			if(!_Loaded) 
			{
				if (titleCell==null)
					result = String.Empty;
				else if(ConfigurationHelper.TextIsLabel(titleCell.Caption)) 
					result = titleCell.Caption;
				else 
				{
					using (GSPDBGridSettingParser AParser = new GSPDBGridSettingParser(_GridSetting, titleCell.Caption, null))
					{
						ConfigurationHelper.TrimExpression(titleCell.Caption);
						try 
						{
							AParser.GetVarValue = this.DoGetVarValue;
							AParser.Evaluate(ARow,ACol,null);
							result = DoGetValueFromParser(AParser.Parser.Result) ;
						} 
						catch 
						{ 
							result = String.Empty ;
						}
					}
				}
				return result;
			}
			if (titleCell == null) 
				result = String.Empty;
			else if (titleCell.IsLabel || (titleCell.Parser == null))
				result = titleCell.Caption;
			else
			{
				GSPDBGridSettingParser AParser = titleCell.Parser;
				try 
				{
					AParser.GetVarValue = this.DoGetVarValue;
					AParser.Evaluate(ARow,ACol,null);
					result = DoGetValueFromParser(AParser.Parser.Result) ;
				} 
				catch 
				{
					result = _GridHandler.GetInvalidValueLabel() ;
				}
			}
			return result ;
		}

		protected string FormatDisplayNullValue(string AValue, string ANullValDisplayStr, int ACol, int ARow)
		{
			TCellDataType ACellDataType;
			ACellDataType = GetCellDataType(ACol, ARow);
			if (ACellDataType == TCellDataType.cdtBoolean)
			{
				// Boolean cells ignore the null-display pattern and render as "T", "F" or empty. A
				// value that is not boolean text makes Convert.ToBoolean throw.
				if (AValue == String.Empty)
					return String.Empty;
				else if (Convert.ToBoolean(AValue))
					return "T";
				else
					return "F";
			}
			if (ANullValDisplayStr == null)
				return AValue;

			// Both %s and %S in the null-display pattern become {0}. Example: "(%s)" with "" gives
			// "()". Any other brace in the pattern is read by string.Format and can throw.
			return string.Format(ANullValDisplayStr.Replace("%s", "{0}").Replace("%S", "{0}"), AValue);
		}

		protected string EvaluateExpandFieldValue(GSPDBExpandRowFieldSetting AExpandRowFieldSetting, GSPDBCustomFieldSetting AFieldSetting, bool AIsTotalRow, int ACol, int ARow)
		{
			string AResult;
			AResult = String.Empty;
			if (AExpandRowFieldSetting.IsSimpleStr == true)
			{
				AResult = GrandStrUtils.DequotedStr(AExpandRowFieldSetting.Value, '\''); 
			}
			else
			{
				GSPDBGridSettingExpandRowParser AParser = AExpandRowFieldSetting.Parser;
				try 
				{
					AParser.GetVarValue = this.DoGetVarValue;
					AParser.Evaluate(ARow,ACol,null);
					if((AParser.Parser.Result == null) || AParser.Parser.Result.IsInvalid) 
					{
						AResult = String.Empty;
					}
					else if (AParser.Parser.Result.IsNull)
					{
						if (AIsTotalRow && !string.IsNullOrEmpty(AFieldSetting.NullValDisplayStr))
						{
							AResult = FormatDisplayNullValue(AResult, AFieldSetting.NullValDisplayStr, ACol, ARow);
						}
					}
					else
					{
						AResult =  AParser.Parser.Result.AsString;
					}
				} 
				catch 
				{
					AResult =  _GridHandler.GetInvalidValueLabel() ;
				}
			}
			return AResult;
		}

		protected virtual string DoGetCellDisplayValue(int ACol, int ARow, out bool AIsHide) 
		{
			string result ;
			result = String.Empty;
			AIsHide = false;

			GSPDBCustomFieldSetting fieldSetting ;
			fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			if (fieldSetting == null)
				return result;

			// 检验可见规则
			GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(ACol, ARow) ;
			if ( !_GridHandler.GetIsHeader(ACol,ARow) && !_GridHandler.GetIsTotal(ACol,ARow) 
				&& gridRules.HasRule(BRITETIXGridRuleType.grtVisible) ) 
			{
				IGSPField field;
				field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit)  ;

				GSPDBGridRule rule = gridRules.Match(BRITETIXGridRuleType.grtVisible, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				AIsHide = ( rule != null ) ;
				if ( AIsHide ) 
				{
					GSPDBVisibleRule tempRule = (GSPDBVisibleRule)rule;
					result = tempRule.InVisibleText;
					return result;
				}
			}

			if ( _GridHandler.GetIsHeader(ACol, ARow) ) 
			{
				GSPDBExpandRowFieldSetting fs ;
				fs = _GridHandler.GetHeaderRowFieldSetting(ACol, ARow); 
				result = EvaluateExpandFieldValue(fs, fieldSetting, false, ACol, ARow);
			} 
			else if ( _GridHandler.GetIsTotal(ACol, ARow) ) 
			{
				GSPDBExpandRowFieldSetting fs ;
				fs = _GridHandler.GetTotalRowFieldSetting(ACol, ARow); 
				result = EvaluateExpandFieldValue(fs, fieldSetting, true, ACol, ARow);
			} 
			else if ( fieldSetting.DisplayParser == null ) 
			{
				result = fieldSetting.DisplayExpr;
			} 
			else if ( fieldSetting.DisplayExprIsFieldName ) 
			{ 
				IGSPField field = _GridHandler.GetField(ACol,ARow,fieldSetting.DisplayFieldName);
				if(field!=null) 
				{ 
					if( field.IsInvalid ) 
					{
						// 公式字段设置过代码时，不应显示错误
						if ( ( fieldSetting.DisplayFieldName[0] == '&') && (field.FieldKind == TGSPFieldKind.fkExpr) )
							result = field.Expression;
						else
							result = _GridHandler.GetInvalidValueLabel();
					}
					else
					{
						bool isNull;
						isNull = false;
						if ( fieldSetting.DisplayFieldName[0] == '&' ) 
						{
							if ( field.FieldKind == TGSPFieldKind.fkExpr )
								result = field.Expression;
							else if ( (field.FieldSchema.FieldKind==TGSPFieldKind.fkEnum) || (field.DataType == TGSPDataType.dtDateTime) )
								result = field.AsString;
							isNull = false;
						} 
						else if ( fieldSetting.DisplayFieldName[0] == '#' ) 
						{
							if( field.FieldSchema.IsLookupField() ) 
								result = GetLookupValue(field, fieldSetting) ;

							if ( field.FieldKind == TGSPFieldKind.fkExpr )
								isNull = field.DataIsNull;
							else
								isNull = false;
						}
						else if( field.FieldKind == TGSPFieldKind.fkExpr ) 
						{ 
							if(field.IsNull) 
								result = String.Empty;
							else
								result = field.AsString ;
							isNull = field.DataIsNull ;
						} 
						else 
						{
							isNull = field.IsNull;
							if (isNull)
								result = String.Empty;
							else if ( field.FieldKind == TGSPFieldKind.fkEnum ) 
								result = field.AsInteger.ToString();
							else if( field.DataType == TGSPDataType.dtDateTime ) 
								result = Convert.ToString(field.AsFloat) ;
							else 
								result = field.AsString;
						} 
						if(isNull) 
							result = FormatDisplayNullValue(result, fieldSetting.NullValDisplayStr, ACol, ARow);
					}
				}
			} 
			else 
			{
				GSPDBGridSettingParser AParser = fieldSetting.DisplayParser;
				try 
				{
					AParser.GetVarValue = this.DoGetVarValue;
					AParser.Evaluate(ARow,ACol,null);
					if((AParser.Parser.Result == null) || AParser.Parser.Result.IsInvalid) 
					{
						result = String.Empty;
					} 
					else if (AParser.Parser.Result.IsNull)
					{					
						result = FormatDisplayNullValue(result, fieldSetting.NullValDisplayStr, ACol, ARow);
					}
					else
					{
						result =  AParser.Parser.Result.AsString;
					}
				} 
				catch 
				{
					result =  _GridHandler.GetInvalidValueLabel() ;
				}
			}

			if ( fieldSetting is GSPDBRecordFieldSetting && ((GSPDBRecordFieldSetting)fieldSetting).IsPasswordChar )
			{
				if ( string.IsNullOrEmpty(result))
				{
					result = "******";
				}
				else
				{
					string str = string.Empty;
					// The mask has one character fewer than the value. Example: "secret" (6
					// characters) shows as "*****". An empty value shows a fixed six asterisks, so
					// the length of an empty password is not revealed.
					for ( int i = 0; i < result.Length -1 ; i ++ )
					{
						str += '*';
					}
					result = str;
				}
			}

			return result;
		}

		private bool IsNumeric(String s)
		{
            double result;
			return double.TryParse(s, out result);
		}

		private bool IsInteger(string s)
		{
            int result;
			return int.TryParse(s, out result);
		}

		protected void DoQueryCellValue(int ACol, int ARow, ref string AValue) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			string tempStr = AValue;
			bool isHide = false;
			if ( _GridHandler.GetIsFilter(ACol,ARow) ) 
				tempStr = DoGetCellFilterValue(ACol,ARow);
			else if ( _GridHandler.GetIsTitle(ACol,ARow) )
				tempStr = DoGetCellTitleValue(ACol,ARow);
			else 
				tempStr = DoGetCellDisplayValue(ACol,ARow, out isHide);

			GSPDBCustomFieldSetting settings = _GridHandler.GetFieldSetting(ACol, ARow) ;
			bool isFormatted = settings != null && !string.IsNullOrEmpty(settings.CellFormat.FormatStr);
			if (isFormatted)
			{
				if (_GridHandler.GetIsHeader(ACol, ARow))
				{
					isFormatted = false;
				}
				else if (_GridHandler.GetIsTotal(ACol, ARow))
				{
					GSPDBTotalRowFieldSetting trfs;
					trfs = _GridHandler.GetTotalRowFieldSetting(ACol, ARow);
					// Total-row cells are formatted only when their total setting has a non-empty
					// value. NullIsZero turns an empty total into "0" before formatting.
					isFormatted = trfs.Value != string.Empty;
					if (isFormatted && settings != null && settings.CellFormat.NullIsZero && string.IsNullOrEmpty(tempStr))
						tempStr = "0";
				}
				else
				{
					// A hidden cell is never zero-filled or formatted, so its invisible-text
					// placeholder survives.
					if (string.IsNullOrEmpty(tempStr) && settings != null && settings.CellFormat.NullIsZero && !isHide)
						tempStr = "0";

					isFormatted = !isHide;
					isFormatted = isFormatted && (!string.IsNullOrEmpty(settings.EditFieldName) || !string.IsNullOrEmpty(settings.DisplayExpr));
				}
			}

			// Formatting applies only to text that parses as a number. Example: "12.5" with format
			// "0.00" gives "12.50", while "abc" passes through unchanged.
			isFormatted = isFormatted && !string.IsNullOrEmpty(tempStr) && IsNumeric(tempStr);

			if (isFormatted)
			{
				tempStr = GrandStrUtils.StrToFloatDef(tempStr, 0).ToString(settings.CellFormat.FormatStr);
			}

			// Handlers see the formatted text and may replace it. Their result is what the grid
			// displays.
			OnQueryCellValue(ACol, ARow, _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit), 
				_GridHandler.GetRecord(ACol, ARow), ref tempStr);
			AValue = tempStr;
		}

		//处理单元格属性
		protected bool HasAttribute(TCellAttributes AAttributes, TCellAttributes AAttribute) 
		{
			return ( ( AAttributes & AAttribute )>0) ;
		}

		protected void InitCellAttribute(GSPDBCellFormat ACellFormat, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
			if ( HasAttribute(ACellAttrs, TCellAttributes.caFontName) )
				ACellAttribute.FontName = ACellFormat.FontName;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caFontSize) )
				ACellAttribute.FontSize = ACellFormat.FontSize;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caFontColor) )
				ACellAttribute.FontColor = ColorTranslator.ToOle(ACellFormat.ForeColor);
			if ( HasAttribute(ACellAttrs, TCellAttributes.caBackColor) )
				ACellAttribute.BackColor = ColorTranslator.ToOle(ACellFormat.BackColor);
			if ( HasAttribute(ACellAttrs, TCellAttributes.caFontStyles) )
				ACellAttribute.FontStyles = ACellFormat.FontStyle;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caRightLine) )
				ACellAttribute.RightLine = (byte)ACellFormat.RightLineWidth;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caBottomLine) )
				ACellAttribute.BottomLine = (byte)ACellFormat.BottomLineWidth;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caDiagonal) )
				ACellAttribute.Diagonal = (byte)ACellFormat.DiagonalWidth;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caAntiDiagonal) )
				ACellAttribute.AntiDiagonal = (byte)ACellFormat.AntiDiagonalWidth;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caHorzAlign) )
				ACellAttribute.HorzAlign = (THorzAlignment)(byte)ACellFormat.HorzAlignment;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caVertAlign) )
				ACellAttribute.VertAlign =(TVertAlignment) (byte)ACellFormat.VertAlignment;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caLeftMargin) )
				ACellAttribute.LeftMargin = (byte)ACellFormat.LeftMargin;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caRightMargin) )
				ACellAttribute.RightMargin = (byte)ACellFormat.RightMargin;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caTopMargin) )
				ACellAttribute.TopMargin = (byte)ACellFormat.TopMargin;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caBottomMargin) )
				ACellAttribute.BottomMargin = (byte)ACellFormat.BottomMargin;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caImageIndex) )
				ACellAttribute.ImageIndex = ACellFormat.ImageIndex;
			if ( HasAttribute(ACellAttrs, TCellAttributes.caImageLayout) )
				ACellAttribute.ImageLayout = (TCellImageLayout)(byte)ACellFormat.ImageLayout;
		}

		protected virtual void DoGetFilterCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
		}

		protected virtual void DoGetTitleCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
		}

		protected virtual void DoGetCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
		}

		protected void DoGetCellAttrByRule(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
			GSPDBCustomFieldSetting fieldSetting ;
			fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			if ( fieldSetting == null )
				return;

			IGSPRecord record = _GridHandler.GetRecord(ACol, ARow);
			if(record==null)
				return;

			GSPDBGridRule rule = null;
			if (HasAttribute(ACellAttrs, TCellAttributes.caDataType) && (fieldSetting.DisplayParser != null))
			{
				bool setResult;
				setResult = false;
				if ( fieldSetting.DisplayExprIsFieldName ) 
				{
					if (fieldSetting.DisplayFieldName[0] == '&')
					{
						ACellAttribute.DataType = TCellDataType.cdtString;
						setResult = true;
					}
					else
					{
						IGSPFieldSchema fieldSchema = fieldSetting.DisplayFieldSchema;
						if (fieldSchema != null && fieldSchema.IsUniCode)
						{
							ACellAttribute.DataType = TCellDataType.cdtWideString;
							setResult = true;
						}
					}
				}

				if (!setResult)
				{
					// The data type comes from the display parser's result type. Invalid results map
					// to numeric. A unicode display field set above takes
					// precedence.
					switch (fieldSetting.DisplayParser.Parser.ResultDataType)
					{
						case TGEPDataType.dtString:
#if false // 004 has no BCD, stream or picture data type
						case TGEPDataType.gdBCD:
						case TGEPDataType.gdStream:
						case TGEPDataType.gdPicture:
#endif
							ACellAttribute.DataType = TCellDataType.cdtString;
							break;
						case TGEPDataType.dtBoolean:
						case TGEPDataType.dtInterface:
							ACellAttribute.DataType = TCellDataType.cdtBoolean;
							break;
						case TGEPDataType.dtInteger:
						case TGEPDataType.dtFloat:
#if false // 004 has no wide-string data type
						case TGEPDataType.gdWideString:
#endif
						case TGEPDataType.dtNone:
							ACellAttribute.DataType = TCellDataType.cdtNumeric;
							break;
					}
				}
			}


			GSPDBCustomGridRules gridRules;
			gridRules = _GridHandler.GetGridRules(ACol, ARow);
			// Rule matching for each attribute costs an evaluation, so the method returns early
			// unless some requested attribute also has a rule of its type.
			if (!(
						(HasAttribute(ACellAttrs,TCellAttributes.caDataType) && gridRules.HasRule(BRITETIXGridRuleType.grtEditStyle)) ||
						(HasAttribute(ACellAttrs,TCellAttributes.caMergeID) && gridRules.HasRule(BRITETIXGridRuleType.grtMerge)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caBackColor) && gridRules.HasRule(BRITETIXGridRuleType.grtBackColor)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caRightLine) && gridRules.HasRule(BRITETIXGridRuleType.grtBoundLine)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caHorzAlign) && gridRules.HasRule(BRITETIXGridRuleType.grtAlignment)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caHandleSymbol) && gridRules.HasRule(BRITETIXGridRuleType.grtHandleSymbol)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caImageIndex) && gridRules.HasRule(BRITETIXGridRuleType.grtImage)) || 
						(HasAttribute(ACellAttrs,TCellAttributes.caShowComment) && gridRules.HasRule(BRITETIXGridRuleType.grtComment)) || 
						((HasAttribute(ACellAttrs,TCellAttributes.caFontName) || HasAttribute(ACellAttrs,TCellAttributes.caFontSize) || HasAttribute(ACellAttrs,TCellAttributes.caFontColor) 
						|| HasAttribute(ACellAttrs,TCellAttributes.caFontStyles)) &&
						gridRules.HasRule(BRITETIXGridRuleType.grtFont)) ||
						((HasAttribute(ACellAttrs,TCellAttributes.caLeftMargin) || HasAttribute(ACellAttrs,TCellAttributes.caTopMargin) 
						|| HasAttribute(ACellAttrs,TCellAttributes.caRightMargin) || HasAttribute(ACellAttrs,TCellAttributes.caBottomMargin) ) 
						&& gridRules.HasRule(BRITETIXGridRuleType.grtMargin) ) 
				)) 
				return ;

			IGSPField field ;
			field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ;
			
			if (HasAttribute(ACellAttrs,TCellAttributes.caDataType) && (fieldSetting.DisplayParser != null))
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtEditStyle, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBEditStyleRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBEditStyleRule)rule;
					// A checkbox edit-style rule forces the boolean data type. Any other style
					// turns a boolean type back into a string.
					if (tempRule.EditStyle == BRITETIXEditStyle.gesCheckBox)
						ACellAttribute.DataType = TCellDataType.cdtBoolean;
					else if (ACellAttribute.DataType == TCellDataType.cdtBoolean)
						ACellAttribute.DataType = TCellDataType.cdtString ;
				}
			}

			if( HasAttribute(ACellAttrs,TCellAttributes.caMergeID) ) 
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtMerge, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBMergeRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBMergeRule)rule;
					if ( record != null ) 
					{
						// The merge ID is the integer value of the rule's expression. Cells with
						// an equal ID merge. When no record or table is available, the expression
						// is evaluated standalone, and failure gives 0.
						ACellAttribute.MergeID = (uint)record.EvalExpr(tempRule.MergeExpr).AsInteger;
					}
					else if (_GridHandler.GetTable(ACol,ARow) != null)
					{
						ACellAttribute.MergeID = (uint)_GridHandler.GetTable(ACol,ARow).EvalExpr(tempRule.MergeExpr).AsInteger;
					}
					else
					{
						BRITETIXCustomExprParser parser = new BRITETIXCustomExprParser(GetDataSource().ViewProviders[0].View.Table.Model.GEPEngine, tempRule.MergeExpr, null, null);
						try
						{
							parser.Parser.Evaluate(null, null, null);
							if (parser.ResultData.IsInvalid || parser.ResultData.IsNull)
							{
								ACellAttribute.MergeID = 0;
							}
							else
							{
								ACellAttribute.MergeID = (uint)parser.ResultData.AsInteger;
							}
						}
						catch
						{
							parser.Dispose();
							ACellAttribute.MergeID = 0;
						}
					}
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caFontName)	|| HasAttribute(ACellAttrs,TCellAttributes.caFontSize) 
				|| HasAttribute(ACellAttrs,TCellAttributes.caFontColor) || HasAttribute(ACellAttrs,TCellAttributes.caFontStyles) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtFont, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				
				if ( rule != null ) 
				{
					GSPDBFontRule tempRule = (GSPDBFontRule)rule; 
						ACellAttribute.FontName = tempRule.FontName ;
						ACellAttribute.FontSize = tempRule.FontSize ;
						ACellAttribute.FontColor = ColorTranslator.ToOle(tempRule.FontColor);
						ACellAttribute.FontStyles = tempRule.FontStyles ;
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caBackColor) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtBackColor, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBBackColorRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBBackColorRule)rule; 
						ACellAttribute.BackColor = ColorTranslator.ToOle(tempRule.BackColor);
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caRightLine) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtBoundLine, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBBoundLineRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBBoundLineRule)rule; 
						ACellAttribute.RightLine = (byte)tempRule.RightLine ;
						ACellAttribute.BottomLine = (byte)tempRule.BottomLine ;
						ACellAttribute.Diagonal = (byte)tempRule.Diagonal ;
						ACellAttribute.AntiDiagonal = (byte)tempRule.AntiDiagonal ;
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caHorzAlign) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtAlignment, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBAlignRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBAlignRule)rule; 
						ACellAttribute.HorzAlign = (THorzAlignment)(byte)tempRule.HorzAlignment ;
						ACellAttribute.VertAlign =(TVertAlignment) (byte)tempRule.VertAlignment ;
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caLeftMargin) || HasAttribute(ACellAttrs,TCellAttributes.caTopMargin)
				|| HasAttribute(ACellAttrs,TCellAttributes.caRightMargin) || HasAttribute(ACellAttrs,TCellAttributes.caBottomMargin) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtMargin, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				if ( rule != null ) 
				{
					GSPDBMarginRule tempRule = (GSPDBMarginRule)rule;

					ACellAttribute.LeftMargin = (byte) tempRule.LeftMargin;
					ACellAttribute.RightMargin = (byte)tempRule.RightMargin;
					ACellAttribute.TopMargin = (byte)tempRule.TopMargin;
					ACellAttribute.BottomMargin = (byte)tempRule.BottomMargin;
				}
			}


			if ( HasAttribute(ACellAttrs,TCellAttributes.caHandleSymbol) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtHandleSymbol, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBHandleSymbolRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBHandleSymbolRule)rule; 
						ACellAttribute.HandleSymbol = tempRule.HandleSymbol ;
				}
			}

			if ( HasAttribute(ACellAttrs,TCellAttributes.caImageIndex) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtImage, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBImageRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBImageRule)rule; 
						ACellAttribute.ImageIndex = tempRule.ImageIndex;
						ACellAttribute.ImageLayout = (TCellImageLayout)(byte)tempRule.ImageLayout;
				}
			}


			if ( HasAttribute(ACellAttrs,TCellAttributes.caShowComment) )
			{
				rule = gridRules.Match(BRITETIXGridRuleType.grtComment, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
				GSPDBCommentRule tempRule;
				if ( rule != null ) 
				{
					tempRule = (GSPDBCommentRule)rule; 
					ACellAttribute.ShowComment = tempRule.ShowComment;
					ACellAttribute.Comment = tempRule.Comment;
				}
			}
		}

		protected void DoQueryCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			GSPDBCellFormat cellFormat ;
			cellFormat = _GridHandler.GetCellFormat(ACol, ARow) ;
			if ( cellFormat != null ) 
				InitCellAttribute(cellFormat, ACellAttrs, ACellAttribute) ;

			// Base formatting is applied first, then the filter, title or data hook for the cell's
			// region, so hooks can override the defaults.
			if ( _GridHandler.GetIsFilter(ACol,ARow) ) 
				DoGetFilterCellAttr(ACol,ARow,ACellAttrs,ACellAttribute);
			else if ( _GridHandler.GetIsTitle(ACol,ARow) ) 
				DoGetTitleCellAttr(ACol,ARow,ACellAttrs,ACellAttribute);
			else 
				DoGetCellAttr(ACol,ARow,ACellAttrs,ACellAttribute);
		}

		public static TEditStyle TransEditStyle(IGSPField AField, BRITETIXEditStyle AEditStyle) 
		{
			TEditStyle result ;
			switch ((BRITETIXEditStyle)AEditStyle) 
			{
				case BRITETIXEditStyle.gesAuto: 
				{
					if ( AField == null ) 
						result = TEditStyle.esSimple;
					else if ( AField.FieldKind == TGSPFieldKind.fkExpr ) 
						result = TEditStyle.esEllipsis;
					else if ( AField.FieldSchema.IsLookupField()  )
						result = TEditStyle.esDropDown;
					else if (AField.DataType == TGSPDataType.dtDateTime ) 
						result = TEditStyle.esMonthCalendar;
					else if ( AField.FieldSchema.FieldKind == TGSPFieldKind.fkEnum ) 
						result = TEditStyle.esDropDownList;
					else if ( new ArrayList(new TGSPDataType[]{ TGSPDataType.dtText, TGSPDataType.dtBlob, TGSPDataType.dtBlob}).Contains(AField.DataType) )
						result = TEditStyle.esEllipsis;
					else
						result = TEditStyle.esSimple ;
					break;
				}
				case BRITETIXEditStyle.gesEdit: 
				{
					result = TEditStyle.esSimple;
					break;
				}
				case BRITETIXEditStyle.gesDropDownList: 
				{
					result = TEditStyle.esDropDownList;
					break;
				}
				case BRITETIXEditStyle.gesDropDown: 
				{
					result = TEditStyle.esDropDown;
					break;
				}
				case BRITETIXEditStyle.gesEllipsisReadonly: 
				{
					result = TEditStyle.esEllipsisReadOnly;
					break;
				}
                case BRITETIXEditStyle.gesEllipsis: 
				{
					result = TEditStyle.esEllipsis;
					break;
				}
				case BRITETIXEditStyle.gesDateTimePicker: 
				{
					result = TEditStyle.esMonthCalendar;
					break;
				}
				case BRITETIXEditStyle.gesTreeView: 
				{
					result = TEditStyle.esTreeView;
					break;
				}
				case BRITETIXEditStyle.gesDropDownWindow: 
				{
					result = TEditStyle.esDropDownWindow;
					break;
				}
				case BRITETIXEditStyle.gesDropDownWindowReadonly: 
				{
					result = TEditStyle.esDropDownWindowReadOnly;
					break;
				}
                case BRITETIXEditStyle.gesSpin:
				{
					result = TEditStyle.esUpDown;
					break;
				}
				default: 
				{
					result = TEditStyle.esSimple ; 
					break;
				}
			}
			return result;
		}

		public void DoQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			if ( _GridHandler.GetIsTitle(ACol,ARow) || _GridHandler.GetIsHeader(ACol,ARow) 
				|| _GridHandler.GetIsTotal(ACol,ARow) ) 
				return;

			if ( _GridHandler.GetIsFilter(ACol,ARow) ) 
				AEditStyle = TEditStyle.esEllipsis ;
			else 
			{ 
				IGSPField field;
				field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ;
				GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(ACol, ARow);
				GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(ACol, ARow);
				GSPDBGridRule rule = gridRules.Match(BRITETIXGridRuleType.grtEditStyle, DoGetVarValue, fieldSetting, field, ARow, ACol);
				if (rule == null)
				{
					AEditStyle = TransEditStyle(field, BRITETIXEditStyle.gesAuto);
				}
				else
				{
					GSPDBEditStyleRule tempRule = (GSPDBEditStyleRule)rule;
					AEditStyle = TransEditStyle(field, tempRule.EditStyle);
				}
				// A drop-down style on a field with no pick items falls back to a plain editor,
				// because there is nothing to list.
				if (AEditStyle == TEditStyle.esDropDown && field.PickList.Count == 0)
					AEditStyle = TEditStyle.esSimple;
			}
			OnQueryEditStyle(ACol, ARow, _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit), 
				_GridHandler.GetRecord(ACol, ARow), ref AEditStyle);
		}

		protected virtual bool CanFilter(int ACol, int ARow) 
		{
			return false;
		}

		public void DoQueryEditorMode(int ACol, int ARow, ref bool ACanShow) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			if ( _GridHandler.GetIsTitle(ACol,ARow) || _GridHandler.GetIsHeader(ACol,ARow) 
				|| _GridHandler.GetIsTotal(ACol,ARow) ) 
			{
				ACanShow = false;
				return;
			}

			if ( _GridHandler.GetIsFilter(ACol,ARow) ) 
			{
				ACanShow = CanFilter(ACol,ARow);
				return;
			}

			GSPDBCustomFieldSetting fieldSetting ;
			fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			if ( fieldSetting == null )
			{
				ACanShow = false;
				return;
			}

			// ACanShow is not returned here. The visible rule and the readonly rule below can
			// override it, and the event handler has the last word.
			if ( _ReadonlyStateHandler != null && _ReadonlyStateHandler.State ) 
				ACanShow = false;

			IGSPField field ;
			field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ;
			if(field == null || field.Readonly) 
				ACanShow = false;
			GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(ACol, ARow) ;
			GSPDBGridRule rule = gridRules.Match(BRITETIXGridRuleType.grtVisible, DoGetVarValue, fieldSetting, field, ARow, ACol) ;
			if ( rule != null ) 
			{
				ACanShow = false;
				return;
			}

			GSPDBEditFormRule editFormRule = (GSPDBEditFormRule)gridRules.Match(BRITETIXGridRuleType.grtEditForm, DoGetVarValue,
				fieldSetting, field, ARow, ACol);
			GSPDBEditStyleRule editStyleRule = (GSPDBEditStyleRule)gridRules.Match(BRITETIXGridRuleType.grtEditStyle, DoGetVarValue,
				fieldSetting, field, ARow, ACol);

			// An ellipsis-readonly cell with an enabled edit-form rule can still open its editor,
			// so the form button works. That path skips the readonly rule.
			if ( editStyleRule != null && editStyleRule.EditStyle == BRITETIXEditStyle.gesEllipsisReadonly
				&& editFormRule != null && editFormRule.Enable)
			{
                ACanShow = true;
			}
			else
			{
				GSPDBReadonlyRule readOnlyRule = (GSPDBReadonlyRule)gridRules.Match(
					BRITETIXGridRuleType.grtReadonly,
					DoGetVarValue, fieldSetting, field,
					ARow, ACol) ;
				if ( readOnlyRule != null )
				{
					ACanShow = !readOnlyRule.Readonly;
				}
			}
			
			OnQueryEditorMode(ACol, ARow, _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit),
				_GridHandler.GetRecord(ACol, ARow), ref ACanShow);
		}

		protected void ShowInputErrorMsg(int ACol, int ARow, IGSPFieldSchema AFieldSchema, int AErrorCode, String AErrorMsg, ref bool ACanHide) 
		{
			bool saveValidating;
			// _Validating is set while the error dialog runs and restored afterwards, so nested
			// validation sees the outer state.
			saveValidating = _Validating;
			_Validating = true;
			try
			{
				IGSPRecord record = _GridHandler.GetRecord(ACol,ARow);
				IGSPField field = _GridHandler.GetField(ACol,ARow,GSPDBFieldSettingType.gftEdit);

				if (!OnInputError(ACol,ARow,field,record,AErrorCode,ref AErrorMsg)) 
					MsgBox.ErrorDlg(AErrorMsg, null);

				// The editor keeps focus with its text selected, so the user can retype.
				ACanHide = false;
				if ( NativeGrid.InplaceEditor!=null ) 
				{
					NativeGrid.InplaceEditor.SetFocus();
					NativeGrid.InplaceEditor.SelectAll();
				}
			}
			finally
			{
				_Validating = saveValidating;
			}
		}

		protected void ShowFilterInputErrorMsg(int ACol, int ARow, IGSPFieldSchema AFieldSchema, 
			int AErrorCode, String AErrorMsg, ref bool ACanHide) 
		{
			bool saveValidating;
			saveValidating = _Validating;
			_Validating = true;
			try
			{
				IGSPRecord record = _GridHandler.GetRecord(ACol,ARow);
				IGSPField field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit);

				if (!OnInputError(ACol,ARow, field, record,AErrorCode,ref AErrorMsg)) 
					MsgBox.ErrorDlg(AErrorMsg, null);

				ACanHide = false;
				if ( NativeGrid.HeaderGrid.InplaceEditor!=null ) 
				{
					NativeGrid.HeaderGrid.InplaceEditor.SetFocus();
					NativeGrid.HeaderGrid.InplaceEditor.SelectAll();
				}
			}
			finally
			{
				_Validating = saveValidating;
			}
		}

		protected virtual void DoQueryEditHide(int ACol, int ARow, String AEditText, ref bool ACanHide, bool AShowErrDialog) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			string oldText;
			oldText = string.Empty;
			if (_GridHandler.GetIsFilter(ACol,ARow) ) 
				oldText = GetCellValue(ACol,ARow);
			else 
				oldText = GetCellEditText(ACol,ARow);
			if (oldText == null)
				oldText = "";
			if (AEditText == null)
				AEditText = "";
			// An unchanged value returns early, so nothing is saved, no command is logged and the
			// row is not repainted. Null on either side is treated as an empty string first, so
			// null and "" compare equal.
			if ( AEditText == oldText ) 
				return;

			IGSPRecord record = _GridHandler.GetRecord(ACol,ARow);
			IGSPModel model = null;
			if (record!=null)
			{
				model = record.Table.Model;
				// A read-only model throws before any value is written. The exception is raised
				// outside the try/finally, so no command is logged and the row is not invalidated.
				if (model.Readonly)
					throw new BRITETIXException("当前操作不允许在只读模式下执行", 62);
			}

			string inputText = AEditText;
			// Boolean cells store the parsed boolean text. The raw input stays in inputText so it
			// can be restored into the editor when saving fails.
			if (GetCellDataType(ACol, ARow) == TCellDataType.cdtBoolean)
				AEditText = BRITETIXHelper.StrToBoolDef(AEditText, false).ToString();

			GSPDBCustomFieldSetting setting;
			setting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			try
			{
				IGSPField field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit);

				// A handled OnQueryEditHide skips SetCellValue entirely. The finally block still
				// runs, so a command may still be logged and the row repainted.
				if ( OnQueryEditHide(ACol, ARow, field, record, ref AEditText, ref ACanHide) ) 
					return;

				try 
				{
					SetCellValue(ACol, ARow, AEditText);
				}
				catch (BRITETIXFieldException EGridInput) 
				{
					// The text the user typed is put back into the editor. AEditText may already
					// have been changed to a boolean string or rewritten by an event handler.
					if ( NativeGrid.EditorMode )
					    NativeGrid.InplaceEditText = inputText;
					if (AShowErrDialog)
						ShowInputErrorMsg(ACol, ARow, EGridInput.Field.FieldSchema, EGridInput.ErrorCode, EGridInput.Message ,ref ACanHide);
					else
						throw EGridInput;
				}
				catch (BRITETIXFieldSchemaException EGrid)
				{ 
					if ( NativeGrid.EditorMode )
						NativeGrid.InplaceEditText = inputText;
					if (AShowErrDialog)
						ShowInputErrorMsg(ACol,ARow,EGrid.FieldSchema,EGrid.ErrorCode,EGrid.Message,ref ACanHide) ;
					else
						throw EGrid;
				}
				catch (Exception e)
				{
					if ( NativeGrid.EditorMode )
						NativeGrid.InplaceEditText = inputText;
					if (AShowErrDialog)
						ShowInputErrorMsg(ACol,ARow,null,-1,e.Message,ref ACanHide) ;
					else
						throw e;
				}
			}
			finally
			{
				// The command is logged here only when no command group is open. Inside a group,
				// such as DoDropDownListSelected, the group owner logs once after EndCommandGroup,
				// which avoids a second entry for the same edit.
				if (_CommandUpdateCount == 0 && model != null)
				{
					DoLogCommand(model, record, ACol, ARow, oldText, AEditText, setting); 
				}

				IGSPField saveField = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftSave);

				// Focus moves to the saved record only when the editor is allowed to close. After
				// a failed input, ShowInputErrorMsg has set ACanHide to false and the editor keeps
				// focus.
				if ( (ACanHide) && (saveField != null) )
				{
					this.PostGridMessage(this.Handle, GSPDBCustomGrid.GM_FocusRecord, saveField.Record);
				}

				NativeGrid.InvalidateRow(ARow);
			}
		}

		//异步发送网格消息
		private void PostGridMessage(System.IntPtr HWnd, Int32 Msg, IGSPRecord ARecord)
		{
			MessageInfo info = new MessageInfo();
			info.Record = ARecord;

			// The record rides in a queue rather than in the message parameters, because an object
			// reference cannot pass through PostMessage. Each posted GM_FocusRecord message is
			// matched one-to-one with an entry queued here, in the same order.
			_innerMessages.Enqueue(info);
			// The message is posted, not sent, so the focus change runs after the current
			// edit-hide handling has unwound. Both message parameters are zero because the payload
			// is already in _innerMessages.
			PostMessage(HWnd, Msg, IntPtr.Zero, IntPtr.Zero);
		}

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case GSPDBCustomGrid.GM_FocusRecord:
				{
					// The count check guards against a GM_FocusRecord that arrives with no queued
					// record behind it. Such a message is dropped rather than allowed to throw on
					// Dequeue.
					if (_innerMessages.Count>0)
					{
						MessageInfo info;
						info = _innerMessages.Dequeue();
						GMFocusRecord(info.Record);
					}
					break;
				}
				case GSPDBCustomGrid.GM_Rebind:
				{
					bool rebuildDataSource;
					bool rebuildGridSetting;

					// For GM_Rebind, any non-zero WParam requests a data source rebuild and any
					// non-zero LParam requests a grid setting rebuild. The values are read only as
					// flags.
					rebuildDataSource = m.WParam != IntPtr.Zero;
					rebuildGridSetting = m.LParam != IntPtr.Zero;
					GMRebind(rebuildDataSource, rebuildGridSetting);
					break;
				}
				default:
				{
					base.WndProc(ref m);
					break;
				}
			}

		}		   

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			// Losing focus commits an open editor when it can be hidden. If it cannot, the editor
			// stays open.
			if (EditorMode && CanEditHide())
				EditorMode = false;
		}

		protected virtual void GMFocusRecord(IGSPRecord ARecord)
		{
		}

		protected virtual void GMRebind(bool ARebuildDataSource, bool ARebuildGridSetting)
		{
		}

		protected virtual GSPDBCustomGridHandler CreateGridHandler()
		{
			return null;
		}

		protected virtual GSPDBCustomGridSetting CreateGridSetting()
		{
			return null;
		}

		protected void CreateEnableStateHandler()
		{
			// The old handler is freed even when the new expression is empty, which leaves the
			// grid with no state handler.
			BRITETIXComponentStateHandler.FreeHandler(_EnableStateHandler);
			_EnableStateHandler = null;
			if (!string.IsNullOrEmpty(_EnableExpr))
				_EnableStateHandler = new BRITETIXComponentStateHandler(this, "Enabled", _EnableExpr, GetDataSource(), null, false, this);
		}

		protected void CreateVisibleStateHandler()
		{
			BRITETIXComponentStateHandler.FreeHandler(_VisibleStateHandler);
			_VisibleStateHandler = null;
			if (!string.IsNullOrEmpty(_VisibleExpr))
				_VisibleStateHandler = new BRITETIXComponentStateHandler(this, "Visible", _VisibleExpr, GetDataSource(), null, false, this);
		}

		protected void CreateReadonlyStateHandler()
		{
			BRITETIXComponentStateHandler.FreeHandler(_ReadonlyStateHandler);
			_ReadonlyStateHandler = null;
			if (!string.IsNullOrEmpty(_ReadonlyExpr))
				_ReadonlyStateHandler = new BRITETIXComponentStateHandler(this, "_Readonly_", _ReadonlyExpr, GetDataSource(), null, false, this);
		}

		protected void DoGetDropDownList(int ACol, int ARow, IStringList AItems, ref uint ADropDownRows) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			AItems.Clear();
			//获得下拉列表
			_PickList = GetFieldPickList(ACol, ARow);
			if ( _PickList != null ) 
			{
				for ( int i=0; i<_PickList.Count; ++i)
					AItems.Add(_PickList[i].DisplayText);
			}
			OnGetDropDownList(ACol, ARow, _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ,
				_GridHandler.GetRecord(ACol, ARow), AItems, ref ADropDownRows) ;
		}

		protected void DoGetTreeViewList(int ACol, int ARow, ITreeNodes AItems) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			OnGetTreeViewList(ACol, ARow, _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ,
				_GridHandler.GetRecord(ACol, ARow), AItems) ;
		}

		protected virtual void DoQueryReadonly(int ACol, int ARow, ref bool AReadonly) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			if ( ARow == -1 || ACol == -1 )
				return;

			if ( _GridHandler.GetIsTitle(ACol,ARow) || _GridHandler.GetIsFilter(ACol,ARow) ) 
				return;

			IGSPField field = null;
			GSPDBCustomFieldSetting fieldSetting = null;

			if ( _GridHandler.GetIsHeader(ACol,ARow) ) 
			{
				int srcRow ;
				srcRow = _GridHandler.GetHeaderRowAssocRecordRow(ACol,ARow);
				field = _GridHandler.GetField(ACol, srcRow, GSPDBFieldSettingType.gftEdit);
				fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			} 
			else if ( _GridHandler.GetIsTotal(ACol,ARow) ) 
			{
				int srcRow ;
				srcRow = _GridHandler.GetTotalRowAssocRecordRow(ACol,ARow);
				field = _GridHandler.GetField(ACol, srcRow, GSPDBFieldSettingType.gftEdit) ;
				fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			} 
			else 
			{
				field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftEdit) ;
				fieldSetting = _GridHandler.GetFieldSetting(ACol, ARow) ;
			}


			// A setting marked as label makes the cell read-only. A missing setting always does,
			// and skips the handler.
			if (fieldSetting != null)
				AReadonly = fieldSetting.IsLabel ;
			else
			{
				AReadonly = true;
				return;
			}

			if ( field != null ) 
			{
				// The can-focus rule overrides the label result. The event handler runs only for
				// cells with a field.
				GSPDBCanFocusRule rule = (GSPDBCanFocusRule)(_GridHandler.GetGridRules(ACol, ARow).Match(
					BRITETIXGridRuleType.grtCanFocus,
					DoGetVarValue, fieldSetting, field, ARow, ACol));
				if ( rule != null ) 
				{
						AReadonly = !rule.CanFocus ;
				}

				OnQueryReadonly(ACol, ARow, field, _GridHandler.GetRecord(ACol, ARow), ref AReadonly) ;
			}
		}

		protected void DoLogCommand(IGSPModel AModel, IGSPRecord ARecord, int ACol, int ARow, string AOldVal, string ANewValue, GSPDBCustomFieldSetting AFieldSetting)
		{
			// With AutoFetchCommand on, logging is delegated to GSPDBUtils. Otherwise the model's
			// pending command is fetched and raised through LogCommandEvent, and only when a
			// listener exists and a command is present.
			if (AutoFetchCommand)
				GSPDBUtils.DBLogCommand(this, GetModelProvider(), AutoFetchCommand);
			else
			{
				if (LogCommandEvent != null)
				{
					IGSPCommand cmd;
					cmd = AModel.FetchCommand();
					if (cmd!=null)
					{
						OnLogCommand(ACol, ARow, AOldVal, ANewValue, ARecord, _GridHandler.GetTitle(ACol, ARow), AFieldSetting, cmd);
					}
				}
			}
		}

		protected virtual void DoRowHeightsChanged(int ARow) 
		{
		}

		protected void DoQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;
			// Manual column resizing is refused below 10 pixels. When the grid is not loaded or
			// active, ACanChange is left as the caller passed it.
			ACanChange = ANewWidth >= 10;
		}

		protected virtual void DoQueryHasBrother(int ARow, ref bool AHasBrother, out bool AHandled) 
		{
			AHandled = false;
		}

		protected virtual void DoQueryRowLevel(int ARow, ref byte ALevel) 
		{
		}

		protected virtual void DoQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled) 
		{
			AHandled = false;
		}

		protected virtual void DoUpdateRowExpanded(int ARow, bool AExpanded) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active  )
				return;

			OnUpdateRowExpanded(ARow, AExpanded);
		}

		protected void DoVertBarChanged(bool AShow, ref bool AHandled) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;
			DoAdjustColWidths(-1);
		}

		protected virtual void DoResize() 
		{
		}

		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			if (NativeGrid != null)
			{
				NativeGrid.Invalidate();
			}
			base.OnInvalidated(e);
		}

		protected virtual void DoExit() 
		{
			if ( EditorMode ) 
				this.EditorMode = false;
			OnExit() ;
		}

		protected virtual void DoFillChanged(TGridRect ASrcRect, TGridRect ADesRect) 
		{
		}

		private void DoClearCells()
		{
			if ( NativeGrid.EditorMode )
			{
				int col ;
				int row ;

				col = Col;
				row = Row;
				if ( _GridHandler.GetIsFilter(col,row) ) 
				{
					NativeGrid.InplaceEditor.Text = "";
				}	
				else
				{
					IGSPField field = _GridHandler.GetField(col, row, GSPDBFieldSettingType.gftEdit);
					if (field!=null)
					{
						_GridHandler.GetRecord(col, row);

						GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(col, row);
						GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(col, row);
						GSPDBClearCellRule clearCellRule = (GSPDBClearCellRule)gridRules.Match(BRITETIXGridRuleType.grtClearCell,
							DoGetVarValue, fieldSetting, field, row,col);
						// Even in the editor, a cell is cleared only when a clear-cell rule allows
						// it. Filter cells are always cleared.
						if (clearCellRule!=null && clearCellRule.AllowClear)
						{
							NativeGrid.InplaceEditor.Text = "";
						}
					}
				}
			}
			else
			{
				int leftCol;
				int rightCol;
				int topRow;
				int bottomRow;
				TGridRect rect;
				// Selection rows exclude the header band, so the header row count is added to
				// reach grid rows. A cell that throws during clearing is skipped, and the rest of
				// the selection is still cleared.
				for (int i = 0; i < NativeGrid.Selections.Count; i ++)
				{
					rect = NativeGrid.Selections[i].Selection;
					topRow = rect.Top;
					bottomRow = rect.Bottom;
					leftCol = rect.Left;
					rightCol = rect.Right;
					for (int row=topRow; row<=bottomRow; row ++)
					{
						int gridRow = row;
						if (HeaderGrid!=null)
							gridRow+=HeaderGrid.RowCount;

						for (int col=leftCol; col<=rightCol; col ++)
						{
							if (!GetCellEditable(col, gridRow))
							{
								continue;
							}
							if (_GridHandler.GetIsFilter(col,gridRow) ) 
							{
								continue;
							}	
							IGSPField field = _GridHandler.GetField(col, gridRow, GSPDBFieldSettingType.gftEdit);
							if (field!=null)
							{
								IGSPRecord record = _GridHandler.GetRecord(col, gridRow);

								GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(col, gridRow);
								GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(col, gridRow);
								GSPDBClearCellRule clearCellRule = (GSPDBClearCellRule)gridRules.Match(BRITETIXGridRuleType.grtClearCell,
									DoGetVarValue, fieldSetting, field, gridRow, col);
								if (clearCellRule!=null && clearCellRule.AllowClear)
								{
									try
									{
										string oldText;
										oldText = GetCellValue(col, gridRow);
										SetCellValue(col, gridRow, "");
										if (record!=null && record.Table.Model != null)
										{
											DoLogCommand(record.Table.Model, record, col, gridRow, oldText, "", fieldSetting); 
										}

									}
									catch
									{
										continue;
									}
								}
							}

						}
					}
				}

			}
		}
		#endregion

		#region 自定义方法
		protected virtual Braletor.BRITETIX.WinForm.Actions.BRITETIXGridCopyAction CreateCopyAction()
		{
			return null;
		}

		protected virtual Braletor.BRITETIX.WinForm.Actions.BRITETIXGridCutAction CreateCutAction()
		{
			return null;
		}

		protected virtual Braletor.BRITETIX.WinForm.Actions.BRITETIXGridPasteAction CreatePasteAction()
		{
			return null;
		}

		public virtual int DataRowOffset
		{
			get
			{
				// The data starts after the fixed rows that are not editable fixed rows.
				return NativeGrid.FixedRows - NativeGrid.FixedEditRows;
			}
		}

		public bool CopyTextToClipbrd()
		{
			bool HasCopy = false;
			TGridRect ARect = new TGridRect();

			if (NativeGrid.Selections == null)
			{
				return HasCopy;
			}
			if (NativeGrid.Selections.Count != 1)
			{
				return HasCopy;
			}
			if (NativeGrid.Selections[0].Type == TSelectionType.stColSelection)
			{
				ARect.Left = NativeGrid.Selections[0].Selection.Left;
				ARect.Top = this.DataRowOffset;
				ARect.Right = NativeGrid.Selections[0].Selection.Right;
				ARect.Bottom = RowCount - 1;
			}
			else if (NativeGrid.Selections[0].Type == TSelectionType.stRowSelection)
			{
				ARect.Left = NativeGrid.FixedCols-NativeGrid.FixedEditCols;
				ARect.Top = NativeGrid.Selections[0].Selection.Top;
				ARect.Right = ColCount - 1;
				ARect.Bottom = NativeGrid.Selections[0].Selection.Bottom;
				if (HeaderGrid != null)
				{
					ARect.Top += HeaderGrid.RowCount;
					ARect.Bottom += HeaderGrid.RowCount;
				}
			}
			else if (NativeGrid.Selections[0].Type == TSelectionType.stRangeSelection)
			{
				ARect.Left = NativeGrid.Selections[0].Selection.Left;
				ARect.Top = NativeGrid.Selections[0].Selection.Top;
				ARect.Right = NativeGrid.Selections[0].Selection.Right;
				ARect.Bottom = NativeGrid.Selections[0].Selection.Bottom;
				if (HeaderGrid != null)
				{
					ARect.Top += HeaderGrid.RowCount;
					ARect.Bottom += HeaderGrid.RowCount;
				}
			}
			else if (NativeGrid.Selections[0].Type == TSelectionType.stFullSelection)
			{
				ARect.Left = NativeGrid.FixedCols-NativeGrid.FixedEditCols;
				ARect.Top = this.DataRowOffset;
				ARect.Right = ColCount-1;
				ARect.Bottom = RowCount-1;
			}
            string strText = "";
            for (int i = ARect.Top; i <= ARect.Bottom; ++i )
            {
                string strLine = "";
                for ( int j = ARect.Left; j <= ARect.Right; ++j )
                {
                    if ( j == ARect.Left )
                    {
                        strLine =  GetCellValue(j, i ) ;
                    }
                    else
                    {
                        strLine = strLine + "\t" + GetCellValue(j,i);
                    }
                }
                if ( i == ARect.Top )
                {
                    strText = strLine;
                }
                else
                {
                    strText = strText + "\r\n" + strLine;
                }
            }

            if (!string.IsNullOrEmpty(strText))
            {
                Clipboard.SetText(strText);
            }

			HasCopy  = true;

			return HasCopy;
		}

		protected virtual void AddNewRow(int count)
		{
		}

		public virtual void PasteFromClipboard(Braletor.BRITETIX.WinForm.Actions.BRITETIXGridPasteAction pasteAction)
		{
		}

		public bool PasteTextFromClipboard()
		{
			int Row2;
			int Col2;
			string[] strArr = null;
			string[] strLine =null;
			bool Result;
			TGridRect TempRect = new TGridRect();

			Result = false;
			if (!_EventEnabled)
				return Result;

			if ( NativeGrid.Selections.Count != 1 )
				return Result;

			string strPaste;
			strPaste = Clipboard.GetText();
			if ( strPaste == null || strPaste == "" ) 
				return Result;

			// Pasting must start at or after the first data row and data column.
			if (Row < DataRowOffset || Col<(NativeGrid.FixedCols-NativeGrid.FixedEditCols))
				return Result;

			if (NativeGrid.Selections[0].Type == TSelectionType.stColSelection)
			{
				Row = DataRowOffset;
			}
			if (NativeGrid.Selections[0].Type == TSelectionType.stRowSelection)
			{
				Col = NativeGrid.FixedCols - NativeGrid.FixedEditCols;
			}

			IGSPModel model ;
			model = GetModelProvider().ModelIntf ;

			// All cell writes run in one model transaction. Any exception rolls back every pasted
			// value and is rethrown.
			if (model != null)
				model.BeginTransaction();
			try
			{
				// Empty lines are dropped, so a trailing newline adds no row. Tabs become line
				// breaks before the split, which keeps empty fields, so each value stays in its
				// column.
				strArr = strPaste.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
				int rowCount = RowCount;
				if (FooterGrid != null)
					rowCount -= FooterGrid.RowCount;

				// Footer rows are excluded from the paste target. If the user agrees, enough rows
				// are added for the whole paste. If not, rows past the end are cut off.
				if (Row + strArr.Length > rowCount)
				{
					if (MsgBox.ConfirmDlgYesNo(@"粘贴区域行数过小，是否扩充当前行以适应粘贴内容？") == DialogResult.Yes)
					{
						AddNewRow(Row + strArr.Length - rowCount);
						rowCount = RowCount;
						if (FooterGrid != null)
							rowCount -= FooterGrid.RowCount;
					}
				}

				strLine = strArr[0].Replace("\t","\r\n").Split(new string[]{"\r\n"}, StringSplitOptions.None);
				Col2 = Col;
				for (Row2 = 0; Row2 < strArr.Length; Row2 ++ )
				{
					if ( Row + Row2 >= rowCount) 
						break;

					strLine = strArr[Row2].Replace("\t","\r\n").Split(new string[]{"\r\n"}, StringSplitOptions.None);
					Col2 = Col;
					for (int Col1 = 0; Col1 < strLine.Length; Col1 ++ )
					{
						if ( ( Col2 ) >= ColCount ) 
							break;

						IGSPField field ;
						field = _GridHandler.GetField(Col2, Row + Row2, GSPDBFieldSettingType.gftEdit)  ;

						TEditStyle editStyle;
						editStyle = GetCellEditStyle(Col2, Row + Row2);
						// Read-only targets are skipped, but the column counter still advances, so
						// values stay aligned with their columns.
						if ( field == null || field.Readonly || (editStyle == TEditStyle.esEllipsisReadOnly))
						{
							Col2++;
							continue;
						}

						GSPDBCustomGridRules gridRules = _GridHandler.GetGridRules(Col2, Row + Row2);
						GSPDBCustomFieldSetting fieldSetting = GetFieldSetting(Col2, Row + Row2);
						if (gridRules != null && fieldSetting != null)
						{
							GSPDBReadonlyRule readOnlyRule = (GSPDBReadonlyRule)gridRules.Match(
								BRITETIXGridRuleType.grtReadonly,
								DoGetVarValue, fieldSetting, field,
								Row + Row2, Col2) ;
							if (readOnlyRule != null && readOnlyRule.Readonly)
							{
								Col2++;
								continue;
							}
						}
						SetCellValue(Col2, Row + Row2, strLine[Col1]);
						Col2++;
					}
				} 
				NativeGrid.Selections.Clear();
				TempRect.Left = Col;
				TempRect.Top = Row;
				// The new selection covers the pasted area, sized by the last line's field count
				// and clipped to the grid.
				TempRect.Right = Math.Min(TempRect.Left + strLine.Length - 1, ColCount - 1);
				TempRect.Bottom = Math.Min(TempRect.Top + strArr.Length - 1, rowCount - 1);
				Selections.Add(TempRect, TSelectionType.stRangeSelection);

				strLine=null;
				strArr=null;
				NativeGrid.Invalidate();
		
				Result = true;

				if (model != null)
				{	
					model.EndTransaction();
					// The whole paste is logged once, against the current record, with empty old
					// and new values.
					DoLogCommand(model, GetDataSource().CurrentRecord, Col, Row, "", "", GetFieldSetting(Col, Row));
				}
			}
			catch
			{
				if (model!=null)
					model.Rollback();
				throw;
			}
			return Result;
		}

		protected void DoKeyDown(ref Int16 Key, TShiftStates Shift)
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			if (AutoClipbrd)
			{
				if ( !NativeGrid.EditorMode) 
				{ 
					// Clipboard shortcuts are only handled outside the editor, so the editor keeps
					// its own copy and paste. They run before KeyDownEvents and return without
					// raising it.
					if ((((byte)(Shift & TShiftStates.ssCtrl)) > 0)) 
					{
						if ((Key == 99) || (Key == 67)) 
						{
							Braletor.BRITETIX.WinForm.Actions.BRITETIXGridCopyAction copyAction = CreateCopyAction();
							if (copyAction == null)
								CopyTextToClipbrd();
							else if (copyAction.Enabled)
								copyAction.Execute();
							else
								CopyTextToClipbrd();
							return;
						} 
						if ((Key == 120) || (Key == 88)) 
						{
							Braletor.BRITETIX.WinForm.Actions.BRITETIXGridCutAction cutAction = CreateCutAction();
							if (cutAction == null)
								CopyTextToClipbrd();
							else if (cutAction.Enabled)
								cutAction.Execute();
							else
								CopyTextToClipbrd();
							return;
						}
						if ((Key == 118) || (Key == 86)) 
						{
							Braletor.BRITETIX.WinForm.Actions.BRITETIXGridPasteAction pasteAction = CreatePasteAction();
							if (pasteAction == null)
								PasteTextFromClipboard();
							else
								PasteFromClipboard(pasteAction);
							return;
						}		
					}
				}
			}

			// A handled KeyDown event stops the built-in delete handling below.
			if (OnKeyDown(ref Key,Shift)) 
				return;

			if ( ( Key == 46 ) || ( Key == 8 ) ) 
			{
				// Only unmodified keys clear cells. A drop-down list in the editor is cleared only
				// when its field is optional and writable.
				if ( Shift == 0 ) 
				{
					if (!NativeGrid.EditorMode)
					{
						DoClearCells();
					}
					else
					{
						TEditStyle editStyle;
						editStyle = GetCellEditStyle(Col, Row);
						if (editStyle == TEditStyle.esDropDownList)
						{
							IGSPField field ;
							field  = _GridHandler.GetField(Col, Row, GSPDBFieldSettingType.gftEdit);
							if (field!=null && !field.FieldSchema.Required && !field.Readonly)
							{
								NativeGrid.InplaceEditor.Text = "";
							}
						}
						else if (editStyle == TEditStyle.esEllipsisReadOnly || editStyle == TEditStyle.esDropDownWindowReadOnly)
						{
							DoClearCells();
						}
					}
				}
			}
		}

		protected void DoKeyPress(ref Char Key)
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;
			OnKeyPress(ref Key) ;
		}

		protected void DoKeyUp(ref Int16 Key, TShiftStates Shift) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;
			OnKeyUp(ref Key, Shift) ;
		}

		protected virtual void DoMouseDown(TMouseButton Button, TShiftStates Shift, int X, int Y, int ACol, int ARow) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			OnMouseDown(Button, Shift, X, Y, ACol, ARow);
		}

		protected virtual void DoMouseUp(TMouseButton Button, TShiftStates Shift, int X, int Y, int ACol, int ARow) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

			OnMouseUp(Button, Shift, X, Y, ACol, ARow);
		}

		protected virtual void DoMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, 
			TMoveReason AMoveReason) 
		{
			if ( !_EventEnabled || !_Loaded || !_Active )
				return;

            if(AOldCurrent.Y != ANewCurrent.Y)
            {
                // On a row change, the fixed cells at the start of the old and new rows are
                // repainted, so row indicators follow the cursor. On a column change, the fixed
                // header cells are repainted.
                for(int i =0 ;i<NativeGrid.FixedCols; i++)
                {
                    NativeGrid.InvalidateCell(i,AOldCurrent.Y);
                    NativeGrid.InvalidateCell(i,ANewCurrent.Y);
                }
            }
            if(AOldCurrent.X != ANewCurrent.X)
            {
                for(int i =0 ;i<NativeGrid.FixedRows; i++)
                {
                    NativeGrid.InvalidateCell(AOldCurrent.X, i );
                    NativeGrid.InvalidateCell(ANewCurrent.X, i);
                }
            }
			
			OnMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason);
		}
		#endregion

		#region 方法
		public TGridOptions IncludeOption(TGridOptions AGridOptions, TGridOptions AOption)
		{
			return AGridOptions | AOption;
		}

		public TGridOptions DecludeOption(TGridOptions AGridOptions, TGridOptions AOption)
		{
			return (AGridOptions &~ AOption);
		}

		public bool HasOption(TGridOptions AGridOptions, TGridOptions AOption)
		{
			// Non-zero means any bit of AOption is set, not all of them.
			return (int)(AGridOptions & AOption) > 0;
		}

		public TGridOptionExs IncludeOptionEx(TGridOptionExs AGridOptions, TGridOptionExs AOption)
		{
			// The extended options fit in a byte, so a combination is built with byte arithmetic.
			return (TGridOptionExs) ((byte)AGridOptions | (byte)AOption);
		}

		public TGridOptionExs DecludeOptionEx(TGridOptionExs AGridOptions, TGridOptionExs AOption)
		{
			return (TGridOptionExs) ((byte)AGridOptions & ~(byte)AOption);
		}

		public bool HasOptionEx(TGridOptionExs AGridOptions, TGridOptionExs AOption)
		{
			return (int)(((byte)AGridOptions) & (byte)AOption) > 0;
		}

		public TGridOptions IncludeOption(TGridOptions AOption)
		{
			return NativeGrid.Options | AOption;
		}

		public TGridOptions DecludeOption(TGridOptions AOption)
		{
			return (NativeGrid.Options & ~AOption);
		}

		public bool HasOption(TGridOptions AOption)
		{
			return (int)(NativeGrid.Options & AOption) > 0;
		}

		public TGridOptionExs IncludeOptionEx(TGridOptionExs AOption)
		{
			return (TGridOptionExs) ((byte)NativeGrid.OptionExs | (byte)AOption);
		}

		public TGridOptionExs DecludeOptionEx(TGridOptionExs AOption)
		{
			return (TGridOptionExs) ((byte)NativeGrid.OptionExs & ~(byte)AOption);
		}

		public bool HasOptionEx(TGridOptionExs AOption)
		{
			return (int)(((byte)NativeGrid.OptionExs) & (byte)AOption) > 0;
		}

		/// <summary>
		/// 取消编辑
		/// </summary>
		public virtual void CancelEditor() 
		{
			NativeGrid.CancelEditor();
			if (NativeGrid.HeaderGrid!=null)
				NativeGrid.HeaderGrid.CancelEditor();
			if (NativeGrid.FooterGrid!=null)
				NativeGrid.FooterGrid.CancelEditor();
			// The main grid's editor is cancelled both before and after the header and footer
			// grids.
			NativeGrid.CancelEditor();
		}

		public virtual void EndEdit()
		{
			if (EditorMode && CanEditHide())
				EditorMode = false;
		}

		public virtual bool CanEditHide()
		{
			bool result;
			result = true;
			// Every part grid that is editing must agree before the editor may hide. The first
			// refusal stops the checks.
			if (NativeGrid.EditorMode)
				result = NativeGrid.CanEditHide();
			if (result && (NativeGrid.HeaderGrid != null) 
				&& NativeGrid.HeaderGrid.EditorMode)
				result = NativeGrid.HeaderGrid.CanEditHide();
			if (result && (NativeGrid.FooterGrid != null) 
				&& NativeGrid.FooterGrid.EditorMode)
				result = NativeGrid.FooterGrid.CanEditHide();
			return result;
		}

		public virtual void HideEditor()
		{
			NativeGrid.HideEditor();
			if (NativeGrid.HeaderGrid!=null)
				NativeGrid.HeaderGrid.HideEditor();
			if (NativeGrid.FooterGrid!=null)
				NativeGrid.FooterGrid.HideEditor();
		}

		public virtual void ShowEditor()
		{
			NativeGrid.EditorMode = true;
		}

		public bool InExpandRegion(int X, int Y)
		{
			return NativeGrid.InExpandRegion(X, Y);
		}

		protected void BeginCommandGroup()
		{
			_CommandUpdateCount++;
		}

		protected void EndCommandGroup()
		{
			_CommandUpdateCount--;
		}

		protected void Flush()
		{
			if (NativeGrid.EditorMode && NativeGrid.CanEditHide())
				NativeGrid.HideEditor();
			if (NativeGrid.HeaderGrid != null && NativeGrid.HeaderGrid.EditorMode && NativeGrid.HeaderGrid.CanEditHide())
				NativeGrid.HeaderGrid.HideEditor();
		}

		protected virtual BRITETIXModelProvider GetModelProvider()
		{
			return null;
		}

		protected virtual GSPDBDataSource GetDataSource()
		{
			return null;
		}

		protected virtual int GetRowNo(int ARow)
		{
			return -1;
		}

		protected virtual int GetOrderNo(int ARow)
		{
			return GetRowNo(ARow);
		}

		protected virtual int GetCurrentRowNo()
		{
			return -1;
		}

		public virtual Rectangle CellRect(int col, int row)
		{
			TGridRect rect = NativeGrid.CellRect(col, row);
			Rectangle result = new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
			return result;
		}

		public virtual String GetCellValue(int ACol, int ARow) 
		{
			string result ;
			result = String.Empty;

			//调用回调
			DoQueryCellValue(ACol, ARow, ref result) ;

			return result ;
		}

		public virtual string GetCellEditText(int ACol, int ARow) 
		{
			string result ;
			result = String.Empty;

			//获取编辑框文本
			DoGetEditText(ACol, ARow, ref result);

			return result ;
		}

		public virtual void SetCellValue(int ACol, int ARow, String AValue) 
		{
			if( _GridHandler.GetIsTitle(ACol, ARow) || _GridHandler.GetIsFilter(ACol,ARow) 
                || _GridHandler.GetIsHeader(ACol, ARow) || _GridHandler.GetIsTotal(ACol, ARow) )
				return ;

			IGSPField field ;
			field = _GridHandler.GetField(ACol, ARow, GSPDBFieldSettingType.gftSave) ;

			if ( field == null || field.Readonly )
				return ;

			if ( (field.FieldKind==TGSPFieldKind.fkCalc) )
				return;

            GSPDBCustomFieldSetting setting;
			setting = _GridHandler.GetFieldSetting(ACol, ARow);
			string saveFieldName=string.Empty;
			if (!string.IsNullOrEmpty(setting.SaveFieldName))
				saveFieldName = setting.SaveFieldName;
			else
				saveFieldName = setting.EditFieldName;

			IGSPModel model = null;

			// 分析器为空
			if (setting.SaveRuleParser == null)
			{
				// The first character of the save field name selects the path: '&' writes the
				// formula, '#' writes a lookup code, and anything else writes the value. An empty
				// name throws IndexOutOfRangeException here.
				if((saveFieldName)[0] == '&')		// 公式字段
				{
					if(field.FieldSchema.FieldKind == TGSPFieldKind.fkEnum) 
					{
						field.AsString = AValue	;
						return;
					}

					if((field.FieldKind!=TGSPFieldKind.fkExpr) && (field.DataType == TGSPDataType.dtDateTime) ) 
					{
						SetCellValue_SetFieldValue(field, AValue, ACol, ARow);
						return;
					}

					string oldExpression;
					oldExpression = field.Expression;
					try 
					{
						field.Expression = AValue;
					}
					catch (Exception e) 
					{
						// 恢复到以前的数据。注：只能恢复表达式
						if(model != null && (!model.Readonly)) 
							field.Expression = oldExpression;
						throw e;
					}
				} 
				else if((saveFieldName)[0] == '#')	// 关联字段
				{
					// Blank or whitespace lookup input clears the field to null.
					if ( AValue.Trim() == "" ) 
					{
						field.DataIsNull = true;
						return ;
					}

					if (field.Record!=null && field.Record.Table!=null)
					{
						IList<TGSPPickItem> fieldPickList = GetFieldPickList(ACol, ARow);
						
						String pickResult = string.Empty;

						// 先进行代码查找
						if ( (fieldPickList!=null) && FindByPickResult(fieldPickList, AValue.Trim(), ref pickResult) )
						{
							field.AsString = AValue;
							return ;
						}

						// 进行名称查找
						String displayText = string.Empty;
						if ( (fieldPickList!=null) && FindByDisplayText(fieldPickList, AValue.Trim(), ref displayText) )
						{
							// displayText receives the PickResult, so the code is stored even when
							// the user typed the display text.
							field.AsString = displayText;
							return ;
						}

						// 进行动态查找
						if ( field.FieldKind == TGSPFieldKind.fkNormalData ) 
						{// 数据字段应存代码
							field.AsString = AValue;
							return;
						}

						if ( (field.FieldKind == TGSPFieldKind.fkForeignKey) 
							&& (((IGSPForeignKeyFieldSchema)field.FieldSchema).ConstraintErrMsg!=String.Empty) )  
						{
							throw new BRITETIXException(((IGSPForeignKeyFieldSchema)field.FieldSchema).ConstraintErrMsg);
						}
						throw new BRITETIXException(string.Format("[{0}]不在列表", AValue));
					}
					field.AsString = AValue;
					return;
				} 
				else 
				{
					if ( String.IsNullOrEmpty(AValue) || (field.BaseDataType == TGSPBaseDataType.bdtString) )
					{
						SetCellValue_SetFieldValue(field, AValue, ACol, ARow);
						return;
					}

					try
					{
						// Plain input is first evaluated as an expression against the record. If
						// evaluation throws, the text is stored literally. Empty input and fields
						// of base type bdtData skip evaluation.
						AValue = field.Record.EvalExpr(AValue).AsString;
					}
					catch
					{
					}
					SetCellValue_SetFieldValue(field, AValue, ACol, ARow);
					return;
				}
			}
			else
			{
				GSPDBGridSettingSaveRuleParser AParser = setting.SaveRuleParser;
				AParser.EditText = AValue;
				AParser.GetVarValue = this.DoGetVarValue;

				// With a save rule parser, the rule's result is saved instead of the raw text. A
				// null or invalid result clears the field.
				AParser.Evaluate(ARow,ACol,null);
				if(AParser.Parser.Result==null || AParser.Parser.Result.IsInvalid || AParser.Parser.Result.IsNull)
				{
					field.DataIsNull = true;
					return;
				}

				if((saveFieldName)[0] == '&')		// 公式字段
				{
					if(field.FieldSchema.FieldKind == TGSPFieldKind.fkEnum) 
					{
						field.AsString = AParser.Parser.Result.AsString;
						return;
					}

					if((field.DataType == TGSPDataType.dtDateTime) && (!field.IsInvalid) && (!field.IsNull)) 
					{
						field.AsFloat = GrandStrUtils.ChsStrToDateTime(AParser.Parser.Result.AsString).ToOADate();
						return;
					}

					string oldExpression;
					oldExpression = field.Expression;
					try 
					{
						field.Expression = AParser.Parser.Result.AsString;
					} 
					catch (Exception e) 
					{
						// 恢复到以前的数据。注：只能恢复表达式
						field.Expression = oldExpression;
						throw e;
					}					
				} 
				else 
				{
					SetCellValue_SetFieldValue(field, AParser.Parser.Result.AsString, ACol, ARow);
				} 
			}
		}

		private void SetCellValue_SetFieldValue(IGSPField field, String AValue, int ACol, int ARow) 
		{
			if ( field.DataType == TGSPDataType.dtDateTime ) 
			{
				if ( AValue.Trim() == "" ) 
				{
					field.DataIsNull = true;
					return ;
				}
				// Date-time text must pass IsValidDateTime, or the input is rejected with an
				// exception naming the value.
				if ( GrandStrUtils.IsValidDateTime(AValue) )
				{
					field.AsDateTime = GrandStrUtils.ChsStrToDateTime(AValue) ;
					return ;
				} 
				throw new BRITETIXException(String.Format("[{0}]不是合法的日期时间", AValue)) ;
			}
			if ( field.FieldKind == TGSPFieldKind.fkEnum ) 
			{
				if ( AValue.Trim() == "" ) 
				{
					field.DataIsNull = true;
					return ;
				}

				// A choice field takes numeric input as its integer code and any other text as its
				// display string.
				if ( IsInteger(AValue) )
					field.AsInteger = Convert.ToInt32(AValue);
				else
					field.AsString = AValue	;
				return ;
			}

			if( new ArrayList(new TGSPDataType[]{TGSPDataType.dtShortInt,TGSPDataType.dtSmallInt,TGSPDataType.dtLongInt,TGSPDataType.dtInt64,TGSPDataType.dtByte}).Contains(field.DataType) ) 
			{
				// Integer types round-trip through Int64, so "007" is stored as "7". Non-numeric
				// text throws FormatException, which DoQueryEditHide turns into an input-error
				// dialog.
				if( string.IsNullOrEmpty(AValue) ) 
					field.IsNull = true;
				else 
					field.AsString = (Convert.ToInt64(AValue)).ToString();
			} 
			else if(new ArrayList(new TGSPDataType[]{TGSPDataType.dtDouble, TGSPDataType.dtDouble}).Contains(field.DataType) ) 
			{
				if( string.IsNullOrEmpty(AValue) ) 
					field.IsNull = true;
				else 
					field.AsString = (Convert.ToDouble(AValue)).ToString();
			} 
			else if(GetCellDataType(ACol,ARow) == TCellDataType.cdtWideString)
			{
				if (field.FieldSchema.IsUniCode)
					field.AsWideString = AValue;
				else
					field.AsString = AValue;
			}
			else
			{
				if (field.FieldSchema.IsUniCode)
					field.AsWideString = AValue;
				else
					field.AsString = AValue;
			}
     	}

		public GSPDBCustomFieldSetting GetFieldSetting(int ACol, int ARow)
		{
			return _GridHandler.GetFieldSetting(ACol, ARow);
		}

		public IGSPRecord GetCurRecord()
		{
			return _GridHandler.GetRecord(Col,Row);
		}

		public IGSPField GetCurField()
		{
			return _GridHandler.GetField(Col, Row, GSPDBFieldSettingType.gftEdit);
		}

		public virtual TCellDataType GetCellDataType(int ACol, int ARow)
		{
			// Only the data hook is consulted, not the base cell format or the rule path.
			ICellAttribute att = NativeGrid.CreateCellAttribute();
			DoGetCellAttr(ACol, ARow, TCellAttributes.caDataType, att);
			return att.DataType;
		}

		public virtual TEditStyle GetCellEditStyle(int ACol, int ARow)
		{
			TEditStyle editStyle;
			editStyle = TEditStyle.esSimple;
			DoQueryEditStyle(ACol, ARow, ref editStyle);
			return editStyle;
		}

		public virtual ICellAttribute GetCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs)
		{
			ICellAttribute result = NativeGrid.CreateCellAttribute();

			DoQueryCellAttr(ACol, ARow, ACellAttrs, result);

			return result;
		}

		public virtual bool GetCellEditable(int ACol, int ARow)
		{
			bool result;
			result = true;

			DoQueryEditorMode(ACol, ARow, ref result);

			return result;
		}

        public virtual bool GetCellFocusable(int ACol,int ARow)
        {
            bool result  = true;

            DoQueryReadonly(ACol, ARow, ref result);
            // The readonly query is inverted: a focusable cell is one that is not read-only.
            return !result;
        }

		public virtual int GetLevel(int ARow)
		{
			byte temp = 0;
			DoQueryRowLevel(ARow, ref temp);
			return temp;
		}

		public virtual IStringList GetDropDownList(int ACol, int ARow)
		{
			IStringList temp = NativeGrid.CreateStringList();
			// The drop-down starts at 8 visible rows unless a handler changes it.
			uint value = 8;
			DoGetDropDownList(ACol, ARow, temp, ref value);
			return temp;
		}

		public virtual int GetRowHeights(int ARow)
		{
			return NativeGrid.GetRowHeights(ARow);
		}

		public virtual void SetRowHeights(int ARow, int AValue)
		{
			NativeGrid.SetRowHeights(ARow, AValue);
		}

		public virtual void UpdateRowHeights(int ARow, int AValue)
		{
			NativeGrid.UpdateRowHeights(ARow, AValue);
		}

		public virtual int GetColWidths(int ACol)
		{
			return NativeGrid.GetColWidths(ACol);
		}

		public virtual void SetColWidths(int ACol, int AValue)
		{
			NativeGrid.SetColWidths(ACol, AValue);
		}

        public TGridCoord GetMergeLeftTop(int ACol, int ARow)
        {
            if (HeaderGrid == null)
                return NativeGrid.GetMergeLeftTop(ACol, ARow);
            else
            {
                // Rows below the header count map into the main grid's own row range. Rows within
                // the header count go to the header grid.
                if (ARow - HeaderGrid.RowCount >= 0)
                    return NativeGrid.GetMergeLeftTop(ACol, ARow - HeaderGrid.RowCount);
                else return NativeGrid.HeaderGrid.GetMergeLeftTop(ACol, ARow);
            }
        }

        /// <summary>
        /// 获得指定位置所属的合并块的区域
        /// </summary>
        public TGridRect GetMergeRect(int ACol, int ARow)
        {
            if (HeaderGrid == null)
                return NativeGrid.GetMergeRect(ACol, ARow);
            else
            {
                if (ARow - HeaderGrid.RowCount >= 0)
                    return NativeGrid.GetMergeRect(ACol, ARow - HeaderGrid.RowCount);
                else
                    return NativeGrid.HeaderGrid.GetMergeRect(ACol, ARow);
            }
        }

		public void SetFocus()
		{
			NativeGrid.SetFocus();
		}

		public virtual void FocusCell(int ACol, int ARow)
		{
			NativeGrid.FocusCell(ACol, ARow, true);
			Row = ARow;
			Col = ACol;
		}
		#endregion

		#region Event

		private bool CalcRowNodeWidth_IsShowTreeLineCol(int ACol)
		{
			return ACol == NativeGrid.FixedCols - NativeGrid.FixedEditCols;
		}
		private void CalcRowNodeWidth_GetCellFont(int ACol, int ARow, string AValue, out string fontName, 
			out int fontSize, out int fontColor, out FontStyle fontStyle)
		{
			ICellAttribute att;
			att = GetCellAttr(ACol, ARow, TCellAttributes.caFontName | TCellAttributes.caFontSize | TCellAttributes.caFontColor | TCellAttributes.caFontStyles);
			fontName = att.FontName;
			fontSize = att.FontSize;
			fontColor = att.FontColor;
			fontStyle = att.FontStyles;
		}

		private TCellDataType CalcRowNodeWidth_GetCellDataType(int ACol, int ARow, string AValue)
		{
			ICellAttribute att =GetCellAttr(ACol,	ARow, TCellAttributes.caDataType);
			return att.DataType;
		}

		private int CalcRowNodeWidth_GetHorzMargin(int ACol, int ARow, string AValue)
		{
			ICellAttribute att =GetCellAttr(ACol, ARow, TCellAttributes.caLeftMargin | TCellAttributes.caRightMargin);
			return att.LeftMargin + att.RightMargin;

		}

		private int CalcRowNodeWidth_MinTextWidth(string AText, string fontName, 
			int fontSize, int fontColor, FontStyle fontStyle,TCellDataType ACellDataType)
		{
			if (String.IsNullOrEmpty(AText))
				return 0;
			return NativeGrid.MinTextWidth(AText, fontName, fontSize, fontStyle, ACellDataType);
		}

		private int CalcRowNodeWidth_CalcCellTextWidth(int ACol, int ARow, string AValue, TCellDataType ACellDataType)
		{
			string fontName;
			int fontSize;
			int fontColor;
			FontStyle fontStyle;
			CalcRowNodeWidth_GetCellFont(ACol, ARow, AValue, out fontName, out fontSize, out fontColor, out fontStyle);

			bool inEditor;

			// The cell being edited is measured by its live editor text rather than its stored
			// value, so the column fits what is being typed.
			inEditor = ACol == Col && ARow == Row && EditorMode;
			if (inEditor)
				return CalcRowNodeWidth_MinTextWidth(this.InplaceEditText, fontName, 
				    fontSize, fontColor, fontStyle,ACellDataType);
			else
				return CalcRowNodeWidth_MinTextWidth(AValue, fontName, 
				    fontSize, fontColor, fontStyle,ACellDataType);
		}

		private int CalcRowNodeWidth_CalcTreeCellWidth(int ACol, int ARow, string AValue, int ALevel,TCellDataType ACellDataType)
		{
			// A tree column reserves 10 pixels per level plus 10 more for the node glyph. Example:
			// level 2 adds 30. The caller passes level + 1, so level 0 already adds 20.
			return CalcRowNodeWidth_CalcCellTextWidth(ACol, ARow, AValue,ACellDataType) + ALevel * 10 + 10;
		}

		private int CalcRowNodeWidth_CalcBoolCellWidth(int ACol, int ARow, string AValue)
		{
			// A checkbox cell is 13 pixels wide plus its horizontal margins. The text is ignored.
			return 13 + CalcRowNodeWidth_GetHorzMargin(ACol, ARow, AValue);
		}

		private int CalcRowNodeWidth_CellWidth(int ACol, int ARow, string AValue)
		{
			TCellDataType ACellDataType;

			ACellDataType = CalcRowNodeWidth_GetCellDataType(ACol, ARow, AValue);
			if (NativeGrid.IsTree && CalcRowNodeWidth_IsShowTreeLineCol(ACol))
				return CalcRowNodeWidth_CalcTreeCellWidth(ACol, ARow, AValue, GridHandler.GetLevel(-1, ARow) + 1,ACellDataType);
			else if (ACellDataType == TCellDataType.cdtBoolean)
				return CalcRowNodeWidth_CalcBoolCellWidth(ACol, ARow, AValue);
			else
				return CalcRowNodeWidth_CalcCellTextWidth(ACol, ARow, AValue,ACellDataType);
		}

		private int CalcRowNodeWidth_ImageWidth(int ACol, int ARow, string AValue)
		{
			int result = 0;
			if (imageList != null)
			{
				ICellAttribute att;
				att = GetCellAttr(ACol, ARow, TCellAttributes.caLeftMargin | TCellAttributes.caRightMargin 
					| TCellAttributes.caImageIndex | TCellAttributes.caImageLayout);
				if (((((TCellImageLayout)((byte)att.ImageLayout)) == TCellImageLayout.clImageLeft)))  
				{ 
					if (att.ImageIndex != -1)
						result = imageList.ImageSize.Width + att.LeftMargin + att.RightMargin;
				} 
				else if (att.ImageLayout == TCellImageLayout.clImageRight) 
				{ 
					if (att.ImageIndex != -1)
						result = imageList.ImageSize.Width + att.LeftMargin 	+ att.RightMargin;
				}
			}
			return result;
		}

		protected int CalcRowNodeWidth(int ACol, int ARow, string AValue)
		{
			int result;
			result = CalcRowNodeWidth_ImageWidth(ACol, ARow, AValue) 
				+ CalcRowNodeWidth_CellWidth(ACol, ARow, AValue) 
				+ CalcRowNodeWidth_GetHorzMargin(ACol, ARow, AValue);
			// Auto-fit never yields a column narrower than 10 pixels. This matches the minimum
			// that DoQueryColWidthsChanged enforces on manual resizing.
			if (result < 10)
				result = 10;
			return result;
		}

		private bool CalcRowNodeHeight_IsShowTreeLineCol(int ACol)
		{
			return ACol == NativeGrid.FixedCols - NativeGrid.FixedEditCols;
		}

		private TCellDataType CalcRowNodeHeight_GetCellDataType(int ACol, int ARow)
		{
			ICellAttribute att;
			att = GetCellAttr(ACol,	ARow, TCellAttributes.caDataType);
			return att.DataType;
		}

		private void CalcRowNodeHeight_GetCellFont(int ACol, int ARow, out string fontName, 
			out int fontSize, out FontStyle fontStyle)
		{
			ICellAttribute att;
			att = GetCellAttr(ACol, ARow, TCellAttributes.caFontName | TCellAttributes.caFontSize | TCellAttributes.caFontStyles);
			fontName = att.FontName;
			fontSize = att.FontSize;
			fontStyle = att.FontStyles;
		}

		private int CalcRowNodeHeight_MinTextHeight(string AText, string fontName, 
			int fontSize, FontStyle fontStyle, int AWidth,TCellDataType ACellDataType)
		{
			return NativeGrid.MinTextHeight(AText, fontName, fontSize, fontStyle, AWidth, ACellDataType);
		}

		protected int CalcRowNodeHeight(int ACol,int ARow, int AWidth, String AValue) 
		{
            int LeftMargin = NativeGrid.CellHorzMargin;
            int TopMargin = NativeGrid.CellVertMargin;

            String Text = AValue ;
            int RowNodeWidth;
            RowNodeWidth = AWidth - LeftMargin*2;

			TCellDataType ACellDataType;
			ACellDataType = CalcRowNodeHeight_GetCellDataType(ACol, ARow);

			if ((NativeGrid.IsTree && CalcRowNodeHeight_IsShowTreeLineCol(ACol)) )
            {
                // This is the same tree indent as in CalcRowNodeWidth, subtracted from the wrap
                // width, so heights are measured on the text area only.
                RowNodeWidth -= (GridHandler.GetLevel(-1,ARow)+1)*10 + 10 ;
            }
			else if (ACellDataType == TCellDataType.cdtBoolean)
			{
				RowNodeWidth -= 13;
			}

            string fontName;
            int fontSize;
            FontStyle fontStyle;
            CalcRowNodeHeight_GetCellFont(ACol, ARow, out fontName, out fontSize, out fontStyle);

			return CalcRowNodeHeight_MinTextHeight(Text, fontName, fontSize, fontStyle, RowNodeWidth, ACellDataType)
				+ TopMargin * 2;
        }

        public void AdjustFitColWidths_DoAdjustFitColWidths(GSPDBCustomGrid AGrid, IList<int> AOriginColWidths, IList<int> AMinColWidths, IList<int> AFitCols, IList<int> AAdjustColWidths, int ACol)
        {
            int i;
            IList<int> temp = new List<int>();

            bool showScollbar = AGrid.NativeGrid.GetScrollBarSize(1) > 0 ;

            for (i = 0; i < AGrid.ColCount; ++i)
            {
                if (i != ACol)
                    temp.Add( AOriginColWidths[i] );
                else
                    temp.Add( AGrid.GetColWidths(ACol) );
            }
            for (i = 0; i < AFitCols.Count; ++i)
            {
                temp[(int)AFitCols[i]] = AAdjustColWidths[i];
            }
            if ( showScollbar )
            {
                for (i = 0; i < AGrid.ColCount; ++i)
                {
                    // With a vertical scrollbar showing, columns are widened before any are
                    // narrowed. Without it, columns are narrowed first. Each ordering keeps the
                    // running total of widths from crossing the point where the scrollbar would
                    // appear or disappear partway through the pass.
                    if ( AGrid.GetColWidths(i) < (int)temp[i] )
                    {
                        AGrid.SetColWidths(i, (int)temp[i]);
                    }
                }
            }
            for (i = 0; i < AGrid.ColCount; ++i)
            {
                if ( AGrid.GetColWidths(i) > (int)temp[i] )
                {
                    AGrid.SetColWidths(i, (int)temp[i]);
                }
            }
            if ( !showScollbar )
            {
                for (i = 0; i < AGrid.ColCount; ++i)
                {
                    if ( AGrid.GetColWidths(i) < (int)temp[i] )
                    {
                        AGrid.SetColWidths(i, (int)temp[i]);
                    }
                }
            }
        }

        public void AdjustFitColWidths(GSPDBCustomGrid AGrid, IList<int> AOriginColWidths, IList<int> AMinColWidths, IList<int> AFitCols, int ACol)
        {
            int i;
            int totalW;
            IList<int> cw;
            cw = new List<int>() ;

            //判断是否是第一次调整初始的列宽
            if (AFitCols.Count == 0)
            {
                if (ACol != -1)
                    AOriginColWidths[ACol] = AGrid.GetColWidths(ACol);
                AdjustFitColWidths_DoAdjustFitColWidths(AGrid, AOriginColWidths, AMinColWidths, AFitCols, cw, ACol);
                return;
            }

            //获取原始的总宽度
            double ratio;
            int OriginTotalWidth = 0;
            for (i = 0; i < AOriginColWidths.Count; ++i)
            {
                // Each column contributes its width plus one grid line. Example: three 100-pixel
                // columns with 1-pixel lines give 303. If ACol is set, its stored width is then
                // swapped for its current width.
                OriginTotalWidth += AOriginColWidths[i] + AGrid.NativeGrid.GridLineWidth;
            }
            if(ACol != -1)
                OriginTotalWidth = OriginTotalWidth - AOriginColWidths[ACol] +  AGrid.GetColWidths(ACol);
            /*先获取原始的列宽并记录ACol的位置*/
            int tempCol = -1;
            cw.Clear();
            totalW = 0;								//totalW是所有调整列的原始宽度
            for (i = 0; i < AFitCols.Count; ++i)
            {
                if ((int)AFitCols[i] != ACol)
                {
                    cw.Add( AOriginColWidths[(int)AFitCols[i]] );
                    // cw[i] is read with the same index as AFitCols, so cw grows in step with
                    // AFitCols. The column being resized is left out of totalW and is not scaled.
                    totalW += cw[i];
                }
                else
                {
                    tempCol = i ;
                    cw.Add( AGrid.GetColWidths(ACol) ) ;
                }
            }
            int maxW;
            int leftW;
            int w;
            // The usable width is the control width minus the vertical scrollbar and a 3-pixel
            // allowance. Example: a 600-wide grid with a 17-pixel bar gives maxW = 580.
            maxW = AGrid.Width - AGrid.NativeGrid.GetScrollBarSize(1) - 3;
            // 获取可用的宽度
            if (OriginTotalWidth >= maxW)
            {
                //走折衷方案，不进行调整，使用最小列宽
                if (AMinColWidths != null)					// 如果没有提供最小列宽，直接使用初始列宽
                    AGrid.AdjustFitColWidths(AGrid, AMinColWidths, null, AFitCols, ACol);
                else
                {
                    if (ACol != -1)
                        AOriginColWidths[ACol] = AGrid.GetColWidths(ACol);
                    AdjustFitColWidths_DoAdjustFitColWidths(AGrid, AOriginColWidths, AMinColWidths, AFitCols, cw, ACol);
                }
                return;
            }
            leftW = maxW - OriginTotalWidth;  //余下的宽度
            if (totalW != 0)
                ratio = (totalW + leftW) / (totalW*1.0);
            else
                ratio = 0;
            int useW;
            int retW;
            useW = 0;
            for (i = 0; i < cw.Count; ++i)
            {
                if (AFitCols[i] != ACol)
                {
                    cw[i] =Convert.ToInt32(cw[i] * ratio) ;
                    useW += cw[i];
                }
            }
            // 调整ACol处的宽度
            if (tempCol != -1)
            {
                if (AFitCols.Count == 1)
                {
                    AOriginColWidths[ACol] = AGrid.GetColWidths(ACol);
                }
                else
                {
                    if (tempCol != 0)
                        w = 0;
                    else
                        w = 1;
                    if (cw[w] == 0)
                        AOriginColWidths[ACol] = 1;
                    else
                        AOriginColWidths[ACol] = Convert.ToInt32(AOriginColWidths[(int)AFitCols[w]] * cw[tempCol] / cw[w]);
                }
            }
            else if (ACol != -1)
                AOriginColWidths[ACol] = AGrid.GetColWidths(ACol);
            // retW is the rounding remainder left after Convert.ToInt32 on each scaled width. It
            // is added to the last fit column so the total matches maxW exactly.
            retW = totalW + leftW - useW;
            cw[cw.Count - 1] = cw[cw.Count - 1] + retW;
            AdjustFitColWidths_DoAdjustFitColWidths(AGrid, AOriginColWidths, AMinColWidths, AFitCols, cw, ACol);
        }

        public void AdjustFitColWidths(GSPDBCustomGrid AGrid)
        {
            int i;
            IList<int> AFitCols = new List<int>();
            IList<int> AOriginColWidths = new List<int>();

            for (i = 0; i<AGrid.NativeGrid.FixedCols - AGrid.NativeGrid.FixedEditCols; ++i)
            {
                AOriginColWidths.Add(AGrid.GetColWidths(i));
            }
            for (i = AGrid.NativeGrid.FixedCols - AGrid.NativeGrid.FixedEditCols; i<AGrid.ColCount; ++i)
            {
                AOriginColWidths.Add(AGrid.GetColWidths(i));
                AFitCols.Add(i);
            }
            // Every column from the first non-fixed data column onward is a fit column. -1 means
            // no column is being resized by the user.
            AdjustFitColWidths(AGrid, AOriginColWidths, null, AFitCols, -1);
        }

		private IGSPExprEvaluator DoGetVarValue_EvaluateExpr(IGSPTable ATable, string AExpr, BRITETIXGetGridRecordVarValueEventArgs e)
        {
            IGSPExprEvaluator expr;

            expr = ATable.RegisterExpr(AExpr);
			if (e.Data != null)
			{
				((ArrayList)e.Data).Add(expr);
			}
			return expr;
        }

        private IGSPExprEvaluator DoGetVarValue_EvaluateExpr(IGSPRecord ARecord, string AExpr, BRITETIXGetGridRecordVarValueEventArgs e)
        {
			IGSPExprEvaluator expr;

            expr = ARecord.RegisterExpr(AExpr);
			if (e.Data != null)
			{
				((ArrayList)e.Data).Add(expr);
			}
			return expr;
        }

        private void DoGetVarValue_SetNodeValue(IGSPExprEvaluator AEvaluator, BRITETIXGetGridRecordVarValueEventArgs e)
        {
            if (AEvaluator.Result != null)
                e.Node.Data.Assign(AEvaluator.Result) ;
            else
                e.Node.Data.IsNull = true ;
        }

		/// <summary>
		/// GridTotalExpr_[Table.]Field_Func of a total row: Count, Average, Distinct or else Sum of the
		/// field's values in the records of the row's view, or of the named table's view; nulls are skipped.
		/// </summary>
		private void DoGetVarValue_SetTotalValue(GSPDBTableSetting ATableSetting, string AExpr, BRITETIXGetGridRecordVarValueEventArgs e)
		{
			string tableName, fieldName, funcName;
			ConfigurationHelper.ExtractTotalExpr(AExpr, out tableName, out fieldName, out funcName);
			funcName = funcName.ToLower();
			if (!string.IsNullOrEmpty(tableName))
				ATableSetting = ATableSetting.GridSetting.TableSettings.Find(t => t.RefTableName.ToLower().Equals(tableName.ToLower()));
			IGEPListData list = e.Node.Data as IGEPListData;
			if (list != null)
				list.Clear();
			double sum = 0;
			int count = 0;
			for (int i = 0; i < ATableSetting.View.RecordCount; i++)
			{
				IGSPField field = ATableSetting.View[i].FindField(fieldName);
				if (field.IsNull)
					continue;
				count++;
				if (funcName == "count")
					continue;
				if (list == null)
					sum += field.AsFloat;
				else if (list is TGEPStringListData)
				{
					if (!list.ValueExisted(field.AsString))
						list.Add(field.AsString);
				}
				else if (!list.ValueExisted(field.AsFloat))
					list.Add(field.AsFloat);
			}
			if (funcName == "count")
				e.Node.AsInteger = count;
			else if (funcName == "average" && count == 0)
				e.Node.IsNull = true;
			else if (funcName == "average")
				e.Node.AsFloat = sum / count;
			else if (list == null)
				e.Node.AsFloat = sum;
		}

		protected virtual void DoGetVarValue(System.Object sender, BRITETIXGetGridRecordVarValueEventArgs e)
		{
			bool isHeaderRow = false;
			bool isTotalRow = false;
			if ( _GridHandler.GetIsHeader(e.Col, e.Row) ) 
			{
				isHeaderRow = true;
			}
			else if (_GridHandler.GetIsTotal(e.Col, e.Row))
			{
				isTotalRow = true;
			}

			// 该数据来源于数据集
			IGSPRecord record = e.Record;
			if ( record==null ) 
				record = _GridHandler.GetRecord(e.Col, e.Row);

			string sCode = e.Node.VarCode;
			// Negative tags are built-in grid variables and non-negative tags are field indexes.
			// -1 is an expression on the record, or on the table for header and total rows.
			int tag = (int)e.Node.Tag;
			if ( tag == -1) 
			{
				if (isTotalRow && ConfigurationHelper.IsTotalExpr(sCode))
					DoGetVarValue_SetTotalValue(_GridHandler.GetTotalRowFieldSetting(e.Col, e.Row).Owner.TableSetting, sCode, e);
				else if ( isHeaderRow || isTotalRow) 
				{
					IGSPExprEvaluator expr = DoGetVarValue_EvaluateExpr(_GridHandler.GetTable(e.Col, e.Row),sCode, e);
					try
					{
						DoGetVarValue_SetNodeValue(expr, e); 
					}
					finally
					{
						// Evaluators for header and total rows are disposed at once. Record
						// evaluators are kept and also added to e.Data when it is supplied.
						GrandSysUtils.DisposeObject(expr, true);
					}
				}
				else 
				{ 
					if ( record==null ) 
						throw new BRITETIXEvalException("表达式计算错误", -1);

					// The reserved names _Record, _Table, _Database and _Model, matched
					// case-insensitively, bind the object itself rather than a value.
					if (sCode.ToLower().Equals("_Record".ToLower()))
						e.Node.AsInterface = record;
					else if (sCode.ToLower().Equals("_Table".ToLower()))
						e.Node.AsInterface = record.Table;
					else if (sCode.ToLower().Equals("_Database".ToLower()))
						e.Node.AsInterface = record.Table.Database;
					else if (sCode.ToLower().Equals("_Model".ToLower()))
						e.Node.AsInterface = record.Table.Model;
					else
					{
						IGSPExprEvaluator expr = DoGetVarValue_EvaluateExpr(record, sCode, e);
						DoGetVarValue_SetNodeValue(expr, e); 
					}
				}
			} 
			else if (tag == -2) 
			{ 
				e.Node.AsInteger = _GridHandler.GetLevel(e.Col,e.Row);
			} 
			else if (tag == -3) 
			{ 
				e.Node.AsInteger = GetRowNo(e.Row);
			} 
			else if (tag == -4) 
			{ 
				e.Node.AsInteger = GetOrderNo(e.Row);
			} 
			else if (tag == -5) 
			{ 
				e.Node.AsBoolean = _GridHandler.GetIsRoot(e.Col,e.Row);
			} 
			else if (tag == -6) 
			{ 
				e.Node.AsBoolean = _GridHandler.GetIsLeaf(e.Col,e.Row);
			} 
			else if (tag == -7) 
			{ 
				e.Node.AsBoolean = _GridHandler.GetIsTotal(e.Col,e.Row);
			} 
			else if (tag == -8) 
			{ 
				e.Node.AsBoolean = _GridHandler.GetIsLabel(e.Col,e.Row);
			} 
			else if (tag == -9) 
			{ 
				e.Node.AsInteger = GetCurrentRowNo();
			} 
			else if (tag == -10) 
			{ 
				e.Node.AsString = GetCellValue(e.Col,e.Row);
			} 
			else if (tag == -11) 
			{ 
				e.Node.AsInteger = _GridHandler.GetRecord(e.Col,e.Row).RecNo;
			}  
			else if (tag == -12) 
			{ 
				e.Node.AsInteger = e.Col;
			}  
			else if (tag == -100)  //嵌套表
			{ 
				e.Node.AsString = "嵌套表";
			}  
			else if (tag == 1004) 
			{ 
				e.Node.AsBoolean = !GetCellEditable(e.Col, e.Row) || NativeGrid.ReadOnly;
			}  
			else if( sCode[0] == '&' ) 
			{
				// Field variables have no record in header and total rows, so they raise an
				// evaluation error.
				if ( (isTotalRow || isHeaderRow) ) 
				{
					record = null;
					throw new BRITETIXEvalException("表达式计算错误", -1) ;
				} 

				if( record==null ) 
					throw new BRITETIXEvalException("表达式计算错误", -1) ;

				IGSPField field;
				field = record.GetFields(tag);

				// An invalid field leaves the node unchanged.
				if(field.IsInvalid) 
					return ;

				if(field.IsNull) 
					e.Node.IsNull = true;
				else if ( (field.FieldSchema.FieldKind == TGSPFieldKind.fkEnum) || (field.DataType == TGSPDataType.dtDateTime) ) 
				{
					e.Node.AsString =  record.FindField(sCode.Substring(1,sCode.Length-1)).AsString;
				}
				else
					e.Node.AsString = record.GetFields(tag).Expression;							
			}
			else if(tag>=0) 
			{				
				if ( ( isTotalRow || isHeaderRow ) ) 
				{
					record = null;
					throw new BRITETIXEvalException("表达式计算错误", -1) ;
				} 

				if( record==null ) 
					throw new BRITETIXEvalException("表达式计算错误", -1) ;

				IGSPField field;
				field = record.GetFields(tag);

				if(field.IsInvalid)
					return;

				if(field.IsNull) 
					e.Node.IsNull = true ;
				else 
				{
					switch (e.Node.DataType) 
					{
						case TGEPDataType.dtString :
							e.Node.AsString = record.GetFields(tag).AsString ;
							break;

#if false // 004 has no BCD data type
						case TGEPDataType.gdBCD :
#endif
						case TGEPDataType.dtFloat :
							e.Node.AsFloat = record.GetFields(tag).AsFloat ;
							break;

						case TGEPDataType.dtInteger :
							e.Node.AsInteger = record.GetFields(tag).AsInteger ;
							break;

						case TGEPDataType.dtBoolean :
							e.Node.AsBoolean = record.GetFields(tag).AsBoolean ;
							break;

						case TGEPDataType.dtNone:
						case TGEPDataType.dtInterface:
#if false // 004 has no stream, picture or wide-string data type
						case TGEPDataType.gdStream:
						case TGEPDataType.gdPicture:
						case TGEPDataType.gdWideString:
#endif
							e.Node.AsInterface = record.GetFields(tag) ;
							break;
					}
				}
			}
		}
		#endregion

		#region  Properties
		internal bool Loaded
		{
			get
			{
				return _Loaded;
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AutoFetchCommand 
		{
			get 
			{
				return _AutoFetchCommand;
			}
			set
			{
				_AutoFetchCommand = value;
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AutoClipbrd
		{
			get 
			{
				return _AutoClipbrd;
			}
			set
			{
				_AutoClipbrd = value;
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		public ImageList imageList 
		{
			get
			{
				return _ImageList;
			}
			set
			{
				_ImageList = value ;
				// Assigning any image list, including null, turns off the default list, and the
				// handle is passed to the native grid at once.
				_UseDefImageList = false;
				if (NativeGrid != null)
				{
					if (_ImageList == null) NativeGrid.ImageListHandle = System.IntPtr.Zero;
					else NativeGrid.ImageListHandle = _ImageList.Handle;
				}
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		public string VisibleExpr
		{
			get
			{
				return _VisibleExpr;
			}
			set
			{
				_VisibleExpr = value;
				// The expression handler is rebuilt only while the grid is active. Otherwise the
				// new expression takes effect the next time a handler is created.
				if (this.ActiveState)
					CreateVisibleStateHandler();
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		public string EnableExpr
		{
			get
			{
				return _EnableExpr;
			}
			set
			{
				_EnableExpr = value;
				if (this.ActiveState)
					CreateEnableStateHandler();
			}
		}

		[System.ComponentModel.Category("BRITETIX")]
		public string ReadonlyExpr
		{
			get
			{
				return _ReadonlyExpr;
			}
			set
			{
				_ReadonlyExpr = value;
				if (this.ActiveState)
					CreateReadonlyStateHandler();
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsTree 
		{
			get
			{
				return NativeGrid.IsTree;
			}
			set
			{
				NativeGrid.IsTree = value;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GSPDBCustomGridHandler GridHandler
		{
			get
			{
				return _GridHandler;			
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal bool NeedRebuild
		{
			get
			{
				return _NeedRebuild;			
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GSPDBCustomGridSetting CustomGridSetting
		{
			get
			{
				return _GridSetting;
			}
			set
			{
				_GridSetting = value;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int Col
		{
			get
			{
				return NativeGrid.Col;
			}
			set
			{
				NativeGrid.Col = value;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int Row
		{
			get
			{
				return NativeGrid.Row;
			}
			set
			{
				NativeGrid.Row = value;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ColCount
		{
			get
			{
				return NativeGrid.ColCount;
			}
			set
			{
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int RowCount
		{
			get
			{
				return NativeGrid.RowCount;
			}
			set
			{
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TGridOptions Options
		{
			get
			{
				return NativeGrid.Options;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TGridOptionExs OptionExs
		{
			get
			{
				return NativeGrid.OptionExs;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EditorMode
		{
			get
			{
				bool result = NativeGrid.EditorMode ;
				if ( !result && NativeGrid.HeaderGrid != null ) 
					result = NativeGrid.HeaderGrid.EditorMode;
				if ( !result && NativeGrid.FooterGrid != null ) 
					result = NativeGrid.FooterGrid.EditorMode;

				return result ;
			}
			set
			{
                // Setting the current state again does nothing. Title and total cells never open
                // an editor, and filter cells edit in the header grid.
                if (EditorMode == value)
                    return;
				if ( value ) 
				{
					if (
						(_GridHandler.GetIsTitle(Col, Row) || 
						(_GridHandler.GetIsTotal(Col, Row)))
						)
						return;
					if (_GridHandler.GetIsFilter(Col, Row))
					{
						NativeGrid.HeaderGrid.EditorMode = true;
					}
					else
					{
						NativeGrid.EditorMode = true;
					}
				}
				else 
				{
					if (!value)
					{
						if (CanEditHide())
							HideEditor();
					}
				}
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IInplaceEdit InplaceEditor
		{
			get
			{
				return NativeGrid.InplaceEditor;
			}
		}

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InplaceEditText
		{
			get
			{
				return NativeGrid.InplaceEditText;
			}
			set
			{
				NativeGrid.InplaceEditText = value;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInplaceEdit FilterInplaceEditor
		{
			get
			{
				if (NativeGrid.HeaderGrid == null)
					return null;

				return NativeGrid.HeaderGrid.InplaceEditor;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SetFocusCellByKeyBoard
		{
			get
			{
				return NativeGrid.SetFocusCellByKeyBoard;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGrandPartGrid HeaderGrid
		{
			get
			{
				return NativeGrid.HeaderGrid;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGrandPartGrid FooterGrid
		{
			get
			{
				return NativeGrid.FooterGrid;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ActiveState
		{
			get
			{
				return ((IGSPComponent)this).Actived;
			}
			set
			{
				if (value)
					((IGSPComponent)this).Active();
				else
					((IGSPComponent)this).Deactive();
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISelections Selections 
		{
			get
			{
				return NativeGrid.Selections;
			}
		}

        private GridDropDownForm _GridDropDownForm;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridDropDownForm DropDown
        {
            get { return _GridDropDownForm; }
            private set { _GridDropDownForm = value; }
        }

        public void DropDownControl(Control control, int left, int top, int width, int height,
            EventHandler<BeforeGridDropDownEventArgs> beforeDropDownCallBack,
            EventHandler<AfterGridDropDownEventArgs> afterDropDownCallBack)
        {
            // A closed drop-down form is replaced. A before-callback that sets Cancel stops the
            // drop-down before it is shown.
            if (DropDown == null || !DropDown.Created)
            {
                DropDown = new GridDropDownForm();
                DropDown.Owner = FindForm();
            }

            if (beforeDropDownCallBack != null)
            {
                BeforeGridDropDownEventArgs e = new BeforeGridDropDownEventArgs(DropDown);
                beforeDropDownCallBack(this, e);
                if (e.Cancel) return;
            }

            DropDown.Width = width;
            DropDown.Height = height;
            DropDown.SetControl(control);
            DropDown.SetDesktopBounds(left, top, width, height);
            DropDown.Show();

            // This call waits until the drop-down closes, and only then runs the after-callback.
            DropDown.WaitForClose();

            if (afterDropDownCallBack != null)
            {
                AfterGridDropDownEventArgs e = new AfterGridDropDownEventArgs(DropDown);
                afterDropDownCallBack(this, e);
            }
        }
		#endregion

		#region 实现IGSPComponent接口
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false)]
		public IGSPComponent Owner 
		{
			get 
			{
				// Without an explicit owner, the nearest ancestor control that is an IGSPComponent
				// is used. A result that is the grid itself is reported as null.
				IGSPComponent lastParentForm = _owner;
				if (lastParentForm == null && Parent != null) 
				{
					Control c = Parent;
					lastParentForm = c as IGSPComponent;
					while (lastParentForm == null && c != null) 
					{
						c = c.Parent;
						lastParentForm = c as IGSPComponent;
					}
				}
				if (lastParentForm == this) 
				{
					return null;
				}
				return lastParentForm;
			}
			set 
			{
				if (value==_owner)
				{
					return;
				}
				// Reassigning the owner moves the grid between the child collections, so it is
				// listed under only one owner.
				if (_owner!=null)
					_owner.Childs.Remove(this);
				if (value!=null)
					value.Childs.Add(this);
				_owner = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public BRITETIXComponentCollection Childs 
		{
            get;
            private set;
		}
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        bool IGSPComponent.Actived
		{
			get
			{
				return _Active;
			}
		}

        void IGSPComponent.Active()
		{
			if (_Active)
				return ;

			DoActive() ;

		}

        void IGSPComponent.Deactive()
		{
			if (!_Active)
				return ;

			DoDeactive();
		}

		void IGSPComponentStateSetter.SetState(string propName, bool value)
		{
			if (propName == "Enabled")
			{
				Enabled = value;
			}
			else if (propName == "Visible")
			{
				Visible = value;
			}
			else if (propName == "_Readonly_")
			{
                // The readonly state changes no property. The grid is repainted, and editability
                // is re-queried through DoQueryEditorMode.
                if (NativeGrid != null)
				    NativeGrid.Invalidate();
			}
		}

        protected virtual void DoActive()
		{

		}

        protected virtual void DoDeactive()
		{
		}

		public void Rebuild()
		{
		}

		public IGEPData EvalExpr(string AExpr, int ARow)
		{
			// The expression is evaluated against the record found at column 0 of the given row.
			IGSPRecord record = this.GridHandler.GetRecord(0, ARow);
			using(GSPDBGridSettingParser AParser = new GSPDBGridSettingParser(_GridSetting, AExpr, record.Table))
			{
				AParser.GetVarValue += this.DoGetVarValue;
				AParser.Evaluate(ARow, 0, record);
				return AParser.Parser.Result;
			}
		}

        string IGSPComponent.Name
		{
            get
            {
                return this.Name;
            }
		}
		#endregion

        /// <summary>
        /// Posts a grid message (GM_FocusRecord, GM_Rebind) to the grid that owns the window: its
        /// WndProc handles it from the message loop, after the current handler has returned.
        /// </summary>
        public static bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            GSPDBCustomGrid grid = Control.FromHandle(hwnd) as GSPDBCustomGrid;
            if (grid == null)
                return false;
            grid.BeginInvoke((MethodInvoker)delegate
            {
                Message m = Message.Create(hwnd, msg, wparam, lparam);
                grid.WndProc(ref m);
            });
            return true;
        }
	}
}
