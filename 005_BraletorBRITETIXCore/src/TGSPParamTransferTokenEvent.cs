/*
 * Rewrites formula variable tokens with values taken from the record passed as AInfo, and only for
 * variable codes containing '?'. A leading '?' names a field, whose value is formatted by type,
 * with "Null" used for missing, invalid or null fields. Any other code is treated as a condition
 * macro, and its inner text is evaluated by TGSPParamTransfer.Execute against the record. If macro
 * extraction fails, the token is left unchanged.
 */
using System;
using System.Globalization;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGSPParamTransferTokenEvent : IGEPTransTokenEvent
	{
		public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
		{
			if (ANode.NodeType != TGEPNodeType.ntVar)
				return;
			string aByName;
			string aStr;
			TGSPStatType aStatType;
			IGEPVarNode VarNode = ANode as IGEPVarNode;
			string aCaption = VarNode.VarCode;
			if (aCaption.IndexOf('?') == -1)
				return;
			BRITETIXDebug.Assert(AInfo != null);
			
			TGSPRecord aRecord = AInfo as TGSPRecord;
			if (aCaption[0] == '?')
			{
                // The marker and surrounding spaces are dropped, so for example "? Price " is
                // looked up as "Price".
                aCaption = aCaption.Substring(1).Trim();
				IGSPField aField = aRecord.FindField(aCaption);
				if ((aField == null) || (aField.IsInvalid) || (aField.IsNull))
				{
					AToken = "Null";
					return;
				}
				else if (aField.BaseDataType == TGSPBaseDataType.bdtString)
				{
					// String values are wrapped in single quotes.
					AToken = GrandStrUtils.QuotedStr(aField.AsString, '\'');
					return;
				}
				else if (aField.BaseDataType == TGSPBaseDataType.bdtDatetime)
				{
					// Datetimes become their float value, formatted with the invariant culture so
					// the decimal separator is always '.'.
					AToken = Convert.ToString(aField.AsFloat, CultureInfo.InvariantCulture);
					return;
				}
				else if (aField.FieldKind == TGSPFieldKind.fkEnum)
				{
					AToken = aField.AsInteger.ToString();
					return;
				}
				else
				{
					AToken = aField.AsString;
					return;
				}
			}
			else
			{
				// The extracted code is evaluated against the record and then merged back with the
				// same name and stat type.
				if (BRITETIXCommon.ExtractConditionMacroCode(aCaption, out aByName, out aStr, out aStatType))
					AToken = BRITETIXCommon.MergeConditionMacroCode(aByName, TGSPParamTransfer.Execute(aRecord, aStr), aStatType);
			}
		}
	}
}
