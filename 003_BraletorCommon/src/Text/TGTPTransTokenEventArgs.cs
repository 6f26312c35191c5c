/*
 * Event data for replacing one token of a text. A handler may assign Token, while the kind and the
 * caller's Info object stay as given to the constructor.
 */
using System;

namespace Braletor.Common.Text
{
    /// <summary>
    /// 词法转换事件参数：处理程序改写 Token 即替换原文中的该符号
    /// </summary>
    public class TGTPTransTokenEventArgs : EventArgs
    {
        public TGTPTransTokenEventArgs(string token, TGTPTokenKind tokenKind, object info)
        {
            Token = token;
            TokenKind = tokenKind;
            Info = info;
        }

        public string Token { get; set; }

        public TGTPTokenKind TokenKind { get; private set; }

        public object Info { get; private set; }
    }
}
