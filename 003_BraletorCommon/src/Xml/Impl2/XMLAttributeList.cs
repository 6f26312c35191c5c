/*
 * A List of IXMLAttribute wrappers that may be bound to a System.Xml node. The XML getter joins
 * each attribute's XML text. The XML setter parses a string of name="value" pairs into new
 * XMLAttribute entries, using the quote-aware scans in XMLUtils. The string indexer searches by
 * exact name; on a miss it appends a new attribute to the bound node and returns it with IsUsed
 * set to false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Braletor.Common.Xml.Impl2
{
    public class XMLAttributeList : List<IXMLAttribute>, IXMLAttributeList
    {
        private XMLOptions _options;
        private XmlNode _netXmlNode;

        /// <summary>
        /// Leaves the node unset, but the name indexer needs a node to add attributes it does not
        /// find.
        /// </summary>
        public XMLAttributeList(XMLOptions options)
        {
            _options = options;
        }
        public XMLAttributeList(XMLOptions xMLOptions, XmlNode _netXmlNode)
        {
            this._options = xMLOptions;
            this._netXmlNode = _netXmlNode;
        }

        public string XML
        {
            get
            {
                StringBuilder result = new StringBuilder();
                foreach (IXMLAttribute attribute in this)
                {
                    result.Append(attribute.XML);
                }
                return result.ToString();
            }
            set
            {
                // Parsing walks the string. It finds the next = outside quotes, takes the trimmed
                // text before it as the name, reads the quoted value that follows, and continues
                // after the value's closing position. It stops at the first pair with no = or no
                // quoted value. For example, a="1" b="2" yields a and then b.
                Clear();
                int startPost = 0;
                int endPost = value.Length;
                while (startPost < endPost)
                {
                    int equalPos = XMLUtils.PosExcludeQuotationMark('=', value, startPost);
                    if (equalPos < 0)
                        break;
                    String attrName = XMLUtils.CopyTrimXMLString(value, startPost, equalPos - 1);
                    startPost = equalPos + 1;
                    String strValue = string.Empty;
                    int attrValuePost = equalPos;
                    if (XMLUtils.FindQuotationStr(value, startPost, ref strValue, ref attrValuePost))
                    {
                        if (IndexOf(attrName) >= 0)
                        {
                            this[attrName].Text = strValue;
                        }
                        IXMLAttribute attr = new XMLAttribute(attrName, _options) { Text = strValue };
                        this.Add(attr);
                    }
                    else
                        break;
                    startPost = attrValuePost + 1;
                }
            }
        }
        public IXMLAttribute this[String attributeName]
        {
            get
            {
                foreach (IXMLAttribute a in this)
                {
                    if (a.Name == attributeName)
                    {
                        return a;
                    }
                }

                // A miss adds a real attribute to the bound node and keeps its wrapper in this
                // list, marked unused.
                XmlAttribute attr = _netXmlNode.OwnerDocument.CreateAttribute(attributeName);
                _netXmlNode.Attributes.Append(attr);

                XMLAttribute XMLAttr = Xml2XML.ConvertAttributeForNet(attr) as XMLAttribute;
                if (XMLAttr != null)
                {
                    XMLAttr.IsUsed = false;
                }

                this.Add(XMLAttr);
                return XMLAttr;
            }
        }

        public int IndexOf(String attributeName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == attributeName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
