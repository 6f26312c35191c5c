/*
 * Holds the export wizard's frame, where the step index m_curStep and the mode flag m_isMep decide
 * the step title and which of Back, Next and Export are enabled. NextStep, PreStep, ClearStep and
 * SetMep each change or clamp the index into 0..StepCount-1 and then call UpdateStep, so the label
 * and the buttons follow it. No button gets a Click handler here: callers attach their own
 * handlers and call these methods. AddChildForm puts step dialogs into the fill panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 导出向导的外壳：上方为当前步骤标题，中间放各步骤的对话框，下方为上一步/下一步/导出/关闭。
    /// 机电模式共 4 步，土建模式 2 步；导出按钮只在最后一步可用。
    /// </summary>
    public class MainForm : Form
    {
        public Button button_preStep = new Button();
        public Button button_NextStep = new Button();
        public Button button_Export = new Button();
        public Button button_Close = new Button();

        private readonly Label m_labelStep = new Label();
        private readonly Panel m_panelChild = new Panel();
        private int m_curStep = 0;
        private bool m_isMep = false;

        public MainForm()
        {
            Text = "BIM5D";
            Size = new Size(900, 640);
            StartPosition = FormStartPosition.CenterScreen;

            m_labelStep.Dock = DockStyle.Top;
            m_labelStep.Height = 28;
            m_labelStep.TextAlign = ContentAlignment.MiddleLeft;

            FlowLayoutPanel panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 40;
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            button_Close.Text = "Close";
            button_Export.Text = Properties.Resources.export_export5d;
            button_NextStep.Text = "Next >";
            button_preStep.Text = "< Back";
            // With a right-to-left flow, the first control added sits at the far right, so the bar
            // reads Back, Next, Export, Close from left to right.
            panelButtons.Controls.AddRange(new Control[] { button_Close, button_Export, button_NextStep, button_preStep });

            m_panelChild.Dock = DockStyle.Fill;
            // WinForms docks controls in reverse order of adding. The fill panel is added first so
            // that it is docked last and takes only the space left between the top label and the
            // bottom button bar.
            Controls.Add(m_panelChild);
            Controls.Add(m_labelStep);
            Controls.Add(panelButtons);
            // Sets the initial state: civil mode at step 0 shows the first title, disables Back
            // and Export, and enables Next.
            UpdateStep();
        }

        private int StepCount
        {
            get { return m_isMep ? 4 : 2; }
        }

        /// <summary>
        /// 把步骤对话框放入中间区域
        /// </summary>
        public void AddChildForm(Control child)
        {
            // The Contains check keeps repeated calls from adding a child twice. Children are
            // never removed or hidden here, so showing only the current step is up to the caller.
            if (!m_panelChild.Controls.Contains(child))
                m_panelChild.Controls.Add(child);
        }

        public void ClearStep()
        {
            m_curStep = 0;
            UpdateStep();
        }

        public int CurStep()
        {
            return m_curStep;
        }

        public void NextStep()
        {
            if (m_curStep < StepCount - 1)
                m_curStep++;
            UpdateStep();
        }

        public void PreStep()
        {
            if (m_curStep > 0)
                m_curStep--;
            UpdateStep();
        }

        public void SetMep(bool isMep)
        {
            m_isMep = isMep;
            // Switching from MEP step 3 to civil mode gives Min(3, 1) = 1, the last civil step.
            // This keeps titles[m_curStep] in range.
            m_curStep = Math.Min(m_curStep, StepCount - 1);
            UpdateStep();
        }

        private void UpdateStep()
        {
            string[] titles = m_isMep
                ? new string[] { Properties.Resources.mainForm_step1, Properties.Resources.mainForm_step2, Properties.Resources.mainForm_step3, Properties.Resources.mainForm_step4 }
                : new string[] { Properties.Resources.mainForm_step1, Properties.Resources.mainForm_step2 };
            m_labelStep.Text = titles[m_curStep];
            button_preStep.Enabled = m_curStep > 0;
            button_NextStep.Enabled = m_curStep < StepCount - 1;
            // Export is enabled only on the last step (index 3 in MEP mode, 1 in civil mode), and
            // Next is disabled there.
            button_Export.Enabled = m_curStep == StepCount - 1;
        }
    }
}
