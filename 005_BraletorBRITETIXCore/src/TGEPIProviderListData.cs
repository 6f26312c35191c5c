/*
 * List data with type code 40 that offers its integer items as one sum through AsInteger and as an
 * array of boxed ints through AsVariant.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPIProviderListData : TGEPProviderListData
	{
		public override double AsFloat
		{
			get
			{
				// The float read is the integer sum widened to double, so it shares that sum's
				// invalid and null checks.
				return AsInteger;
			}
		}

		public override int AsInteger
		{
			get
			{
				int vTmp = 0;

				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				if ( IsNull )
				{
					return vTmp;
				}
				// Null items are skipped, so items 4, null and 6 give 10. A null or empty list
				// gives 0.
				for ( int i = 0; i < Values.Count; i++ )
				{
					if ( Values.GetNullValues( i ) == false )
					{
						vTmp += Values.GetIntegerValues( i );
					}
				}
				return vTmp;
			}
		}

		public override byte DataType
		{
			get { return 40; }
		}

		public override object AsVariant
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				Object vTmp = null;

				if ( IsNull )
				{
					vTmp = null;
				}
				else
				{
					Object[] vArray = new Object[ Values.Count ];
					for ( int i = 0; i < Values.Count; i++ )
					{
						if ( Values.GetNullValues( i ) )
						{
							vArray[i] = null;
						}
						else
						{
							vArray[i] = Values.GetIntegerValues( i );
						}
					}
					vTmp = vArray;
				}
				return vTmp;
			}
		}
	}
}
