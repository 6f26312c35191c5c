/*
 * Wraps a System.Xml node behind IXMLNode. A wrapper can start without a node: the constructor
 * only records parent, options and type. The node is made later, either by the Name setter (as a
 * new child of the recorded parent) or by the XML setter (by parsing). Reads such as Text, XML,
 * Parent, siblings and children go live to the wrapped node and wrap their results through
 * Xml2XML, and the typed As properties all convert through Text. Lookups by name scan direct
 * children, while lookups by path use XPath relative to the node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Braletor.Common.Text;
using System.IO;
using System.Globalization;

namespace Braletor.Common.Xml.Impl2
{
    public class XMLNode : IXMLNode
    {
        private XmlNode _netXmlNode;
        private XmlDocument _netXmldoc;
        private XMLOptions _Options;
        private XMLNodeType _nodeType;
        private IXMLNode _Parent;
        private bool _Validate;

        public XmlNode NetXmlNode
        {
            get { return _netXmlNode; }
            set { _netXmlNode = value; }
        }

        public XmlDocument NetXmlDoc
        {
            get
            {
                // Falls back to the node's owner document and keeps it. With neither, a new empty
                // XmlDocument is returned on each read and never stored.
                if (_netXmldoc == null && _netXmlNode != null)
                {
                    _netXmldoc = _netXmlNode.OwnerDocument;
                }
                if (_netXmldoc == null && _netXmlNode != null)
                {
                    _netXmldoc = _netXmlNode.OwnerDocument;
                }
                if (_netXmldoc == null)
                {
                    return new XmlDocument();
                }
                return _netXmldoc;
            }
            set { _netXmldoc = value; }
        }
       

        public string Name
        {
            get { return _netXmlNode.Name; }
            set
            {
                // Renaming goes through CreateByName, which either creates the node under the
                // recorded parent or swaps in a new element.
                CreateByName(value);
            }
        }
        public XMLOptions Options
        {
            get { return _Options; }
            set { _Options = value; }
        }
        public XMLNodeType NodeType
        {
            get { return Xml2XML.ConvertNodeTypeForNet(_netXmlNode.NodeType); }
            set { _nodeType = value; }
        }
        public IXMLNode Parent
        {
            // The getter reads the live parent. The setter's value is what CreateByName uses to
            // attach a node that does not exist yet.
            get { return Xml2XML.ConvertNodeForNet(this._netXmlNode.ParentNode); }
            set { _Parent = value; }
        }
        public string Text
        {
            get { return _netXmlNode.InnerText; }
            set { _netXmlNode.InnerText = value; }
        }
        public string XML
        {
            // Reading gives the node's outer XML, but writing to an existing node replaces only
            // its inner content: setting "<b/>" on <a/> makes the getter return <a><b /></a>.
            get { return _netXmlNode.OuterXml; }
            set { CreateByXML(value); }
        }
        public int Level
        {
            get
            {
                // Counts how many times Parent can be followed before it yields null.
                IXMLNode parentNode = this.Parent;
                int level = 0;
                while (parentNode != null)
                {
                    parentNode = parentNode.Parent;
                    level++;
                }
                return level;
            }
        }
        public bool AsBoolean
        {
            get
            {
                return XMLUtils.XMLStringToBool(this.Text);
            }
            set
            {
                this.Text = XMLUtils.BoolToXMLString(value);
            }
        }

        public double AsFloat
        {
            get
            {
                return XMLUtils.XMLStringToFloat(this.Text.ToString());
            }
            set
            {
                this.Text = XMLUtils.FloatToXMLString(value);
            }
        }

        public int AsInteger
        {
            get
            {
                return XMLUtils.XMLStringToInt(this.Text);
            }
            set
            {
                // Unlike AsBoolean and AsFloat, integers are written with ToString rather than
                // XMLUtils, so the current culture's format applies.
                this.Text = value.ToString();
            }
        }

        public uint ASUInt32
        {
            get
            {
                return XMLUtils.XMLStringToUInt32(this.Text);
            }
            set
            {
                this.Text = value.ToString();
            }
        }

        public string AsString
        {
            get
            {
                return this.Text;
            }
            set
            {
                Text = value;
            }
        }

        public byte[] AsVariant
        {
            get
            {
                // Text must be valid Base64. The bytes {65, 66} are stored as QUI=.
                return Convert.FromBase64String(this.Text);
            }
            set
            {
                this.Text = Convert.ToBase64String(value);
            }
        }

        public IXMLAttributeList Attributes
        {
            get { return Xml2XML.ConvertAttributesForNet(this._netXmlNode); }
        }
        public IXMLNodeList Childs
        {
            get { return Xml2XML.ConvertChildNodeForNet(this._netXmlNode); }
        }
        public bool HasChild
        {
            get
            {
                // True only for an element child, so a node holding just text, such as <a>hi</a>,
                // gives false.
                if (_netXmlNode.HasChildNodes)
                {
                    foreach (XmlNode node in _netXmlNode.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public IXMLNode PrevSibling
        {
            get { return Xml2XML.ConvertNodeForNet(this._netXmlNode.PreviousSibling); }
        }
        public IXMLNode NextSibling
        {
            get { return Xml2XML.ConvertNodeForNet(this._netXmlNode.NextSibling); }
        }

        public void LoadFromStream(Stream stream)
        {
            try
            {
                // The stream's text goes through the XML setter, so an existing node receives it
                // as inner content. Success or failure is kept for Validate, which returns false
                // before any load.
                this.XML = Xml2XML.ReadFromStream(stream);
                _Validate = true;
            }
            catch (Exception)
            {
                _Validate = false;
            }
        }

        public void SaveToStream(Stream stream)
        {
            Xml2XML.SaveToStream(stream, XML);
        }

        public string SaveToString()
        {
            return this._netXmlNode.OuterXml;
        }

        public IXMLNode CloneNode(bool deep)
        {
            // The clone is detached: it belongs to the same document but has no parent.
            return Xml2XML.ConvertNodeForNet(this._netXmlNode.CloneNode(deep));
        }

        public bool HasAttribute(string attributeName)
        {

            // Needs an element node, because Attributes is null for other node types.
            XmlAttribute attr = this._netXmlNode.Attributes[attributeName];
            if (attr != null)
            {
                // An attribute present in the tree still reports false when its wrapper's IsUsed
                // is off, as happens for attributes that the XMLAttributeList name indexer created
                // on a miss.
                XMLAttribute XMlAttr = this.Attributes[attributeName] as XMLAttribute;
                if (XMlAttr != null)
                {
                    return XMlAttr.IsUsed;
                }
                return false;
            }
            return false ;
        }

        /// <summary>
        /// Returns false only when GetValue throws. A failed parse inside GetValue still returns
        /// true with default(T).
        /// </summary>
        public bool TryGetValue<T>(out T value)
        {
            try
            {
                value = GetValue<T>();
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        public T GetValue<T>()
        {
            // Parses Text the same way as XMLAttribute.GetValue. The listed types use TryParse
            // with the current culture, dates use yyyy-MM-dd and HH-mm-ss, and a failed parse or a
            // type outside the list gives default(T), e.g. "x" read as double gives 0.
            Type type = typeof(T);
            T result = default(T);
            if (type == typeof(DateTime))
            {
                DateTime tempValue;
                DateTimeFormatInfo format = new DateTimeFormatInfo();
                format.ShortDatePattern = "yyyy-MM-dd";
                format.LongDatePattern = "yyyy-MM-dd";
                format.LongTimePattern = "HH-mm-ss";
                format.ShortTimePattern = "HH-mm-ss";
                if (DateTime.TryParse(Text, format, DateTimeStyles.None, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(int))
            {
                int tempValue;
                if (int.TryParse(Text, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(float))
            {
                float tempValue;
                if (float.TryParse(Text, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(double))
            {
                double tempValue;
                if (double.TryParse(Text, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(decimal))
            {
                decimal tempValue;
                if (decimal.TryParse(Text, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(bool))
            {
                bool tempValue;
                if (bool.TryParse(Text, out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if (type == typeof(string))
            {
                result = (T)Convert.ChangeType(Text, type);
                return result;
            }
            return result;
        }

        public bool Validate()
        {
            return _Validate;
        }

        public IXMLNode AddChild(string nodeName)
        {
            // The child is created in NetXmlDoc, which is the node's own document, and appended
            // last.
            return Xml2XML.ConvertNodeForNet((_netXmlNode.AppendChild(Xml2XML.CreateNode(this.NetXmlDoc, nodeName))));
        }

        public IXMLAttribute AddAttribute(string attrName)
        {
            // XmlAttributeCollection.Append replaces an attribute of the same name, so this either
            // adds a new attribute at the end or swaps out an existing one.
            return Xml2XML.ConvertAttributeForNet(_netXmlNode.Attributes.Append(Xml2XML.CreateAttribute(this.NetXmlDoc, attrName)));
        }
        public IXMLNode FindSingleChildByName(string name)
        {
            // Scans only direct children and compares names exactly, case included; the first
            // match wins.
            foreach (XmlNode node in this._netXmlNode.ChildNodes)
            {
                if (node.Name.Equals(name))
                {
                    return Xml2XML.ConvertNodeForNet(node);
                }
            }
            return null;
        }

        public IXMLNode[] FindChildsByName(string name)
        {
            List<IXMLNode> list = new List<IXMLNode>();
            foreach (XmlNode node in this._netXmlNode.ChildNodes)
            {
                if (node.Name.Equals(name))
                {
                    list.Add(Xml2XML.ConvertNodeForNet(node));
                }
            }
            return list.ToArray();
        }

        public IXMLNode FindSingleChildByPath(string path)
        {
            //使用Xpatn方式必须在每个目录加上  a:
            return Xml2XML.ConvertNodeForNet(_netXmlNode.SelectSingleNode(path));
        }

        /// <summary>
        /// Same as the document version: tries each delimited path in order and returns the first
        /// match not named "root", or null.
        /// </summary>
        public IXMLNode FindSingleChildByPath(string path, char delimiter)
        {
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
            // Matches come back in document order.
            return Xml2XML.ConvertNodeListForNet(_netXmlNode.SelectNodes(path));
        }

        public IXMLNode[] FindChildsByPath(string path, char delimiter)
        {
            // Unlike the document version, each part contributes only its first match, and a part
            // with no match leaves a null slot: parts x and y where only x matches give [nodeX,
            // null].
            TDelimiterStrings delimiterStrs = new TDelimiterStrings(delimiter, false, false);
            delimiterStrs.AsString = path;
            string[] pathArray = new string[delimiterStrs.Count];
            IXMLNode[] nodes = new IXMLNode[delimiterStrs.Count];
            for (int i = 0; i < delimiterStrs.Count; i++)
            {
                pathArray[i] = delimiterStrs[i];
                nodes[i] = FindSingleChildByPath(pathArray[i]);
            }
            return nodes;
        }

        public XMLNode(IXMLNode parentNode, XMLOptions options, XMLNodeType type)
        {
            // No XmlNode is created here, so members that read the node throw until Name or XML is
            // set. Setting Name needs parentNode to be an XMLNode that already has a node.
            this._Parent = parentNode;
            this._nodeType = type;
            this._Options = options;
        }
        private void CreateByName(string name)
        {
            // Takes the document of the parent's underlying node, so that new elements are created
            // in that same document.
            XmlNode node = Xml2XML.ConvertNodeForBraletor(this._Parent as XMLNode);
            if (node != null)
            {
                _netXmldoc = node.OwnerDocument;
            }
            if (_netXmlNode == null)
            {
                this._netXmlNode = (this._Parent.AddChild(name) as XMLNode)._netXmlNode;
            }
            else
            {
                // Renaming builds a new element in the same document. Each loop pass moves the
                // first remaining attribute or child onto it, which empties the old element and
                // keeps the order, and ReplaceChild then puts the new element in the old one's
                // place. The node must have a parent for ReplaceChild to work.
                XmlNode oldNode = this.NetXmlDoc.CreateElement(name);
                while (_netXmlNode.Attributes.Count > 0)
                {
                    oldNode.Attributes.Append(_netXmlNode.Attributes[0]);
                }
                while (_netXmlNode.FirstChild != null)
                {
                    oldNode.AppendChild(_netXmlNode.FirstChild);
                }
                _netXmlNode.ParentNode.ReplaceChild(oldNode, _netXmlNode);
                _netXmlNode = oldNode;
            }
        }
        private void CreateByXML(string xml)
        {
            if (_netXmlNode == null)
            {
                // Without a node, the string is parsed into its own new document, and that
                // document's root becomes the node, so the string must hold one well-formed root
                // element.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                _netXmlNode = doc.DocumentElement;
            }
            else
            {
                // With a node, the string replaces the node's content, and the node keeps its own
                // name.
                _netXmlNode.InnerXml = xml;
            }
        }
    }
}
