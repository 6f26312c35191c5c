/*
 * Wraps a System.Xml attribute behind IXMLAttribute and gives typed read and write access to its
 * text. Every typed property (AsBoolean, AsFloat, AsInteger, AsUInt32, AsString, AsVariant)
 * converts through Text, which reads and writes the wrapped attribute's InnerText, and XMLUtils
 * supplies the number and boolean formats. GetValue<T> and TryGetValue<T> are a second, generic
 * parse path for a fixed set of types. The wrapper also keeps an IsUsed flag and a hash of the
 * name, and the Name setter keeps that hash in step.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;

namespace Braletor.Common.Xml.Impl2
{
    public class XMLAttribute : IXMLAttribute
    {
        /// <summary>
        /// The wrapped attribute. The Name setter replaces it, so code that still holds the old
        /// XmlAttribute no longer sees changes made through this wrapper.
        /// </summary>
        private XmlAttribute _netXmlAttribute;
        private XMLOptions _options;
        /// <summary>
        /// attribute name hash code,not a full hash code
        /// </summary>
        private int _hashCode;

        public XmlAttribute NetXmlAttribute
        {
            get { return _netXmlAttribute; }
            set { _netXmlAttribute = value; }
        }

        /// <summary>
        /// Starts true (see the field initializer). XMLAttributeList sets it false for attributes
        /// it creates when a name lookup misses, and setting XML turns it back on.
        /// XMLNode.HasAttribute reports this flag.
        /// </summary>
        public bool IsUsed
        {
            get { return _isUsed; }
            set { _isUsed = value; }
        }

        /// <summary>
        /// XmlAttribute names cannot change, so the setter puts a new attribute with the same value
        /// in place of the old one on the owner element.
        /// </summary>
        public string Name
        {
            get { return _netXmlAttribute.Name; }
            set
            {
                // The new attribute copies the value. Inserting it after the old one and then
                // removing the old one keeps its position among the sibling attributes. With no
                // owner element, only this wrapper switches to the new attribute.
                XmlAttribute attr = Xml2XML.CreateAttribute(_netXmlAttribute.OwnerDocument, value);
                attr.Value = _netXmlAttribute.Value;
                XmlElement owner = _netXmlAttribute.OwnerElement;
                if (owner != null)
                {
                    owner.Attributes.InsertAfter(attr, _netXmlAttribute);
                    owner.Attributes.Remove(_netXmlAttribute);
                }
                _netXmlAttribute = attr;
                // Recomputed so that HashCode keeps matching the current name.
                _hashCode = XMLUtils.HashOf(value);
            }
        }

        public string Text
        {
            get
            {
                return _netXmlAttribute.InnerText;
            }
            set
            {
                _netXmlAttribute.InnerText = value;
            }
        }

        public string XML
        {
            get
            {
                return _netXmlAttribute.InnerXml;
            }
            set
            {
                // Writing raw XML marks the attribute as used, while writing Text does not.
                _isUsed = true;
                _netXmlAttribute.InnerXml = value;
            }
        }

        public bool AsBoolean
        {
            get
            {
                return XMLUtils.XMLStringToBool(Text);
            }
            set
            {
                Text = XMLUtils.BoolToXMLString(value);
            }
        }

        public float AsFloat
        {
            get
            {
                // The XMLUtils result is narrowed to float.
                return (float)XMLUtils.XMLStringToFloat(Text);
            }
            set
            {
                Text = XMLUtils.FloatToXMLString(value);
            }
        }

        public int AsInteger
        {
            get
            {
                return XMLUtils.XMLStringToInt(Text);
            }
            set
            {
                Text = XMLUtils.IntToXMLString(value);
            }
        }

        public uint AsUInt32
        {
            get
            {
                return XMLUtils.XMLStringToUInt32(Text);
            }
            set
            {
                Text = XMLUtils.UInt32ToXMLString(value);
            }
        }

        /// <summary>
        /// 有時候要 as string,要加 CRLF
        /// </summary>
        public XMLOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }

        public string AsString
        {
            get
            {
                // The xoDecodeCrLf flag in Options decides whether XMLUtils also decodes CR/LF.
                return XMLUtils.DecodeXMLString(Text, (_options & XMLOptions.xoDecodeCrLf) != 0);
            }
            set
            {
                // Compares the plain value with the stored text, so setting the same plain string
                // leaves Text untouched. A different value is encoded first, and CR/LF is encoded
                // only when xoEncodeCrLf is set.
                if (Text != value)
                {
                    Text = XMLUtils.EncodeXMLString(value, (_options & XMLOptions.xoEncodeCrLf) != 0);
                }
            }
        }

        public object AsVariant
        {
            get
            {
                UTF8Encoding UT = new UTF8Encoding();
                // Decodes the text from Base64 and returns it as a UTF-8 string. For example,
                // "QUI=" gives "AB". The setter stores the Base64 form of value.ToString(), so
                // the two round-trip.
                return UT.GetString(Convert.FromBase64String(Text));
            }
            set
            {
                UTF8Encoding UT = new UTF8Encoding();
                Text = Convert.ToBase64String(UT.GetBytes(value.ToString()));
            }
        }

        /// <summary>
        /// Warning:Not A Full HashCode
        /// </summary>
        public int HashCode
        {
            get { return _hashCode; }
        }
        private bool _isUsed = true;

        public XMLAttribute(string name, XMLOptions option)
        {
            XmlDocument doc = new XmlDocument();
            // Created in a fresh, private XmlDocument, so it has no owner element until something
            // else places it.
            _netXmlAttribute = doc.CreateAttribute(name);
            _options = option;
            // Text starts as an empty string rather than null.
            Text = "";
            _hashCode = XMLUtils.HashOf(name);
        }

        /// <summary>
        /// Returns false only when GetValue throws. A failed parse inside GetValue still returns
        /// true with the default, so "abc" read as int gives true and 0.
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
            // Each listed type is parsed from Text with its own TryParse, which uses the current
            // culture for numbers. A failed parse, or a type outside the list, gives default(T):
            // "12" as int gives 12, "12.5" as int gives 0, and any text read as long gives 0.
            Type type = typeof(T);
            T result = default(T);
            if (type == typeof(DateTime))
            {
                DateTime tempValue;
                // This format info is passed as the parse provider, with yyyy-MM-dd for dates and
                // HH-mm-ss for times.
                DateTimeFormatInfo format = new DateTimeFormatInfo();
                format.ShortDatePattern = "yyyy-MM-dd";
                format.LongDatePattern = "yyyy-MM-dd";
                format.LongTimePattern = "HH-mm-ss";
                format.ShortTimePattern = "HH-mm-ss";
                if (DateTime.TryParse(Text,format,DateTimeStyles.None, out tempValue))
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
                if (decimal.TryParse(Text,out tempValue))
                {
                    result = (T)Convert.ChangeType(tempValue, type);
                }
                return result;
            }
            if(type == typeof(bool))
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
            // Valid when both the name and the text are non-null.
            if (Name == null)
                return false;
            if (Text == null)
                return false;
            return true;
        }
    }
}
