using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Rewrites the condition of a condition macro with every variable code in upper case, so two
	/// spellings of one condition give the same macro code. Nested condition macros are handled the
	/// same way; constants and operators are emitted as they are.
	/// </summary>
	public class TGSPUpperCaseConditionMacroCode : BRITETIXCustomExprParser, IGEPTransTokenEvent
	{
		public TGSPUpperCaseConditionMacroCode(IGEPEngine AGEPEngine, string AExpression)
			: base(AGEPEngine, AExpression, null, null)
		{
		}

		public static string Translate(IGEPEngine AGEPEngine, string AExpression)
		{
			if (string.IsNullOrEmpty(AExpression) || AExpression.Trim().Length == 0)
				return AExpression;
			TGSPUpperCaseConditionMacroCode trans = new TGSPUpperCaseConditionMacroCode(AGEPEngine, AExpression);
			return trans.Parser.GetExpression(trans, AGEPEngine);
		}

		public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
		{
			if (ANode.NodeType != TGEPNodeType.ntVar)
				return;
			string code = (ANode as IGEPVarNode).VarCode;
			string macroCode, formatString;
			TGSPStatType statType;
			if (BRITETIXCommon.ExtractConditionMacroCode(code, out macroCode, out formatString, out statType))
				AToken = BRITETIXCommon.MergeConditionMacroCode(macroCode.ToUpper(),
					Translate((IGEPEngine)AInfo, formatString), statType);
			else
				AToken = code.ToUpper();
		}
	}
}
