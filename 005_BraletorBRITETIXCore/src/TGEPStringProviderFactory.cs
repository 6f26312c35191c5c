/*
 * Factory that creates TGEPSProviderData under type code 32. MatchDataType accepts only 12 and 32,
 * both as exact matches, and offers no assignable conversion for other codes.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPStringProviderFactory: TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 32; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPSProviderData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 12:
				case 32:
					return TGEPDataMatchType.dmtExact;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

        override public Byte SupportDataType()
		{
			return TGEPStringProviderFactory.DataType;
		}
	}
}
