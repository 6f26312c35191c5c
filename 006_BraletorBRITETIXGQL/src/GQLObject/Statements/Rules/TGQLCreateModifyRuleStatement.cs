/*
 * Supplies MODIFY as the keyword that the shared rule parser expects between CREATE and RULE, and
 * gtCreateModifyRule as the type. Like the constraint rule, it answers true to HasFields, so an
 * optional FIELDS list is located, parsed into Fields and written back.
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
    /// GQL语句：CREATE MODIFY RULE
    /// </summary>
    public class TGQLCreateModifyRuleStatement : TGQLCreateRuleStatement
    {
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateModifyRule;
            }
        }

        public TGQLCreateModifyRuleStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        { }

        protected override string RuleToken()
        {
            return "MODIFY";
        }

        /// <summary>
        /// With true here, BuildTokenList searches for FIELDS and ParseText fills Fields when the
        /// clause is present.
        /// </summary>
        protected override bool HasFields()
        {
            return true;
        }
    }
}
