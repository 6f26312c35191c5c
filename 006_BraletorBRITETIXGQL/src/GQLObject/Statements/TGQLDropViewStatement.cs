/*
 * Represents a DROP VIEW statement holding its view names in a TGQLStrings child created by
 * Initialize. ParseText checks the keywords DROP and VIEW case-insensitively and lets the list
 * parse the remaining text. CheckSyntax rejects an empty list and checks each name as a simple
 * name at its own offset. GetGQLText writes "DROP VIEW" followed by the list's text, and Clear and
 * Assign forward to the list after the base class.
 */
using System;

using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 删除视图语句
    /// </summary>
    public class TGQLDropViewStatement : TGQLStatement
    {
        #region 公开属性

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDropView; }
        }

        /// <summary>
        /// 视图名列表
        /// </summary>
        public TGQLStrings ViewNames { get; private set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLDropViewStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset,
            string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }
        #endregion
        #region 公开方法

        /// <summary>
        /// 建立临时对象，是构造函数的子函数
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // The list starts empty at offset 0; ParseText later supplies its text and offsets.
            this.ViewNames = new TGQLStrings(this, mapInfos, 0, "");
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DROP VIEW " + this.ViewNames.AsString;
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            if (!string.Equals(parser.ReadNext(), "Drop", StringComparison.OrdinalIgnoreCase))
            {
                // Positions are reported in script terms: offset - 1 plus the token start, so
                // offset 5 and a token at 4 gives 8.
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    (offset - 1 + parser.TokenStartPos));
            }
            if (!string.Equals(parser.ReadNext(), "VIEW", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    (offset - 1 + parser.TokenStartPos));
            }
            // The substring starts right after VIEW, so the list receives only the names, with
            // offsets shifted to match.
            this.ViewNames.ParseText(gqlText.Substring(parser.Position), mapInfos,
                offset - 1 + parser.Position);
        }

        ///<inheritdoc/>
        public override void Clear()
        {
            base.Clear();
            this.ViewNames.Clear();
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo,
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Text ending right after VIEW leaves the list empty, and that case is rejected here.
            if (this.ViewNames.Count == 0)
            {
                throw new EGQLException("缺视图名", this.GetOffset(mapInfos, ""));
            }
            for (int i = 0; i < this.ViewNames.Count; i++)
            {
                // Every name is validated at the offset stored on its own item, so the error marks
                // the exact name.
                GQLParserUtils.CheckSimpleName(this.ViewNames[i], "视图名",
                    this.ViewNames.Items[i].GetOffset(mapInfos, ""));
            }
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The as cast requires source to be a TGQLDropViewStatement; other types produce null.
            this.ViewNames.Assign((source as TGQLDropViewStatement).ViewNames);
        }
        #endregion
    }
}
