/*
 * Provides a group box of radio buttons laid out in a grid, plus two data-bound controls that tie
 * WinForms editors to a model field through BRITETIXControlHandler. RadioGroup hosts a
 * TableLayoutPanel and rebuilds it from its RadioGroupItemCollection whenever items are cleared,
 * removed, inserted or replaced. The collection listens to each button's CheckedChanged and
 * reports index changes, which the group re-raises. GSPDBRadioGroup writes the picked item's Tag
 * into the bound field, selects the matching item under a guard flag when the field pushes a value
 * back, and rebuilds its items from the field's pick list after a record change. GSPDBSpinEdit
 * binds a NumericUpDown to an integer field and commits on focus loss, Enter, value changes and
 * text messages, using _inRefresh and _oldValue so that values loaded from the field are not
 * written back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using Braletor.Common;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 单选框组控件
    /// </summary>
    [ToolboxItem(true)]
    [Designer("System.Windows.Forms.Design.ControlDesigner, System.Design")]
    [DesignTimeVisible(false)]
    [ToolboxBitmap(typeof(GroupBox))]
    public class RadioGroup : GroupBox, ISupportInitialize
    {
        /// <summary>
        /// Owns the buttons shown in the grid; its SelectedIndexChanged is forwarded to this
        /// control's own event.
        /// </summary>
        private RadioGroupItemCollection _items;
        /// <summary>
        /// True between BeginInit and EndInit; while set, InvalidateLayout does nothing, so
        /// designer-generated item additions cause one rebuild at EndInit instead of one per item.
        /// </summary>
        private bool _initing;

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Single child docked to fill the group box; every item button is placed into one of its
        /// cells, so all buttons share it as their parent.
        /// </summary>
        private TableLayoutPanel _layoutPanel;
        private int _columnCount = 1;
        /// <summary>
        /// 显示列数
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                // Zero or negative counts become 1, so the row arithmetic in InvalidateLayout
                // never divides by zero.
                if (value <= 0)
                { value = 1; }

                if (value != _columnCount)
                {
                    _columnCount = value;
                    InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// 选定的索引值
        /// </summary>
        public int SelectedIndex
        {
            get 
            {
                // Scans the buttons instead of reading the collection's stored index; the first
                // checked button wins, and -1 means none is checked.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Checked)
                    { return i; }
                }
                return -1;
            }
            set
            {
                // Out-of-range values are ignored, so this setter cannot clear the selection; -1
                // leaves the current choice unchanged.
                if (value < 0 || value >= Items.Count)
                { return; }
                // Only checks the target button; unchecking the previous one relies on the radio
                // buttons sharing the layout panel as their parent.
                Items[value].Checked = true;
            }
        }

        /// <summary>
        /// 子按钮集合
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadioGroupItemCollection Items
        {
            get { return _items; }
        }

        public RadioGroup()
        {
            _items = new RadioGroupItemCollection(this);
            // Subscribed before any item exists so that every later selection change reaches
            // OnSelectedIndexChanged.
            _items.SelectedIndexChanged += OnRadioGroupItemCollectionSelectedIndexChanged;
            _layoutPanel = new TableLayoutPanel();
            _layoutPanel.RowCount = 1;
            _layoutPanel.ColumnCount = 1;
            _layoutPanel.AutoSize = false;
            _layoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            _layoutPanel.Dock = DockStyle.Fill;
            // The panel starts as a 1x1 grid; InvalidateLayout sizes it to the item count.
            Controls.Add(_layoutPanel);
        }

        private void OnRadioGroupItemCollectionSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedIndexChanged();
        }

        protected virtual void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            { SelectedIndexChanged(this, EventArgs.Empty); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Size is recalculated only on becoming visible, because PreferredSize may have
            // changed while the control was hidden.
            if (Visible)
            {
                CalcLayoutPanelSize();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            CalcLayoutPanelSize();
        }

        private void CalcLayoutPanelSize()
        {
            // The panel's size is the group box's PreferredSize minus the group padding and the
            // panel's own margins on each side, for example 200 wide minus 3+3 padding and 3+3
            // margin gives 188.
            _layoutPanel.Width = PreferredSize.Width - Padding.Left - Padding.Right
                - _layoutPanel.Margin.Left - _layoutPanel.Margin.Right;
            _layoutPanel.Height = PreferredSize.Height - Padding.Top - Padding.Bottom
                - _layoutPanel.Margin.Top - _layoutPanel.Margin.Bottom;
        }

        /// <summary>
        /// Removes every button from the grid and re-adds it in row-major order. Callers include
        /// the collection after each change, ColumnCount and EndInit.
        /// </summary>
        public void InvalidateLayout()
        {
            if (_initing)
            { return; }

            _layoutPanel.Controls.Clear();
            // Rows are the item count divided by the column count, rounded up: 5 items in 2
            // columns gives 5/2 = 2, plus 1 for the remainder, so 3 rows.
            int rows = Items.Count / ColumnCount;
            if (Items.Count % ColumnCount != 0)
            { rows++; }
            // With no items the grid still keeps one row, because TableLayoutPanel row styles are
            // built from this count.
            if (rows == 0)
            { rows = 1; }
            _layoutPanel.RowCount = rows;
            _layoutPanel.ColumnCount = ColumnCount;
            _layoutPanel.ColumnStyles.Clear();
            _layoutPanel.RowStyles.Clear();
            for (int i = 0; i < ColumnCount; i++)
            {
                // Each column gets an equal percentage, for example 50% each for 2 columns.
                _layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f / (float)ColumnCount));
            }
            for (int i = 0; i < rows; i++)
            {
                _layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f / (float)rows));
                for (int j = 0; j < ColumnCount; j++)
                {
                    // Row-major index: with 2 columns, cell (row 2, column 0) holds item 2*2+0 =
                    // 4, and cell (row 2, column 1) stays empty when there are only 5 items.
                    int index = i * ColumnCount + j;
                    if (index < Items.Count)
                    {
                        _layoutPanel.Controls.Add(Items[index], j, i);
                    }
                }
            }
        }

        #region ISupportInitialize 成员

        /// <summary>
        /// Layout is suspended on both the group and the panel, and _initing blocks grid rebuilding
        /// until EndInit.
        /// </summary>
        public void BeginInit()
        {
            SuspendLayout();
            _layoutPanel.SuspendLayout();
            _initing = true;
        }

        /// <summary>
        /// The flag is cleared before InvalidateLayout, because the rebuild would otherwise return
        /// at once. Layout is resumed after it, so the rebuilt grid is laid out in one pass.
        /// </summary>
        public void EndInit()
        {
            _initing = false;
            InvalidateLayout();
            _layoutPanel.ResumeLayout(false);
            _layoutPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// 单选框组控件
    /// </summary>
    [ToolboxBitmap(typeof(GroupBox))]
    [Designer("System.Windows.Forms.Design.ControlDesigner, System.Design")]
    [DesignTimeVisible(true)]
    public class GSPDBRadioGroup : RadioGroup, IGSPControl
    {
        /// <summary>
        /// Carries the DataSource, field binding and expressions; it calls back into the
        /// IGSPControl members below.
        /// </summary>
        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// Set while SetDisplayText selects an item, so the resulting selection change is not
        /// written back to the field.
        /// </summary>
        private bool _setDisplayTextState;

        private IGSPComponent _owner;
        private BRITETIXComponentCollection _childs;
        private bool _autoFetchCommand = true;

        public GSPDBRadioGroup()
        {
            _autoFetchCommand = true;
            _controlHandler = new BRITETIXControlHandler(this);
        }

        /// <summary>
        /// Subscribers are notified first and still are during SetDisplayText. Only the field
        /// write-back is skipped then.
        /// </summary>
        protected override void OnSelectedIndexChanged()
        {
            base.OnSelectedIndexChanged();
            if (_setDisplayTextState)
            { return; }

            IGSPField field = _controlHandler.Field;
            if (field != null)
            {
                // Calculated fields receive the Tag as their expression; other fields receive it
                // as a string value. Either way every item needs a non-null Tag.
                if (field.FieldKind == TGSPFieldKind.fkCalc)
                { field.Expression = Items[SelectedIndex].Tag.ToString(); }
                else
                { field.AsString = Items[SelectedIndex].Tag.ToString(); }
                _controlHandler.RefreshDisplayText();
                // Command logging needs both AutoFetchCommand and a model provider on the data
                // source.
                if (AutoFetchCommand && _controlHandler.DataSource.ModelProvider != null)
                { _controlHandler.DataSource.ModelProvider.LogCommand(); }
            }
        }

        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            Enabled = value;
        }

        /// <summary>
        /// Read-only is expressed by disabling the control, so this and SetEnableState both drive
        /// Enabled and the later call wins.
        /// </summary>
        void IGSPControl.SetReadOnlyState(bool value)
        {
            Enabled = !value;
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            Visible = value;
        }

        /// <summary>
        /// Selects the item whose Tag matches the value by case-sensitive comparison; when no item
        /// matches, every item is unchecked.
        /// </summary>
        void IGSPControl.SetDisplayText(string value)
        {
            // Skipped while the control is being disposed, so buttons being torn down are not
            // touched.
            if (Disposing)
            { return; }

            // Without a bound field the value is ignored and the current selection stays.
            if (_controlHandler.Field != null)
            {
                try
                {
                    _setDisplayTextState = true;
                    // Declared outside the loop so that after it i equals Items.Count exactly when
                    // no Tag matched.
                    int i = 0;
                    for (i = 0; i < Items.Count; i++)
                    {
                        if (string.Compare(Items[i].Tag.ToString(), value, false) == 0)
                        {
                            SelectedIndex = i;
                            break;
                        }
                    }
                    // No Tag matched, so every button is unchecked. Unchecking alone does not
                    // raise the collection's SelectedIndexChanged.
                    if (i == Items.Count)
                    {
                        for (i = 0; i < Items.Count; i++)
                        { Items[i].Checked = false; }
                    }
                }
                finally
                {
                    _setDisplayTextState = false;
                }
            }
        }

        void IGSPControl.OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        { }

        /// <summary>
        /// Keeps the buttons in step with the field's pick list, rebuilding them only when the list
        /// really differs.
        /// </summary>
        void IGSPControl.OnAfterRecordChange(IGSPRecord record)
        {
            if (Disposing)
            { return; }

            //重新构造内存状态下的选项内容
            if (_controlHandler.Field != null)
            {
                IGSPPickItemList list = _controlHandler.Field.PickList;
                // Compares only the count and each display text, ignoring case. A changed
                // PickResult under the same display text keeps the old button and its old Tag.
                bool changed = Items.Count != list.Count;
                if (!changed)
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        if (string.Compare(Items[i].Text, list[i].DisplayText, true) != 0)
                        {
                            changed = true;
                            break;
                        }
                    }
                }
                if (changed)
                {
                    // Clearing unsubscribes all buttons and resets the stored index, so the new
                    // buttons start with nothing selected.
                    Items.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Display text becomes the caption and PickResult becomes the Tag that
                        // SetDisplayText and OnSelectedIndexChanged compare and write.
                        RadioGroupItem item = new RadioGroupItem() { Text = list[i].DisplayText, Tag = list[i].PickResult };
                        Items.Add(item);
                    }
                    // A final rebuild after the loop places all new buttons in the grid together.
                    InvalidateLayout();
                }
            }
        }

        #endregion

        #region IGSPComponent 成员

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        IGSPComponent IGSPComponent.Owner
        {
            get
            {
                // An explicitly assigned owner takes precedence. Otherwise the nearest ancestor
                // control that implements IGSPComponent is used, or null if none is found.
                IGSPComponent result = _owner;

                if (result == null && this.Parent != null)
                {
                    Control container = this.Parent;
                    result = container as IGSPComponent;
                    while (result == null && container != null)
                    {
                        container = container.Parent;
                        result = container as IGSPComponent;
                    }
                }
                // The control never reports itself as its own owner.
                return result != this ? result : null;
            }
            set
            {
                // Assigning a new owner moves this control from the old owner's Childs to the new
                // one's; assigning the same owner again does nothing.
                if (value == _owner)
                { return; }
                if (_owner != null)
                { _owner.Childs.Remove(this); }
                if (value != null)
                { value.Childs.Add(this); }
                _owner = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                // Created on first access with this control as its owner.
                if (_childs == null)
                { _childs = new BRITETIXComponentCollection(this); }
                return _childs;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        bool IGSPComponent.Actived
        {
            // The control is always reported active; Active, Deactive and Rebuild do nothing.
            get { return true; }
        }

        void IGSPComponent.Active()
        {
            return;
        }

        void IGSPComponent.Deactive()
        {
            return;
        }

        void IGSPComponent.Rebuild()
        {

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        bool IGSPComponent.ActiveState
        {
            get
            { return ((IGSPComponent)this).Actived; }
            // Routes through Active or Deactive, which are no-ops here, so setting this has no
            // effect.
            set
            {
                if (value)
                { ((IGSPComponent)this).Active(); }
                else
                { ((IGSPComponent)this).Deactive(); }
            }
        }
        #endregion

        /// <summary>
        /// 获取或设置数据源，绑定的数据字段来源于数据源的模型数据
        /// </summary>
        [Description("获取或设置要绑定的数据源")]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource; }
            set { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 获取或设置需要绑定的模型数据字段
        /// </summary>
        [TypeConverter("Braletor.BRITETIX.Design.BRITETIXFieldNameTypeConverter,Braletor.BRITETIX.Design")]
        [Description("获取或设置要绑定的字段名称")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Browsable(true)]
        public string FieldName
        {
            // The display expression is set to the field name too, so the text pushed into
            // SetDisplayText is the field's own value and is matched against the item Tags.
            set
            {
                _controlHandler.FieldName = value;
                _controlHandler.DisplayExpr = value;
            }
            get
            { return _controlHandler.FieldName; }
        }

        /// <summary>
        /// 获取或设置控件Enable状态绑定表达式，当表达式求值失败时，作用与Enable属性设置一致
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置要绑定到Enabled属性的表达式")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }

        /// <summary>
        /// 获取或设置控件Visible状态绑定表达式，绑定表达式求值失败时作用与Visible属性一致
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置要绑定到Visible属性的表达式")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// 获取或设置是否自动获取Command
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("BRITETIX")]
        [Description("获取或设置是否自动记录命令日志")]
        public bool AutoFetchCommand
        {
            get { return _autoFetchCommand; }
            set { _autoFetchCommand = value; }
        }

        #region IFieldComponent 成员

        string IGSPComponent.Name
        {
            get { return Name; }
        }

        #endregion
    }

    /// <summary>
    /// 单选按钮
    /// </summary>
    [DesignTimeVisible(false)]
    [ToolboxBitmap(typeof(RadioButton))]
    [ToolboxItem(false)]
    [Designer("System.Windows.Forms.Design.ComponentDesigner, System.Design")]
    public class RadioGroupItem : RadioButton
    {
        public RadioGroupItem()
        {
            // Buttons size to their text and show an ellipsis when the text is cut off by the
            // cell.
            AutoSize = true;
            AutoEllipsis = true;
        }
    }

    /// <summary>
    /// 单选框组子按钮集合
    /// </summary>
    public class RadioGroupItemCollection : CollectionBase<RadioGroupItem>
    {
        /// <summary>
        /// Receives layout requests after every change to the collection.
        /// </summary>
        private RadioGroup _owner;
        /// <summary>
        /// Index of the button last seen checked, kept from CheckedChanged events; -1 when none is
        /// checked or after Clear.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// 单选项改变事件(按钮集合元素中选择项改变)
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
        }

        public RadioGroupItemCollection(RadioGroup owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Handlers are removed while the items are still present, because after the base clear
        /// they can no longer be reached.
        /// </summary>
        protected override void OnClear()
        {
            //移除所有按钮的事件订阅
            for (int i = 0; i < this.Count; i++)
            {
                this[i].CheckedChanged -= new EventHandler(OnButtonCheckedChanged);
            }
            _selectedIndex = -1;
            base.OnClear();
        }

        /// <summary>
        /// Relayout runs after the clear completes, so the grid is rebuilt from an empty
        /// collection.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            _owner.InvalidateLayout();
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            _owner.InvalidateLayout();
        }

        /// <summary>
        /// A removed button stops reporting to this collection, and the grid is rebuilt without it.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            RadioButton radio = (RadioButton)value;
            radio.CheckedChanged -= new EventHandler(OnButtonCheckedChanged);
            _owner.InvalidateLayout();
        }

        /// <summary>
        /// Subscribes before adding, so the button reports check changes from the moment it joins
        /// the collection.
        /// </summary>
        public override int Add(RadioGroupItem item)
        {
            item.CheckedChanged += new EventHandler(OnButtonCheckedChanged);
            return base.Add(item);
        }

        /// <summary>
        /// Inserted buttons are subscribed and the grid is rebuilt so the new button gets its cell.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            RadioButton radio = (RadioButton)value;
            radio.CheckedChanged += new EventHandler(OnButtonCheckedChanged);
            _owner.InvalidateLayout();
        }

        /// <summary>
        /// Raises the event only when the checked button's index differs from the stored one;
        /// unchecking the stored button clears the stored index without raising the event.
        /// </summary>
        private void OnButtonCheckedChanged(object sender, EventArgs e)
        {
            // The sender's position is looked up on every event, so indexes stay correct after
            // inserts or removals.
            RadioGroupItem item = sender as RadioGroupItem;
            int newIndex = IndexOf(item);
            // When selection moves from item 0 to item 2, item 0 raises an unchecked event and
            // item 2 a checked one. In either order the result is stored index 2 and one event.
            if (!item.Checked)
            {
                if (newIndex == _selectedIndex)
                { _selectedIndex = -1; }
                return;
            }
            // Re-checking the button that is already stored raises nothing.
            if (newIndex != _selectedIndex)
            {
                _selectedIndex = newIndex;
                if (SelectedIndexChanged != null)
                { SelectedIndexChanged(this, EventArgs.Empty); }
            }
        }
    }

    /// <summary>
    /// 整数数值型编辑控件
    /// </summary>
    public class GSPDBSpinEdit : NumericUpDown, IGSPControl
    {
        /// <summary>
        /// Standard Win32 message ids: focus loss, text set, replacing the selection in an edit box
        /// and setting the selection range.
        /// </summary>
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_SETTEXT = 0x000C;
        private const int EM_REPLACESEL = 0x00C2;
        private const uint EM_SETSEL = 0x00B1;

        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// Value last loaded from the field in SetDisplayText; DoSetText writes to the field only
        /// when the current Value differs from it.
        /// </summary>
        private int _oldValue;
        /// <summary>
        /// True while the control's value or text is changed from code; it stops those changes from
        /// being written back to the field.
        /// </summary>
        private bool _inRefresh;
        private bool _autoFetchCommand = true;

        public GSPDBSpinEdit()
        {
            _controlHandler = new BRITETIXControlHandler(this);
        }

        /// <summary>
        /// 获取或设置数据源，绑定的数据字段来源于数据源的模型数据
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        [Description("获取或设置数据源")]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource; }
            set { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 获取或设置需要绑定的模型数据字段
        /// </summary>
        [Description("获取或设置数据来源字段")]
        [TypeConverter("Braletor.SmartPlatform.Design.FieldNameTypeConverter,Braletor.SmartPlatform.Design")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public string FieldName
        {
            set { _controlHandler.FieldName = value; }
            get { return _controlHandler.FieldName; }
        }

        /// <summary>
        /// 获取或设置显示表达式，该表达式影响控件的显示内容
        /// </summary>
        [Browsable(true)]
        [Description("获取或设置显示表达式")]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DisplayExpr
        {
            get { return _controlHandler.DisplayExpr; }
            set
            {
                _controlHandler.DisplayExpr = value;
            }
        }

        /// <summary>
        /// 获取或设置控件Enable状态绑定表达式，当表达式求值失败时，作用与Enable属性设置一致
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置Enable状态表达式")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }

        /// <summary>
        /// 获取或设置控件Visible状态绑定表达式，绑定表达式求值失败时作用与Visible属性一致
        /// </summary>
        [Description("获取或设置控件可见状态表达式")]
        [Browsable(true)]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// 获取或设置是否自动获取Command
        /// </summary>
        [Description("获取或设置是否自动获取Command")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AutoFetchCommand
        {
            get { return _autoFetchCommand; }
            set { _autoFetchCommand = value; }
        }

        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("获取或设置只读状态表达式")]
        public string ReadOnlyExpr
        {
            get { return _controlHandler.ReadOnlyExpr; }
            set
            {
                _controlHandler.ReadOnlyExpr = value;
            }
        }

        #region base region
        /// <summary>
        /// Focus loss is committed before the base handles it. Text messages are committed after
        /// the base has applied the new text, unless a refresh is in progress.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_KILLFOCUS)
            {
                DoSetText();
            }

            base.WndProc(ref m);
            if (_inRefresh)
                return;
            switch (m.Msg)
            {
                case WM_SETTEXT:
                case EM_REPLACESEL:
                    DoSetText();
                    break;
            }
        }

        /// <summary>
        /// Applies the new value to the field on every value change outside a refresh, including
        /// spinner clicks.
        /// </summary>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            //ValueChanged事件会在刷新的时候调用，导致循环调用错误
            //此处再加入ReadOnly判断
            if (!ReadOnly && !_inRefresh)
            {
                DoSetText();
            }
        }

        /// <summary>
        /// Checks the field type and refreshes the shown value before the base Enter processing.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            IGSPField field = _controlHandler.Field;
            if (field != null)
            {
                // Only integer fields are accepted; other base types are reported as an illegal
                // integer value.
                if (field.BaseDataType != TGSPBaseDataType.bdtInteger)
                    BRITETIXException.BRITETIXError(string.Format("非法整数值[{0}]", this.FieldName), -1);
                _controlHandler.RefreshDisplayText();
                //设置系统的上下限，否则无法修改
                if (this.Maximum == this.Minimum && this.Minimum == 0)
                {
                    // Runs only when both bounds are zero (NumericUpDown defaults to 0 to 100).
                    // Resulting ranges: ShortInt -129 to 128, Byte -1 to 256, SmallInt -32769 to
                    // 32767, Word 0 to 65535, LongInt int.MinValue-1 to int.MaxValue; other types
                    // keep 0 to 0.
                    switch (field.DataType)
                    {
                        case TGSPDataType.dtShortInt:
                            this.Minimum = -0x80 - 1;
                            this.Maximum = 0x7F + 1;
                            break;
                        case TGSPDataType.dtByte:
                            this.Minimum = -1;
                            this.Maximum = 0xFF + 1;
                            break;
                        case TGSPDataType.dtSmallInt:
                            this.Minimum = -0x8000 - 1;
                            this.Maximum = 0x7FFF;
                            break;
                        case TGSPDataType.dtWord:
                            this.Maximum = 0xFFFF;
                            break;
                        case TGSPDataType.dtLongInt:
                            this.Minimum = Convert.ToDecimal(int.MinValue) - 1;
                            this.Maximum = int.MaxValue;
                            break;
                    }
                }
            }
            base.OnEnter(e);
        }

        /// <summary>
        /// Commits before the base leave handling, so the field holds the typed value once focus
        /// moves away.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            DoSetText();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits the typed value without leaving the control.
            if (e.KeyCode == Keys.Return)
            {
                try
                {
                    DoSetText();
                }
                finally
                {
                    // Posted in the finally so the select-all request (selection 0 to -1) is
                    // queued even when committing fails. It is handled after the current key
                    // message.
                    Win32.PostMessage(this.Handle, EM_SETSEL, 0, -1);  
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Central commit path for all triggers: writes the value to the field when it changed,
        /// otherwise just refreshes the display text.
        /// </summary>
        private void DoSetText()
        {
            IGSPField field = _controlHandler.Field;
            // The inner edit box is taken as the NumericUpDown's second child control; its text
            // feeds calculated fields.
            TextBox txtBox = this.Controls[1] as TextBox;
            // Example: after a load, _oldValue is 5; typing 7 writes 7, while leaving it at 5 only
            // refreshes the display.
            if (Convert.ToInt32(_oldValue) != this.Value && field != null)
            {
                try
                {
                    // Calculated fields store the raw edit text as their expression; other fields
                    // get the numeric Value as an integer.
                    if (field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        field.Expression = txtBox.Text;
                    }
                    else
                    {
                        if (field.BaseDataType != TGSPBaseDataType.bdtInteger)
                            BRITETIXException.BRITETIXError(string.Format("非法整数值[{0}]", this.FieldName), -1);
                        field.AsInteger = Convert.ToInt32(this.Value);
                    }
                    _controlHandler.RefreshDisplayText();
                    GSPDBUtils.DBLogCommand(this, _controlHandler.DataSource.ModelProvider, _autoFetchCommand);
                }
                catch
                {
                    // On any failure the value reverts to _oldValue under _inRefresh, so the
                    // revert does not re-enter DoSetText; focus returns here and the exception is
                    // not passed on.
                    _inRefresh = true;
                    try
                    {
                        this.Value = _oldValue;
                        this.Focus();
                    }
                    finally
                    {
                        _inRefresh = false;
                    }
                }
            }
            else if (_controlHandler != null)
            {
                // No change, or no field: the display is refreshed from the handler as it stands.
                _controlHandler.RefreshDisplayText();
            }
        }
        #endregion

        #region IGSPControl 成员

        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {}

        public void OnAfterRecordChange(IGSPRecord record)
        {}


        public void SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        public void SetReadOnlyState(bool value)
        {
            // Unlike the radio group, read-only maps to NumericUpDown.ReadOnly, which also stops
            // OnValueChanged from committing.
            this.ReadOnly = value;
        }

        public void SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// Loads text from the field into the control with _inRefresh set for the whole call, so
        /// the value and text changes it makes are not committed back.
        /// </summary>
        public void SetDisplayText(string value)
        {
            if (Disposing)
            { return; }

            _inRefresh = true;
            try
            {
                //更新内部文本信息
                TextBox txtBox = this.Controls[1] as TextBox;
                int i;

                // Non-integer input (for example empty text) keeps the previous value in _oldValue
                // and shows Minimum. The finally still clears _inRefresh on this early return.
                if (!GrandStrUtils.IsInteger(value))
                {
                    _oldValue = Convert.ToInt32(this.Value);
                    this.Value = this.Minimum;
                    return;
                }

                IGSPField field = _controlHandler.Field;
                bool haveModel;
                haveModel = field != null;

                // While the user is editing a bound control, the field itself is read instead of
                // the passed text, and the caret position is kept across the update.
                if (haveModel && this.Focused && _controlHandler != null)
                {
                    // The caret position is kept only when a window handle exists; -1 marks that
                    // there is nothing to restore.
                    if (this.Handle.ToInt32() != 0) // 存在句柄
                        i = txtBox.SelectionStart;
                    else i = -1;

                    if (field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        txtBox.Text = field.Expression;
                    }
                    else
                    {
                        this.Value = field.AsInteger;
                    }
                    if (i != -1)
                        txtBox.SelectionStart = i;
                }
                else
                {
                    txtBox.Text = value;
                }
                // Recording the loaded value means the next DoSetText writes only if the user
                // changes it.
                _oldValue = Convert.ToInt32(this.Value);
            }
            finally
            {
                _inRefresh = false;
            }
        }
        #endregion

        #region IComponent 成员

        /// <summary>
        /// Owner and child list back the IGSPComponent members and follow the same rules as in
        /// GSPDBRadioGroup.
        /// </summary>
        private IGSPComponent _owner;
        private BRITETIXComponentCollection _childs;

        #region IGSPComponent 成员

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            // Uses the assigned owner, otherwise the nearest ancestor that implements
            // IGSPComponent; never this control itself.
            get
            {
                IGSPComponent result = _owner;

                if (result == null && this.Parent != null)
                {
                    Control container = this.Parent;
                    result = container as IGSPComponent;
                    while (result == null && container != null)
                    {
                        container = container.Parent;
                        result = container as IGSPComponent;
                    }
                }
                return result != this ? result : null;
            }
            // Moves this control between the old and the new owner's Childs; reassigning the same
            // owner does nothing.
            set
            {
                if (value == _owner)
                    return;
                if (_owner != null)
                    _owner.Childs.Remove(this);
                if (value != null)
                    value.Childs.Add(this);
                _owner = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                // Created on first access with this control as its owner.
                if (_childs == null)
                    _childs = new BRITETIXComponentCollection(this);
                return _childs;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived
        {
            // Always active; Active, Deactive and Rebuild are no-ops, so ActiveState has no
            // effect.
            get { return true; }
        }

        void IGSPComponent.Active()
        {
            return;
        }

        void IGSPComponent.Deactive()
        {
            return;
        }

        void IGSPComponent.Rebuild()
        {

        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.ActiveState
        {
            get
            { return ((IGSPComponent)this).Actived; }
            set
            {
                if (value)
                    ((IGSPComponent)this).Active();
                else
                    ((IGSPComponent)this).Deactive();
            }
        }
        #endregion

        #region IFieldComponent 成员

        string IGSPComponent.Name
        {
            get { return this.Name; }
        }

        #endregion
        #endregion
    }
}
