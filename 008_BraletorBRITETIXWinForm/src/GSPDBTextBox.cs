/*
 * Binds a text box to one field of a GSPDBDataSource. Values come in through
 * IGSPControl.SetDisplayText, which sets Text with _inRefresh raised and records it in _oldText.
 * Edits go out through DoSetText, which runs after WM_SETTEXT or EM_REPLACESEL, on the Enter key,
 * on leave and on lost focus, and writes only when Text differs from _oldText. When a write
 * throws, the last loaded text is restored, focus returned and the exception rethrown. Binding
 * settings live in a BRITETIXControlHandler created in the constructor, and the IGSPComponent
 * members place the control in an owner/children tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braletor.BRITETIX.Core;
using System.Windows.Forms;
using Braletor.Common;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 与DataSource绑定的TextBox
    /// </summary>
    [ToolboxBitmap(typeof(TextBox))]
    public class GSPDBTextBox : TextBox, IGSPControl
    {
        /// <summary>
        /// Win32 messages after which the box's text has changed; WndProc commits after either one.
        /// </summary>
        private const int WM_SETTEXT = 0x000C;
        private const int EM_REPLACESEL = 0x00C2;
        /// <summary>
        /// EM_SETSEL, posted after Enter to change the selection.
        /// </summary>
        private const uint EM_SETSEL = 0x00B1;

        /// <summary>
        /// Holds data source, field and expressions; every binding property forwards to it.
        /// </summary>
        private BRITETIXControlHandler _controlHandler;
        #region 绑定属性
        
        /// <summary>
        /// Hidden from the Properties window and kept out of designer serialization; the binding
        /// supplies the text.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        [Browsable(true)]
        [Description("获取或设置数据源")]
        [Category("BRITETIX")]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource; }
            set { _controlHandler.DataSource = value; }
        }

        /// <summary>
        /// 获取或设置数据来源字段
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置数据来源字段")]
        [TypeConverter("Braletor.BRITETIX.Design.BRITETIXFieldNameTypeConverter,Braletor.BRITETIX.Design")]
        [Browsable(true)]
        public string FieldName
        {
            get { return _controlHandler.FieldName; }
            set { _controlHandler.FieldName = value; }
        }

        /// <summary>
        /// 获取或设置显示表达式
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置显示表达式")]
        [Browsable(true)]
        public string DisplayExpr
        {
            get { return _controlHandler.DisplayExpr; }
            set { _controlHandler.DisplayExpr = value; }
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
        /// 获取或设置只读状态表达式
        /// </summary>
        [Category("BRITETIX")]
        [Description("获取或设置只读状态表达式")]
        [Browsable(true)]
        public string ReadOnlyExpr
        {
            get { return _controlHandler.ReadOnlyExpr; }
            set { _controlHandler.ReadOnlyExpr = value; }
        }

        /// <summary>
        /// When true, each successful write is followed by a LogCommand call on the data source's
        /// ModelProvider.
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
        /// Text last loaded by SetDisplayText, the baseline DoSetText compares against.
        /// </summary>
        private string _oldText = string.Empty;
        /// <summary>
        /// True while the control sets its own Text. WndProc then skips DoSetText, so a load or a
        /// restore is not committed as an edit.
        /// </summary>
        private bool _inRefresh;
        /// <summary>
        /// 构造函数<see cref="GSPDBTextBox"/>
        /// </summary>
        public GSPDBTextBox()
        {           
            _autoFetchCommand = true;
            _controlHandler = new BRITETIXControlHandler(this);
            
        }

        protected override void WndProc(ref Message m)
        {
            // Runs the base handler first so Text already holds the new value when DoSetText reads
            // it.
            base.WndProc(ref m);
            if (_inRefresh)
            {
                return;
            }
            switch (m.Msg)
            {
                case WM_SETTEXT:
                case EM_REPLACESEL:
                    DoSetText();
                    break;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Refreshes on entry. While the box reports Focused, SetDisplayText shows the raw
            // field value rather than the text it is given.
            _controlHandler.RefreshDisplayText();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            // Leave, lost focus and Enter all commit. A repeated call writes again only if Text
            // still differs from _oldText.
            DoSetText();
            base.OnLeave(e);
        }

        private void DoSetText()
        {
            // Example: _oldText is "12" and the user types "123", then leaves. The strings differ,
            // so "123" is written through AsString, or through Expression for a calculated field.
            // The comparison is case-sensitive.
            if (string.Compare(_oldText, this.Text) != 0 && _controlHandler.Field != null)
            {
                try
                {
                    if (_controlHandler.Field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        _controlHandler.Field.Expression = this.Text;
                    }
                    else
                    {
                        _controlHandler.Field.AsString = this.Text;
                    }
                    _controlHandler.RefreshDisplayText();
                    // Logging is skipped when the data source has no ModelProvider.
                    if (AutoFetchCommand && _controlHandler.DataSource.ModelProvider != null)
                        _controlHandler.DataSource.ModelProvider.LogCommand();
                }
                catch
                {
                    // Say the field rejects "12x": the text goes back to "12" with _inRefresh set,
                    // so WndProc does not commit the restore. The box then takes focus again and
                    // the exception propagates to the caller.
                    _inRefresh = true;
                    try
                    {
                        this.Text = _oldText;
                        this.Focus();
                    }
                    finally
                    {
                        _inRefresh = false;
                    }
                    throw;
                }
            }
            else
            {
                // Reached when Text matches _oldText or no field is bound; the handler is checked
                // for null only on this path.
                if (_controlHandler != null)
                    _controlHandler.RefreshDisplayText();
            }            
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits at once instead of waiting for focus to leave.
            if (e.KeyCode == Keys.Return)
            {           
                try
                {
                    DoSetText();
                }
                finally
                {
                    // Queued with start 0 and end -1, which in Win32 selects all text. It is sent
                    // from finally so it happens even when the commit throws, and because it is
                    // posted it is handled after the current key processing.
                    Win32.PostMessage(this.Handle, EM_SETSEL, 0, -1);                    
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Same commit as on leave, for focus lost without a Leave event.
            DoSetText();            
            base.OnLostFocus(e);            
        }
        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        void IGSPControl.SetReadOnlyState(bool value)
        {
            // Writes the base ReadOnly property, so an expression-driven state replaces whatever
            // was set before.
            this.ReadOnly = value;            
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        void IGSPControl.SetDisplayText(string value)
        {
            // Raised before Text is set so the resulting WM_SETTEXT does not reach DoSetText; the
            // finally block clears it.
            _inRefresh = true;
            try {
                // While focused and bound, the raw field value is loaded: Expression for
                // calculated fields, AsString otherwise. When not focused, or with no field, the
                // value passed in is shown.
                if (this.Focused && _controlHandler.Field != null)
                {
                    if (_controlHandler.Field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        Text = _controlHandler.Field.Expression;
                    }
                    else
                    {
                        Text = _controlHandler.Field.AsString;
                    }
                }
                else
                    Text = value;
                // Recorded after loading, so the next DoSetText writes only text the user actually
                // changed.
                _oldText = Text;
            }
            finally {
                _inRefresh = false;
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
        /// Explicitly assigned owner. When it is null, the getter finds one through the parent
        /// chain without storing it.
        /// </summary>
        IGSPComponent _owner;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            get
            {
                IGSPComponent o = _owner;
                // Walks up from the immediate parent to the first ancestor implementing
                // IGSPComponent; o stays null if none exists.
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
                // The control is never its own reported owner.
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
                // Assigning the stored owner again returns early and leaves Childs untouched.
                if (value == _owner)
                {
                    return;
                }
                if (_owner != null)
                {
                    // Leaves the old owner's Childs before joining the new one's; assigning null
                    // only detaches.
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
                // Created on first access and reused afterwards.
                if (_childs == null)
                {
                    _childs = new BRITETIXComponentCollection(this);
                }
                return _childs;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived
        {
            // Constant true, so ActiveState also always reads true.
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
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.ActiveState
        {
            get
            {
                return ((IGSPComponent)this).Actived;
            }
            set
            {
                // Routes to Active or Deactive, both empty in this class.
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
