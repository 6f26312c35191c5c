/*
 * A Label bound to a data source field through BRITETIXControlHandler, with its Enabled, Visible
 * and Text driven by expressions. The handler pushes display text in through SetDisplayText while
 * _inRefresh is set. A text change made any other way is caught in WndProc and written back to the
 * field, and a failed write restores the old text and rethrows. The IGSPComponent members find an
 * owner by walking up the parent controls and otherwise behave as an always-active component.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Braletor.BRITETIX.Core;
using System.Drawing.Design;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Uses the Label toolbox bitmap and routes its binding settings to one BRITETIXControlHandler.
    /// </summary>
    [ToolboxBitmap(typeof(Label))]
    public class GSPDBLabel : Label, IGSPControl, IGSPComponent
    {
        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// Set while the control changes Text itself, so WndProc does not treat that change as user
        /// input to write back.
        /// </summary>
        private bool _inRefresh;
        /// <summary>
        /// Explicit owner. When it is null, the Owner getter searches the parent controls instead.
        /// </summary>
        private IGSPComponent _owner;
        private BRITETIXComponentCollection _childs;

        /// <summary>
        /// AutoFetchCommand is set in code to match its DefaultValue(true), so an unedited label
        /// serializes nothing for it.
        /// </summary>
        public GSPDBLabel()
            : base()
        {
            this.AutoFetchCommand = true;
            this._controlHandler = new BRITETIXControlHandler(this);
        }

        [DefaultValue(true), Category("BRITETIX"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoFetchCommand 
        { 
            get;
            set; 
        }

        /// <summary>
        /// Hidden from the designer so bound text is not saved into the form.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

        [Browsable(true), Description("获取或设置要绑定的数据源"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("BRITETIX")]
        public GSPDBDataSource DataSource
        {
            get { return this._controlHandler.DataSource; }
            set { this._controlHandler.DataSource = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), TypeConverter("Braletor.BRITETIX.Design.BRITETIXFieldNameTypeConverter,Braletor.BRITETIX.Design"),
        Category("BRITETIX"), Browsable(true), Description("获取或设置要绑定的字段名称")]
        public string FieldName
        {
            get { return this._controlHandler.FieldName; }
            set { this._controlHandler.FieldName = value; }
        }

        [Category("BRITETIX"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Description("获取或设置要绑定到Enabled属性的表达式")]
        public string EnableExpr
        {
            get { return this._controlHandler.EnableExpr; }
            set { this._controlHandler.EnableExpr = value; }
        }

        
        /// <summary>
        /// The last text pushed by the handler or restored after a failure. DoSetText compares
        /// against it to decide whether the field needs writing.
        /// </summary>
        private string _oldText = string.Empty;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("BRITETIX"), Browsable(true), Description("获取或设置要绑定到Text属性的表达式")]
        public string DisplayExpr
        {
            get { return this._controlHandler.DisplayExpr; }
            set { this._controlHandler.DisplayExpr = value; }
        }

        [Category("BRITETIX"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Description("获取或设置要绑定到Visible属性的表达式")]
        public string VisibleExpr
        {
            get { return this._controlHandler.VisibleExpr; }
            set { this._controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// The base call runs first, so Text already holds the new value when DoSetText reads it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (this._inRefresh)
                return;
            switch (m.Msg)
            {
                case 0xC // WM_SETTEXT
                    :
                case 0xC2:
                    this.DoSetText();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The comparison is case-sensitive. Expression fields receive the text as their
        /// expression, and other fields receive it through AsString. When AutoFetchCommand is set
        /// and a model provider exists, the change is logged as a command.
        /// </summary>
        private void DoSetText()
        {
            if (string.Compare(this._oldText, this.Text) != 0 && this._controlHandler.Field != null)
            {
                try
                {
                    IGSPField field = this._controlHandler.Field;
                    if (field.FieldKind == TGSPFieldKind.fkExpr)
                        field.Expression = this.Text;
                    else
                        field.AsString = this.Text;

                    this._controlHandler.RefreshDisplayText();

                    if (this.AutoFetchCommand)
                    {
                        if (this._controlHandler.DataSource.ModelProvider != null)
                            this._controlHandler.DataSource.ModelProvider.LogCommand();
                    }
                }
                catch
                {
                    this._inRefresh = true;
                    try
                    {
                        this.Text = this._oldText;
                        this.Focus();
                    }
                    finally
                    {
                        this._inRefresh = false;
                    }
                    throw;
                }
            }
            else
            {
                // When the text is unchanged or no field is bound, the display is only refreshed.
                if (this._controlHandler != null)
                    this._controlHandler.RefreshDisplayText();
            }
        }

        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        /// <summary>
        /// A label cannot be edited, so the read-only state is ignored.
        /// </summary>
        void IGSPControl.SetReadOnlyState(bool value)
        {
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        /// <summary>
        /// While focused, the label shows the raw field value (the expression or AsString) instead
        /// of the handler's display value. _oldText is updated to whatever ends up shown.
        /// </summary>
        void IGSPControl.SetDisplayText(string value)
        {
            if (this.Disposing)
                return;
            try
            {
                this._inRefresh = true;
                IGSPField field = this._controlHandler.Field;
                if (this.Focused && field != null)
                {
                    if (field.FieldKind == TGSPFieldKind.fkExpr)
                        this.Text = field.Expression;
                    else
                        this.Text = field.AsString;
                }
                else
                {
                    this.Text = value;
                }
                this._oldText = this.Text;
            }
            finally
            {
                this._inRefresh = false;
            }
        }

        void IGSPControl.OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        void IGSPControl.OnAfterRecordChange(IGSPRecord record)
        {
        }

        #endregion

        #region IGSPComponent 成员

        /// <summary>
        /// Returns the explicit owner, or else the nearest ancestor control that implements
        /// IGSPComponent. It never returns the label itself. The setter moves the label between
        /// owners' Childs collections and compares only against the explicit owner.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            get
            {
                IGSPComponent result = this._owner;
                if (result == null && this.Parent != null)
                {
                    Control parent = this.Parent;
                    result = parent as IGSPComponent;
                    while ((result == null) && (parent != null))
                    {
                        parent = parent.Parent;
                        result = parent as IGSPComponent;
                    }
                }

                return result != (IGSPComponent)this ? result : null;
            }
            set
            {
                if (value == this._owner)
                    return;
                if (this._owner != null)
                    this._owner.Childs.Remove(this);
                if (value != null)
                    value.Childs.Add(this);
                this._owner = value;
            }
        }

        /// <summary>
        /// Created on first read and then kept.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                if (this._childs == null)
                    this._childs = new BRITETIXComponentCollection(this);
                return this._childs;
            }
        }

        /// <summary>
        /// Always reports active. Active, Deactive and Rebuild do nothing, so setting ActiveState
        /// has no effect.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived { get { return true; } }

        void IGSPComponent.Active()
        {
        }

        void IGSPComponent.Deactive()
        {
        }

        void IGSPComponent.Rebuild()
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.ActiveState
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

        /// <summary>
        /// Exposes the control's Name, which BRITETIXViewProviderItem-style naming can use.
        /// </summary>
        string IGSPComponent.Name
        {
            get { return this.Name; }
        }

        #endregion
    }
}
