#region using

using System;
using System.IO;

#endregion

namespace Braletor.Common.Xml
{
    /// <summary>
    /// XML文档接口
    /// </summary>
    public interface IXMLDocument
    {
        /// <summary>
        /// 获取或设置生成XML文本时是否自动缩进
        /// </summary>
        bool AutoIndent { get; set; }

        /// <summary>
        /// DisplayText is read-only.
        /// </summary>
        string DisplayText { get; }

        /// <summary>
        /// Encoding is a name held as a string, not a System.Text.Encoding.
        /// </summary>
        string Encoding { get; set; }

        string FileName { get; set; }

        /// <summary>
        /// 获取或设置生成XML文本时是否包含XML头
        /// </summary>
        bool IncludeHeader { get; set; }

        /// <summary>
        /// DocumentElement is the root node. The FindSingleChildByPath and FindChildsByPath members
        /// here work like the same members on DocumentElement.
        /// </summary>
        IXMLNode DocumentElement { get; }

        string XML { get; set; }

        /// <summary>
        /// XMLHeader is read-only. Whether it is written out is set by IncludeHeader.
        /// </summary>
        string XMLHeader { get; }

        string Version { get; set; }

        /// <summary>
        /// 可选项：ingnoreComment
        /// </summary>
        XMLOptions Options { get; set; }

        /// <summary>
        /// IsEmpty is read-only.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// 合法性
        /// </summary>
        /// <returns></returns>
        bool Validate();

        /// <summary>
        /// CreateElement creates an element node by name. CreateNode(string, XMLNodeType) lets the
        /// caller choose the node type.
        /// </summary>
        IXMLNode CreateElement(string name);

        /// <summary>
        /// 默认节点：
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        IXMLNode CreateNode(string nodeName);

        /// <summary>
        /// 根据XML字符串创建节点
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        IXMLNode CreateNodeFromXmlString(string xmlString);

        /// <summary>
        /// 创建节点
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        IXMLNode CreateNode(string nodeName, XMLNodeType nodeType);

        /// <summary>
        /// 从文件中加载XML文档
        /// </summary>
        /// <param name="fileName"></param>
        void LoadFromFile(string fileName);

        /// <summary>
        /// 从数据流中加载XML文档
        /// </summary>
        /// <param name="stream"></param>
        void LoadFromStream(Stream stream);

        /// <summary>
        /// 将XML文档保存到磁盘文件
        /// </summary>
        /// <param name="fileName"></param>
        void SaveToFile(string fileName);

        /// <summary>
        /// 将XML文档保存到数据流
        /// </summary>
        /// <param name="stream"></param>
        void SaveToStream(Stream stream);

        /// <summary>
        /// 将XML文档保存到字符串，仅保存文档文本(不含解释标记)
        /// </summary>
        string SaveToString();

        /// <summary>
        /// 功能类似DocumentElement.FindSingleChildByPath
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IXMLNode FindSingleChildByPath(string path);

        /// <summary>
        /// 功能类似DocumentElement.FindSingleChildByPath
        /// </summary>
        /// <param name="path"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        IXMLNode FindSingleChildByPath(string path, char delimiter);

        /// <summary>
        /// 功能类似DocumentElement.FindChildsByPath
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IXMLNode[] FindChildsByPath(string path);

        /// <summary>
        /// 功能类似DocumentElement.FindChildsByPath
        /// </summary>
        /// <param name="path"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        IXMLNode[] FindChildsByPath(string path, char delimiter);
    }
}
