/*
 * Shows an export progress dialog on its own thread and feeds it step counts from the calling
 * thread. The constructor starts that thread and waits for the dialog to load. SetCount then sets
 * the total and text. Each UpdateProgressBar call counts one step and redraws through Invoke every
 * m_modNum steps. Dispose exits the dialog and joins the thread.
 */
using System;
using System.Linq;
using GeoPool;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Braletor.Common;
using System.Windows.Forms;

namespace CALMELIOExporterForRevit {
	public class ProgressWorker : IDisposable {
		private UpdateProgressBarDelegate m_updateDelegate = null;

		private int m_count;
		private int m_curStep;
		private int m_modNum;

		private System.Threading.Thread tP;
		private ExportProgressBar progressUi;
		private Control parent;
		private readonly System.Threading.ManualResetEvent m_uiReady = new System.Threading.ManualResetEvent(false);

		public ProgressWorker(Control p) {
			this.parent = p;
			this.tP = new System.Threading.Thread(new System.Threading.ThreadStart(this.TMain));
			this.tP.Name = "progress worker";

			this.tP.Start();
			// progressUi is assigned only on the new thread, and SetCount uses it: wait until the
			// dialog is loaded there.
			m_uiReady.WaitOne();
		}

		private void foz() {
			try {
				Exit();
				this.tP.Join();
			} catch(Exception e) {
				e.ToString();
			}
		}

		public void TMain() {
			this.progressUi = new ExportProgressBar(this.parent); 
			progressUi.Load += delegate { m_uiReady.Set(); };
			progressUi.ShowDialog();
		}

		public void SetCount(int count, string str) {
			m_count = count;
			m_curStep = 0;

			// For example, 60000 gives a redraw every 30 steps, 20000 every 20 steps, and exactly
			// 50000 takes the middle branch, every 50 steps.
			if(count > 50000) {
				m_modNum = count / 2000;
			} else if(count > 10000) {
				m_modNum = count / 1000;
			} else {
				m_modNum = 1;
			}

			if(m_updateDelegate == null) {
				// Set only here, so SetCount must run before UpdateProgressBar.
				m_updateDelegate = progressUi.UpdateProgressBar;
			}
			progressUi.SetMax(count);
			progressUi.SetVisible(true);
			progressUi.SetTipText(str);

			progressUi.Invoke(m_updateDelegate, 0, str);
		}

		public void UpdateProgressBar() {
			int iStep = ++m_curStep;
			// Steps past m_count are still counted but never drawn.
			if(iStep <= m_count) {
				if(m_modNum == 1 || iStep % m_modNum == 0) {
					progressUi.Invoke(m_updateDelegate, iStep, null);
				}
			}
		}

		public void Exit() {
			progressUi.Exit();
		}

		protected virtual void Dispose(bool disposing) {
			if(disposing) {
				// Exit comes before Join; TMain ends only once ShowDialog returns.
				this.foz();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}


}
