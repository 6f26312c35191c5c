/*
 * Represents an EXECUTE PROCEDURE statement: a procedure name plus an optional bracketed list of
 * parameter expressions kept in a TGQLExprStatements child. ParseText reads the two keywords, the
 * name and then either the end of text or one bracket block, stripping the brackets before the
 * list parses its contents. The internal Do* passes forward to the parameter list, so variables,
 * custom functions, constants and parameters inside the arguments are found or rewritten there.
 * The procedure name itself is added to the custom function table, and GetGQLText writes the
 * parameter brackets only when the list is non-empty.
 */
using System;
using System.Text;
using System.Collections;

using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 执行存储过程语句
    /// </summary>
    public class TGQLExecuteProcedureStatement : TGQLStatement
    {
        #region 公开属性

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtExecuteProcedure; }
        }

        /// <summary>
        /// Backing field for ProcedureName; it only ever holds the value after base.Trim.
        /// </summary>
        private string _procedureName;

        /// <summary>
        /// 存储过程名称
        /// </summary>
        public string ProcedureName
        {
            get { return this._procedureName; }
            set { this._procedureName = base.Trim(value); }
        }

        /// <summary>
        /// 过程参数语句列表
        /// </summary>
        public TGQLExprStatements ParamValues { get; private set; }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLExecuteProcedureStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {

        }
        #endregion
        #region 公开方法
        /// <summary>
        /// 建立临时对象
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            // The parameter list is created empty here so that ParseText, the Do* passes, Clear
            // and Assign can use it.
            this.ParamValues = new TGQLExprStatements(this, mapInfos, 0, "");
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            this.ParamValues.DoQueryRefVars(varCodes);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            this.ParamValues.DoQueryRefCustomFuncs(funcNames);
            // The procedure name joins the custom function table with value 0, and a name already
            // present is not added twice.
            if (!funcNames.ContainsKey(this.ProcedureName))
            {
                funcNames.Add(this.ProcedureName, 0);
            }
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            this.ParamValues.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            this.ParamValues.DoTransParams(paramHash);
        }

        internal override bool HasRefMacro()
        {
            // Only the parameter expressions are checked for macro references; the procedure name
            // is not.
            return ParamValues.HasRefMacro();
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // tpoBracketBlock makes the parenthesised parameter list come back as a single token,
            // brackets included.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
            if (!string.Equals(parser.ReadNext(), "EXECUTE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "PROCEDURE", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            this.ProcedureName = parser.ReadNext();
            // The name is checked as soon as it is read and its position is stored under
            // "ProcName" so CheckSyntax can report at the same place later.
            GQLParserUtils.CheckSimpleName(this.ProcedureName, "存储过程", offset - 1 + parser.TokenStartPos);
            this.SetOffset(mapInfos, "ProcName", offset - 1 + parser.TokenStartPos);
            string s = parser.ReadNext();
            // End of text right after the name means a call without parameters, and the parameter
            // list is left as it is.
            if (parser.TokenKind == TGTPTokenKind.tkEof)//没有参数，语句结束了
            {
                return;
            }
            else if (parser.TokenKind != TGTPTokenKind.tkBracketBlock)
            {
                throw new EGQLException("存储过程调用的参数值必须用括号括起来",
                    offset - 1 + parser.TokenStartPos);
            }
            // Substring(1, Length - 2) drops the outer brackets; the offset uses offset +
            // TokenStartPos, one more than the usual offset - 1 + TokenStartPos, to skip the
            // opening bracket, e.g. offset 10 and the bracket at 20 give 30 for the first argument
            // character.
            this.ParamValues.ParseText(s.Substring(1, s.Length - 2), mapInfos,
                offset + parser.TokenStartPos);
            // After the bracket block nothing else may follow; any further token is rejected at
            // the current token's position.
            if (!string.IsNullOrEmpty(parser.PeekNext()))
            {
                throw new EGQLException("存储过程参数最后必须是分号", offset - 1 + parser.TokenStartPos);
            }
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            StringBuilder sb = new StringBuilder();
            // The text begins with the indent and a line break, then the keywords and the name.
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("EXECUTE PROCEDURE ").Append(this.ProcedureName);
            if (this.ParamValues.Count > 0)
            {
                // Brackets appear only when there are parameters, which ParseText accepts back
                // since it allows a call with no bracket block.
                sb.Append(" (").Append(this.ParamValues.AsString).Append(")");
            }
            return sb.ToString();
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo,
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // The name is rechecked at the "ProcName" offset stored during ParseText.
            GQLParserUtils.CheckSimpleName(this.ProcedureName, "存储过程名",
                this.GetOffset(mapInfos, "ProcName"));
            this.ParamValues.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Both values come from source, which must be a TGQLExecuteProcedureStatement for the
            // as cast to give a non-null result.
            this.ProcedureName = (source as TGQLExecuteProcedureStatement).ProcedureName;
            this.ParamValues.Assign((source as TGQLExecuteProcedureStatement).ParamValues);
        }

        ///<inheritdoc/>
        public override void Clear()
        {
            base.Clear();
            // Setting through ProcedureName sends the empty string through base.Trim like any
            // other value.
            this.ProcedureName = string.Empty;
            this.ParamValues.Clear();
        }
        #endregion
    }
}
