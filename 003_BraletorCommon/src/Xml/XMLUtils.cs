#region using
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;

using Braletor.Common.IO;
#endregion

namespace Braletor.Common.Xml
{
    /// <summary>
    /// <para>【名称】XMLUtils</para>
    /// <para>【描述】XML工具类</para>
    /// <para>【类型】static class</para>
    /// <para>【日期】2009.9.20</para>
    /// <para>【修改】</para>
    /// </summary>
    public class XMLUtils
    {
        // boolean bool
        public const string defBoolTrueText = "True";
        public const string defBoolFalseText = "False";
        public const string defXMLDataHeader = @"<?xml ";       //XML数据开始标识
        public const string defXMLUtf8Header = @"﻿";         //UTF8编码开始标识
        public const char defXMLDecimalSeparator = '.';
        public const string conLtMark = "lt;";    // #60
        public const string conGtMark = "gt;";    // #62
        public const string conAmpMark = "amp;";   // #38
        public const string conAposMark = "apos;";  // #39
        public const string conQuotMark = "quot;";  // #34
        public const string conLtTag = "&lt;";
        public const string conGtTag = "&gt;";
        public const string conAmpTag = "&amp;";
        public const string conAposTag = "&apos;";
        public const string conQuotTag = "&quot;";
        public const string conXATag = "&#xA;"; // #10
        public const string conXDTag = "&#xD;"; // #13

        #region 错误提示字符
        public const string rsMissingChildNode = "节点{0}子节点{1}不存在";
        public const string rsMissingConfigNode = "节点{0}不存在";
        public const string rsMissingNodeAttr = "节点{0}属性{1}不存在";
        public const string rsInvalidEnumValue = "非法枚举值{0}";
        public const string rsInvalidNodeAttrValue = "节点{0}属性{1}值{2}非法";
        public const string rsInvalidChildNodeValue = "节点{0}子节点{1}值{2}非法";
        #endregion

        /// <summary>
        /// 空格缩进字符，默认为" "
        /// </summary>
        public const string defIndentChar = " ";
        /// <summary>
        /// 每层缩进的字符个数，默认为4
        /// </summary>
        public const int defIndentNum = 4;
        public static string[] defNodeTypeNames = new string[]{
            "Element", "Text", "CDATASection", "Comment"
        };

        public static IXMLDocument Create()
        {
            IXMLDocument doc = new Impl2.XMLDocument();
            return doc;
        }

        public static IXMLDocument Create(bool includeHeader)
        {
            return Create(includeHeader, false, XMLOptions.xoIgnoreComment);
        }

        public static IXMLDocument Create(bool includeHeader, bool autoIndent)
        {
            return Create(includeHeader, autoIndent, XMLOptions.xoIgnoreComment);
        }

        public static IXMLDocument Create(bool includeHeader, bool autoIndent, XMLOptions options)
        {
            IXMLDocument doc = Create();
            doc.AutoIndent = autoIndent;
            doc.IncludeHeader = includeHeader;
            doc.Options = options;
            return doc;
        }

        public static IXMLDocument LoadFromFile(string fileName)
        {
            IXMLDocument doc = Create();
            doc.LoadFromFile(fileName);
            return doc;
        }

        public static IXMLDocument LoadFromFile(string fileName, bool includeHeader, bool autoIndent, bool ignoreComment)
        {
            IXMLDocument doc = Create();
            doc.AutoIndent = autoIndent;
            doc.IncludeHeader = includeHeader;
            if (ignoreComment) doc.Options |= XMLOptions.xoIgnoreComment;
            doc.LoadFromFile(fileName);
            return doc;
        }

        public static IXMLDocument LoadFromXmlString(string xmlString, bool includeHeader, bool autoIndent, bool ignoreComment)
        {
            IXMLDocument doc = Create();
            doc.AutoIndent = autoIndent;
            doc.IncludeHeader = includeHeader;
            if (ignoreComment) doc.Options |= XMLOptions.xoIgnoreComment;
            using (MemoryStreamEx sm = new MemoryStreamEx())
            {
                using (StreamWriter sr = new StreamWriter(sm))
                {
                    sr.Write(xmlString);
                    sr.Flush();
                    sm.Flush();
                    sm.Seek(0, SeekOrigin.Begin);
                    doc.LoadFromStream(sm);
                }
            }
            return doc;
        }

        public static IXMLDocument LoadFromStream(Stream stream, bool includeHeader, bool autoIndent, bool ignoreComment)
        {
            IXMLDocument doc = Create();
            doc.AutoIndent = autoIndent;
            doc.IncludeHeader = includeHeader;
            if (ignoreComment) doc.Options |= XMLOptions.xoIgnoreComment;
            doc.LoadFromStream(stream);
            return doc;
        }

        public static string GetNodeTypeName(XMLNodeType nodeType)
        {
            return defNodeTypeNames[(int)nodeType];
        }

        public static bool IsXMLDataString(string dataString)
        {
            if (string.IsNullOrEmpty(dataString)) return false;
            int aPos = 0;
            for (; aPos < dataString.Length; aPos++)
            {
                char aChar = dataString[aPos];
                if (aChar != '\r' && aChar != '\n' && aChar != '\t' && aChar != ' ') break;
            }
            if (aPos + defXMLUtf8Header.Length <= dataString.Length && dataString.Substring(aPos, defXMLUtf8Header.Length) == defXMLUtf8Header)
                aPos += defXMLUtf8Header.Length;
            return aPos + defXMLDataHeader.Length <= dataString.Length && dataString.Substring(aPos, defXMLDataHeader.Length) == defXMLDataHeader;
        }

        public static bool IsXMLEncodeString(string xmlString)
        {
            int aPos = 0;
            int aMaxLen = xmlString.Length;

            while (aPos < aMaxLen)
            {
                char aChar = xmlString[aPos];
                switch (aChar)
                {
                    case '<':
                    case '>':
                    case '\'':
                    case '"':
                        return false;
                    default:
                        break;
                }
                if (aChar == '&')
                {
                    if (aPos + 3 < aMaxLen && xmlString.Substring(aPos + 1, 3) == conLtMark)
                        aPos += 3;
                    else if (aPos + 3 < aMaxLen && xmlString.Substring(aPos + 1, 3) == conGtMark)
                        aPos += 3;
                    else if (aPos + 4 < aMaxLen && xmlString.Substring(aPos + 1, 4) == conAmpMark)
                        aPos += 4;
                    else if (aPos + 5 < aMaxLen && xmlString.Substring(aPos + 1, 5) == conAposMark)
                        aPos += 5;
                    else if (aPos + 5 < aMaxLen && xmlString.Substring(aPos + 1, 5) == conQuotMark)
                        aPos += 5;
                    else
                        return false;
                }
                else
                    aPos++;
            }
            return true;
        }

        public static bool IsXMLStream(Stream stream)
        {
            long aPos = stream.Position;
            bool aRet = false;
            try
            {
                byte[] aBuffer = new byte[Encoding.UTF8.GetByteCount(defXMLUtf8Header)];
                int result = stream.Read(aBuffer, 0, aBuffer.Length);
                if (result != aBuffer.Length)
                    stream.Position = aPos;
                else
                {
                    string aStr = Encoding.UTF8.GetString(aBuffer);
                    if (defXMLUtf8Header != aStr) stream.Position = aPos;
                }
                result = 0;
                char c;
                do
                {
                    c = (char)(result = stream.ReadByte());
                } while (result > 0 && (c == '\r' || c == '\n' || c == '\t' || c == ' '));
                stream.Position -= 1;
                aBuffer = new byte[defXMLDataHeader.Length];
                result = stream.Read(aBuffer, 0, defXMLDataHeader.Length);
                if (result == defXMLDataHeader.Length)
                {
                    string aStr = Encoding.UTF8.GetString(aBuffer);
                    if (defXMLDataHeader == aStr)
                        aRet = true;
                }
            }
            finally
            {
                stream.Position = aPos;
            }
            return aRet;
        }

        public static bool IsUtf8Stream(Stream stream)
        {
            long aPos = stream.Position;
            bool aRet = false;
            try
            {
                byte[] aBuffer = new byte[defXMLUtf8Header.Length];
                int result = stream.Read(aBuffer, 0, defXMLUtf8Header.Length);
                if (result == defXMLUtf8Header.Length)
                {
                    string aStr = Encoding.UTF8.GetString(aBuffer);
                    if (defXMLUtf8Header == aStr)
                        aRet = true;
                }
            }
            finally
            {
                stream.Position = aPos;
            }
            return aRet;
        }

        public static string DecodeXMLString(string xmlString, bool decodeCrLf)
        {
            if (string.IsNullOrEmpty(xmlString)) return xmlString;
            string aRet = xmlString;
            aRet = aRet.Replace(conLtTag, "<");
            aRet = aRet.Replace(conGtTag, ">");
            aRet = aRet.Replace(conAposTag, "'");
            aRet = aRet.Replace(conQuotTag, "\"");
            if (decodeCrLf)
            {
                aRet = aRet.Replace(conXATag, "\n");
                aRet = aRet.Replace(conXDTag, "\r");
            }
            aRet = aRet.Replace(conAmpTag, "&");
            return aRet;
        }

        public static string EncodeXMLString(string xmlString, bool encodeCrLf)
        {
            if (string.IsNullOrEmpty(xmlString)) return xmlString;
            string aRet = xmlString;
            aRet = aRet.Replace("&", conAmpTag);
            aRet = aRet.Replace("<", conLtTag);
            aRet = aRet.Replace(">", conGtTag);
            aRet = aRet.Replace("'", conAposTag);
            aRet = aRet.Replace("\"", conQuotTag);
            if (encodeCrLf)
            {
                aRet = aRet.Replace("\r", conXDTag);
                aRet = aRet.Replace("\n", conXATag);
            }
            return aRet;
        }

        public static T FromXmlString<T>(string xmlString)
        {
            Type aType = typeof(T);
            T aRet = default(T);

            if (aType == typeof(DateTime))
            {
                DateTime aV;
                DateTimeFormatInfo aInfo = new DateTimeFormatInfo();
                aInfo.ShortDatePattern = "yyyy-MM-dd";
                aInfo.LongDatePattern = "yyyy-MM-dd";
                aInfo.LongTimePattern = "HH-mm-ss";
                aInfo.ShortTimePattern = "HH-mm-ss";
                if (DateTime.TryParseExact(xmlString, aInfo.ShortDatePattern + "T" + aInfo.LongTimePattern, aInfo, DateTimeStyles.None, out aV) || DateTime.TryParse(xmlString, aInfo, DateTimeStyles.None, out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(int))
            {
                int aV;
                if (int.TryParse(xmlString,out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(float))
            {
                float aV;
                if (float.TryParse(xmlString,out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(double))
            {
                double aV;
                if (double.TryParse(xmlString,out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(decimal))
            {
                decimal aV;
                if (decimal.TryParse(xmlString, out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(bool))
            {
                bool aV;
                if (bool.TryParse(xmlString,out aV))
                {
                    aRet = (T)Convert.ChangeType(aV, aType);
                }
                return aRet;
            }

            if (aType == typeof(string))
            {
                aRet = (T)Convert.ChangeType(xmlString, aType);
                return aRet;
            }

            return aRet;
        }

        public static string ToXMLString<T>(T obj)
        {
            if (obj is DateTime)
                return ((DateTime)Convert.ChangeType(obj,typeof(DateTime))).ToString("yyyy-MM-ddTHH-mm-ss");
            return obj.ToString();
        }

        public static int PosXMLString(string subStr, string str, int start)
        {
            int aRet = 0;
            int subStrLen = subStr.Length;
            int strLen = str.Length;

            if (subStrLen == 0 || start + subStrLen > strLen + 1)
                return aRet;

            for (int i = start; i <= strLen; i++)
            {
                int j = 1;
                while (j <= subStrLen && i <= strLen && subStr[j - 1] == str[i - 1])
                {
                    j++;
                    i++;
                }
                if (j == subStrLen + 1)
                {
                    aRet = i - subStrLen;
                    break;
                }
                i -= j - 1;
            }
            return aRet;
        }

        public static void SetIndentText(int level, ref string text, bool autoIndent)
        {
            string aText = "";
            if (autoIndent && level > 0)
            {
                int aLen = text.Length;
                int aSize = level * defIndentNum;
                for (int i = 0; i < aSize; i++)
                {
                    aText += defIndentChar;
                }
                aText += text;
                text = aText;
            }
        }

        public static int HashOf(string s)
        {
            int aRet = 0;
            char aChar;
            for (int i = 1; i < s.Length; i++)
            {
                aChar = s[i];
                if (aChar >= 'A' && aChar <= 'Z')
                    aChar = Convert.ToChar(aChar.ToString().ToLower());
                aRet = (aRet << 2 | aRet << (Marshal.SizeOf(aRet) * 8 - 2)) ^ aChar;
            }
            return aRet;
        }

        public static int PosExcludeQuotationMark(char c, string s, int Offset = 0)
        {
            int aRet = -1;
            if (c == ' ' || s == "")
                return aRet;
            int aLen = s.Length;
            int aPos = Offset;
            if (aPos < 0)
                aPos = 0;
            else if (aPos > aLen)
                aPos = aLen;
            int aQuot = 0;
            while (aPos < aLen)
            {
                if (s[aPos] == '"')
                    aQuot++;
                else if (s[aPos] == c && (aQuot & 1) == 0)
                {
                    aRet = aPos;
                    break;
                }
                aPos++;
            }
            return aRet;
        }

        public static string CopyTrimSpaceAndQuotationMark(string s, int index)
        {
            string aRet = "";
            int aLen = s.Length - 1;
            while (index <= aLen && s[index] <= ' ')
                index++;
            if (index <= aLen && s[index] == '"')
                index++;
            if (index > aLen)
            {
                aRet = "";
                return aRet;
            }
            while (s[aLen] <= ' ')
            {
                aLen--;
            }
            if (aLen > 0 && s[aLen] == '"')
                aLen--;
            aRet = s.Substring(index, aLen - index + 1);
            return aRet;
        }

        public static IXMLDocument LoadXMLDocument(string fileName)
        {
            IXMLDocument doc = Create();
            doc.LoadFromFile(fileName);  //doc: {DocumentElement: root node}
            return doc;
        }

        public static bool XMLStringToBool(string s)
        {
            return string.Compare(s, defBoolTrueText, true) == 0;
        }

        public static string BoolToXMLString(bool v)
        {
            if (v)
                return defBoolTrueText;
            else
                return defBoolFalseText;
        }

        public static string FloatToXMLString(double v)
        {
            char aDecSeparator;
            aDecSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            string aRet = v.ToString();
            if (aDecSeparator != '.')
            {
                int aPos = 0;
                aPos = PosXMLString(aDecSeparator.ToString(), aRet, 1);
                if (aPos != 0)
                    aRet = aRet.Substring(0, aPos - 1) + '.' + aRet.Substring(aPos);
            }
            return aRet;
        }

        public static double XMLStringToFloat(string s)
        {
            double aRet;
            int aPos;
            string aStr;
            char aOldDecSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            aRet = 0;
            if (s == "")
            {
                aRet = 0;
                return aRet;
            }

            if (aOldDecSeparator != '.')
            {
                aStr = s;
                aPos = PosXMLString('.'.ToString(), aStr, 1);
                if (aPos != 0)
                {
                    aStr = aStr.Substring(0, aPos - 1) + aOldDecSeparator + aStr.Substring(aPos);
                }
                aRet = Convert.ToDouble(aStr);
            }
            else
                aRet = Convert.ToDouble(s);
            return aRet;
        }

        public static int XMLStringToInt(string s)
        {
            int aRet = 0;
            if (s != "")
                aRet = int.Parse(s);
            return aRet;
        }

        public static uint XMLStringToUInt32(string s)
        {
            uint aRet = 0;
            if (s != "")
                aRet = uint.Parse(s);
            return aRet;
        }

        public static string IntToXMLString(int v)
        {
            return v.ToString();
        }

        public static string UInt32ToXMLString(uint v)
        {
            return v.ToString();
        }

        public static int GetFirstNonCharIdx(string aStr, char _char, int offSet, bool isReverse = false)
        {
            int nextIdx;
            int nextIdx1 = offSet;
            int len = aStr.Length;
            if (!isReverse)
            {
                for (int i = offSet; i < len; i++)
                {
                    if (aStr[i] != _char)
                    {
                        nextIdx1 = i;
                        return nextIdx1;
                    }
                }
            }
            else
            {
                for (int i = offSet - 1; i >= 0; i--)
                {
                    if (aStr[i] != _char)
                    {
                        nextIdx1 = i;
                        return nextIdx1;
                    }
                }
            }
            return nextIdx1;

        }

        public static int GetFirstCharIdx(string aStr, char _char, int offSet, bool isReverse = false)
        {
            int result;
            int nextIdx = offSet;
            int len = aStr.Length;
            if (!isReverse)
            {
                for (int i = offSet; i < len; i++)
                {
                    if (aStr[i] == _char)
                    {
                        nextIdx = i;
                        return nextIdx;
                    }
                }
            }
            else
            {
                for (int i = offSet; i >= 0; i--)
                {
                    if (aStr[i] == _char)
                    {
                        nextIdx = i;
                        return nextIdx;
                    }
                }
            }
            return nextIdx;
        }



        // Do not trim normal spaces in the middle of the string.
        public static string CopyTrimXMLString(string s, int start, int end)
        {
            string aRet = "";
            int aLen = s.Length;
            while (start <= end && s[start] <= ' ')
            {
                start++;
            }
            while (end >= start && s[end] <= ' ')
            {
                end--;
            }
            if (start > end)
            {
                aRet = "";
                return aRet;
            }
            else
            {
                aLen = end - start + 1;
                aRet = s.Substring(start, aLen);
            }
            return aRet;
        }

        /// <param name="offset">
        /// 起始位置
        /// </param>
        public static bool FindQuotationStr(string s, int offset, ref string f, ref int endPos)
        {
            int aLen, aPos, aQuot;
            char aQuotChar;
            bool aRet = false;
            aLen = s.Length;
            aQuotChar = Convert.ToChar(Chr(0));
            if (aLen == 0)
                return aRet;
            aPos = offset;
            if (aPos < 0)
                aPos = 0;
            else if (aPos > aLen)
                aPos = aLen;
            aQuot = 0;
            int aStartPos = 0;
            while (aPos < aLen)
            {
                if (s[aPos] == '"' || s[aPos] == '\'')
                {
                    if (aQuot == 1 && s[aPos] != aQuotChar)
                    {
                        aPos++;
                        continue;
                    }
                    aQuot++;
                    if (aQuot == 1)
                    {
                        aStartPos = aPos;
                        aQuotChar = s[aPos];
                    }
                    else if (aQuot == 2)// 只支持"属性值"检索
                    {
                        f = s.Substring(aStartPos + 1, aPos - 1 - (aStartPos + 1) + 1);
                        endPos = aPos;
                        aRet = true;
                        break;
                    }
                }
                aPos++;
            }
            return aRet;
        }

        public static string Chr(int asciiCode)
        {
            if (asciiCode >= 0 && asciiCode <= 255)
            {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)asciiCode };
                string strCharacter = asciiEncoding.GetString(byteArray);
                return (strCharacter);
            }
            else
            {
                throw new Exception("ASCII Code is not valid.");
            }
        }

        public static string GetChildNodeValue(IXMLNode node, string AChildNodeName, bool checkNode, string defaultValue, bool trimFlag = true)
        {
            string aValue = defaultValue;
            IXMLNode aNode = node == null ? null : node.FindSingleChildByName(AChildNodeName);
            if (aNode != null)
            {
                aValue = aNode.AsString;
                if (trimFlag)
                    aValue = aValue.Trim();
            }
            else if (checkNode)
            {
            }
            return aValue;
        }

        public static int GetChildNodeValue(IXMLNode ANode, string AChildNodeName, bool ACheckNode, string ADefaultValue, Type AEnumTypeInfo, string APrefix)
        {
            int aRet = 0;
            IXMLNode aNode = ANode == null ? null : ANode.FindSingleChildByName(AChildNodeName);
            if (aNode != null)
            {
                if (aNode.AsString.Trim() != "")
                    aNode.AsString.Trim();
            }
            else if (ACheckNode)
            {
            }
            if (aNode != null)
            {
            }
            return aRet;
        }

        public static int GetEnumValue(string AValue, Type AEnumTypeInfo, string APrefix)
        {
            int aRet = 0;
            return aRet;
        }

        public static string GetNodeAttrValue(IXMLNode node, string attrName, bool checkNode, string defaultValue, bool trimFlag = true, string nodeName = "")
        {
            string aValue = "";
            int aIdx = node == null ? -1 : node.Attributes.IndexOf(attrName);
            if (aIdx != -1)
            {
                aValue = node.Attributes[aIdx].AsString;
                if (trimFlag)
                    aValue = aValue.Trim();
            }
            if (!checkNode && aValue == "") aValue = defaultValue;
            if (checkNode && aValue == "")
            {
            }
            return aValue;
        }
        public static IXMLNode XMLStringToNode(string AXML)
        {
            IXMLNode aNode;
            XMLOptions aOptions = XMLOptions.None;
            Type aT = Type.GetType(CommonConfig.GetConfig().XmlSection.NodeType);
            aNode = Activator.CreateInstance(aT, new object[] { null, aOptions, XMLNodeType.ntElement }) as IXMLNode;
            aNode.XML = AXML;
            return aNode;
        }
    }
}
