/*
 * Represents a DROP TABLE statement whose table names live in a TGQLStrings child created by
 * Initialize. ParseText expects the keywords DROP and TABLE, matched case-insensitively, and
 * passes everything after them to the name list with offsets mapped into the full script.
 * CheckSyntax validates each name with GQLParserUtils.CheckTableName, and GetGQLText rebuilds the
 * text from the list. Keyword errors in this class go through GEPUtils.GEPErrorFmt and
 * GEPUtils.GEPError rather than a thrown EGQLException.
 */
using System;

using Braletor.Common;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 删除表语句
    /// </summary>
    public class TGQLDropTableStatement : TGQLStatement
    {
        #region 公开属性
        /// <summary>
        /// 表名列表
        /// </summary>
        public TGQLStrings TableNames { get; private set; }

        /// <summary>
        /// 语句类型
        /// </summary>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDropTable; }
        }

        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLDropTableStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset,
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
            // The name list is created here, empty and owned by this statement, before ParseText
            // fills it.
            this.TableNames = new TGQLStrings(this, mapInfos, 0, "");
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DROP TABLE " + this.TableNames.AsString;
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, 
            TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            // An empty list is reported at the statement's own offset, which GetOffset looks up
            // under the empty key.
            if (this.TableNames.Count == 0)
            {
                GEPUtils.GEPError("", GetOffset(mapInfos, ""));
            }
            for (int i = 0; i < this.TableNames.Count; i++)
            {
                // Each table name is checked at the offset recorded for that item, together with
                // four fixed flags passed to CheckTableName.
                GQLParserUtils.CheckTableName(this.TableNames[i],
                    this.TableNames.Items[i].GetOffset(mapInfos, ""), true, true, false, false);
            }
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source has to be a TGQLDropTableStatement, because the as cast gives null for other
            // types.
            this.TableNames.Assign((source as TGQLDropTableStatement).TableNames);
        }

        /// <summary>
        /// 清空，除Owner外置空
        /// </summary>
        public override void Clear()
        {
            // Here the table list is emptied before base.Clear runs.
            this.TableNames.Clear();
            base.Clear();
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // A wrong first word is reported at its position within the script, found by adding
            // offset - 1 to TokenStartPos.
            if (!string.Equals(parser.ReadNext(), "Drop", StringComparison.OrdinalIgnoreCase))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[]{gqlText}, 
                    (offset - 1 + parser.TokenStartPos));
            }
            if (!string.Equals(parser.ReadNext(), "Table", StringComparison.OrdinalIgnoreCase))
            {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]",new string[]{gqlText},
                    (offset - 1 + parser.TokenStartPos));
            }
            // Everything after TABLE goes to the list; offset - 1 + parser.Position keeps the
            // list's positions relative to the whole script.
            this.TableNames.ParseText(gqlText.Substring(parser.Position), mapInfos, offset - 1 + parser.Position);
        }
        #endregion
    }
}
