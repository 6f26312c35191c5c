/*
 * Tokenizes a string by moving a cursor forward through it and classifying each token as a number,
 * single-quoted string, double-quoted date-time, bracket block, comment, delimiter, boolean or
 * symbol. The forward reads (ReadNext, PeekNext, MatchNextTokens, TransTokens) all go through
 * DoReadNext. DoReadNext skips whitespace, records the inclusive start and end indices of the
 * token and sets its kind; DoGetToken then cuts the token text from those indices. Option flags
 * decide whether parentheses, square brackets, curly brackets and Begin/Try...End keyword pairs
 * become single block tokens, and whether comments are skipped. Cursor, token bounds and kind are
 * shared mutable fields, so the peek, match and extract methods save and restore them. Setting
 * Text resets the cursor to the beginning, so it must be set before reading.
 */
using System;
using System.Collections.Generic;

namespace Braletor.Common.Text
{
    public class TGrandTextParser : IGrandTextParser
    {
        /// <summary>
        /// Copied into the delimiter list by the two-argument constructor. Each of these characters
        /// ends a symbol and becomes a one-character delimiter token. '.' is absent, so "a.b" stays
        /// one symbol, while '-' is present, so "-5" reads as "-" then "5".
        /// </summary>
        private static char[] conDefDelimiters = new char[] { '(', ')', '{', '}', '[', ']', ';', ',', ':', '|', '>', '<', '=', '+', '-', '*', '/', '%', '^', '\'', '"' };

        /// <summary>
        /// 对于数字，是可以判断是否是整型或是浮点型
        /// 
        /// </summary>
        public static bool IsInteger(string str)
        {
            // Uses int.TryParse with the current culture, so null or empty gives false,
            // "2147483648" gives false here but true in IsInt64, and surrounding whitespace is
            // accepted.
            if (String.IsNullOrEmpty(str)) return false;
            int temp = 0;
            bool result = false;
            if (int.TryParse(str, out temp))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;

        }

        /// <summary>
        /// Same check with the 64-bit range; null or empty gives false.
        /// </summary>
        public static bool IsInt64(string str)
        {
            if (String.IsNullOrEmpty(str)) return false;
            Int64 temp = 0;
            bool result = false;
            if (Int64.TryParse(str, out temp))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Decimal.TryParse uses number style without exponents, so "1.5e3" is rejected here
        /// although DoReadNumericConst reads it as one float token.
        /// </summary>
        public static bool IsNumeric(string str)
        {
            if (String.IsNullOrEmpty(str)) return false;
            Decimal temp = 0;
            bool result = false;
            if (Decimal.TryParse(str, out temp))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        #region 构造函数(在.NET2.0以下只支持无参数的构造函数)

        /// <summary>
        /// Leaves Text null and the delimiter list empty, so only characters at or below space end
        /// a symbol until the caller fills Delimiters.
        /// </summary>
        public TGrandTextParser()
        {
            _delimiters = new List<char>();
            SymbolPrefix = '\0';
        }
        /// <summary>
        /// Text is assigned before the options, and its setter puts the cursor at the beginning
        /// through DoSetBot.
        /// </summary>
        public TGrandTextParser(string text, TGTPOption options)
        {
            _delimiters = new List<char>();
            SymbolPrefix = '\0';
            Text = text;
            FOptions = options;
            foreach (char ch in conDefDelimiters)
            {
                _delimiters.Add(ch);
            }
        }
        #endregion

        #region 类的静态工厂方法,用于创建特定参数的的 IGTextParser
        /// <summary>
        /// 创建文本解析对象
        /// </summary>
        /// <param name="AText">被解析的文本</param>
        /// <param name="AFOptions">解析选项</param>
        /// <returns>解析的文本</returns>
        public static IGrandTextParser CreateTextParser(string AText, TGTPOption AFOptions)
        {
            // Returns the parser through its interface, so callers only see the public reading
            // members.
            return new TGrandTextParser(AText, AFOptions);
        }
        #endregion

        #region 成员变量和属性
        private string _text;
        /// <summary>
        /// 被分析的字符串文本
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // Assigning the same string keeps the cursor where it is; a new string recomputes
                // the cached length (0 for null) and rewinds the cursor and token bounds to the
                // beginning.
                if (value != _text)
                {
                     _text = value;
                     if (_text == null)
                             _length = 0;
                     _length =(_text==null)? 0 :(_text).Length;
                    DoSetBot();
                }
            }
        }
        /// <summary>
        /// Cached length of Text; every scanning bound uses it instead of Text.Length, and
        /// TransTokens keeps it in step when it rewrites the text.
        /// </summary>
        private int _length;
        /// <summary>
        /// 当前光标扫描到的位置
        /// </summary>
        private int _position;
        /// <summary>
        /// 当前光标扫描到的位置
        /// </summary>
        public int Position
        {
            get { return _position; }
            set
            {
                // An out-of-range value is not clamped: a negative value or one at or past the
                // length (for example Position = length) sends the cursor back to 0.
                if (value < 0 || value >= _length)
                {
                    DoSetBot();
                    return;
                }

                _position = value;
                // Clearing the kind makes DoGetToken return an empty string until the next read.
                FTokenKind = TGTPTokenKind.tkUnknown;
            }
        }

        /// <summary>
        /// Added only to the reported token positions; scanning ignores it. For example, with
        /// Offset 100, a token starting at index 3 reports TokenStartPos 103.
        /// </summary>
        public int Offset { set; get; }

        /// <summary>
        /// 当前符号起始位置
        /// </summary>
        private int _tokenStartPos;
        /// <summary>
        /// 获取当前符号的起始位置
        /// </summary>
        public int TokenStartPos
        {
            get { return _tokenStartPos + Offset; }
        }
        /// <summary>
        /// 当前符号的终止位置
        /// </summary>
        private int _tokenEndPos;
        /// <summary>
        /// 获取当前符号的终止位置
        /// </summary>
        public int TokenEndPos
        {
            // The end is inclusive: the index of the token's last character, plus Offset.
            get { return _tokenEndPos + Offset; }
        }
        /// <summary>
        /// 当前符号类型
        /// </summary>
        private TGTPTokenKind FTokenKind;
        /// <summary>
        /// 获取当前符号类型
        /// </summary>
        public TGTPTokenKind TokenKind
        {
            get { return FTokenKind; }
        }
        /// <summary>
        /// 符号前缀
        /// </summary>
        public Char SymbolPrefix { set; get; }
        /// <summary>
        /// 系统当前可以支持的分隔符，使用默认值conDefDelimiters
        /// </summary>
        private IList<char> _delimiters;

        /// <summary>
        /// 定义分隔符
        /// </summary>
        public IList<char> Delimiters
        {
            // Returns the live list, so adding or removing characters changes where later reads
            // split symbols.
            get { return _delimiters; }
        }
        /// <summary>
        /// 解析选项
        /// </summary>
        private TGTPOption FOptions;
        /// <summary>
        /// 获取或设置语法解析器的选项
        /// </summary>
        public TGTPOption Options
        {
            get { return FOptions; }
            set { FOptions = value; }
        }
        #endregion

        #region 私有方法:DoXXX
        /// <summary>
        /// 字符串首端跳过空白字符（空格键的后面）
        /// </summary>
        private void DoSkipForwardSpaceChar()
        {
            // Every character at or below space counts as whitespace, which includes tab, CR and
            // LF. Reaching the end sets the end-of-text state; otherwise the kind is cleared.
            if (_position < 0)
                _position = 0;

            while (_position < _length && Text[_position] <= ' ')
                _position++;


            if (_position >= _length)
            {
                DoSetEot();
                return;
            }

            FTokenKind = TGTPTokenKind.tkUnknown;
        }
        /// <summary>
        /// 字符串末端跳过空白字符（空格键的后面）
        /// </summary>
        private void DoSkipBackwardSpaceChar()
        {
            // Clamps to the last index and walks back only while the index is at least 1, so index
            // 0 is never tested. Landing on 0 rewinds to the beginning state.
            if (_position >= _length)
                _position = _length - 1;

            while (_position >= 1 && Text[_position] <= ' ')
                _position--;


            if (_position == 0)
            {
                DoSetBot();
                return;
            }

            FTokenKind = TGTPTokenKind.tkUnknown;
        }
        /// <summary>
        /// 读取数字符号
        /// </summary>
        private bool DoReadNumericConst()
        {
            //Result: 整数则返回 True, 否则返回 False.
            bool Result = (Text[_position] != '.');
            // The first character is already known to be a digit or '.'; a leading '.' marks the
            // number as non-integer before it is consumed.
            _position++;
            // Only '.' flips the result, so "12.5e3" is a float token and "1e5" stays integer. A
            // sign after e is not consumed, so "1e-5" reads as "1e", "-", "5". The loop leaves
            // _position on the first character that is not part of the number.
            for (; _position < _length; _position++)
            {
                char ch = Text[_position];
                switch (ch)
                {
                    case '.':
                        Result = false;
                        continue;
                    // Digits, 'e' and 'E' continue the number; any other character ends it.
                    case '0':
                    case '1': case '2': case '3': case '4': case '5': case '6': case '7': case '8': case '9':
                    case 'e':
                    case 'E':
                        // 允许科学计数法
                        continue;
                }
                break;
            }
            return Result;
        }
        //读取定界符
        private bool IsDelimiter(char ch)
        {
            // Whitespace or control characters always delimit, in addition to whatever the list
            // currently holds.
            return (ch <= ' ') ||
              (_delimiters.Contains(ch));
        }
        //读取行级注释
        private void DoReadLineComment()
        {
            // Steps over the two slashes. The comment runs through LF or CRLF; an unterminated
            // comment runs to the end of the text.
            _position += 2;
            while (_position < _length)
            {
                char ch = Text[_position];
                // A bare LF ends the comment just after it; CR is handled below.
                if (ch == '\n')
                {
                    _position++;
                    return;
                }
                if (ch != '\r')
                {
                    _position++;
                    continue;
                }
                // After a CR, a following LF is consumed as part of the line break; any other
                // character stops the loop with the cursor just past the CR.
                _position++;
                if ((_position >= _length) || (Text[_position] != '\n'))
                {
                    break;
                }
                _position++;
                return;
            }
        }
        //读取段注释
        private void DoReadRangeComment()
        {
            _position += 2;
            while (_position < _length)
            {
                char ch = Text[_position];
                if (ch != '*')
                {
                    _position++;
                    continue;
                }
                if (((_position + 1) < _length) && (Text[_position + 1] == '/'))
                {
                    _position += 2;
                    return;
                }
                _position++;
            }
        }



        /// <summary>
        /// 读取下一个符号
        /// </summary>
        private void DoReadNext()
        {
            // After the skip, an end-of-text state returns at once, leaving the token bounds at
            // the text length.
            DoSkipForwardSpaceChar();

            if (FTokenKind == TGTPTokenKind.tkEof)
            {
                return;
            }

            // The start is recorded before any sub-reader moves the cursor; the inclusive end is
            // derived from the cursor after the switch.
            _tokenStartPos = _position;
            // The first non-blank character picks the reader. A lone "." followed by a non-digit
            // still becomes a one-character float token.
            switch (Text[_position])
            {
                // A digit or '.' starts a number.
                case '0':
                case '1': case '2': case '3': case '4': case '5': case '6': case '7': case '8': case '9':
                case '.':
                    if (DoReadNumericConst())
                    {
                        FTokenKind = TGTPTokenKind.tkIntegerConst;
                    }
                    else
                    {
                        FTokenKind = TGTPTokenKind.tkFloatConst;
                    }
                    break;
                // Single quotes always start a string constant, whatever the options.
                case '\'':
                    DoReadStringConst();
                    FTokenKind = TGTPTokenKind.tkStringConst;
                    break;
                // Double quotes always start a date-time constant; their content is not checked.
                case '\"':
                    DoReadDatetimeConst();
                    FTokenKind = TGTPTokenKind.tkDatetimeConst;
                    break;

                default:
                    // Without the bracket option, '(' is not read as a block and falls through to
                    // the delimiter branch, since it is in the default delimiter list.
                    if (HasGTPOption(TGTPOption.tpoBracketBlock) && Text[_position] == '(')
                    {
                        DoReadBlock('(', ')');
                        FTokenKind = TGTPTokenKind.tkBracketBlock;
                    }
                    else if (HasGTPOption(TGTPOption.tpoSquareBracketBlock) && Text[_position] == '[')
                    {
                        DoReadBlock('[', ']');
                        FTokenKind = TGTPTokenKind.tkListConst;
                    }
                    else if (Text[_position] == '{')
                    {
                        DoReadBlock('{', '}');
                        if (HasGTPOption(TGTPOption.tpoCurlyBracketBlock))
                            FTokenKind = TGTPTokenKind.tkCurlyBracketBlock;
                        else
                            FTokenKind = TGTPTokenKind.tkRangeComment;
                    }
                    else if (Text[_position] == '/' && _position + 1 < _length
                        && (Text[_position + 1] == '*' || Text[_position + 1] == '/'))
                    {
                        if (Text[_position + 1] == '/')
                        {
                            DoReadLineComment();
                            FTokenKind = TGTPTokenKind.tkLineComment;
                        }
                        else
                        {
                            DoReadRangeComment();
                            FTokenKind = TGTPTokenKind.tkRangeComment;
                        }
                    }
                    else if (IsDelimiter(Text[_position]))
                    {
                        _position++;
                        FTokenKind = TGTPTokenKind.tkDelimiter;
                    }
                    else
                    {
                        // A symbol runs until a delimiter. With the matching option, a '[' or '{'
                        // met mid-symbol is absorbed as a whole block, so "arr[1, 2]" is one
                        // symbol with the square option and just "arr" without it. '(' is never
                        // absorbed, so "f(x)" splits.
                        while (_position < _length)
                        {
                            if (HasGTPOption(TGTPOption.tpoSquareBracketBlock) && Text[_position] == '[')
                            {
                                DoReadBlock('[', ']');
                            }
                            else if (HasGTPOption(TGTPOption.tpoCurlyBracketBlock) && Text[_position] == '{')
                            {
                                DoReadBlock('{', '}');
                            }
                            else if (IsDelimiter(Text[_position]))
                            {
                                break;
                            }
                            else
                            {
                                _position++;
                                continue;
                            }
                        }
                        FTokenKind = TGTPTokenKind.tkSymbol;
                        int Len = _position - _tokenStartPos;
                        // Only whole symbols of exactly four or five letters are compared,
                        // case-insensitively, so "TRUE" becomes a boolean and "trueX" stays a
                        // symbol.
                        if (Len == 4)
                        {
                            if (string.Compare(Text.Substring(_tokenStartPos, 4), "true", true) == 0)
                                FTokenKind = TGTPTokenKind.tkBooleanConst;
                        }
                        else if (Len == 5)
                        {
                            if (string.Compare(Text.Substring(_tokenStartPos, 5), "false", true) == 0)
                                FTokenKind = TGTPTokenKind.tkBooleanConst;
                        }
                    }
                    break;
            }

            // The cursor sits one past the token, so the end is inclusive. For example, in "abc d"
            // the token starts at 0, the cursor stops at 3, and the end is 2.
            _tokenEndPos = _position - 1;
        }
        /// <summary>
        /// 读取符号 
        /// </summary>
        private String DoGetToken()
        {
            // An unknown or end-of-text state yields an empty string, which covers a fresh text
            // and a Position assignment.
            if ((TGTPTokenKind.tkUnknown == FTokenKind)
                || (TGTPTokenKind.tkEof == FTokenKind))
            {
                return String.Empty;
            }
            else if (_tokenEndPos == Text.Length)
            {
                return Text.Substring(_tokenStartPos);
            }
            else
            {
                // Length is end minus start plus one; start 4 and end 6 give 3 characters.
                return Text.Substring(_tokenStartPos, _tokenEndPos - _tokenStartPos + 1);
            }
        }
        /// <summary>
        /// Beginning state: cursor and bounds at 0 and kind unknown, so the next read scans from
        /// the first character.
        /// </summary>
        private void DoSetBot()
        {
            FTokenKind = TGTPTokenKind.tkUnknown;
            _position = 0;
            _tokenStartPos = 0;
            _tokenEndPos = 0;
        }
        /// <summary>
        /// End-of-text state: cursor and both bounds at the length, so no further read advances.
        /// </summary>
        private void DoSetEot()
        {
            FTokenKind = TGTPTokenKind.tkEof;
            _position = _length;
            _tokenStartPos = _position;
            _tokenEndPos = _position;
        }
        /// <summary>
        /// Case-insensitive whole-token comparison. The length check comes first, so a token
        /// "Beginner" does not match "Begin".
        /// </summary>
        private bool IsSameToken(string token)
        {
            if ((TGTPTokenKind.tkUnknown == FTokenKind)
                || (TGTPTokenKind.tkEof == FTokenKind))
                return false;
            if (_tokenEndPos - _tokenStartPos + 1 != token.Length)
                return false;

            return String.Compare(Text.Substring(_tokenStartPos, token.Length), token, true) == 0;
        }
        private void DoReadPrior()
        {

        }
        /// <summary>
        /// 读取字符串常量
        /// </summary>
        private void DoReadStringConst()
        {
            // Skips the opening quote. A doubled quote is an escaped quote, so 'it''s' is one
            // token including both outer quotes. The cursor ends just past the closing quote; an
            // unterminated string runs to the end.
            _position++;
            while (_position < _length)
            {
                char ch = Text[_position];
                if (ch == '\'')
                {
                    if ((_position + 1 < _length) && (Text[_position + 1] == '\''))
                    {
                        _position += 2;
                    }
                    else
                    {
                        _position++;
                        return;
                    }
                }
                else
                {
                    _position++;
                }
            }
        }

        /// <summary>
        /// 读取时间日期符号
        /// </summary>
        private void DoReadDatetimeConst()
        {
            // No escaping: the constant ends just past the next double quote, or at the end of the
            // text.
            _position++;
            for (; _position < _length; _position++)
            {
                if (Text[_position] != '\"')
                    continue;

                _position++;
                return;
            }
        }

        //读取程序块
        private void DoReadBlock(char startSymbol, char endSymbol)
        {
            // Counts nesting depth starting from the opening character. Quoted runs are skipped
            // whole, so brackets inside quotes do not count. For "(a(b)')')", depth goes 1, 2, 1,
            // the quoted "')'" is skipped, and the final ')' reaches 0. Comment markers are not
            // recognized here, and an unbalanced block runs to the end.
            int deep = 1;
            _position++;

            while (_position < _length)
            {
                char ch = Text[_position];
                if (ch == '\'')
                {
                    // The string and date-time readers start on the quote and leave the cursor
                    // past the closing quote, so the loop continues without a separate step.
                    DoReadStringConst();
                    continue;
                }

                if (ch == '\"')
                {
                    DoReadDatetimeConst();
                    continue;
                }

                if (ch == startSymbol)
                {
                    _position++;
                    ++deep;
                    continue;
                }

                if (ch == endSymbol)
                {
                    _position++;
                    --deep;
                    if (deep == 0)
                        return;
                    continue;
                }

                _position++;
            }
        }
        //读取Begin......end结构的程序块
        private void DoReadBlock()
        {
            // Reads keyword-delimited blocks by repeated raw reads, counting Begin and Try as
            // openers and End as a closer. For "Begin x; Try y; End; End", depth goes 1, 2, 1, 0.
            // The start is saved because each DoReadNext overwrites it.
            int deep = 1;
            int start = _tokenStartPos;
            DoReadNext();

            while (TGTPTokenKind.tkEof != FTokenKind)
            {
                // DoReadNext never collapses keyword blocks itself, so every nested Begin, Try and
                // End is seen here as a plain symbol.
                if (IsSameToken("Begin") || IsSameToken("Try"))
                {
                    ++deep;
                }
                else if (IsSameToken("End"))
                {
                    --deep;
                    if (deep == 0)
                        break;
                }
                DoReadNext();
            }

            // The end bounds stay at the closing End token, or at the text length if End never
            // came, so the whole span becomes one token.
            _tokenStartPos = start;
        }
        //读取begin,try 感知
        private void DoReadBeginEndBlock()
        {
            // Same keyword-block collapsing as ReadNext, used by ReadNext's skipping loops so that
            // a Begin after a skipped comment still yields one block token.
            DoReadNext();

            if (!HasGTPOption(TGTPOption.tpoBeginEndBlock))
                return;

            if (IsSameToken("Begin"))
            {
                DoReadBlock();
                FTokenKind = TGTPTokenKind.tkBeginEndBlock;
            }
            else if (IsSameToken("Try"))
            {
                DoReadBlock();
                FTokenKind = TGTPTokenKind.tkTryEndBlock;
            }
        }

        //方法检查，是否存在某个选项
        private bool HasGTPOption(TGTPOption options)
        {
            // Requires every bit of the argument to be set, so a combined flag argument passes
            // only when all of its flags are enabled.
            return (FOptions & options) == options;
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// 读取一个符号
        /// </summary>
        public String ReadNext()
        {
            // Reads a raw token, then, with tpoBeginEndBlock, widens a Begin or Try token into the
            // whole block up to its matching End.
            DoReadNext();
            if (HasGTPOption(TGTPOption.tpoBeginEndBlock))
            {
                if (IsSameToken("Begin"))
                {
                    DoReadBlock();
                    FTokenKind = TGTPTokenKind.tkBeginEndBlock;
                }
                else if (IsSameToken("Try"))
                {
                    DoReadBlock();
                    FTokenKind = TGTPTokenKind.tkTryEndBlock;
                }
            }
            // A prefix of '\0' means no prefix filtering; comments are then skipped only when
            // tpoSkipComment is set.
            if (SymbolPrefix == '\0')
            {
                if ((FTokenKind == TGTPTokenKind.tkLineComment || FTokenKind == TGTPTokenKind.tkRangeComment)
                     && HasGTPOption(TGTPOption.tpoSkipComment))
                {
                    // Keeps reading until a token that is not a comment, or the end of the text,
                    // so runs of adjacent comments are all dropped.
                    while (true)
                    {
                        DoReadBeginEndBlock();
                        if (FTokenKind == TGTPTokenKind.tkEof)
                        {
                            break;
                        }
                        else if (FTokenKind != TGTPTokenKind.tkLineComment && FTokenKind != TGTPTokenKind.tkRangeComment)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // With a prefix set, every token is discarded until a symbol whose first character
                // is the prefix. With '@', "x = @name" returns "@name". A prefix that is in the
                // delimiter list can never start a symbol, so such a search runs to the end of the
                // text.
                while (FTokenKind != TGTPTokenKind.tkEof
                    && (FTokenKind != TGTPTokenKind.tkSymbol || Text[_tokenStartPos] != SymbolPrefix))
                {
                    DoReadBeginEndBlock();
                }
            }

            return DoGetToken();
        }
        /// <summary>
        /// 读取前一个符号
        /// </summary>
        public String ReadPrior()
        {
            DoReadPrior();
            return DoGetToken();
        }
        /// <summary>
        /// 查看下一个符号,而不影响当前的光标位置
        /// </summary>
        public String PeekNext()
        {
            // Saves cursor, bounds and kind, and restores them in finally even if reading throws.
            // It calls only DoReadNext, so unlike ReadNext it can return a comment or a bare
            // "Begin" instead of a block.
            int prePostion = _position;
            int preStartPos = _tokenStartPos;
            int preEndPos = _tokenEndPos;
            TGTPTokenKind preKind = FTokenKind;
            try
            {
                DoReadNext();
                return DoGetToken();
            }
            finally
            {
                _position = prePostion;
                _tokenStartPos = preStartPos;
                _tokenEndPos = preEndPos;
                FTokenKind = preKind;
            }
        }
        /// <summary>
        /// 查看前一个符号,而不影响当前的光标位置
        /// </summary>
        public String PeekPrior()
        {

            DoReadPrior();
            return DoGetToken();
        }
        /// <summary>
        /// 查看当前光标位置后面的下一个字符,而不影响当前的光标位置
        /// </summary>
        public Char PeekChar()
        {
            // Scans a local index past whitespace without moving the cursor, and returns '\0' when
            // only whitespace remains.
            int i = _position;
            while (i < _length && Text[i] <= ' ')
                i++;

            if (i > 0 && i < _length)
                return Text[i];
            else
                return '\0';
        }

        public void SkipSpaceChar()
        {
            // Forward is the default direction.
            SkipSpaceChar(true);
        }

        public void SkipSpaceChar(Boolean forward)
        {
            if (forward)
                DoSkipForwardSpaceChar();
            else
                DoSkipBackwardSpaceChar();
        }

        /// <summary>
        /// 提取当前的Begin..end块
        /// </summary>
        public TextBlock ExtractBeginEndBlock()
        {
            // Returns the body between Begin and End, trimmed, with indices into Text that ignore
            // Offset; any other token kind gives an empty block. For Text "Begin x:=1; End" the
            // token spans 0..14: start + 5 is 5, the forward skip reaches 6, end - 3 is 11 (a
            // space), and the backward skip reaches 10, so the body is "x:=1;" at 6..10.
            TextBlock result = new TextBlock();
            if (FTokenKind != TGTPTokenKind.tkBeginEndBlock)
                return result;

            int POS = this._position;
            int TS = this._tokenStartPos;
            int TE = this._tokenEndPos;

            try
            {
                // Five characters is the length of "Begin", so this lands just past the keyword.
                this._position = this._tokenStartPos + 5;
                DoSkipForwardSpaceChar();
                result.Start = this._position;

                // Steps back over the closing three-letter End. When the token end equals the text
                // length, one more position is taken off, because that end index lies one past the
                // last character.
                if (this._tokenEndPos == Text.Length)
                    this._position = this._tokenEndPos - 4;
                else
                    this._position = this._tokenEndPos - 3;
                // A blank body leaves the position just before Start, so End is Start - 1 and
                // the text is empty.
                if (this._position >= result.Start)
                    DoSkipBackwardSpaceChar();
                result.End = this._position;
                result.Text = Text.Substring(result.Start, result.End - result.Start + 1);
            }
            finally
            {
                // The saved state and the block kind are restored, so the caller's current token
                // is unchanged afterwards.
                this._position = POS;
                this._tokenStartPos = TS;
                this._tokenEndPos = TE;
                this.FTokenKind = TGTPTokenKind.tkBeginEndBlock;
            }
            return result;
        }
        /// <summary>
        /// Same computation as the TextBlock overload, returning the body text and its start and
        /// end through out parameters. A token that is not a Begin block gives "" and zeros.
        /// </summary>
        public String ExtractBeginEndBlock(out int AStartPos, out int AEndPos)
        {
            AStartPos = 0;
            AEndPos = 0;
            if (FTokenKind != TGTPTokenKind.tkBeginEndBlock)
                return "";

            int POS = this._position;
            int TS = this._tokenStartPos;
            int TE = this._tokenEndPos;

            try
            {
                this._position = this._tokenStartPos + 5;
                DoSkipForwardSpaceChar();
                AStartPos = this._position;

                if (this._tokenEndPos == this.Text.Length)
                    this._position = this._tokenEndPos - 4;
                else
                    this._position = this._tokenEndPos - 3;

                if (this._position >= AStartPos)
                    DoSkipBackwardSpaceChar();
                AEndPos = this._position;

                return this.Text.Substring(AStartPos, AEndPos - AStartPos + 1);
            }
            finally
            {
                this._position = POS;
                this._tokenStartPos = TS;
                this._tokenEndPos = TE;
                this.FTokenKind = TGTPTokenKind.tkBeginEndBlock;
            }
        }
        /// <summary>
        /// 检查接下来的几个符号是否区配
        /// </summary>
        /// <param name="tokens">各个符号,比如Begin,End,IF 等等</param>
        /// <returns>是否区配</returns>
        public bool MatchNextTokens(string[] tokens)
        {
            // By default a successful match leaves the cursor after the matched tokens.
            return MatchNextTokens(tokens, true);
        }

        /// <summary>
        /// Reads through ReadNext, so keyword blocks and comment skipping apply, and compares
        /// case-insensitively. It stops at the first mismatch or at the end of the text. An empty
        /// array matches without reading anything. The cursor and bounds are restored unless every
        /// token matched and movePosition is true.
        /// </summary>
        public bool MatchNextTokens(string[] tokens, bool movePosition)
        {
            if (tokens == null)
                return false;

            int POS = this._position;
            int TS = this._tokenStartPos;
            int TE = this._tokenEndPos;

            bool result = false;
            try
            {
                for (int i = 0; i < tokens.Length; ++i)
                {
                    string s = ReadNext();
                    if ((TGTPTokenKind.tkEof == FTokenKind)
                        || (string.Compare(s, tokens[i], true) != 0)
                        )
                        return result;
                }


                result = true;
            }
            finally
            {
                if (!(result && movePosition))
                {
                    this._position = POS;
                    this._tokenStartPos = TS;
                    this._tokenEndPos = TE;
                }
            }
            return result;
        }

        /// <summary>
        /// 对读取的Token进行转换
        /// </summary>
        public void TransTokens(TGTPTransTokenEventHandler handler, object info = null)
        {
            // Restarts scanning from index 0 and passes each token with its kind to the handler. A
            // changed token is spliced into the text; a null replacement deletes it. The cursor
            // shifts by the length difference so scanning resumes after the inserted text. For
            // example, "abc" at 4..6 replaced by "x" moves the cursor from 7 to 5. The new text is
            // not rescanned.
            if (handler == null)
                return;
            _position = 0;
            string token = ReadNext();
            while (this.FTokenKind != TGTPTokenKind.tkEof)
            {
                var eventArgs = new TGTPTransTokenEventArgs(token, this.FTokenKind, info);
                handler(this, eventArgs);
                var newToken = eventArgs.Token == null ? "" : eventArgs.Token;
                if (newToken != token)
                {
                    // Writes the field directly rather than through the Text setter, which would
                    // rewind the cursor to 0.
                    _text = _text.Substring(0, _tokenStartPos) + newToken + _text.Substring(_tokenEndPos + 1);
                    _length = _text.Length;
                    _position = _position + newToken.Length - token.Length;
                }
                token = ReadNext();
            }
        }

        #endregion
    }
}
