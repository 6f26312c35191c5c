/*
 * Declares the exporter's typed STL/CLR-style containers: maps, sets and multisets over TreeBase
 * and MapBase, each given a key comparer and a multi flag at construction, rule vectors over
 * VectorBase, and a level list built here as a doubly linked ring. Each iterator struct wraps one
 * node and compares by node reference, so equal_to is true only for the very same node object. The
 * insert wrappers turn the base insert_node's out flag into a GenericPair, the shape of STL's pair
 * of iterator and bool.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Microsoft.VisualC.StlClr;
using CALMELIOExporterForRevit;

// The add-in's STL/CLR containers, on the tree, list and vector of cliext/impl.
namespace cliext.impl
{
	public class ElementNode : TreeNode<ElementNode, Element>
	{
	}

	public class IntTreeNode : TreeNode<IntTreeNode, int>
	{
	}

	public class StringRuleNode : TreeNode<StringRuleNode, GenericPair<string, CALMELIOElementTypeMatchingRule>>
	{
	}

	/// <summary>multiset&lt;Element^&gt;, the tree under ElementMultiset.</summary>
	public class ey : TreeBase<Element, ElementNode>
	{
		public ey(ElementMultiset _Right) : base(_Right)
		{
		}

		/// <summary>
		/// Passes true as the multi flag, unlike LayerList's false; the ordering comes entirely
		/// from _Pred.
		/// </summary>
		public ey(BinaryDelegate<Element, Element, bool> _Pred) : base(_Pred, true)
		{
		}

		/// <summary>
		/// Overwrites _Pair in place with the new node and the base's inserted flag, the shape of
		/// an STL insert result.
		/// </summary>
		public void insert_node(ref GenericPair<ElementNode, bool> _Pair, Element _Val)
		{
			bool inserted;
			ElementNode node = insert_node(_Val, out inserted);
			_Pair = new GenericPair<ElementNode, bool>(node, inserted);
		}
	}

	public class RuleStorage : VectorBase<CALMELIOElementTypeMatchingRule>
	{
	}

	/// <summary>multimap&lt;String^, rule^&gt;: several rules share one Revit family key.</summary>
	internal class StringRuleMap : MapBase<string, CALMELIOElementTypeMatchingRule, StringRuleNode>
	{
		/// <summary>
		/// The traits object is built once and supplies both the key comparer and the _Multi flag,
		/// so the map's ordering and its handling of duplicates are whatever StringRuleMapTraits
		/// gives.
		/// </summary>
		public StringRuleMap() : this(new StringRuleMapTraits())
		{
		}

		private StringRuleMap(StringRuleMapTraits _Traits) : base(_Traits.key_comp(), _Traits._Multi)
		{
		}

		/// <summary>
		/// Returns only the node; the inserted flag from the base is dropped, so callers cannot
		/// tell from this call whether the value went in.
		/// </summary>
		public StringRuleNode insert(GenericPair<string, CALMELIOElementTypeMatchingRule> _Val)
		{
			bool inserted;
			return insert_node(_Val, out inserted);
		}
	}

	public struct NodeIterator
	{
		public StringRuleNode _Mynode;

		public bool equal_to(ref NodeIterator _Right) { return _Mynode == _Right._Mynode; }
	}

	/// <summary>Node of list&lt;Level^&gt;.</summary>
	public class ListNode
	{
		public ListNode _Next, _Prev;
		public Level _Myval;

		public ListNode next_node() { return _Next; }

		public ListNode prev_node() { return _Prev; }
	}

	/// <summary>list&lt;Level^&gt;: a ring of nodes through the head sentinel.</summary>
	public class LinkedListBase : IDisposable
	{
		/// <summary>
		/// The head sentinel holds no level: its _Next is the first node and its _Prev the last,
		/// and on an empty list both point back to itself. _Mysize counts real nodes only.
		/// </summary>
		public ListNode _Myhead = new ListNode();
		public int _Mysize;

		public LinkedListBase()
		{
			// Closes the ring on the sentinel before any insert, because insert_node reads
			// _Where._Prev, which would still be null on a fresh head.
			clear();
		}

		public LinkedListBase(IEnumerable<Level> _Right) : this()
		{
			foreach (Level level in _Right)
				push_back(level);
		}

		public virtual object Clone() { return new LinkedListBase((IEnumerable<Level>)this); }

		/// <summary>Inserts _Count copies of _Val before _Where.</summary>
		public void insert_node(ListNode _Where, int _Count, Level _Val)
		{
			// Each pass links a new node just before _Where. Worked example on an empty list with
			// _Count 2: the first node n1 gets _Prev and _Next both set to the head, and the
			// head's _Next and _Prev become n1. The second node n2 gets _Prev n1 and _Next the
			// head, so n1._Next and the head's _Prev become n2, giving head, n1, n2, head. A
			// _Count of 0 or less adds nothing.
			for (; 0 < _Count; --_Count, ++_Mysize)
			{
				ListNode node = new ListNode { _Myval = _Val, _Next = _Where, _Prev = _Where._Prev };
				_Where._Prev._Next = node;
				_Where._Prev = node;
			}
		}

		/// <summary>
		/// Unlinks the node by joining its neighbours, leaving the node's own links as they were.
		/// _Where must be a real node of this list and not the head, or the ring and _Mysize no
		/// longer agree.
		/// </summary>
		public void erase_node(ListNode _Where)
		{
			_Where._Prev._Next = _Where._Next;
			_Where._Next._Prev = _Where._Prev;
			--_Mysize;
		}

		public void clear()
		{
			// Resets the ring without visiting the nodes, which are simply no longer reachable
			// from the head.
			_Myhead._Next = _Myhead._Prev = _Myhead;
			_Mysize = 0;
		}

		public void push_back(Level _Val) { insert_node(_Myhead, 1, _Val); }

		public bool empty() { return _Mysize == 0; }

		public Level[] to_array()
		{
			Level[] array = new Level[_Mysize];
			int i = 0;
			// Walks from the first node until the sentinel comes round again, writing into an
			// array sized from _Mysize, so it relies on the count matching the ring.
			for (ListNode node = _Myhead._Next; node != _Myhead; node = node._Next)
				array[i++] = node._Myval;
			return array;
		}

		public LevelListIterator begin() { return new LevelListIterator { _Mynode = _Myhead._Next }; }

		/// <summary>
		/// end() is the sentinel itself; dereferencing it yields the head's _Myval, which no insert
		/// ever sets.
		/// </summary>
		public LevelListIterator end() { return new LevelListIterator { _Mynode = _Myhead }; }

		/// <summary>
		/// Only unlinks the ring; the Level objects are not disposed.
		/// </summary>
		public void Dispose() { clear(); }
	}
}

namespace cliext
{
	/// <summary>map&lt;Element^, UInt64&gt;</summary>
	public class ElementMap : impl.MapBase<Element, ulong, impl.MapNode<Element, ulong>>
	{
		public ElementMap() : base(Module1.ccp_Element_WithID, false)
		{
		}

		public ElementMapIterator find(Element _Keyval) { return new ElementMapIterator { _Mynode = find_node(_Keyval) }; }
	}

	public struct ElementMapIterator
	{
		public impl.MapNode<Element, ulong> _Mynode;

		public bool equal_to(ref ElementMapIterator _Right) { return _Mynode == _Right._Mynode; }
	}

	/// <summary>map&lt;Level^, UInt64&gt;</summary>
	public class LevelMap : impl.MapBase<Level, ulong, impl.MapNode<Level, ulong>>
	{
		public LevelMap() : base(Module1.ccp_Level_WithID, false)
		{
		}
	}

	/// <summary>map&lt;Element^, Object^&gt;</summary>
	public class ElementObjectMap : impl.MapBase<Element, object, impl.MapNode<Element, object>>
	{
		public ElementObjectMap() : base(Module1.ccp_Element_WithID, false)
		{
		}
	}

	/// <summary>map&lt;Element^, String^&gt;</summary>
	public class ElementStringMap : impl.MapBase<Element, string, impl.MapNode<Element, string>>
	{
		public ElementStringMap() : base(Module1.ccp_Element_WithID, false)
		{
		}
	}

	/// <summary>map&lt;Element^, RuleVector^&gt;: the rules found for each element.</summary>
	public class MatchingRulesMap : impl.MapBase<Element, RuleVector, impl.MapNode<Element, RuleVector>>
	{
		public MatchingRulesMap() : base(Module1.ccp_Element_WithID, false)
		{
		}
	}

	/// <summary>map&lt;Element^, stMetaProp^&gt;</summary>
	internal class MetaMap : impl.MapBase<Element, stMetaProp, impl.MapNode<Element, stMetaProp>>
	{
		public MetaMap() : this(new impl.ElementMetaTraits(Module1.ccp_Element_WithID))
		{
		}

		private MetaMap(impl.ElementMetaTraits _Traits) : base(_Traits.key_comp(), _Traits._Multi)
		{
		}
	}

	public class TreeNode2 : impl.TreeNode<TreeNode2, GenericPair<string, stProperty>>
	{
	}

	public struct TreeIterator2
	{
		public TreeNode2 _Mynode;

		public bool equal_to(ref TreeIterator2 _Right) { return _Mynode == _Right._Mynode; }
	}

	/// <summary>map&lt;String^, stProperty^&gt; on the ordering of cliext.impl.PropertyMap.</summary>
	public class PropertyMap : impl.MapBase<string, stProperty, TreeNode2>
	{
		public PropertyMap() : this(new impl.PropertyMap())
		{
		}

		private PropertyMap(impl.PropertyMap _Traits) : base(_Traits.key_comp(), _Traits._Multi)
		{
		}

		public PropertyMap(PropertyMap _Right) : base(_Right)
		{
		}

		public TreeIterator2 find(string _Keyval) { return new TreeIterator2 { _Mynode = find_node(_Keyval) }; }

		public void insert(ref GenericPair<TreeIterator2, bool> _Pair, GenericPair<string, stProperty> _Val)
		{
			bool inserted;
			TreeNode2 node = insert_node(_Val, out inserted);
			_Pair = new GenericPair<TreeIterator2, bool>(new TreeIterator2 { _Mynode = node }, inserted);
		}
	}

	/// <summary>set&lt;int&gt;: the compound-structure layers to split.</summary>
	public class LayerList : impl.TreeBase<int, impl.IntTreeNode>
	{
		public LayerList() : base((l, r) => l < r, false)
		{
		}

		public void insert(ref GenericPair<IntTreeIterator, bool> _Pair, int _Val)
		{
			bool inserted;
			impl.IntTreeNode node = insert_node(_Val, out inserted);
			_Pair = new GenericPair<IntTreeIterator, bool>(new IntTreeIterator { _Mynode = node }, inserted);
		}
	}

	public struct IntTreeIterator
	{
		public impl.IntTreeNode _Mynode;

		public bool equal_to(ref IntTreeIterator _Right) { return _Mynode == _Right._Mynode; }
	}

	public struct LevelListIterator
	{
		public impl.ListNode _Mynode;

		public bool equal_to(ref LevelListIterator _Right) { return _Mynode == _Right._Mynode; }

		/// <summary>
		/// C# binds no operator to this name, so it is called as a plain static method, standing in
		/// for C++ unary *.
		/// </summary>
		public static Level op_PointerDereference(ref LevelListIterator _It) { return _It._Mynode._Myval; }

		/// <summary>
		/// Advances the caller's iterator in place and returns its new value, as prefix ++ does.
		/// </summary>
		public static LevelListIterator op_Increment(ref LevelListIterator _It)
		{
			_It._Mynode = _It._Mynode._Next;
			return _It;
		}
	}

	public class ElementDataVector : impl.VectorBase<ElementData>
	{
	}

	public class RuleVector : impl.RuleStorage
	{
	}

	/// <summary>Stands for a scope guard of the original: nothing to release.</summary>
	public class ScopeGuard : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
