/*
 * Factory that creates TGEPBProviderListData under type code 43, the same code that list class
 * returns. MatchDataType accepts only 23 and 43, both as exact matches, and gives dmtNone for
 * every other code.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPBooleanProviderListFactory : TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 43; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPBProviderListData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 23:
				case 43:
					return TGEPDataMatchType.dmtExact;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

        override public Byte SupportDataType()
		{
			return TGEPBooleanProviderListFactory.DataType;
		}
	}
}
