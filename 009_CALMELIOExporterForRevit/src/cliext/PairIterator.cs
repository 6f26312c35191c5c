/*
 * Walks a doubly linked list whose nodes hold pairs of a Revit element and a GlRecord, in the form
 * of an STL/CLR bidirectional iterator. The iterator is only a node reference. Moving forward or
 * back replaces it with the node's next or previous neighbour, and reads return a reference into
 * the pair stored in the node, so writes through get_ref change the list in place. Validity and
 * equality both go through container(), which follows the node to its list head and that head's
 * owner. Comparing iterators from different containers, or from a detached node, throws
 * ArgumentException instead of returning false.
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
    internal struct PairIterator : IBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>
    {
        public PairIterator(ContainerBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>> _Right)
        {
            // The generic iterator's node handle is cast to a list node; a handle of another kind
            // makes the cast throw InvalidCastException.
            impl.ListNode node = (impl.ListNode)(_Right.get_node());
            _Mynode = node;
        }
        public PairIterator(impl.ListNode _Node)
        {
            _Mynode = _Node; 
        }

        /// <summary>
        /// Writes a new generic iterator on the same node into the caller's variable instead of
        /// returning one.
        /// </summary>
        public void op_Implicit(ref ContainerBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>> a)
        {
            a = new ContainerBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>( _Mynode );
        }

        /// <summary>
        /// A list iterator has no offset, so the bias is 0; the generic equal_to also requires the
        /// right side's bias to be 0.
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
            // Null when the node is null or has no head, which is what makes valid() return false.
            return (_Mynode == null ? null : _Mynode._Head == null ? null : _Mynode._Head._Mycont);
        }
        /// <summary>
        /// Needs a non-null node; stepping from a null node throws NullReferenceException.
        /// </summary>
        public void MoveNext()
        {	// increment iterator
            _Mynode = _Mynode.next_node();
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool equal_to(ref cliext.PairIterator _Right)
        {
            // Equality means the same node, and it is defined only within one container; an
            // invalid left side or a different container throws.
            if ((container() != null)
                && (container() == _Right.container()))
                return ((_Mynode == _Right._Mynode ? true : false));
            else
                throw new ArgumentException();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool equal_to(IInputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>> _Right)
        {
            // The generic form also requires bias 0 on the right, so an iterator that reports an
            // offset never compares equal.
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
        /// Both accessors return a reference to the pair stored in the node, so assigning through
        /// either one changes the list element.
        /// </summary>
        public ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> get_ref()
        {	// return reference to designated object
            return ref _Mynode._Value;
        }

        public void MovePrevious()
        {	// predecrement iterator
            _Mynode = _Mynode.prev_node();
        }

        /// <summary>
        /// Static form of get_ref, used for member access through an iterator variable.
        /// </summary>
        public static ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> op_MemberSelection(ref cliext.PairIterator _Left)
        {	// iterator member selection through pointer
            return ref (_Left._Mynode._Value);
        }
        /// <summary>
        /// Moves the caller's iterator through the ref parameter and returns a copy taken after the
        /// move, since this is a struct.
        /// </summary>
        public static cliext.PairIterator op_Increment(ref cliext.PairIterator _Left)
        {	// preincrement iterator
            _Left._Mynode = _Left._Mynode.next_node();
            return _Left;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(ref cliext.PairIterator _Right)
        {	// test for iterator equality via reference tracking
            return equal_to(ref _Right);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(ref cliext.PairIterator _Right)
        {	// test for iterator inequality via reference tracking
            // Follows equal_to's rules, so iterators from different containers throw here too
            // instead of counting as unequal.
            return (!equal_to(ref _Right) ? true : false);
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
        ref GenericPair<Autodesk.Revit.DB.Element, GlRecord> IOutputIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.get_ref()
        {	// return nonconst reference
            return ref _Mynode._Value;
        }
        void IBidirectionalIterator<GenericPair<Autodesk.Revit.DB.Element, GlRecord>>.prev()
        {	// decrement iterator
            _Mynode = _Mynode.prev_node();
        }
        /// <summary>
        /// The only state; copying the struct copies this reference, so each copy then moves on its
        /// own over the same nodes.
        /// </summary>
        internal impl.ListNode _Mynode;	// pointer to node
    }
}
