/*
 * Defines an ElementHandler subclass containing just an empty parameterless constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 屋面ElementTypeHandler : ElementHandler
	{
		public 屋面ElementTypeHandler()
		{
		}
	}
}
