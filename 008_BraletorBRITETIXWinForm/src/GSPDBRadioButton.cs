/*
 * Binds a radio button to one field of a GSPDBDataSource. The button shows as checked when the
 * field's text matches CheckedFieldValue, and checking it writes that value into the field. Two
 * flags keep the two directions from feeding each other. _setDisplayTextState marks a refresh from
 * the field, so OnCheckedChanged does not write it back. _inToggle marks a user write, so
 * SetDisplayText ignores refreshes until that write ends. Binding settings live in a
 * BRITETIXControlHandler made in the constructor, and the IGSPComponent members link the control
 * into an owner/children tree, falling back to the nearest IGSPComponent parent control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braletor.BRITETIX.Core;
using System.Windows.Forms;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 数据绑定RadioButton控件
    /// </summary>
    [ToolboxBitmap(typeof(RadioButton))]
    public class GSPDBRadioButton : RadioButton, IGSPControl
    {
        /// <summary>
        /// True only while SetDisplayText assigns Checked. OnCheckedChanged then returns at once,
        /// so a refresh is neither written back to the field nor raised as CheckedChanged.
        /// </summary>
        private bool _setDisplayTextState;
        /// <summary>
        /// Holds the data source, field and expressions. Every binding property forwards to it, so
        /// it must exist before any of them is used, which the constructor ensures.
        /// </summary>
        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// True only while OnCheckedChanged writes the field. Both SetDisplayText versions return
        /// early during that time.
        /// </summary>
        private bool _inToggle;
        #region 绑定属性

        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        [Category("BRITETIX")]
        [Description("数据源")]
        [Browsable(true)]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource; }
            set { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 获取或设置Enable状态表达式
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置Enable状态表达式")]
        [Browsable(true)]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }
        /// <summary>
        /// 获取或设置控件可见状态表达式
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置控件可见状态表达式")]
        [Browsable(true)]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }
        /// <summary>
        /// 获取或设置数据来源字段
        /// </summary>
        [Category("BRITETIX")]
        [Description("绑定字段名")]
        [TypeConverter("Braletor.BRITETIX.Design.BRITETIXFieldNameTypeConverter,Braletor.BRITETIX.Design")]
        [Browsable(true)]
        public string FieldName
        {
            get { return _controlHandler.FieldName; }
            set
            {
                // DisplayExpr is kept equal to the field name. This control exposes no separate
                // DisplayExpr property.
                _controlHandler.FieldName = value;
                _controlHandler.DisplayExpr = value;
            }
        }

        /// <summary>
        /// Value written to the field on check and compared, ignoring case, on refresh. Example:
        /// with "M", a refresh with "m" checks the button and one with "F" clears it.
        /// </summary>
        private string _checkedFieldValue = string.Empty;
        /// <summary>
        /// 读取或获取当前控件处于选中状态时的字段数值
        /// </summary>
        [Category("BRITETIX")]
        [Description("读取或获取当前控件处于选中状态时的字段数值")]
        [Browsable(true)]
        public string CheckedFieldValue
        {
            get { return _checkedFieldValue; }
            set { _checkedFieldValue = value; }
        }

        /// <summary>
        /// When true, each write caused by checking the button is followed by the handler's
        /// LogCommand call.
        /// </summary>
        private bool _autoFetchCommand = true;
        /// <summary>
        /// 获取或设置是否自动记录命令日志
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置是否自动记录命令日志")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AutoFetchCommand
        {
            get { return _autoFetchCommand; }
            set { _autoFetchCommand = value; }
        }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public GSPDBRadioButton()
        {
            _setDisplayTextState = false;
            _autoFetchCommand = true;
            _controlHandler = new BRITETIXControlHandler(this);
        }

        /// <summary>
        /// Writes CheckedFieldValue into the field when this button becomes checked; a change to
        /// unchecked writes nothing. With no bound field only the base event runs.
        /// </summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            // A change caused by SetDisplayText ends here, before base.OnCheckedChanged, so
            // CheckedChanged is not raised for it.
            if (_setDisplayTextState)
            {
                return;
            }
            // Only a change to checked writes. For two buttons with values "M" and "F", clicking
            // the "F" button writes "F"; the "M" button turning unchecked writes nothing and does
            // not clear the field.
            if (_controlHandler.Field != null && this.Checked)
            {
                _inToggle = true;
                try
                {
                    // Calculated fields take the value as their Expression; other kinds take it
                    // through AsString.
                    if (_controlHandler.Field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        _controlHandler.Field.Expression = _checkedFieldValue;
                    }
                    else
                    {
                        _controlHandler.Field.AsString = _checkedFieldValue;
                    }
                    // Refreshes with _inToggle still set, so SetDisplayText calls made during it
                    // are ignored and cannot flip Checked mid-write.
                    _controlHandler.RefreshDisplayText();
                    if (AutoFetchCommand)
                        _controlHandler.LogCommand();
                }
                finally
                {
                    // Reset in finally so a failed write does not leave refreshes blocked. The
                    // exception then propagates and skips base.OnCheckedChanged.
                    _inToggle = false;
                }
            }
            base.OnCheckedChanged(e);
        }

        #region IGSPControl 成员

        /// <summary>
        /// Public members with the interface's names. Calls made through IGSPControl reach the
        /// explicit implementations further down instead, and this method's parameter list differs
        /// from the interface's OnBeforeRecordChange.
        /// </summary>
        public void OnBeforeRecordChange(IGSPRecord record, ref bool allowChange)
        {

        }

        public void OnAfterRecordChange(IGSPRecord record)
        {
        }

        public void SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        public void SetReadOnlyState(bool value)
        {
        }

        public void SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// Class-level refresh. Unlike the interface version, it does not check Disposing, and it
        /// lowercases both strings before comparing them.
        /// </summary>
        public void SetDisplayText(string value)
        {
            if (_inToggle)
            {
                return;
            }
            if (_controlHandler.Field != null)
            {
                _setDisplayTextState = true;
                try
                {
                    this.Checked = value.ToLower().Equals(_checkedFieldValue.ToLower());
                }
                finally
                {
                    _setDisplayTextState = false;
                }
            }
        }

        #endregion

        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        void IGSPControl.SetReadOnlyState(bool value)
        {
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// Refresh from the handler: checks the button when the field text equals
        /// CheckedFieldValue, ignoring case. It is skipped while disposing, during a user toggle,
        /// or when no field is bound.
        /// </summary>
        void IGSPControl.SetDisplayText(string value)
        {
            // A refresh that arrives during disposal, or during the write in OnCheckedChanged, is
            // dropped.
            if (this.Disposing || _inToggle)
            {
                return;
            }
            if (_controlHandler.Field == null)
            {
                return;
            }
            // Set around the Checked assignment so OnCheckedChanged neither writes the value back
            // nor raises CheckedChanged. The finally block clears it even if the assignment
            // throws.
            _setDisplayTextState = true;
            try
            {
                // string.Compare with ignoreCase true: "Y" against "y" gives 0 and checks the
                // button, while a null value matches only a null CheckedFieldValue.
                this.Checked = (string.Compare(this.CheckedFieldValue, value, true) == 0);
            }
            finally
            {
                _setDisplayTextState = false;
            }
        }

        void IGSPControl.OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {

        }

        void IGSPControl.OnAfterRecordChange(IGSPRecord record)
        {

        }
        #endregion
        #region IGSPComponet

        #region 设计期属性设置和获取IGSPComponent方法

        /// <summary>
        /// Explicitly assigned owner. When it is null, the getter derives an owner from the parent
        /// chain without storing it.
        /// </summary>
        IGSPComponent _owner;
         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        IGSPComponent IGSPComponent.Owner
        {
            get
            {
                IGSPComponent o = _owner;
                // Walks up from the immediate parent to the first ancestor control implementing
                // IGSPComponent; if there is none, o stays null.
                if (o == null && this.Parent != null)
                {
                    Control p = this.Parent;
                    o = p as IGSPComponent;
                    while (o == null && p != null)
                    {
                        p = p.Parent;
                        o = p as IGSPComponent;
                    }

                }
                // A component never reports itself as its own owner.
                if (o != this)
                {
                    return o;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Assigning the current owner again does nothing, so the control is not added
                // twice. The comparison is against the stored field, not the derived owner.
                if (value == _owner)
                {
                    return;
                }
                if (_owner != null)
                {
                    // Moves the control: it leaves the old owner's Childs before joining the new
                    // one's, and assigning null only detaches it.
                    _owner.Childs.Remove(this);
                }
                if (value != null)
                {
                    value.Childs.Add(this);
                }
                _owner = value;
            }
        }

        private BRITETIXComponentCollection _childs;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                // Created on first access and kept from then on.
                if (_childs == null)
                {
                    _childs = new BRITETIXComponentCollection(this);
                }
                return _childs;
            }
        }
         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        bool IGSPComponent.Actived
        {
            // Always reports active, so ActiveState reads true whatever was last assigned to it.
            get { return true; }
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        bool IGSPComponent.ActiveState
        {
            get
            {
                return ((IGSPComponent)this).Actived;
            }
            set
            {
                // Routes to Active or Deactive, both empty in this class, so assigning ActiveState
                // changes nothing.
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
            get
            {
                return this.Name;
            }
        }

        #endregion

        #endregion

    }
}
