/*
 * Represents a DROP FUNCTION statement holding a list of function names. ParseText checks the DROP
 * and FUNCTION keywords case-insensitively, throwing on a mismatch, and passes the rest of the
 * text to the name list. CheckSyntax requires at least one name and checks each one as a function
 * name at its own position.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.Common;
    using Braletor.Common.Text;
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;

    /// <summary>
    /// DROP FUNCTION系列语句
    /// </summary>
    public class TGQLDropFunctionStatement : TGQLStatement
	{ 
		/// <summary>
		/// 语句类型
		/// </summary>
        public override TGQLType GQLType
		{
			get { return TGQLType.gtDropFunction; }
		}

		/// <summary>
		/// 函数名
		/// </summary>
		public TGQLStrings FunctionNames
		{
			get;
			private set;
		}

		/// <summary>
		///  构造函数
		/// </summary>
		public TGQLDropFunctionStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
			: base(owner, mapInfos, offset, gqlText)
		{
		}

		/// <summary>
		/// 初始化，包括建立成员变量对象，注册成员属性，事件
		/// </summary>
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// The list is created once here; Clear and Assign work on its contents rather than
			// replacing it.
			this.FunctionNames = new TGQLStrings(this, mapInfos, 0, "");
		}

		/// <summary>
		/// 获取GQL文本，主要用于将对象模型转化为GQL文本，但语句文本可能与原有的不同
		/// </summary>
		public override string GetGQLText(int indentSpace = 0)
		{
			// Keywords are written in upper case whatever case the source used, and the names come
			// from the list's own text form.
			return Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "DROP FUNCTION " + this.FunctionNames.AsString;
		}

		/// <summary>
		/// 文本解析
		/// </summary>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);

			IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
			// The keywords are compared ignoring case, so drop Function is accepted.
			if (!string.Equals(parser.ReadNext(), "Drop", System.StringComparison.OrdinalIgnoreCase))
			{
				throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
			}
			if (!string.Equals(parser.ReadNext(), "FUNCTION", System.StringComparison.OrdinalIgnoreCase))
			{
				throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
			}

			// For DROP FUNCTION f1, f2 the list parses " f1, f2", with offsets shifted by offset -
			// 1 + parser.Position so errors point into the original text.
			this.FunctionNames.ParseText(gqlText.Substring(parser.Position),mapInfos, offset - 1 + parser.Position);
		}

		/// <summary>
		/// 清空
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.FunctionNames.Clear();
		}

		/// <summary>
		/// 语法检查
		/// </summary>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			if (this.FunctionNames.Count == 0)
			{
				// With no names the error is reported at the statement's own position.
				throw new EGQLException("缺函数名", this.GetOffset(mapInfos, ""));
			}
			for (int i = 0; i < this.FunctionNames.Count; i++)
			{
				// Each name is checked at the offset recorded on its own item.
				GQLParserUtils.CheckFuncName(this.FunctionNames[i], this.FunctionNames.Items[i].GetOffset(mapInfos, ""));
			}
		}

		/// <summary>
		///  赋值
		/// </summary>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// The cast assumes source is also a DROP FUNCTION statement.
			this.FunctionNames.Assign((source as TGQLDropFunctionStatement).FunctionNames);
		}
	}
}
