/*
 * Reference data with type code 56 whose AsInterface setter admits only null or a TGSPView and
 * reports error 91 for anything else. Storage and null handling come from TGEPCustomIntfData.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPViewData: TGEPCustomIntfData
	{
		override public byte DataType
		{
			get { return 56; }
		}

		override public object AsInterface
		{
			get
			{
				return base.AsInterface;
			}
			set
			{
				if( value != null && (value is TGSPView) == false )
				{
					BRITETIXException.BRITETIXError( "参数必须是TGSPView类型", 91 );
				}
				base.AsInterface = value;
			}

		}
	}
}
