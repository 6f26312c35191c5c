/*
 * Provider data with type code 35 that reads FValue as a 64-bit integer or a string. AsFloat
 * converts AsInt64 to double and so shares its checks. Null reads as 0 or an empty string.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPInt64ProviderData : TGEPProviderData
	{
		public override double AsFloat
		{
			get { return AsInt64; }
		}

		public override Int64 AsInt64
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? 0 : FValue.AsInt64;
			}
		}

		public override string AsString
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? "" : FValue.AsString;
			}
		}

		public override byte DataType
		{
			get { return 35; }
		}
	}
}
