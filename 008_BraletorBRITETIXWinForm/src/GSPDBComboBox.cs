/*
 * Binds a combo box to one field of a GSP record through a BRITETIXControlHandler, which supplies
 * the resolved field, its pick list and the current record. When a record changes or a display
 * value is pushed in, the field's pick list is loaded into Items as DisplayText entries, and the
 * entry whose PickResult matches the field value is selected or shown. Edits flow the other way:
 * selecting an item writes its PickResult to the field, and free text typed in DropDown style is
 * committed on leave, Enter, WM_KILLFOCUS or text-replacing messages, after a case-insensitive
 * match against the pick list. The _inRefresh flag is raised around every change the control makes
 * to itself, so those changes are not written back. _oldText holds the last committed text, which
 * is used both to detect a change and to roll back a failed one.
 */
using Braletor.BRITETIX.Core;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm
{
    [ToolboxBitmap(typeof(ComboBox))]//设置图标
    [DesignTimeVisible(true)]
    public class GSPDBComboBox : ComboBox, IGSPControl
    {
        /// <summary>
        /// Window messages that replace the edit text; WndProc treats either one as a text change
        /// and commits it through DoSetText.
        /// </summary>
        private const int WM_SETTEXT = 0x000C;
        private const int EM_REPLACESEL = 0x00C2;

        /// <summary>
        /// Holds the binding state (DataSource, FieldName, the resolved Field and Record, and the
        /// enable and visible expressions); most of the designer properties below simply forward to
        /// it.
        /// </summary>
        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// Pick list of the bound field, cached so that positions in Items line up one-to-one with
        /// its entries; OnSelectedIndexChanged indexes it with SelectedIndex on that basis.
        /// </summary>
        private IGSPPickItemList _pickList = null;
        /// <summary>
        /// Text last known to agree with the field; DoSetText does nothing while Text still equals
        /// it, and restores it when writing the field throws.
        /// </summary>
        private string _oldText = null;
        /// <summary>
        /// True while the control rebuilds its own Items, Text or SelectedIndex; WndProc and
        /// OnSelectedIndexChanged check it so those changes are not fed back into the field.
        /// </summary>
        private bool _inRefresh = false;
        /// <summary>
        /// Hint text that OnDrawStartHint paints over an empty, unfocused DropDownList box.
        /// </summary>
        private string _startHint;
        /// <summary>
        /// Handler that OnAfterRecordChange attaches to the after-update event lists of the fields
        /// named in the lookup condition, and detaches again when the record goes away.
        /// </summary>
        public IGSPAfterUpdateFieldEvent AfterUpdateField
        {
            get { return _auf; }
            set { _auf = value; }
        }
        /// <summary>
        /// 查找字段的字段列表
        /// </summary>
        ArrayList _lookupFields = null;
        /// <summary>
        /// Schemas that actually had _auf attached, kept so that the handler is detached from
        /// exactly those schemas when a null record arrives.
        /// </summary>
        ArrayList _lookupFieldSchemas = null;
        /// <summary>
        /// Set once the lookup-condition fields of the current binding have been processed, so
        /// attaching happens only once until a null record resets it.
        /// </summary>
        bool _lookupCondHandled = false;
        private IGSPAfterUpdateFieldEvent _auf;
        /// <summary>
        /// 构造函数
        /// </summary>
        public GSPDBComboBox()
        {
            // Both behaviours start enabled, which agrees with the DefaultValue(true) attributes
            // on the two properties.
            AutoFetchCommand = true;
            AutoComplete = true;

            _controlHandler = new BRITETIXControlHandler(this);
            _lookupFields = new ArrayList();
            _lookupFieldSchemas = new ArrayList();
        }

        #region properties

        /// <summary>
        /// 数据源
        /// </summary>
        /// <remarks>
        /// GSP组件必须设置该属性才能与表单关联，支持与表单数据(over)关联
        /// </remarks>
        [Browsable(true)]
        [Description("获取或设置数据源")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource; }
            set { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        /// <remarks>
        /// GSP组件必须设置该属性并且必须为合法字段名才能正常工作
        /// </remarks>
        [Browsable(true)]
        [Description("获取或设置数据来源字段")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [TypeConverter("Braletor.SmartPlatform.Design.FieldNameTypeConverter,Braletor.SmartPlatform.Design")]
        public string FieldName
        {
            get { return _controlHandler.FieldName; }
            set
            {
                // Setting FieldName also sets DisplayExpr to the same name, so the displayed value
                // follows the bound field; this control has no separate DisplayExpr property.
                _controlHandler.FieldName = value;
                _controlHandler.DisplayExpr = value; //设计时 display-expr = field-name
            }
        }

        /// <summary>
        /// Enable状态表达式
        /// </summary>
        [Description("获取或设置Enable状态表达式")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }

        /// <summary>
        /// 可见状态表达式
        /// </summary>
        [Description("获取或设置控件可见状态表达式")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// 是否自动调用取数命令
        /// </summary>
        private bool _autoFetchCommand = true;
        /// <summary>
        /// Passed to GSPDBUtils.DBLogCommand after each value the control writes to the field.
        /// </summary>
        [DefaultValue(true)]
        [Description("获取或设置是否自动获取Command")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public bool AutoFetchCommand
        {
            get { return _autoFetchCommand; }
            set { _autoFetchCommand = value;}
        }

        /// <summary>
        /// 初始提示
        /// </summary>
        [Description("获取或设置初始提示")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]      
        public string StartHint
        {
            get { return _startHint; }
            set { _startHint = value; }
        }

        /// <summary>
        /// 初始提示字体颜色
        /// </summary>
        private Color _startHintFontColor = Color.Gray;
        [Description("获取或设置初始提示字体颜色")]
        [Category("BRITETIX")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color StartHintFontColor
        {
            get { return _startHintFontColor; }
            set { _startHintFontColor = value; }
        }

        /// <summary>
        /// 是否提供自动补全
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        public bool AutoComplete
        {
            // When true, OnKeyPress runs prefix completion, and the same value is also passed as
            // the limit-to-list switch, so unmatched keys are swallowed.
            get;
            set;
        }

        #endregion //properties

        /// <summary>
        /// Reloads Items from the bound field's current pick list, then tries to keep the previous
        /// trimmed text selected. If that text is no longer an item, DropDown style clears Text,
        /// while DropDownList selects the first item when there is one. For example, old text "B"
        /// with new items {"A","C"} leaves empty text in DropDown style, or "A" in DropDownList.
        /// </summary>
        private void DoLookupFieldUpdate(IGSPField field, bool isExprUpdate)
        {
            // Captured before Items.Clear, which can change Text, so the earlier choice can still
            // be looked up afterwards.
            string oldstr = Text.Trim();

            // Blocks write-back while Items and the selection are rebuilt; the finally block
            // lowers the flag again even if loading throws.
            _inRefresh = true;
            try
            {
                _pickList = null;
                if (_controlHandler.Field != null)
                {
                    _pickList = _controlHandler.Field.PickList;
                }
                Items.Clear();
                for (int i = 0; i < _pickList.Count; i++)
                {
                    Items.Add(_pickList[i].DisplayText);
                }
                // IndexOf needs an exact match with an item, so text that differs only in case
                // counts as not found.
                int index = Items.IndexOf(oldstr);
                if (index == -1)
                {
                    if (DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        Text = string.Empty;
                    }
                    else
                    {
                        //下拉框单击特定行时autocompleteMode的Highligting会使得text丢失？
                        if (Items.Count != 0)
                        {
                            SelectedIndex = 0;
                        }
                    }
                }
                else
                {
                    SelectedIndex = index;
                }
            }
            finally
            {
                _inRefresh = false;
            }
        }

        /// <summary>
        /// 设置Text
        /// </summary>
        private void DoSetText()
        {
            // Commits free-typed text to the bound field. It works only at run time in DropDown
            // style, only when Text differs from _oldText and only when a field is bound;
            // DropDownList changes reach the field through OnSelectedIndexChanged instead.
            if (DesignMode)
            {
                return;
            }
            if (DropDownStyle != ComboBoxStyle.DropDown || _oldText == Text || _controlHandler.Field == null)
            {
                return;
            }
            try
            {
                IGSPField field = _controlHandler.Field;
                // A calculated field takes the text as its expression instead of as a value.
                if (field.FieldKind == TGSPFieldKind.fkCalc)
                {
                    field.Expression = Text;
                }
                else
                {
                    bool found = false;
                    if (_pickList != null)
                    {
                        // A case-insensitive match on DisplayText stores that entry's PickResult,
                        // so typing "yes" where an entry shows "Yes" with result "1" stores "1".
                        // Text that matches no entry is stored exactly as typed.
                        for (int i = 0; i < _pickList.Count; i++)
                        {
                            if (string.Equals(Text, _pickList[i].DisplayText, StringComparison.CurrentCultureIgnoreCase))
                            {
                                field.AsString = _pickList[i].PickResult;
                                found = true;
                                break;
                            }
                        }
                    }
                    if(!found)
                    {
                        field.AsString = Text;
                    }
                }
                // Asks the handler to refresh the displayed text from the field once the write has
                // succeeded.
                _controlHandler.RefreshDisplayText();
                // Logs the change through the data source's model provider, passing the
                // AutoFetchCommand setting along.
                GSPDBUtils.DBLogCommand(this, _controlHandler.DataSource.ModelProvider, _autoFetchCommand);
            }
            catch
            {
                // On failure the last committed text is restored while _inRefresh is set, so the
                // WM_SETTEXT caused by that assignment does not re-enter DoSetText. Focus goes
                // back to the box and the exception is rethrown to the caller.
                _inRefresh = true;
                try
                {
                    Text = _oldText;
                    Focus();
                }
                finally
                {
                    _inRefresh = false;
                }
                throw;
            }
        }

        /// <summary>
        /// Works out the text the user would have after this key, finds the first item that starts
        /// with it, and if one is found selects it and highlights the completed tail so the next
        /// key overwrites it. Backspace (char 8) at or before position 1 empties the box; otherwise
        /// it drops the last character, or the character just before a selection. For example,
        /// "app" with "le" highlighted in "apple" gives "ap" on backspace. With no match, the key
        /// is swallowed only when blnLimitToList is true.
        /// </summary>
        private void OnAutoComplete(ComboBox cb, KeyPressEventArgs e, bool blnLimitToList)
        {
            string strComp = "";

            if (e.KeyChar == (char)8)
            {
                if ((cb.SelectionStart <= 1))
                {
                    cb.Text = "";
                    return;
                }
                if (cb.SelectionLength == 0)
                {
                    strComp = cb.Text.Substring(0, cb.Text.Length - 1);
                }
                else
                {
                    strComp = cb.Text.Substring(0, cb.SelectionStart - 1);
                }
            }
            else if (cb.SelectionLength == 0)
            {
                strComp = cb.Text + e.KeyChar;
            }
            else
            {
                strComp = cb.Text.Substring(0, cb.SelectionStart) + e.KeyChar;
            }
            int index = -1;
            index = cb.FindString(strComp);
            if (index != -1)
            {
                // Clearing SelectedText first removes the highlighted tail before the selection
                // moves to the matched item.
                cb.SelectedText = "";
                cb.SelectedIndex = index;
                cb.SelectionStart = strComp.Length;
                cb.SelectionLength = cb.Text.Length;
                // Handled stops the default insertion, because the typed character is already part
                // of the selected item's text.
                e.Handled = true;
            }
            else
            {
                e.Handled = blnLimitToList;
            }
        }

        /// <summary>
        /// 绘制开始提示
        /// </summary>
        private void OnDrawStartHint()
        {
            // Paints StartHint after WM_PAINT. This happens only in DropDownList style, with a
            // non-empty hint, empty Text and no focus. The text is centred vertically in
            // ClientRectangle and indented by the same amount, so a height of 21 and a hint height
            // of 13 give (21-13)/2+1 = 5 for both x and y.
            if(DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
            {
                if(String.IsNullOrEmpty(_startHint) || !String.IsNullOrEmpty(Text) || Focused)
                {
                    return;
                }
                using (Graphics g = Graphics.FromHwnd(GetEditHandle()))
                {
                    Rectangle rect = ClientRectangle;

                    SizeF sizesring = g.MeasureString(_startHint, Font);

                    float startVertical = (rect.Height - sizesring.Height)/2 + 1;

                    float startHorizon = startVertical;

                    g.DrawString(_startHint, Font, new SolidBrush(_startHintFontColor),  new PointF(startHorizon, startVertical));

                }

            }

        }

        private IntPtr GetEditHandle()
        {
            // A DropDownList has no child edit window, so the combo's own handle is used. Other
            // styles take the first child window returned by GetWindow with GW_CHILD.
            if(DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
            {
                return Handle;
            }
            return (IntPtr)Braletor.Common.Win32.GetWindow(Handle, Braletor.Common.Win32.GW_CHILD);
        }
        
        /// <summary>
        /// 处理用户输入
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Base handlers run first, so KeyPress subscribers see the key before completion can
            // mark it handled.
            base.OnKeyPress(e);
            if (AutoComplete)
            {
                OnAutoComplete(this, e, AutoComplete);
            }
        }

        /// <summary>
        /// 处理失去焦点、设置文本及绘制消息
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // WM_KILLFOCUS is committed before the base handler processes the focus loss, and this
            // runs whether or not _inRefresh is set.
            if (m.Msg == Braletor.Common.Win32.WM_KILLFOCUS)
            {
                DoSetText();
            }

            base.WndProc(ref m);
            // Messages produced by the control's own refresh code are not treated as edits.
            if (_inRefresh) return;
            switch (m.Msg)
            {  
                case WM_SETTEXT:
                case EM_REPLACESEL:
                    // Any replacement of the edit text is committed at once, including text set by
                    // code outside a refresh.
                    DoSetText();
                    break;
                case Braletor.Common.Win32.WM_PAINT:
                    OnDrawStartHint();
                    break;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Snapshot taken on entry, so that a later DoSetText can tell whether the user changed
            // anything.
            if (DropDownStyle == ComboBoxStyle.DropDown)
            {
                _oldText = Text;
            }
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            DoSetText();

            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (DropDownStyle == ComboBoxStyle.DropDown)
            {
                // Enter commits the typed text. The finally block then posts EM_SETSEL 0,-1 to the
                // edit window to select all of its text, even when DoSetText throws.
                // IsHandleCreated keeps GetEditHandle from forcing a handle to be created.
                if (e.KeyCode == Keys.Return)
                {
                    try
                    {
                        DoSetText();
                    }
                    finally
                    {
                        if (IsHandleCreated)
                        {
                            Braletor.Common.Win32.PostMessage(this.GetEditHandle(), Braletor.Common.Win32.EM_SETSEL, 0, -1);
                        }
                    }
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnDropDown(EventArgs e)
        {
            if (DropDownStyle == ComboBoxStyle.DropDown)
            {
                // In DropDown style Items is rebuilt from the cached pick list each time the list
                // opens, so the list shows the current _pickList entries whatever Items held
                // before.
                Items.Clear();
                if (_pickList != null)
                {
                    for (int i = 0; i < _pickList.Count; i++)
                    {
                        Items.Add(_pickList[i].DisplayText);
                    }
                }
            }
            base.OnDropDown(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Writes the chosen entry's PickResult to the field, as the expression when the field
            // is calculated, relying on Items and _pickList sharing the same order. When no field
            // is bound or a refresh is in progress, it only raises the base event.
            IGSPField field = _controlHandler.Field;
            if (field == null || _inRefresh)
            {
                base.OnSelectedIndexChanged(e);
                return;
            }
            if (field.FieldKind == TGSPFieldKind.fkCalc)
            {
                field.Expression = _pickList[SelectedIndex].PickResult;
            }
            else
            {
                field.AsString = _pickList[SelectedIndex].PickResult;
            }
            GSPDBUtils.DBLogCommand(this, _controlHandler.DataSource.ModelProvider, _autoFetchCommand);
            base.OnSelectedIndexChanged(e);
        }

        #region interface

        //IDataLinkProcessor
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }
       
        /// <summary>
        /// A null record tears down lookup bindings: _auf is detached from each schema it was
        /// attached to, and the tracking lists are emptied. For the first non-null record after
        /// that, if the bound field is a table lookup, the variable names in its LookupCondition
        /// are extracted, and _auf is attached to the after-update list of each matching field in
        /// the record. Finally the pick list is re-read from the handler's field and Items is
        /// reloaded.
        /// </summary>
        public void OnAfterRecordChange(IGSPRecord record)
        {
            if (Disposing)
               return;

            if (record == null)
            {
                _lookupCondHandled = false;
                if (_lookupFields != null)
                {
                    _lookupFields.Clear();
                }
                for (int i = 0; i < _lookupFieldSchemas.Count; i++)
                {
                    IGSPFieldSchema schema = _lookupFieldSchemas[i] as IGSPFieldSchema;
                    if (schema.FieldEventContainer.AfterUpdateEventList.Exist(_auf))
                    {
                        schema.FieldEventContainer.AfterUpdateEventList.Detach(_auf);
                    }
                }
                _lookupFieldSchemas.Clear();
            }
            if (!_lookupCondHandled && record != null)//只需set一次循环绑定
            {
                IGSPField field = record.FindField(FieldName);
                if (field != null)
                {
                    if (field.FieldSchema.LookupKind == TGSPLookupKind.lkTable)
                    {
                        _lookupFields = GSPDBUtils.ExtractParamVarCode(field.FieldSchema.LookupCondition);
                        if (_lookupFields != null)
                        {
                            for (int i = 0; i < _lookupFields.Count; i++)
                            {
                                IGSPField tmpfield = record.FindField(_lookupFields[i] as string);
                                if ((tmpfield != null) 
                                    && (!tmpfield.FieldSchema.FieldEventContainer.AfterUpdateEventList.Exist(_auf)))
                                {
                                    _lookupFieldSchemas.Add(tmpfield.FieldSchema);
                                    tmpfield.FieldSchema.FieldEventContainer.AfterUpdateEventList.Attach(_auf, "", false);
                                }
                            }
                        }
                    }
                }
                // Set even when no field or table lookup was found, so the search is not repeated
                // for later records.
                _lookupCondHandled = true;
            }

            // When the handler has no field, _pickList keeps the old list object after it has been
            // cleared, so Items ends up empty.
            _inRefresh = true;
            try
            {
                if (_pickList != null)
                {
                    _pickList.Clear();//有活动对象时field会有引用
                }

                if (_controlHandler.Field != null)
                {
                    _pickList = _controlHandler.Field.PickList;
                }
                Items.Clear();
                if (_pickList != null)
                {
                    for (int i = 0; i < _pickList.Count; i++)
                    {
                        Items.Add(_pickList[i].DisplayText);
                    }
                }
            }
            finally
            {
                _inRefresh = false;
            }
        }
        //IDataLinkProcessor<<<
        //IGSPControl>>>
        public void SetEnableState(bool value)
        {
            Enabled = value;
        }
        public void SetReadOnlyState(bool value)
        {
        }
        public void SetVisibleState(bool value)
        {
            Visible = value;
        }
        /// <summary>
        /// The value is matched against PickResult, not DisplayText. When the record has the field,
        /// Items is first rebuilt through DoLookupFieldUpdate. DropDownList selects the first
        /// case-insensitive match and leaves the selection unchanged if there is none. DropDown
        /// shows the matching DisplayText, or the raw value when nothing matches. _oldText is
        /// updated to whatever is shown, so a following DoSetText sees no change.
        /// </summary>
        public void SetDisplayText(string value)
        {
            if (Disposing)
            {
                return;
            }
            if (_controlHandler.Record != null)
            {               
                IGSPField field = _controlHandler.Record.FindField(FieldName);
                if (field != null)
                {
                    DoLookupFieldUpdate(field, false);
                }
            }
            // Raised so the selection and text changes below are not written back to the field
            // through WndProc or OnSelectedIndexChanged.
            _inRefresh = true;
            try
            {
                if (DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    if (_controlHandler.Field == null)
                    {
                        SelectedIndex = -1;
                        _oldText = Text;
                    }
                    else if(_pickList != null)
                    {
                        for (int i = 0; i < _pickList.Count; i++)
                        {
                            if (string.Equals(value, _pickList[i].PickResult, StringComparison.CurrentCultureIgnoreCase))
                            {
                                SelectedIndex = i; 
                                _oldText = Text;
                                break;
                            }
                        }
                    }
                    
                }
                else
                {
                    if (_controlHandler.Field == null)
                    {
                        Text = "";
                    }
                    else
                    {
                        bool matched = false;
                        if (_pickList != null)
                        {
                            for (int i = 0; i < _pickList.Count; i++)
                            {
                                if (string.Equals(value, _pickList[i].PickResult, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    Text = _pickList[i].DisplayText;
                                    _oldText = Text;
                                    matched = true;
                                    break;
                                }
                            }
                        }
                        if (!matched)
                        {
                            Text = value;
                            _oldText = value;
                        }
                    }
                }
            }
            finally
            {
                _inRefresh = false;
            }
        }

        /// <summary>
        /// Owner assigned explicitly; when it is null, the getter falls back to the parent chain.
        /// </summary>
        private IGSPComponent _owner;
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            // An explicit owner wins; otherwise the parent chain is walked up to the nearest
            // control implementing IGSPComponent. A result equal to this control is reported as
            // null.
            get
            {
                IGSPComponent comp = _owner;
                if (comp == null && Parent != null)
                {
                    Control o = Parent;
                    comp = o as IGSPComponent;
                    while (comp == null && o != null)
                    {
                        o = o.Parent;
                        comp = o as IGSPComponent;
                    }
                }
                return (comp == this) ? null : comp;
            }
            // Moves this control from the old owner's Childs to the new owner's, keeping both
            // sides in step; assigning the current owner again does nothing.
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

        private BRITETIXComponentCollection _childs;
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                // Created on first access, with this control as the collection's owner.
                if (_childs == null) _childs = new BRITETIXComponentCollection(this);
                return _childs;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived
        {
            get
            {
                // Reported as active at all times; ActiveState reads this value.
                return true;
            }
        }
        void IGSPComponent.Active()
        {
        }
        void IGSPComponent.Deactive()
        {
        }
        void IGSPComponent.Rebuild()
        {
        }
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.ActiveState
        {
            get 
            {
                return ((IGSPComponent)this).Actived;
            }
            set 
            { 
                if(value)
                {
                    ((IGSPComponent)this).Active();
                }
                else
                {
                    ((IGSPComponent)this).Deactive();
                }
            }
        }
        /// <summary>
        /// Returns the control's own Name through the interface.
        /// </summary>
        string IGSPComponent.Name
        {
            get { return this.Name; }
        }
        //IGSPControl<<<
        #endregion //interface
    }
}
