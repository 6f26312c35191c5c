/*
 * Translates a value list to a parenthesised, comma-separated SQL list of the translated
 * parameters.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLListTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            string param = "";
            // With no parameters the outer wrapping gives "((NULL))". With a and b the loop builds
            // ",a,b", the leading comma is cut, and the result is "(a,b)".
            if (ANode.ParamCount == 0)
            {
                param = "(NULL)";
            }
            else
            {
                for (int i = 0; i < ANode.ParamCount; i++)
                {
                    param = param + "," + AParser.DoGetTransExpr(ANode.Params[i], GQLReturnType.rtBit, false);
                }
                param = param.Substring(1);
            }

            return string.Format("({0})", param);
        }
    }
}
