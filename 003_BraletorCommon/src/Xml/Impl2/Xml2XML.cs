/*
 * Converts between System.Xml nodes and the library's IXMLNode wrappers. The ConvertXxxForNet
 * methods wrap a .NET node in a new wrapper object, and ConvertNodeForBraletor unwraps it.
 * CreateNode and CreateAttribute choose the namespace URI from the prefix of the qualified name,
 * and ReadFromStream and SaveToStream move XML text as UTF-8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Braletor.Common.Xml.Impl2
{
    /// <summary>
    /// .NET 的 XmlNode 与 IXMLNode 包装类之间的转换；新建节点和属性时，前缀 a、c、o
    /// 取 XMLDocument.XmlnsManager 中同样的命名空间。
    /// </summary>
    internal static class Xml2XML
    {
        private static string NamespaceOf(string name)
        {
            int pos = name.IndexOf(':');
            // Only the text before the first colon counts: "c:Items" gives "collection". An
            // unprefixed name, or an unknown prefix such as "x:", gives null.
            switch (pos < 0 ? "" : name.Substring(0, pos))
            {
                case "a": return "attribute";
                case "c": return "collection";
                case "o": return "object";
                default: return null;
            }
        }

        public static XmlNode CreateNode(XmlDocument doc, string name)
        {
            string ns = NamespaceOf(name);
            // With a URI, the two-argument overload splits the qualified name and keeps the prefix
            // on the element. With null, only the name is passed and no namespace URI is given.
            return ns == null ? doc.CreateElement(name) : doc.CreateElement(name, ns);
        }

        public static XmlAttribute CreateAttribute(XmlDocument doc, string name)
        {
            string ns = NamespaceOf(name);
            return ns == null ? doc.CreateAttribute(name) : doc.CreateAttribute(name, ns);
        }

        public static XMLNodeType ConvertNodeTypeForNet(XmlNodeType nodeType)
        {
            switch (nodeType)
            {
                case XmlNodeType.Text: return XMLNodeType.ntText;
                case XmlNodeType.CDATA: return XMLNodeType.ntCData;
                case XmlNodeType.Comment: return XMLNodeType.ntComment;
                // Every other node type, including whitespace, attributes and processing
                // instructions, is reported as an element.
                default: return XMLNodeType.ntElement;
            }
        }

        public static IXMLNode ConvertNodeForNet(XmlNode node)
        {
            return node == null ? null : ConvertNodeForNet(node, ConvertNodeTypeForNet(node.NodeType));
        }

        public static IXMLNode ConvertNodeForNet(XmlNode node, XMLNodeType nodeType)
        {
            if (node == null)
                return null;
            // Each call builds a new wrapper, so two conversions of the same XmlNode give distinct
            // objects.
            return new XMLNode(null, XMLOptions.None, nodeType) { NetXmlNode = node };
        }

        public static IXMLNode[] ConvertNodeListForNet(IEnumerable nodes)
        {
            List<IXMLNode> result = new List<IXMLNode>();
            // The foreach casts every item to XmlNode, so a collection holding anything else
            // throws InvalidCastException. Null items become null entries.
            foreach (XmlNode node in nodes)
            {
                result.Add(ConvertNodeForNet(node));
            }
            return result.ToArray();
        }

        public static XmlNode ConvertNodeForBraletor(XMLNode node)
        {
            return node == null ? null : node.NetXmlNode;
        }

        public static IXMLAttribute ConvertAttributeForNet(XmlAttribute attr)
        {
            if (attr == null)
                return null;
            return new XMLAttribute(attr.Name, XMLOptions.None) { NetXmlAttribute = attr };
        }

        public static IXMLAttributeList ConvertAttributesForNet(XmlNode node)
        {
            XMLAttributeList result = new XMLAttributeList(XMLOptions.None, node);
            // Attributes is null for nodes that are not elements, such as text and comments, and
            // those nodes get an empty list.
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    result.Add(ConvertAttributeForNet(attr));
                }
            }
            return result;
        }

        public static IXMLNodeList ConvertChildNodeForNet(XmlNode node)
        {
            return new XMLNodeList() { NetXmlNode = node };
        }

        /// <summary>
        /// 读出流中的全部文本（按字节序标记识别编码，默认 UTF-8），流保持打开
        /// </summary>
        public static string ReadFromStream(Stream stream)
        {
            // Passing true to detect the encoding lets a byte order mark override UTF-8. leaveOpen
            // true keeps the caller's stream open after the reader is disposed, and reading starts
            // at the stream's current position.
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return reader.ReadToEnd();
            }
        }

        public static void SaveToStream(Stream stream, string xml)
        {
            // GetBytes emits no byte order mark. The bytes go to the current position, and the
            // stream is neither flushed nor closed.
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
