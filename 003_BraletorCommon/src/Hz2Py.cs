namespace Braletor.Common
{
    /// <summary>
    /// 汉字转拼音
    /// </summary>
    public static class Hz2Py
    {
        /// <summary>
        /// 取每个汉字的拼音首字母（按 GB2312 编码区间，见 GrandStrUtils.GetSpell），其他字符原样保留。
        /// 多音字的读音以 delimiter 分隔；该区间表每字只给一个读音。
        /// </summary>
        public static string ChineseSpell(string text, char delimiter)
        {
            return GrandStrUtils.GetSpell(text);
        }
    }
}
