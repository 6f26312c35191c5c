/*
 * Factory that creates TGEPFProviderData under type code 31. MatchDataType gives an exact match
 * for 11 and 31, an assignable match for 14 and 34, and dmtNone for any other code.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPFloatProviderFactory: TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 31; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPFProviderData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 11:
				case 31:
					return TGEPDataMatchType.dmtExact;
				case 14:
				case 34:
					return TGEPDataMatchType.dmtAssign;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}
		
		override public Byte SupportDataType()
		{
			return TGEPFloatProviderFactory.DataType;
		}
	}
}
