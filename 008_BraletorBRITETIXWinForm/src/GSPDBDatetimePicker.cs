/*
 * Binds a DateTimePicker to a field of a GSP record through a BRITETIXControlHandler, storing
 * dates as OLE Automation doubles through ToOADate and FromOADate. A DateTimePicker always holds a
 * value, so the _null flag tracks the empty state, and the control shows emptiness by swapping
 * CustomFormat to a single space and back. Values come in through SetDisplayText, either from the
 * field or from a string when no field is bound. They go out through DoSetText on value change,
 * leave, Enter, and Delete or Backspace. DoSetText writes only when the control's date, optionally
 * cut to midnight by IgnoreTime, differs from the field's current value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Braletor.BRITETIX.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm
{
	/// <summary>
	/// realize the same data binding as DateTimepicker
	/// avoid the null picker value
	/// </summary>
    public class GSPDBDatetimePicker : System.Windows.Forms.DateTimePicker, IGSPControl
	{
		/// <summary>
		/// 组件处理器
		/// </summary>
		private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// Format is switched to Custom because CleanValue and DisplayValue hide and show the date
        /// by changing CustomFormat, which applies only to a Custom-format picker.
        /// </summary>
        public GSPDBDatetimePicker()
		{
			_controlHandler = new BRITETIXControlHandler(this);

            //重绘
            Format = DateTimePickerFormat.Custom;
		}

        #region properties
        /// <summary>
        /// 数据源
        /// </summary>
        /// <remarks>
        /// GSP组件必须设置该属性才能与表单关联，支持与表单数据(over)关联
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Description("获取或设置数据源")]
        [Browsable(true)]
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
        [TypeConverter("Braletor.SmartPlatform.Design.FieldNameTypeConverter,Braletor.SmartPlatform.Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public string FieldName
        {
            get { return _controlHandler.FieldName; }
            set { _controlHandler.FieldName = value; }
        }

        /// <summary>
        /// When true, DoSetText stores only Value.Date, so a time of 14:30 is stored as 00:00 of
        /// the same day.
        /// </summary>
        private bool _ignoreTime = false;
        [Description("获取或设置是否忽略\"时分秒\"时间")]
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        public bool IgnoreTime
        {
            get { return _ignoreTime; }
            set { _ignoreTime = value; }
        }

        /// <summary>
        /// 显示表达式
        /// </summary>
        [Description("获取或设置显示表达式")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]        
        public string DisplayExpr
        {
            get { return _controlHandler.DisplayExpr; }
            set { _controlHandler.DisplayExpr = value; }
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
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
        /// Passed to GSPDBUtils.DBLogCommand after each write to the field.
        /// </summary>
        [Description("获取或设置是否自动获取Command")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [Category("BRITETIX")]
        public bool AutoFetchCommand
        {
            get { return _autoFetchCommand; }
            set { _autoFetchCommand = value; }
        }
        
        /// <summary>
        /// Layout of the Win32 NMHDR notification header.
        /// </summary>
        public struct NMHDR
        {   
            public IntPtr hwndFrom;
            public IntPtr idFrom;
            public int code;
        }

        /// <summary>
        /// 清空数值
        /// </summary>
            private bool cleaned = false;
            /// <summary>
            /// Hides the displayed date by setting CustomFormat to a single space. The real format
            /// is saved only on the first call of a hide/show cycle, so repeated calls never
            /// overwrite it with the space.
            /// </summary>
            private void CleanValue()
            {
                if (!cleaned)
                {
                    _customformat = CustomFormat;
                    cleaned = true;
                }
                CustomFormat = " ";
            }

            //字符串格式需要改回去
            private void DisplayValue()
            {
                // Puts back the format saved by CleanValue; it does nothing unless the control is
                // currently hidden.
                if (cleaned)
                {
                    CustomFormat = _customformat;
                    cleaned = false;
                }
            }
        /// <summary>
        /// 数值是否为空
        /// </summary>
        private bool _null;//控件值是否为空
        /// <summary>
        /// Setting it marks the control as empty or not and writes that state to the field at once
        /// through DoSetText; it does not change the display format.
        /// </summary>
        public bool ValueNull
        {
            get
            {
                return _null;
            }
            set
            {
                _null = value;
                DoSetText();
            }
        }
        #endregion

		/// <summary>
		/// 日历显示格式
		/// </summary>
		private string _customformat;

        /// <summary>
        /// Compares the control's date, or null when _null is set, with the field's date converted
        /// from its OADate double, and writes only when they differ. A null date clears the field,
        /// a calculated field receives the OADate number as expression text, and other fields
        /// receive it through AsFloat. If the write throws, focus returns to the picker and the
        /// exception goes no further.
        /// </summary>
        private void DoSetText()
        {
            DateTime? objdate = null;
            if (!_null)
            {
                objdate = Value;
                if (_ignoreTime)
                {
                    objdate = Value.Date;
                }
            }
            IGSPField field = _controlHandler.Field;
            // The date is worked out first, but nothing is compared or written without a bound
            // field.
            if (field == null)
            {
                return;
            }

            DateTime? olddate = null;
            if (!field.IsNull)
            {
                olddate = DateTime.FromOADate(field.AsFloat);
            }
            // The nullable comparison treats two nulls as equal and a null against any date as
            // different, so clearing an already-null field writes nothing.
            if (olddate != objdate)
            {
                try
                {
                    if (objdate == null)
                    {
                        field.IsNull = true;
                    }
                    else
                    {
                        if (field.FieldKind == TGSPFieldKind.fkCalc)
                        {
                            // The OADate number is written as text; a date at noon whose OADate is
                            // 45000.5, for example, becomes "45000.5".
                            field.Expression = objdate.Value.ToOADate().ToString();
                        }
                        else
                        {
                            field.AsFloat = objdate.Value.ToOADate();
                        }
                    }
                    GSPDBUtils.DBLogCommand(this, _controlHandler.DataSource.ModelProvider, _autoFetchCommand);
                }
                catch//异常需要重新处理text
                {
                    Focus();
                }
            }
        }
        
		#region events   
        /// <summary>
        /// Leaving the control commits the current value or empty state.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            DoSetText();

            base.OnLeave(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits, then the finally block posts EM_SETSEL 0,-1 to the picker even when
            // DoSetText throws.
            if (e.KeyCode == Keys.Enter)
            {//需要作spin up/down处理
                try
                {
                    DoSetText();
                }
                finally
                {
                    Win32.PostMessage(Handle, Win32.EM_SETSEL, 0, -1);
                }
            }
            else if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                // Delete or Backspace empties the field; the display format is not changed here.
                _null = true;
                DoSetText();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Every value change, including one made by SetDisplayText when it assigns Value, clears
        /// the empty flag and runs DoSetText. A value loaded from the field is therefore compared
        /// against that same field.
        /// </summary>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);

            _null = false;
            DoSetText();
        }
       
		#endregion //events
		
		#region interface
        //IDataLinkControl->IGSPControl>>>
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }
        public void OnAfterRecordChange(IGSPRecord record)
        {
        }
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
        /// With a bound field, the value comes from the field itself and the argument is not used:
        /// a null field hides the date, and otherwise Value is set from the OADate and the format
        /// is restored. Without a field, the string is parsed by GrandStrUtils.ChsStrToDateTime,
        /// and null, empty or blank text counts as empty.
        /// </summary>
        public void SetDisplayText(string value)
        {
            if (Disposing)
                return;

            IGSPField field = _controlHandler.Field;
            if (field != null)
            {
                if (field.IsNull)
                {
                    _null = true;
                    CleanValue();
                }
                else
                {
                    // Assigning Value can raise OnValueChanged, which already clears _null and
                    // runs DoSetText before the next line.
                    Value = DateTime.FromOADate(field.AsFloat);
                    _null = false;
                    DisplayValue();
                }
            }
            else//可能作为变量绑定的
            {
                if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(value.Trim()))
                {
                    _null = true;
                    CleanValue();
                }
                else
                {
                    Value = GrandStrUtils.ChsStrToDateTime(value);
                    _null = false;
                    DisplayValue();
                }
            }
        }
        //IGSPControl<<<
        #endregion

        #region IGSPComponent 成员
        private IGSPComponent _owner;
        /// <summary>
        /// An explicit owner wins; otherwise the nearest IGSPComponent up the parent chain is used,
        /// and this control itself is reported as null.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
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
            // Moves this control between the old and new owners' Childs; assigning the current
            // owner again does nothing.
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
                if (value)
                {
                    ((IGSPComponent)this).Active();
                }
                else
                {
                    ((IGSPComponent)this).Deactive();
                }
            }
        }

        string IGSPComponent.Name
        {
            get { return this.Name; }
        }
        #endregion
    }
}
