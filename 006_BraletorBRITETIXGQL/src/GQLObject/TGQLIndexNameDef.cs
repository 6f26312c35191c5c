/*
 * Holds an index name that may be qualified by a table name, written as TableName.IndexName.
 * ParseText splits the text at the first '.'. GetGQLText joins the parts with a dot only when a
 * table name is present. CheckSyntax validates the table name when one is given, and always
 * validates the index name.
 */
using System;

using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	public class TGQLIndexNameDef : TGQLObject
	{
		private string _tableName;
		private string _indexName;


		public TGQLIndexNameDef(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") :
			base(owner, mapInfos, offset, gqlText)
		{
		}

		public string TableName
		{
			get { return _tableName; }
			set {
				// A null or empty value is stored as is, and any other value is trimmed. For this
				// reason the other members test for the table name with IsNullOrEmpty.
				if (string.IsNullOrEmpty(value)) {
					_tableName = value;
					return;
				}
				_tableName = value.Trim();
			}
		}

		public string IndexName
		{
			get { return _indexName; }
			set {
				if (string.IsNullOrEmpty(value)) {
					_indexName = value; 
					return;
				}
				_indexName = value.Trim();
			}
		}

		/// <summary>
		/// 分割TableName.IndexName，前者可选
		/// </summary>
		/// <param name="gqlText"></param>
		/// <param name="mapInfos"></param>
		/// <param name="offset"></param>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
			// Adding '.' as a delimiter makes each dot come back as a token of its own.
			Parser.Delimiters.Add('.');
			string FToken = Parser.ReadNext();
			// The loop stops at the first dot or at the end of the text.
			while (!string.IsNullOrEmpty(FToken) && !string.Equals(FToken, ".")) {
				FToken = Parser.ReadNext();
			}
			// Without a dot, the whole trimmed text is the index name.
			if (string.IsNullOrEmpty(FToken)) {
				TableName = string.Empty;
				IndexName = gqlText.Trim();
			}
			else {
				// The table name is the text before the dot.
				TableName = gqlText.Substring(0, Parser.TokenStartPos);
				// For example, "T1.IX_A" gives TableName "T1" and IndexName "IX_A". Any text after
				// a second dot stays in IndexName.
				IndexName = gqlText.Substring(Parser.Position);
			}
		}

		public override string GetGQLText(int indentSpace = 0)
		{
			// The dot is written only when TableName is set.
			return GEPUtils.Indent(indentSpace) + (string.IsNullOrEmpty(TableName) ? string.Empty : TableName + '.') + IndexName;

		}

		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			if (!string.IsNullOrEmpty(TableName)) {
				GQLParserUtils.CheckTableName(TableName, GetOffset(mapInfos, ""), true, false);
			}
			GQLParserUtils.CheckSimpleName(IndexName, "索引名", GetOffset(mapInfos, ""));
		}

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			TGQLIndexNameDef FSource = source as TGQLIndexNameDef;
			// Copying goes through the setters, so the same trimming rules apply. source must be a
			// TGQLIndexNameDef.
			this.TableName = FSource.TableName;
			this.IndexName = FSource.IndexName;
		}

		public override void Clear()
		{
			base.Clear();
			TableName = string.Empty;
			IndexName = string.Empty;
		}
	}
}
