/*
 * Translates dense rank to a DENSE_RANK window, ordered by the first parameter and optionally
 * partitioned by the second.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 标识当前记录在整个集合里的序号(DENSE_RANK OVER(partition by xxx order by xxx))
    /// </summary>
    internal class GQLDenseRankTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // No parameters, or more than two, stop translation with a GQLTransferException.
            if (ANode.ParamCount < 1 || ANode.ParamCount > 2)
            {
                throw new GQLTransferException("DENSERANK函数需要1到2个参数", 1);
            }
            // Both field lists are taken as raw strings, not translated. They pass through
            // TransferUtils.CreateBracketedFieldNames only when the parser has a result table
            // name.
            string t1 = ANode.Params[0].AsString;
            if (!string.IsNullOrEmpty(AParser.FResultTableName))
            {
                t1 =
                        TransferUtils.CreateBracketedFieldNames(AParser.FResultTableName, t1);
            }
            // An empty second parameter falls back to the unpartitioned form; fields A and B give
            // DENSE_RANK() OVER(Partition By B Order By A).
            if (ANode.ParamCount > 1 && !string.IsNullOrEmpty(ANode.Params[1].AsString))
            {
                string t2 = ANode.Params[1].AsString;
                if (!string.IsNullOrEmpty(AParser.FResultTableName))
                {
                    t2 =
                            TransferUtils.CreateBracketedFieldNames(AParser.FResultTableName, t2);
                }

                return string.Format("DENSE_RANK() OVER(Partition By {0} Order By {1})", t2, t1);
            }
            return string.Format("DENSE_RANK() OVER(Order By {0})", t1);
        }
    }
}
