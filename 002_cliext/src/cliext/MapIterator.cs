using System;
using System.Collections.Generic;

using cliext.impl;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext
{
    /// <summary>
    /// Bidirectional iterator over the tree nodes of a map from keys to geometry lists.
    /// </summary>
    internal struct MapIterator
        : IBidirectionalIterator<GenericPair<ulong, List<GeoPool.Geo>>> 
    {
        #region Private fields

        /// <summary>
        /// The head node marks both ends of the sequence. A null node makes container() return
        /// null, so the iterator is not valid.
        /// </summary>
        internal TreeNode _Mynode;

        #endregion

        #region Public methods

        /// <summary>
        /// Construct iterator
        /// </summary>
        /// <param name="_Node"></param>
        public MapIterator(TreeNode _Node)
        {	// construct from node
        this._Mynode = _Node;
        }

		/// <summary>
		/// Returns the bias.
		/// </summary>
        /// <returns></returns>
		public int get_bias()
		{	// get container iterator bias
            // Tree iterators have no offset within a node, so the bias is always 0.
            return 0;
		}

		/// <summary>
		/// Returns the node the iterator points to.
		/// </summary>
        /// <returns></returns>
		public object get_node()
		{	// get container iterator node
            return _Mynode;
		}

		/// <summary>
		/// Returns whether the iterator belongs to a container.
		/// </summary>
        /// <returns></returns>
		public bool valid()
		{	// test if container iterator is valid
			// Only a node that reaches a head node with its container set counts as valid.
			return (container() != null);
		}

		/// <summary>
		/// Returns the container of the node, taken from its head node.
		/// </summary>
        /// <returns></returns>
		public object container()
		{	// get container iterator
			// The head node is the one whose _Mycont is set. Both a missing node and a missing
			// head give null.
			TreeNode _Head = this._Mynode == null ? null : this._Mynode._Head;
			return _Head == null ? null : _Head._Mycont;
		}

		/// <summary>
		/// Move to the next node.
		/// </summary>
		public void next()
		{	// increment iterator
			// Throws if the iterator is on the head or on a detached node, or if _Mynode is null.
			this._Mynode = this._Mynode.next_node();
		}

		/// <summary>
		/// Checks whether it points to the same node.
		/// </summary>
		/// <param name="_Right"></param>
        /// <returns></returns>
		public bool equal_to(IInputIterator<GenericPair<ulong, List<GeoPool.Geo>>> _Right)
		{	// test for iterator equality
            // Iterators from different containers, or from no container, cannot be compared, so
            // this throws rather than returning false.
            if (this.container() != null && this.container() == _Right.container())
            {
                // Equality is node identity. Two nodes holding equal keys still count as
                // different.
                return (this.get_bias() == _Right.get_bias()
                    && (object)this._Mynode == _Right.get_node());
            }
			else
				throw new ArgumentException();
		}
        
		/// <summary>
        /// Returns a reference to the element of the current node.
		/// </summary>
		/// <returns></returns>
		public ref GenericPair<ulong, List<GeoPool.Geo>> get_cref()
		{
			// return a reference to the element
			return ref this._Mynode._Value;
		}

		/// <summary>
		/// Move to the previous node.
		/// </summary>
		public void prev()
		{	// decrement iterator
			// From the head this moves to the largest node. From the smallest node it throws, and
			// it never wraps around.
			this._Mynode = this._Mynode.prev_node();
		}

        //---- privates ----:
        int IBaseIterator<GenericPair<ulong, List<GeoPool.Geo>>>.get_bias()
		{
            return 0;
		}

        object IBaseIterator<GenericPair<ulong, List<GeoPool.Geo>>>.get_node()
		{	// get container iterator node
			return (this._Mynode);
		}

        bool IBaseIterator<GenericPair<ulong, List<GeoPool.Geo>>>.valid()
		{	// test if container iterator is valid
			return (this.container() != null); 
		}

        object IBaseIterator<GenericPair<ulong, List<GeoPool.Geo>>>.container()
		{	// get container iterator
			return (this.container());
		}

        void IBaseIterator<GenericPair<ulong, List<GeoPool.Geo>>>.next()
		{	// increment iterator
			this._Mynode = this._Mynode.next_node();
		}

        bool IInputIterator<GenericPair<ulong, List<GeoPool.Geo>>>.equal_to(IInputIterator<GenericPair<ulong, List<GeoPool.Geo>>> _Right)
        {	// test for iterator equality
			return this.equal_to(_Right);
        }

        ref GenericPair<ulong, List<GeoPool.Geo>> IInputIterator<GenericPair<ulong, List<GeoPool.Geo>>>.get_cref()
        {
            // return a reference to the element
            return ref this._Mynode._Value;
        }

        /// <summary>
        /// Map elements can only be read through this iterator; write access always throws.
        /// </summary>
        ref GenericPair<ulong, List<GeoPool.Geo>> IOutputIterator<GenericPair<ulong, List<GeoPool.Geo>>>.get_ref()
        {
            throw new InvalidOperationException();
        }

        void IBidirectionalIterator<GenericPair<ulong, List<GeoPool.Geo>>>.prev()
        {	// decrement iterator
			this._Mynode = this._Mynode.prev_node();
        }
        #endregion
    }
}
