/*
 * Extends the grid setting parser with one extra variable, @EditText, whose value is whatever
 * EditText holds when evaluation runs. The type callback recognises the name without regard to
 * case and tags the node -50. The value callback answers that tag from the stored text and passes
 * every other variable to the base class. EditText must be assigned before each evaluation; while
 * it is unset, the variable yields null.
 */
using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 高级设置求值类
    /// </summary>
    public class GSPDBGridSettingSaveRuleParser: GSPDBGridSettingParser
    {
        /// <summary>
        /// 与@EditText绑定的变量
        /// </summary>
        private string _editText = null;
        
        /// <summary>
        /// 用于绑定@EditText的变量
        /// </summary>
        public string EditText
        {
            get { return _editText; }
            set { _editText = value; }
        }

        public GSPDBGridSettingSaveRuleParser(GSPDBCustomGridSetting setting, string exp, IGSPTable table)
            : base(setting, exp, table) { }

        protected override void DoGetVarType(IGEPVarNode node, out byte datetype, object info)
        {
            //如果是@EditText
            if (node.VarCode.ToLower().Equals("@EditText".ToLower()))
            {
                // The -50 tag is the marker that DoGetVarValue checks to recognise this variable.
                datetype = 12;
                node.Tag = -50;
                return;
            }
            //调用基类方法获取其他变量类型
            base.DoGetVarType(node, out datetype, info);
        }

        protected override void DoGetVarValue(IGEPVarNode node, object info)
        {
            if ((int)node.Tag == -50)
            {
                node.Data.AsString = _editText;
                return;
            }
            //调用基类方法获取其他变量值
            base.DoGetVarValue(node, info);
        }
    }
}
