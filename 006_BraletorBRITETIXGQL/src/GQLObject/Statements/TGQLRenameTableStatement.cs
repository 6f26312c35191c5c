/*
 * Models a RENAME TABLE statement of the form RENAME TABLE source TO target. ParseText reads the
 * keywords in that order and stores both table names as read. CheckSyntax later validates both
 * names with the same flags. GetGQLText writes the statement back in the same form, without a
 * trailing semicolon.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using Braletor.GEP.Core;
    using Braletor.Common.Text;
    using System;

    public class TGQLRenameTableStatement : TGQLStatement
    {
        private string _sourceTableName;
        private string _targetTableName;

        public TGQLRenameTableStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must be a TGQLRenameTableStatement. Both values pass through the setters
            // again.
            this.SourceTableName = (source as TGQLRenameTableStatement).SourceTableName;
            this.TargetTableName = (source as TGQLRenameTableStatement).TargetTableName;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Both names are checked against the statement offset, because no per-name positions
            // are kept.
            GQLParserUtils.CheckTableName(this.SourceTableName, this.GetOffset(mapInfos, ""), true, true, false, false);
            GQLParserUtils.CheckTableName(this.TargetTableName, this.GetOffset(mapInfos, ""), true, true, false, false);
        }

        public override void Clear()
        {
            base.Clear();
            this.SourceTableName = string.Empty;
            this.TargetTableName = string.Empty;
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return (GEPUtils.Indent(indentSpace) + "RENAME TABLE " + this.SourceTableName + " TO " + this.TargetTableName);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // Keywords compare case-insensitively. A wrong RENAME or TABLE gives the
            // illegal-statement error at that token.
            if (!string.Equals(parser.ReadNext(), "RENAME", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), (offset - 1) + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "TABLE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), (offset - 1) + parser.TokenStartPos);
            }
            // For RENAME TABLE A TO B the source is A and the target is B. Neither is validated
            // until CheckSyntax.
            this.SourceTableName = parser.ReadNext();
            if (!string.Equals(parser.ReadNext(), "TO", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException($"当前语句{gqlText}缺TO关键字", (offset - 1) + parser.TokenStartPos);
            }
            this.TargetTableName = parser.ReadNext();
            // Any token after the target name is reported as a missing semicolon.
            if (!string.IsNullOrEmpty(parser.PeekNext()))
            {
                throw new EGQLException($"当前语句{gqlText}缺分号", (offset - 1) + parser.TokenStartPos);
            }
        }

        public string SourceTableName
        {
            get
            {
                return this._sourceTableName;
            }
            set
            {
                // Every assignment, including those in Clear and Assign, passes through this.Trim.
                this._sourceTableName = this.Trim(value);
            }
        }

        public string TargetTableName
        {
            get
            {
                return this._targetTableName;
            }
            set
            {
                this._targetTableName = this.Trim(value);
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtRenameTable;
            }
        }
    }
}
