/*
 * Represents a FOR loop of the form FOR var := from TO|DOWNTO to DO body, with the two bounds held
 * as TGQLExprStatement children and the body as a TGQLStatements child. ParseText walks tokens to
 * find the keyword boundaries, cuts the text between them for each bound, and parses the body
 * either from the rest of the text or from a BEGIN...END block through TGQLParser.ParseGQL. Every
 * internal pass forwards to both bounds and the body, except include expansion and reference file
 * building, which only concern the body. GetGQLText always writes the body inside BEGIN and END,
 * and CheckSyntax checks the loop variable, both bounds and the body in that order.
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
    /// For循环语句
    /// </summary>
    public class TGQLForStatement : TGQLStatement
    {
        #region 公开属性

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtFor; }
        }

        /// <summary>
        /// Backing field for VarCode, stored after base.Trim.
        /// </summary>
        private string _varCode;

        /// <summary>
        /// 循环变量
        /// </summary>
        public string VarCode
        {
            get { return _varCode; }
            set { _varCode = base.Trim(value); }
        }

        /// <summary>
        /// 开始的表达式
        /// </summary>
        public TGQLExprStatement FromValue { get; private set; }

        /// <summary>
        /// 结束的表达式
        /// </summary>
        public TGQLExprStatement ToValue { get; private set; }

        /// <summary>
        /// 要执行的表达式
        /// </summary>
        public TGQLStatements ExecuteStatements { get; private set; }

        /// <summary>
        /// true则是DOWNTO，否则是TO
        /// </summary>
        public bool IsDownto { get; set; }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLForStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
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
            // Both bound expressions and the body list are created empty here as children of this
            // statement, ready for ParseText.
            this.FromValue = new TGQLExprStatement(this, mapInfos, 0, "");
            this.ToValue = new TGQLExprStatement(this, mapInfos, 0, "");
            this.ExecuteStatements = new TGQLStatements(this, mapInfos, 0, "");
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            FromValue.DoQueryRefVars(varCodes);
            ToValue.DoQueryRefVars(varCodes);
            ExecuteStatements.DoQueryRefVars(varCodes);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            this.FromValue.DoQueryRefCustomFuncs(funcNames);
            this.ToValue.DoQueryRefCustomFuncs(funcNames);
            this.ExecuteStatements.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            FromValue.DoTransConsts(globalConstHash, localConstHash);
            ToValue.DoTransConsts(globalConstHash, localConstHash);
            ExecuteStatements.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            FromValue.DoTransParams(paramHash);
            ToValue.DoTransParams(paramHash);
            ExecuteStatements.DoTransParams(paramHash);
        }

        /// <summary>
        /// Include expansion only reaches the body statements; the bound expressions are not
        /// involved.
        /// </summary>
        internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
        {
            base.DoExpandInclude(refFiles, baseDir);
            this.ExecuteStatements.DoExpandInclude(refFiles, baseDir);
        }

        /// <summary>
        /// Referenced files are gathered from the body only.
        /// </summary>
        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
        {
            base.DoBuildRefFiles(refFiles, baseDir, fileName);
            this.ExecuteStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
        }

        internal override bool HasRefMacro()
        {
            // The checks short-circuit, so the body is not examined once either bound reports a
            // macro.
            return FromValue.HasRefMacro() || ToValue.HasRefMacro() || ExecuteStatements.HasRefMacro();
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Bracket and BEGIN...END options make parenthesised expressions and a BEGIN...END
            // body arrive as single tokens, so a TO or DO inside them cannot end a clause.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock);
            string s = parser.ReadNext();
            if (!string.Equals(s, "For", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            // The loop variable's position is saved under "VarCode" so CheckSyntax can report at
            // it later.
            this.VarCode = parser.ReadNext();
            base.SetOffset(mapInfos, "VarCode", offset - 1 + parser.TokenStartPos);
            // ":=" is read as two separate tokens, ":" and then "=".
            if (!string.Equals(parser.ReadNext(), ":", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "=", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            // sPos stays -1 until the first token of the start expression is seen, and it marks
            // where that expression begins in gqlText.
            int sPos = -1;
            s = parser.ReadNext();
            // Tokens are skipped until TO or DOWNTO, matched case-insensitively, or until ReadNext
            // returns an empty token at the end of the text.
            while (!string.IsNullOrEmpty(s) && !string.Equals(s, "TO", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(s, "DOWNTO", StringComparison.OrdinalIgnoreCase))
            {
                if (sPos == -1)
                {
                    sPos = parser.TokenStartPos;
                }
                s = parser.ReadNext();
            }
            if (string.IsNullOrEmpty(s))
            {
                throw new EGQLException("缺To/DownTo子句", offset - 1 + parser.TokenStartPos);
            }
            // Any keyword that ended the loop other than DOWNTO is TO.
            this.IsDownto = string.Equals(s, "Downto", StringComparison.OrdinalIgnoreCase);
            // A TO or DOWNTO directly after ":=" leaves sPos at -1 and means no start expression.
            if (sPos == -1)
            {
                throw new EGQLException("缺开始条件", offset - 1 + parser.TokenStartPos);
            }
            // The start expression runs from its first token up to the start of TO/DOWNTO, e.g.
            // "FOR i := 1 TO 10 DO x;" gives Substring(9, 11 - 9) = "1 ", which the setter trims
            // to "1".
            s = gqlText.Substring(sPos, parser.TokenStartPos - sPos);
            this.FromValue.ParseText(s, mapInfos, offset - 1 + sPos);
            sPos = -1;
            s = parser.ReadNext();
            // The end expression is collected the same way, up to the first top-level DO.
            while (!string.IsNullOrEmpty(s) && !string.Equals(s, "DO", StringComparison.OrdinalIgnoreCase))
            {
                if (sPos == -1)
                {
                    sPos = parser.TokenStartPos;
                }
                s = parser.ReadNext();
            }
            if (string.IsNullOrEmpty(s))
            {
                // These two errors are reported at the statement offset, not at a token position.
                throw new EGQLException("缺Do子句", offset);
            }
            if (sPos == -1)
            {
                throw new EGQLException("缺结束条件", offset);
            }
            // In the same example the end expression is Substring(14, 17 - 14) = "10 ", trimmed to
            // "10".
            s = gqlText.Substring(sPos, parser.TokenStartPos - sPos);
            this.ToValue.ParseText(s, mapInfos, offset - 1 + sPos);
            s = parser.ReadNext();//有可能是多条语句，如果是begin就用endblock算
            int realPos, realEnd;
            string execGQL;
            // A body that is not a BEGIN...END block is everything from its first token to the end
            // of the text, e.g. "x;" starting at 20.
            if (parser.TokenKind != TGTPTokenKind.tkBeginEndBlock)
            {
                realPos = parser.TokenStartPos;
                execGQL = gqlText.Substring(realPos);
            }
            else
            {
                execGQL = parser.ExtractBeginEndBlock(out realPos, out realEnd);//realPos/realEnd此时为(xxxx)中内部字符要的位置
                // After an END block nothing may follow; any further token is rejected.
                if (!string.IsNullOrEmpty(parser.PeekNext()))
                {
                    throw new EGQLException("End语句缺分号", offset);
                }
            }
            // realPos is the body's start inside gqlText, so offset - 1 + realPos gives the body
            // statements positions in the whole script.
            TGQLParser.ParseGQL(execGQL, this.ExecuteStatements, mapInfos, offset - 1 + realPos);
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            StringBuilder sb = new StringBuilder();
            // The output starts with the indent and a line break, then the header in the form FOR
            // var := from TO|DOWNTO to DO.
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("FOR ").Append(VarCode).Append(" := ")
                .Append(FromValue.Expression);
            if (IsDownto)
            {
                sb.Append(" DOWNTO ").Append(ToValue.Expression).Append(" DO");
            }
            else
            {
                sb.Append(" TO ").Append(ToValue.Expression).Append(" DO");
            }
            // BEGIN and END are always written, even when the body was parsed as a single
            // statement without them.
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("BEGIN");
            // The body is indented two spaces more than the loop header.
            sb.AppendLine(ExecuteStatements.GetGQLText(indentSpace + 2));
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("END");
            return sb.ToString();
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo,
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // The loop variable is checked at the "VarCode" offset recorded by ParseText.
            GQLParserUtils.CheckVarCode(this.VarCode, this.GetOffset(mapInfos, "VarCode"));
            this.FromValue.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            this.ToValue.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            this.ExecuteStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLForStatement; the as cast gives null for other types.
            TGQLForStatement sourceStatement = source as TGQLForStatement;
            this.VarCode = sourceStatement.VarCode;
            this.FromValue.Assign(sourceStatement.FromValue);
            this.ToValue.Assign(sourceStatement.ToValue);
            this.ExecuteStatements.Assign(sourceStatement.ExecuteStatements);
            this.IsDownto = sourceStatement.IsDownto;
        }

        /// <summary>
        /// 清空
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // VarCode is reset through its setter, so the empty value is also passed through
            // base.Trim.
            this.VarCode = string.Empty;
            this.FromValue.Clear();
            this.ToValue.Clear();
            this.ExecuteStatements.Clear();
        }
        #endregion
    }
}
