/*
 * Defines an ElementHandler subclass carrying only an empty parameterless constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 施工机械ElementTypeHandler : ElementHandler
	{
		public 施工机械ElementTypeHandler()
		{
		}
	}
}
