/*
 * Holds the parameter list of a GQL function declaration. It turns text such as "a, b: int, out c:
 * string" into one TGQLFuncParam for each variable, and turns them back into declaration text.
 * ParseText splits the text at each ':' and the following ',' into a name part and a type part. It
 * then splits the name part into single names and builds each parameter from its own "name:type"
 * text, adding an "OUT " prefix when the name part starts with out. GetGQLText does the reverse:
 * it joins runs of adjacent parameters that CanMerge accepts into one declaration.
 */
using System;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// GQL函数参数集合类，实现参数合并功能
    /// </summary>
    public class TGQLFuncParams : TGQLObjectList
    {
        
        public TGQLFuncParams(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }


        /// <summary>
        /// 添加一个函数参数
        /// </summary>
        /// <param name="AItem">函数参数对象</param>
        public void Add(TGQLFuncParam AItem)
        {
            // Appends straight onto the underlying list rather than through DoInsert.
            list.Insert(list.Count, AItem);
        }

        /// <summary>
        /// Two parameters share one declaration only when the output flag, data type, type extra
        /// info and default value expression all match; the default value is compared ignoring
        /// case.
        /// </summary>
        private bool CanMerge(TGQLFuncParam param1,TGQLFuncParam param2)
        {
            return (param1.Output == param2.Output)
                && (param1.DataType == param2.DataType)
                && (param1.DataTypeExtInfo == param2.DataTypeExtInfo)
                && (param1.DefaultValue.Expression.ToLower().Equals(param2.DefaultValue.Expression.ToLower()));
        }

        /// <summary>
        /// 获取SQL文本内容，将参数合并，变量名相邻且类型相同的参数合并
        /// </summary>
        /// <param name="indentSpace">缩进空格数</param>
        /// <returns>经参数合并后的SQL文本内容</returns>
        public override string GetGQLText(int indentSpace)
        {
            string result = "";
            if (Count == 0)
            {
                return result;
            }
            
            // Each run is compared with its first parameter at curIndex, not with its neighbour.
            // Example: a:int, b:int, c:string gives declaration text for "a, b" from a, then for
            // "c" from c. Every piece is written with a leading ", ", which Substring(2) strips
            // once at the end.
            int curIndex = 0;

            string varCodes = this[curIndex].VarCode;
            for (int i = 1; i < Count; i++)
            {
                
                if (CanMerge(this[curIndex], this[i]))
                {
                    varCodes = varCodes + ", " + this[i].VarCode;
                }
                else
                {
                    result = result + ", " + this[curIndex].DoGetDeclareText(varCodes, indentSpace);
                    curIndex = i;
                    varCodes = this[curIndex].VarCode;
                }
            }
            result = result + ", " + this[curIndex].DoGetDeclareText(varCodes, indentSpace);
            result = result.Substring(2);
            return result;
        }

        /// <summary>
        /// Returns null when the list is not created. An index outside the list is not checked
        /// here, and an item that is not a TGQLFuncParam comes back as null.
        /// </summary>
        public TGQLFuncParam this[int index]
        {
            get
            {
                if (list == null)
                    return null;
                return list[index] as TGQLFuncParam;
            }
        }

        /// <summary>
        /// 根据参数代码返回某个参数
        /// </summary>
        /// <param name="AParamCode">参数代码</param>
        /// <returns>参数在列表中的索引号，如果没有找到则返回-1</returns>
        public int IndexOf(string AParamCode)
        {
            // Returns the first parameter whose VarCode matches, ignoring case.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].VarCode.ToLower().Equals(AParamCode.ToLower()))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 从GQL文本中解析出结果
        /// </summary>
        /// <param name="gqlText">GQL文本类型</param>
        /// <param name="mapInfos">Map信息集合</param>
        /// <param name="offset">文本在原文本中的偏移量</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            if (string.IsNullOrEmpty(gqlText) || gqlText.Trim() == "")
                return;
            
            //各种设定都是以：开头

            //申明：用, 分割开的变量集合可以是输出类型，但只能是VAR修饰的，不能出现变长参数的形式
            //OUT:  变量类型:默认值
            //OUT?:  变量类型
            //?:  变量类型:默认值
            //	  变量类型
            IGrandTextParser TextParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);
            
            // Reused for every name part by resetting its Text.
            IGrandTextParser NameParser = TGrandTextParser.CreateTextParser("", TGTPOption.tpoSkipComment);
            
            string VarName, VarType;

            //发现类型分割符
            string token = TextParser.ReadNext();
            int start_pos = TextParser.TokenStartPos;

            while (token != "")
            {

                if (token != ":")
                {
                    token = TextParser.ReadNext();
                    continue;
                }

                // The name part is everything from the first token after the last comma (or the
                // start) up to this colon. It may hold several comma-separated names and an out
                // prefix.
                VarName = gqlText.Substring(start_pos, TextParser.TokenStartPos - start_pos).Trim();

                token = TextParser.ReadNext();
                int type_pos = TextParser.TokenStartPos;

                // The type part runs to the next comma or to the end, so a ':default' after the
                // type stays inside VarType.
                while (token != "" && token != ",")
                {
                    token = TextParser.ReadNext();
                }
                if (token == "")
                    VarType = gqlText.Substring(type_pos).Trim();
                else
                    VarType = gqlText.Substring(type_pos, TextParser.TokenStartPos - type_pos).Trim();

                // A colon with an empty name part or type part adds nothing.
                if (!String.IsNullOrEmpty(VarName) && !String.IsNullOrEmpty(VarType))
                {
                    string ioType;
                    // "out" counts as the output marker only when a blank follows it, so "out x"
                    // becomes OUT x while "output" stays a name.
                    if (!(VarName.Trim().ToLower().StartsWith("out") && VarName.Trim().Length > 3 && Char.IsWhiteSpace(VarName.Trim()[3])))
                    {
                        ioType = "";
                    }
                    else
                    {
                        ioType = "OUT ";
                        VarName = VarName.Substring(4).Trim();
                    }

                    NameParser.Text = VarName;
                    
                    string varName = NameParser.ReadNext();
                    while (varName != "")
                    {
                        int _i = NameParser.TokenStartPos;
                        // Each name becomes its own parameter, parsed from text like "OUT
                        // c:string". The offset combines the text offset, the start of the name
                        // part and the name's place within the name part after any out prefix is
                        // removed.
                        Add(new TGQLFuncParam(this, mapInfos, offset - 1 + start_pos - 1 + _i, ioType + varName + ":" + VarType));
                        
                        token = NameParser.ReadNext();
                        // Anything other than a comma between two names is reported as an error
                        // through GQLErrorFmt.
                        if (token != "" && token != ",")
                            GQLParserUtils.GQLErrorFmt("非法语句[{0}], 变量名之间必须用逗号分隔", 
                                new string[] { gqlText }, offset - 1 + start_pos - 1 + _i);
                        varName = NameParser.ReadNext();
                    }
                }
                
                // Moves past the comma that ended the type, so the next name part starts after it.
                token = TextParser.ReadNext();
                start_pos = TextParser.TokenStartPos;
            }
        }
    }
}
