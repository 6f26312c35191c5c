/*
 * Iterates the same list of element and GlRecord pairs as PairIterator, but refuses writes made
 * through the generic output interface. It holds only a node reference and steps with next_node
 * and prev_node. Validity and equality are checked through the list head's owning container, and
 * comparing iterators from different containers throws ArgumentException. get_cref still returns a
 * reference into the node for reading.
 */
using System;
using cliext;
using Autodesk.Revit.DB.Architecture;
using Braletor.BRITETIX.Core;
using Autodesk.Revit;
using Braletor.BRITETIX.Graph;
using Autodesk.Revit.UI;
using CALMELIOExporterForRevit;
using Microsoft.VisualC.StlClr.Generic;
using System.Runtime.InteropServices;

#pragma warning disable 414

namespace cliext
{
    internal struct ReadOnlyPairIterator : IBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>
    {
        public ReadOnlyPairIterator(impl.ListNode _Node)
        {
            _Mynode = _Node; 
        }
        /// <summary>
        /// No offset for a list position; equal_to requires the other iterator's bias to be 0 as
        /// well.
        /// </summary>
        public int get_bias()
        {
            return (0);
        }
        public object get_node()
        {	// return current node handle
            return (_Mynode);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool valid()
        {
            return (container() == null ? false : true);
        }
        public object container()
        {	// return container
            // Null when the node is null or has no head, which makes valid() return false.
            return (_Mynode == null ? null : _Mynode._Head == null ? null : _Mynode._Head._Mycont);
        }
        public void MoveNext()
        {
            _Mynode = _Mynode.next_node();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool equal_to(IInputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>> _Right)
        {	// test for iterator equality
            // Equal only for the same node in the same container; a missing container or a
            // container mismatch throws instead of returning false.
            if ((container() != null)
                && (container() == _Right.container()))
                return ((0 == _Right.get_bias() && _Mynode == _Right.get_node()
                    ? true : false));
            else
                throw new ArgumentException();
        }
        public ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> get_cref()
        {	// return reference to designated object
            return ref _Mynode._Value;
        }

        /// <summary>
        /// Needs a non-null node; stepping from a null node throws NullReferenceException.
        /// </summary>
        public void MovePrevious()
        {	// predecrement iterator
            _Mynode = _Mynode.prev_node();
        }

        int IBaseIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.get_bias()
        {	// return stream pointer
            return (0);
        }
        object IBaseIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.get_node()
        {	// return current node handle
            return (_Mynode);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IBaseIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.valid()
        {	// test for valid iterator
            return (container() == null ? false : true);
        }
        object IBaseIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.container()
        {	// return container
            return (container());
        }
        void IBaseIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.next()
        {	// increment iterator
            _Mynode = _Mynode.next_node();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IInputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.equal_to(IInputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>> _Right)
        {	// test for iterator equality
            return (equal_to(_Right));
        }
        ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> IInputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.get_cref()
        {	// return reference
            return ref _Mynode._Value;
        }
        /// <summary>
        /// Writing through the output interface throws InvalidOperationException, which is what
        /// keeps this iterator read-only.
        /// </summary>
        ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> IOutputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.get_ref()
        {	// return nonconst reference
            throw new InvalidOperationException();
        }
        void IBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.prev()
        {	// decrement iterator
            _Mynode = _Mynode.prev_node();
        }
        /// <summary>
        /// The only state; each copy of the struct moves independently over the same shared nodes.
        /// </summary>
        internal impl.ListNode _Mynode;	// pointer to node
    }

}
