/*
 * Collection of key-value assignments, looked up by key ignoring case. Add works as an upsert: an
 * existing key gets its value replaced, and a new key gets a fresh TGQLKeyValueItem built with the
 * owner and map infos kept from the constructor. ParseText fills the collection from delimited
 * text as TGQLKeyValueItem items. Find, Remove and IndexOf all go through the string indexer.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL赋值字符串集合类
    /// </summary>
    public class TGQLKeyValueItems : TGQLObjectList
    {
        /// <summary>
        /// Copies of the constructor arguments; Add uses the owner and map infos to create new
        /// items.
        /// </summary>
        private TGQLObject _owner;
        private TGQLMapInfos _mapInfos;
        private int _offset;
        private string _gqlText;

        /// <summary>
        /// 从列表中通过索引名返回某个赋值项
        /// </summary>
        /// <param name="keyName">赋值项的名称</param>
        /// <returns>找到的赋值项</returns>
        public override TGQLObject this[string keyName]
        {
            // Returns the first item whose Key matches, or null when none does.
            get
            {
                for (int i = 0; i < list.Count; i++)
                    if ((list[i] as TGQLKeyValueItem).Key.Equals(keyName, StringComparison.OrdinalIgnoreCase))
                        return list[i] as TGQLKeyValueItem;
                return null;
            }
            // Replaces every matching item, not just the first, and does nothing when no key
            // matches. A value that is not a TGQLKeyValueItem is stored as null.
            set
            {
                for (int i = 0; i < list.Count; i++)
                    if ((list[i] as TGQLKeyValueItem).Key.Equals(keyName, StringComparison.OrdinalIgnoreCase))
                        list[i] = value as TGQLKeyValueItem;
            }
        }

        /// <summary>
        /// 从列表中通过索引返回某个KeyValue对象
        /// </summary>
        /// <param name="index">序号值</param>
        /// <returns>找到的参数</returns>
        public new TGQLKeyValueItem this[int index]
        {
            get { return base[index] as TGQLKeyValueItem; }
            set { base[index] = value; }
        }

        /// <summary>
        /// 按名称返回赋值项
        /// </summary>
        /// <param name="keyName">赋值项的名称</param>
        /// <returns>TGQLKeyValueItem类型的值</returns>
        public TGQLKeyValueItem Find(string keyName)
        {
            return this[keyName] as TGQLKeyValueItem;
        }

        public TGQLKeyValueItems(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
            this._owner = owner;
            this._mapInfos = mapInfos;
            this._offset = offset;
            this._gqlText = gqlText;
        }

        /// <summary>
        /// 删除一个属性赋值
        /// </summary>
        /// <param name="propName">属性的名称，不区分大小写</param>
        public void Remove(string propName)
        {
            // Looks the key up twice and removes only the first match.
            if (this[propName] != null)
                list.Remove(this[propName]);
        }

        /// <summary>
        /// 添加一个属性赋值，如果该属性已赋值过则修改其值
        /// </summary>
        /// <param name="key">属性的名称，不区分大小写</param>
        /// <param name="sValue">属性的值</param>
        public void Add(string key, string sValue)
        {
            if (this[key] == null)
            {
                // New items get offset 0 and empty text, and are added straight to the list rather
                // than through DoInsert.
                TGQLKeyValueItem item = new TGQLKeyValueItem(_owner, _mapInfos, 0, "");
                item.Key = key;
                item.Value = sValue;
                list.Add(item);
            }
            else
                (this[key] as TGQLKeyValueItem).Value = sValue;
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
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLKeyValueItem));
        }

        /// <summary>
        /// 查找某个子项的序号值
        /// </summary>
        /// <param name="AKey">子项的名称</param>
        /// <returns>序号值，如果查找不到则返回-1</returns>
        public int IndexOf(string AKey)
        {
            TGQLKeyValueItem item = Find(AKey);
            // Returns the found item's own Index value rather than a position counted here.
            if (item != null)
                return item.Index;
            else
                return -1;
        }
    }
}
