/*
 * Represents a DROP PROCEDURE statement as a list of procedure names held in a TGQLStrings child.
 * ParseText reads the keywords DROP and PROCEDURE case-insensitively and hands the rest of the
 * text to the name list. CheckSyntax then requires at least one name and validates each one, and
 * GetGQLText writes the statement back from that list. Initialize creates the list as a child
 * owned by this statement, so ParseText, Clear, CheckSyntax and Assign all expect it to exist.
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
    /// 删除存储过程语句
    /// </summary>
    public class TGQLDropProcedureStatement : TGQLStatement
    {
        #region 公开属性

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtDropProcedure; }
        }

        /// <summary>
        /// 存储过程名列表
        /// </summary>
        public TGQLStrings ProcedureNames { get; private set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLDropProcedureStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset,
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
            // The list starts empty with offset 0; its real text and offsets only arrive when
            // ParseText runs.
            this.ProcedureNames = new TGQLStrings(this, mapInfos, 0, "");
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            return GEPUtils.Indent(indentSpace) + "DROP PROCEDURE " + this.ProcedureNames.AsString;
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // No block options are needed because only the two leading keywords are read as
            // tokens; the names are split by the list itself.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            if (!string.Equals(parser.ReadNext(), "Drop", StringComparison.OrdinalIgnoreCase))
            {
                // The error position adds offset - 1 to the token's position inside gqlText to
                // place it in the whole script, e.g. offset 10 with a token at 3 reports 12.
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    (offset - 1 + parser.TokenStartPos));
            }
            if (!string.Equals(parser.ReadNext(), "PROCEDURE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    (offset - 1 + parser.TokenStartPos));
            }
            // parser.Position is just past PROCEDURE, so the substring holds only the names, and
            // offset - 1 + parser.Position keeps the list's offsets aligned with the script.
            this.ProcedureNames.ParseText(gqlText.Substring(parser.Position), mapInfos,
                offset - 1 + parser.Position);
        }

        ///<inheritdoc/>
        public override void Clear()
        {
            base.Clear();
            this.ProcedureNames.Clear();
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo,
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Text that ends right after PROCEDURE parses without error and leaves the list empty,
            // so the missing name is caught here.
            if (this.ProcedureNames.Count == 0)
            {
                throw new EGQLException("缺存储过程名", this.GetOffset(mapInfos, ""));
            }
            for (int i = 0; i < this.ProcedureNames.Count; i++)
            {
                // Each name is checked at its own stored offset, so an error points at that name
                // rather than at the statement.
                GQLParserUtils.CheckSimpleName(this.ProcedureNames[i], "存储过程名",
                    this.ProcedureNames.Items[i].GetOffset(mapInfos, ""));
            }
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLDropProcedureStatement, since the as cast yields null for any
            // other type.
            this.ProcedureNames.Assign((source as TGQLDropProcedureStatement).ProcedureNames);
        }
        #endregion
    }
}
