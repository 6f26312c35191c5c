using System.Collections.Generic;
using Autodesk.Revit.DB;
using Microsoft.VisualC.StlClr;

namespace cliext.impl
{
	/* class to implement the ICollection<Type> interface */
	public class LevelListBase : LinkedListBase, ICollection<Level>, IEnumerable<Level>
	{
		public LevelListBase(LevelListBase _Right)
			: base((IEnumerable<Level>)_Right)
		{	// construct from right operand
		}

		int ICollection<Level>.Count
		{
			get
			{	// get length
				return _Mysize;
			}
		}

		bool ICollection<Level>.IsReadOnly
		{	// test if collection is read-only
			get
			{	// test if read-only
				return false;
			}
		}

		/// <summary>
		/// Fills _Dest from the last node backwards, so the array keeps list order; with 3 elements
		/// and _First 2 it writes indices 4, 3, 2.
		/// </summary>
		void ICollection<Level>.CopyTo(Level[] _Dest, int _First)
		{	// copy each element to _Dest[_First...]
			ListNode _Head = _Myhead;
			int _Count = _Mysize;
			for (ListNode _Pnode = _Head.prev_node();
				0 <= --_Count; _Pnode = _Pnode.prev_node())
				_Dest[_Count + _First] = _Pnode._Myval;
		}

		IEnumerator<Level> IEnumerable<Level>.GetEnumerator()
		{	// return an enumerator
			for (ListNode _Pnode = _Myhead._Next; _Pnode != _Myhead; _Pnode = _Pnode.next_node())
				yield return _Pnode._Myval;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<Level>)this).GetEnumerator();
		}

		/// <summary>
		/// Inserting before the head sentinel appends the new level at the end of the list.
		/// </summary>
		void ICollection<Level>.Add(Level _Val)
		{	// insert an element
			insert_node(_Myhead, 1, _Val);
		}

		void ICollection<Level>.Clear()
		{	// erase all elements
			clear();
		}

		/// <summary>
		/// _Val must not be null, because Equals is called on it.
		/// </summary>
		bool ICollection<Level>.Contains(Level _Val)
		{	// test if element exists
			ListNode _Head = _Myhead;

			for (ListNode _Pnext = _Head._Next;
				(object)_Pnext != (object)_Head; _Pnext = _Pnext.next_node())
				if (_Val.Equals(_Pnext._Myval))
					return true;
			return false;
		}

		/// <summary>
		/// Only the first matching level is erased, and the loop returns at once instead of
		/// stepping past the erased node.
		/// </summary>
		bool ICollection<Level>.Remove(Level _Val)
		{	// erase first matching element
			ListNode _Head = _Myhead;

			for (ListNode _Pnext = _Head._Next;
				(object)_Pnext != (object)_Head; _Pnext = _Pnext.next_node())
				if (_Val.Equals(_Pnext._Myval))
				{
					erase_node(_Pnext);
					return true;
				}
			return false;
		}

		public LevelListBase()
		{	// construct empty list
		}
	}
}
