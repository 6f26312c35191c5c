/*
 * Matches a string against a pattern that uses % for any run of characters and _ for one
 * character, with case-sensitive comparison.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace Braletor.GEP.Core
{
	public class TGEPMaskState
	{
		public bool SkipTo
		{
			get;
			set;
		}

		public char Literal
		{
			get;
			set;
		}

		public bool Negate
		{
			get;
			set;
		}

		public char[] CharSet
		{
			get;
			set;
		}

		public char LeadByte
		{
			get;
			set;
		}

		public char TrailByte
		{
			get;
			set;
		}
	}
	public class TGEPMask
	{
		/// <summary>
		/// Only % and _ are swapped, so *, ?, # and [ ] already in the pattern keep their Visual
		/// Basic Like meaning.
		/// </summary>
		public static bool Matches(string pattern, string source)
		{
			return LikeOperator.LikeString(source, pattern.Replace("%", "*").Replace("_", "?"), CompareMethod.Binary);
		}
	}
}
