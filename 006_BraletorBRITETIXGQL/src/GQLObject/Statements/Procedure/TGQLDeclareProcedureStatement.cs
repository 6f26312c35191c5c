/*
 * Parses, checks, copies and regenerates the header of a GQL procedure, which is a name plus an
 * optional bracketed parameter list. It can also turn that header into a custom function object
 * from the GEP engine. ParseText reads the leading keyword, PROCEDURE, the name and the parameters
 * in that order, then passes the parser to the virtual DoParseProcedureBody, which in this class
 * requires that nothing follows. The name and the parameter collection are the state shared by
 * CheckSyntax, GetGQLText, Assign and Clear. Subclasses replace LeadingToken and
 * DoParseProcedureBody to accept the Create form with a body.
 */
using System;
using System.Collections;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure
{
	/// <summary>
	/// 存储过程定义（包括子存储过程定义）Create Procedure 过程名（参数定义） BEGIN 执行语句 END
	/// </summary>
	public class TGQLDeclareProcedureStatement : TGQLStatement
	{
		private string _procedureName = string.Empty;
		private TGQLFuncParams _params;
		public string ProcedureName
		{
			get
			{
				return _procedureName;
			}
			set
			{
				// The name is stored without surrounding spaces; a null value throws
				// NullReferenceException.
				_procedureName = value.Trim();
			}
		}
		public TGQLFuncParams Params
		{
			get
			{
				return _params;
			}
		}

		/// <summary>
		/// 当前语句的类型
		/// </summary>
		public override TGQLType GQLType
		{
			get
			{
				return TGQLType.gtDeclareProcedure;
			}
		}
		public TGQLDeclareProcedureStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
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
			// The casts throw InvalidCastException when source is not a declare-procedure
			// statement.
			this._procedureName = ((TGQLDeclareProcedureStatement)source)._procedureName;
			this._params.Assign(((TGQLDeclareProcedureStatement)source)._params);
		}

		/// <summary>
		/// 语法检查， 检查内容包括：存储过程名合规性、存储过程参数等
		/// </summary>
		/// <param name="modelScriptsInfo">模型信息</param>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			// Uses the position that ParseText stored under ProcName, so the error points at the
			// name.
			GQLParserUtils.CheckSimpleName(this._procedureName, "存储过程名", GetOffset(mapInfos, "ProcName"));
			this._params.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
		}
		public override void Clear()
		{
			base.Clear();
			this.ProcedureName = "";
			// The null check covers a parameter collection that Initialize has not created yet.
			if (this._params != null)
			{
				this._params.Clear();
			}
		}

		/// <summary>
		/// 根据存储过程名和参数创建自定义函数
		/// </summary>
		public IGEPFunction CreateGEPFunc()
		{
			string paramTypes = string.Empty;
			// Uses the same comma joining as for functions: each type gets a leading comma and the
			// first comma is removed, so one parameter yields just its converted type and no
			// parameters yield an empty string.
			for (int i = 0; i < this._params.Count; i++)
			{
                paramTypes = paramTypes + "," + Braletor.BRITETIX.GQL.Utils.GQLParserUtils.GQLDataTypeToGEPDataType(this.Params[i].DataType);
			}
			if (!string.IsNullOrEmpty(paramTypes))
			{
				paramTypes = paramTypes.Substring(1);
			}
			// Where the function version passes its converted result type, this passes the literal
			// 0; the returned object must implement IGEPCustomFunction or the next cast throws.
			IGEPFunction gepFunction = TGQLParser.GEPEngine().CreateCustomFunction(_procedureName, "GQL存储过程", paramTypes, 0, false, this._params.AsString) as IGEPFunction;
			((IGEPCustomFunction)gepFunction).DataTypeCenter = TGQLParser.GEPEngine().DataTypeCenter;
			return gepFunction;
		}

		/// <summary>
		/// 分析存储过程体
		/// </summary>
		/// <param name="iTextParser">文本解析器</param>
		protected virtual void DoParseProcedureBody(IGrandTextParser iTextParser, TGQLMapInfos mapInfos, int offset)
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
			var textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock);
			string text = textParser.ReadNext();
			// Matches LeadingToken without regard to case, so DECLARE or Create is expected
			// depending on the class.
			if (!text.ToLower().Equals(this.LeadingToken().ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[]
				{
					gqlText
				}, offset - 1 + textParser.TokenStartPos);
			}
			text = textParser.ReadNext();
			if (!text.ToLower().Equals("PROCEDURE".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new string[]
				{
					gqlText
				}, offset - 1 + textParser.TokenStartPos);
			}
			this.ProcedureName = textParser.ReadNext();
			// Positions map as offset - 1 + token start: offset 50 and a name at 19 give 68, which
			// is stored under ProcName.
			var num = offset - 1 + textParser.TokenStartPos;
			GQLParserUtils.CheckSimpleName(this.ProcedureName, "存储过程", num);
			this.SetOffset(mapInfos, "ProcName", num);
			text = textParser.ReadNext();
			if (textParser.TokenKind == TGTPTokenKind.tkBracketBlock)
			{
				// Drops the enclosing parentheses and shifts the offset by 1 to the first
				// character inside them.
				this._params.ParseText(text.Substring(1, text.Length - 2), mapInfos, offset - 1 + textParser.TokenStartPos + 1);
				// Advances so the body hook sees the token after the parameter list as current.
				text = textParser.ReadNext();
			}
			// Without a parameter list, the token after the name is passed on as current; the
			// declare form then requires end of text.
			this.DoParseProcedureBody(textParser, mapInfos, offset);
		}

		/// <summary>
		/// 转换常量
		/// </summary>
		/// <param name="AGlobalConstHash">全局常量</param>
		/// <param name="ALocalConstHash">本地常量</param>
		internal override void DoTransConsts(Hashtable AGlobalConstHash, Hashtable ALocalConstHash)
		{
			base.DoTransConsts(AGlobalConstHash, ALocalConstHash);
			this._params.DoTransConsts(AGlobalConstHash, ALocalConstHash);
		}
		public override string GetGQLText(int indentSpace)
		{
			string text = GEPUtils.Indent(indentSpace) + this.LeadingToken() + " PROCEDURE " + this._procedureName;
			// Parentheses appear only when there are parameters. The header ends without a line
			// break, and the create form appends its body directly after it.
			if (this._params.Count > 0)
			{
				text = string.Concat(new object[]
				{
					text,
					" (",
					this._params.AsString,
					')'
				});
			}
			return text;
		}

		/// <summary>
		/// 是否含有关联宏
		/// </summary>
		internal override bool HasRefMacro()
		{
			// Only the parameters are searched here; the create form adds its body.
			return this._params.HasRefMacro();
		}
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// The parameter collection starts empty at offset 0 and is filled by ParseText.
			this._params = new TGQLFuncParams(this, mapInfos, 0, "");
		}
		public virtual string LeadingToken()
		{
			return "DECLARE";
		}
	}
}
