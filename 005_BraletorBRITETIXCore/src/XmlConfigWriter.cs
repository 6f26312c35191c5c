using System;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// StringList读取到xml对写工具
    /// </summary>
    public class XmlConfigWriter
    {
        /// <summary>
        /// Writes a child only when the value differs from the default, so defaults are left out of
        /// the XML. An empty string counts as null.
        /// </summary>
        public static IXMLNode WriteChild<T>(IXMLNode node, string childName, T value, T defaultValue = default(T))
            where T : IComparable
        {
            if (value is string && Object.Equals(value, string.Empty))
                value = default(T);
            if (defaultValue is string && Object.Equals(defaultValue, ""))
                defaultValue = default(T);

            IComparable obj = (IComparable)value;
            IComparable obj1 = (IComparable)defaultValue;
            bool f = true;
            // Compares from whichever side is non-null; if both are null, nothing is written.
            if (obj != null)
            {
                f = obj.CompareTo(obj1) == 0;
            }
            else if (obj1 != null)
            {
                f = obj1.CompareTo(obj) == 0;
            }

            if (f)
                return null;

            IXMLNode result = node.AddChild(childName);
            result.Text = value.ToString();
            return result;
        }

        /// <summary>
        /// Same as WriteChild, but adds an attribute instead of a child element.
        /// </summary>
        public static IXMLAttribute WriteAttribute<T>(IXMLNode node, string childName, T value, T defaultValue = default(T))
            where T : IComparable
        {
            if (value is string && Object.Equals(value, ""))
                value = default(T);
            if (defaultValue is string && Object.Equals(defaultValue, ""))
                defaultValue = default(T);

            IComparable obj = (IComparable)value;
            IComparable obj1 = (IComparable)defaultValue;
            bool f = true;
            if (obj != null)
            {
                f = obj.CompareTo(obj1) == 0;
            }
            else if (obj1 != null)
            {
                f = obj1.CompareTo(obj) == 0;
            }

            if (f)
                return null;

            IXMLAttribute result = node.AddAttribute(childName);
            result.Text = value.ToString();
            return result;
        }
    }
}
