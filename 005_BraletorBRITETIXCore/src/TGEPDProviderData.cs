/*
 * Float provider data that keeps TGEPFProviderData's float and string readers and changes only the
 * type code, to 34.
 */
namespace Braletor.BRITETIX.Core
{
	public class TGEPDProviderData : TGEPFProviderData
	{
		public override byte DataType
		{
			get
			{
				return 34;
			}
		}
	}
}
