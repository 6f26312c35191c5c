using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids{
/// <summary>
/// 计算异常
/// </summary>
	public class BRITETIXEvalException : BRITETIXException{
        /// <summary>
        /// 新建对象
        /// </summary>
        /// <param name="AMessage">错误描述信息</param>
        /// <param name="AErrorCode">错误代码</param>
		public BRITETIXEvalException(string AMessage, int AErrorCode)
			: base(AMessage, AErrorCode){
		}

        /// <summary>
        /// 新建对象
        /// </summary>
        /// <param name="AMessage">错误描述信息</param>
        /// <param name="Args">错误对象</param>
        /// <param name="AErrorCode">错误代码</param>
		public BRITETIXEvalException(string AMessage, object[] Args, int AErrorCode)
			: base(string.Format(AMessage, Args), AErrorCode){
		}
	}
}
