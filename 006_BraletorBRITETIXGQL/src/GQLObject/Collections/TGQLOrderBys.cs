/*
 * Collection of ORDER BY items, parsed from delimited text as TGQLOrderBy objects and looked up by
 * expression text. Add and Insert both end in DoInsert.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL排序集合类
    /// </summary>
    public class TGQLOrderBys : TGQLObjectList
    {
        public TGQLOrderBy this[int AIndex]
        {
            get
            {
                // An out-of-range index is passed to the underlying list unchecked.
                return list[AIndex] as TGQLOrderBy;
            }
        }

        public TGQLOrderBys(TGQLObject owner,TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            :base(owner, mapInfos, offset, gqlText)
        {
            
        }

        /// <summary>
        /// 追加一个排序项
        /// </summary>
        /// <param name="item">排序项</param>
        public void Add(TGQLOrderBy item)
        {
            // Appends by inserting at the current end.
            Insert(list.Count, item);
        }

        /// <summary>
        /// 获取某个排序字段的索引，若是没有则返回-1
        /// </summary>
        /// <param name="expression">排序字段，可以是别名或是完整形式的字段名</param>
        /// <returns>序号值</returns>
        public int IndexOf(string expression)
        {
            for (int i = 0; i < Count; i++)
            {
                // Compares the whole expression text ignoring case. A match therefore needs the
                // same form as the stored item, alias or full name. The first match wins.
                if (expression.ToLower().Equals(this[i].Expr.Expression.ToLower()))
                {
                    return i;
                }
            }
            return -1;
        }


        public void Insert(int index, TGQLOrderBy item)
        {
            this.DoInsert(index, item);
        }

        /// <summary>
        /// 从GQL文本中解析出结果
        /// </summary>
        /// <param name="gqlText">GQL文本类型</param>
        /// <param name="mapInfos">Map信息集合</param>
        /// <param name="offset">文本在原文本中的偏移量</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLOrderBy));
        }
    }
}
