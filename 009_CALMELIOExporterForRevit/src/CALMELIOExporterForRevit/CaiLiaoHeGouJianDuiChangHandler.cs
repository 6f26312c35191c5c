/*
 * Declares an ElementHandler subclass whose only member is an empty parameterless constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 材料和构件堆场ElementTypeHandler : ElementHandler
	{
		public 材料和构件堆场ElementTypeHandler()
		{
		}
	}
}
