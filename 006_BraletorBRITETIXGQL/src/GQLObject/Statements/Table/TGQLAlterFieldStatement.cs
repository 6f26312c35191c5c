/*
 * Parses, prints and copies an ALTER FIELD statement of the form "ALTER FIELD [old AS] definition
 * ON table". ParseText splits the text around the first ON token. The single token after ON
 * becomes the base TableName. The part between FIELD and ON either goes whole to FieldDef or, when
 * its second token is AS, is split into OriginFieldName and FieldDef. GetGQLText rebuilds the same
 * two shapes. The child definitions are created in Initialize, and parsing, copying, clearing and
 * the constant and parameter passes all reach into them without null checks.
 */
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.Common.Text;
using System;
using System.Collections;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    public class TGQLAlterFieldStatement:TGQLTableStatement
    {
        /// <summary>
        /// 获取GQL类型。
        /// </summary>
        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtAlterField;
            }
        }

        /// <summary>
        /// 原字段名, 该属性不一定有值。
        /// </summary>
        public String OriginFieldName { get; set; }

        /// <summary>
        /// 获取字段定义。
        /// </summary>
        public TGQLFieldDef FieldDef { get; private set; }

        /// <summary>
        /// 原字段定义。
        /// </summary>
        public TGQLFieldDef OriginFieldDef { get; private set; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="owner">持有者</param>
        /// <param name="mapInfos">映射信息</param>
        /// <param name="offset">在发生错误时报告的偏移量 </param>
        /// <param name="gqlText">源文本, 这个参数允许为""</param>
        public TGQLAlterFieldStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset=0, String gqlText="")
            :base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 当构造函数调用时, 调用此函数.
        /// </summary>
        /// <param name="mapInfos">映射信息</param>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            // Both definitions are owned by this statement and start from empty text; ParseText
            // later fills FieldDef.
            base.Initialize(mapInfos);
            FieldDef = new TGQLFieldDef(this, mapInfos, 0, "");
            OriginFieldDef = new TGQLFieldDef(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Base constant substitution runs first, then the same global and local tables are handed
        /// to the field definition.
        /// </summary>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            FieldDef.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            FieldDef.DoTransParams(paramHash);
        }

        /// <summary>
        /// 解析GQL源文本。
        /// </summary>
        /// <param name="gqlText">源文本</param>
        /// <param name="mapInfos">映射信息</param>
        /// <param name="offset">在发生错误时报告的偏移量</param>
        public override void ParseText(String gqlText, TGQLMapInfos mapInfos, int offset)
        {
            // After the base parse, a fresh parser walks the same text. Bracket and begin/end
            // blocks come back as single tokens, and comments are skipped.
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser tempParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            // Keywords match case-insensitively. On failure the error position is offset plus the
            // token start, minus one, so it points into the caller's full text.
            if(!String.Equals(tempParser.ReadNext(), "ALTER", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            if (!String.Equals(tempParser.ReadNext(), "FIELD", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(String.Format("非法GQL语句[{0}]", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // Position just after FIELD marks where the field part begins; the loop then skips
            // tokens until the first ON or the end of text.
            int tempFieldBegin = tempParser.Position;
            String words = tempParser.ReadNext();
            while (!String.IsNullOrEmpty(words) && !String.Equals(words, "On", StringComparison.OrdinalIgnoreCase))
            {
                words = tempParser.ReadNext();
            }
            // Reaching the end of text without ON means the clause is missing.
            if (String.IsNullOrEmpty(words))
            {
                throw new EGQLException(String.Format("非法语句{0}，缺On子句", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // The field part ends where the ON token starts, so subString holds everything between
            // FIELD and ON.
            int tempFieldEnd = tempParser.TokenStartPos;
            String subString = gqlText.Substring(tempFieldBegin, tempFieldEnd - tempFieldBegin);
            // Exactly one token may follow ON: it becomes the table name, and any further token is
            // rejected.
            TableName = tempParser.ReadNext();
            if (!String.IsNullOrEmpty(tempParser.ReadNext()))
            {
                throw new EGQLException(String.Format("非法语句{0}，On子句必须在最后", gqlText), offset - 1 + tempParser.TokenStartPos);
            }
            // The same parser is pointed at the field part, so Position from here on is relative
            // to subString, not gqlText.
            tempParser.Text = subString;
            OriginFieldName = tempParser.ReadNext();
            // Example: in "ALTER FIELD a AS <definition> ON T", "a" becomes OriginFieldName and
            // FieldDef parses the text after AS. If the second token is anything other than AS,
            // the first token was part of the definition. OriginFieldName is then reset to empty
            // and FieldDef parses the whole field part.
            if (String.Equals(tempParser.ReadNext(), "As", StringComparison.OrdinalIgnoreCase))
            {
                // The error offset adds the field part's start in gqlText and the position after
                // AS within it, each made zero-based, so errors in the definition map back to the
                // full statement.
                FieldDef.ParseText(subString.Substring(tempParser.Position), mapInfos, offset - 1 + tempFieldBegin + tempParser.Position - 1);
            }
            else
            {
                OriginFieldName = string.Empty;
                FieldDef.ParseText(subString, mapInfos, offset - 1 + tempFieldBegin);
            }
        }

        /// <summary>
        /// An empty OriginFieldName selects the short form; otherwise the AS form is printed,
        /// matching the two shapes ParseText accepts.
        /// </summary>
        public override string GetGQLText(int indentSpace = 0)
        {
            if (string.IsNullOrEmpty(OriginFieldName))
                return GEPUtils.Indent(indentSpace) + "ALTER FIELD " + FieldDef.AsString + " ON " + TableName;
            return GEPUtils.Indent(indentSpace) + "ALTER FIELD " + OriginFieldName + " AS " + FieldDef.AsString + " ON " + TableName;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            FieldDef.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// 对象赋值。
        /// </summary>
        /// <param name="source">来源对象</param>
        public override void Assign(TGQLObject source)
        {
            // source must be a TGQLAlterFieldStatement. Its definitions are copied into this
            // statement's existing child objects, so no child reference is shared.
            base.Assign(source);
            FieldDef.Assign((source as TGQLAlterFieldStatement).FieldDef);
            OriginFieldDef.Assign((source as TGQLAlterFieldStatement).OriginFieldDef);
            OriginFieldName = (source as TGQLAlterFieldStatement).OriginFieldName;
        }

        /// <summary>
        /// 清除属性值。
        /// </summary>
        public override void Clear()
        {
            // The base is cleared first, then both field definitions.
            base.Clear();
            FieldDef.Clear();
            OriginFieldDef.Clear();
        }
    }
}
