/*
 * Constraint rule list tied to no table: it passes an empty string as TableName.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLCustomConstraintRuleCenter : GQLConstraintRuleCenter
    {
        public GQLCustomConstraintRuleCenter() : base("")
        {
        }
    }
}
