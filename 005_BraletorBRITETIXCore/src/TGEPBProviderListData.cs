/*
 * List data with type code 43. Its AsVariant turns the wrapped item list into an object array of
 * Boolean values. Storage and the other reads come from TGEPProviderListData.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPBProviderListData : TGEPProviderListData
	{
		public override byte DataType
		{
			get { return 43; }
		}

		public override object AsVariant
		{
			get
			{
				Object vTmp = null;

				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				if ( IsNull )
				{
					vTmp = null;
				}
				else
				{
					Object[] vArray = new Object[ Values.Count ];
					for( int i = 0; i < Values.Count; i++ )
					{
						// A null item stays null in the array, so each array position still
						// matches its list index.
						if ( Values.GetNullValues( i ) )
						{
							vArray[i] = null;
						}
						else
						{
							vArray[i] = Values.GetBooleanValues( i );
						}
					}
					vTmp = vArray;
				}
				return vTmp;
			}
		}
	}
}
