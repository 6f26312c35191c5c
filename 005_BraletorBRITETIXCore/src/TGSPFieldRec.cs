namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 字段记录，用来记录字段的类型
    /// </summary>
    public class TGSPFieldRec
    {
        /// <summary>
        /// 字段
        /// </summary>
        public TGSPField Field { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public TGSPDataKind DataKind { get; set; }
    }
}
