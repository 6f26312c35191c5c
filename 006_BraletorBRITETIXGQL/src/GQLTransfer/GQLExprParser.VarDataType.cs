using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
    public partial class GQLExprParser
    {
        /// <summary>
        /// Data type of a variable of the expression: a query parameter, a condition macro
        /// "Field[cond].Stat" (Count is an integer, Exist a boolean, the others take the field's
        /// type), a field of the parameter table ('?' prefix) or of the current or a named table.
        /// Unknown when none matches.
        /// </summary>
        private void DoQueryVarDataType(IGEPVarNode ANode, out GEPDataType ADataType, object AInfo)
        {
            string varCode = ANode.VarCode;
            string fieldName, condition, refTableName;
            TGQLStatType statType;
            GQLVarInfo varInfo = null;
            ADataType = GEPDataType.gdUnknown;
            if (FParams != null && FParams.ContainsKey(varCode))
            {
                ADataType = FParams[varCode];
                return;
            }
            if (ParserCondMacroCode(varCode, out fieldName, out condition, out statType, 1))
            {
                if (statType == TGQLStatType.stCount || statType == TGQLStatType.stDistinctCount)
                    ADataType = GEPDataType.gdInteger;
                else if (statType == TGQLStatType.stExist)
                    ADataType = GEPDataType.dtBoolean;
                else
                    varCode = fieldName;
            }
            if (ADataType != GEPDataType.gdUnknown)
                return;
            if (varCode.StartsWith("?"))
            {
                if (FParamTable != null)
                    DoTrans(FParamTable, FParamTableName, varCode.Substring(1), out refTableName, true, FParamTableMap, ref varInfo);
            }
            else
                DoTrans(FCurTable, FCurTableName, varCode, out refTableName, true, FTableMap, ref varInfo);
            if (varInfo != null)
                ADataType = varInfo.DataType;
        }
    }
}
