/*
 * Represents one column of an index definition: a field name, optionally followed by DESC or ASC.
 * ParseText splits the trimmed text at its first space. GetGQLText writes DESC only for descending
 * columns, so an explicit ASC is dropped on output. CheckSyntax validates the field name.
 */
using System;

using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>创建索引定义索引字段用，主要是是否降序。
	/// </summary>
	public class TGQLIndexField : TGQLObject
	{
		private bool FDesc;
		/// <summary>真实表中的字段名，建议采用“NAME”格式。
		/// </summary>
		private string FFieldName = string.Empty;
		/// <summary>真实表中的字段名，建议采用“NAME”格式。
		/// </summary>
		public string FieldName
		{
			get { return FFieldName; }
			set { FFieldName = value.Trim(); }
		}

		/// <summary>是否降序，默认不降序，按“升序”排列。
		/// </summary>
		public bool Desc
		{
			get { return FDesc; }
			set { FDesc = value; }
		}

		public TGQLIndexField(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) :
			base(owner, mapInfos, offset, gqlText)
		{
		}

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			TGQLIndexField FSource = source as TGQLIndexField;
			// Fields are copied directly. source must be a TGQLIndexField.
			FFieldName = FSource.FFieldName; FDesc = FSource.FDesc;
		}

		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			GQLParserUtils.CheckFieldName(this, FFieldName, GetOffset(mapInfos, ""));
		}

		public override void Clear()
		{
			base.Clear();
			FieldName = "";
			Desc = false;
		}

		public override string GetGQLText(int indentSpace)
		{
			string result;
			if (FDesc) {
				result = GEPUtils.Indent(indentSpace) + FFieldName + " DESC";
			} else {
				result = GEPUtils.Indent(indentSpace) + FFieldName;
			}
			return result;
		}

		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			string FFieldText = gqlText.Trim();
			int AFixChar = FFieldText.IndexOf(' ');			//避免字段名中有“Desc Asc”
			if (AFixChar == -1) {
				// With no space, the whole trimmed text is the name and the order is ascending.
				FieldName = FFieldText; Desc = false; return;
			}
			FieldName = FFieldText.Substring(0, AFixChar).Trim();
			FFieldText = FFieldText.Substring(AFixChar).Trim();
			// The keyword is matched without regard to case. For example, "Code desc" gives
			// FieldName "Code" with Desc set. Any other remainder, including several words such as
			// "Code DESC X", is reported as an error.
			if (FFieldText.ToLower().Equals("Desc".ToLower())) {
				Desc = true;
			} else if (FFieldText.ToLower().Equals("Asc".ToLower())) {
				Desc = false;
			} else {
				GQLParserUtils.GQLErrorFmt("非法索引字段定义[{0}]", new string[] { FFieldText }, offset);
			}
		}
	}
}
