/*
 * Holds the XML node names and message format strings used by the model readers. It also holds
 * static string rewriters that upgrade expressions written in older data versions. TransInFunction
 * turns the parentheses after an `in` keyword into square brackets. TransParamFieldName prefixes
 * `?` parameter names with a table name. TransStatTypeCaption spells out CNT and AVG and appends a
 * default `.Sum` after bracketed references. BRITETIXTableXMLReader applies these rewriters
 * according to the version of the data it reads.
 */
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Xml;
using System;
using System.Text.RegularExpressions;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXModelXMLBuilder
    {
        public const string CModelNodeName = @"BRITETIXModel";
        public const string CDatabaseNodeName = @"o:Database";
        public const string CTableNodeName = @"o:Table";

        /// <summary>
        /// Messages whose text contains {0} are format strings that take one argument, such as a
        /// version, class, file or table name.
        /// </summary>
        public const string SVerNotSupport = "当前数据版本为[{0}]，读取类不支持";
        public const string SMissingFieldSchemaXMLReader = "字段元数据类[{0}]读取器没有注册";
        public const string SMissingFieldSchemaXMLWriter = "字段元数据类[{0}]写入器没有注册";
        public const string SFieldSchemaXMLReaderClassExisted = "类型为{0}的字段元数据类读取器已经注册";
        public const string SFieldSchemaXMLWriterClassExisted = "类型为{0}的字段元数据类写入器已经注册";
        public const string SDatabaseNotFound = "数据库[{0}]没找到";
        public const string SXMLNodeNotExist = "XML文档没有找到根节点";
        public const string SNeedXMLNode = "XML节点不能为空";
        public const string SDatabaseIsNull = "数据库对象指针为空";
        public const string SDatabaseInModel = "数据库已在模型中，不允许单独装载";
        public const string SNeedTempTable = "只有临时表才能使用当前操作";
        public const string SFileNotExist = "文件{0}不存在";
        public const string SInvalidXMLNode = "配置文件非法";
        public const string SInvalidStream = "流非法";
        public const string SDatabaseNotExist = "数据库{0}不存在";
        public const string STableNotExist = "表{0}不存在";


        /// <summary>
        /// Each pass handles one spelling of the keyword. With a trailing space the offset is 4,
        /// which starts the scan just past the keyword. With `(` the offset is 3, which starts the
        /// scan on the parenthesis itself. Each pass sees the output of the one before.
        /// </summary>
        public static string TransInFunction(string AExpr)
        {
            string LRst = InnerTrans(AExpr, " in ", 4);
            LRst = InnerTrans(LRst, " IN ", 4);
            LRst = InnerTrans(LRst, " In ", 4);
            LRst = InnerTrans(LRst, " iN ", 4);
            LRst = InnerTrans(LRst, " in(", 3);
            LRst = InnerTrans(LRst, " IN(", 3);
            LRst = InnerTrans(LRst, " In(", 3);
            LRst = InnerTrans(LRst, " iN(", 3);
            return LRst;
        }

        /// <summary>
        /// Scanning reads from the unchanged AExpr and writes into charArray. Example with " in "
        /// and offset 4 on "a in (1,2)": LPos is 1 and i starts at 5. The `(` at 5 becomes `[`, and
        /// the `)` at 9 becomes `]`, which ends the inner loop. Since i equals Length-1 the outer
        /// loop stops, giving "a in [1,2]".
        /// </summary>
        private static string InnerTrans(string AExpr, string ASubStr, int AOffset)
        {
            char[] charArray = AExpr.ToCharArray();
            int i;
            int LPos = AExpr.IndexOf(ASubStr);
            bool LFlagOne, LFlagTwo;
            while (LPos >= 0)
            {
                LFlagOne = false;
                LFlagTwo = false;
                i = LPos + AOffset;
                for (; i < AExpr.Length; i++)
                {
                    if (AExpr[i] == '(')
                    {
                        charArray[i] = '[';
                        LFlagOne = true;
                    }
                    else if (AExpr[i] == ')')
                    {
                        charArray[i] = ']';
                        LFlagTwo = true;
                    }
                    if (LFlagOne)
                    {
                        if (LFlagTwo)
                        {
                            break;
                        }
                    }
                }
                // A scan that reached the end, or stopped on the last character, leaves no room
                // for another match, so the search ends. Otherwise the next search starts after
                // the closing parenthesis.
                if (i >= AExpr.Length - 1)
                {
                    break;
                }
                LPos = AExpr.IndexOf(ASubStr, i + 1);
            }
            return new string(charArray);
        }


        /// <summary>
        /// Scans the characters after the `?` at APos. It returns true as soon as it meets `)`, `]`
        /// or a space. It returns false if a `.` comes first, which means the name is already
        /// qualified, or if the string ends. Example: in "[?A]" position 1 gives true, while "?T.A"
        /// gives false.
        /// </summary>
        public static bool NeedTrans(string AExpr, int APos)
        {
            bool LResult = false;
            for (int i = APos + 1; i < AExpr.Length; i++)
            {
                if (AExpr[i] == '.')
                {
                    return LResult;
                }
                else if (AExpr[i] == ')' || AExpr[i] == ']' || AExpr[i] == ' ')
                {
                    LResult = true;
                    return LResult;
                }
            }
            return LResult;
        }


        public static String TransParamFieldName(String AExpr, String ATableName)
        {
            // The `?` marks are visited from right to left, so text inserted after one never
            // shifts the positions still to visit. The guard stops LastIndexOf from being given a
            // start index of -1. Example with table "T": "[?A]" becomes "[?T.A]".
            for (int LIdx = AExpr.LastIndexOf('?'); LIdx >= 0; LIdx = LIdx > 0 ? AExpr.LastIndexOf('?', LIdx - 1) : -1)
            {
                if (NeedTrans(AExpr, LIdx))
                {
                    AExpr = AExpr.Insert(LIdx + 1, ATableName + '.');
                }
            }
            return AExpr;
        }


        public static string TransStatTypeCaption(string AExpr)
        {
            // Case is ignored, so "].cnt" becomes "].Count" and "].Avg" becomes "].Average".
            AExpr = Regex.Replace(AExpr, @"\].CNT", @"].Count", RegexOptions.IgnoreCase);
            AExpr = Regex.Replace(AExpr, @"\].AVG", @"].Average", RegexOptions.IgnoreCase);
            // Every `]` not already followed by `.` gets ".Sum". The scan runs right to left so
            // that insertions don't move positions still to be visited. Example: "[A]+[B].Cnt"
            // becomes "[A]+[B].Count" and then "[A].Sum+[B].Count".
            for (int LIdx = AExpr.LastIndexOf(']'); LIdx >= 0; LIdx = LIdx > 0 ? AExpr.LastIndexOf(']', LIdx - 1) : -1)
            {
                if (LIdx == AExpr.Length - 1)
                {
                    AExpr += ".Sum";
                }
                else if (AExpr[LIdx + 1] != '.')
                {
                    AExpr = AExpr.Insert(LIdx + 1, ".Sum");
                }
            }
            return AExpr;

        }
    }
}
