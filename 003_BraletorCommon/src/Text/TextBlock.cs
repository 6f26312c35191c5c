namespace Braletor.Common.Text
{
    /// <summary>
    /// 提取到的文本块：Text 为 Start..End（含）之间的文本
    /// </summary>
    public class TextBlock
    {
        public int Start { get; set; }

        public int End { get; set; }

        public string Text { get; set; }
    }
}
