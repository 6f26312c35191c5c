using System;
using System.Windows.Forms;

namespace CALMELIOExporterForRevit
{
    public delegate void UpdateProgressBarDelegate(int step, string text);

    /// <summary>
    /// The progress dialog that ProgressWorker runs on its own thread: a tip line over a progress
    /// bar. The setters may be called from other threads; they run on the dialog's thread.
    /// </summary>
    public class ExportProgressBar : Form
    {
        private readonly Label m_tip = new Label();
        private readonly ProgressBar m_bar = new ProgressBar();

        public ExportProgressBar(Control parent)
        {
            Text = "BIM5D";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(400, 60);
            m_tip.Dock = DockStyle.Top;
            m_bar.Dock = DockStyle.Bottom;
            Controls.Add(m_tip);
            Controls.Add(m_bar);
        }

        // step 进度值, text 为 null 时不改提示
        public void UpdateProgressBar(int step, string text)
        {
            m_bar.Value = Math.Min(step, m_bar.Maximum);
            if (text != null)
            {
                m_tip.Text = text;
            }
        }

        public void SetMax(int max)
        {
            Invoke(new MethodInvoker(delegate { m_bar.Maximum = max; }));
        }

        public void SetVisible(bool visible)
        {
            Invoke(new MethodInvoker(delegate { Visible = visible; }));
        }

        public void SetTipText(string text)
        {
            Invoke(new MethodInvoker(delegate { m_tip.Text = text; }));
        }

        public void Exit()
        {
            Invoke(new MethodInvoker(Close));
        }
    }
}
