/*
 * Base check box that takes part in data binding and in the component tree. DataSource, FieldName,
 * EnableExpr and VisibleExpr are forwarded to a BRITETIXControlHandler created in the constructor.
 * The IGSPControl members let the handler set enabled, visible and display state. Subclasses
 * override SetDisplayText and OnCheckStateChanged and share _setDisplayTextState and
 * _autoFetchCommand to tell programmatic changes from user changes and to choose how commands are
 * logged. The IGSPComponent part finds an owner by walking up the parent controls and keeps the
 * owner's child collection in step when an owner is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 支持GSP的CheckBox类
    /// </summary>
    public class GSPDBCustomCheckBox : CheckBox, IGSPControl
    {
        /// <summary>
        /// Created once per control in the constructor and never replaced; subclasses read its
        /// Field and FieldName.
        /// </summary>
        protected BRITETIXControlHandler _controlHandler; //控件处理接口
        /// <summary>
        /// True only while a subclass's SetDisplayText is assigning CheckState; the
        /// OnCheckStateChanged overrides check it and skip writing back to the field.
        /// </summary>
        protected bool _setDisplayTextState;  //当前是否正在设置DisplayText标记

        public GSPDBCustomCheckBox()
            : this(null)
        {
        }

        private IGSPComponent _owner;
        private BRITETIXComponentCollection _childs;

        /// <summary>
        /// When true, changes are logged by the handler; when false, DoLogCommand raises
        /// OnLogCommandEx instead.
        /// </summary>
        protected bool _autoFetchCommand = true;
        /// <summary>
        /// 创建GSPDBCustomCheckBox类实例
        /// </summary>
        /// <param name="owner">控件的父组件</param>
        public GSPDBCustomCheckBox(IGSPComponent owner)
        {
            // Stored directly, without adding this control to the owner's Childs; only the Owner
            // property setter does that.
            _owner = owner;

            this.AutoFetchCommand = true;

            _setDisplayTextState = false;
            _controlHandler = new BRITETIXControlHandler(this);  
        }

        /// <summary>
        /// 当主从表中的数据改变，并记录命令日志时发生
        /// </summary>
        [Browsable(true), Category("BRITETIX"), Description("记录命令日志时发生")]
        public event BRITETIXLogCommandEventHandler OnLogCommandEx;

        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), Category("BRITETIX"), Description("获取或设置数据源")]
        public Braletor.BRITETIX.WinForm.GSPDBDataSource DataSource
        {
            get
            { return _controlHandler.DataSource; }
            set
            { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 获取或设置数据来源字段
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), Category("BRITETIX"), Description("获取或设置数据来源字段"), TypeConverter("Braletor.BRITETIX.Design.BRITETIXFieldNameTypeConverter, BRITETIX.Design")]
        public string FieldName
        {
            get
            { return _controlHandler.FieldName; }
            set
            { _controlHandler.FieldName = value; }
        }

        /// <summary>
        /// 获取或设置Enable状态表达式
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), Category("BRITETIX"), Description("获取或设置Enable状态表达式")]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }

        /// <summary>
        /// 获取或设置控件可见状态表达式
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), Category("BRITETIX"), Description("获取或设置控件可见状态表达式")]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// 获取或设置是否自动获取Command
        /// </summary>
        [Browsable(true), DefaultValue(true), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible), Category("BRITETIX"), Description("获取或设置是否自动获取Command")]
        public bool AutoFetchCommand
        {
            get
            { return _autoFetchCommand; }
            set
            { _autoFetchCommand = value; }
        }

        protected void DoLogCommand(Braletor.BRITETIX.Core.IGSPField field, string oldValue, string newValue)
        {
            // In auto mode, logging is left to the handler. Otherwise the command is fetched from
            // the model of the field's record's table, and the event is raised only when there is
            // a subscriber and the model returns a command.
            if (_autoFetchCommand)
            {
                _controlHandler.LogCommand();
            }
            else
            {
                if (OnLogCommandEx != null)
                {
                    Braletor.BRITETIX.Core.IGSPCommand command = field.Record.Table.Model.FetchCommand();
                    if (command != null)
                        OnLogCommandEx(this, new BRITETIXLogCommandEventArgs(command, field, oldValue, newValue));
                }
            }
        }

        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        /// <summary>
        /// The read-only state is ignored; this check box has no read-only mode.
        /// </summary>
        void IGSPControl.SetReadOnlyState(bool value)
        {
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// Empty here; subclasses map the field value to CheckState.
        /// </summary>
        public virtual void SetDisplayText(string value)
        {
        }

        void IGSPControl.OnBeforeRecordChange(Braletor.BRITETIX.Core.IGSPRecord oldRecord, Braletor.BRITETIX.Core.IGSPRecord newRecord, ref bool allowChange)
        {

        }

        void IGSPControl.OnAfterRecordChange(Braletor.BRITETIX.Core.IGSPRecord record)
        {
        }

        #endregion

        #region IGSPComponent 成员

        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            get
            {
                IGSPComponent result = _owner;

                // With no explicit owner, the first parent up the chain that implements
                // IGSPComponent is used; controls that do not implement it are skipped.
                if (result == null)
                {
                    Control parent = Parent;
                    while ((result == null) && (parent != null))
                    {
                        result = parent as IGSPComponent;
                        parent = parent.Parent;
                    }
                }

                // A control never reports itself as its own owner; this case can only arise when
                // _owner was set to the control itself.
                if (result == (this as IGSPComponent))
                    return null;

                return result;
            }
            set
            {
                // Compared with the explicit _owner, not the inferred parent, so assigning the
                // inferred owner still adds this control to that owner's Childs.
                if (value == _owner)
                    return;

                if (_owner != null)
                    _owner.Childs.Remove(this as IGSPComponent);

                if (value != null)
                    value.Childs.Add(this as IGSPComponent);

                _owner = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                // Created on first access, with this control as its owner.
                if (_childs == null)
                    _childs = new BRITETIXComponentCollection(this as IGSPComponent);

                return _childs;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived
        {
            // Always reports active. Active, Deactive and Rebuild do nothing, so setting
            // ActiveState has no effect.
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

        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.ActiveState
        {
            get
            {
                return (this as IGSPComponent).Actived;
            }
            set
            {
                if (value)
                    (this as IGSPComponent).Active();
                else
                    (this as IGSPComponent).Deactive();
            }
        }

        string IGSPComponent.Name
        {
            get { return Name; }
        }

        #endregion
    }
}
