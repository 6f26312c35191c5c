/*
 * Reference data with type code 50 whose AsInterface setter admits only null or a TGSPModel and
 * reports error 86 for anything else. Storage and null handling come from TGEPCustomIntfData.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPModelData : TGEPCustomIntfData
	{
		override public byte DataType
		{
			get { return 50; }
		}

		override public object AsInterface
		{
			get
			{
				return base.AsInterface;
			}
			set
			{
				if ( value != null && ( value is TGSPModel ) == false )
				{
					BRITETIXException.BRITETIXError( "参数必须是IGEPModel类型", 86 );
				}
				base.AsInterface = value;
			}
		}
	}
}
