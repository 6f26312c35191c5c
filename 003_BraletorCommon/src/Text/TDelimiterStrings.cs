/*
 * Keeps an ordered list of substrings and converts between that list and one string joined by a
 * single delimiter character. The AsString setter splits text into items, and Add, Insert and the
 * indexer setter apply the same trim and skip-empty rules chosen in the constructor. ToString
 * joins the items with the current delimiter. The List property returns the internal list itself,
 * so changes made through it skip trimming and filtering.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Braletor.Common.Text
{
    /// <summary>
    /// 分隔符分隔的字符窜对象，该类用于为分隔符作为字符串的组织。
    /// 如“甲;乙;丙”
    /// </summary>
    public class TDelimiterStrings
    {
        private List<string> _items;
        private bool _trimItem;
        private bool _ignoreEmptyItem;
        /// <summary>
        /// Changing this later does not re-split stored items; only ToString uses the new value, so
        /// items "a","b" become "a,b" after switching to ','.
        /// </summary>
        private char _delimiter = ';';

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="delimiter">分隔符，默认分隔符为 ; </param>
        /// <param name="trimItem">true:自动去掉前后的空格</param>
        /// <param name="ignoreEmptyItem">true:自动忽略空值</param>
        public TDelimiterStrings(char delimiter = ';', bool trimItem = true, bool ignoreEmptyItem = true)
        {
            this._delimiter = delimiter;
            this._trimItem = trimItem;
            this._ignoreEmptyItem = ignoreEmptyItem;
            this._items = new List<string>();
        }

        /// <summary>
        /// 设置、返回分空符
        /// </summary>
        public char Delimiter
        {
            get { return _delimiter; }
            set { _delimiter = value; }
        }

        /// <summary>
        /// 获取、设置子字符窜读写索引器。注，索引值范围外读会返回 null.
        /// 注，如果设置值为空，且_ignoreEmptyItem为true,则本项被自动移除。
        /// </summary>
        /// <param name="index">索引号</param>
        /// <value>子字符窜，如果索引器溢出，读会返回 null.</value>
        public string this[int index]
        {
            get
            {
                // An out-of-range read yields null instead of throwing, so callers can probe past
                // the end.
                if (index < 0 || index >= _items.Count)
                    return null;
                return _items[index];
            }
            set
            {
                // Null is never trimmed; with _ignoreEmptyItem false a null value is stored as is.
                if (value != null && this._trimItem) 
                    value = value.Trim();
                // A value that is empty after trimming, such as "  ", deletes the slot instead of
                // storing it, which shifts every later item down by one.
                if (_ignoreEmptyItem && string.IsNullOrEmpty(value))
                    this.RemoveAt(index);
                else
                {
                    this._items[index] = value;        // 如果索引溢出会出错
                }
            }
        }

        /// <summary>
        /// 返回字符窜列表对象
        /// </summary>
        public List<string> List
        {
            get { return this._items; }
        }

        /// <summary>
        /// 返回子字符串的数量
        /// </summary>
        public int Count
        {
            get { return this._items.Count; }
        }

        /// <summary>
        /// 设置、返回合成完整的被分隔符分隔的字符窜
        /// </summary>
        public string AsString
        {
            get { return this.ToString(); }
            set
            {
                // The old items are cleared first, so a null or empty value leaves the list empty.
                _items.Clear();
                if (string.IsNullOrEmpty(value))
                    return;
                // With default settings, " a ;; b" splits into " a ", "" and " b", which trim to
                // "a", "" and "b"; the empty piece is skipped, leaving two items.
                string[] als = value.Split(_delimiter);
                foreach (string s in als)
                {
                    string str = s;
                    if (_trimItem)
                        str = str.Trim();
                    if (_ignoreEmptyItem && string.IsNullOrEmpty(str))
                        continue;
                    _items.Add(str);
                }
            }
        }
        #region Method

        /// <summary>
        /// 添加子字符串到末尾。相当于 Insert(-1, item);
        /// </summary>
        /// <param name="item">字符串</param>
        public void Add(string item)
        {
            // Routing through Insert applies the same trim and skip-empty rules as every other
            // entry path.
            this.Insert(-1, item);
        }

        /// <summary>
        /// 在指定的位置插入子字符串.
        /// 注，如果设置值为空，且_ignoreEmptyItem为true,则本项被忽略。
        /// </summary>
        /// <param name="index"> index = -1 意味着添加到末尾</param>
        /// <param name="item">字符串</param>
        public void Insert(int index, string item)
        {
            if (item != null && this._trimItem)
                item = item.Trim();
            if (this._ignoreEmptyItem && string.IsNullOrEmpty(item))
                return;
            // -1 is the append marker; any other index goes to List.Insert, which accepts 0
            // through Count.
            if (index == -1)
            {
                this._items.Add(item);
                return;
            }
            this._items.Insert(index, item);
        }

        /// <summary>
        /// 移除一个子字符串
        /// </summary>
        /// <param name="item">字符串</param>
        public void Remove(string item)
        {
            // Only the first equal item is removed, and the argument is not trimmed, so " a " does
            // not match a stored "a".
            this._items.Remove(item);
        }

        /// <summary>
        /// 按索引移除一个子字符串
        /// </summary>
        /// <param name="index">索引号</param>
        public void RemoveAt(int index)
        {
            this._items.RemoveAt(index);
        }

        /// <summary>
        /// 清除所有的子字符窜
        /// </summary>
        public void Clear()
        {
            this._items.Clear();
        }

        /// <summary>
        /// 搜索索引值，如果没找到则返回-1
        /// </summary>
        /// <param name="item">欲搜索的子字符呀</param>
        /// <returns></returns>
        public int IndexOf(string item)
        {
            return this._items.IndexOf(item);
        }

        /// <summary>
        /// 是否包含某子字符窜
        /// </summary>
        /// <param name="item">欲搜索的子字符窜</param>
        /// <returns>true:包含</returns>
        public bool Exist(string item)
        {
            // The == operator gives an ordinal, case-sensitive match; unlike IndexOf it only
            // reports presence.
            return this._items.Exists(delegate(string t) { return t == item; });
        }

        /// <summary>
        /// 添加所有列表
        /// </summary>
        /// <param name="sourceDelimiterStrings"> 所有子列表</param>
        public void AppendFrom(TDelimiterStrings sourceDelimiterStrings)
        {
            // Each source item passes through Add, so this instance's trim and empty rules apply
            // again.
            foreach (string s in sourceDelimiterStrings._items)
            {
                this.Add(s);
            }
        }

        /// <summary>
        /// 添加一个<see cref="List{T}"/>的字符串列表
        /// </summary>
        /// <param name="collection">字符串对象列表<see cref="List{T}"/></param>
        public void AppendFrom(IEnumerable<string> collection)
        {
            // A null collection is treated as nothing to add.
            if (collection == null)
                return;
            foreach (string s in collection)
            {
                this.Add(s);
            }
        }

        /// <summary>
        /// 转换由分隔符拼接的字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.Count; ++i)
            {
                // The delimiter goes before every item but the first, so items "x","y","z" give
                // "x;y;z" with no trailing delimiter.
                if (i > 0)
                    sb.Append(this._delimiter);
                // A stored null appends nothing, so it appears as an empty field between
                // delimiters.
                sb.Append(this[i]);
            }
            return sb.ToString();
        }

        #endregion

    }
}
