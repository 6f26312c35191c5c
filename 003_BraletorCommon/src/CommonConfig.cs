/*
 * Holds the common settings, which serialize as the XML root element "common" in its namespace,
 * with one child "xml" mapped to an XmlSection. GetConfig creates one shared instance on its first
 * call and returns that same instance afterwards.
 */
using System.Xml.Serialization;
using Braletor.Common.Xml;

namespace Braletor.Common
{
    [XmlRoot("common", Namespace = "http://www.braletor.com/common")]
    public sealed class CommonConfig
    {
        private static CommonConfig _configInstance;

        private XmlSection xmlSection = new XmlSection();

        [XmlElement("xml")]
        public Xml.XmlSection XmlSection
        {
            get { return xmlSection; }
            set { xmlSection = value; }
        }
        public static CommonConfig GetConfig()
        {
            if (_configInstance == null)
                _configInstance = new CommonConfig();
            return _configInstance;
        }
    }
}
