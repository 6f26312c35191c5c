/*
 * Represents a DECLARE SUBMODEL statement made of a submodel name, an optional bracketed list of
 * parent submodel names and a Begin/End body of execute statements. ParseText splits the text into
 * these three parts, and GetGQLText rebuilds the text from them. The analysis passes (reference
 * files, include expansion, custom functions, variables, constants, parameters and the macro
 * check) run the base behaviour where the base has one and then walk the execute statement list,
 * so the body is always the part that gets traversed.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
/*
<DECLARE_SUBMODEL_STMT> ::=
	DECLARE SUBMODEL <SUBMODEL_NAME> ['(' <SUBMODEL_PARENT_LIST> ')'> <SUBMODEL_EXECUTE_BODY>

<SUBMODEL_NAME> ::= <SIMPLE_NAME>

<SUBMODEL_PARENT_LIST> ::= <SUBMODEL_PARENT_ITEM> { ',' <SUBMODEL_PARENT_ITEM>}

<SUBMODEL_PARENT_ITEM> ::= <SIMPLE_NAME>

<SUBMODEL_EXECUTE_BODY> ::=
	BEGIN
	<EXECUTE_STMT> {';' <EXECUTE_STMT>} END|
	BEGIN
	END
*/
	using System.Collections;
    using Braletor.Common.Text;
    using Braletor.BRITETIX.GQL.GQLObject.Collections;
    using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;

    /// <summary>
	/// 声明子模型语句
	/// </summary>
	public class TGQLDeclareSubModelStatement : TGQLStatement
	{
		private string _subModelName = string.Empty;
		/// <summary>
		/// Names listed in brackets after the submodel name; it stays empty when no bracket block
		/// follows the name.
		/// </summary>
		private TGQLStrings _parentSubModelNames;//父子模型列表
		/// <summary>
		/// The body statements, created in Initialize and filled by ParseText from the text between
		/// Begin and End.
		/// </summary>
		private TGQLStatements _executeStatements;//执行语句列表

		/// <summary>
		/// 子模型名
		/// </summary>
		public string SubModelName
		{
			get { return this._subModelName; }
			set { this._subModelName = Trim(value); }
		}

		/// <summary>
		/// 父模型名列表
		/// </summary>
		public TGQLStrings ParentSubModelNames
		{
			get { return this._parentSubModelNames; }
		}

		/// <summary>
		/// 执行语句列表
		/// </summary>
		public TGQLStatements ExecuteStatements
		{
			get { return this._executeStatements; }
		}

		/// <summary>
		/// 语句类型
		/// </summary>
		public override TGQLType GQLType
		{
			get { return TGQLType.gtDeclareSubModel; }
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public TGQLDeclareSubModelStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
			: base(owner, mapInfos, offset, gqlText)
		{
		}

		/// <summary>
		/// 赋值
		/// </summary>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// The cast assumes source is the same statement type; the name is copied as is and
			// both lists are copied through their own Assign.
			this._subModelName = (source as TGQLDeclareSubModelStatement)._subModelName;
			this._parentSubModelNames.Assign((source as TGQLDeclareSubModelStatement).ParentSubModelNames);
			this._executeStatements.Assign((source as TGQLDeclareSubModelStatement).ExecuteStatements);
		}

		/// <summary>
		/// 语法检查
		/// </summary>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			// Only the body statements are passed on for checking after the base check.
			this._executeStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
		}

        /// <summary>
		/// 清空
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this._subModelName = "";
			// The null checks let Clear run even when the collections have not been created yet.
			if(this._parentSubModelNames != null)
			{
				this._parentSubModelNames.Clear();
			}
			if(this._executeStatements != null)
			{
				this._executeStatements.Clear();
			}
		}
		
		/// <summary>
		///  上溯所有引用的文件
		/// </summary>
		internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
		{
			this._executeStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
		}

		/// <summary>
		/// 展开Include语句
		/// </summary>
		internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
		{
			this._executeStatements.DoExpandInclude(refFiles, baseDir);
		}

		/// <summary>
		///  上溯所有被引用的自定义函数
		/// </summary>
		internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
		{
			// The base lookup runs first and the body then adds the custom functions it references
			// to the same table.
			base.DoQueryRefCustomFuncs(funcNames);
			this._executeStatements.DoQueryRefCustomFuncs(funcNames);
		}

		/// <summary>
		/// 上溯所有未定义的变量
		/// </summary>
		internal override void DoQueryRefVars(System.Collections.ArrayList varCodes)
		{
			// Variables found by the base and by the body go into the same list.
			base.DoQueryRefVars(varCodes);
			this._executeStatements.DoQueryRefVars(varCodes);
		}

		/// <summary>
		/// 转换语句中的常量定义
		/// </summary>
		internal override void DoTransConsts(System.Collections.Hashtable globalConstHash, System.Collections.Hashtable localConstHash)
		{
			// Both constant tables pass unchanged to the body, so constants defined inside it are
			// visible to its later statements through localConstHash.
			base.DoTransConsts(globalConstHash, localConstHash);
			this._executeStatements.DoTransConsts(globalConstHash, localConstHash);
		}

		/// <summary>
		/// 转换语句中的函数参数定义
		/// </summary>
		internal override void DoTransParams(Hashtable paramHash)
		{
			base.DoTransParams(paramHash);
			this._executeStatements.DoTransParams(paramHash);
		}

		/// <summary>
		/// 文本解析
		/// </summary>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			int subModelBodyBeginOffset, subModelBodyEndOffset;
			string subModelExecuteBody;

			IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
			
			// Each keyword is compared case-insensitively, so declare SubModel and DECLARE
			// SUBMODEL are both accepted.
			if (!parser.ReadNext().ToLower().Equals("DECLARE".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset - 1 + parser.TokenStartPos);
			}
			if (!parser.ReadNext().ToLower().Equals("SubModel".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset - 1 + parser.TokenStartPos);
			}
			// The name is stored without going through the SubModelName setter.
			this._subModelName = parser.ReadNext();
			// Positions follow offset - 1 + parser position, so a token at parser position 1 maps
			// to offset.
			SetOffset(mapInfos, "SubModelName", offset - 1 + parser.TokenStartPos);
			subModelExecuteBody = parser.ReadNext();
			// A bracket token at this point is the parenthesised parent list. Its outer parentheses
			// are removed and the offset moves past the opening one.
			if(parser.TokenKind == TGTPTokenKind.tkBracketBlock)
			{
				// Example: for (p1, p2) the list parses " p1, p2" at the position just past the
				// opening bracket.
				this._parentSubModelNames.ParseText(subModelExecuteBody.Substring(1, subModelExecuteBody.Length - 2), mapInfos, offset - 1 + parser.TokenStartPos + 1);
				subModelExecuteBody = parser.ReadNext();
			}
			// The body must be a Begin/End block; after the error the method returns with the body
			// list empty.
			if (parser.TokenKind != TGTPTokenKind.tkBeginEndBlock)
			{
				GQLParserUtils.GQLError("SubModel语句体必须用Begin/End括起来", offset - 1 + parser.TokenStartPos);
				return;
			}
			// Returns the text between Begin and End, and subModelBodyBeginOffset anchors the
			// positions of the nested statements.
			subModelExecuteBody = parser.ExtractBeginEndBlock(out subModelBodyBeginOffset, out subModelBodyEndOffset);
			// 不允许明显没有加End的情况
			if (parser.PeekNext() != "")
			{
				GQLParserUtils.GQLError("End语句缺分号", offset - 1 + parser.Position);
			}
			this._executeStatements.ParseText(subModelExecuteBody, mapInfos, offset - 1 + subModelBodyBeginOffset);
		}

		/// <summary>
		/// 	获取GQL文本，主要用于将对象模型转化为GQL文本，但语句文本可能与原有的不同
		/// </summary>
		public override string GetGQLText(int indentSpace)
		{
			string result;
			
			// For name S, parents A and B and indentSpace 0 the result is DECLARE SUBMODEL S(A,B),
			// a line break, an empty line, BEGIN, the body indented by 2, then END; the list text
			// comes from its own AsString.
			result = Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "DECLARE SUBMODEL " + this._subModelName;
			if(this._parentSubModelNames.Count > 0)
			{
				result += "(" + this._parentSubModelNames.AsString + ")";
			}
			result += System.Environment.NewLine + Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "\r\nBEGIN\r\n" + this._executeStatements.GetGQLText(indentSpace + 2) + System.Environment.NewLine + Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "END";

			return result;
		}
	
		/// <summary>
		/// 是否有宏展开
		/// </summary>
		internal override bool HasRefMacro()
		{
			// Only the body can hold macro references, so the answer comes from the statement list
			// alone.
			return this._executeStatements.HasRefMacro();
		}
		/// <summary>
		/// 初始化，包括建立成员变量对象，注册成员属性，事件
		/// </summary>
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			this._parentSubModelNames = new TGQLStrings(this, mapInfos, 0, "");
			this._executeStatements = new TGQLStatements(this, mapInfos, 0, "");
		}
	}
}
