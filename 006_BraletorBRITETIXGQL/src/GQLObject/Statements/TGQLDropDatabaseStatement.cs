/*
 * Represents a DROP DATABASE statement holding a list of database names. ParseText checks the two
 * keywords case-insensitively and hands the rest of the text to the name list. CheckSyntax
 * requires at least one name and checks each one at its own recorded position, and GetGQLText
 * writes the keywords in upper case before the list text.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.Common.Text;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using System;

    /// <summary>
    /// DROP DATABASE系列语句
    /// </summary>
    public class TGQLDropDatabaseStatement : TGQLStatement
    {
        /// <summary>
        /// 语句类型
        /// </summary>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDropDatabase; }
        }

        /// <summary>
        /// 数据库名
        /// </summary>
        public TGQLStrings DatabaseNames
        {
            // Created in Initialize and not replaced afterwards, so Clear and Assign change its
            // contents in place.
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLDropDatabaseStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 初始化，包括建立成员变量对象，注册成员属性，事件
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            this.DatabaseNames = new TGQLStrings(this, mapInfos, 0, "");
        }

        /// <summary>
        /// 文本解析
        /// </summary>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            // Any other first or second word throws at once, with the position of the token that
            // failed.
            if (!string.Equals(parser.ReadNext(), "Drop", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "Database", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            }
            // The text after DATABASE goes to the list unchanged, so for DROP DATABASE a, b the
            // list receives " a, b" and positions inside it are shifted by offset - 1 +
            // parser.Position.
            this.DatabaseNames.ParseText(gqlText.Substring(parser.Position), mapInfos, offset - 1 + parser.Position);
        }

        /// <summary>
        /// 取得DROP DATABASE语句文本
        /// </summary>
        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DROP DATABASE " + this.DatabaseNames.AsString;
        }

        /// <summary>
        /// 语法检查
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // An empty list is reported at the statement's own position, because no name position
            // exists to point to.
            if (this.DatabaseNames.Count == 0)
            {
                throw new EGQLException("缺数据库名", this.GetOffset(mapInfos, ""));
            }
            for (int i = 0; i < this.DatabaseNames.Count; i++)
            {
                // Each name is checked at the position stored on its own item, so an error points
                // to that name.
                GQLParserUtils.CheckDatabaseName(this.DatabaseNames[i], this.DatabaseNames.Items[i].GetOffset(mapInfos, ""));
            }
        }

        /// <summary>
        /// 赋值
        /// </summary>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The cast assumes source is also a DROP DATABASE statement.
            this.DatabaseNames.Assign((source as TGQLDropDatabaseStatement).DatabaseNames);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.DatabaseNames.Clear();
        }
    }
}
