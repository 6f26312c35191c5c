/*
 * Factory that creates TGEPSProviderListData under type code 42. It matches 22 and 42 exactly and
 * no other code, so string lists take no assignable conversions.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPStringProviderListFactory : TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 42; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPSProviderListData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 22:
				case 42:
					return TGEPDataMatchType.dmtExact;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

		override public Byte SupportDataType()
		{
			return TGEPStringProviderListFactory.DataType;
		}
	}
}
