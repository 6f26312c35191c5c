/*
 * Holds create-modify-rule statements for one table in the base list. Add accepts only that type,
 * and the indexer casts entries back, failing outside 0..Count-1.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLModifyRuleCenter : GQLRuleCenter
    {
        public void Add(TGQLCreateModifyRuleStatement statement)
        {
            DoAdd(statement);
        }

        public TGQLCreateModifyRuleStatement this[int index]
        {
            get{ return _list[index] as TGQLCreateModifyRuleStatement;}
        }

        public GQLModifyRuleCenter(string tableName) : base(tableName) { }
    }
}
