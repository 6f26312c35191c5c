/*
 * Two modal dialogs for the grid, a memo text editor and an Excel import summary, are built in
 * code rather than by the designer. Both get their buttons from MemoEditor.NewButtonPanel, which
 * turns caption and DialogResult pairs into a button row docked at the bottom. Each static Execute
 * creates the form in a using block, shows it modally and reads the answer before the form is
 * disposed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// The memo cell editor: a multi-line text box in a dialog.
    /// </summary>
    public class MemoEditor : Form
    {
        private TextBox _Memo;

        public MemoEditor()
        {
            _Memo = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, AcceptsReturn = true };
            // The fill-docked box is added before the button panel, so the panel is docked first
            // and the box takes only the space that is left.
            Controls.Add(_Memo);
            Controls.Add(NewButtonPanel(this, "确定", DialogResult.OK, "取消", DialogResult.Cancel));
            ClientSize = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Edits the text; true when the user confirms an editable memo.</summary>
        public static bool Execute(string caption, ref string text, bool readOnly)
        {
            using (MemoEditor form = new MemoEditor())
            {
                form.Text = caption;
                form._Memo.Text = text;
                form._Memo.ReadOnly = readOnly;
                // A read-only memo returns false even after OK, so the caller's text stays
                // unchanged.
                if (form.ShowDialog() != DialogResult.OK || readOnly)
                    return false;
                text = form._Memo.Text;
                return true;
            }
        }

        internal static FlowLayoutPanel NewButtonPanel(Form form, params object[] captionsAndResults)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            // Arguments must alternate string and DialogResult, or the casts throw. Pairs are
            // walked from last to first into a right-to-left flow, so buttons appear left to right
            // in argument order: for ExcelInfo, 保存, 重新导出, 放弃.
            for (int i = captionsAndResults.Length - 2; i >= 0; i -= 2)
            {
                Button button = new Button { Text = (string)captionsAndResults[i], DialogResult = (DialogResult)captionsAndResults[i + 1] };
                panel.Controls.Add(button);
                if (button.DialogResult == DialogResult.Cancel)
                    form.CancelButton = button;
            }
            return panel;
        }
    }

    /// <summary>
    /// The Excel import summary: the counts and the problem rows, answered with "OK" (keep the good
    /// records), "Ignore" (export the problems back to the workbook) or "Cancel" (drop everything).
    /// </summary>
    public class ExcelInfo : Form
    {
        public ExcelInfo(string summary, string details)
        {
            Text = "Excel";
            Label label = new Label { Text = summary, Dock = DockStyle.Top, Height = 28 };
            TextBox box = new TextBox { Text = details, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
            Controls.Add(box);
            Controls.Add(label);
            Controls.Add(MemoEditor.NewButtonPanel(this, "保存", DialogResult.OK, "重新导出", DialogResult.Ignore, "放弃", DialogResult.Cancel));
            ClientSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterParent;
        }

        public static string Execute(string summary, string details)
        {
            using (ExcelInfo form = new ExcelInfo(summary, details))
                return form.ShowDialog().ToString();
        }
    }
}
