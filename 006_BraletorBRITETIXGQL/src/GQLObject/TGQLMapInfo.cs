/*
 * Records source offsets for one GQL object. The main offset is stored under the empty property
 * name, and a table of per-property offsets is created the first time one is set. GetOffset
 * returns the main offset for an empty name, and otherwise returns the stored offset for that
 * name, or 0 if none was set. SetOffset adds a new entry or overwrites an existing one.
 */
using System.Collections;
using Braletor.Common;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>TGQLMapInfo类用于标记GQL语句对象每个属性在GQL解析树的偏移量，方便把GQL语法树的
	/// 位置信息和GQL脚本源码进行对应，这对于快速克隆对象或查找GQL语法错误具有很大的帮助。
	/// 标记属性是TGQLObject类的私有属性_mapInfo，并通过TGQLMapInfos类保存属性标记类TGQLMapInfo。
	/// TGQLObject类派生的GQL语句对象类都具有此属性，通过重载GetMapInfo方法可使子句可以标记。
	/// </summary>
	public class TGQLMapInfo
	{
		private int _offset;
		public int GetOffset(string propName)
		{
			int result = 0;
			if (propName == "") {
				result = _offset;
			}
			else if (_propOffset == null) {
				result = 0;
			} else {
				for (int I = 0; I < _propOffset.Keys.Count; I++) {
					if (_propOffset[propName] != null) {
						result = (int)_propOffset[propName]; break;
					}
				}
			}
			return result;
		}

		public void SetOffset(string propName, int value)
		{
			if (propName == "") {
				_offset = value; return;
			}
			// The table is created only when the first per-property offset is set.
			if (_propOffset == null) {
				_propOffset = new BraletorHashtable();
			}
			if (!_propOffset.ContainsKey(propName)) {
				_propOffset.Add(propName, value);
			} else {
				_propOffset[propName] = value;
			}
		}

		public TGQLMapInfo(int offset)
		{
			_offset = offset;
		}

		~TGQLMapInfo()
		{
			if (_propOffset != null) {
				_propOffset = null;
			}
		}

		private Hashtable _propOffset;
	}
}
