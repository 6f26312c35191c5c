/*
 * Command log component whose log is backed by a file. Changing FileName rebuilds the log so that
 * the new file is used. When no name is given, a fresh temporary file is created for each log.
 */
using System;
using Braletor.BRITETIX.Core;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Design;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP中的文件命令日志组件
    /// </summary>
    [DesignTimeVisible(true), ToolboxItem(true)]
    [ToolboxBitmap(typeof(GSPDBFileCommandLog), "Components.GSPDBFileCommandLog.bmp")]
    public class GSPDBFileCommandLog : GSPDBCommandLog
    {
        private string _fileName;

        /// <summary>
        /// 获取或设置文件名
        /// </summary>
        [Category("BRITETIX"), Browsable(true), Description("获取或设置文件名")]
        [Editor("System.Design.FileNameEditor,System.Design", typeof(UITypeEditor))]
        public string FileName
        {
            get { return _fileName; }
            set
            {
                // Whitespace is trimmed before the comparison, so " a.log " and "a.log" count as
                // equal and do not trigger a rebuild; the comparison is case-sensitive.
                if (value != null)
                    value = value.Trim();

                if (string.Compare(value, _fileName, false) == 0)
                    return;

                _fileName = value;
                Rebuild();
            }
        }

        /// <summary>
        /// 创建GSPDBFileCommandLog类实例
        /// </summary>
        public GSPDBFileCommandLog()
            : base()
        {
        }
        /// <summary>
        /// 用指定的属主组件创建GSPDBFileCommandLog的实例
        /// </summary>
        /// <param name="owner">Owner组件</param>
        public GSPDBFileCommandLog(IGSPComponent owner)
            : base(owner)
        {

        }

        protected override IGSPCommandLog OnCreateCommandLog()
        {
            string fileName = FileName;

            if (string.IsNullOrEmpty(fileName))
            {
                // Path.GetTempFileName creates a new, empty, uniquely named file in the temp
                // folder on each call, so every rebuild without a name uses a different file.
                fileName = Path.GetTempFileName();
            }

            // TargetModel must be set here, because its ModelIntf is passed to the log.
            return new BRITETIXFileCommandLog(TargetModel.ModelIntf, fileName);
        }
    }
}
