/*
 * Maps each TGQLObject to its TGQLMapInfo in one hash table keyed by the object itself. Add
 * replaces any existing entry with a new info at offset 0, so offsets recorded earlier for that
 * object are lost. Find returns null for an object it does not know, and Remove ignores such
 * objects.
 */
using System.Collections;
using Braletor.Common;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	public class TGQLMapInfos
	{
		public void Clear()
		{
			if (_hash != null) {
				_hash.Clear();
			}
		}

		public TGQLMapInfos()
		{
			_hash = new BraletorHashtable();
		}

		~TGQLMapInfos()
		{
			Clear(); 
		}

		public TGQLMapInfo Add(TGQLObject target)
		{
			if (_hash.ContainsKey(target))
				_hash.Remove(target);
			TGQLMapInfo result = new TGQLMapInfo(0);
			_hash.Add(target, result);
			return result;
		}

		/// <summary>
		/// Callers must handle a null result for an object that was never added, or that has been
		/// removed.
		/// </summary>
		public TGQLMapInfo Find(TGQLObject target)
		{
			TGQLMapInfo result;
			if (!_hash.ContainsKey(target))
			{
				result = null;
			}
			else
			{
				result = (_hash[target] as TGQLMapInfo);
			}
			return result;
		}

		public void Remove(TGQLObject target)
		{
			if (_hash.ContainsKey(target))
			{
				_hash.Remove(target);
			}
		}

		private Hashtable _hash;
	}
}
