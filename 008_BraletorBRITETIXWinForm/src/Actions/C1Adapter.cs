/*
 * Adapts a C1Command to the action framework. Its Click and CheckedChanged events are re-raised
 * through the base adapter with the command as sender, and action properties whose meaning differs
 * on C1Command are mapped by hand. CheckState is read and written through the boolean Checked,
 * CheckOnClick maps to CheckAutoToggle, and the shortcut display text is parsed into a Shortcut
 * value.
 */
using System;
using C1.Win.C1Command;
using System.Windows.Forms;
namespace Braletor.BRITETIX.WinForm.Actions
{
    [SupportControl(typeof(C1CommandMenu))]
    [SupportControl(typeof(C1ContextMenu))]
    [SupportControl(typeof(C1Command))]
    [SupportControl(typeof(C1CommandControl))]
    [SupportControl(typeof(C1CommandMdiList))]
    public class C1Adapter:ActionAdapter
    {
        public C1Adapter(C1Command  c1Cmd)
            : base(c1Cmd)
        {
            c1Cmd.Click += new ClickEventHandler(OnC1CommandClick);
            c1Cmd.CheckedChanged += new CheckedChangedEventHandler(OnC1CheckedChanged);
        }

        private void OnC1CommandClick(object sender, ClickEventArgs e)
        {
            OnClick(e); 
        }
        private void OnC1CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            OnCheckedChanged(e);
        }

        public override string GetPropertyName(ActionProperties proName)
        {
            // C1Command exposes Checked, so reflection-based lookups use that name for CheckState.
            if (proName == ActionProperties.CheckState)
            {
                return "Checked";
            }
            return base.GetPropertyName(proName);
        }
        public override object GetPropertyValue(ActionProperties proName)
        {
            if (proName == ActionProperties.CheckState)
            {
                // Only Checked or Unchecked can come back; Indeterminate has no counterpart here.
                return ((Target as C1Command).Checked? CheckState.Checked : CheckState.Unchecked);
            }
            return base.GetPropertyValue(proName);
        }
        public override bool  SpecialUpdateProperty(ActionProperties propertyName, object value)
        {
            // Any state other than Checked, including Indeterminate, clears the check.
            if (propertyName==ActionProperties.CheckState)
            {
                (Target as C1Command).Checked = (CheckState)value == CheckState.Checked;
                return true ;
            }
            if (propertyName==ActionProperties.CheckOnClick)
            {
                (Target as C1Command).CheckAutoToggle = (bool)value;
                return true;
            }
            // Plus signs are removed before a case-insensitive parse, so "Ctrl+S" becomes "CtrlS"
            // and then Shortcut.CtrlS. Text that names no Shortcut member makes Enum.Parse throw
            // ArgumentException.
            if (propertyName==ActionProperties.ShortcutKeyDisplayString)
            {
                (Target as C1Command).Shortcut = (Shortcut)Enum.Parse(typeof(Shortcut), ((string)value).Replace("+", ""), true);
                return true;
            }
            return base.SpecialUpdateProperty(propertyName, value);
        }
    }
}
