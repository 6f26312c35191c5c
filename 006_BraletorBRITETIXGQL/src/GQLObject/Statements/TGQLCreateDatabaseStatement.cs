/*
 * Parses and rebuilds a CREATE DATABASE statement: two keywords, one database name, and the file
 * specifications after it. A TGQLFileSpecs child created in Initialize handles those
 * specifications. ParseText stores the name's script position under the key DatabaseName, and
 * CheckSyntax reads it back to report name errors. GetGQLText, Assign and Clear each handle the
 * name first and the child second.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.Common.Text;
using System;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 创建数据库
    /// TGQLCreateDatabaseStatement = class(TGQLStatement)
    /// </summary>
    public class TGQLCreateDatabaseStatement : TGQLStatement
    {
        public override Braletor.BRITETIX.GQL.GQLType.TGQLType GQLType
        {
            get
            {
                return Braletor.BRITETIX.GQL.GQLType.TGQLType.gtCreateDatabase;
            }
        }

        public TGQLCreateDatabaseStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        private string _databaseName;
        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                _databaseName = Trim(value);
            }
        }

        /// <summary>
        /// 数据库定义中包含的FileSpecs
        /// </summary>
        public TGQLFileSpecs FileSpecs { get; private set; }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            FileSpecs = new TGQLFileSpecs(this, mapInfos);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);

            // Keywords are compared case-insensitively. A mismatch throws at once, with the whole
            // statement text and the position of the offending token.
            if (!string.Equals(textParser.ReadNext(), "Create", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + textParser.TokenStartPos);
            }

            if (!string.Equals(textParser.ReadNext(), "DataBase", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + textParser.TokenStartPos);
            }

            DatabaseName = textParser.ReadNext();

            // The name is checked here as a simple name and checked again with CheckDatabaseName
            // in CheckSyntax; both checks use the position of the name token.
            GQLParserUtils.CheckSimpleName(DatabaseName, "数据库名", offset - 1 + textParser.TokenStartPos);
            SetOffset(mapInfos, "DatabaseName", offset - 1 + textParser.TokenStartPos);

            // Everything after the name token, starting at the parser's current position, goes to
            // FileSpecs, whose script position comes from the same offset - 1 shift.
            FileSpecs.ParseText(gqlText.Substring(textParser.Position), mapInfos, offset - 1 + textParser.Position);
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // Only the first line gets the outer indent; the file specs are rendered two spaces
            // deeper on the lines that follow.
            string result = "CREATE DATABASE " + DatabaseName + System.Environment.NewLine;
            result += FileSpecs.GetGQLText(indentSpace + 2);
            return GEPUtils.Indent(indentSpace) + result;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            GQLParserUtils.CheckDatabaseName(DatabaseName, GetOffset(mapInfos, "DatabaseName"));
            FileSpecs.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // This goes through the setter, so the copied name is trimmed again. The cast throws
            // if source is another statement type.
            DatabaseName = ((TGQLCreateDatabaseStatement)source).DatabaseName;
            this.FileSpecs.Assign(((TGQLCreateDatabaseStatement)source).FileSpecs);
        }

        public override void Clear()
        {
            base.Clear();
            DatabaseName = string.Empty;
            this.FileSpecs.Clear();
        }
    }
}
