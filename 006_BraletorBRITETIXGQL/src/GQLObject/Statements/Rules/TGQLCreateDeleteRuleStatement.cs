/*
 * Supplies DELETE as the keyword that the shared rule parser expects between CREATE and RULE and
 * that GetGQLText writes back, and gtCreateDeleteRule as the type. It keeps the base HasFields
 * answer of false, so a FIELDS clause is neither searched for nor parsed.
 */
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Rules
{
    /// <summary>
    /// GQL语句：CREATE DELETE RULE
    /// </summary>
    public class TGQLCreateDeleteRuleStatement : TGQLCreateRuleStatement
    {
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateDeleteRule;
            }
        }

        public TGQLCreateDeleteRuleStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        { }

        protected override string RuleToken()
        {
            return "DELETE";
        }
    }
}
