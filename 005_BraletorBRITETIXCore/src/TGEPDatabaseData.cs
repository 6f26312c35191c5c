/*
 * Reference data with type code 51 whose AsInterface setter admits only null or a TGSPDatabase and
 * reports error 87 for anything else. Storage and null handling come from TGEPCustomIntfData.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPDatabaseData : TGEPCustomIntfData
	{
		override public byte DataType
		{
			get { return 51; }
		}

		override public object AsInterface
		{
			get
			{
				return base.AsInterface;
			}
			set
			{
				if ( value != null && ( value is TGSPDatabase ) == false )
				{
					BRITETIXException.BRITETIXError( "参数必须是IGEPDatabase类型", 87 );
				}
				base.AsInterface = value;
			}
		}
	}
}
