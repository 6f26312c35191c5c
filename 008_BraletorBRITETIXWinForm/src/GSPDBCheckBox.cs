/*
 * Binds a check box to a boolean field. SetDisplayText maps null to Indeterminate and otherwise to
 * Checked or Unchecked, guarded by _setDisplayTextState so the resulting CheckState change is not
 * written back. A user change in OnCheckStateChanged updates the field and logs it through
 * DoLogCommand.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP中的CheckBox控件
    /// </summary>
    [ToolboxBitmap(typeof(CheckBox))]
    public class GSPDBCheckBox : GSPDBCustomCheckBox
    {
        public GSPDBCheckBox()
            : base()
        {
        }

        public GSPDBCheckBox(IGSPComponent owner)
            : base(owner)
        {
        }

        public override void SetDisplayText(string value)
        {
            System.Diagnostics.Debug.WriteLine(Name + ".SetDisplayText(" + value + ") " + _controlHandler.FieldName + ";");
            base.SetDisplayText(value);

            if (this.Disposing)
                return;

            Braletor.BRITETIX.Core.IGSPField field = _controlHandler.Field;
            if (field == null)
                return;

            try
            {
                _setDisplayTextState = true;

                if (field.IsNull)
                    this.CheckState = CheckState.Indeterminate;
                else if (field.AsBoolean)
                    this.CheckState = CheckState.Checked;
                else
                    this.CheckState = CheckState.Unchecked;
            }
            finally
            {
                _setDisplayTextState = false;
            }
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);

            if (_setDisplayTextState)
                return;

            Braletor.BRITETIX.Core.IGSPField field = _controlHandler.Field;
            if (field == null)
                return;

            // Captured before the field changes so that DoLogCommand can pass both the old and the
            // new text to OnLogCommandEx subscribers.
            string oldValue = field.AsString;

            if (this.CheckState == CheckState.Indeterminate)
            {
                field.AsBoolean = true;
            }
            else
            {
                // Toggles the stored value rather than reading the new CheckState; a change to
                // Indeterminate makes the field true.
                field.AsBoolean = !field.AsBoolean;
            }
            _controlHandler.RefreshDisplayText();

            this.DoLogCommand(field, oldValue, field.AsString);
        }
    }
}
