/*
 * Exposes a static boolean field, value, initialised to true.
 */
namespace cliext
{
    internal struct TrueFlag2
    {
        public static bool value = true;
    }
}
