/*
 * Represents a DECLARE [TEXT] MACRO statement: ParseText reads the keywords, the macro code, an
 * optional bracketed parameter list and a required Begin/End body, and GetGQLText writes them back
 * out. A text macro keeps its body as raw text in _macroValue, while an ordinary macro parses it
 * into the _macroValueStatements list. IsTextMacro switches between the two storages and discards
 * whichever body was held, so it must be set before the body is stored. The parameter list answers
 * the symbol and parameter lookups in DoCheckIsSymbol and DoQueryMacroParam, and TransMacroValue
 * substitutes actual argument values for parameter names in the body text.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
	/*DECLARE MACRO语句
	<DECLARE_TEXT_MACRO_STMT> ::=
	DECLARE [TEXT] MACRO<MACRO_CODE>['('<MACRO_FORMAL_PARAM_LIST>')']<MACRO_VALUE>

	<MACRO_CODE> ::= <SIMPLE_NAME>

	<MACRO_FORMAL_PARAM_LIST> ::= <MACRO_FORMAL_PARAM_ITEM> { ',' <MACRO_FORMAL_PARAM_ITEM>} 

	<MACRO_FORMAL_PARAM_ITEM> ::= <SIMPLE_NAME>

	<MACRO_VALUE> ::= Begin<GQL_STMT>End
*/
	using System;
	using System.Text;
	using Braletor.Common.Text;
	using Braletor.GEP.Core;
	using Braletor.BRITETIX.GQL.GQLObject.Collections;
	using Braletor.BRITETIX.GQL.GQLType;
	using Braletor.BRITETIX.GQL.Utils;

	/// <summary>
	/// 宏定义
	/// </summary>
	public class TGQLDeclareMacroStatement : TGQLStatement
	{
		private string _macroCode = string.Empty;
		/// <summary>
		/// Formal parameter list, created in Initialize and filled from the bracket block in
		/// ParseText; its Count must equal the number of values passed to TransMacroValue.
		/// </summary>
		private TGQLFuncParams _params;
		private string _macroValue = string.Empty;
		/// <summary>
		/// Parsed body of a statement macro; it is null while the macro is a text macro, which is
		/// how HasRefMacro, DoBuildRefFiles and DoExpandInclude tell the two kinds apart.
		/// </summary>
		private TGQLStatements _macroValueStatements;
		/// <summary>
		/// False by default, so a freshly initialized object is a statement macro with an empty
		/// statement list.
		/// </summary>
		private bool _isTextMacro;

		/// <summary>
		/// 宏代码
		/// </summary>
		public string MacroCode
		{
			get { return this._macroCode; }
			set { this._macroCode = value.Trim(); }
		}

		/// <summary>
		/// 形参
		/// </summary>
		public TGQLFuncParams Params
		{
			get { return this._params; }
		}

		/// <summary>
		/// 宏值
		/// </summary>
		public string MacroValue
		{
			get
			{
				// A text macro returns its stored raw text, while a statement macro regenerates
				// the text from its statement list.
				if (this._isTextMacro)
				{
					return this._macroValue;
				}
				return this._macroValueStatements.AsString;
			}
			set
			{
				// The current mode picks where the value goes, so IsTextMacro has to be set first
				// or the value lands in the wrong storage.
				if (this._isTextMacro)
				{
					this._macroValue = value.Trim();
				}
				else
				{
					this._macroValueStatements.AsString = value;
				}
			}
		}

		/// <summary>
		/// 宏值
		/// </summary>
		public TGQLStatements MacroValueStatements
		{
			get { return this._macroValueStatements; }
		}

		/// <summary>
		/// 是否文本宏
		/// </summary>
		public bool IsTextMacro
		{
			get { return this._isTextMacro; }
			set
			{
				// Acts only on a real change: switching to text drops the statement list,
				// switching back creates a new empty one, and both directions clear the raw text,
				// so any existing body is lost.
				if(this._isTextMacro != value)
				{
					this._isTextMacro = value;
					if(this._isTextMacro)
					{
						this._macroValueStatements = null;
					}
					else
					{
						this._macroValueStatements = new TGQLStatements(this);
					}
					this._macroValue = "";
				}
			}
		}

		/// <summary>
		/// 语句类型
		/// </summary>
		public override TGQLType GQLType
		{
			get { return TGQLType.gtDeclareMacro; }
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public TGQLDeclareMacroStatement(TGQLObject owner, TGQLMapInfos mapInfos = null, int offset = 0, string gqlText = "")
			: base(owner, mapInfos, offset, gqlText)
		{
		}

		/// <summary>
		/// 赋值
		/// </summary>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			this._macroCode = (source as TGQLDeclareMacroStatement)._macroCode;
			this._params.Assign((source as TGQLDeclareMacroStatement)._params);
			// The cast assumes source is the same statement type. IsTextMacro is copied before the
			// body because its setter replaces or drops the statement list and clears the text,
			// which would wipe a body copied earlier.
			this.IsTextMacro = (source as TGQLDeclareMacroStatement)._isTextMacro;
			if (this._isTextMacro)
			{
				this._macroValue = (source as TGQLDeclareMacroStatement)._macroValue;
			}
			else
			{
				this._macroValueStatements.Assign((source as TGQLDeclareMacroStatement).MacroValueStatements);
			}
		}

		/// <summary>
		/// 语法检查
		/// </summary>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			GQLParserUtils.CheckSimpleName(this._macroCode, "宏代码", this.GetOffset(mapInfos, "MacroCode"));
			this._params.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			// A text macro body is raw text and is not checked as statements.
			if (!this._isTextMacro)
			{
				this._macroValueStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			}
		}
	
		/// <summary>
		/// 清空
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.MacroCode = "";
			if(this._params != null)
			{
				this._params.Clear();
			}
			// The value is cleared in the current mode first; turning IsTextMacro off afterwards
			// builds a new empty statement list only if the macro was a text macro.
			this.MacroValue = "";
			this.IsTextMacro = false;
		}

		/// <summary>
		///  上溯所有引用的文件
		/// </summary>
		internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
		{
			if (this._macroValueStatements != null)
			{
				this._macroValueStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
			}
		}

		/// <summary>
		/// 处理Text语句是否单词符号
		/// </summary>
		internal override bool DoCheckIsSymbol(string token, out bool handled)
		{
			// handled is set to true even when no parameter matches, so a false result still
			// counts as handled.
			handled =true;
			bool result = false;
			for (int i=0; i<this._params.Count;i++)
			{
				// A token counts as a symbol only when it matches, case-insensitively, a parameter
				// whose data type is symbol; for example token "X" matches a symbol parameter "x".
				if (this.Params[i].DataType == TGQLDataType.gdtSymbol && this.Params[i].VarCode.ToLower().Equals(token.ToLower()))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 展开Include语句
		/// </summary>
		internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
		{
			if (this._macroValueStatements != null)
			{
				this._macroValueStatements.DoExpandInclude(refFiles, baseDir);
			}
		}

		/// <summary>
		/// 查询宏参数
		/// </summary>
		internal override TGQLFuncParam DoQueryMacroParam(string token, out bool handled)
		{
			TGQLFuncParam result = null;
			handled = true;
			for (int i=0; i<this._params.Count;i++)
			{
				// Unlike DoCheckIsSymbol, any parameter matches whatever its type, compared
				// case-insensitively; null is returned when none matches.
				if (this.Params[i].VarCode.ToLower().Equals(token.ToLower()))
				{
					result = this.Params[i];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 转换语句中的变量定义
		/// </summary>
		private void DoTransMacroValue(ref string token, TGTPTokenKind kind, object info)
		{
			int index;

			index = this._params.IndexOf(token);
			if (index != -1)
			{
				token = (info as System.Collections.ArrayList)[index].ToString();
			}
		}
		/// <summary>
		/// 文本解析
		/// </summary>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			int beginOffset, endOffset;
			string text;

			// Each error position below turns a parser position into an absolute one as offset - 1
			// + position, so a token at parser position 1 is reported at offset itself.
			IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);

			text = parser.ReadNext();
			if (!text.ToLower().Equals("DECLARE".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset-1+ parser.TokenStartPos);
			}
			text = parser.ReadNext();
			// TEXT is optional: when the second token is not TEXT it stays in text and is checked
			// as MACRO next; for DECLARE TEXT MACRO the third token is read instead.
			this.IsTextMacro = text.ToLower().Equals("TEXT".ToLower());
			if (this.IsTextMacro)
			{
				text = parser.ReadNext();
			}
			if (!text.ToLower().Equals("MACRO".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset-1+ parser.TokenStartPos);
			}
			
			this.MacroCode = parser.ReadNext();
			int pos = offset-1+ parser.TokenStartPos;
			GQLParserUtils.CheckSimpleName(this.MacroCode, "宏代码", pos);
			// The recorded position lets CheckSyntax report a bad macro code at its place in the
			// source.
			this.SetOffset(mapInfos, "MacroCode", pos);
			text = parser.ReadNext();
			if (parser.TokenKind == TGTPTokenKind.tkBracketBlock) //如果有参数
			{
				// The bracket token includes its parentheses, so they are stripped and the offset
				// is moved one past the opening one, keeping error positions in the parameter list
				// correct.
				this._params.ParseText(text.Substring(1, text.Length - 2), mapInfos, offset-1+ parser.TokenStartPos + 1);
				text = parser.ReadNext();
			}
			// The body must be a Begin/End block; after the error the method returns and leaves
			// the body empty.
			if (parser.TokenKind != TGTPTokenKind.tkBeginEndBlock)
			{
				GQLParserUtils.GQLError("宏值必须用Begin/End括起来", offset-1+ parser.TokenStartPos);
				return;
			}
			// Returns the text between Begin and End; beginOffset anchors the positions of the
			// nested statements.
			text = parser.ExtractBeginEndBlock(out beginOffset, out endOffset);

			//不允许明显没有加End的情况
			if (parser.PeekNext() != "")
			{
				GQLParserUtils.GQLError("End语句缺分号", offset-1+ parser.Position);
			}
			
			if (this.IsTextMacro)
			{
				// A text macro keeps the body unparsed, so nothing inside it is checked at this
				// point.
				this._macroValue = text;
			}
			else
			{
				this._macroValueStatements.ParseText(text, mapInfos, offset-1+ beginOffset);
			}
		}
		
		/// <summary>
		/// 	获取GQL文本，主要用于将对象模型转化为GQL文本，但语句文本可能与原有的不同
		/// </summary>
		public override string GetGQLText(int indentSpace)
		{
			StringBuilder headText = new StringBuilder();
			StringBuilder bodyText = new StringBuilder();

			// Text macros write the stored text on one line indented two more spaces, while
			// statement macros let the list format itself at that deeper indent.
			if (this._isTextMacro)
			{
				headText = headText.Append(GEPUtils.Indent(indentSpace) + "DECLARE TEXT MACRO " + this._macroCode);
				bodyText = bodyText.Append(GEPUtils.Indent(indentSpace + 2) + this._macroValue);
			}
			else
			{
				headText = headText.Append(GEPUtils.Indent(indentSpace) + "DECLARE MACRO " + this._macroCode);
				bodyText = bodyText.Append(this._macroValueStatements.GetGQLText(indentSpace + 2));
			}
			if (this._params.Count > 0)
			{
				headText = headText.Append('(' + this._params.AsString + ')');
			}
			// For indentSpace 0, code M and parameters a and b this gives DECLARE MACRO M(a,b), a
			// line break, an extra empty line, BEGIN, the body, then END on the last line.
			headText = headText.Append(Environment.NewLine + GEPUtils.Indent(indentSpace) + "\r\nBEGIN\r\n" + bodyText.ToString() + Environment.NewLine + GEPUtils.Indent(indentSpace) + "END");

			return headText.ToString();
		}
	
		/// <summary>
		/// 是否有宏展开
		/// </summary>
		/// <returns></returns>
		internal override bool HasRefMacro()
		{
			// A null statement list marks a text macro, so its raw text is scanned for macro
			// references instead.
			if(this._macroValueStatements != null)
				return this._macroValueStatements.HasRefMacro();
			else
				return GQLParserUtils.QueryHasRefMacro(this._macroValue);
		}
		/// <summary>
		/// 初始化，包括建立成员变量对象，注册成员属性，事件
		/// </summary>
		/// <param name="mapInfos"></param>
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			this._params = new TGQLFuncParams(this, mapInfos, 0, "");
			// The statement list is always created here, which matches the default of _isTextMacro
			// being false.
			this._macroValueStatements = new TGQLStatements(this, mapInfos, 0, "");
		}

		/// <summary>
		/// 转换宏值为实参
		/// </summary>
		public string TransMacroValue(System.Collections.ArrayList paramValues)
		{
			string result;
			int valueCount;
			IGrandTextParser parser;

			// A null argument list counts as zero arguments.
			if (paramValues == null)
			{
				valueCount = 0;
			}
			else
			{
				valueCount = paramValues.Count;
			}
			// The argument count must equal the parameter count; a mismatch is reported using the
			// macro code.
			if (valueCount != this._params.Count)
			{
				GQLParserUtils.GQLErrorFmt("宏[{0}]定义和调用参数个数不匹配", new string[] { this.MacroCode });
			}
			if (valueCount == 0)
			{
				// With no parameters the body is returned unchanged, whichever kind of macro this
				// is.
				result = this.MacroValue;
			}
			else
			{
				parser = TGrandTextParser.CreateTextParser(this.MacroValue, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
				// The dot is added as a delimiter so a parameter written before a member access,
				// as in p.x, is read as its own token; '@' is set as the symbol prefix.
				parser.Delimiters.Add('.');
				parser.SymbolPrefix = '@';
				// The values are kept in a field because the token event handler cannot receive
				// them as an argument.
				this._paramValues = paramValues;
				parser.TransTokens(new TGTPTransTokenEventHandler(this.DoTransMacroValue), null);
				result = parser.Text;
			}
			return result;
		}

		/// <summary>
		/// Holds the argument values of the most recent TransMacroValue call; it is read only by
		/// the token handler below.
		/// </summary>
		private System.Collections.ArrayList _paramValues=null;

        private void DoTransMacroValue(object sender, TGTPTransTokenEventArgs e)
        {
            // Each token that names a formal parameter is replaced by the argument at the same
            // index; with parameters (a, b) and values 1 and 2, token b becomes 2.
            if (this.Params.IndexOf(e.Token) > -1)
            {
                e.Token = _paramValues[this.Params.IndexOf(e.Token)].ToString();
            }
        }
	}
}
