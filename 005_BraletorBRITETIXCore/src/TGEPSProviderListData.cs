/*
 * List data with type code 42. AsVariant returns an object array holding each item's string, with
 * null for null items. Null data gives null, and invalid data reports error 81.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPSProviderListData : TGEPProviderListData
	{
		public override byte DataType
		{
			get { return 42; }
		}

		public override object AsVariant
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				Object vTmp;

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
							vArray[i] = Values.GetStringValues( i );
						}
					}
					vTmp = vArray;
				}
				return vTmp;
			}
		}
	}
}
