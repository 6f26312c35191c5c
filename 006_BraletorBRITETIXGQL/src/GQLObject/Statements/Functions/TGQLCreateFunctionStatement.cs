/*
 * Extends the function declaration with a BEGIN..END body, held in ExecuteStatements, which gives
 * the Create Function form. The inherited ParseText reads the signature and then calls
 * DoParseFunctionBody, which here extracts the block and parses its text into ExecuteStatements.
 * Most other overrides run the inherited step on the signature first and then repeat it on the
 * body, so constants, parameters, syntax checks, clearing and copying reach both parts.
 */
using System.Collections;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Functions
{
	/// <summary>
	///  创建数据库自定义函数 Create Function 函数名（参数定义）:返回值类型 <结果集字段定义> BEGIN 执行语句 END
	/// </summary>
	public class TGQLCreateFunctionStatement : TGQLDeclareFunctionStatement
	{
		/// <summary>
		/// 语句类型
		/// </summary>
		public override TGQLType GQLType
		{
			get
			{
				return TGQLType.gtCreateFunction;
			}
		}

		/// <summary>
		/// 函数执行语句
		/// </summary>
		public TGQLStatements ExecuteStatements { get; private set; }

		public TGQLCreateFunctionStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
		}
		public override string LeadingToken()
		{
			// The inherited ParseText compares this with the statement's first token without
			// regard to case, and GetGQLText writes it back in this spelling.
			return "Create";
		}
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// The body collection starts empty at offset 0 and gets its real offset and text from
			// DoParseFunctionBody during ParseText.
			this.ExecuteStatements = new TGQLStatements(this, mapInfos, 0, "");
		}
		internal override bool HasRefMacro()
		{
			return base.HasRefMacro() || this.ExecuteStatements.HasRefMacro();
		}
		public override string GetGQLText(int indentSpace)
		{
			var stringBuilder = new StringBuilder();
			// Output is the signature line, a line holding only the indent, BEGIN, the body
			// indented two more spaces, another indent-only line, and END with no trailing
			// newline; BEGIN and END themselves get no indent.
			stringBuilder.AppendLine(base.GetGQLText(indentSpace));
            stringBuilder.AppendLine(GEPUtils.Indent(indentSpace));
			stringBuilder.AppendLine("BEGIN");
			stringBuilder.AppendLine(this.ExecuteStatements.GetGQLText(indentSpace + 2));
            stringBuilder.AppendLine(GEPUtils.Indent(indentSpace));
			stringBuilder.Append("END");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// 转换常量、处理token
		/// </summary>
		/// <param name="globalConstHash">全局常量</param>
		/// <param name="localConstHash">本地常量</param>
		internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
		{
			base.DoTransConsts(globalConstHash, localConstHash);
			this.ExecuteStatements.DoTransConsts(globalConstHash, localConstHash);
		}
		internal override void DoTransParams(Hashtable paramHash)
		{
			base.DoTransParams(paramHash);
			this.ExecuteStatements.DoTransParams(paramHash);
		}
		internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
		{
			// Forwards to the body only; the inherited signature is not visited by this call.
			this.ExecuteStatements.DoExpandInclude(refFiles, baseDir);
		}
		protected override void DoParseFunctionBody(IGrandTextParser iTextParser, TGQLMapInfos mapInfos, int offset)
		{
			// The inherited ParseText calls this with the parser already on the token after the
			// signature, so that token must be the whole BEGIN..END block.
			if (iTextParser.TokenKind != TGTPTokenKind.tkBeginEndBlock)
			{
                GEPUtils.GEPError("缺函数执行体", offset - 1 + iTextParser.TokenStartPos);
			}
			int num;
			int num2;
			var text = iTextParser.ExtractBeginEndBlock(out num, out num2);
			// Any token after END is reported as a missing semicolon after End, at the parser's
			// current position.
			if (!string.IsNullOrEmpty(iTextParser.PeekNext()))
			{
                GEPUtils.GEPError("End语句缺分号", offset - 1 + iTextParser.Position);
			}
			// num is the block's start position, mapped like every position here: with offset 100
			// and num 12 the body is parsed at offset 111.
			this.ExecuteStatements.ParseText(text, mapInfos, offset - 1 + num);
		}
		internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
		{
			// Forwards to the body only; the signature is not visited by this call.
			this.ExecuteStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
		}
		public override void Clear()
		{
			base.Clear();
			this.ExecuteStatements.Clear();
		}
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			this.ExecuteStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
		}
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// The cast throws InvalidCastException when source is not a
			// TGQLCreateFunctionStatement.
			this.ExecuteStatements.Assign(((TGQLCreateFunctionStatement)source).ExecuteStatements);
		}
	}
}
