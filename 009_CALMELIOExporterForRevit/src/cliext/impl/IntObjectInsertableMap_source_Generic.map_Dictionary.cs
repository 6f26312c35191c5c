/*
 * Adds a pair factory and an iterator-returning insert on top of IntObjectPairSet. insert unpacks
 * the KeyValueBox into a GenericPair and inserts it through insert_node. It wraps the node that
 * insert_node returns in an IntObjectIterator and pairs it with insert_node's bool in _Ret.
 */
using System.Reflection;
using cliext;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext.impl
{
    [DefaultMember("Item")]
    class IntObjectInsertableMap : IntObjectPairSet
    {
        static public Microsoft.VisualC.StlClr.GenericPair<int, object> make_value(int _Key, object _Mapped)
        {
            return new Microsoft.VisualC.StlClr.GenericPair<int, object>(_Key, _Mapped);
        }


        public IntObjectInsertableMap(cliext.impl.IntObjectInsertableMap _Right)
           : base(_Right)
        {
        }

        public IntObjectInsertableMap()
            : base()
        {
        }

        /// <summary>
        /// _Ret is replaced with a new pair rather than filled in, so whatever value it held on
        /// entry is ignored.
        /// </summary>
        public void insert(ref Microsoft.VisualC.StlClr.GenericPair<IntObjectIterator, bool> _Ret, KeyValueBox _Val)
        {
            Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool> _Ret2 = null;
            int a = _Val.first;
            object b = _Val.second;
            insert_node(ref _Ret2, new Microsoft.VisualC.StlClr.GenericPair<int, object>(a, b));

            IntObjectIterator _temp = new IntObjectIterator();
            _temp._Mynode = _Ret2.first;
            _Ret = new Microsoft.VisualC.StlClr.GenericPair<IntObjectIterator, bool>(_temp, _Ret2.second);
            return;
        }
    };
}
