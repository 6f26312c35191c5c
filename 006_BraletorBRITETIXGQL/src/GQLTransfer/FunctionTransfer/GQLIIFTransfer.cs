/*
 * Translates the conditional function to a CASE expression. The parameters are read as condition
 * and value pairs, with an optional final ELSE value.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    ///<summary>
    /// 条件判断函数，翻译为CASE WHEN ... THEN ... ELSE ... END
    /// </summary>
    internal class GQLIIFTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Conditions are translated with rtBoolean and values with rtBit; parameter 0 is the
            // first condition.
            string result = string.Format("CASE WHEN {0}", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBoolean, false));
            for (int i = 1; i <= ANode.ParamCount - 1; i++)
            {
                string t1;
                // Odd positions hold values. An even position is another condition unless it is
                // the last parameter, in which case it becomes ELSE. So IIF(c, a, b) gives CASE
                // WHEN c THEN a ELSE b END, while c1, a, c2, b gives CASE WHEN c1 THEN a WHEN c2
                // THEN b END with no ELSE.
                if (i % 2 == 1)
                {
                    t1 = AParser.DoGetTransExpr(ANode.Params[i], GQLReturnType.rtBit, false);
                    result = string.Format("{0} THEN {1}", result, t1);
                }
                else
                {
                    if (i < ANode.ParamCount - 1)
                    {
                        result = string.Format("{0} WHEN {1}", result, AParser.DoGetTransExpr(ANode.Params[i], GQLReturnType.rtBoolean, false));
                    }
                    else
                    {
                        t1 = AParser.DoGetTransExpr(ANode.Params[i], GQLReturnType.rtBit, false);
                        result = string.Format("{0} ELSE {1}", result, t1);
                    }
                }
            }
            return string.Format("{0} END", result);
        }
    }
}
