/*
 * Defines an ElementHandler subclass that adds nothing beyond an empty constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 场地构件ElementTypeHandler : ElementHandler
	{
		public 场地构件ElementTypeHandler()
		{
		}
	}
}
