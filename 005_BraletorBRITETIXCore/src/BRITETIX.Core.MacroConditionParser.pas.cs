/*
 * Evaluates a condition expression whose variables are either registered variables or positional
 * parameters, the latter filled from an ordered value list. DoSetExpression must run before the
 * other members are used: it numbers each parameter by its position among the parameters and
 * rebuilds ParamInfos and ParamCount. OnTransToken and OnQueryVarValue then use those indices to
 * pull values from ParamValues, either rendering them as literal tokens or loading them into the
 * node. Setting ParamValues also pushes the list into the optimized parser so both evaluate
 * against the same values.
 */
using System;
using System.Collections;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGSPMacroConditionParser : TGSPConditionParser
	{
		/// <summary>
		/// Number of parameters found by DoSetExpression; with no parameters it ends at 0.
		/// </summary>
		private int FParamCount;
		private System.Collections.Generic.List<TGSPRefParamInfo> FParamInfos = new System.Collections.Generic.List<TGSPRefParamInfo>();
		private System.Collections.Generic.List<object> FParamValues = new System.Collections.Generic.List<Object>();

        public int ParamCount
        {
            get { return FParamCount; }
        }

        public System.Collections.Generic.IList<TGSPRefParamInfo> ParamInfos
        {
            get
            {
                return FParamInfos;
            }
        }

        public System.Collections.Generic.List<Object> ParamValues
        {
            get 
            {
                return FParamValues;
            }
            set
            {
                FParamValues = value;
                // The optimized parser gets the same list reference, so later edits to the list
                // are seen by both parsers.
                if(FOptimalParser != null )
					(FOptimalParser as TGSPMacroConditionParser).FParamValues = value;
            }
        }
        private TGSPVariableRegister FVariableRegister;
        public TGSPVariableRegister VariableRegister
        {
            get { return FVariableRegister; }
            set { FVariableRegister = value;  }
        }
        
        public TGSPMacroConditionParser(IGEPEngine AGEPEngine, string AExpression, IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue) : base(AGEPEngine, AExpression, AOnQueryVarType, AOnQueryConstValue)
		{
		}

		public override void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
		{
			TGSPRefVarInfo VarInfo;
			if (ANode.NodeType != TGEPNodeType.ntVar)
				return;
			if (ANode.IsInvalid)
				return;

			// The node's Tag holds its position in VarInfos.
			VarInfo = VarInfos[(int)ANode.Tag];
			if (VarInfo.RefVarType() == TGSPRefVarType.rvtVariable)
			{
				AToken = BRITETIXConditionParser.DoTransVariableToToken(VarInfo as TGSPRefVariableInfo, FVariableRegister);
			}
			else if ((VarInfo is TGSPRefParamInfo) && (FParamValues != null) && (FParamValues.Count > 0))
			{
				// Copies the value at this parameter's index into the node so the node's accessors
				// below can read it.
				BRITETIXConditionParser.GetDataFromParamValues(ANode.Data, FParamValues.ToArray(), (VarInfo as TGSPRefParamInfo).Index);
				if (ANode.IsNull)
					AToken = "Null";
				else
				switch (ANode.DataType)
				{
					case 12:
						AToken = GrandStrUtils.QuotedStr(ANode.AsString, '\'');
						break;
					case 10:
						AToken = ANode.AsInteger.ToString();
						break;
					case 11:
						// Invariant culture keeps the decimal separator a period whatever the
						// machine locale.
						AToken = Convert.ToString(ANode.AsFloat, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 14:
						AToken = ('"' + GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(ANode.AsFloat)) + '"');
						break;
					case 13:
						AToken = ANode.AsBoolean.ToString();
						break;
					default:
						{
							BRITETIXDebug.Assert(false, "");
							break;
						}
				}
	
			}
			else
			{
				base.OnTransToken(ANode, ref AToken, AInfo);
				AToken = AToken.ToUpper();
			}
		}

		public override void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
		{
			TGSPRefVarInfo VarInfo;

			VarInfo = VarInfos[(int)(ANode.Tag)];
			if (VarInfo.RefVarType() != TGSPRefVarType.rvtParam)
			{
				base.OnQueryVarValue(ANode, AInfo);
				return;
			}
			// Unlike OnTransToken, an empty list is still passed on here; only null skips loading.
			if (FParamValues != null)
				BRITETIXConditionParser.GetDataFromParamValues(ANode.Data, FParamValues.ToArray(), (VarInfo as TGSPRefParamInfo).Index);
		}

		protected override void DoSetExpression(string AValue, IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue)
		{
			base.DoSetExpression(AValue, AOnQueryVarType, AOnQueryConstValue);
			// Starting at -1 with pre-increment gives indices 0..n-1; the final increment turns
			// the last index into the count, e.g. two parameters get 0 and 1 and the count becomes
			// 2.
			FParamCount = -1;
			FParamInfos.Clear();
			for (int I = 0; I < VarCount; I++)
			{
				if (VarInfos[I] is TGSPRefParamInfo)
				{
					(VarInfos[I] as TGSPRefParamInfo).Index = ++FParamCount;
					FParamInfos.Add(VarInfos[I] as TGSPRefParamInfo);
				}
			}
			FParamCount++;
		}
	}
}
