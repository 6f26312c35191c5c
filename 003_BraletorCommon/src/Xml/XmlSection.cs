/*
 * Holds the names of the XML document, node and attribute implementation types, read from the
 * document, node and attribute attributes of an xml configuration element, with the Impl2 classes
 * as defaults; XMLUtils.XMLStringToNode passes NodeType to Type.GetType and creates nodes of that
 * type.
 */
#region using
using System.Xml.Serialization;
using Braletor.Common.Xml.Impl2;
#endregion

namespace Braletor.Common.Xml {
    /// <summary>
    /// XML配置信息节的配置类，用于映射web.config或app.config中的XML样式的配置信息
    /// </summary>
	[System.Serializable]
	[XmlRoot("xml")]
	public class XmlSection {
        /// <summary>
        /// The defaults are full type names without an assembly name, so Type.GetType resolves them
        /// only from the calling assembly or mscorlib.
        /// </summary>
        private string implement = typeof(XMLDocument).FullName;
	    private string nodeType = typeof(XMLNode).FullName;
	    private string attrType = typeof(XMLAttribute).FullName;

	    /// <summary>
        /// IXMLDocument实现类的名称，默认为Glodon.Common.XML.Impl2.XMLDocument
        /// </summary>
        [XmlAttribute("document")]
		public string DocumentType {
			get { return implement; }
			set { implement = value; }
		}
		/// <summary>
        /// IXMLNode实现类的名称，默认为Glodon.Common.XML.Impl2.XMLNode
        /// </summary>
        [XmlAttribute("node")]
        public string NodeType {
			get { return nodeType; }
			set { nodeType = value; }
		}
		/// <summary>
        /// IXMLAttribute实现类的名称，默认为Glodon.Common.XML.Impl2.XMLAttribute
        /// </summary>
        [XmlAttribute("attribute")]
		public string AttributeType {
			get { return attrType; }
			set { attrType = value; }
		}

	}
}
