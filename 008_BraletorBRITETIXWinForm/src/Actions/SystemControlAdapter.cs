/*
 * Connects standard WinForms items to the ActionAdapter base so their clicks and check-state
 * changes drive the bound action. The constructor uses reflection to attach handlers to whichever
 * of the Click and CheckStateChanged events the item's type exposes, and each handler forwards to
 * the base OnClick or OnCheckedChanged.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 将系统控件与高级操作绑定。
    /// </summary>
    /// <remarks>
    /// 绑定系统标准按钮与ActionsAgent组件，
    /// 从而使用ActionsAgent的高层功能。
    /// 所有可绑定的控件在【高级操作属性】选项窗口的“应用到”下拉列表中可以看到。
    /// </remarks>
    [SupportControl(typeof(ToolStripDropDownItem))]
    [SupportControl(typeof(ToolBarButton))]
    [SupportControl(typeof(Menu))]
    [SupportControl(typeof(ToolStripItem))]
    [SupportControl(typeof(RadioButton))]
    [SupportControl(typeof(Label))]
    [SupportControl(typeof(TextBox))]
    [SupportControl(typeof(Panel))]
    [SupportControl(typeof(PictureBox))]
    [SupportControl(typeof(ToolStripLabel))]
    [SupportControl(typeof(ToolStripSeparator))]
    [SupportControl(typeof(ToolStripButton))]
    [SupportControl(typeof(Button))]
    public class SystemControlAdapter : ActionAdapter
    {
        private ToolBarButton _toolBarButton;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="extendee">被扩展的对象。</param>
        public SystemControlAdapter(System.ComponentModel.Component extendee)
            : base(extendee)
        {
            // Events are looked up by name, so any component type with a matching public event is
            // wired, and types without one are skipped.
            EventInfo ei = extendee.GetType().GetEvent("Click");
            if (ei != null)
                ei.AddEventHandler(extendee, new EventHandler(OnClick));
            ei = extendee.GetType().GetEvent("CheckStateChanged");
            if (ei != null)
                ei.AddEventHandler(extendee, new EventHandler(OnCheckedChanged));
            // A ToolBarButton is clicked through its parent toolbar's ButtonClick, so the button
            // must already be on a toolbar when the adapter is built.
            ToolBarButton btn = extendee as ToolBarButton;
            if (btn != null)
            {
                _toolBarButton = btn;
                btn.Parent.ButtonClick += new ToolBarButtonClickEventHandler(OnToolBarButtonClick);
            }
        }
        private void OnClick(object sender, EventArgs e)
        {
            base.OnClick(e);
        }
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            base.OnCheckedChanged(e);
        }

        private void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The toolbar raises ButtonClick for all its buttons, so only clicks on this adapter's
            // own button are forwarded.
            if (e.Button == _toolBarButton)
                base.OnClick(e);
        }
    }
}
