/*
 * Factory that creates TGEPIProviderData under type code 30. Codes 10 and 30 match exactly, while
 * 11, 31, 14 and 34 are assignable, so an integer provider may feed targets with those codes.
 * Other codes do not match.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPIntegerProviderFactory: TGEPCustomDataFactory
	{
		public static byte DataType
		{
			get { return 30; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vTmp = new TGEPIProviderData();
			return vTmp;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 10:
				case 30:
					return TGEPDataMatchType.dmtExact;
				case 11:
				case 31:
				case 14:
				case 34:
					return TGEPDataMatchType.dmtAssign;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

		override public Byte SupportDataType()
		{
			return TGEPIntegerProviderFactory.DataType;
		}
	}
}
