/*
 * Case-insensitive Hashtable built by rewriting keys rather than by a comparer: every overridden
 * member passes its key through ChangeKey and then calls the base member, so stored keys and
 * lookup keys go through the same normalization. A null key becomes a fixed sentinel string and
 * string keys are upper-cased, so Add("abc", 1) followed by this["ABC"] returns 1.
 */
using System;
using System.Collections.Generic;

namespace Braletor.Common
{
    public class BraletorHashtable : System.Collections.Hashtable
    {

        /// <summary>
        /// 不区分key大小写的Hashtable。
        /// 解决Hashtable无法灵活设置IHashCodeProvider和IComparer的问题
        /// </summary>

        private const string conNullKey = "4A20C291-03F6-45A5-AE6F-7504D996251B"; //值为Null的Key

        public BraletorHashtable() : base() { }
        public BraletorHashtable(System.Collections.IEqualityComparer comparer) : base(comparer) { }

        /// <summary>
        /// Null is replaced first, so the sentinel itself is also upper-cased; non-string keys pass
        /// through unchanged. ToUpper uses the current culture.
        /// </summary>
        private Object ChangeKey(Object key)
        {
            if (key == null)
            {
                key = BraletorHashtable.conNullKey;
            }
            if (key is String)
            {
                key = key.ToString().ToUpper();
            }
            return key;
        }

        public override void Add(Object key, Object value)
        {
            key = ChangeKey(key);
            // Indexer assignment, so adding an existing key overwrites its value instead of
            // throwing.
            base[key] = value;
        }

        public override bool Contains(Object key)
        {
            key = ChangeKey(key);
            return base.Contains(key);
        }

        public override bool ContainsKey(Object key)
        {
            key = ChangeKey(key);
            return base.ContainsKey(key);
        }

        public override Object this[Object key]
        {
            get
            {
                key = ChangeKey(key);
                return base[key];
            }
            set
            {
                key = ChangeKey(key);
                base[key] = value;
            }
        }

        protected override Int32 GetHash(Object key)
        {
            key = ChangeKey(key);
            return base.GetHash(key);
        }

        protected override Boolean KeyEquals(Object item, Object key)
        {
            key = ChangeKey(key);
            return base.KeyEquals(item, key);
        }

        public override void Remove(Object key)
        {
            key = ChangeKey(key);
            base.Remove(key);
        }
    }
}
