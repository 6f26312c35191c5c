/*
 * Holds create-insert-rule statements for one table in the base list. Add accepts only that type,
 * and the indexer casts entries back, failing outside 0..Count-1.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLInsertRuleCenter : GQLRuleCenter
    {
        public void Add(TGQLCreateInsertRuleStatement statement)
        {
            DoAdd(statement);
        }

        public TGQLCreateInsertRuleStatement this[int index]
        {
            get { return _list[index] as TGQLCreateInsertRuleStatement; }
        }

        public GQLInsertRuleCenter(string tableName) : base(tableName)
        { }
    }
}
