/*
 * List data with type code 44. AsVariant builds an object array with one double per item from
 * GetFloatValues and puts null in place of each null item. Null data gives null.
 */
using System;

namespace Braletor.BRITETIX.Core
{
	public class TGEPDProviderListData : TGEPProviderListData
	{
		public override byte DataType
		{
			get { return 44; }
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
