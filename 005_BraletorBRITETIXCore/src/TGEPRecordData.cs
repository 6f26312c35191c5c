/*
 * Reference data with type code 53 whose AsInterface setter admits only null or a TGSPRecord and
 * reports error 89 for anything else. Storage comes from TGEPCustomIntfData.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPRecordData: TGEPCustomIntfData
	{
		override public byte DataType
		{
			get { return 53; }
		}

		override public object AsInterface
		{
			get
			{
				return base.AsInterface;
			}
			set
			{
				if( value != null && (value is TGSPRecord) == false )
				{
					BRITETIXException.BRITETIXError( "参数必须是TGSPRecord类型", 89 );
				}
				base.AsInterface = value;
			}

		}
	}
}
