/*
 * Collection of index name definitions, each pairing a table name with an index name. ParseText
 * fills it from delimited text as TGQLIndexNameDef items, and every Insert and Add overload ends
 * in DoInsert.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL索引字段集合类
    /// </summary>
    public class TGQLIndexNameDefs : TGQLObjectList
    {
        /// <summary>
        /// Returns null when the list is missing or the index is at or past the end.
        /// </summary>
        public TGQLIndexNameDef this[int index]
        {
            get
            {
                if (list != null && list.Count > index)
                    return list[index] as TGQLIndexNameDef;
                return null;
            }
        }

        /// <summary>
        /// Offset and text are optional, defaulting to 0 and an empty string.
        /// </summary>
        public TGQLIndexNameDefs(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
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
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLIndexNameDef));
        }

        /// <summary>
        /// 插入一个索引名称定义
        /// </summary>
        /// <param name="index">插入位置</param>
        /// <param name="tableName">表名称</param>
        /// <param name="indexName">索引名称</param>
        public void Insert(int index, string tableName, string indexName)
        {

            // The definition is built without owner, map infos or text. Only its table and index
            // names are set before it goes through the item overload of Insert.
            TGQLIndexNameDef item = new TGQLIndexNameDef(null, null, 0, "");
            item.TableName = tableName;
            item.IndexName = indexName;
            Insert(index, item);
        }

        /// <summary>
        /// 插入一个索引名称定义
        /// </summary>
        /// <param name="index">插入位置</param>
        /// <param name="item">索引名称定义</param>
        public void Insert(int index, TGQLIndexNameDef item)
        {
            DoInsert(index, item);
        }

        /// <summary>
        /// 插入一个索引名称定义到集合的尾部
        /// </summary>
        /// <param name="item">索引名称定义</param>
        public void Add(TGQLIndexNameDef item)
        {
            DoInsert(Count, item);
        }

        /// <summary>
        /// 插入一个索引名称定义到集合的尾部
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="indexName">索引名称</param>
        public void Add(string tableName, string indexName)
        {
            // Appending means inserting at Count, so both Add overloads share the insert path.
            Insert(Count, tableName, indexName);
        }
    }
}
