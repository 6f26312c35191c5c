/*
 * Supplies comparisons for pairs of a string key and a CALMELIOElementTypeMatchingRule. Keys
 * compare with Module1.lessOrdinal unless a predicate is given. value_comp compares pairs by key
 * only and never looks at the rule. _Multi is true after either constructor.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualC.StlClr;
using CALMELIOExporterForRevit;

namespace cliext.impl
{
	internal class StringRuleMapTraits
	{
		internal BinaryDelegate<string, string, bool> comp = new BinaryDelegate<string, string, bool>(Module1.lessOrdinal);

		internal bool _Multi = true;

		public StringRuleMapTraits(BinaryDelegate<string, string, bool> _Pred)
		{
			this.comp = _Pred;
			// Reassigning _Multi keeps it true, the same value the field initializer gives.
			this._Multi = true;
		}

		public StringRuleMapTraits()
		{
		}

		public BinaryDelegate<string, string, bool> key_comp()
		{
			return this.comp;
		}

		public BinaryDelegate<GenericPair<string, CALMELIOElementTypeMatchingRule>, GenericPair<string, CALMELIOElementTypeMatchingRule>, bool> value_comp()
		{
			// The delegate is bound to this instance, so it uses whatever comp holds when it is
			// called.
			return new BinaryDelegate<GenericPair<string, CALMELIOElementTypeMatchingRule>, GenericPair<string, CALMELIOElementTypeMatchingRule>, bool>(this._Value_compare);
		}

		public static GenericPair<string, CALMELIOElementTypeMatchingRule> make_value(string _Key, CALMELIOElementTypeMatchingRule _Mapped)
		{
			return new GenericPair<string, CALMELIOElementTypeMatchingRule>(_Key, _Mapped);
		}

		public static string get_key(ref GenericPair<string, CALMELIOElementTypeMatchingRule> _Val)
		{
			return _Val.first;
		}

		/// <summary>
		/// Does nothing; pairs need no teardown here.
		/// </summary>
		public static void unmake_value(ref GenericPair<string, CALMELIOElementTypeMatchingRule> _Val)
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool _Value_compare(GenericPair<string, CALMELIOElementTypeMatchingRule> _Left, GenericPair<string, CALMELIOElementTypeMatchingRule> _Right)
		{
			// For ("a", r1) and ("b", r2) the result is comp("a", "b"); r1 and r2 are ignored.
			return this.comp(_Left.first, _Right.first);
		}
	}
}
