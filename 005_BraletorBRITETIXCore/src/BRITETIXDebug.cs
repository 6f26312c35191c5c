namespace Braletor.BRITETIX.Core
{
    public class BRITETIXDebug
    {

        /// <summary>
        /// Not tied to the build configuration: a false condition throws BRITETIXException with code -1
        /// in every build.
        /// </summary>
        public static void Assert(bool isNoException, string msg = "")
        {
            if (!isNoException)
            {
                throw new BRITETIXException("DebugAssert:" + msg, -1);
            }
        }
    }
}
