/*
 * Exposes a public static bool that starts as true and that any code may reassign.
 */
namespace cliext
{
	internal struct DefaultTrueFlag
	{
		public static bool value = true;
	}
}
