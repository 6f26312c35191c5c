/*
 * Reads and writes string, boolean, integer and color settings on an IXMLNode. The …XML methods
 * use a named child node, and the …XMLAttr methods use an attribute of the node itself. Every
 * reader returns its defaultValue when the child or attribute is absent. Every writer stores
 * nothing when the value equals defaultValue, so a value round-trips only if reader and writer are
 * given the same default. Colors are written as OLE integers via ColorTranslator.ToOle and read
 * back from their text through ColorHelper.FromConfigValue; the overloads without a default use
 * Color.Black.
 */
using Braletor.Common;
using Braletor.Common.Xml;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// All members are static, so callers use them through the class name.
    /// </summary>
    public class XmlHelper
    {
        #region Read
        /// <summary>
        /// 从节点读取String
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">指定子节点或属性的名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static string ReadStrFromXML(IXMLNode node, string name, string defaultValue = null)
        {
            // A missing child gives null and thus the default; a child that exists with empty
            // content is returned as its AsString text, not replaced by the default.
            var child = node.Childs[name];
            if (child == null)
                return defaultValue;
            return child.AsString;
        }

        /// <summary>
        /// 从节点读取String，注意该函数读取的位置是当前节点中指定名称的属性。例如XML节点Sample中存在属性Rect，
        /// 那么函数ReadStrFromXMLAttr(sampleNode, "Rect")将返回节点Sample中属性Rect的值，而不是子节点Rect的值。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static string ReadStrFromXMLAttr(IXMLNode node, string name, string defaultValue = null)
        {
            // Presence is tested with HasAttribute before indexing Attributes, so an absent
            // attribute never reaches the indexer.
            if (node.HasAttribute(name))
            {
                IXMLAttribute attr = node.Attributes[name];
                return attr.AsString;
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// 从节点读取Boolean
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">指定子节点或属性的名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static bool ReadBoolFromXML(IXMLNode node, string name, bool defaultValue = false)
        {
            var child = node.Childs[name];
            if (child == null)
                return defaultValue;
            // Only the absence of the child selects the default; once present, its content is
            // converted by AsBoolean whatever it holds.
            return child.AsBoolean;
        }

        /// <summary>
        /// 从节点读取Boolean，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static bool ReadBoolFromXMLAttr(IXMLNode node, string name, bool defaultValue = false)
        {
            if (node.HasAttribute(name))
            {
                IXMLAttribute attr = node.Attributes[name];
                return attr.AsBoolean;
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// 从节点读取Integer
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">指定子节点或属性的名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static int ReadIntFromXML(IXMLNode node, string name, int defaultValue = 0)
        {
            var child = node.Childs[name];
            if (child == null)
                return defaultValue;
            // Example: with no child of that name and defaultValue 5, the result is 5, even if
            // other children exist.
            return child.AsInteger;
        }

        /// <summary>
        /// 从节点读取Integer，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static int ReadIntFromXMLAttr(IXMLNode node, string name, int defaultValue = 0)
        {
            if (node.HasAttribute(name))
            {
                IXMLAttribute attr = node.Attributes[name];
                return attr.AsInteger;
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// 从节点读取颜色
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">指定子节点或属性的名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static Color ReadOleColorFromXML(IXMLNode node, string name, Color defaultValue)
        {
            var child = node.Childs[name];
            if (child == null)
                return defaultValue;
            // Writers store colors through AsInteger, while this reader takes the child's AsString
            // text and hands it to ColorHelper.FromConfigValue; defaultValue is used only when the
            // child is absent.
            return ColorHelper.FromConfigValue(child.AsString);
        }

        /// <summary>
        /// 从节点读取颜色，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static Color ReadOleColorFromXMLAttr(IXMLNode node, string name, Color defaultValue)
        {
            if (node.HasAttribute(name))
            {
                IXMLAttribute attr = node.Attributes[name];
                // Same conversion as the child form: the attribute's text goes through
                // ColorHelper.FromConfigValue.
                return ColorHelper.FromConfigValue(attr.AsString);
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// 从节点读取颜色
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">指定子节点或属性的名称</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static Color ReadOleColorFromXML(IXMLNode node, string name)
        {
            // Black matches the default of WriteOleColorToXML(node, name, color), so a black color
            // that was skipped on write reads back as black.
            return ReadOleColorFromXML(node, name, Color.Black);
        }

        /// <summary>
        /// 从节点读取颜色，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <returns>成功时返回指定值，否则返回指定的默认值</returns>
        public static Color ReadOleColorFromXMLAttr(IXMLNode node, string name)
        {
            // Black is the default here too; WriteOleColorToXMLAttr always takes an explicit
            // default, which must be Color.Black for values to round-trip through this overload.
            return ReadOleColorFromXMLAttr(node, name, Color.Black);
        }
        #endregion

        #region Write
        /// <summary>
        /// 写String到指定节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">子节点名称</param>
        /// <param name="value">写到节点的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入节点，从而节省Xml文件的尺寸</param>
        public static void WriteStrToXML(IXMLNode node, string name, string value, string defaultValue = null)
        {
            // Checks run in this order: value equal to defaultValue, then null or empty. With
            // defaultValue "x" and value "", nothing is written, so ReadStrFromXML with default
            // "x" returns "x", not the empty string.
            if (value == defaultValue) return;

            if (string.IsNullOrEmpty(value)) return;

            // Each write calls AddChild and sets the new child's text through AsString.
            node.AddChild(name).AsString = value;
        }

        /// <summary>
        /// 写String到指定节点，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="value">写到属性的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入属性，从而节省Xml文件的尺寸</param>
        public static void WriteStrToXMLAttr(IXMLNode node, string name, string value, string defaultValue = null)
        {
            // Unlike WriteStrToXML there is no null-or-empty test: with defaultValue null, an
            // empty value is written as an attribute holding the empty string.
            if (value == defaultValue) return;

            // Creating the attribute only when absent means a repeated write overwrites the
            // existing attribute instead of adding another.
            if (!node.HasAttribute(name))
            {
                node.AddAttribute(name);
            }
            node.Attributes[name].AsString = value;
        }

        /// <summary>
        /// 写Integer到指定节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">子节点名称</param>
        /// <param name="value">写到节点的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入节点，从而节省Xml文件的尺寸</param>
        public static void WriteIntToXML(IXMLNode node, string name, int value, int defaultValue = 0)
        {
            // Example: value 0 with the default 0 writes nothing, and ReadIntFromXML with default
            // 0 returns 0; reading with another default, say 1, would return 1 instead.
            if (value == defaultValue) return;
            node.AddChild(name).AsInteger = value;
        }

        /// <summary>
        /// 写Integer到指定节点，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="value">写到属性的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入属性，从而节省Xml文件的尺寸</param>
        public static void WriteIntToXMLAttr(IXMLNode node, string name, int value, int defaultValue = 0)
        {
            if (value == defaultValue) return;

            if (!node.HasAttribute(name))
            {
                node.AddAttribute(name);
            }
            node.Attributes[name].AsInteger = value;
        }

        /// <summary>
        /// 写Boolean到指定节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">子节点名称</param>
        /// <param name="value">写到节点的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入节点，从而节省Xml文件的尺寸</param>
        public static void WriteBoolToXML(IXMLNode node, string name, bool value, bool defaultValue = false)
        {
            // With the default false only true is ever written, so a missing child means false to
            // ReadBoolFromXML with its own default false.
            if (value == defaultValue) return;

            node.AddChild(name).AsBoolean = value;
        }

        /// <summary>
        /// 写Boolean到指定节点，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="value">写到属性的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入属性，从而节省Xml文件的尺寸</param>
        public static void WriteBoolToXMLAttr(IXMLNode node, string name, bool value, bool defaultValue = false)
        {
            // The attribute is added only when absent and then its value is set, as in the other
            // attribute writers.
            if (value == defaultValue) return;

            if (!node.HasAttribute(name))
            {
                node.AddAttribute(name);
            }
            node.Attributes[name].AsBoolean = value;
        }

        /// <summary>
        /// 写颜色到指定节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">子节点名称</param>
        /// <param name="color">写到节点的值</param>
        public static void WriteOleColorToXML(IXMLNode node, string name, Color color)
        {
            // Delegates with Color.Black as the default, so black is never written as a child by
            // this overload.
            WriteOleColorToXML(node, name, color, Color.Black);
        }

        /// <summary>
        /// 写颜色到指定节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">子节点名称</param>
        /// <param name="value">写到节点的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入节点，从而节省Xml文件的尺寸</param>
        public static void WriteOleColorToXML(IXMLNode node, string name, Color value, Color defaultValue)
        {
            // Color equality compares the ARGB value and also whether the color is a named one:
            // Color.FromArgb(255, 0, 0, 0) is not equal to Color.Black, so it is written even with
            // a black default.
            if (value == defaultValue) return;

            // ColorTranslator.ToOle yields the OLE integer, which carries no alpha channel, so
            // transparency is not stored.
            node.AddChild(name).AsInteger = ColorTranslator.ToOle(value);
        }

        /// <summary>
        /// 写颜色到指定节点，注意该函数读取的位置是当前节点中指定名称的属性。
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <param name="name">属性名称</param>
        /// <param name="value">写到属性的值</param>
        /// <param name="defaultValue">默认值，若写入值等于默认值则不写入属性，从而节省Xml文件的尺寸</param>
        public static void WriteOleColorToXMLAttr(IXMLNode node, string name, Color value, Color defaultValue)
        {
            if (value == defaultValue) return;

            if (!node.HasAttribute(name))
            {
                node.AddAttribute(name);
            }
            // Stored as the OLE integer through AsInteger; ReadOleColorFromXMLAttr reads it back
            // from the attribute's text.
            node.Attributes[name].AsInteger = ColorTranslator.ToOle(value);
        }
        #endregion
    }
}
