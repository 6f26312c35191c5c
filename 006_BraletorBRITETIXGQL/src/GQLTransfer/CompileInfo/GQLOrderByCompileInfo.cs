/*
 * Compiles the ORDER BY items of a GQL object into SQL fragments. GQLOrderByCompileInfos walks the
 * TGQLOrderBys list and creates one GQLOrderByCompileInfo per entry. It passes that entry as the
 * sender and shares all other translation context among the items. Each item reuses the group-by
 * translation of its base class, and for descending entries it adds the direction keyword after
 * base.Translate has produced TransExpr.
 */
using System.Collections;

using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;

namespace Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo
{
    internal class GQLOrderByCompileInfo : GQLGroupByCompileInfo
    {
        /// <summary>
        /// Fixed at construction from the order-by entry; when true, Translate adds the descending
        /// suffix.
        /// </summary>
        private bool FDesc;

        /// <summary>
        /// The expression is compiled with return type rtAny, and every other argument is passed to
        /// the group-by base unchanged.
        /// </summary>
        public GQLOrderByCompileInfo(string AExpr, bool ADesc, IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName, string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams, Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel, TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
            : base(AExpr, GQLReturnType.rtAny, ABizModel, AModelScriptsCenter, ACurTableName, AParamTableName, ACurTable, AParamTable, AParams, ATempTables, ATableMap, ACondMacroLevel, ASender, AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode)
        {
            FDesc = ADesc;
        }

        public override void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit)
        {
            base.Translate(ATableMap, AResultTableName, AToBit);
            // This check has to come after base.Translate, which sets TransExpr. For example, a
            // translated 'T.Amount' becomes 'T.Amount Desc', while ascending items keep the base
            // result as it is.
            if (FDesc)
            {
                TransExpr = base.TransExpr + " Desc";
            }
        }
    }

    internal class GQLOrderByCompileInfos : GQLExprCompileInfos
    {
        /// <summary>
        /// Hides the base indexer to return the typed item; the as cast gives null if an entry is
        /// of another type.
        /// </summary>
        public new GQLOrderByCompileInfo this[int index]
        {
            get
            {
                return base[index] as GQLOrderByCompileInfo;
            }
        }

        public GQLOrderByCompileInfos(TGQLOrderBys AOrderByInfos, IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName, string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams, Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel, TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            // A fresh list filled in source order, so index i matches AOrderByInfos[i].
            _list = new System.Collections.Generic.List<GQLExprCompileInfo>();
            for (int i = 0; i <= AOrderByInfos.Count - 1; i++)
            {
                _list.Add(new GQLOrderByCompileInfo(AOrderByInfos[i].Expression, AOrderByInfos[i].Desc, ABizModel, AModelScriptsCenter, ACurTableName, AParamTableName, ACurTable, AParamTable, AParams, ATempTables, ATableMap, ACondMacroLevel, AOrderByInfos[i], AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode));
            }
        }
    }
}
