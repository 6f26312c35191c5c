/*
 * Models a RENAME FIELD statement of the form RENAME FIELD source TO target ON table. ParseText
 * reads the keywords in that fixed order and stores the three names as read. CheckSyntax later
 * validates the table name and both field names. GetGQLText writes them back in the same keyword
 * order, with upper-case keywords and no trailing semicolon.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using Braletor.GEP.Core;
    using Braletor.Common.Text;
    using System;

    public class TGQLRenameFieldStatement : TGQLStatement
    {
        private string _sourceFieldName;
        /// <summary>
        /// Backs TableName. The setters store all three names through this.Trim.
        /// </summary>
        private string _talbeName;
        private string _targetFieldName;

        public TGQLRenameFieldStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must be a TGQLRenameFieldStatement. Its values go through the setters and
            // so through Trim again.
            TGQLRenameFieldStatement statement = source as TGQLRenameFieldStatement;
            this.TableName = statement.TableName;
            this.SourceFieldName = statement.SourceFieldName;
            this.TargetFieldName = statement.TargetFieldName;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Names are checked only here, not while parsing. All three checks use the statement's
            // own offset, because no per-name positions are kept.
            GQLParserUtils.CheckTableName(this.TableName, this.GetOffset(mapInfos, ""), true, true, false, false);
            GQLParserUtils.CheckFieldName(null, this.SourceFieldName, this.GetOffset(mapInfos, ""));
            GQLParserUtils.CheckFieldName(null, this.TargetFieldName, this.GetOffset(mapInfos, ""));
        }

        public override void Clear()
        {
            base.Clear();
            this.TableName = string.Empty;
            this.SourceFieldName = string.Empty;
            this.TargetFieldName = string.Empty;
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return $"{GEPUtils.Indent(indentSpace)}RENAME FIELD {this.SourceFieldName} TO {this.TargetFieldName} ON {this.TableName}";
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // Each keyword is compared case-insensitively. A wrong RENAME or FIELD gives the
            // illegal-statement error at that token.
            if (!string.Equals(parser.ReadNext(), "RENAME", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), (offset - 1) + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "FIELD", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), (offset - 1) + parser.TokenStartPos);
            }
            // Name tokens are taken as read, without checks. For RENAME FIELD A TO B ON T this
            // gives source A, target B and table T.
            this.SourceFieldName = parser.ReadNext();
            if (!string.Equals(parser.ReadNext(), "TO", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException($"当前语句{gqlText}缺TO关键字", (offset - 1) + parser.TokenStartPos);
            }
            this.TargetFieldName = parser.ReadNext();
            // A missing ON is reported at the position of whatever token stood in its place.
            if (!string.Equals(parser.ReadNext(), "ON", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException($"当前语句{gqlText}缺ON关键字", (offset - 1) + parser.TokenStartPos);
            }
            this.TableName = parser.ReadNext();
            // PeekNext looks for any token after the table name. If one is found, it is reported
            // as a missing semicolon.
            if (!string.IsNullOrEmpty(parser.PeekNext()))
            {
                throw new EGQLException($"当前语句{gqlText}缺分号", (offset - 1) + parser.TokenStartPos);
            }
        }

        public string SourceFieldName
        {
            get
            {
                return this._sourceFieldName;
            }
            set
            {
                // Every assignment, including those in Clear and Assign, passes through this.Trim.
                this._sourceFieldName = this.Trim(value);
            }
        }

        public string TableName
        {
            get
            {
                return this._talbeName;
            }
            set
            {
                this._talbeName = this.Trim(value);
            }
        }

        public string TargetFieldName
        {
            get
            {
                return this._targetFieldName;
            }
            set
            {
                this._targetFieldName = this.Trim(value);
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtRenameField;
            }
        }
    }
}
