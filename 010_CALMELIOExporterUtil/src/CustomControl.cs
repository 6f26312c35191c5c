/*
 * TriTreeNode is a tree node that also carries an integer count and a Revit level. MyNumericUpDown
 * accepts typed integers from 0 to 100 and puts the last accepted text back when an out-of-range
 * integer is typed.
 */
using System;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
	public class TriTreeNode : TreeNode
	{
        int m_checkNum;
        Autodesk.Revit.DB.Level m_level;

		public TriTreeNode(string caption)
			: base(caption)
		{
			
		}
        public int CheckNumChild
        {
            get { return m_checkNum; }
            set { m_checkNum = value; }
        }
        public Autodesk.Revit.DB.Level Level
        {
            get { return m_level; }
            set { m_level = value; }
        }
	}
    public class MyNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Last in-range text typed into the box; it is put back when a new value falls outside 0
        /// to 100.
        /// </summary>
        string m_txtboxText = "0";
        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            TextBox txtB = source as TextBox;
            // Empty text sets Value to 0. TryParse below then fails on the empty string, so
            // nothing else changes.
            if (txtB.Text.Length == 0)
            {
                Value = 0;
            }
            
            int nValue = 0;
            if (Int32.TryParse(txtB.Text, out nValue))
            {
                // For example, if "42" was accepted before and "150" is typed, the box shows "42"
                // again and Value stays as it was.
                if (nValue < 0 || nValue > 100)
                {
                    txtB.Text = m_txtboxText;
                    return;
                }

                m_txtboxText = txtB.Text;
                Value = nValue;
            }
             
        }
    }
}
