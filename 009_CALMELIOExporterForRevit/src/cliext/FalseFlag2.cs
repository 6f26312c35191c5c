/*
 * Exposes a static boolean field, value, initialised to false.
 */
namespace cliext
{
    internal struct FalseFlag2
    {
        public static bool value = false;
    }
}
