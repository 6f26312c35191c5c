/*
 * Table-scoped list of create-constraint-rule statements built on GQLRuleCenter. Add accepts only
 * that statement type. The indexer casts entries back with as and fails for an index outside
 * 0..Count-1.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLConstraintRuleCenter : GQLRuleCenter
    {
        public void Add(TGQLCreateConstraintRuleStatement statement)
        {
            DoAdd(statement);
        }

        public TGQLCreateConstraintRuleStatement this[int index]
        {
            get { return _list[index] as TGQLCreateConstraintRuleStatement; }
        }

        public GQLConstraintRuleCenter(string tableName) : base(tableName)
        { }
    }
}
