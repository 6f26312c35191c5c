/*
 * Turns an expression into text by parsing it against a record's table engine and rendering each
 * token through a parameter-transfer token event, with the record passed along as token context.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGSPParamTransfer : BRITETIXCustomExprParser
	{
		public TGSPParamTransfer(IGEPEngine AGEPEngine, string AExpression, IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue) : base(AGEPEngine, AExpression, AOnQueryVarType, AOnQueryConstValue)
		{
		}

		public static string Execute(TGSPRecord ARecord, string AExpr)
		{
			string ret;
			TGSPParamTransfer ParamTransfer;

			// A null record would fail at ARecord.Table below.
			BRITETIXDebug.Assert(ARecord != null, "");
			ParamTransfer = new TGSPParamTransfer(ARecord.Table.GEPEngine, AExpr, null, null);
			ret = ParamTransfer.Parser.GetExpression(new TGSPParamTransferTokenEvent(), ARecord);
			return ret;
		}
	}

}
