#region using

using System;
using System.Collections.Generic;

#endregion

namespace Braletor.Common.Text
{
    [Serializable]
    public enum TGTPTokenKind
    {
        /// <summary>
        /// tkUnknown is 0, so a TokenKind that was never assigned reads as unknown.
        /// </summary>
        tkUnknown = 0,
        /// <summary>
        /// tkEof marks the end of Text.
        /// </summary>
        tkEof = 1,
        tkLineComment = 2,
        tkRangeComment = 3,
        tkBeginEndBlock = 4,
        tkTryEndBlock = 5,
        tkBracketBlock = 6,
        tkCurlyBracketBlock = 7,
        tkIntegerConst = 8,
        tkFloatConst = 9,
        tkBooleanConst = 10,
        tkStringConst = 11,
        tkDatetimeConst = 12,
        tkListConst = 13,
        tkDelimiter = 14,
        tkSymbol = 15
    }

    /// <summary>
    /// This is a flags enum, so its values combine. For example, tpoBracketBlock |
    /// tpoCurlyBracketBlock = 5.
    /// </summary>
    [Serializable]
    [Flags]
    public enum TGTPOption
    {
        /// <summary>
        /// With None, no block kinds are grouped and comments are not skipped.
        /// </summary>
        None = 0,
        tpoBracketBlock = 1,
        tpoSquareBracketBlock = 2,
        tpoCurlyBracketBlock = 4,
        tpoBeginEndBlock = 8,
        /// <summary>
        /// With this flag set, comment tokens are passed over rather than returned.
        /// </summary>
        tpoSkipComment = 16
    }

    #region 接口

    /// <summary>
    /// 文本扩展词法分析器接口
    /// </summary>
    public interface IGrandTextParser
    {
        /// <summary>
        /// 要分析的文本
        /// </summary>
        string Text { set; get; }

        /// <summary>
        /// Position is the current parse index in Text. ReadNext and ReadPrior move it; PeekNext
        /// and PeekPrior do not.
        /// </summary>
        int Position { set; get; }

        int Offset { set; get; }

        /// <summary>
        /// TokenStartPos is read-only and is set by the parser.
        /// </summary>
        int TokenStartPos { get; }

        /// <summary>
        /// TokenEndPos is read-only and is set by the parser.
        /// </summary>
        int TokenEndPos { get; }

        /// <summary>
        /// TokenKind gives the kind of the token last read.
        /// </summary>
        TGTPTokenKind TokenKind { get; }

        char SymbolPrefix { set; get; }

        TGTPOption Options { set; get; }

        /// <summary>
        /// Delimiters has only a getter; the list is edited in place rather than replaced.
        /// </summary>
        IList<char> Delimiters { get; }

        /// <summary>
        /// 读取下一字符串
        /// </summary>
        /// <returns></returns>
        string ReadNext();

        /// <summary>
        /// 读取上一字符串
        /// </summary>
        /// <returns></returns>
        string ReadPrior();

        /// <summary>
        /// 查看下一个字符串
        /// </summary>
        /// <returns></returns>
        string PeekNext();

        /// <summary>
        /// 查看上一个字符串
        /// </summary>
        /// <returns></returns>
        string PeekPrior();

        /// <summary>
        /// 查看下一个字符
        /// </summary>
        /// <returns></returns>
        char PeekChar();

        /// <summary>
        /// 跳过正向的空格字符
        /// </summary>
        void SkipSpaceChar();

        /// <summary>
        /// 跳过指定方向上的空格字符
        /// </summary>
        /// <param name="forward">方向</param>
        void SkipSpaceChar(bool forward);

        /// <summary>
        /// 提取整块表达式(如：begin...end)
        /// </summary>
        /// <returns></returns>
        TextBlock ExtractBeginEndBlock();

        /// <summary>
        /// 提取整块表达式(如：begin...end)
        /// </summary>
        /// <param name="AStartPos">提取到的块起始位置</param>
        /// <param name="AEndPos">提取到的块结束位置</param>
        /// <returns>返回提取到的字符串</returns>
        string ExtractBeginEndBlock(out int AStartPos, out int AEndPos);

        /// <summary>
        /// 判断接下是否匹配指定的字符串
        /// </summary>
        /// <param name="tokens">要匹配的字符串</param>
        /// <returns>返回匹配结果</returns>
        bool MatchNextTokens(string[] tokens);

        /// <summary>
        /// 判断接下是否匹配指定的字符串
        /// </summary>
        /// <param name="tokens">要匹配的字符串</param>
        /// <param name="movePosition">匹配完之后是否自动移动当前解析位置</param>
        /// <returns>返回匹配结果</returns>
        bool MatchNextTokens(string[] tokens, bool movePosition);

        /// <summary>
        /// 转换词法
        /// </summary>
        /// <param name="handle">指定词法转换事件</param>
        /// <param name="info">附加的输出信息</param>
        void TransTokens(TGTPTransTokenEventHandler handle, object info = null);
    }

    #endregion

    /// <summary>
    /// 指定文本扩展词法分析器的转换事件
    /// </summary>
    ///<param name="sender">触发词法转换事件的对象</param>
    ///<param name="e">词法转换事件对应的参数</param>
    public delegate void TGTPTransTokenEventHandler(object sender, TGTPTransTokenEventArgs e);
}
