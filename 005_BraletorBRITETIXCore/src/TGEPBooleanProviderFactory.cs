/*
 * Factory that creates TGEPBProviderData under type code 33. MatchDataType gives an exact match
 * for codes 13 and 33 and dmtNone for any other code, so it offers no assignable conversion.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPBooleanProviderFactory : TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 33; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPBProviderData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 13:
				case 33:
					return TGEPDataMatchType.dmtExact;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}
		
		override public Byte SupportDataType()
		{
			return TGEPBooleanProviderFactory.DataType;
		}
	}
}
