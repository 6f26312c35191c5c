/*
 * Declares an ElementHandler subclass that adds only an empty constructor.
 */
namespace CALMELIOExporterForRevit
{
	public class 台阶ElementTypeHandler : ElementHandler
	{
		public 台阶ElementTypeHandler()
		{
		}
	}
}
