/*
 * Adapts the inherited node structure to ICollection<Element> and IEnumerable<Element>. Each walk
 * treats _Myhead as a sentinel: it starts at _Myhead._Left, follows next_node and stops on
 * returning to the head. Count reads the inherited _Mysize, while Add and Clear hand off to the
 * inherited insert_node and clear. Contains and Remove scan node by node with Element.Equals and
 * do not use the predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualC.StlClr;
using Autodesk.Revit.DB;

namespace cliext.impl
{
	public class ElementMultiset : ey, ICollection<Autodesk.Revit.DB.Element>, IEnumerable<Autodesk.Revit.DB.Element>
	{
		public ElementMultiset(ElementMultiset _Right) : base(_Right)
		{
		}

		int ICollection<Element>.Count
		{
			get
			{
				return base._Mysize;
			}
		}

		bool ICollection<Element>.IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		void ICollection<Element>.CopyTo(Element[] _Dest, int _First)
		{
			// Filling runs back to front: prev_node from the head reaches the last node. With
			// three elements and _First 2, slots 4, 3 and 2 are written in that order. An empty
			// set writes nothing.
			ElementNode node = base._Myhead;
			int num = base._Mysize - 1;
			if (0 <= num)
			{
				do
				{
					node = node.prev_node();
					Autodesk.Revit.DB.Element value = node._Value;
					_Dest[num + _First] = value;
					num = num - 1;
				}
				while (num >= 0);
			}
		}

		IEnumerator<Element> IEnumerable<Element>.GetEnumerator()
		{
			// The iterator is lazy, so nodes are read only as the caller advances.
			for (ElementNode node = base._Myhead._Left; node != base._Myhead; node = node.next_node())
				yield return node._Value;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<Element>)this).GetEnumerator();
		}

		void ICollection<Element>.Add(Element _Val)
		{
			// insert_node fills this pair with its result, but Add discards it, so the caller
			// learns nothing about the insertion.
			GenericPair<ElementNode, bool> genericPair = default(GenericPair<ElementNode, bool>);
			base.insert_node(ref genericPair, _Val);
		}

		void ICollection<Element>.Clear()
		{
			base.clear();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool ICollection<Element>.Contains(Element _Val)
		{
			ElementNode head = base._Myhead;
			ElementNode node = head._Left;
			if (node != head)
			{
				do
				{
					Autodesk.Revit.DB.Element value = node._Value;
					// Calling Equals on _Val means a null argument throws NullReferenceException,
					// even when the set is empty.
					if (_Val.Equals(value))
					{
						return true;
					}
					node = node.next_node();
				}
				while (node != base._Myhead);
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		bool ICollection<Element>.Remove(Element _Val)
		{
			ElementNode head = base._Myhead;
			ElementNode node = head._Left;
			if (node != head)
			{
				do
				{
					Autodesk.Revit.DB.Element value = node._Value;
					if (_Val.Equals(value))
					{
						// Only the first equal node is erased. Returning at once means next_node
						// is never called on the erased node.
						base.erase_node(node);
						return true;
					}
					node = node.next_node();
				}
				while (node != base._Myhead);
			}
			return false;
		}

		public ElementMultiset(BinaryDelegate<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Element, bool> _Pred) : base(_Pred)
		{
		}
	}
}
