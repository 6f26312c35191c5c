/*
 * Declares an ElementHandler subclass with just an empty parameterless constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 地形ElementTypeHandler : ElementHandler
	{
		public 地形ElementTypeHandler()
		{
		}
	}
}
