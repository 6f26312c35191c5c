/*
 * Shows a modal message dialog through static helpers: confirm (Yes/No or Yes/No/Cancel), error,
 * prompt and warning. Each helper sets the icon, title and message, then decides which of its
 * three bottom buttons show and what DialogResult each returns. The dialog is owned by the window
 * GetFrontEndWindow picks. Setting the message text fires label1_TextChanged, which grows the form
 * to fit before it is shown. For an error with an exception, holding Ctrl while a button has focus
 * reveals a hidden button that swaps the message for the full exception chain.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 消息弹出框
    /// </summary>
    public partial class MsgBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnNegative;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnNeutral;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnPositive;
        /// <summary>
        /// Set only by ErrorDlg; while null, MsgBox_KeyDown keeps the report button hidden, so
        /// prompt, warning and confirm dialogs never offer it.
        /// </summary>
        private Exception ex;
        public MsgBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取最前端对象 忽略IFontIgnoreWindow
        /// </summary>
        /// <returns></returns>
        public static IWin32Window GetFrontEndWindow()
        {
            IWin32Window win = null;
            // Scans OpenForms from the last entry back to the first and takes the first one that
            // is not an IFontIgnoreWindow; if every form is skipped, it falls back to ActiveForm,
            // which can still be null.
            for (int i = Application.OpenForms.Count; i > 0; i--)
            {
                // IFontIgnoreWindow时跳过
                if (!(Application.OpenForms[i - 1] is MsgBox.IFontIgnoreWindow))
                {
                    win = Application.OpenForms[i - 1];
                    break;
                }
            }
            if (win == null)
            {
                win = Form.ActiveForm;
            }

            return win;
        }

        public static System.Windows.Forms.DialogResult ConfirmDlgYesNo(string msg)
        {
            using (MsgBox dlg = new MsgBox())
            {
                dlg.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.info;
                // Assigning the text here raises label1_TextChanged, so the form is already
                // resized when ShowDialog runs.
                dlg.label1.Text = msg;
                dlg.Text = "确认";

                // btnPositive is hidden here, so btnNegative carries Yes (Enter) in the middle
                // slot and btnNeutral carries No (Esc) at the far right.
                dlg.btnNegative.Visible = true;
                dlg.btnPositive.Visible = false;
                dlg.btnNeutral.Visible = true;
                dlg.btnNegative.Text = "是(&Y)";
                dlg.btnNeutral.Text = "否(&N)";
                dlg.AcceptButton = dlg.btnNegative;
                dlg.CancelButton = dlg.btnNeutral;
                dlg.btnNegative.DialogResult = DialogResult.Yes;
                dlg.btnNeutral.DialogResult = DialogResult.No;

                IWin32Window win = GetFrontEndWindow();
                return dlg.ShowDialog(win);
            }
        }

        public static System.Windows.Forms.DialogResult ConfirmDlgYesNoCancel(string msg)
        {
            using (MsgBox dlg = new MsgBox())
            {
                dlg.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.info;
                dlg.label1.Text = msg;
                dlg.Text = "确认";

                dlg.btnNegative.Visible = true;
                dlg.btnPositive.Visible = true;
                dlg.btnNeutral.Visible = true;
                dlg.btnPositive.Text = "是(&Y)";
                dlg.btnNegative.Text = "否(&N)";
                dlg.btnNeutral.Text = "取消(&C)";
                // The three slots map left to right as Yes, No, Cancel; Enter returns Yes and Esc
                // returns Cancel.
                dlg.AcceptButton = dlg.btnPositive;
                dlg.CancelButton = dlg.btnNeutral;
                dlg.btnPositive.DialogResult = DialogResult.Yes;
                dlg.btnNegative.DialogResult = DialogResult.No;
                dlg.btnNeutral.DialogResult = DialogResult.Cancel;

                IWin32Window win = GetFrontEndWindow();
                return dlg.ShowDialog(win);
            }
        }

        public static void ErrorDlg(Exception ex)
        {
            // The exception's message becomes the visible text, and the exception itself is kept
            // for the technical report.
            ErrorDlg(ex.Message, ex);
        }

        public static void ErrorDlg(string msg, Exception detailInfo = null)
        {
            using (MsgBox dlg = new MsgBox())
            {
                dlg.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.error;
                dlg.label1.Text = msg;
                dlg.Text = "错误";

                dlg.btnNegative.Visible = false;
                dlg.btnPositive.Visible = false;
                dlg.btnNeutral.Visible = true;
                dlg.btnNeutral.Text = "确定";
                // With no CancelButton set, Esc does not close this dialog; only the OK button
                // does.
                dlg.AcceptButton = dlg.btnNeutral;
                dlg.btnNeutral.DialogResult = DialogResult.OK;


                IWin32Window win = GetFrontEndWindow();
                // Must be assigned before ShowDialog, because the Ctrl key handler reads it while
                // the dialog is open.
                dlg.ex = detailInfo;
                dlg.ShowDialog(win);
            }
        }

        public static void PromptDlg(string msg)
        {
            using (MsgBox dlg = new MsgBox())
            {
                dlg.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.info;
                dlg.label1.Text = msg;
                dlg.Text = "提示";

                dlg.btnNegative.Visible = false;
                dlg.btnPositive.Visible = false;
                dlg.btnNeutral.Visible = true;
                dlg.btnNeutral.Text = "确定";
                dlg.AcceptButton = dlg.btnNeutral;
                dlg.btnNeutral.DialogResult = DialogResult.OK;

                IWin32Window win = GetFrontEndWindow();
                dlg.ShowDialog(win);
            }
        }

        public static void WarningDlg(string msg)
        {
            using (MsgBox dlg = new MsgBox())
            {
                dlg.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.warning;
                dlg.label1.Text = msg;
                dlg.Text = "警告";

                dlg.btnNegative.Visible = false;
                dlg.btnPositive.Visible = false;
                dlg.btnNeutral.Visible = true;
                dlg.btnNeutral.Text = "确定";
                dlg.AcceptButton = dlg.btnNeutral;
                dlg.btnNeutral.DialogResult = DialogResult.OK;

                IWin32Window win = GetFrontEndWindow();
                dlg.ShowDialog(win);
            }
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.btnNeutral = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.btnPositive = new System.Windows.Forms.Button();
            this.btnNegative = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.btnNeutral);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.btnPositive);
            this.panel1.Controls.Add(this.btnNegative);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 69);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(399, 46);
            this.panel1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(93, 26);
            this.button1.TabIndex = 4;
            this.button1.Text = "技术报告";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            this.button1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            // 
            // btnNeutral
            // 
            this.btnNeutral.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnNeutral.Location = new System.Drawing.Point(307, 8);
            this.btnNeutral.Name = "btnNeutral";
            this.btnNeutral.Size = new System.Drawing.Size(80, 26);
            this.btnNeutral.TabIndex = 3;
            this.btnNeutral.Text = "Neutral";
            this.btnNeutral.UseVisualStyleBackColor = true;
            this.btnNeutral.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            this.btnNeutral.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(399, 2);
            this.label2.TabIndex = 1;
            // 
            // btnPositive
            // 
            this.btnPositive.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnPositive.Location = new System.Drawing.Point(135, 8);
            this.btnPositive.Name = "btnPositive";
            this.btnPositive.Size = new System.Drawing.Size(80, 26);
            this.btnPositive.TabIndex = 1;
            this.btnPositive.Text = "Positive";
            this.btnPositive.UseVisualStyleBackColor = true;
            this.btnPositive.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            this.btnPositive.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            // 
            // btnNegative
            // 
            this.btnNegative.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnNegative.Location = new System.Drawing.Point(221, 8);
            this.btnNegative.Name = "btnNegative";
            this.btnNegative.Size = new System.Drawing.Size(80, 26);
            this.btnNegative.TabIndex = 2;
            this.btnNegative.Text = "Negative";
            this.btnNegative.UseVisualStyleBackColor = true;
            this.btnNegative.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            this.btnNegative.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MsgBox_KeyDown);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                        | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.label1.Location = new System.Drawing.Point(50, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(3);
            this.label1.Size = new System.Drawing.Size(337, 51);
            this.label1.TabIndex = 3;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.TextChanged += new System.EventHandler(this.label1_TextChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = Braletor.BRITETIX.WinForm.Properties.Resources.info;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // MsgBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(399, 115);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MsgBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "提示";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Grows the form to fit the current label text, but never shrinks it. A trailing newline
        /// is added before measuring, which reserves one extra line of height. Each needed size is
        /// capped at 90% of the primary screen's working area. Only a positive shortfall is added,
        /// plus one glyph of padding. Example: in a 1920-wide area the cap is 1728; for a 337-wide
        /// label whose text measures 500, the form widens by 163 plus one glyph width. label1 is
        /// anchored on all sides, so it grows with the form.
        /// </summary>
        private void label1_TextChanged(object sender, EventArgs e)
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                SizeF size = graphics.MeasureString(label1.Text + "\r\n", label1.Font);
                SizeF sizeWord = graphics.MeasureString("字", label1.Font);
                int needWidth = (int)size.Width;
                int needHeight = (int)size.Height;
                if (needWidth > Screen.PrimaryScreen.WorkingArea.Width * 0.9)
                {
                    needWidth = (int)(Screen.PrimaryScreen.WorkingArea.Width * 0.9);
                }

                if (needHeight > Screen.PrimaryScreen.WorkingArea.Height * 0.9)
                {
                    needHeight = (int)(Screen.PrimaryScreen.WorkingArea.Height * 0.9);
                }
                int changeX = needWidth - label1.Width;
                int changeY = needHeight - label1.Height;
                if (changeX > 0)
                {
                    Width += changeX + (int)sizeWord.Width;
                }
                if (changeY > 0)
                {
                    Height += changeY + (int)sizeWord.Height;
                }

                // Runs on every text change and fixes the border, so the user cannot resize the
                // dialog.
                FormBorderStyle = FormBorderStyle.FixedDialog;
            }
        }

        /// <summary>
        /// Lists the outer exception's message and stack trace, then those of each inner exception
        /// after a dashed separator.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ex.Message);
            sb.AppendLine(ex.StackTrace);
            for (Exception ex2 = ex.InnerException; ex2 != null; ex2 = ex2.InnerException)
            {
                sb.AppendLine("----------------------");
                sb.AppendLine(ex2.Message);
                sb.AppendLine(ex2.StackTrace);
            }
            // This assignment triggers label1_TextChanged, which may make the form much larger.
            label1.Text = sb.ToString();

            // Re-centres the enlarged form on the primary working area.
            Left = (Screen.PrimaryScreen.WorkingArea.Width - Width) / 2;
            Top  = (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2;
        }

        private void MsgBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Wired to both KeyDown and KeyUp on every button, so each key press or release
            // re-checks the state. The report button stays visible only while Ctrl is reported as
            // held and an exception was supplied.
            this.button1.Visible = e.Control && ex != null;
        }
    }
}
