/*
 * Binds a rich text box to one field of a GSPDBDataSource, storing and comparing its content as
 * RTF markup. Field values arrive through IGSPControl.SetDisplayText, which loads them with
 * _inRefresh set and records the loaded RTF in _oldText. Edits leave through DoSetText, which runs
 * after WM_SETTEXT or EM_REPLACESEL messages and on leave or lost focus, and writes only when the
 * RTF differs from _oldText. A failed write restores the old content, refocuses the box and
 * rethrows. Binding settings live in a BRITETIXControlHandler made in the constructor, and the
 * IGSPComponent members place the control in an owner/children tree.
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
    /// 与DataSource绑定的RichTextBox
    /// </summary>
    [ToolboxBitmap(typeof(RichTextBox))]
    public class GSPDBRichTextBox : RichTextBox, IGSPControl
    {
        /// <summary>
        /// Win32 messages after which the window's text has been replaced; WndProc commits after
        /// either one.
        /// </summary>
        private const int WM_SETTEXT = 0x000C;
        private const int EM_REPLACESEL = 0x00C2;

        /// <summary>
        /// Holds data source, field and expressions; all binding properties forward to it.
        /// </summary>
        private BRITETIXControlHandler _controlHandler;
        #region 绑定属性
        
        /// <summary>
        /// Hidden from the Properties window and not serialized by the designer; the content is
        /// supplied by the binding instead.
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
        [Category("BRITETIX")]
        [Description("获取或设置数据源")]
        public GSPDBDataSource DataSource
        {
            get { return _controlHandler.DataSource ; }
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
        /// <summary>
        /// Hidden wrapper over ReadOnly; SetReadOnlyState sets the same property.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Readonly {
            get { return this.ReadOnly; }
            set { this.ReadOnly = value; }
        }
        #endregion

        /// <summary>
        /// RTF last loaded by SetDisplayText. DoSetText writes to the field only when the current
        /// RTF differs from it.
        /// </summary>
        private string _oldText = string.Empty;
        /// <summary>
        /// True while the control sets its own content. WndProc then skips DoSetText, so loading or
        /// restoring a value is not written back as an edit.
        /// </summary>
        private bool _inRefresh;
        /// <summary>
        /// 构造函数<see cref="GSPDBRichTextBox"/>
        /// </summary>
        public GSPDBRichTextBox()
        {           
            _autoFetchCommand = true;
            _controlHandler = new BRITETIXControlHandler(this);
        }

        protected override void WndProc(ref Message m)
        {
            // The base call runs first so the new content is already in place when DoSetText reads
            // Rtf.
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
            // Refreshes on entry. While the box reports Focused, SetDisplayText loads the raw
            // field value instead of the text it is given.
            _controlHandler.RefreshDisplayText();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            // Both leave and lost focus commit. The second call writes again only if the RTF still
            // differs from _oldText.
            DoSetText();
            base.OnLeave(e);
        }

        private void DoSetText()
        {
            // Compares RTF, so a formatting change alone counts as an edit. string.Compare here is
            // case-sensitive, so "Abc" against "abc" also leads to a write.
            if (string.Compare(_oldText, this.Rtf) != 0 && _controlHandler.Field != null)
            {
                try
                {
                    // Calculated fields store the RTF as their Expression; other kinds store it
                    // through AsString.
                    if (_controlHandler.Field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        _controlHandler.Field.Expression = this.Rtf;
                    }
                    else
                    {
                        _controlHandler.Field.AsString = this.Rtf;
                    }
                    _controlHandler.RefreshDisplayText();
                    // Logging is skipped when the data source has no ModelProvider.
                    if (AutoFetchCommand && _controlHandler.DataSource.ModelProvider != null)
                        _controlHandler.DataSource.ModelProvider.LogCommand();
                }
                catch
                {
                    // _inRefresh keeps the restoring assignment from re-entering DoSetText through
                    // WndProc. The old RTF is put back and focus returned before the exception
                    // propagates.
                    _inRefresh = true;
                    try
                    {
                        this.Rtf = _oldText;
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
                // Reached when the content matches _oldText or no field is bound; the handler is
                // checked for null only on this path.
                if (_controlHandler != null)
                    _controlHandler.RefreshDisplayText();
            }            
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Same commit as on leave, for focus lost without a Leave event, such as switching to
            // another window.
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
            // Applied directly to the base ReadOnly property, the same one the Readonly wrapper
            // exposes.
            this.ReadOnly = value;            
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// Loads a value as RTF. If assigning Rtf throws, the same value is shown through Text as
        /// plain text instead.
        /// </summary>
        private void DoSetValue(string value)
        {
            try
            {
                this.Rtf = value;
            }
            catch
            {
                this.Text = value;
            }
        }
        void IGSPControl.SetDisplayText(string value)
        {
            // Set before loading so WndProc does not commit the load as an edit; the finally block
            // clears it.
            _inRefresh = true;
            try {
                // While focused and bound, the raw field value is shown: Expression for calculated
                // fields, AsString otherwise. In every other case the value passed in is shown.
                if (this.Focused && _controlHandler.Field != null)
                {
                    if (_controlHandler.Field.FieldKind == TGSPFieldKind.fkCalc)
                    {
                        DoSetValue(_controlHandler.Field.Expression);
                    }
                    else
                    {
                        DoSetValue(_controlHandler.Field.AsString);
                    }
                }
                else
                    DoSetValue(value);
                // The loaded content, read back as RTF even when it went in as plain text, becomes
                // the baseline for the next DoSetText comparison.
                _oldText = this.Rtf;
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
        /// Explicitly assigned owner. When it is null, the getter derives one from the parent chain
        /// without storing it.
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
                // IGSPComponent; if none is found, o stays null.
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
                // The control is never reported as its own owner.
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
                // Re-assigning the stored owner returns early, so Childs does not receive the
                // control twice.
                if (value == _owner)
                {
                    return;
                }
                if (_owner != null)
                {
                    // Leaves the old owner's Childs before joining the new one's; null only
                    // detaches.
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
                // Built lazily on first access and then reused.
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
            // Always true, so ActiveState also reads true.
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
                // Calls Active or Deactive, which are both empty here.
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
