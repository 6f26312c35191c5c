/*
 * Lets the user compose an expression in a dialog laid out in code. An editable text box sits on
 * top. Below it are four lists: family properties, type properties, keywords and functions, and a
 * double-click inserts the chosen entry at the caret. Under the lists are a remark line and
 * buttons to check, save or cancel. Init fills the lists, the variable types and the functions
 * from the shared table before the form is used. Checking compiles the text with the GEP engine,
 * which calls OnQueryVarDataType to type each variable from those types or the property lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 表达式编辑器：左侧列出可用的属性、关键字和函数（Function 表），双击插入到表达式；
    /// "检查" 用 GEP 引擎按变量类型编译表达式，"保存表达式" 以 OK 关闭。
    /// </summary>
    public class ExpressionEdit : Form, IGEPQueryVarDataTypeEvent
    {
        /// <summary>
        /// 函数表（Function），由 MetaConfigForm 设置
        /// </summary>
        public static IGSPTable iBritetixHSB = null;

        /// <summary>
        /// A fixed list for the third column; double-clicking an entry inserts it as written.
        /// </summary>
        private static readonly string[] s_keywords = { "And", "Or", "Not", "In", "Like", "Is", "Null", "True", "False" };

        private readonly TextBox m_textExpression = new TextBox();
        private readonly ListBox m_listFamily = new ListBox();
        private readonly ListBox m_listType = new ListBox();
        private readonly ListBox m_listKeyword = new ListBox();
        private readonly ListBox m_listFunction = new ListBox();
        private readonly Label m_labelFamily = new Label();
        private readonly Label m_labelType = new Label();
        private readonly Label m_labelRemark = new Label();
        private readonly Dictionary<string, string> m_functionRemark = new Dictionary<string, string>();
        /// <summary>
        /// Init replaces this map; until then it is empty, so the type callback finds no explicit
        /// types.
        /// </summary>
        private Dictionary<string, byte> m_types = new Dictionary<string, byte>();

        public ExpressionEdit()
        {
            Size = new Size(760, 520);
            StartPosition = FormStartPosition.CenterParent;
            Text = Properties.Resources.expressForm_saveexpress;

            m_textExpression.Multiline = true;
            m_textExpression.ScrollBars = ScrollBars.Vertical;
            m_textExpression.Dock = DockStyle.Top;
            m_textExpression.Height = 120;

            // Row 0 holds the four captions and row 1 the four lists, with each column taking a
            // quarter of the width.
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 4;
            table.RowCount = 2;
            for (int i = 0; i < 4; i++)
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 22));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            Label labelKeyword = new Label();
            labelKeyword.Text = Properties.Resources.expressForm_keyword;
            Label labelFunction = new Label();
            labelFunction.Text = "f(x)";
            table.Controls.Add(m_labelFamily, 0, 0);
            table.Controls.Add(m_labelType, 1, 0);
            table.Controls.Add(labelKeyword, 2, 0);
            table.Controls.Add(labelFunction, 3, 0);
            // Controls added without a cell position go to the next free cell, so the lists fill
            // row 1 in this order, under their captions.
            foreach (ListBox list in new ListBox[] { m_listFamily, m_listType, m_listKeyword, m_listFunction })
            {
                list.Dock = DockStyle.Fill;
                // One handler serves all four lists, and it checks the sender to treat the
                // function list differently.
                list.DoubleClick += list_DoubleClick;
                table.Controls.Add(list);
            }
            m_listKeyword.Items.AddRange(s_keywords);
            m_listFunction.SelectedIndexChanged += listFunction_SelectedIndexChanged;

            m_labelRemark.Dock = DockStyle.Bottom;
            m_labelRemark.Height = 36;

            FlowLayoutPanel panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 36;
            // Right-to-left flow puts Cancel at the right edge, then the save button, then the
            // check button.
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Button buttonOk = new Button();
            buttonOk.Text = Properties.Resources.expressForm_saveexpress;
            buttonOk.AutoSize = true;
            buttonOk.DialogResult = DialogResult.OK;
            Button buttonCheck = new Button();
            buttonCheck.Text = Properties.Resources.expressForm_iscorrect;
            buttonCheck.AutoSize = true;
            buttonCheck.Click += buttonCheck_Click;
            panelButtons.Controls.AddRange(new Control[] { buttonCancel, buttonOk, buttonCheck });
            // Enter and Escape act as save and cancel, and both close the dialog through their
            // DialogResult; the check button leaves it open.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            // Docked controls claim their edges in reverse order of adding, so the bottom panels
            // and the text box are placed first and the table fills the space that remains.
            Controls.Add(table);
            Controls.Add(m_textExpression);
            Controls.Add(m_labelRemark);
            Controls.Add(panelButtons);
        }

        /// <summary>
        /// familyProps/elementProps 为族属性和类型属性名；types 为变量的 GEP 类型码；
        /// isFamilyCondition 为真时编辑族条件（变量 family/type）
        /// </summary>
        public void Init(List<string> familyProps, List<string> elementProps, string expr, Dictionary<string, byte> types, bool isFamilyCondition)
        {
            // Null types become an empty map so the type callback never looks up a null map.
            m_types = types ?? new Dictionary<string, byte>();
            m_textExpression.Text = expr;
            m_listFamily.Items.Clear();
            m_listType.Items.Clear();
            m_listFamily.Items.AddRange(familyProps.ToArray());
            m_listType.Items.AddRange(elementProps.ToArray());
            // For a family condition the type column has no caption and the remark line names the
            // family and type variables. Otherwise the fixed names below are added to the family
            // list, where the check gives them the string type unless types says otherwise.
            if (isFamilyCondition)
            {
                m_labelFamily.Text = Properties.Resources.expressForm_attribute;
                m_labelType.Text = "";
                m_labelRemark.Text = Properties.Resources.expressForm_fcorresponding + "    " + Properties.Resources.expressForm_tcorresponding;
            }
            else
            {
                m_labelFamily.Text = Properties.Resources.expressForm_attribute;
                m_labelType.Text = Properties.Resources.expressForm_typeattribute;
                m_labelRemark.Text = "";
                foreach (string name in new string[] { Properties.Resources.expressForm_familyname, Properties.Resources.expressForm_typename,
                    Properties.Resources.expressForm_matanddecoration, Properties.Resources.expressForm_elevation })
                {
                    // The Contains check keeps a fixed name from appearing twice when the caller's
                    // list already holds it.
                    if (!m_listFamily.Items.Contains(name))
                        m_listFamily.Items.Add(name);
                }
            }
            LoadFunctions();
        }

        /// <summary>
        /// Each Init rebuilds the function list and remarks from the table, and the list stays
        /// empty while no table is set.
        /// </summary>
        private void LoadFunctions()
        {
            m_listFunction.Items.Clear();
            m_functionRemark.Clear();
            if (iBritetixHSB == null)
                return;
            for (int i = 0; i < iBritetixHSB.RecordCount; i++)
            {
                IGSPRecord record = iBritetixHSB[i];
                string name = record.GetAsString("Name");
                m_listFunction.Items.Add(name);
                // A record without a Remark field gets an empty remark; a repeated name shows
                // twice in the list and keeps the last record's remark.
                m_functionRemark[name] = record.FindField("Remark") != null ? record.GetAsString("Remark") : "";
            }
        }

        public string GetExpression()
        {
            return m_textExpression.Text;
        }

        void list_DoubleClick(object sender, EventArgs e)
        {
            ListBox list = (ListBox)sender;
            if (list.SelectedItem == null)
                return;
            string text = list.SelectedItem.ToString();
            // A function name without parentheses gets "()" added, so "F" is inserted as "F()";
            // entries from the other lists go in unchanged.
            if (list == m_listFunction && !text.Contains("("))
                text += "()";
            // Assigning SelectedText replaces the current selection, or inserts at the caret when
            // nothing is selected.
            m_textExpression.SelectedText = text;
            m_textExpression.Focus();
        }

        void listFunction_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = m_listFunction.SelectedItem as string;
            // A function with no stored remark leaves the previous remark text in place.
            if (name != null && m_functionRemark.ContainsKey(name))
                m_labelRemark.Text = m_functionRemark[name];
        }

        void buttonCheck_Click(object sender, EventArgs e)
        {
            try
            {
                IGEPParser parser = TGEPEngineSvr.GEPEngine().CreateParser();
                // Only SetExpression runs, with this form answering type queries, so the
                // expression is compiled but not evaluated; any exception it raises is shown as
                // the error.
                parser.SetExpression(m_textExpression.Text, this);
                MessageBox.Show(Properties.Resources.expressForm_correct, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo)
        {
            // Explicit types come first, a name in either property list defaults to the string
            // code 12, and anything else stays 0.
            ADataType = 0;
            if (m_types.ContainsKey(ANode.VarCode))
                ADataType = m_types[ANode.VarCode];
            else if (m_listFamily.Items.Contains(ANode.VarCode) || m_listType.Items.Contains(ANode.VarCode))
                ADataType = 12;
        }
    }
}
