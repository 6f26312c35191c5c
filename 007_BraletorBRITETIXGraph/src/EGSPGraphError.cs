using System;

namespace Braletor.BRITETIX.Graph
{
    /// <summary>
    /// 图论异常
    /// </summary>
    public class EGSPGraphError : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="errMessage">异常错误信息</param>
        public EGSPGraphError(string errMessage)
            : base(errMessage)
        {
        }
    }
}
