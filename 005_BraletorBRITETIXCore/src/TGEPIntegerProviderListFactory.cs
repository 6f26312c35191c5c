/*
 * Factory that creates TGEPIProviderListData under type code 40. Codes 10, 20 and 40 match
 * exactly, and 11, 21, 24, 41 and 44 are assignable. Every other code gets dmtNone.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPIntegerProviderListFactory: TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 40; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPIProviderListData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 10:
				case 20:
				case 40:
					return TGEPDataMatchType.dmtExact;
				case 11:
				case 21:
				case 24:
				case 41:
				case 44:
					return TGEPDataMatchType.dmtAssign;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

        override public Byte SupportDataType()
		{
			return TGEPIntegerProviderListFactory.DataType;
		}
	}
}
