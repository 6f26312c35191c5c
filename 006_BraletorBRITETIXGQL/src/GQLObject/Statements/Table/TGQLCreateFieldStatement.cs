/*
 * Parses, prints and copies a CREATE FIELD statement of the form "CREATE FIELD definitions ON
 * table", holding the definitions in a field definition list. ParseText checks the two keywords
 * and takes the text between FIELD and the first ON token as the list text. The single token after
 * ON becomes the base TableName. GetGQLText prints them back in that order. The list is created in
 * Initialize and is used without null checks by parsing, copying, clearing, syntax checking and
 * the constant and parameter passes.
 */
using System;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.Common.Text;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLCreateFieldStatement:TGQLTableStatement
    {
        /// <summary>
        /// 获取GQL类型。
        /// </summary>
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtCreateField;
            }
        }

        /// <summary>
        /// 字段定义列表。
        /// </summary>
        public TGQLFieldDefs FieldDefs { get; private set; }

        /// <summary>
        /// 构建函数。
        /// </summary>
        /// <param name="owner">持有者</param>
        /// <param name="mapInfos">映射信息</param>
        /// <param name="offset">在发生错误时报告的偏移量 </param>
        /// <param name="gqlText">源文本, 这个参数允许为null或""</param>
        public TGQLCreateFieldStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, String gqlText)
            :base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 当构造函数调用时, 调用此函数.
        /// </summary>
        /// <param name="mapInfos">映射信息</param>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // The list is owned by this statement and starts from empty text.
            FieldDefs = new TGQLFieldDefs(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Base substitution runs first, then the list receives the same constant tables.
        /// </summary>
        internal override void DoTransConsts(System.Collections.Hashtable globalConstHash, System.Collections.Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            FieldDefs.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(System.Collections.Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            FieldDefs.DoTransParams(paramHash);
        }

        /// <summary>
        /// 解析GQL源文本。
        /// </summary>
        /// <param name="gqlText">源文本</param>
        /// <param name="mapInfos">映射信息</param>
        /// <param name="offset">在发生错误时报告的偏移量</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // The parser is created without the bracket, begin/end block and comment-skipping
            // options used in the ALTER FIELD parser.
            IGrandTextParser tempParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // Keywords match case-insensitively. Error positions are offset plus the token start,
            // minus one.
            if (!String.Equals(tempParser.ReadNext(), "Create", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            if (!String.Equals(tempParser.ReadNext(), "FIELD", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // The field part runs from just after FIELD to the start of the first token equal to
            // ON. An ON token anywhere inside the definitions would therefore end it there.
            int tempFieldBegin = tempParser.Position;
            String words = tempParser.ReadNext();
            while (!String.IsNullOrEmpty(words) && !String.Equals(words, "On", StringComparison.OrdinalIgnoreCase))
            {
                words = tempParser.ReadNext();
            }
            // No ON before the end of text is reported as a missing ON clause.
            if (String.IsNullOrEmpty(words))
            {
                throw new EGQLException(String.Format("非法语句{0}，缺On子句", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            int tempFieldEnd = tempParser.TokenStartPos;
            String subString = gqlText.Substring(tempFieldBegin, tempFieldEnd - tempFieldBegin);
            TableName = tempParser.ReadNext();
            // Any token after the table name is rejected, so ON must be the last clause.
            if (!String.IsNullOrEmpty(tempParser.ReadNext()))
            {
                throw new EGQLException(String.Format("非法语句{0}，On子句必须在最后", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // The offset is shifted by the field part's start so that errors inside the list map
            // back to the full statement.
            FieldDefs.ParseText(subString, mapInfos, offset - 1 + tempFieldBegin);
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // Keywords are printed in upper case whatever casing the input used.
            return GEPUtils.Indent(indentSpace) + "CREATE FIELD " + FieldDefs.AsString + " ON " + TableName;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            FieldDefs.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// 对象赋值。
        /// </summary>
        /// <param name="source">来源对象</param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLCreateFieldStatement; its list is copied into this statement's
            // existing list.
            FieldDefs.Assign((source as TGQLCreateFieldStatement).FieldDefs);
        }

        /// <summary>
        /// 清除属性值。
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FieldDefs.Clear();
        }
    }
}
