/*
 * Factory that creates TGEPFProviderListData under type code 41. Codes 11, 21 and 41 match
 * exactly, while 24 and 44 are only assignable. Any other code gets dmtNone.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPFloatProviderListFactory: TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 41; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPFProviderListData();
			return vTmp;
		}
		
		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 11:
				case 21:
				case 41:
					return TGEPDataMatchType.dmtExact;
				case 24:
				case 44:
					return TGEPDataMatchType.dmtAssign;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

        override public Byte SupportDataType()
		{
			return TGEPFloatProviderListFactory.DataType;
		}
	}
}
