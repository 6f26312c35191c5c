/*
 * Wraps a single rule model that is created when the storage object is constructed, and loads it
 * from or saves it to a file. Open and Save both join the static, shared prefix s_path to the file
 * name given to the constructor, so s_path must be set before either is called. OpenOfPath and
 * SaveAs take a full path instead. The bool-returning methods show any failure in a message box
 * and report it as false.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace CALMELIOExporterUtil
{
	/// <summary>
	/// 本地存储的规则模型
	/// </summary>
	public class BRITETIXStorage
	{
		/// <summary>
		/// 实例化规则模型
		/// </summary>
		/// <param name="gspfile">规则模型的存储地址</param>
		public BRITETIXStorage(string gspfile)
		{
			m_gspfile = gspfile;
		}

		/// <summary>
		/// 打开规则模型
		/// </summary>
		public void Open()
		{
			// Unlike OpenOfPath, errors are not caught here, so they reach the caller. If s_path
			// is still null, the concatenation yields just m_gspfile.
			BRITETIXModelHelper.LoadModelFromFile(m_gspmodel, s_path + m_gspfile, true, false);
		}

		/// <summary>
		/// 通过规则模型的存储地址打开规则模型
		/// </summary>
		/// <param name="pathFile">规则模型的存储地址</param>
		public bool OpenOfPath(string pathFile)
		{
			try 
			{
				BRITETIXModelHelper.LoadModelFromFile(m_gspmodel, pathFile, true, false);
				return true;
			}
			catch(Exception)
			{
				MessageBox.Show("打开失败", "对不起,发生异常");
				return false;
			}
		}

		/// <summary>
		/// 保存已经打开的规则模型
		/// </summary>
		public bool Save()
		{
			try 
			{
                BRITETIXModelHelper.SaveModelToXMLFile(m_gspmodel, s_path + m_gspfile, false, false);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Sorry,发生异常");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 规则模型存储路径
		/// </summary>
		public static string s_path = null;

		/// <summary>
		/// 另存为已打开的规则模型
		/// </summary>
		/// <param name="gspfile">另存文件路径</param>
		public bool SaveAs(string gspfile)
		{
			try 
			{
                BRITETIXModelHelper.SaveModelToXMLFile(m_gspmodel, gspfile, false, false);
                // Only SaveAs shows a success message; Save stays silent when it succeeds.
                MessageBox.Show("保存成功", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Sorry,发生异常");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 规则模型的存储地址字符串
		/// </summary>
		private string m_gspfile;

		/// <summary>
		/// 规则模型
		/// </summary>
		private IGSPModel m_gspmodel = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);

		/// <summary>
		/// 规则模型的只读属性
		/// </summary>
		public IGSPModel BRITETIXModel
		{
			get { return m_gspmodel; }
		}
	}
	
	/// <summary>
	/// Presents a raw window handle as an IWin32Window, so it can be passed where Windows Forms
	/// expects an owner window.
	/// </summary>
	public class WindowWrapper : System.Windows.Forms.IWin32Window
	{
		public WindowWrapper(System.IntPtr handle)
		{
			_hwnd = handle;
		}

		public System.IntPtr Handle {
			get { return _hwnd; }
		}

		private System.IntPtr _hwnd;
	}

}
