/*
 * Represents a DROP INDEX statement holding a list of index name definitions. ParseText checks the
 * DROP and INDEX keywords case-insensitively, throwing on a mismatch, and passes the remaining
 * text to the list, which parses the entries. CheckSyntax requires the list to be non-empty and
 * then lets it check its own entries, and GetGQLText writes DROP INDEX followed by the list text.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.Common;
    using Braletor.Common.Text;
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLObject.Collections;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;

    /// <summary>
    /// DROP INDEX系列语句
    /// </summary>
    public class TGQLDropIndexStatement : TGQLStatement
    {
        /// <summary>
        /// 语句类型
        /// </summary>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDropIndex; }
        }

        /// <summary>
        /// 索引名列表
        /// </summary>
        public TGQLIndexNameDefs IndexNames
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLDropIndexStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// 初始化，包括建立成员变量对象，注册成员属性，事件
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // Uses an index-name definition list rather than a plain string list, so both parsing
            // and checking of entries are handled by that list.
            this.IndexNames = new TGQLIndexNameDefs(this, mapInfos, 0, "");
        }

        /// <summary>
        /// 获取GQL文本，主要用于将对象模型转化为GQL文本，但语句文本可能与原有的不同
        /// </summary>
        public override string GetGQLText(int indentSpace = 0)
        {
            // Keywords are written in upper case whatever case the source used.
            return Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "DROP INDEX " + this.IndexNames.AsString;
        }

        /// <summary>
        /// 文本解析
        /// </summary>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            // A wrong first or second word throws straight away with the position of that token.
            if (!string.Equals(parser.ReadNext(), "Drop", System.StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "INDEX", System.StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            }
            // Everything after INDEX goes to the list, with positions shifted by offset - 1 +
            // parser.Position so its errors point into the original statement text.
            this.IndexNames.ParseText(gqlText.Substring(parser.Position), mapInfos, offset - 1 + parser.Position);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.IndexNames.Clear();
        }

        /// <summary>
        /// 语法检查
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // An empty list is reported at the statement's own position, because there is no entry
            // to point to.
            if (this.IndexNames.Count == 0)
            {
                throw new EGQLException("缺索引名", this.GetOffset(mapInfos, ""));
            }
            // Unlike the database and function statements, the per-entry checks are left to the
            // list, which receives the same directory, script info and position data.
            this.IndexNames.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        ///  赋值
        /// </summary>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The cast assumes source is also a DROP INDEX statement.
            this.IndexNames.Assign((source as TGQLDropIndexStatement).IndexNames);
        }
    }
    
}
