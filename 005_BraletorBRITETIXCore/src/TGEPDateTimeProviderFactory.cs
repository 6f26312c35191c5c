/*
 * Factory that creates TGEPDProviderData under type code 34. MatchDataType treats 14 and 34 as
 * exact matches and 11 and 31 as assignable, so this provider can also feed targets with those
 * codes. Other codes do not match.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPDateTimeProviderFactory : TGEPCustomDataFactory
	{
		/// <summary>
		/// 数据类型
		/// </summary>
		public static Byte DataType
		{
			get { return 34; }
		}

		override public IGEPData CreateData()
		{
			IGEPData vData = new TGEPDProviderData();
			return vData;
		}

		override public TGEPDataMatchType MatchDataType( Byte AAssignTo )
		{
			switch ( AAssignTo )
			{
				case 14:
				case 34:
					return TGEPDataMatchType.dmtExact;
				case 11:
				case 31:
					return TGEPDataMatchType.dmtAssign;
				default:
					return TGEPDataMatchType.dmtNone;
			}
		}

		override public Byte SupportDataType()
		{
			return DataType;
		}
	}
}
