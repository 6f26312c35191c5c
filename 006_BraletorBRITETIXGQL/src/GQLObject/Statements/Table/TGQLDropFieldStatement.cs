/*
 * Parses, checks, prints and copies a DROP FIELD statement of the form "DROP FIELD names ON
 * table". ParseText takes the text between FIELD and the first ON token as a list of field names,
 * and the single token after ON as the table name. CheckSyntax then requires at least one name and
 * checks each name against this statement at its own recorded offset. GetGQLText prints the same
 * shape with upper-case keywords.
 */
using System;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLDropFieldStatement:TGQLTableStatement
    {
        /// <summary>
        /// 获取GQL类型。
        /// </summary>
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtDropField;
            }
        }

        /// <summary>
        /// 字段名列表。
        /// </summary>
        public TGQLStrings FieldNames { get; private set; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="owner">持有者</param>
        /// <param name="mapInfos">映射信息</param>
        /// <param name="offset">在发生错误时报告的偏移量 </param>
        /// <param name="gqlText">源文本, 这个参数允许为null或""</param>
        public TGQLDropFieldStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, String gqlText)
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
            // The name list is owned by this statement and starts from empty text.
            FieldNames = new TGQLStrings(this, mapInfos, 0, "");
        }

        //GQL格式
        //DROP FIELD abc On tablename
        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DROP FIELD " + FieldNames.AsString + " ON " + TableName;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // The parser is created with TGTPOption.None, as in CREATE FIELD.
            IGrandTextParser tempParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // Keywords match case-insensitively. Errors are positioned at offset plus the token
            // start, minus one.
            if (!String.Equals(tempParser.ReadNext(), "Drop", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            if (!String.Equals(tempParser.ReadNext(), "FIELD", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // The field part spans from just after FIELD to the start of the first ON token.
            int tempFieldBegin = tempParser.Position;
            String words = tempParser.ReadNext();
            while (!String.IsNullOrEmpty(words) && !String.Equals(words, "On", StringComparison.OrdinalIgnoreCase))
            {
                words = tempParser.ReadNext();
            }
            // A missing ON clause is reported at the statement's starting offset.
            if (String.IsNullOrEmpty(words))
            {
                throw new EGQLException(String.Format("非法语句{0}，缺On子句", gqlText), offset);
            }
            int tempFieldEnd = tempParser.TokenStartPos;
            String subString = gqlText.Substring(tempFieldBegin, tempFieldEnd - tempFieldBegin);
            TableName = tempParser.ReadNext();
            // Any token after the table name is rejected; it is also reported at the statement's
            // starting offset.
            if (!String.IsNullOrEmpty(tempParser.ReadNext()))
            {
                throw new EGQLException(String.Format("非法语句{0}，On子句必须在最后", gqlText), offset);
            }
            // Example: "DROP FIELD a, b ON T" hands the text between FIELD and ON to the name list
            // and sets TableName to "T". The offset maps list errors back to the full statement.
            FieldNames.ParseText(subString, mapInfos, offset - 1 + tempFieldBegin);
        }

        public override void Clear()
        {
            base.Clear();
            FieldNames.Clear();
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // An empty list, as from "DROP FIELD ON T", is reported at the statement's own offset.
            if (FieldNames.Count == 0)
            {
                throw new EGQLException("缺字段名", GetOffset(mapInfos));
            }

            // Each name is checked using the offset its own list item recorded during parsing.
            for (int i=0; i < FieldNames.Count; i++)
            {
                GQLParserUtils.CheckFieldName(this, FieldNames[i], FieldNames.Items[i].GetOffset(mapInfos));
            }
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLDropFieldStatement; its names are copied into this statement's
            // existing list.
            FieldNames.Assign((source as TGQLDropFieldStatement).FieldNames);
        }
    }
}
