/*
 * Exposes a tree of int keys and object values from TreeMapBase through the .NET IDictionary and
 * ICollection interfaces. The members work on the base's nodes: walks start at _Myhead._Left, step
 * with next_node or prev_node, and stop at _Myhead, which marks the end. _Mysize holds the entry
 * count, and lookups use lower_bound_node, upper_bound_node and find. Every insert goes through
 * insert_node with a GenericPair, and every removal through erase_node. Apart from the public
 * indexer and constructors, the members are explicit interface implementations, reachable only
 * through an interface reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using cliext;
using Microsoft.VisualC.StlClr;

namespace cliext.impl
{
    class IntObjectMap : TreeMapBase, System.Collections.Generic.IDictionary<int, System.Object>, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, System.Object>>
    {
        /// <summary>
        /// Both accessors pass a pair holding only the key to insert_node and then use the node it
        /// returns: get reads that node's value and set stores the new value into it.
        /// </summary>
        public virtual object this[int _Key]
        {
            get
            {
                Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool> a = null;
                insert_node(ref a, new Microsoft.VisualC.StlClr.GenericPair<int, System.Object>(_Key));
                return a.first._Value.second;
            }

            set
            {
                Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool> _Pr = default(Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool>);
                insert_node(ref _Pr, new Microsoft.VisualC.StlClr.GenericPair<int, System.Object>(_Key));
                _Pr.first._Value.second = value;
            }
        }

        /// <summary>
        /// The count is read straight from _Mysize, with no walk.
        /// </summary>
        int System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.Count
        {
            get
            {
                return _Mysize;
            }
        }

        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get
            {
                return false;
            }
        }

        public IntObjectMap(cliext.impl.IntObjectMap _Right)
            : base(_Right)
        {
            
        }

        public IntObjectMap()
        {
            
        }

        /// <summary>
        /// Fills the array backwards, starting at the head and stepping prev_node _Mysize times.
        /// With 3 entries and _First = 2, it writes slots 4, 3 and 2 in that order. The array must
        /// have room from _First through _First + _Mysize - 1.
        /// </summary>
        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.CopyTo(System.Collections.Generic.KeyValuePair<int, System.Object>[] _Dest, int _First)
        {
            int i = _Mysize;
            IntObjectNode p = _Myhead;
            while (0 <= --i)
            {
                p = p.prev_node();
                int first = p._Value.first;
                var second = p._Value.second;
                _Dest[i + _First] = new System.Collections.Generic.KeyValuePair<int, System.Object>(first, second);
            }
        }

        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<int, System.Object>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, System.Object>>.GetEnumerator()
        {

            // Enumeration starts at the head's left node, the same start the other walks use.
            return new IntObjectEnumerator(_Myhead._Left);
        }

        /// <summary>
        /// Both Add overloads discard insert_node's result, so the caller is not told whether a
        /// node was added.
        /// </summary>
        void System.Collections.Generic.IDictionary<int, System.Object>.Add(int _Keyval, System.Object _Mappedval)
        {
            Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool> _Ret = default(Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool>);
            insert_node(ref _Ret, new Microsoft.VisualC.StlClr.GenericPair<int, System.Object>(_Keyval, _Mappedval));
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.Add(System.Collections.Generic.KeyValuePair<int, System.Object> _Kvpair)
        {
            Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool> _Ret = default(Microsoft.VisualC.StlClr.GenericPair<IntObjectNode, bool>);
            insert_node(ref _Ret, new Microsoft.VisualC.StlClr.GenericPair<int, System.Object>(_Kvpair.Key, _Kvpair.Value));
        }

        void System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.Clear()
        {

            clear();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.Contains(System.Collections.Generic.KeyValuePair<int, System.Object> _Kvpair)
        {
            Microsoft.VisualC.StlClr.GenericPair<int, System.Object> _Val = new Microsoft.VisualC.StlClr.GenericPair<int, System.Object>(_Kvpair.Key, _Kvpair.Value);
            IntObjectNode p = _Myhead;
            for (IntObjectNode _Pnode = p._Left; _Pnode != p; _Pnode = _Pnode.next_node())
            {
                if (_Val.Equals(_Pnode._Value))
                    return (true);
            }

            return (false);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.IDictionary<int, System.Object>.Remove(int _Keyval)
        {
            IntObjectNode _Pnode = lower_bound_node(_Keyval);
            int i = 0;

            IntObjectNode _Nextnode = upper_bound_node(_Keyval);
            if (_Pnode != _Nextnode)
            {
                do
                {
                    _Pnode = erase_node(_Pnode);

                    ++i;
                } while (_Pnode != _Nextnode);

                if (i != 0)
                    return (true);
            }

            return (false);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<int, System.Object>>.Remove(System.Collections.Generic.KeyValuePair<int, System.Object> _Kvpair)
        {
            IntObjectNode p = _Myhead;
            for (IntObjectNode _Pnode = p._Left; _Pnode != p; _Pnode = _Pnode.next_node())
            {
                if (_Kvpair.Key.Equals(_Pnode._Value.first) && _Kvpair.Value.Equals(_Pnode._Value.second))
                {
                    erase_node(_Pnode);

                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// Builds a new list by walking from the head's left node to the head. The list is a
        /// separate object, so later inserts or removals do not appear in it.
        /// </summary>
        System.Collections.Generic.ICollection<int> System.Collections.Generic.IDictionary<int, System.Object>.Keys
        {
            get
            {
                IntObjectNode p = default(IntObjectNode);
                IntObjectIterator i = default(IntObjectIterator);
                System.Collections.Generic.List<int> _List = new System.Collections.Generic.List<int>();

                i._Mynode = _Myhead._Left;
                while (true)
                {
                    IntObjectIterator end = new IntObjectIterator() { _Mynode = _Myhead };
                    if (i.equal_to(ref end))
                        break;
                    p = i._Mynode;
                    _List.Add(p._Value.first);
                    i._Mynode = p.next_node();
                }

                return _List;
            }
        }

        /// <summary>
        /// Collects the values in the same walk order as Keys, so position i in both lists belongs
        /// to the same entry.
        /// </summary>
        System.Collections.Generic.ICollection<System.Object> System.Collections.Generic.IDictionary<int, System.Object>.Values
        {
            get
            {
                IntObjectNode p = default(IntObjectNode);
                IntObjectIterator i = default(IntObjectIterator);
                System.Collections.Generic.List<System.Object> _List = new System.Collections.Generic.List<System.Object>();

                i._Mynode = _Myhead._Left;
                while (true)
                {
                    IntObjectIterator end = new IntObjectIterator() { _Mynode = _Myhead };
                    if (i.equal_to(ref end))
                        break;
                    p = i._Mynode;
                    _List.Add(p._Value.second);
                    i._Mynode = p.next_node();
                }

                return _List;
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.IDictionary<int, System.Object>.ContainsKey(int _Keyval)
        {
            IntObjectNode _Pnode = lower_bound_node(_Keyval);
            int i = 0;

            IntObjectNode _Nextnode = upper_bound_node(_Keyval);
            if (_Pnode != _Nextnode)
            {
                do
                {
                    ++i;
                } while ((_Pnode = _Pnode.next_node()) != _Nextnode);

                if (i != 0)
                    return (true);
            }

            return (false);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool System.Collections.Generic.IDictionary<int, System.Object>.TryGetValue(int _Keyval, out System.Object _Mappedval)
        {
            IntObjectIterator _Plist = find(_Keyval);
            IntObjectIterator end = new IntObjectIterator() { _Mynode = _Myhead };
            if (_Plist.equal_to(ref end))
            {	// key not found
                _Mappedval = null;
                return (false);
            }
            else
            {	// key found
                _Mappedval = _Plist._Mynode._Value.second;
                return true;
            }
        }
    };
}
