/*
 * Provider data with type code 31 that reads FValue as a double or a string. It gives 0.0 or an
 * empty string when null and reports error 81 when invalid.
 */
namespace Braletor.BRITETIX.Core
{
	public class TGEPFProviderData : TGEPProviderData
	{
		public override double AsFloat
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? 0.0 : FValue.AsFloat;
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
			get { return 31; }
		}
	}
}
