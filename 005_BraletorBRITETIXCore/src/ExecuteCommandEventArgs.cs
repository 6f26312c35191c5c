/*
 * Event data carrying an executed command and the mode it was run in. Both values are set once in
 * the constructor and are read-only afterward.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class ExecuteCommandEventArgs : EventArgs
    {
        #region Constructors

        public ExecuteCommandEventArgs(IGSPCommand cmd, TGSPDoCommandMode doCmdMode)
        {
            this.Command = cmd;
            this.DoCommandMode = doCmdMode;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// 执行操作的类型
        /// </summary>
        public TGSPDoCommandMode DoCommandMode { get; private set; }
        /// <summary>
        /// 执行的命令
        /// </summary>
        public IGSPCommand Command { get; private set; }
        #endregion
    }
}
