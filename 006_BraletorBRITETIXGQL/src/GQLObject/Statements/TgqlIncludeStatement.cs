/*
 * Models an INCLUDE statement that names another GQL script file. ParseText keeps everything after
 * the INCLUDE keyword as the file name. DoBuildRefFiles records that file and the including file's
 * reference to it. DoQueryCustomFunction reads and parses the included file to look up a custom
 * function inside it.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.GQL.GQLObject.Collections;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using Braletor.Common.Text;
    using System;
    using System.IO;
    using System.Text;

    public class TGQLIncludeStatement : TGQLStatement
    {
        /// <summary>
        /// A file name containing this character is taken as drive-qualified, so it is used without
        /// joining it to currentDir.
        /// </summary>
        private const string DriveDelim = ":";
        private string _fileName = string.Empty;

        public string FileName
        {
            get
            {
                return this._fileName;
            }
            set
            {
                // A non-null value is required, since Trim is called on it directly.
                this._fileName = value.Trim();
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtInclude;
            }
        }

        public TGQLIncludeStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Copied straight into the field, because the source value was already trimmed by its
            // setter.
            this._fileName = (source as TGQLIncludeStatement)._fileName;
        }

        public override void Clear()
        {
            base.Clear();
            this.FileName = "";
        }

        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
        {
            // The file is registered even when fileName is empty. The reference is added only when
            // an including file is named.
            string inFile = Path.Combine(baseDir, this._fileName);
            refFiles.AddFile(inFile);
            if ((fileName != "") && (inFile != ""))
            {
                refFiles.AddRef(fileName, inFile);
            }
        }

        internal override IGEPCustomFunction DoQueryCustomFunction(string currentDir, string funcName, TGQLObject childStatement)
        {
            IGEPCustomFunction function = null;
            string path = this._fileName;
            // Relative names are joined to the full path of currentDir. With currentDir C:\gql and
            // name lib\a.gql, the path becomes C:\gql\lib\a.gql.
            if (path.IndexOf(DriveDelim) < 0)
            {
                path = Path.GetFullPath(currentDir + Path.DirectorySeparatorChar) + path;
            }
            // A missing file gives null rather than an error.
            if (!File.Exists(path))
            {
                return function;
            }
            string str2 = "";
            FileInfo info = new FileInfo(path);
            FileStream stream = new FileStream(path, FileMode.Open);
            try
            {
                byte[] array = new byte[info.Length];
                stream.Read(array, 0, array.Length);
                // The whole file is read in one call and decoded with Encoding.Default.
                str2 = Encoding.Default.GetString(array);
            }
            finally
            {
                stream.Close();
            }
            TGQLStatements statements = TGQLParser.ParseGQL(str2, null, 0);
            // The included file's directory becomes currentDir, so includes inside it resolve
            // relative to that file.
            function = statements.DoQueryCustomFunction(Path.GetDirectoryName(path), funcName, null);
            return function;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            if (!parser.ReadNext().ToLower().Equals("INCLUDE".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, (offset - 1) + parser.TokenStartPos);
            }
            // The rest of the text after INCLUDE, trimmed, is the file name, so names with spaces
            // stay whole: INCLUDE my lib.gql gives my lib.gql.
            this.FileName = gqlText.Substring(parser.Position).Trim();
        }

        public override string GetGQLText(int indentSpace)
        {
            return (GEPUtils.Indent(indentSpace) + "INCLUDE " + this._fileName);
        }
    }
}
