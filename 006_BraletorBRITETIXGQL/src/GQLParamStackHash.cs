/*
 * Keeps a scoped table that maps parameter names to GEPDataType, where a name can be declared
 * again in an inner scope and the newest declaration wins. Add pushes a type onto the front of the
 * name's list, Mark records how many entries each name has, and Remove rolls back to the latest
 * record. Mark and Remove therefore have to be called in pairs, like entering and leaving a scope.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL
{
    public class GQLParamStackHash
    {
        private bool _caseSensitive;
        /// <summary>
        /// For each name, the list of declared types with the newest at index 0.
        /// </summary>
        private Dictionary<string, List<GEPDataType>> _dic = new Dictionary<string, List<GEPDataType>>();
        /// <summary>
        /// Stack of snapshots; each maps every name that existed at Mark time to its entry count
        /// then.
        /// </summary>
        private List<Dictionary<string, int>> _mark = new List<Dictionary<string, int>>();

        public GQLParamStackHash(bool caseSensitive = false)
        {
            _caseSensitive = caseSensitive;
        }

        public bool ContainsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            if (_caseSensitive == false)
                key = key.ToLower();

            // A name whose list is empty counts as absent.
            if (_dic.ContainsKey(key) && _dic[key].Count > 0)
                return true;

            return false;
        }

        public void Mark()
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach (KeyValuePair<string, List<GEPDataType>> item in _dic)
            {
                dic.Add(item.Key, item.Value.Count);
            }
            _mark.Add(dic);
        }

        public void Remove()
        {
            // Without a prior Mark there is nothing to roll back to, so the call is ignored.
            if (_mark.Count < 1)
                return;

            Dictionary<string, int> broder = _mark[_mark.Count - 1];
            // The keys are copied to an array because the loop removes entries from _dic while
            // walking them.
            string[] keys = new string[_dic.Keys.Count];
            _dic.Keys.CopyTo(keys, 0);
            foreach (string key in keys)
            {
                // Names first added after the snapshot are dropped entirely.
                if (!broder.ContainsKey(key))
                {
                    _dic.Remove(key);
                }
                else
                {
                    int count = broder[key];
                    // Newer entries sit at the front, so trimming from index 0 restores the
                    // snapshot count. Example: snapshot {"@a": 1}, then Add("@a", X) makes the
                    // list [X, old]; RemoveRange(0, 2 - 1) leaves [old].
                    _dic[key].RemoveRange(0, _dic[key].Count - count);
                }
            }

            _mark.RemoveAt(_mark.Count - 1);
        }

        public void Add(string key, GEPDataType value)
        {
            if (string.IsNullOrEmpty(key))
                return;

            if (_caseSensitive == false)
                key = key.ToLower();

            List<GEPDataType> list;

            if (_dic.ContainsKey(key))
            {
                list = _dic[key];

                // Inserting at index 0 makes the indexer return this newest type until Remove
                // trims it.
                list.Insert(0, value);
            }
            else
            {
                list = new List<GEPDataType> { value };
                _dic.Add(key, list);
            }
            return;
        }

        public void Clear()
        {
            // Also drops the snapshots, so a later Remove does nothing until Mark is called again.
            _dic.Clear();
            _mark.Clear();
        }

        /// <summary>
        /// Returns the innermost (newest) type for the name, or Unknown for a null or empty key, an
        /// unknown name, or an empty list.
        /// </summary>
        public GEPDataType this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                    return GEPDataType.Unknown;

                if (_caseSensitive == false)
                    key = key.ToLower();

                if (!_dic.ContainsKey(key))
                    return GEPDataType.Unknown;

                List<GEPDataType> list = _dic[key];
                if (list != null && list.Count > 0)
                    return list[0];
                else
                    return GEPDataType.Unknown;
            }
        }

    }
}
