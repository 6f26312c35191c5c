/*
 * Translates an integer cast to one of the SQL integer types, chosen by an optional second
 * parameter.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 类型转换
    /// </summary>
    internal class GQLCastIntegerTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            string result = "";
            // Without a second parameter the target type is plain INT.
            if (ANode.ParamCount == 1)
            {
                result = string.Format("CAST({0} AS INT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
            }
            else
            {
                // The second parameter is read as a literal integer, not translated. 0 and 4 give
                // INT, 1 gives TINYINT, 2 gives SMALLINT and 8 gives BIGINT; for example,
                // CastInteger(x, 2) becomes CAST(x AS SMALLINT).
                switch (ANode.Params[1].AsInteger)
                {
                    case 0:
                    case 4:
                        result = string.Format("CAST({0} AS INT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
                        break;
                    case 1:
                        result = string.Format("CAST({0} AS TINYINT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
                        break;
                    case 2:
                        result = string.Format("CAST({0} AS SMALLINT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
                        break;
                    case 8:
                        result = string.Format("CAST({0} AS BIGINT)", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false));
                        break;
                    default:
                        // Any other value, such as 3, stops translation with a
                        // GQLTransferException that carries code 1 and puts the rejected value in
                        // its message.
                        throw new GQLTransferException(string.Format("函数的第二个参数[{0}]非法", ANode.Params[1].AsInteger), 1);
                }
            }
            return result;
        }
    }
}
