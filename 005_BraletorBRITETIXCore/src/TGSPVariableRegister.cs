/*
 * A register of named variables, keyed by code, ignoring case under the current culture. Each code
 * maps to a stack of variables. Add pushes a new variable even when the code already exists, and
 * Find returns the one added most recently. Remove drops one instance and deletes the key once its
 * list is empty. Removing the newest variable therefore exposes the earlier variable of the same
 * name again. Add strips one leading '@' and trims the code before storing it; Find uses the code
 * exactly as given.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPVariableRegister : IGSPVariableRegister
    {
        // For var declare in BRITETIX.
        private const string rsVarNotDefined = "变量[{0}]没有定义";

        private readonly Braletor.GEP.Core.IGEPEngine FGEPEngine;

        // code hold by hashtable, and use code from right to left when find.
        private System.Collections.Generic.IDictionary<string, List<TGSPVariable>> FVarHash;

        public Braletor.GEP.Core.IGEPEngine GEPEngine
        {
            get
            {
                return FGEPEngine;
            }
        }

        public TGSPVariableRegister(Braletor.GEP.Core.IGEPEngine AGEPEngine)
        {
            BRITETIXDebug.Assert(AGEPEngine != null, "");
            FGEPEngine = AGEPEngine;
            // With this comparer, "x" and "X" share one list of variables.
            FVarHash = new System.Collections.Generic.Dictionary<string, List<TGSPVariable>>(System.StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 添加变量
        /// </summary>
        /// <param name="ACode">变量名</param>
        /// <param name="ADataType">数据类型</param>
        /// <returns></returns>
        public IGSPVariable Add(string ACode, byte ADataType)
        {
            string varCode = this.FormatVarCode(ACode);
            BRITETIXHelper.VerifyRefCode(varCode, "变量"); // Code for ref to Table or Field or Var.
            // This returns null when the code is null, blank or a lone "@", after formatting.
            if (string.IsNullOrEmpty(varCode))
            {
                return null;
            }

            // The variable receives the code already formatted and trims it once more.
            TGSPVariable variable = new TGSPVariable(this, varCode, ADataType);
            System.Collections.Generic.List<TGSPVariable> vars = null;

            if (FVarHash.ContainsKey(varCode) == false)
            {
                vars = new System.Collections.Generic.List<TGSPVariable>();
                vars.Add(variable);
                FVarHash.Add(varCode, vars);
            }
            else
            {
                // An existing code gets a new variable appended after the old one, which shadows
                // the old one in Find.
                vars = FVarHash[varCode];
                vars.Add(variable);
            }

            return variable;
        }

        /// <summary>
        /// 清除所有变量
        /// </summary>
        private void Clear()
        {
            FVarHash.Clear();
        }

        /// <summary>
        /// 查找变量
        /// </summary>
        /// <param name="ACode"></param>
        /// <returns></returns>
        public TGSPVariable Find(string ACode)
        {
            // The code is not formatted here, so Find("@x") misses a variable that Add stored as
            // "x".
            if (FVarHash.ContainsKey(ACode) == false)
            {
                return null;
            }

            List<TGSPVariable> variables = FVarHash[ACode];
            if (variables.Count == 0)
            {
                return null;
            }

            // The last entry is the variable added most recently.
            return variables[variables.Count - 1];
        }

        // Eg. @T1.@F1.
        private string FormatVarCode(string ACode)
        {
            // Example: " @ x " trims to "@ x". Dropping the '@' gives " x", which trims to "x".
            string varCode = ACode == null ? string.Empty : ACode.Trim();
            if (!string.IsNullOrEmpty(varCode) && varCode[0] == '@') // Pass the first '@' (if exit)
            {
                varCode = varCode.Substring(1).Trim();
            }
            return varCode;
        }

        public void Remove(TGSPVariable AVar)
        {
            BRITETIXDebug.Assert(AVar.Owner == this, "");

            if (FVarHash.ContainsKey(AVar.Code) == false)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format(rsVarNotDefined, AVar.Code), -1);
            }

            List<TGSPVariable> variables = FVarHash[AVar.Code];
            variables.Remove(AVar);
            // The key is removed when its list empties, so Find's Count == 0 branch applies only
            // to lists emptied some other way.
            if (variables.Count == 0)
            {
                FVarHash.Remove(AVar.Code);
            }
        }

        #region IGSPVariableRegister 成员

        IGSPVariable IGSPVariableRegister.Find(string ACode)
        {
            return this.Find(ACode);
        }

        public void Remove(IGSPVariable AVar)
        {
            // Any IGSPVariable that is not a TGSPVariable makes this cast throw
            // InvalidCastException.
            this.Remove((TGSPVariable)AVar);
        }

        #endregion 
    }
}
