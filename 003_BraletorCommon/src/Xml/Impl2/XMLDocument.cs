/*
 * Wraps a System.Xml XmlDocument behind IXMLDocument. It loads from strings, files and streams,
 * creates node wrappers through Xml2XML, runs XPath queries and writes the tree back out as text.
 * Load failures set a flag that Validate reports and store the message in StrXmlError. The
 * Encoding property (utf-8 by default) sets how streams are read and written and which encoding
 * the written header names. XPath lookups on the document go through a namespace manager that maps
 * the prefixes a, c and o.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Braletor.Common.IO;
using System.IO;
using Braletor.Common.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace Braletor.Common.Xml.Impl2
{
    public class XMLDocument : IXMLDocument
    {
        //把数据库的xml转成IXMLDocument，供上层调用
        public static IXMLDocument LoadXMLDataFromStr(string XMLData)
        {
            //lode the memory,后面的代码一定不要改，因为这样的写法系统会自动创建一个XMLDocument
            using (MemoryStreamEx objMemory = new MemoryStreamEx())
            {

                //we can not write the XMLData by the unicode,first we must convet it by the UTF8 strings.
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(XMLData);
                objMemory.Write(bs, 0, bs.Length);
                //don't forget let the objMemory.Position=0
                objMemory.Position = 0;
                // Load errors are not thrown here, so the caller must check Validate() or
                // StrXmlError on the returned document.
                XMLDocument IXMLDoc = new XMLDocument();
                IXMLDoc.LoadFromStream(objMemory);
                return IXMLDoc;
            }
        }

        public static IXMLDocument CreateXMLDocument(bool includeHeader, bool autoIndent)
        {
            return new XMLDocument() { AutoIndent = autoIndent, IncludeHeader = includeHeader };
        }

        public void LoadXMLDocument(string fileName)
        {
            LoadFromFile(fileName);
        }

        private XmlNamespaceManager _xmlnsManager;
        public XmlNamespaceManager XmlnsManager
        {
            get
            {
                if (_netXmlDoc != null)
                {
                    if (_xmlnsManager == null)
                    {
                        // Built once, on the first read while a document exists, from the
                        // document's name table. The prefixes a, c and o map to the namespace
                        // names attribute, collection and object, so an XPath such as a:item
                        // matches only elements in the attribute namespace.
                        XmlNamespaceManager manager = new XmlNamespaceManager(_netXmlDoc.NameTable);
                        manager.AddNamespace("a", "attribute");
                        manager.AddNamespace("c", "collection");
                        manager.AddNamespace("o", "object");
                        _xmlnsManager = manager;
                    }
                }
                return _xmlnsManager;
            }
            set
            {
                _xmlnsManager = value;
            }
        }

        private XmlDocument _netXmlDoc;
        public XmlDocument NetXmlDoc
        {
            get { return _netXmlDoc; }
            set { _netXmlDoc = value; }
        }

        public bool AutoIndent
        {
            get;
            set;
        }

        public string DisplayText
        {
            get { return XML; }
        }

        private string _encoding = "utf-8";
        public string Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public bool IncludeHeader
        {
            get;
            set;
        }

        private IXMLNode _DocumentElement;
        public IXMLNode DocumentElement
        {
            get
            {
                if (this._DocumentElement == null)
                {
                    // The wrapper is cached after the first successful lookup and returned as is
                    // on later reads. It stays null while the document has no root.
                    XmlElement _netElement = _netXmlDoc.DocumentElement;
                    if (_netElement != null)
                    {
                        this._DocumentElement = Xml2XML.ConvertNodeForNet(_netElement);
                    }
                }
                return _DocumentElement;
            }
        }

        public string XML
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings xmlSetting = new XmlWriterSettings();
                xmlSetting.Indent = AutoIndent;
                xmlSetting.IndentChars = "";
                for (int i = 0; i < 4; i++)
                {//跟glodon保持一致4个空格代表一个缩进
                    xmlSetting.IndentChars += " ";
                }
                // GetEncoding throws for an Encoding name it does not know.
                xmlSetting.Encoding = System.Text.Encoding.GetEncoding(Encoding);
                // The writer's own declaration is turned off. When IncludeHeader is set, the
                // header is written by hand with the Encoding name, e.g. <?xml version="1.0"
                // encoding="utf-8"?> followed by a newline.
                xmlSetting.OmitXmlDeclaration = true;
                if (IncludeHeader)
                {
                    sb.Append(@"<?xml version=""1.0"" encoding=""" + Encoding + @"""?>" + xmlSetting.NewLineChars);
                }
                using (XmlWriter writer = XmlWriter.Create(sb, xmlSetting))
                {
                    _netXmlDoc.Save(writer);
                }
                return sb.ToString();
            }
            set
            {
                // Replaces the whole content by parsing the string, and throws XmlException for
                // malformed text.
                _netXmlDoc.InnerXml = value;
            }
        }

        public string XMLHeader
        {
            get
            {
                // Builds a declaration with standalone set to yes from Version and Encoding,
                // without adding it to the document. CreateXmlDeclaration accepts only version
                // 1.0, so Version must be set to that first.
                return _netXmlDoc.CreateXmlDeclaration(Version, Encoding, "yes").OuterXml;
            }
        }

        public string Version
        {
            get;
            set;
        }

        public XMLOptions Options
        {
            get;
            set;
        }

        public bool IsEmpty
        {
            get { return _netXmlDoc.ChildNodes.Count == 0; }
        }
        
        private string _strXmlError = "";
        public string StrXmlError
        {
            get { return _strXmlError; }
            set { _strXmlError = value; }
        }
        private bool _validate = true;

        public XMLDocument()
        {
            _netXmlDoc = new XmlDocument();
            // A null resolver keeps loads from fetching external resources such as DTDs.
            _netXmlDoc.XmlResolver = null;
        }

        public bool Validate()
        {
            return _validate;
        }

        public IXMLNode CreateElement(string name)
        {
            //创建xml头部的处理脚本，使netXmldoc中包含头，便于和gd那边的接口一致
            if (string.IsNullOrEmpty(_netXmlDoc.InnerXml))
            {
                XmlDeclaration xmlDe = _netXmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                // With no root yet, the reference node is null, so the declaration is simply
                // appended.
                _netXmlDoc.InsertBefore(xmlDe, _netXmlDoc.DocumentElement);
            }
            // Appends the element directly under the document, so it becomes the root. A document
            // that already has a root rejects a second one with InvalidOperationException.
            return Xml2XML.ConvertNodeForNet((_netXmlDoc.AppendChild(Xml2XML.CreateNode(_netXmlDoc, name))));
        }

        public IXMLNode CreateNode(string nodeName)
        {
            // The element belongs to this document but is not placed anywhere; callers insert it
            // themselves.
            return Xml2XML.ConvertNodeForNet(_netXmlDoc.CreateElement(nodeName));
        }

        public IXMLNode CreateNodeFromXmlString(string xmlString)
        {
            //XmlNode 类不需要显示创建出XmlDocument类，一旦创建出XmlNode类，xmlDocument就存在了。
            string nodeName = "";
            // The name runs from the second character up to the first space, so "<item id="1"/>"
            // gives item. The string must open with < and have a space after the name, or
            // Substring throws.
            nodeName = xmlString.Substring(1, xmlString.IndexOf(' ') - 1);
            XmlNode node;
            node = _netXmlDoc.CreateElement(nodeName);
            //设置node text，xml不需要校验
            node.InnerXml = xmlString;
            // The string is parsed as the content of a scratch element with that name. Its first
            // child is detached and returned, so the result has no parent.
            return Xml2XML.ConvertNodeForNet(node.RemoveChild(node.FirstChild));
        }

        public IXMLNode CreateNode(string nodeName, XMLNodeType nodeType)
        {
            return Xml2XML.ConvertNodeForNet(_netXmlDoc.CreateElement(nodeName), nodeType);
        }

        public void LoadFromFile(string fileName)
        {
            try
            {
                _netXmlDoc.Load(fileName);
            }
            catch (Exception ex)
            {
                // Only a failure whose message contains 编码 (encoding) is retried, by reading the
                // file through a StreamReader with the encoding chosen by IOUtility.GetEncoding.
                // Any other error marks the document invalid, records the message and is thrown
                // again.
                if (ex.Message.IndexOf("编码") > -1)
                {
                    StreamReader reader = new StreamReader(fileName, IOUtility.GetEncoding(fileName));
                    _netXmlDoc.Load(reader);
                    reader.Close();
                }
                else
                {
                    _validate = false;
                    _strXmlError = ex.Message;
                    throw ex;
                }
            }
            finally
            {
                // FileName is set even when loading fails.
                FileName = fileName;
            }
        }

        public void LoadFromStream(Stream stream)
        {
            try
            {
                // Unlike LoadFromFile, errors here are recorded but never thrown.
                _netXmlDoc.Load(new StreamReader(stream, System.Text.Encoding.GetEncoding(Encoding)));
            }
            catch (Exception e)
            {
                _validate = false;
                _strXmlError = e.Message;
            }
        }

        public void SaveToFile(string fileName)
        {
            // Writes through XmlDocument.Save directly, so AutoIndent, IncludeHeader and the
            // Encoding property are not consulted, unlike SaveToStream and SaveToString.
            _netXmlDoc.Save(fileName);
        }

        public void SaveToStream(Stream stream)
        {
            // Writes the XML text encoded with Encoding. The stream is neither rewound nor
            // flushed.
            Byte[] messageData = System.Text.Encoding.GetEncoding(Encoding).
                GetBytes(XML);
            //发送Xml信息
            stream.Write(messageData, 0, messageData.Length);
        }

        public string SaveToString()
        {
            return XML;
        }

        public IXMLNode FindSingleChildByPath(string path)
        {
            //使用Xpatn方式必须在每个目录加上  a:
            return Xml2XML.ConvertNodeForNet(_netXmlDoc.SelectSingleNode(path, XmlnsManager));
        }

        public IXMLNode FindSingleChildByPath(string path, char delimiter)
        {
            // Each part of the delimited path is tried as its own XPath, in order, and a hit named
            // root is skipped. For parts p and q, where p finds only the root element, the match
            // for q is returned.
            TDelimiterStrings delimiterStrs = new TDelimiterStrings(delimiter, false, false);
            delimiterStrs.AsString = path;
            IXMLNode node = null;
            for (int i = 0; i < delimiterStrs.Count; i++)
            {
                node = FindSingleChildByPath(delimiterStrs[i]);
                if (node != null && !node.Name.Equals("root"))
                {
                    return node;
                }
            }
            return null;
        }

        public IXMLNode[] FindChildsByPath(string path)
        {
            return Xml2XML.ConvertNodeListForNet(_netXmlDoc.SelectNodes(path, XmlnsManager));
        }

        public IXMLNode[] FindChildsByPath(string path, char delimiter)
        {
            // Matches from every part are concatenated in part order, so a node matched by two
            // parts appears twice.
            List<XmlNode> netList = new List<XmlNode>();
            TDelimiterStrings delimiterStrs = new TDelimiterStrings(delimiter, false, false);
            delimiterStrs.AsString = path;
            string[] pathArray = new string[delimiterStrs.Count];
            for (int i = 0; i < delimiterStrs.Count; i++)
            {
                pathArray[i] = delimiterStrs[i];
                XmlNodeList nodeList = _netXmlDoc.SelectNodes(pathArray[i], XmlnsManager);
                if (nodeList.Count > 0)//不为空，将该list加到返回值list
                {
                    foreach (XmlNode node in nodeList)
                    {
                        netList.Add(node);
                    }
                }
            }
            return Xml2XML.ConvertNodeListForNet(netList);
        }
    }
}
