/*
 * Holds one shared static flag, true from load, that any code can read or change.
 */
namespace cliext
{
	internal struct EnabledFlag2
	{
		public static bool value = true;
	}
}
