/* _Tree.cs header */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections;
using System.Collections.Generic;

using CPTA = System.Runtime.InteropServices.CallingConvention;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext.impl
{
    /// <summary>
    /// Tree node of a map from keys to geometry lists.
    /// </summary>
    internal class TreeNode : INode<GenericPair<ulong, List<GeoPool.Geo>>>
    {
        /// <summary>
        /// Only the head node holds a container; is_head depends on this field alone.
        /// </summary>
        public IBidirectionalContainer<GenericPair<ulong, List<GeoPool.Geo>>> _Mycont;

        public TreeNode _Head;
        
        public TreeNode _Left;
        
        public TreeNode _Parent;
        
        public TreeNode _Right;
        
        public GenericPair<ulong, List<GeoPool.Geo>> _Myval;
        
        /// <summary>
        /// Red/black colour of the node; which value means which colour is not set here.
        /// </summary>
        public sbyte _Color;

        public TreeNode()
		{	// construct
		}

		public TreeNode(TreeNode _Larg, TreeNode _Parg, TreeNode _Rarg, TreeNode _Harg, GenericPair<ulong, List<GeoPool.Geo>> _Val, sbyte _Carg)
		{	// construct
            // Nodes are created without a container, so a new node never counts as a head.
            _Mycont = null;
			_Head = _Harg;
			_Left = _Larg;
			_Parent = _Parg;
			_Right = _Rarg;
			_Myval = _Val;
			_Color = _Carg;
		}

		public IBidirectionalContainer<GenericPair<ulong, List<GeoPool.Geo>>> container()
		{	
			TreeNode _Head = this._Head;
			return (_Head == null ? null : _Head._Mycont);
		}

        public bool is_head() { return (this._Mycont != null); }

		public TreeNode max_node()
		{	// return node with maximum value in subtree
            TreeNode _Node = this;
            // The head stands in for empty child links, so this walk stops at the first right link
            // that leads to the head.
            while (!_Node._Right.is_head())
			_Node = _Node._Right;
			return (_Node);
		}

		public TreeNode min_node()
		{	// return node with minimum value in subtree
            TreeNode _Node = this;
            while (!_Node._Left.is_head())
			_Node = _Node._Left;
			return (_Node);
		}

		public TreeNode next_node()
		{	// return next node in ascending order
			// The head cannot move forward, and neither can a node that is not attached to a tree.
			if (this == this._Head || this._Head == null)
				throw new InvalidOperationException();

            if (!(this._Right).is_head())

			return ((this._Right).min_node());
			else
			{	// _Myhead->_Right is nil
			TreeNode _P;
			TreeNode _Pnode = this;
			// Climb while we came from a right child. Reaching the head means this was the largest
			// node, so the head is returned as the end position.
			while (!(_P = _Pnode._Parent).is_head() && _Pnode == _P._Right)
				_Pnode = _P;
			return (_P);
			}
		}

		public TreeNode prev_node()
		{	// return previous node in ascending order
		if (this._Head == null)
			throw new InvalidOperationException();
        else if (this.is_head())
            return (this._Right);
		TreeNode _L = this._Left;
		if (!_L.is_head())
			return (_L.max_node());
		else
		{	// _Myhead->_Right is nil
			TreeNode _P;
			TreeNode _Pnode = this;
			while (!(_P = _Pnode._Parent).is_head() && _Pnode == _P._Left)
				_Pnode = _P;
			// No left ancestor means this is the smallest node; moving before it is an error, not
			// a wrap to the head.
			if (_P.is_head())
				throw new InvalidOperationException();
			return (_P);
		}
		}

        /// <summary>
        /// The stored value; only a node other than the head holds one.
        /// </summary>
        public virtual ref GenericPair<ulong, List<GeoPool.Geo>> _Value
        {
            get
            {
                // The head and detached nodes hold no usable value, so reading it throws.
                if (this != this._Head && this._Head != null)
                    return ref _Myval;
                throw new InvalidOperationException();
            }
        }

        IBidirectionalContainer<GenericPair<ulong, List<GeoPool.Geo>>> INode<GenericPair<ulong, List<GeoPool.Geo>>>.container()
        {
            return container();
        }

        bool INode<GenericPair<ulong, List<GeoPool.Geo>>>.is_head()
        {
            return is_head();
        }

        INode<GenericPair<ulong, List<GeoPool.Geo>>> INode<GenericPair<ulong, List<GeoPool.Geo>>>.next_node()
        {
            return next_node();
        }

        INode<GenericPair<ulong, List<GeoPool.Geo>>> INode<GenericPair<ulong, List<GeoPool.Geo>>>.prev_node()
        {
            return prev_node();
        }
    }

    /// <summary>
    /// Tree enumerator that yields key/value pairs.
    /// </summary>
    internal class TreeKeyValueEnumerator
        : TreeEnumerator<ulong, GenericPair<ulong, List<GeoPool.Geo>>>, IEnumerator<KeyValuePair<ulong, List<GeoPool.Geo>>>
    {
        #region Public methods and constructors

        /// <summary>
        /// Creates the enumerator starting at the given node.
        /// </summary>
        /// <param name="_First"></param>
        public TreeKeyValueEnumerator(INode<GenericPair<ulong, List<GeoPool.Geo>>> _First)
        : base(_First)
        {	// construct
        }

        /// <summary>
        /// The current element as a key/value pair.
        /// </summary>
        /// <returns></returns>
        public new virtual KeyValuePair<ulong, List<GeoPool.Geo>> Current
        {
            // Current is read-only; setting it always throws.
            set
            { throw new InvalidOperationException(); }

            get
            {	// return current element
                GenericPair<ulong, List<GeoPool.Geo>> curr = base.Current;
                // Copies the key and list reference into a new pair, so changing the returned pair
                // does not change the tree. The list itself is shared.
                return (new KeyValuePair<ulong, List<GeoPool.Geo>>(curr.first, curr.second));
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Lets corrupted-state exceptions raised while disposing be caught instead of ending the
        /// process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override
        void Dispose(bool doDispose)
        {	// called by finalizer and Dispose()
            if (doDispose)
            {	// no unmanaged resources, do nothing if not disposing
                // The base Dispose runs inside the finally, so it is not cut off by a thread abort
                // and always runs when disposing.
                try
                {}
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {	// get rid of unmanaged resources
                base.Dispose(false);
            }
        }

        #endregion
    }
}
