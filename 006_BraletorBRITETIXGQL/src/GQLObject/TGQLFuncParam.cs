/*
 * Represents one function parameter declaration of the form [OUT] name: type[(ext)] [= default],
 * and converts it both ways. ParseText reads those parts in order, rejects Table, Text and Blob
 * types, and hands any text after '=' to a TGQLExprStatement that holds the default value. That
 * statement is created in Initialize. Assign, Clear, CheckSyntax and the constant, parameter and
 * macro passes all forward to it. DoGetDeclareText rebuilds the declaration, and GetGQLText calls
 * it with the parameter's own name.
 */
using System;
using System.Collections;

using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>参数解析类。<see cref="TGQLFunction"/>类中要使用。
	/// </summary>
	public class TGQLFuncParam : TGQLObject
	{
		private bool FOutput;
		/// <summary>参数数据类型，参数不允许是Table、Text、Blob。
		/// <see cref="TGQLDataType"/>。
		/// </summary>
		private TGQLDataType FDataType;
		/// <summary>
		/// Holds extra type information given in brackets after the type, such as "(20)". It is
		/// reset to 0 whenever DataType actually changes.
		/// </summary>
		private int FDataTypeExtInfo;
		/// <summary>参数缺省值，必须是基本数据类型对象，不能直接取。
		/// <seealso cref="TGQLVariableVariant"/>。
		/// </summary>
		private TGQLExprStatement FDefaultValue;

		/// <summary>变量名称，应以英文字母开头，只能是字母、数字和下划线(_)，
		/// 大小写字母意义相同。
		/// </summary>
		public string FVarCode = string.Empty;
		/// <summary>变量名称，应以英文字母开头，只能是字母、数字和下划线(_)，
		/// 大小写字母意义相同。
		/// </summary>
		public string VarCode
		{
			get { return FVarCode; }
			set { FVarCode = value.Trim(); }
		}

		/// <summary>是否输出参数。
		/// </summary>
		public bool Output
		{
			get { return FOutput; }
			set { FOutput = value; }
		}

		/// <summary>数据性质，参数不允许是Table、Text、Blob。
		/// <see cref="TGQLDataType"/>。
		/// </summary>
		public TGQLDataType DataType
		{
			get { return FDataType; }
			set {
				// Only a real change is checked and clears the extra info. Setting the same type
				// again keeps the extra info.
				if (FDataType != value) {
					if (value == TGQLDataType.gdtTable
						|| value == TGQLDataType.gdtText
						|| value == TGQLDataType.gdtBlob) {
						// A rejected type is reported through GQLError before any assignment is
						// made.
						GQLParserUtils.GQLError("函数参数不允许使用Table、Text、Blob数据类型");
					}
					FDataType = value;
					FDataTypeExtInfo = 0;
				}
			}
		}

		/// <summary>数据类型的扩充信息。
		/// </summary>
		public int DataTypeExtInfo
		{
			get { return FDataTypeExtInfo; }
			set { FDataTypeExtInfo = value; }
		}

		/// <summary>参数缺省值，必须是基本数据类型对象，不能直接取。
		/// <seealso cref="TGQLVariableVariant"/>
		/// </summary>
		public TGQLExprStatement DefaultValue
		{
			get { return FDefaultValue; }
		}

		public TGQLFuncParam(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) :
			base(owner, mapInfos, offset, gqlText)
		{
		}

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// Fields are copied directly, so the DataType check and its reset are bypassed. The
			// default expression is copied into this object's own statement rather than shared.
			// source must be a TGQLFuncParam.
			TGQLFuncParam FSource = source as TGQLFuncParam;
			FVarCode = FSource.FVarCode;
			FOutput = FSource.FOutput;
			FDataType = FSource.FDataType;
			FDataTypeExtInfo = FSource.FDataTypeExtInfo;
			FDefaultValue.Assign(FSource.FDefaultValue);
		}

		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			GQLParserUtils.CheckVarCode(FVarCode, GetOffset(mapInfos, ""));
			GQLParserUtils.CheckDataTypeExtInfo(FDataType, FDataTypeExtInfo);
			FDefaultValue.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
		}

		public override void Clear()
		{
			FVarCode = "";
			Output = false;
			// The DataType setter clears the extra info only when the type changes, so the extra
			// info is zeroed explicitly on the next line.
			DataType = TGQLDataType.gdtInteger;
			DataTypeExtInfo = 0;
			FDefaultValue.Clear();
		}

		/// <summary>
		/// AVarCodes is written exactly as given, so a caller can pass several names that share one
		/// declaration. For example, with Output set and a default expression of 5, the result is
		/// "OUT a: &lt;type text&gt; = 5".
		/// </summary>
		public string DoGetDeclareText(string AVarCodes, int indentSpace)
		{
			string result = string.Format("{0}: {1}", AVarCodes, GQLParserUtils.GQLDataTypeToStr(FDataType, FDataTypeExtInfo));
			if (FOutput) {
				result = "OUT " + result;
			}
			if (FDefaultValue.Expression != "") {
				result = result + " = " + FDefaultValue.Expression;
			}
			if (indentSpace > 0) {
				result = GEPUtils.Indent(indentSpace) + result;
			}
			return result;
		}

		internal override void DoTransConsts(Hashtable AGlobalConstHash, Hashtable ALocalConstHash)
		{
			// Only the default expression can refer to constants or parameters, so these passes
			// forward to it alone.
			base.DoTransConsts(AGlobalConstHash, ALocalConstHash);
			FDefaultValue.DoTransConsts(AGlobalConstHash, ALocalConstHash);
		}

		internal override void DoTransParams(Hashtable AParamHash)
		{
			base.DoTransParams(AParamHash);
			this.FDefaultValue.DoTransParams(AParamHash);
		}

		public override string GetGQLText(int indentSpace)
		{
			return DoGetDeclareText(FVarCode, indentSpace);
		}

		internal override bool HasRefMacro()
		{
			return FDefaultValue.HasRefMacro();
		}

		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			FDefaultValue = new TGQLExprStatement(this, mapInfos, 0, "");
			FDataType = TGQLDataType.gdtInteger;
		}

		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			if (gqlText.Trim() == "") {
				GQLParserUtils.GQLError("参数定义项不能为空", offset);
			}
			IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
			//VarCode
			FVarCode = Parser.ReadNext();
			//Output
			if (FVarCode.ToLower().Equals("Out".ToLower())) {
				Output = true;
				FVarCode = Parser.ReadNext();
			}
			//:
			string FToken = Parser.ReadNext();
			// A ':' must separate the name from its data type.
			if (FToken != ":") {
				GQLParserUtils.GQLErrorFmt("非法语句[{0}], 缺变量数据类型声明", new string[] { gqlText }, offset);
			}
			//DataType
			FToken = Parser.ReadNext();
			// This local variable hides the field of the same name. The field changes only through
			// the DataType assignment below, which also clears the extra info.
			TGQLDataType FDataType = GQLParserUtils.DoStrToGQLDataType(FToken, offset - 1 + Parser.TokenStartPos);
			if (FDataType == TGQLDataType.gdtTable || FDataType == TGQLDataType.gdtText || FDataType == TGQLDataType.gdtBlob) {
				GQLParserUtils.GQLError("参数不允许使用Table、Text、Blob数据类型", offset - 1 + Parser.TokenStartPos);
			}
			DataType = FDataType;
			FToken = Parser.ReadNext();
			//DataTypeExtInfo
			if (FToken != "") {
				// A bracketed block after the type is the extra info. Its brackets are stripped,
				// so "(20)" becomes "20", which must be an integer and must pass
				// CheckDataTypeExtInfo.
				if (Parser.TokenKind == TGTPTokenKind.tkBracketBlock) {
					FToken = FToken.Substring(1, FToken.Length - 2);
					if (!TGrandTextParser.IsInteger(FToken)) {
						GQLParserUtils.GQLErrorFmt("数据类型[{0}]扩展信息非法",
							new string[] { GQLParserUtils.conDataTypes[(int)this.FDataType] + '(' + FToken + ')' },
							offset - 1 + Parser.TokenStartPos + 1);
					}
					GQLParserUtils.CheckDataTypeExtInfo(FDataType, Convert.ToInt32(FToken), offset - 1 + Parser.TokenStartPos + 1);
					// The extra info is stored after DataType is assigned, because that setter
					// would clear it.
					FDataTypeExtInfo = Convert.ToInt32(FToken);
					FToken = Parser.ReadNext();
				}
				//DefaultValue
				if (FToken == "=") {
					// Everything after the '=' becomes the default expression, and the offset
					// moves to the same position in the script.
					FDefaultValue.ParseText(gqlText.Substring(Parser.Position), mapInfos, offset - 1 + Parser.Position);
				} else if (FToken != "") {
					// Any token other than '=' at this point is an error.
					GQLParserUtils.GQLErrorFmt("非法参数定义[{0}]", new string[] { gqlText }, offset - 1 + Parser.Position);
				}
			}
		}
	}
}
