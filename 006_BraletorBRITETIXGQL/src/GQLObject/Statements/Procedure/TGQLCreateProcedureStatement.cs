/*
 * Adds a BEGIN..END body to the procedure declaration, held in ExecuteStatements, which gives the
 * Create Procedure form. The inherited ParseText reads the name and parameters and then calls
 * DoParseProcedureBody, which here extracts the block and parses its text into ExecuteStatements.
 * Most other overrides run the inherited step on the header first and then repeat it on the body.
 */
using System.Collections;
using System.Text;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure
{
	/// <summary>
	/// 存储过程定义语句 Create Procedure(参数定义) BEGIN 执行语句 END
	/// </summary>
	public class TGQLCreateProcedureStatement : TGQLDeclareProcedureStatement
	{
		/// <summary>
		/// GQL语句类型
		/// </summary>
		public override TGQLType GQLType
		{
			get
			{
				return TGQLType.gtCreateProcedure;
			}
		}

		/// <summary>
		/// 执行语句
		/// </summary>
		public TGQLStatements ExecuteStatements
        { get; private set; }
		public TGQLCreateProcedureStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
		}

        /// <summary>
        /// 创建存储过程专用
        /// </summary>
		public override string LeadingToken()
		{
			// The inherited ParseText compares this with the first token without regard to case,
			// and GetGQLText writes it back in this spelling.
			return "Create";
		}

		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// The body collection starts empty at offset 0; DoParseProcedureBody gives it text and
			// its real offset.
			this.ExecuteStatements = new TGQLStatements(this, mapInfos, 0, "");
		}
		internal override bool HasRefMacro()
		{
			return base.HasRefMacro() || this.ExecuteStatements.HasRefMacro();
		}
		public override string GetGQLText(int indentSpace)
		{
			// The first AppendLine puts the indent on the header's own line before the line break.
			// BEGIN, the body indented two more spaces, an indent-only line and the indented END
			// follow, and BEGIN itself is not indented.
			var stringBuilder = new StringBuilder(base.GetGQLText(indentSpace));
            stringBuilder.AppendLine(GEPUtils.Indent(indentSpace));
			stringBuilder.AppendLine("BEGIN");
			stringBuilder.AppendLine(this.ExecuteStatements.GetGQLText(indentSpace + 2));
            stringBuilder.AppendLine(GEPUtils.Indent(indentSpace));
            stringBuilder.Append(GEPUtils.Indent(indentSpace) + "END");
			return stringBuilder.ToString();
		}
		internal override void DoTransParams(Hashtable paramHash)
		{
			base.DoTransParams(paramHash);
			this.ExecuteStatements.DoTransParams(paramHash);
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
		internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
		{
			// Forwards to the body only; the header is not visited by this call.
			this.ExecuteStatements.DoExpandInclude(refFiles, baseDir);
		}

		/// <summary>
		/// 分析存储过程体
		/// </summary>
		/// <param name="iTextParser">文本解析器</param>
		protected override void DoParseProcedureBody(IGrandTextParser iTextParser, TGQLMapInfos mapInfos, int offset)
		{
			// The parser is already on the token after the parameter list, so that token must be
			// the BEGIN..END block.
			if (iTextParser.TokenKind != TGTPTokenKind.tkBeginEndBlock)
			{
                GEPUtils.GEPError("缺存储过程执行体", offset - 1 + iTextParser.TokenStartPos);
			}
			int num;
			int num2;
			var text = iTextParser.ExtractBeginEndBlock(out num, out num2);
			// Any token after END is reported as a missing semicolon after End, at the current
			// position.
			if (!string.IsNullOrEmpty(iTextParser.PeekNext()))
			{
                GEPUtils.GEPError("End语句缺分号", offset - 1 + iTextParser.Position);
			}
			// With offset 100 and block start num 12, the body is parsed at offset 111.
			this.ExecuteStatements.ParseText(text, mapInfos, offset - 1 + num);
		}
		internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
		{
			// Forwards to the body only; the header is not visited by this call.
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
			// The cast throws InvalidCastException when source is not a create-procedure
			// statement.
			this.ExecuteStatements.Assign(((TGQLCreateProcedureStatement)source).ExecuteStatements);
		}
	}
}
