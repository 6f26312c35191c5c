using System;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids {
    /// <summary>
    /// Represents the windows dropdown form for the grid combo editors and checked dropdown.
    /// </summary>
    public class GridDropDownForm : BRITETIXForm, MsgBox.IFontIgnoreWindow {
        private bool _canceled;
        private bool _closeDropDownCalled;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridDropDownForm"/> class.
        /// </summary>
        public GridDropDownForm() {
            InitializeComponent();
        }

        #region Component Designer generated code

        private Panel _containerPanel;

        /// <summary>
        /// This method corresponds to the call InitializeComponent method of the Windows Forms Designer.
        /// </summary>
        private void InitializeComponent() {
            _containerPanel = new Panel();
            SuspendLayout();
            // 
            // _containerPanel
            // 
            _containerPanel.BorderStyle = BorderStyle.FixedSingle;
            _containerPanel.Dock = DockStyle.Fill;
            _containerPanel.Location = new System.Drawing.Point(0, 0);
            _containerPanel.Name = "_containerPanel";
            _containerPanel.Size = new System.Drawing.Size(292, 252);
            _containerPanel.TabIndex = 0;
            // 
            // GridDropDownForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(292, 252);
            Controls.Add(_containerPanel);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            Name = "GridDropDownForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.Manual;
            Text = "GridDropDownForm";
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Sets the control this dialog should contain.
        /// </summary>
        /// <param name="value">
        /// The control.
        /// </param>
        public void SetControl(Control value) {
            value.Dock = DockStyle.Fill;

            // Only one hosted control is kept; any previous one is removed.
            _containerPanel.Controls.Clear();
            _containerPanel.Controls.Add(value);
        }

        /// <summary>
        /// Returns true if the dialog was canceled.
        /// </summary>
        public bool Canceled {
            get { return _canceled; }
        }

        /// <summary>
        /// Hides the dialog and stops any running WaitForClose calls.
        /// </summary>
        public void CloseDropDown() {
            _closeDropDownCalled = true;
            Hide();
        }

        /// <summary>
        /// Waits until either the dialog is closed or CloseDropDown is called.
        /// </summary>
        public void WaitForClose() {
            // Reset so a CloseDropDown or cancel from an earlier wait cannot affect this one.
            _closeDropDownCalled = false;
            _canceled = false;

            while (!_closeDropDownCalled) {
                Common.Win32.MSG msg = new Common.Win32.MSG();

                // The first peek only tests for a pending message; the second removes it (flag 1)
                // so it can be translated and dispatched, keeping the UI responsive while the
                // caller waits.
                if (Common.Win32.PeekMessage(ref msg, IntPtr.Zero, 0, 0, 0)) {
                    if (Common.Win32.PeekMessage(ref msg, IntPtr.Zero, 0, 0, 1)) {
                        Common.Win32.TranslateMessage(ref msg);
                        Common.Win32.DispatchMessage(ref msg);
                    }

                    // Drain every queued message before checking visibility, so a close triggered
                    // by a dispatched message is seen.
                    continue;
                }

                // Hiding or closing the form by other means also ends the wait, even when
                // CloseDropDown was never called.
                if (!Visible)
                    break;

                if (_closeDropDownCalled)
                    return;

                // Sleep only when the queue is empty, so the loop never spins while idle.
                if (!Common.Win32.PeekMessage(ref msg, IntPtr.Zero, 0, 0, 0))
                    Common.Win32.WaitMessage();
            }
        }

        #region Overrides of Window messages

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            // Escape with Shift, Ctrl or Alt held does not cancel.
            if (e.Modifiers == 0 && e.KeyCode == Keys.Escape) {
                _canceled = true;
                CloseDropDown();
            }
        }

        protected override void OnDeactivate(EventArgs e) {
            base.OnDeactivate(e);

            // Losing focus counts as cancelling, same as Escape.
            if (!_closeDropDownCalled) {
                _canceled = true;
                CloseDropDown();
            }
        }

        #endregion
    }
}
