using Autodesk.Revit.DB;
using Microsoft.VisualC.StlClr;
using CALMELIOExporterForRevit;

namespace cliext.impl
{
	/* ordering traits for a map from elements to their metadata */
	internal class ElementMetaTraits
	{
		internal BinaryDelegate<Element, Element, bool> comp;
		internal bool _Multi;

		public ElementMetaTraits(BinaryDelegate<Element, Element, bool> _Pred)
		{	// construct with predicate
			comp = _Pred;
			// False keeps keys unique, so each element maps to a single record.
			_Multi = false;
		}

		public BinaryDelegate<Element, Element, bool> key_comp()
		{	// return key comparer
			return comp;
		}

		/// <summary>
		/// Pairs are ordered by their element alone, so the metadata never affects ordering.
		/// </summary>
		public BinaryDelegate<GenericPair<Element, stMetaProp>, GenericPair<Element, stMetaProp>, bool> value_comp()
		{	// return value comparer
			return new BinaryDelegate<GenericPair<Element, stMetaProp>, GenericPair<Element, stMetaProp>, bool>(_Value_compare);
		}

		public static Element get_key(ref GenericPair<Element, stMetaProp> _Val)
		{	// extract key from value
			return _Val.first;
		}

		/// <summary>
		/// Left empty because a pair owns nothing that needs releasing.
		/// </summary>
		public static void unmake_value(ref GenericPair<Element, stMetaProp> _Val)
		{
		}

		internal bool _Value_compare(GenericPair<Element, stMetaProp> _Left,
			GenericPair<Element, stMetaProp> _Right)
		{	// forward _Left comparison to comp
			return comp(_Left.first, _Right.first);
		}
	}
}
