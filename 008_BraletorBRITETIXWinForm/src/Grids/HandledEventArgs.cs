using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// 该类型事件的参数，包含一个属性用于标识事件是否已经被处理。
    /// </summary>
    public class HandledEventArgs: EventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="AHandled">值为真表示事件已经被处理，否则反之。</param>
        public HandledEventArgs(Boolean AHandled)
        {
            // Handlers read and set Handled. Once it is true, the grid's own processing for the
            // event is skipped.
            this.Handled = AHandled;
        }

        /// <summary>
        /// 如果该事件已经被处理，返回真，否则返回假。
        /// </summary>
        public Boolean Handled
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含该事件触发的网格列号和行号。
    /// </summary>
    public class CellEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">列号。</param>
        /// <param name="ARow">行号。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。。</param>
        public CellEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, Boolean AHandled)
            : base(AHandled)
        {
            // Col and Row can be -1, which means the fixed header row or column. In that case
            // Field and Record may not point to a data cell.
            this.Col = ACol;
            this.Row = ARow;
            this.Field = AField;
            this.Record = ARecord;
        }

        /// <summary>
        /// 该事件触发的网格列号。
        /// 如果为-1，表示横向锁定列标题行。
        /// </summary>
        public Int32 Col
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件触发的网格行号。
        /// 如果为-1，表示纵向锁定的行标题列。
        /// </summary>
        public Int32 Row
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件触发的字段。
        /// </summary>
        public Braletor.BRITETIX.Core.IGSPField Field
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件触发的记录。
        /// </summary>
        public Braletor.BRITETIX.Core.IGSPRecord Record
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含该事件触发的网格列号和行号，及触发的输入错误代号。
    /// </summary>
    public class GridInputErrorEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">列号。</param>
        /// <param name="ARow">行号。</param>
        /// <param name="AErrorCode">事件触发的输入错误代号。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridInputErrorEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, Int32 AErrorCode, String Message, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // ErrorCode is fixed when the event is raised, but Message can be replaced by a
            // handler so it can change the text shown.
            this.ErrorCode = AErrorCode;
            this.Message = Message;
        }

        /// <summary>
        /// 该事件触发的输入错误代号。
        /// </summary>
        public Int32 ErrorCode
        {
            get;
            private set;
        }

        /// <summary>
        /// 事件触发文本
        /// </summary>
        public String Message
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含该事件触发的网格列号和行号，变化的新数据值和旧数据值，数据所用的记录，
    /// </summary>
    public class GridLogCommandEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">列号。</param>
        /// <param name="ARow">行号。</param>
        /// <param name="AOldValue">旧数据值。</param>
        /// <param name="ANewValue">新数据值。</param>
        /// <param name="ARecord">单元格所用记录。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridLogCommandEventArgs(Int32 ACol, Int32 ARow, String AOldValue, String ANewValue,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, IList<String> ACellTitles, Settings.GSPDBCustomFieldSetting AFieldSetting,
            Braletor.BRITETIX.Core.IGSPCommand ACommand, Boolean AHandled) : base(AHandled)
        {
            // OldValue and NewValue are the cells' display strings, not typed values, so comparing
            // them compares text.
            this.Col = ACol;
            this.Row = ARow;
            this.OldValue = AOldValue;
            this.NewValue = ANewValue;
            this.Record = ARecord;
            this.CellTitles = ACellTitles;
            this.FieldSetting = AFieldSetting;
            this.Command = ACommand;
        }

        /// <summary>
        /// 该事件触发的网格列号。
        /// 如果为-1，表示横向锁定列标题行。
        /// </summary>
        public Int32 Col
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件触发的网格行号。
        /// 如果为-1，表示纵向锁定的行标题列。
        /// </summary>
        public Int32 Row
        {
            get;
            private set;
        }

        /// <summary>
        /// 旧数据值。
        /// </summary>
        public String OldValue
        {
            get;
            private set;
        }

        /// <summary>
        /// 新数据值。
        /// </summary>
        public String NewValue
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件出发的记录。
        /// </summary>
        public Braletor.BRITETIX.Core.IGSPRecord Record
        {
            get;
            private set;
        }

        /// <summary>
        /// The titles of the cell, passed as given. The list is not copied, so the caller still
        /// owns it.
        /// </summary>
        public IList<String> CellTitles
        {
            get;
            private set;
        }

        /// <summary>
        /// 触发日志的字段设置对象
        /// </summary>
        public Settings.GSPDBCustomFieldSetting FieldSetting { get; private set; }

        /// <summary>
        /// 触发记录
        /// </summary>
        public Braletor.BRITETIX.Core.IGSPCommand Command { get; private set; }
    }

    /// <summary>
    /// 在网格中移动当前单元格之前触发的事件参数。
    /// </summary>
    public class GridBeforeMoveCurrentEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="AOldCurrent">旧的当前单元格坐标。</param>
        /// <param name="ANewCurrent">新的当前单元格坐标。</param>
        /// <param name="AMoveReason">当前单元格移动的原因。</param>
        /// <param name="AHandled">该事件是否已经被处理，值为真则表示已经被处理，否则反之。</param>
        public GridBeforeMoveCurrentEventArgs(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, Boolean ACanMove, Boolean AHandled)
            : base(AHandled)
        {
            this.OldCurrent = AOldCurrent;
            this.NewCurrent = ANewCurrent;
            this.MoveReason = AMoveReason;
            // CanMove is the only writable value on this event. A handler clears it to stop the
            // current cell from moving to NewCurrent.
            this.CanMove = ACanMove;
        }

        /// <summary>
        /// 旧的当前单元格坐标。
        /// </summary>
        public TGridCoord OldCurrent
        {
            get;
            private set;
        }

        /// <summary>
        /// 新的当前单元格坐标。
        /// </summary>
        public TGridCoord NewCurrent
        {
            get;
            private set;
        }

        /// <summary>
        /// 单前单元格移动的原因。
        /// </summary>
        public TMoveReason MoveReason
        {
            get;
            private set;
        }

        /// <summary>
        /// 如果该事件没有被处理，该属性用于判断当前单元格是否可移动。
        /// </summary>
        public Boolean CanMove
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含了该事件触发的列号和行号，列的显示选项列表，允许用户浏览下拉列表框的行数。
    /// 如果该行为空，则由该事件选项下的对应单元格的浏览列表为下拉显示。
    /// </summary>
    public class GridGetDropDownListEventArgs : CellEventArgs
    {
        
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">下拉列表框的列号。</param>
        /// <param name="ARow">下拉列表框的行号。</param>
        /// <param name="AItems">该列下拉列表框浏览的显示选项字符串数组。</param>
        /// <param name="ADropDownRows">下拉列表框一次性可浏览的显示选项的行数。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridGetDropDownListEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, IStringList AItems, UInt32 ADropDownRows, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // Items is handed over from the grid. Handlers fill the list rather than replace it,
            // because the property cannot be set from outside.
            this.Items = AItems;
            this.DropDownRows = ADropDownRows;
        }

        /// <summary>
        /// 该列下拉列表框浏览的显示选项字符串数组。
        /// </summary>
        public IStringList Items
        {
            get;
            private set;
        }

        /// <summary>
        /// 下拉列表框一次性可浏览的显示选项的行数。
        /// </summary>
        public UInt32 DropDownRows
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含了该事件触发的列号和行号，及所用的下拉列表框选择的显示选项。
    /// </summary>
    public class GridDropDownListSelectedEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">下拉列表框的列号。</param>
        /// <param name="ARow">下拉列表框的行号。</param>
        /// <param name="ASelItem">下拉列表框用户选择的显示选项字符串。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridDropDownListSelectedEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, String ASelItem, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            this.SelItem = ASelItem;
        }

        /// <summary>
        /// 下拉列表框用户选择的显示选项字符串。
        /// </summary>
        public String SelItem
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含了该事件触发的网格列号。
    /// </summary>
    public class GridColWidthChangedEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">网格列号。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridColWidthChangedEventArgs(Int32 ACol, Boolean AHandled)
            : base(AHandled)
        {
            this.Col = ACol;
        }


        /// <summary>
        /// 该事件触发的网格列号。
        /// 如果为-1，表示横向锁定列标题行。
        /// </summary>
        public Int32 Col
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含了该事件触发的网格行号。
    /// </summary>
    public class GridRowHeightChangedEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ARow">网格行号。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。</param>
        public GridRowHeightChangedEventArgs(Int32 ARow, Boolean AHandled)
            : base(AHandled)
        {
            this.Row = ARow;
        }


        /// <summary>
        /// 该事件触发的网格行号。
        /// 如果为-1，表示纵向锁定行标题列。
        /// </summary>
        public Int32 Row
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 在用户点击单元格上的编辑按钮时触发的事件参数。
    /// </summary>
    public class GridEditButtonClickEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">编辑按钮所在单元格的列号。</param>
        /// <param name="ARow">编辑按钮所在单元格的行号。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridEditButtonClickEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
        }
    }

    /// <summary>
    /// 如果网格需要获取某个单元格的文本显示值，则通过该事件的参数，询问用户获取指定单元格的文本显示值。
    /// </summary>
    public class GridQueryCellValueEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="AValue">单元格的文本显示值。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryCellValueEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, String AValue, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // Value starts as the grid's own text. A handler overwrites it to change what the cell
            // displays.
            this.Value = AValue;
        }

        /// <summary>
        /// 单元格的文本显示值。
        /// </summary>
        public String Value
        {
            get;
            set;
        }
    }


    /// <summary>
    /// 如果网格需要获取某个单元格的属性，则通过该事件的参数，
    /// 通过该事件的参数，用户可以设置网格中[ACol, ARow]单元格的属性。
    /// </summary>
    public class GridQueryCellAttrEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="ACellAttrs">需要设置的单元格属性。</param>
        /// <param name="ACellAttribute">用于返回需要获取的单元格属性的对象。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryCellAttrEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, TCellAttributes ACellAttrs,
            ICellAttribute ACellAttribute, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // CellAttrs marks which attributes are wanted, and the handler writes the answers into
            // CellAttribute. Attributes not flagged may be ignored by the grid.
            this.CellAttribute = ACellAttribute;
            this.CellAttrs = ACellAttrs;
        }

        /// <summary>
        /// 需要获取的单元格属性。
        /// </summary>
        public TCellAttributes CellAttrs
        {
            get;
            private set;
        }

        /// <summary>
        /// 用于返回需要获取的单元格属性的对象。
        /// </summary>
        public ICellAttribute CellAttribute
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 如果网格需要获取某个单元格的编辑样式，则通过该事件的参数，询问用户获取指定单元格的编辑样式。
    /// </summary>
    public class GridQueryEditStyleEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="AEditStyle">单元格的编辑样式。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryEditStyleEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, TEditStyle AEditStyle, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // A handler sets EditStyle to override the style the grid proposes for this cell.
            this.EditStyle = AEditStyle;
        }

        /// <summary>
        /// 单元格的编辑样式。
        /// </summary>
        public TEditStyle EditStyle
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 如果网格需要获取某个单元格的编辑输入框是否显示，则通过该事件的参数，询问用户单元格的编辑输入框是否显示。
    /// </summary>
    public class GridQueryEditorModeEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="ACanShow">该单元格的编辑输入框是否能够显示</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryEditorModeEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, Boolean ACanShow, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // Setting CanShow to false keeps the in-place editor from opening for this cell.
            this.CanShow = ACanShow;
        }

        /// <summary>
        /// 该单元格的编辑输入框是否能够显示。
        /// </summary>
        public Boolean CanShow
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 如果网格需要获取某个单元格是否隐藏时对输入框中文本进行区分处理，则通过该事件的参数，询问是否处理。
    /// </summary>
    public class GridQueryEditHideEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="AEditText">该单元格的编辑输入框中的文本。</param>
        /// <param name="ACanHide">该单元格的编辑输入框是否能够隐藏</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryEditHideEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, String AEditText, Boolean ACanHide, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // A handler may rewrite EditText before the editor closes, and can clear CanHide to
            // keep the editor open.
            this.EditText = AEditText;
            this.CanHide = ACanHide;
        }

        /// <summary>
        /// 该单元格的编辑输入框的文本。
        /// </summary>
        public String EditText
        {
            get;
            set;
        }

        /// <summary>
        /// 该单元格的编辑输入框是否能够隐藏。
        /// </summary>
        public Boolean CanHide
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 如果网格需要获取某个单元格是否允许输入，则通过该事件的参数，询问是否处理。
    /// </summary>
    public class GridQueryReadonlyEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">单元格列号。</param>
        /// <param name="ARow">单元格行号。</param>
        /// <param name="AReadonly">该单元格是否允许输入。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridQueryReadonlyEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, Boolean AReadonly, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            // Setting ReadOnly to true blocks input for this cell, even when the grid would
            // otherwise allow it.
            this.ReadOnly = AReadonly;
        }

        /// <summary>
        /// 该单元格是否允许输入
        /// </summary>
        public Boolean ReadOnly
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 如果用户交换了其中一个汇总行的展开状态，则通过该事件的参数，
    /// 存储该汇总行的新状态。
    /// </summary>
    public class GridUpdateRowExpandedEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ARow">用户交换了展开状态的汇总行的行号。</param>
        /// <param name="AExpanded">用户交换了展开状态的汇总行的新状态。</param>
        /// <param name="AHandled">该事件是否已经被处理，如果为真，表示已经处理否则反之。</param>
        public GridUpdateRowExpandedEventArgs(Int32 ARow, Boolean AExpanded, Boolean AHandled)
            : base(AHandled)
        {
            // Row and Expanded are writable so a handler can adjust which summary row changes and
            // to what state.
            this.Expanded = AExpanded;
            this.Row = ARow;
        }

        /// <summary>
        /// 用户交换了展开状态的汇总行的行号。
        /// </summary>
        public Int32 Row
        {
            get;
            set;
        }

        /// <summary>
        /// 用户交换了展开状态的汇总行的新状态。
        /// </summary>
        public Boolean Expanded
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 处理网格中发生的按键事件的参数。
    /// </summary>
    public class GridKeyEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="Key">被按键的键码。</param>
        /// <param name="Shift">该按键动作发生的相应辅助键组合。</param>
        /// <param name="AHandled">表示该事件是否已经被处理。</param>
        public GridKeyEventArgs(Int16 Key, TShiftStates Shift, Boolean AHandled)
            : base(AHandled)
        {
            // Key is writable, so a handler can swap the key code before the grid acts on it.
            this.Key = Key;
            this.Shift = Shift;
        }

        /// <summary>
        /// 被按键的键码。
        /// </summary>
        public Int16 Key
        {
            get;
            set;
        }

        /// <summary>
        /// 该按键动作发生的相应辅助键组合。
        /// </summary>
        public TShiftStates Shift
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 处理网格中发生的按键事件的参数。
    /// </summary>
    public class GridKeyPressEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="Key">被按键的键。</param>
        /// <param name="AHandled">表示该事件是否已经被处理。</param>
        public GridKeyPressEventArgs(Char Key, Boolean AHandled)
            : base(AHandled)
        {
            // A handler may replace the typed character before the grid processes it.
            this.Key = Key;
        }

        /// <summary>
        /// 被按键的键。
        /// </summary>
        public Char Key
        {
            get;
            set;
        }
    }


    /// <summary>
    /// 处理网格中发生的鼠标事件的参数。
    /// </summary>
    public class GridMouseEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="Button">鼠标事件发生时用户按下的鼠标按钮。</param>
        /// <param name="Shift">鼠标事件发生时相应的辅助键组合。</param>
        /// <param name="X">鼠标在其中按下的相对于网格的x坐标。</param>
        /// <param name="Y">鼠标在其中按下的相对于网格的y坐标。</param>
        /// <param name="ACol">鼠标按下时的单元格列号。</param>
        /// <param name="ARow">鼠标按下时的单元格行号。</param>
        /// <param name="AHandled">该鼠标事件是否已经被处理，如果为真表示已经处理否则反之。</param>
        public GridMouseEventArgs(TMouseButton Button, TShiftStates Shift, Int32 X, Int32 Y, Int32 ACol,
            Int32 ARow, Boolean AHandled)
            : base(AHandled)
        {
            this.Button = Button;
            this.Shift = Shift;
            this.X = X;
            this.Y = Y;
            this.Col = ACol;
            this.Row = ARow;
        }

        /// <summary>
        /// 鼠标事件发生时用户按下的鼠标按钮。
        /// </summary>
        public TMouseButton Button
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼠标事件发生时相应的辅助键组合。
        /// </summary>
        public TShiftStates Shift
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼠标在其中按下的相对于网格的x坐标。
        /// </summary>
        public Int32 X
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼠标在其中按下的相对于网格的y坐标。
        /// </summary>
        public Int32 Y
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼠标按下时的单元格列号。
        /// </summary>
        public Int32 Col
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼠标按下时的单元格行号。
        /// </summary>
        public Int32 Row
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 处理网格中发生的当前单元格移动事件的参数。。
    /// </summary>
    public class GridMoveCurrentEventArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="AOldCurrent">旧的当前单元格坐标。</param>
        /// <param name="ANewCurrent">新的当前单元格坐标。</param>
        /// <param name="AMoveReason">当前单元格移动的原因。</param>
        /// <param name="AHandled">该事件是否处理，如果为真，表示已经处理，否则反之。</param>
        public GridMoveCurrentEventArgs(TGridCoord AOldCurrent, TGridCoord ANewCurrent,
            TMoveReason AMoveReason, Boolean AHandled)
            : base(AHandled)
        {
            // This event comes after the move has happened. Stopping a move is only possible
            // through GridBeforeMoveCurrentEventArgs.CanMove.
            this.OldCurrent = AOldCurrent;
            this.NewCurrent = ANewCurrent;
            this.MoveReason = AMoveReason;
        }

        /// <summary>
        /// 旧的当前单元格坐标。
        /// </summary>
        public TGridCoord OldCurrent
        {
            get;
            private set;
        }

        /// <summary>
        /// 新的当前单元格坐标。
        /// </summary>
        public TGridCoord NewCurrent
        {
            get;
            private set;
        }

        /// <summary>
        /// 当前单元格移动的原因。
        /// </summary>
        public TMoveReason MoveReason
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含了该事件触发的列号和行号，列的显示选项列表，允许用户浏览下拉列表框的行数。
    /// 如果该行为空，则由该事件选项下的对应单元格的浏览列表为树形显示。
    /// </summary>
    public class GridGetTreeViewListEventArgs : CellEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">下拉列表框的列号。</param>
        /// <param name="ARow">下拉列表框的行号。</param>
        /// <param name="AItems">该列下拉列表框浏览的显示选项树形节点对应的对象数组。</param>
        public GridGetTreeViewListEventArgs(Int32 ACol, Int32 ARow, Braletor.BRITETIX.Core.IGSPField AField,
            Braletor.BRITETIX.Core.IGSPRecord ARecord, ITreeNodes AItems, Boolean AHandled)
            : base(ACol, ARow, AField, ARecord, AHandled)
        {
            this.Items = AItems;
        }

        /// <summary>
        /// 该列树形列表框浏览的显示选项对象数组。
        /// </summary>
        public ITreeNodes Items
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 该类型事件的参数，包含该事件触发的网格列号和行号。
    /// </summary>
    public class GridGetEditMaskArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="ACol">列号。</param>
        /// <param name="ARow">行号。</param>
        /// <param name="AHandled">值为真则表示事件已经被处理，否则反之。。</param>
        public GridGetEditMaskArgs(Int32 ACol, Int32 ARow, String AValue, Boolean AHandled)
            : base(AHandled)
        {
            // Value holds the edit mask. A handler assigns it to set the mask for this cell.
            this.Col = ACol;
            this.Row = ARow;
            this.Value = AValue;
        }

        /// <summary>
        /// 该事件触发的网格列号。
        /// 如果为-1，表示横向锁定列标题行。
        /// </summary>
        public Int32 Col
        {
            get;
            private set;
        }

        /// <summary>
        /// 该事件触发的网格行号。
        /// 如果为-1，表示纵向锁定的行标题列。
        /// </summary>
        public Int32 Row
        {
            get;
            private set;
        }

        /// <summary>
        /// 编辑掩码
        /// </summary>
        public String Value
        { set; get; }
    }

    /// <summary>
    /// 该类型事件的参数，包含该事件触发的开始单元格和目标单元格。
    /// </summary>
    public class GridQueryFillChangedArgs : HandledEventArgs
    {
        /// <summary>
        /// 构造器。
        /// </summary>
        public GridQueryFillChangedArgs(Braletor.BRITETIX.WinForm.Grids.TGridRect srcRect,
            Braletor.BRITETIX.WinForm.Grids.TGridRect desRect,Boolean canFill,Boolean AHandled)
            : base(AHandled)
        {
            this.SrcRect = srcRect;
            this.DstRect = desRect;
            // A handler clears CanFill to reject filling DstRect from SrcRect.
            this.CanFill = canFill;
        }

        /// <summary>
        /// 开始单元格。
        /// </summary>
        public TGridRect SrcRect
        {
            get;
            private set;
        }

        /// <summary>
        /// 目标单元格。
        /// </summary>
        public TGridRect DstRect
        {
            get;
            private set;
        }

        /// <summary>
        /// 表示是否允许填充。
        /// </summary>
        public Boolean CanFill
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 表示下拉框弹出之后触发的事件实参。
    /// </summary>
    public class AfterGridDropDownEventArgs : EventArgs
    {
        /// <summary>
        /// 获取或设置下拉框的窗体。
        /// </summary>
        public System.Windows.Forms.Form DropDownForm { get; private set; }

        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="form">下拉框窗体。</param>
        public AfterGridDropDownEventArgs(System.Windows.Forms.Form form)
        {
            this.DropDownForm = form;
        }
    }

    /// <summary>
    /// 表示下拉框弹出之前触发的事件实参。
    /// </summary>
    public class BeforeGridDropDownEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// 获取或设置下拉框的窗体。
        /// </summary>
        public System.Windows.Forms.Form DropDownForm { get; private set; }

        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="form">下拉框窗体。</param>
        public BeforeGridDropDownEventArgs(System.Windows.Forms.Form form)
        {
            // Setting Cancel to true stops the drop-down form from being shown.
            this.DropDownForm = form;
        }
    }
}
