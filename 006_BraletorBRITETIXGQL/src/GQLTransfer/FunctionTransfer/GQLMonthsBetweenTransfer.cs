/*
 * Each class turns one parsed function call into a SQL Server expression string that is spliced
 * into the surrounding query text. DoExecute receives the call node and the parser, and most
 * classes translate their arguments by calling back into AParser.DoGetTransExpr, so nested calls
 * are handled by that recursion. The NullOr family builds predicates that also pass when the first
 * argument is NULL, or for the include variants when it is an empty or null list, so an unset
 * filter stops limiting rows. NTILE instead reads raw argument text and qualifies column names
 * through the parser's FResultTableName. The classes hold no state of their own; all context comes
 * from the node and the parser.
 */
using System;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLException;


namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer //Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    internal class GQLMonthsBetweenTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // DATEDIFF(MONTH, a, b) counts month boundaries crossed from the first argument to the
            // second, so Jan 31 to Feb 1 gives 1, and the order of Params[0] and Params[1] sets
            // the sign.
            return "DATEDIFF(MONTH, " + AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false)
                + ", "+ AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false) + ")";
        }
    }
    
    internal class GQLNowTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // No arguments are read, and the current date and time is taken by the server when the
            // query runs.
            return "GETDATE()";
        }
    }
    
    internal class GQLNTileTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Only 2 or 3 arguments are accepted; anything else raises error code 1 before any
            // parameter is touched.
            if( (ANode.ParamCount<2)||(ANode.ParamCount>3) )
            {
                throw new GQLTransferException("NTILE函数需要2到3个参数",1);
            }
            // The tile count comes from the node's value and is written straight into the text
            // rather than translated through the parser.
            int vNTILE = ANode.Params[0].AsInteger;
            // The order-by text is always the last argument: Params[1] for a 2-argument call and
            // Params[2] for a 3-argument call.
            string vOrderby = ANode.Params[ANode.ParamCount - 1].AsString;
            // With a result table name set, field names are qualified against that table before
            // they are inserted into the OVER clause.
            if (!String.IsNullOrEmpty(AParser.FResultTableName))
            {
                vOrderby = TransferUtils.CreateBracketedFieldNames(AParser.FResultTableName, vOrderby);
            }            
            // A 3-argument call with empty partition text falls through to the plain form, so
            // NTILE(4, '', 'Amount') yields "NTILE(4) OVER(Order By ...)" with no Partition By.
            if (ANode.ParamCount > 2 && !String.IsNullOrEmpty(ANode.Params[1].AsString))
            {
                string vPartitionBy = ANode.Params[1].AsString;
                if (!String.IsNullOrEmpty(AParser.FResultTableName))
                {
                    vPartitionBy = TransferUtils.CreateBracketedFieldNames(AParser.FResultTableName, vPartitionBy);
                }
                return string.Format("NTILE({0}) OVER(Partition By {1} Order By {2})",vNTILE,vPartitionBy,vOrderby);
            }
            else
            {
                return string.Format("NTILE({0}) OVER(Order By {1})", vNTILE, vOrderby);
            }
        }
    }
    
    internal class GQLNullOrContainTextTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // A literal null search text makes the whole condition true without translating either
            // argument.
            if( (ANode.Params[0].NodeType==TGEPNodeType.ntConst)&&(ANode.Params[0].IsNull)  )
            {
                return "1=1";
            }
            else
            {
                // The first argument's SQL is emitted twice, and CHARINDEX looks for the second
                // argument inside it; with 'abc' and 'b' this gives CHARINDEX('b', 'abc', 1) = 2,
                // which is greater than 0.
                return string.Format("(({0} IS NULL) OR (CHARINDEX({1}, {0}, 1) > 0))",
                    AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                    AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false)); 
            }
        }
    }
    
    internal class GQLNullOrEqualTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Both arguments are translated with rtBit, and the first one's text appears twice, so
            // for x and 5 the result is ((x IS NULL) OR (x = 5)).
            return string.Format("(({0} IS NULL) OR ({0} = {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrGreaterEqualTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("(({0} IS NULL) OR ({0}  >= {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrGreaterThanTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Same shape as the other NullOr comparisons; only the operator differs, and a NULL
            // first argument still passes.
            return string.Format("(({0} IS NULL) OR ({0}  > {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrIncludeTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // A Null or empty-list first argument yields an always-true predicate, so the
            // membership test is dropped.
            if( (ANode.Params[0].DataType==TGEPDataType.dtNone) || (ANode.Params[0].DataType==GEPConsts.edtNullList) )
            {
                return "(1=1)";
            }
            else if(ANode.Params[0].NodeType==TGEPNodeType.ntConst)
            {                
                // The argument roles are swapped here: Params[1] is the tested value and the
                // constant Params[0] supplies the list after IN.
                return string.Format("({1} IN {0})",
                  AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                  AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
            }
            else
            {
                // When the first argument's token is a key in the parser's FParams, that token is
                // used as a table name, so an empty table makes the predicate true.
                if(AParser.FParams.ContainsKey(ANode.Params[0].Token))
                {
                    return string.Format("(NOT EXISTS(SELECT TOP 1 * FROM {2}) OR ({1} IN {0}))",
                      AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                      AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false),
                      ANode.Params[0].Token);
                }
                else
                {
                    // Otherwise the translated first argument is placed both inside EXISTS and
                    // after IN, so it has to be query text that works in both positions.
                    return string.Format("(NOT EXISTS({0}) OR ({1} IN {0}))",
                      AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                      AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
                }
            }            
        }
    }
    
    internal class GQLNullOrInListTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Unlike the include variants, here Params[0] is the tested value and Params[1] is the
            // list.
            return string.Format("(({0} IS NULL) OR ({0} IN {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrIsSubstrTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            if( (ANode.Params[0].NodeType==TGEPNodeType.ntConst)&&(ANode.Params[0].IsNull)  )
            {
                return "1=1";
            }
            else
            {
                // The arguments are reversed relative to the contain-text form: Params[0] is
                // searched for inside Params[1].
                return string.Format("(({0} IS NULL) OR (CHARINDEX({0}, {1}, 1) > 0))",
                  AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false),
                  AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false));
            }
        }
    }
    
    internal class GQLNullOrLessEqualTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("(({0} IS NULL) OR ({0}  <= {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrLessThanTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("(({0} IS NULL) OR ({0}  < {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrNotEqualTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            return string.Format("(({0} IS NULL) OR ({0}  <> {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLNullOrNotIncludeTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Same dispatch as the include form: null or empty list, constant list, parameter
            // table, or subquery; each non-trivial branch negates the IN test.
            if( (ANode.Params[0].DataType==TGEPDataType.dtNone) || (ANode.Params[0].DataType==GEPConsts.edtNullList) )
            {
                return "(1=1)";
            }
            else if(ANode.Params[0].NodeType==TGEPNodeType.ntConst)
            {                
                return string.Format("NOT ({1} IN {0})",
                  AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                  AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
            }
            else
            {
                if(AParser.FParams.ContainsKey(ANode.Params[0].Token))
                {
                    // For a parameter table, an empty table still passes every row, and otherwise
                    // only rows whose value is absent from the table pass.
                    return string.Format("(NOT EXISTS(SELECT TOP 1 * FROM {2}) OR NOT ({1} IN {0}))",
                      AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                      AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false),
                      ANode.Params[0].Token);
                }
                else
                {
                    return string.Format("(NOT EXISTS({0}) OR NOT ({1} IN {0}))",
                      AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                      AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
                }
            }            
        }
    }
    
    internal class GQLNullOrNotInListTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The first argument's text is emitted twice, once for the NULL check and once as the
            // value tested against the Params[1] list.
            return string.Format("(({0} IS NULL) OR NOT ({0} IN {1}))",
                AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtBit, false),
                AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtBit, false));
        }
    }
    
    internal class GQLObjectIDTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The single argument is translated with rtAny and wrapped in OBJECT_ID, which returns
            // the object's id or NULL if no such object exists.
            string vParamRes = AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false);
            string vSql = "OBJECT_ID("+vParamRes+")";
            return vSql;
        }
    }
    
    internal class GQLPosTransfer : GQLFunctionTransfer
    {
        override public String DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The needle is cast to VARCHAR(255) and searched for in the second argument from
            // position 1, giving a 1-based position or 0 if it is not found; for 'c' in 'abc' the
            // result is 3.
            return "CHARINDEX(CAST(" + AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false) + " AS VARCHAR(255))" 
                + ", "+ AParser.DoGetTransExpr(ANode.Params[1], GQLReturnType.rtAny, false) + ", 1)";
        }
    }
}
