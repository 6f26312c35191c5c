/*
 * Collection of index fields parsed from delimited text. After the base ParseText runs, the base
 * DoParseDelimitedText turns each piece into a TGQLIndexField.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL索引字段集合类
    /// </summary>
    public class TGQLIndexFields : TGQLObjectList
    {
        /// <summary>
        /// Returns null instead of throwing when the list is missing or the index is at or past the
        /// end.
        /// </summary>
        public TGQLIndexField this[int index]
        {
            get
            {
                if (list != null && list.Count > index)
                    return list[index] as TGQLIndexField;
                return null;
            }
        }

        public TGQLIndexFields(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// Appends by inserting at Count, so additions go through DoInsert.
        /// </summary>
        public void Add(TGQLIndexField item)
        {
            Insert(Count, item);
        }

        public void Insert(int index, TGQLIndexField item)
        {
            DoInsert(index, item);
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
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLIndexField));
        }
    }
}
