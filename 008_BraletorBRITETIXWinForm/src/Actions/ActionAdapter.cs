/*
 * Wraps one target component so actions can treat it uniformly. Derived adapters forward the
 * target's native events through OnClick and OnCheckedChanged, which raise Click and
 * CheckedChanged with the target as sender. Property values are read by reflection under the name
 * GetPropertyName returns, and a SpecialUpdateProperty result of false means the adapter left that
 * update to the caller.
 */
using System;
using C1.Win.C1Command;
using System.Windows.Forms;
using System.ComponentModel;
namespace Braletor.BRITETIX.WinForm.Actions
{
    public abstract class ActionAdapter : IActionAdapter
    {
        #region IActionAdapter Members
        public Component Target { get; set; }

        public ActionAdapter(Component extendee)
        {
            this.Target = extendee;
        }

        public virtual string GetPropertyName(ActionProperties proName)
        {
            return proName.ToString();
        }
        public event EventHandler Click;
        public event EventHandler CheckedChanged;

        protected void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this.Target, e);
            }
        }

        protected void OnCheckedChanged(EventArgs e)
        {
            if (CheckedChanged != null)
            {
                CheckedChanged(this.Target, e);
            }
        }

        #endregion






        public virtual bool SpecialUpdateProperty(ActionProperties propertyName, object value)
        {
            return false;
        }

        public virtual object GetPropertyValue(ActionProperties proName)
        {
            // GetProperty returns null when the target has no public property of that name, and
            // this line then throws NullReferenceException, so such targets need an override of
            // GetPropertyName or GetPropertyValue.
            return this.Target.GetType().GetProperty(GetPropertyName(proName)).GetValue(Target, null);
        }
    }
}
