/*
 * Defines the binary "+" operator for strings, with priority 30. Both operands must match code 12
 * through DoMatchParams, and execution writes the left operand's AsString followed by the right's.
 * A null operand adds nothing, since C# concatenation treats null as empty.
 */
using Braletor.Common;
using Microsoft.VisualBasic;

namespace Braletor.GEP.Core
{
	public class TGEPConcatOperator : TGEPCustomBinaryOperator
	{
		public override string Catalog
		{
			get
			{
				string q = "字符串运算符";
				return q;
			}
		}

		protected override void DoExecute(IGEPNode ALeftParam, IGEPNode ARightParam, IGEPData  AResult)
		{
			base.DoExecute(ALeftParam, ARightParam, AResult);
			AResult.AsString = ALeftParam.AsString + ARightParam.AsString;
		}

		public override TGEPDataMatchType MatchParam(IGEPNode ALeftParam, IGEPNode ARightParam)
		{
			TGEPDataMatchType q = DoMatchParams(12, 12, ALeftParam, ARightParam);
			return q;
		}

		public override string Name => "+";

		public override byte Priority => 30;

		public override byte ResultDataType => 12;
	}
}
