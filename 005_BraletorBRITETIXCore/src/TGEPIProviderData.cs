/*
 * Provider data with type code 30 that reads FValue as an integer or a string. AsFloat widens
 * AsInteger, so the float read shares the integer read's null and invalid checks. Null gives 0 or
 * an empty string.
 */
namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Provider的Integer类型
	/// </summary>
	public class TGEPIProviderData : TGEPProviderData
	{
		public override int AsInteger
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? 0 : FValue.AsInteger;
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

		public override double AsFloat
		{
			get { return AsInteger; }
		}

		public override byte DataType
		{
			get { return 30; }
		}
	}
}
