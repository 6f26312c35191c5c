/*
 * Binds a check box to a single bit of an integer field. SetDisplayText reads the field and sets
 * CheckState from the bit chosen by BitNo. While it does so it raises _setDisplayTextState, so the
 * CheckState change it causes is not written back to the field. A user change reaches
 * OnCheckStateChanged, which flips that bit in the field, asks the handler to refresh, and logs
 * the command when AutoFetchCommand is on.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP中的CheckBox控件
    /// </summary>
    [ToolboxBitmap(typeof(CheckBox))]
    public class GSPDBBitCheckBox : GSPDBCustomCheckBox
    {
        public GSPDBBitCheckBox()
            : this(null)
        {
        }

        /// <summary>
        /// 1-based bit position: 1 selects the lowest bit (mask 1), and 32 selects the sign bit
        /// (mask 1 &lt;&lt; 31).
        /// </summary>
        private int _bitNo = 1;

        public GSPDBBitCheckBox(IGSPComponent owner)
            : base(owner)
        {
            _bitNo = 1;
        }

        /// <summary>
        /// 获取或设置位移数值
        /// </summary>
        [Category("BRITETIX"), Browsable(true), Description("获取或设置位移数值")
        , DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)
        , DefaultValue(1)]
        public int BitNo
        {
            get { return _bitNo; }
            set
            {
                // At design time any value is stored as is. At run time only 1 to 32 is accepted,
                // and anything else throws an exception that names the control.
                if (_bitNo == value)
                    return;

                if (DesignMode)
                {
                    _bitNo = value;
                    return;
                }
                else if ((value < 1) || (value > 32))
                {
                    throw new BRITETIXComponentException(this as IGSPComponent, string.Format("[{0}.BitNo]只能输入[1 - 32]之间的数字", Name), -1);
                }

                _bitNo = value;
            }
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

                // A null field shows as Indeterminate. Otherwise the box follows only the selected
                // bit: with BitNo 3, a value of 5 (binary 101) shows Checked and a value of 2
                // (binary 010) shows Unchecked.
                if (field.IsNull)
                    this.CheckState = CheckState.Indeterminate;
                else if (GetBitValue(field))
                    this.CheckState = CheckState.Checked;
                else
                    this.CheckState = CheckState.Unchecked;
            }
            finally
            {
                // Reset in finally so that an exception from the field cannot leave the flag set.
                // A stuck flag would stop every later user change from reaching the field.
                _setDisplayTextState = false;
            }
        }

        private bool GetBitValue(Braletor.BRITETIX.Core.IGSPField field)
        {
            // The mask is 1 << (BitNo - 1). For BitNo 3 the mask is 4, and 5 & 4 = 4, which is
            // non-zero, so the result is true.
            return ((field.AsInteger & (1 << (_bitNo - 1))) != 0);
        }

        private void SetBitValue(Braletor.BRITETIX.Core.IGSPField field)
        {
            field.AsInteger = field.AsInteger | (1 << (_bitNo - 1));
        }

        private void ClearBitValue(Braletor.BRITETIX.Core.IGSPField field)
        {
            // Clears only the selected bit: with BitNo 3, a value of 5 becomes 5 & ~4 = 1, and the
            // other bits keep their values.
            field.AsInteger = field.AsInteger & ~(1 << (_bitNo - 1));
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);

            // The flag is set while SetDisplayText is pushing the field value into the box;
            // returning here keeps that programmatic change from being written back to the field.
            if (_setDisplayTextState)
                return;

            Braletor.BRITETIX.Core.IGSPField field = _controlHandler.Field;
            if (field == null)
                return;

            string oldValue = field.AsString;

            if (this.CheckState == CheckState.Indeterminate)
            {
                this.SetBitValue(field);
            }
            else
            {
                // The new bit is the inverse of what the field currently holds, not a value
                // derived from the new CheckState. A change to Indeterminate always sets the bit.
                if (GetBitValue(field))
                {
                    this.ClearBitValue(field);
                }
                else
                {
                    this.SetBitValue(field);
                }
            }
            _controlHandler.RefreshDisplayText();

            // Logging here goes straight to the handler, and only when AutoFetchCommand is on;
            // OnLogCommandEx is not raised from this control.
            if (_autoFetchCommand)
            {
                _controlHandler.LogCommand();
            }
        }
    }
}
