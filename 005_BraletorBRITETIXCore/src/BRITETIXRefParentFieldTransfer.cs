/*
 * Rewrites variable tokens in engine expressions: each static Transfer builds an instance over the
 * text and has its parser regenerate it, calling OnTransToken for the nodes. The parent transfer
 * turns '~Qty' into '~Main.Qty' for parent field 'Main'. The row-reference transfer expands
 * bracketed row indexes such as 'T.F[1:3]' into row-numbered field names, wrapping lists and
 * ranges in an aggregate call.
 */
using System;
using Braletor.GEP.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
	public class BRITETIXRefParentFieldTransfer : BRITETIXCustomExprParser, IGEPTransTokenEvent
	{
		private string FParentKeyFieldName;

		public BRITETIXRefParentFieldTransfer(IGEPEngine engine, string expression, string AParentKeyFieldName, 
				IGEPQueryVarDataTypeEvent queryVarDataTypeCallback = null, 
				IGEPQueryConstValueEvent queryConstValueCallback = null) : 
			base(engine, expression, queryVarDataTypeCallback, queryConstValueCallback)
		{
			this.FParentKeyFieldName = AParentKeyFieldName;
		}

		public static string Transfer(IGEPEngine AGEPEngine, string AExpression, string AParentKeyFieldName)
		{
			BRITETIXDebug.Assert(AGEPEngine != null, "");
			// Text with no '~' cannot hold a parent reference, so it is returned unchanged without
			// being parsed.
			if( AExpression.IndexOf('~') < 0 )
				return AExpression;

 			BRITETIXRefParentFieldTransfer trans = new BRITETIXRefParentFieldTransfer(AGEPEngine, AExpression, AParentKeyFieldName);
 			return trans.Parser.GetExpression(trans, null);
		}

		public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
		{
			if( ANode.NodeType == TGEPNodeType.ntVar )
			{
				IGEPVarNode node = ANode as IGEPVarNode;
				// Variables without a leading '~' keep their code as written; non-variable nodes
				// are not touched at all.
				if( node.VarCode == null || node.VarCode.Length <= 0 || node.VarCode[0] != '~' )
				{
					AToken = node.VarCode;
					return;
				}

				AToken = "~" + FParentKeyFieldName + "." + node.VarCode.Substring(1);
			}
		}
	}

	public class BRITETIXRowRefMacroTransfer : BRITETIXCustomExprParser, IGEPTransTokenEvent
	{
		public BRITETIXRowRefMacroTransfer(IGEPEngine engine, string expression,
				IGEPQueryVarDataTypeEvent queryVarDataTypeCallback = null, 
				IGEPQueryConstValueEvent queryConstValueCallback = null) :
			base(engine, expression, queryVarDataTypeCallback, queryConstValueCallback)
		{

		}

		public static string Transfer(IGEPEngine AGEPEngine, string AExpression)
		{
			BRITETIXDebug.Assert(AGEPEngine != null, "");

			BRITETIXRowRefMacroTransfer trans = new BRITETIXRowRefMacroTransfer(AGEPEngine, AExpression);
			return trans.Parser.GetExpression(trans, null);
		}

		public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
		{
			if (ANode.NodeType != TGEPNodeType.ntVar)
				return;
			
			string varCode = (ANode as IGEPVarNode).VarCode;
			int i = varCode.IndexOf('[');
			if (i < 0)
				return;

			// The last ']' pairs with the first '[', so all text between them, commas and colons
			// included, becomes the index list.
			int j = varCode.LastIndexOf(']');
			if (j < 0)
				return;

			string tableQuery = varCode.Substring(i+1, j - i - 1);
			// Only lists whose parts are '?', an integer or an integer range like '2:5' count as
			// row references; any other bracketed variable keeps its token.
			if (!IsRowRefIndex(tableQuery))
				return;

			// Cuts at i, keeping everything before '['. The table name is the text before the
			// last '.'.
			string tableAndFieldName = varCode.Substring(0, i);
			string tableName = null ;
			int ii = tableAndFieldName.LastIndexOf('.');
			if (ii != -1)
			{
				tableName = tableAndFieldName.Substring(0, ii);
				tableAndFieldName = tableAndFieldName.Substring(ii + 1);
			}

			// Skips ']' and the one character after it, normally '.', so 'F[1,2].Max' yields
			// 'Max'; nothing after ']' leaves it empty.
			string funcName = j + 2 < varCode.Length ? varCode.Substring(j + 2) : string.Empty;
			bool hasFunc = false;
			TStringDynArray indexes = BRITETIXHelper.ExtractDelimitedStrings(tableQuery, ',');
			if (indexes.Count == 0)
				return;

			AToken = string.Empty;

			// With no function or Sum, a call wraps the items only for several indexes or a range,
			// so 'T.F[1:3]' gives 'Sum(T.F1:F3)' but 'F[2]' gives 'F2'; any other name always
			// wraps, as 'F[1,2].Max' gives 'Max(F1,F2)'.
			if (string.Compare(funcName, "Sum", true) == 0 || string.IsNullOrEmpty(funcName))
			{
				if (indexes.Count > 1 || indexes[0].IndexOf(':') >= 0)
				{
					AToken = "Sum(" ;
					hasFunc = true;
				}
			}
			else
			{
		 		AToken = string.Format("{0}(", funcName);
				hasFunc = true;
			}

			for (ii = 0; ii < indexes.Count; ii++)
			{
				string s = TransOne(tableName, tableAndFieldName, indexes[ii]);
				AToken += s;
		 		if( ii != indexes.Count - 1)
		 			AToken += ",";
			}

			if (hasFunc)
				AToken += ")";
		}

		/// <summary>
		/// Appends the row text to the field name; for a range both ends get the field name but
		/// only the start gets the table prefix, so 'T','F','1:3' gives 'T.F1:F3'.
		/// </summary>
		private string TransOne(string ATableName, string AFieldName, string ARowRefStr)
		{
			string result = null;
			int i = ARowRefStr.IndexOf(':');

			if (i == -1)
			{
				if (string.IsNullOrEmpty(ATableName))
				{
					result = string.Format("{0}{1}", AFieldName, ARowRefStr);
				}
				else
				{
					result = string.Format("{0}.{1}{2}", ATableName, AFieldName, ARowRefStr);
				}
			}
			else
			{
				string s1 = ARowRefStr.Substring(0, i);
				string s2 = ARowRefStr.Substring(i + 1);
				if (string.IsNullOrEmpty(ATableName))
				{
					s1 = string.Format("{0}{1}", AFieldName, s1);
				}
				else
				{
					s1 = string.Format("{0}.{1}{2}", ATableName, AFieldName, s1);
				}

				s2 = string.Format("{0}{1}", AFieldName, s2);
				result = string.Format("{0}:{1}", s1, s2);
			}
			return result;
		}

		/// <summary>
		/// A lone '?' passes at once; otherwise every comma-separated part must be '?' or an
		/// integer index or range, and the first part that fails ends the check.
		/// </summary>
		private bool IsRowRefIndex(string AVarCode)
		{
			bool result;
			if (AVarCode != null && AVarCode.Length == 1 && AVarCode[0] == '?')
			{
				result = true;
			}
			else
			{
				result = false;
				TStringDynArray cols = BRITETIXHelper.ExtractDelimitedStrings(AVarCode, ',');
				for (int i = 0; i < cols.Count; i++)
				{
					result = (cols[i].Length == 1 && cols[i][0] == '?') || IsSingleRowRefIndex(cols[i]);
					if (!result)
					{
						return result;
					}
				}
			}
			return result;
		}

		private bool IsSingleRowRefIndex(string s)
		{
			bool result = IsInteger(s);
			if (!result)
			{
				int i = s.IndexOf(':');
				if (i == -1)
				{
					return result;
				}
				result = (IsInteger(s.Substring(0, i)) && IsInteger(s.Substring(i + 1)));
			}
			return result;
		}

		private bool IsInteger(string s)
		{
			int i;
			return int.TryParse(s, out i);
		}
	}
}
