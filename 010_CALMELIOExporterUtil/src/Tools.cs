/*
 * Starts an external program with an argument string through Process.Start.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
    public class Tools
    {
        public static void StartProcess(string name, string args)
        {
            Process.Start(name, args);
        }
    }
}
