/*
 * Holds a WHILE condition DO body statement as a condition expression and a body statement list,
 * both created in Initialize. ParseText slices the condition text between While and a matching Do.
 * It takes the body either as one BEGIN...END block token or as all the text after Do, and parses
 * each part with its offset in the whole data segment. The constant, parameter, variable, function
 * and syntax passes visit the condition and then the body, while include expansion reaches only
 * the body. GetGQLText rebuilds WHILE ... DO with the body wrapped in BEGIN and END.
 */
using System;
using System.Collections;
using System.Text;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements;

using Braletor.GEP.Core;

using Braletor.Common;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements{
    /** GQL语言 While语句对象<br/>
        <p class="detail">
            功能：<br/>
            &nbsp;&nbsp;i)以对象的形式存储GQL语言的While语句<br/>
            &nbsp;&nbsp;ii)提供从GQL文本获取While语句对象的方法<br/>
            &nbsp;&nbsp;iii)提供获取该While语句的GQL文本的方法<br/>
        </p>
    */
    [Serializable()]
    public class TGQLWhileStatement : TGQLStatement {

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象所属的语句类型
        /// </SAMP>
        /// </summary>
        public override TGQLType GQLType { get { return TGQLType.gtWhile; } }

        /// <summary>属性
        /// <SAMP>
        ///    读取循环结构的逻辑条件
        /// </SAMP>
        /// </summary>
        public TGQLExprStatement Condition { get; private set; }

        /// <summary>属性
        /// <SAMP>
        ///    读取循环中的语句集
        /// </SAMP>
        /// </summary>
        public TGQLStatements ExecuteStatements { get; private set; }

        /// <summary>
        /// <para>构造函数，对TGQLWhileStatement进行实例化对象</para>
        /// </summary>
        ///<param name="owner">该实例的所有者</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">该实例数据在整个数据段的起始位置</param>
        ///<param name="gqlText">GQL原始文本</param>
        public TGQLWhileStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText) {
        }

        protected override void Initialize(TGQLMapInfos mapInfos) {
            base.Initialize(mapInfos);
            // Creates empty children owned by this statement; the other members use them without
            // null checks.
            this.Condition = new TGQLExprStatement(this, mapInfos, 0, "");
            this.ExecuteStatements = new TGQLStatements(this, mapInfos, 0, "");
        }

        internal override bool HasRefMacro() {
            // True when the condition or the body references a macro; the base class is not asked.
            return Condition.HasRefMacro() ||
                ExecuteStatements.HasRefMacro();
        }

        /// <summary>
        /// <para>得到对象的GQL文本, indentSpace为该语句文本左边要缩进的空格空间，即每行语句左边有n个空格<br>
        /// 如果要左缩进4格，那么indentSpace就应该等于4</para>
        /// </summary>
        ///<param name="indentSpace">和包含此语句的语句集结构有关，即包围该语句的BEGIN END结构缩进空格的层次</param>
        ///<returns>返回对象的GQL文本</returns>
        public override string GetGQLText(int indentSpace = 0) {
            StringBuilder sb = new StringBuilder();
            // The condition is written from its Expression text. The body statements are indented
            // two more spaces and placed between BEGIN and END.
            sb.AppendLine(GEPUtils.Indent(indentSpace) + "WHILE " + this.Condition.Expression + " DO");
            sb.AppendLine(GEPUtils.Indent(indentSpace));
            sb.AppendLine("BEGIN");
            sb.AppendLine(ExecuteStatements.GetGQLText(indentSpace + 2));
            sb.AppendLine(GEPUtils.Indent(indentSpace));
            sb.AppendLine("END");
            return sb.ToString();
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames) {
            base.DoQueryRefCustomFuncs(funcNames);
            // Function names are collected from the condition first, then from the body.
            Condition.DoQueryRefCustomFuncs(funcNames);
            this.ExecuteStatements.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir) {
            base.DoExpandInclude(refFiles, baseDir);
            // Only the body is passed to include expansion; the condition is not.
            this.ExecuteStatements.DoExpandInclude(refFiles, baseDir);
        }

        /// <summary>
        /// <para>GQL语法检查</para>
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos) {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Checks the condition and then the body, with the same arguments.
            this.Condition.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            this.ExecuteStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// <para>复制指定的源对象的数据变量到自身，实现源对象的赋值</para>
        /// </summary>
        ///<param name="source">源对象</param>
        public override void Assign(TGQLObject source) {
            base.Assign(source);
            // source must be a TGQLWhileStatement; both children are assigned from their
            // counterparts.
            Condition.Assign((source as TGQLWhileStatement).Condition);
            this.ExecuteStatements.Assign((source as TGQLWhileStatement).ExecuteStatements);
        }

        /// <summary>
        /// The constant tables pass unchanged to the condition and then to the body.
        /// </summary>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash) {
            base.DoTransConsts(globalConstHash, localConstHash);
            Condition.DoTransConsts(globalConstHash, localConstHash);
            this.ExecuteStatements.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash) {
            base.DoTransParams(paramHash);
            this.Condition.DoTransParams(paramHash);
            this.ExecuteStatements.DoTransParams(paramHash);
        }

        /// <summary>
        /// Variable references are gathered from the condition and then from the body into the same
        /// list.
        /// </summary>
        internal override void DoQueryRefVars(ArrayList varCodes) {
            base.DoQueryRefVars(varCodes);
            this.Condition.DoQueryRefVars(varCodes);
            this.ExecuteStatements.DoQueryRefVars(varCodes);
        }

        /// <summary>
        /// <para>读取GQL文本，初始化本对象和下级对象</para>
        /// </summary>
        ///<param name="gqlText">GQL原始文本</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">源文本相对整个数据段的偏移位置，即 gqlText在整个数据段的起始位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset) {
            base.ParseText(gqlText, mapInfos, offset);
            // With tpoBeginEndBlock the parser returns a whole BEGIN...END block as one token of
            // kind tkBeginEndBlock, which the body step below relies on.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
            //Do处理
            string token = textParser.ReadNext();
            if (!string.Equals(token, "While", StringComparison.OrdinalIgnoreCase)) {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }
            // doTokenPos ends up holding the start of the first token after While, which is where
            // the condition text begins. A value of -1 means no token came before Do.
            int doTokenPos = -1;
            token = textParser.ReadNext();
            // Stops at the first Do that GEPUtils.IsValidToken accepts for its start and end
            // positions. Example: in WHILE i < 10 DO BEGIN ... END, doTokenPos is the start of i
            // and the loop stops at DO.
            while (!string.IsNullOrEmpty(token) && 
                !(string.Equals(token, "Do", StringComparison.OrdinalIgnoreCase) && GEPUtils.IsValidToken(gqlText, textParser.TokenStartPos, textParser.TokenEndPos + 1))) {
                if (doTokenPos == -1) {
                    doTokenPos = textParser.TokenStartPos;
                }
                token = textParser.ReadNext();
            }
            // No accepted Do was found before the end of the text.
            if (string.IsNullOrEmpty(token)) {
                GEPUtils.GEPErrorFmt("非法语句{0}, 缺Do子句", new string[]{ gqlText },offset);
            }
            // Do followed While directly, so there is no condition.
            if (doTokenPos == -1) {
                GEPUtils.GEPErrorFmt("非法语句{0}, 缺条件子句", new string[] { gqlText }, offset);
            }
            // The condition text runs from its first token up to the start of Do, for example "i <
            // 10 " in the example above.
            string exprText = gqlText.Substring(doTokenPos, textParser.TokenStartPos - doTokenPos);
            Condition.ParseText(exprText, mapInfos, offset - 1 + doTokenPos);
            //begin处理
            token = textParser.ReadNext();
            int beginPos, endPos;
            string tempText;
            // A body without BEGIN...END is taken as all the text from its first token to the end
            // of the statement.
            if (textParser.TokenKind != TGTPTokenKind.tkBeginEndBlock) {
                beginPos = textParser.TokenStartPos;
                tempText = gqlText.Substring(textParser.TokenStartPos);
            } else {
                // For a block, the inner text and its start position come from
                // ExtractBeginEndBlock, and any token after the block is an error.
                tempText = textParser.ExtractBeginEndBlock(out beginPos, out endPos);
                if (!string.IsNullOrEmpty(textParser.PeekNext())) {
                    GEPUtils.GEPError("End语句缺分号", offset - 1 + textParser.Position);
                }
            }
            // Parses the body text into ExecuteStatements, with its position in the segment.
            TGQLParser.ParseGQL(tempText, ExecuteStatements, mapInfos, offset - 1 + beginPos);
        }

        /// <summary>
        /// <para>清空本对象</para>
        /// </summary>
        public override void Clear() {
            base.Clear();
            // The condition and the body are emptied but kept, ready for a new ParseText.
            this.Condition.Clear();
            this.ExecuteStatements.Clear();
        }

        /// <summary>
        /// Builds a token list holding the While token and, when present, the first Do. Each entry
        /// records the token's start position and the parser position after it. A trailing
        /// semicolon is trimmed from the text first.
        /// </summary>
        private TGQLTokens BuildTokenList(string gqlText, int offset = 0) {
            string tempText = GEPUtils.TrimRightSemicolon(gqlText);
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(tempText, TGTPOption.tpoSkipComment);
            TGQLTokens tokenList = new TGQLTokens();
            //While
            string token;
            token = textParser.ReadNext();
            if (!string.Equals(token, "While")) {
                GEPUtils.GEPErrorFmt("非法GQL语句[{0}]", new string[] { gqlText }, offset - 1 + textParser.TokenStartPos);
            }
            tokenList.Add(token, textParser.TokenStartPos, textParser.Position);
            //Do
            token = textParser.ReadNext();
            while (!string.IsNullOrEmpty(token) && !string.Equals(token, "Do", StringComparison.OrdinalIgnoreCase)) {
                token = textParser.ReadNext();
            }
            if (string.Equals(token, "Do", StringComparison.OrdinalIgnoreCase)) {
                tokenList.Add(token, textParser.TokenStartPos, textParser.Position);
            }
            return tokenList;
        }
    }
}
