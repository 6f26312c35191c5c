using System;
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;

namespace cliext.impl
{
	/// <summary>
	/// Node of the ordered trees below: its tree links, and the thread that links the nodes in key
	/// order. The head node is the end sentinel; its _Left is the first node, as in STL/CLR.
	/// </summary>
	public class TreeNode<TNode, TValue> where TNode : TreeNode<TNode, TValue>
	{
		public TNode _Left, _Right, _Parent;
		internal TNode _Next, _Prev;
		internal int _Prio;
		public TValue _Value;

		public TNode next_node() { return _Next; }

		public TNode prev_node() { return _Prev; }
	}

	/// <summary>
	/// Ordered tree of values (set, multiset; the maps store GenericPair values), balanced as a
	/// treap so that keys arriving in order keep it shallow. _Multi keeps equal keys side by side
	/// in insertion order.
	/// </summary>
	public class TreeBase<TValue, TNode> : IDisposable where TNode : TreeNode<TNode, TValue>, new()
	{
		public TNode _Myhead = new TNode();
		public int _Mysize;
		internal BinaryDelegate<TValue, TValue, bool> _Less;
		internal bool _Multi;
		private TNode _Root;
		private readonly Random _Rand = new Random(1);

		public TreeBase(BinaryDelegate<TValue, TValue, bool> _Pred, bool multi)
		{
			_Less = _Pred;
			_Multi = multi;
			clear();
		}

		public TreeBase(TreeBase<TValue, TNode> _Right) : this(_Right._Less, _Right._Multi)
		{
			for (TNode node = _Right._Myhead._Next; node != _Right._Myhead; node = node._Next)
				insert_node(node._Value, out bool _);
		}

		public virtual object Clone() { return new TreeBase<TValue, TNode>(this); }

		public bool empty() { return _Mysize == 0; }

		public int size() { return _Mysize; }

		public void clear()
		{
			_Root = null;
			_Myhead._Next = _Myhead._Prev = _Myhead._Left = _Myhead;
			_Mysize = 0;
		}

		/// <summary>The first node whose key equals val's, or the head.</summary>
		public TNode find_node(TValue val)
		{
			TNode node = _Root, found = _Myhead;
			while (node != null)
			{
				if (_Less(node._Value, val)) node = node._Right;
				else { found = node; node = node._Left; }
			}
			return found != _Myhead && !_Less(val, found._Value) ? found : _Myhead;
		}

		/// <summary>
		/// Inserts val and returns its node; without _Multi an equal key keeps its node, which is
		/// returned with inserted false.
		/// </summary>
		public TNode insert_node(TValue val, out bool inserted)
		{
			TNode parent = null, next = _Myhead, node = _Root;
			bool left = false;
			while (node != null)
			{
				parent = node;
				if (_Less(val, node._Value)) { next = node; node = node._Left; left = true; }
				else if (!_Multi && !_Less(node._Value, val)) { inserted = false; return node; }
				else { node = node._Right; left = false; }
			}
			node = new TNode { _Value = val, _Prio = _Rand.Next(), _Parent = parent };
			if (parent == null) _Root = node;
			else if (left) parent._Left = node;
			else parent._Right = node;
			node._Next = next;
			node._Prev = next._Prev;
			next._Prev._Next = node;
			next._Prev = node;
			while (node._Parent != null && node._Parent._Prio < node._Prio)
				rotate_up(node);
			_Mysize++;
			_Myhead._Left = _Myhead._Next;
			inserted = true;
			return node;
		}

		public void erase_node(TNode node)
		{
			while (node._Left != null && node._Right != null)
				rotate_up(node._Left._Prio > node._Right._Prio ? node._Left : node._Right);
			TNode child = node._Left ?? node._Right;
			if (child != null) child._Parent = node._Parent;
			if (node._Parent == null) _Root = child;
			else if (node._Parent._Left == node) node._Parent._Left = child;
			else node._Parent._Right = child;
			node._Prev._Next = node._Next;
			node._Next._Prev = node._Prev;
			_Mysize--;
			_Myhead._Left = _Myhead._Next;
		}

		private void rotate_up(TNode node)
		{
			TNode parent = node._Parent, grand = parent._Parent;
			if (parent._Left == node)
			{
				parent._Left = node._Right;
				if (node._Right != null) node._Right._Parent = parent;
				node._Right = parent;
			}
			else
			{
				parent._Right = node._Left;
				if (node._Left != null) node._Left._Parent = parent;
				node._Left = parent;
			}
			parent._Parent = node;
			node._Parent = grand;
			if (grand == null) _Root = node;
			else if (grand._Left == parent) grand._Left = node;
			else grand._Right = node;
		}

		public void Dispose()
		{
			clear();
		}
	}

	/// <summary>
	/// Map over the tree: the values are key/mapped pairs ordered by key.
	/// </summary>
	public class MapBase<TKey, TMapped, TNode> : TreeBase<GenericPair<TKey, TMapped>, TNode>
		where TNode : TreeNode<TNode, GenericPair<TKey, TMapped>>, new()
	{
		public MapBase(BinaryDelegate<TKey, TKey, bool> _Pred, bool multi)
			: base((l, r) => _Pred(l.first, r.first), multi)
		{
		}

		public MapBase(MapBase<TKey, TMapped, TNode> _Right) : base(_Right)
		{
		}

		public static GenericPair<TKey, TMapped> make_value(TKey key, TMapped mapped)
		{
			return new GenericPair<TKey, TMapped>(key, mapped);
		}

		public TNode find_node(TKey key)
		{
			return find_node(make_value(key, default(TMapped)));
		}

		/// <summary>As operator[] of the map: a missing key is inserted with a default value.</summary>
		public TMapped this[TKey key]
		{
			get { return insert_node(make_value(key, default(TMapped)), out bool _)._Value.second; }
			set { insert_node(make_value(key, value), out bool _)._Value.second = value; }
		}
	}

	public class MapNode<TKey, TMapped> : TreeNode<MapNode<TKey, TMapped>, GenericPair<TKey, TMapped>>
	{
	}

	/// <summary>
	/// Vector of the STL/CLR kind over a List.
	/// </summary>
	public class VectorBase<TValue> : IDisposable
	{
		private readonly List<TValue> _Myarray = new List<TValue>();

		public int _Mysize { get { return _Myarray.Count; } }

		public TValue this[int i] { get { return _Myarray[i]; } set { _Myarray[i] = value; } }

		public int size() { return _Myarray.Count; }

		public void push_back(TValue val) { _Myarray.Add(val); }

		/// <summary>Erases the elements from first up to, not including, last.</summary>
		public void erase_n(int first, int last) { _Myarray.RemoveRange(first, last - first); }

		public void Dispose() { _Myarray.Clear(); }
	}
}
