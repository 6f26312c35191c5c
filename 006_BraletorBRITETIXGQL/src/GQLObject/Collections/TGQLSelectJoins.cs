/*
 * Collection of join definitions. Joins are added and inserted through DoInsert and laid out by
 * the base class text handling, using the two overrides below.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL连接定义集合类
    /// </summary>
    public class TGQLSelectJoins : TGQLObjectList
    {
        public new TGQLSelectJoin this[int index]
        {
            get
            {
                TGQLSelectJoin result = list[index] as TGQLSelectJoin;
                return result;
            }
        }

        public TGQLSelectJoins(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            :base(owner, mapInfos, offset, gqlText)
        {
        }

        public void Add(TGQLSelectJoin item)
        {
            Insert(list.Count, item);
        }

        /// <summary>
        /// These two overrides give the base class the null character as delimiter and turn on one
        /// item per line.
        /// </summary>
        protected override char Delimiter()
        {
            return '\0';
        }

        public void Insert(int index, TGQLSelectJoin item)
        {
            DoInsert(index, item);
        }

        protected override bool ItemNewLine()
        {
            return true;
        }
    }
}
