/*
 * Holds one file definition written as a bracketed, comma-separated list of Key=Value items, and
 * converts it both ways. ParseText checks the outer brackets, cuts the text into items at each
 * top-level comma and at the closing bracket, and hands every non-blank item to DoParseFileSpec.
 * DoParseFileSpec matches the key without regard to case and sets the matching property.
 * GetGQLText writes the properties back but leaves out any that still hold the defaults set by
 * Initialize and Clear (Size 1, MaxSize 0, FileGrowth 10 as a percent). Assign copies every
 * property from another instance.
 */
using System;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Statements;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	public class TGQLFileSpec : TGQLObject
	{
		private string _fileName;

		public TGQLFileSpec(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") :
			base(owner, mapInfos, offset, gqlText)
		{
		}

		public string FileName
		{
			get { return _fileName; }
			set { _fileName = Trim(value); }
		}

		public int Size { get; set; }
		public int MaxSize { get; set; }
		public int FileGrowth { get; set; }
		public bool FileGrowthPercent { get; set; }
		public bool IsPrimaryFile { get; set; }
		public bool IsLogFile { get; set; }

		#region Protected, Internal

		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// These are the values GetGQLText treats as implicit and omits. MaxSize keeps the int
			// default of 0, which GetGQLText also omits.
			Size = 1;
			FileGrowth = 10;
			FileGrowthPercent = true;
		}

		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			if (!GEPUtils.IsBracketPair(gqlText)) {
				throw new EGQLException(string.Format("文件定义项{0}必须用括号括起来", gqlText), offset);
			}
			// Reading starts just past the first '(' so the outer bracket is not taken as a token.
			// txtPos marks where the current item begins.
			int txtPos = gqlText.IndexOf('(') + 1;
			// tpoBracketBlock makes a nested bracketed group come back as one token, so commas
			// inside it do not end an item.
			IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
			Parser.Position = txtPos;
			string FToken = Parser.ReadNext();
			while (!string.IsNullOrEmpty(FToken)) {
				// A comma or the closing ')' ends an item, which runs from txtPos to the
				// separator's start. For example, "(Name = a, Size = 5)" yields "Name = a" at the
				// comma and " Size = 5" at the ')'. A blank item, such as one left by a trailing
				// comma, is skipped.
				if (FToken == "," || FToken == ")") {
					string ATempGQL = gqlText.Substring(txtPos, Parser.TokenStartPos - txtPos);
					if (!string.IsNullOrEmpty(Trim(ATempGQL))) {
						// Adding txtPos to the incoming offset keeps errors inside an item
						// pointing at its place in the script.
						DoParseFileSpec(ATempGQL, offset - 1 + txtPos);
					}
					// The next item begins right after the separator.
					txtPos = Parser.Position;
				}
				FToken = Parser.ReadNext();
			}
		}

		private void DoParseFileSpec(string item, int offset)
		{
			// The text is split at the first '='. The key is trimmed, but the value is passed on
			// untrimmed. int.TryParse with default styles accepts surrounding spaces, so " 5 "
			// still parses as 5.
			int subPos = item.IndexOf('=');
			if (subPos < 0) {
				GEPUtils.GEPErrorFmt("文件定义项{0}非法，缺等于号", new string[] { item }, offset);
			}
			string FProp = item.Substring(0, subPos).Trim();
			string FValue = item.Substring(subPos + 1);
			if (string.Equals(FProp, "Name", StringComparison.OrdinalIgnoreCase)) {
				Name = FValue; return;
			}
			if (string.Equals(FProp, "FileName", StringComparison.OrdinalIgnoreCase)) {
				FileName = FValue; return;
			}
			if (string.Equals(FProp, "Size", StringComparison.OrdinalIgnoreCase)) {
				int AValue;
				if (int.TryParse(FValue, out AValue)) {
					Size = AValue; return;
				} else {
					throw new EGQLException(item + "值非法，必须是整数", 1);
				}
			}
			if (string.Equals(FProp, "MaxSize", StringComparison.OrdinalIgnoreCase)) {
				int AValue;
				if (int.TryParse(FValue, out AValue)) {
					MaxSize = AValue; return;
				} else {
					throw new EGQLException(item + "值非法，必须是整数", 1);
				}
			}
			if (string.Equals(FProp, "FileGrowth", StringComparison.OrdinalIgnoreCase)) {
				FValue = FValue.Trim();
				if (string.IsNullOrEmpty(FValue)) {
					throw new EGQLException(item + "值不能为空", 1);
				}
				// A trailing '%' marks the growth as a percentage; without it the number is an
				// absolute amount. For example, " 20% " sets the flag to true and parses 20, while
				// "64" sets it to false and parses 64. The flag is set before the number is
				// parsed.
				if (!Equals(FValue[FValue.Length - 1], '%')) {
					FileGrowthPercent = false;
				} else {
					FileGrowthPercent = true;
					FValue = FValue.Substring(0, FValue.Length - 1).Trim();
				}
				int AValue;
				if (int.TryParse(FValue, out AValue)) {
					FileGrowth = AValue; return;
				} else {
					throw new EGQLException(item + "值非法，必须是整数", 1);
				}
			}
			if (string.Equals(FProp, "IsPrimaryFile", StringComparison.OrdinalIgnoreCase)) {
				// Boolean.Parse accepts "true" or "false" in any case and throws FormatException
				// for anything else.
				IsPrimaryFile = Boolean.Parse(FValue); return;
			}
			if (string.Equals(FProp, "IsLogFile", StringComparison.OrdinalIgnoreCase)) {
				IsLogFile = Boolean.Parse(FValue); return;
			}
			// Any key not matched above is rejected.
			throw new EGQLException(string.Format("文件定义项{0}标识符非法", item), 1);
		}

		#endregion

		#region Public

		/// <summary>
		/// Every item after Name is prefixed with ", ". A leading comma is removed at the end, for
		/// the case where Name is empty. For example, with no name and Size 5 the text becomes ",
		/// Size = 5", then " Size = 5", and finally "( Size = 5)".
		/// </summary>
		public override string GetGQLText(int indentSpace = 0)
		{
			StringBuilder FResult = new StringBuilder();
			if (!string.IsNullOrEmpty(Name)) {
				FResult.Append("Name = ").Append(Name);
			}
			if (!string.IsNullOrEmpty(FileName)) {
				FResult.Append(", ").Append("FileName = ").Append(FileName);
			}
			if (Size != 1) {
				FResult.Append(", ").Append("Size = ").Append(Size);
			}
			if (MaxSize != 0) {
				FResult.Append(", ").Append("MaxSize = ").Append(MaxSize);
			}
			// Growth is written whenever it differs from 10 percent. For example, an absolute 10
			// is written as "FileGrowth = 10" with no '%'.
			if (FileGrowth != 10 || !FileGrowthPercent) {
				FResult.Append(", ").Append("FileGrowth = ").Append(FileGrowth);
				if (FileGrowthPercent) {
					FResult.Append('%');
				}
			}
			if (IsPrimaryFile) {
				FResult.Append(", IsPrimaryFile = True");
			}
			if (IsLogFile) {
				FResult.Append(", IsLogFile = True");
			}
			if (!string.IsNullOrEmpty(FResult.ToString()) && FResult.ToString()[0] == ',') {
				FResult = new StringBuilder(FResult.ToString().Substring(1));
			}
			return GEPUtils.Indent(indentSpace) + '(' + FResult.ToString() + ')';
		}
		#endregion

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// source must be a TGQLFileSpec. With the 'as' cast, any other type yields null.
			TGQLFileSpec FSource = source as TGQLFileSpec;
			Name = FSource.Name;
			FileName = FSource.FileName;
			Size = FSource.Size;
			MaxSize = FSource.MaxSize;
			FileGrowth = FSource.FileGrowth;
			FileGrowthPercent = FSource.FileGrowthPercent;
			IsPrimaryFile = FSource.IsPrimaryFile;
			IsLogFile = FSource.IsLogFile;
		}

		public override void Clear()
		{
			base.Clear();
			// These reset values match the defaults that GetGQLText omits.
			Name = string.Empty;
			FileName = string.Empty;
			Size = 1;
			MaxSize = 0;
			FileGrowth = 10;
			FileGrowthPercent = true;
			IsPrimaryFile = false;
			IsLogFile = false;
		}
	}
}
