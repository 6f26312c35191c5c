/*
 * Supplies the ordering rules for a map of string keys to stProperty values. The parameterless
 * constructor orders keys with Module1.less, the other constructor with a caller's predicate, and
 * both set _Multi to false. value_comp wraps _Value_compare, which compares two pairs only by
 * their keys through comp, so property values never affect the order.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;
using CALMELIOExporterForRevit;

namespace cliext
{
	namespace impl
	{
		public class PropertyMap
		{
			internal BinaryDelegate<string, string, bool> comp;
			internal bool _Multi;

			/// <summary>
			/// The predicate is stored without a check, so a null one makes later comparisons throw
			/// NullReferenceException.
			/// </summary>
			public PropertyMap(BinaryDelegate<string, string, bool> _Pred)
			{
				comp = _Pred;
				_Multi = false;
			}

			public PropertyMap()
			{
				comp = new BinaryDelegate<string, string, bool>(Module1.less);
				_Multi = false;
			}

			public BinaryDelegate<string, string, bool> key_comp()
			{
				return (comp);
			}

			public BinaryDelegate<GenericPair<string, CALMELIOExporterForRevit.stProperty>, GenericPair<string, CALMELIOExporterForRevit.stProperty>, bool> value_comp()
			{
				return new BinaryDelegate<GenericPair<string, CALMELIOExporterForRevit.stProperty>, GenericPair<string, CALMELIOExporterForRevit.stProperty>, bool>(_Value_compare);
			}

			public static string get_key(ref GenericPair<string, CALMELIOExporterForRevit.stProperty> _Val)
			{
				return (_Val.first);
			}

			public static void unmake_value(ref GenericPair<string, CALMELIOExporterForRevit.stProperty> _Val)
			{
			}

			/// <summary>
			/// For pairs ("a", p1) and ("b", p2) this returns comp("a", "b"), and p1 and p2 are
			/// never read.
			/// </summary>
			[return: MarshalAs(UnmanagedType.U1)]
			internal bool _Value_compare(GenericPair<string, CALMELIOExporterForRevit.stProperty> _Left, GenericPair<string, CALMELIOExporterForRevit.stProperty> _Right)
			{
				return (comp(_Left.first, _Right.first));
			}
		}
	}
}
