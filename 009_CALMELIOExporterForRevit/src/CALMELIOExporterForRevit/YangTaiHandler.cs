/*
 * Declares an ElementHandler subclass with nothing but an empty constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 阳台ElementTypeHandler : ElementHandler
	{
		public 阳台ElementTypeHandler()
		{
		}
	}
}
