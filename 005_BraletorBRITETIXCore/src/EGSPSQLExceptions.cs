namespace Braletor.BRITETIX.Core
{
    /// <summary>Sync事务执行特殊错误
    /// </summary>
    public class EGSPSQLBreakException : BRITETIXException
    {
        /// <summary>
        /// Создание экземпляра исключения
        /// </summary>
        /// <param name="AMessage">текст сообщения об исключении</param>
        /// <param name="AErrorCode">код ошибки</param>
        public EGSPSQLBreakException(string AMessage, int AErrorCode = -1) : base(AMessage, AErrorCode) { }
    }

    /// <summary>
    /// Sync事务执行特殊错误
    /// </summary>
    public class EGSPSQLContinueException : BRITETIXException
    {
        /// <summary>
        /// Создание экземпляра исключения
        /// </summary>
        /// <param name="AMessage">текст сообщения об исключении</param>
        /// <param name="AErrorCode">код ошибки</param>
        public EGSPSQLContinueException(string AMessage, int AErrorCode = -1) : base(AMessage, AErrorCode) { }
    }
}
