/*
 * List data with type code 41 that offers its items two ways: AsFloat returns them as one sum, and
 * AsVariant returns them as an array of doubles.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPFProviderListData : TGEPProviderListData
	{

		public override double AsFloat
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				double vTmp = 0.0d;

				if ( IsNull )
				{
					return vTmp;
				}
				// Null items are skipped rather than counted as zero, so items 1.5, null and 2
				// give 3.5. An empty or null list gives 0.0.
				for ( int i = 0; i < Values.Count; i++ )
				{
					if ( Values.GetNullValues( i ) == false )
					{
						vTmp += Values.GetFloatValues( i );
					}
				}
				return vTmp;
			}
		}

		public override byte DataType
		{
			get { return 41; }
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
							vArray[i] = Values.GetFloatValues( i );
						}
					}
					vTmp = vArray;
				}
				return vTmp;
			}
		}

	}
}
