/*
 * Adds a second collection view over the same tree, typed as GenericPair<int, object>, alongside
 * the KeyValuePair view that IntObjectMap provides. These members reuse the base's node walks,
 * _Mysize, insert_node and erase_node.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using cliext;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext.impl
{
    [DefaultMember("Item")]
    class IntObjectPairSet : IntObjectMap, System.Collections.Generic.ICollection<GenericPair<int, object>>, System.Collections.Generic.IEnumerable<GenericPair<int, object>>
    {

        int System.Collections.Generic.ICollection<GenericPair<int, object>>.Count
        {
            get
            {
                return _Mysize;
            }
        }

        bool System.Collections.Generic.ICollection<GenericPair<int, object>>.IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get
            {
                return false;
            }
        }

        public IntObjectPairSet(cliext.impl.IntObjectPairSet _Right)
           : base(_Right)
        {
        }

        public IntObjectPairSet()
            : base()
        {
        }

        /// <summary>
        /// Fills backwards from the head with prev_node, storing each node's _Value as is. With 2
        /// entries and _First = 0, slot 1 gets the last entry and slot 0 the first.
        /// </summary>
        void System.Collections.Generic.ICollection<GenericPair<int, object>>.CopyTo(GenericPair<int, object>[] _Dest, int _First)
        {
            int i = _Mysize;
            IntObjectNode p = _Myhead;
            while (0 <= --i)
            {
                p = p.prev_node();
                _Dest[i + _First] = p._Value;
            }
        }

        System.Collections.Generic.IEnumerator<GenericPair<int, object>> System.Collections.Generic.IEnumerable<GenericPair<int, object>>.GetEnumerator()
        {
            // Enumeration starts at the head's left node through a TreeEnumerator.
            return new TreeEnumerator<int, GenericPair<int, object>>(_Myhead._Left);
        }

        void System.Collections.Generic.ICollection<GenericPair<int, object>>.Add(GenericPair<int, object> _Val)
        {
            // The caller's pair goes straight to insert_node, and the result is discarded.
            GenericPair<IntObjectNode, bool> _Ret = default(GenericPair<IntObjectNode, bool>);
            insert_node(ref _Ret, _Val);
        }

        void System.Collections.Generic.ICollection<GenericPair<int, object>>.Clear()
        {
            clear();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.ICollection<GenericPair<int, object>>.Contains(GenericPair<int, object> _Val)
        {
            IntObjectNode _Myhead_node = _Myhead;
            for (IntObjectNode _Pnode = _Myhead_node._Left; _Pnode != _Myhead_node; _Pnode = _Pnode.next_node())
            {
                if (_Val.Equals(_Pnode._Value))
                    return (true);
            }
            return (false);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.ICollection<GenericPair<int, object>>.Remove(GenericPair<int, object> _Val)
        {
            IntObjectNode _Myhead_node = _Myhead;
            for (IntObjectNode _Pnode = _Myhead_node._Left; _Pnode != _Myhead_node; _Pnode = _Pnode.next_node())
            {
                if (_Val.first.Equals(_Pnode._Value.first) && _Val.second.Equals(_Pnode._Value.second))
                {
                    erase_node(_Pnode);

                    return (true);
                }
            }
            return (false);
        }
    };
}
