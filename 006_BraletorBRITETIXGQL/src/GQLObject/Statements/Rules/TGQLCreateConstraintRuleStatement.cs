/*
 * Supplies CONSTRAINT as the keyword that the shared rule parser in TGQLCreateRuleStatement
 * expects after CREATE, and gtCreateConstraintRule as the statement type. It also answers true to
 * HasFields, so the parser looks for an optional FIELDS list and GetGQLText can write one back.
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
    /// GQL语句：CREATE CONSTRAINT RULE
    /// </summary>
    public class TGQLCreateConstraintRuleStatement : TGQLCreateRuleStatement
    {
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateConstraintRule;
            }
        }

        public TGQLCreateConstraintRuleStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        { }

        protected override string RuleToken()
        {
            // This is compared with the second token of the text, ignoring case, so "create
            // constraint rule" is accepted too.
            return "CONSTRAINT";
        }

        protected override bool HasFields()
        {
            return true;
        }
    }
}
