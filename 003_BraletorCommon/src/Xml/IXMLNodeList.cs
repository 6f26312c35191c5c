#region using

using System;
using System.Collections.Generic;

#endregion

namespace Braletor.Common.Xml
{
    #region NodeList

    /// <summary>
    /// 子节点列表接口
    /// </summary>
    public interface IXMLNodeList : IList<IXMLNode>
    {
        /// <summary>
        /// 按名称查找节点
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        IXMLNode this[string nodeName] { get; }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="nodeName">清除的节点名称</param>
        void Remove(string nodeName);

        /// <summary>
        /// 按名称搜索内部序号
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        int IndexOf(string nodeName);
    }

    #endregion

    /// <summary>
    /// 节点类型
    /// </summary>
    [Serializable]
    public enum XMLNodeType
    {
        /// <summary>
        /// 正常节点
        /// </summary>        
        ntElement = 0,
        /// <summary>
        /// 文本节点
        /// </summary>        
        ntText = 1,
        /// <summary>
        /// CDATA区域节点
        /// </summary>        
        ntCData = 2,
        /// <summary>
        /// 注释节点
        /// </summary>        
        ntComment = 3
    }

    /// <summary>
    /// 节点信息
    /// </summary>
    [Serializable]
    [Flags]
    public enum XMLOptions
    {
        /// <summary>
        /// This is a flags enum, so its values combine. For example, xoDecodeCrLf | xoIgnoreComment
        /// = 9.
        /// </summary>
        None = 0,
        /// <summary>
        /// XMLUtils.DecodeXMLString with CR/LF decoding turns &amp;#xA; into \n and &amp;#xD; into \r.
        /// </summary>
        xoDecodeCrLf = 1,
        /// <summary>
        /// XMLUtils.EncodeXMLString with CR/LF encoding turns \r into &amp;#xD; and \n into &amp;#xA;.
        /// </summary>
        xoEncodeCrLf = 2,
        xoIgnoreCData = 4,
        /// <summary>
        /// XMLUtils.Create(bool) and Create(bool, bool) set this flag by default.
        /// </summary>
        xoIgnoreComment = 8
    }
}
