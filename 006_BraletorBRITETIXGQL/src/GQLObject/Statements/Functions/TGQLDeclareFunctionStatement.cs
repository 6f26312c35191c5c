/*
 * Parses, checks, copies and regenerates the signature of a user-defined GQL function, and turns
 * that signature into a custom function object from the GEP engine. ParseText reads tokens in a
 * fixed order: the leading keyword, FUNCTION, the name, an optional bracketed parameter list, a
 * colon, the result type, and an optional bracket holding either table field definitions or an
 * integer type extension. It then calls the virtual DoParseFunctionBody. The name, parameters,
 * result type, extension value and result field definitions are the state that CheckSyntax,
 * GetGQLText, Assign and Clear read or reset. A subclass replaces LeadingToken and
 * DoParseFunctionBody to accept another keyword and a body.
 */
using System;
using System.Collections;
using System.Text;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.FieldDefs;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Functions
{
	/// <summary>
	/// 自定义函数声明 Declare function "子函数名"([参数定义，]):返回值类型<返回值结果集类型定义>
	/// </summary>
	public class TGQLDeclareFunctionStatement : TGQLStatement
	{
		private string _funcName = string.Empty;
		private TGQLFuncParams _params;
		private TGQLFieldDefs _resultFieldDefs;
		private TGQLDataType _resultDataType;
		private int _resultDataTypeExtInfo = 0;
		public string FuncName
		{
			get
			{
				return _funcName;
			}
			set
			{
				// The name is stored without surrounding spaces; a null value throws
				// NullReferenceException.
				_funcName = value.Trim();
			}
		}
		public TGQLFuncParams Params
		{
			get
			{
				return _params;
			}
		}
		public TGQLDataType ResultDataType
		{
			get
			{
				return _resultDataType;
			}
			set
			{
				// Changing the type drops the extension value, because it belonged to the old
				// type; setting the same type keeps it.
				if (_resultDataType != value)
				{
					_resultDataType = value;
					_resultDataTypeExtInfo = 0;
				}
			}
		}
		public int ResultDataTypeExtInfo
		{
			get
			{
				return _resultDataTypeExtInfo;
			}
			set
			{
				_resultDataTypeExtInfo = value;
			}
		}
		public TGQLFieldDefs ResultFieldDefs
		{
			get
			{
				return _resultFieldDefs;
			}
		}

		/// <summary>
		/// 当前语句的类型
		/// </summary>
		public override TGQLType GQLType
		{
			get
			{
				return  TGQLType.gtDeclareFunction;
			}
		}
		public TGQLDeclareFunctionStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

		/// <summary>
		/// 从源装载
		/// </summary>
		/// <param name="source">源语句</param>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// Fields are copied directly, not through the setters, so copying the result type does
			// not clear the copied extension value. Each cast throws InvalidCastException when
			// source is not a declare-function statement.
			this._funcName = ((TGQLDeclareFunctionStatement)source)._funcName;
			this._params.Assign(((TGQLDeclareFunctionStatement)source)._params);
			this._resultFieldDefs.Assign(((TGQLDeclareFunctionStatement)source)._resultFieldDefs);
			this._resultDataType = ((TGQLDeclareFunctionStatement)source)._resultDataType;
			this._resultDataTypeExtInfo = ((TGQLDeclareFunctionStatement)source)._resultDataTypeExtInfo;
		}

		/// <summary>
		/// 语法检查， 检查内容包括：函数名合规性、函数参数、函数返回值合法性等
		/// </summary>
		/// <param name="modelScriptsInfo">模型信息，检查函数返回值是否是对应的结果集表</param>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			// Uses the position that ParseText stored under FuncName, so the error points at the
			// name.
			GQLParserUtils.CheckFuncName(this._funcName, this.GetOffset(mapInfos, "FuncName"));
			this._params.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			// A table result is described by its field definitions, so only those are checked, and
			// the extension and type checks below are skipped.
			if (this._resultDataType == TGQLDataType.gdtTable)
			{
                this._resultFieldDefs.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
				return;
			}
			if (this._resultFieldDefs.Count > 0)
			{
				GQLParserUtils.GQLError("当前返回类型不允许定义字段", GetOffset(mapInfos, ""));
			}
			// For a non-table result, field definitions are not allowed, the extension value must
			// suit the type, and Text and Blob are rejected.
			GQLParserUtils.CheckDataTypeExtInfo(this._resultDataType, this._resultDataTypeExtInfo);
			if (this._resultDataType == TGQLDataType.gdtTable || this._resultDataType == TGQLDataType.gdtText || this._resultDataType == TGQLDataType.gdtBlob)
			{
				GQLParserUtils.GQLError("函数返回值类型不允许使用Table、Text、Blob数据类型", GetOffset(mapInfos, ""));
			}
		}

		public override void Clear()
		{
			base.Clear();
			this.FuncName = "";
			if (this._params != null)
			{
				this._params.Clear();
			}
			// After Clear the result type is Integer with no extension. The null checks cover
			// collections that Initialize has not created yet.
			this.ResultDataType = TGQLDataType.gdtInteger;
			this.ResultDataTypeExtInfo = 0;
			if (this._resultFieldDefs != null)
			{
				this._resultFieldDefs.Clear();
			}
		}
		public IGEPFunction CreateGEPFunc()
		{
			string paramTypes = string.Empty;
			// Builds a comma-separated list of converted parameter types: each type gets a leading
			// comma and the first comma is then cut off, so two parameters give T1,T2 and no
			// parameters give an empty string.
			for (int i = 0; i < this._params.Count; i++)
			{
                paramTypes = paramTypes + "," + Braletor.BRITETIX.GQL.Utils.GQLParserUtils.GQLDataTypeToGEPDataType(this.Params[i].DataType);
			}
			if (!string.IsNullOrEmpty(paramTypes))
			{
				paramTypes = paramTypes.Substring(1);
			}
			// Asks the engine for a custom function with this name, the type list, the converted
			// result type as an integer and the parameter text. The returned object must implement
			// IGEPCustomFunction, or the cast that attaches the engine's DataTypeCenter throws.
			IGEPFunction gepFunction = TGQLParser.GEPEngine().CreateCustomFunction(this._funcName, "GQL自定义函数", paramTypes, (int)GQLParserUtils.GQLDataTypeToGEPDataType(this._resultDataType), false, this._params.AsString) as IGEPFunction;
			((IGEPCustomFunction)gepFunction).DataTypeCenter = TGQLParser.GEPEngine().DataTypeCenter;
			return gepFunction;
		}
		/// <summary>
		/// Declare form has no body: the statement (its semicolon already split off) must end
		/// right after the signature. Subclasses override this to read a BEGIN..END block.
		/// </summary>
		protected virtual void DoParseFunctionBody(IGrandTextParser iTextParser, TGQLMapInfos mapInfos, int offset)
		{
			if (iTextParser.TokenKind != TGTPTokenKind.tkEof)
			{
                GQLParserUtils.GQLErrorFmt("非法语句[{0}]，参数后面不能有其它内容", new string[]
				{
					iTextParser.Text
				}, offset - 1 + iTextParser.TokenStartPos);
			}
		}
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			// With these options the parser returns a whole (...) span or BEGIN..END span as one
			// token, which the parameter, extension and body steps below depend on.
			var textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock);
			string text = textParser.ReadNext();
			// The keyword comparison ignores case; LeadingToken decides whether DECLARE or Create
			// is expected.
			if (!text.ToLower().Equals(this.LeadingToken().ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[]
				{
					gqlText
				}, offset - 1 + textParser.TokenStartPos);
			}
			text = textParser.ReadNext();
			if (!text.ToLower().Equals("FUNCTION".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[]
				{
					gqlText
				}, offset - 1 + textParser.TokenStartPos);
			}
			this.FuncName = textParser.ReadNext();
			// Positions map as offset - 1 + token start: with offset 100 and the name starting at
			// 18, the name is recorded at 117 under the key FuncName for CheckSyntax.
			var num = offset - 1 + textParser.TokenStartPos;
			GQLParserUtils.CheckFuncName(this.FuncName, num);
			this.SetOffset(mapInfos, "FuncName", num);
			text = textParser.ReadNext();
			if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock)
			{
				// Strips the enclosing parentheses and adds 1, so parameter positions count from
				// the character after the opening bracket.
				this._params.ParseText(text.Substring(1, text.Length - 2), mapInfos, offset - 1 + textParser.TokenStartPos + 1);
				text = textParser.ReadNext();
			}
			// The colon is required whether or not a parameter list came before it.
			if (text != ":")
			{
				GQLParserUtils.GQLErrorFmt("非法语句[{0}]，缺返回值类型", new string[]
				{
					gqlText
				}, offset - 1 + textParser.TokenStartPos);
			}
			text = textParser.ReadNext();
			try
			{
				// An unknown type name makes the converter throw; its message is reported again at
				// the type token's position.
				this.ResultDataType = GQLParserUtils.StrToGQLDataType(text);
			}
			catch (Exception ex)
			{
				GQLParserUtils.GQLError(ex.Message, offset - 1 + textParser.TokenStartPos);
			}
			text = textParser.ReadNext();
			if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock)
			{
				text = text.Substring(1, text.Length - 2);
				// The optional bracket after the type holds field definitions for a table result
				// and an integer extension for any other type.
				if (this._resultDataType == TGQLDataType.gdtTable)
				{
					this._resultFieldDefs.ParseText(text, mapInfos, offset - 1 + textParser.TokenStartPos + 1);
				}
				else
				{
					text = text.Trim();
					if (!GrandStrUtils.IsInteger(text))
					{
                        GQLParserUtils.GQLErrorFmt("数据类型[{0}]扩展信息非法", new string[]
						{
                            GQLParserUtils.conDataTypes[(int)this._resultDataType] + '(' +
							text + ')'
						}, offset - 1 + textParser.TokenStartPos + 1);
					}
                    GQLParserUtils.CheckDataTypeExtInfo(this._resultDataType, Convert.ToInt32(text), offset - 1 + textParser.TokenStartPos + 1);
					// Stored straight into the field after ResultDataType was set, because the
					// setter clears the extension whenever the type changes; for example, a type
					// followed by ( 20 ) is trimmed to 20 and kept.
					this._resultDataTypeExtInfo = Convert.ToInt32(text);
				}
				// Advances past the bracket so DoParseFunctionBody sees the next token as current.
				text = textParser.ReadNext();
			}
			// The parser is now on the first token after the signature: the declare form requires
			// end of text there, and the create form requires a BEGIN..END block.
			this.DoParseFunctionBody(textParser, mapInfos, offset);
		}

		/// <summary>
		/// 转换常量、处理token
		/// </summary>
		/// <param name="globalConstHash">全局常量</param>
		/// <param name="localConstHash">本地常量</param>
		internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
		{
			base.DoTransConsts(globalConstHash, localConstHash);
			this._params.DoTransConsts(globalConstHash, localConstHash);
			this._resultFieldDefs.DoTransConsts(globalConstHash, localConstHash);
		}

		/// <summary>
		/// 从对象树构建GQLText
		/// </summary>
		public override string GetGQLText(int indentSpace)
		{
			var stringBuilder = new StringBuilder();
            stringBuilder = stringBuilder.Append(GEPUtils.Indent(indentSpace) + this.LeadingToken() + " FUNCTION " + this._funcName);
			if (this._params.Count > 0)
			{
                // Parentheses are written only when there are parameters, so a function without
                // parameters comes out as DECLARE FUNCTION F: followed by its type.
                stringBuilder = stringBuilder.Append(" (" + this._params.AsString + ')');
			}
            stringBuilder = stringBuilder.Append(": " + GQLParserUtils.GQLDataTypeToStr(this._resultDataType, this._resultDataTypeExtInfo));
			// Field definitions are written only for a table result that has at least one field.
			if (this._resultDataType == TGQLDataType.gdtTable && this._resultFieldDefs.Count > 0)
			{
                stringBuilder = stringBuilder.Append('(' + this._resultFieldDefs.AsString + ')');
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// 是否含有关联宏
		/// </summary>
		internal override bool HasRefMacro()
		{
			// Only the parameters are searched here; subclasses add their body.
			return this._params.HasRefMacro();
		}
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// Both collections start with offset -1 and no text, and ParseText fills them later.
			this._params = new TGQLFuncParams(this, mapInfos, -1, "");
			this._resultFieldDefs = new TGQLFieldDefs(this, mapInfos, -1, "");
		}
		public virtual string LeadingToken()
		{
			// ParseText matches this against the first token and GetGQLText writes it first; the
			// create subclass returns Create.
			return "DECLARE";
		}
	}
}
