/*
 * Holds create-delete-rule statements for one table in the base list. Add accepts only that type,
 * and the indexer casts entries back, failing outside 0..Count-1.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLDeleteRuleCenter : GQLRuleCenter
    {
        public void Add(TGQLCreateDeleteRuleStatement statement)
        {
            DoAdd(statement);
        }

        public GQLDeleteRuleCenter(string tableName) : base(tableName) { }

        public TGQLCreateDeleteRuleStatement this[int index]
        {
            get { return _list[index] as TGQLCreateDeleteRuleStatement; }
        }

    }
}
