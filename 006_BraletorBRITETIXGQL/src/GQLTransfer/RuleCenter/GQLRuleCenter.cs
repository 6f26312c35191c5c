/*
 * Base store for rule statements kept under a table name. Subclasses append through DoAdd into the
 * shared protected list and read it back with typed indexers. Insertion order is kept, and nulls
 * and duplicates are accepted.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;

namespace Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter
{
    public class GQLRuleCenter
    {
        public string TableName { get; set; }
        protected List<TGQLCreateRuleStatement> _list;

        public int Count
        {
            get { return _list.Count; }
        }

        public GQLRuleCenter(string tableName)
        {
            TableName = tableName;
            _list = new List<TGQLCreateRuleStatement>();
        }
         

        protected void DoAdd(TGQLCreateRuleStatement statement)
        {
            _list.Add(statement);
        }
    }
}
