/*
 * Appends timestamped lines to one log file in the temp directory through a single shared
 * instance, and does nothing while logging is turned off in the user options.
 */
using System;
using System.IO;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 导出日志（单态）。只有 UserOptions.LogEnable 打开时才写入，每行带时间。
    /// </summary>
    public class FileLog
    {
        private static readonly FileLog s_pThis = new FileLog();

        public static FileLog Instance { get { return s_pThis; } }

        /// <summary>
        /// 日志文件，位于临时目录
        /// </summary>
        public string LogFile { get; set; }

        private FileLog()
        {
            LogFile = Path.Combine(Path.GetTempPath(), "CALMELIOExporter.log");
        }

        public void WriteLine(string text)
        {
            if (!UserOptions.LogEnable)
                return;
            // Locking the instance makes writes from several threads in this process wait for each
            // other, so lines do not mix; the file is opened and closed for every line.
            lock (this)
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
            }
        }
    }
}
