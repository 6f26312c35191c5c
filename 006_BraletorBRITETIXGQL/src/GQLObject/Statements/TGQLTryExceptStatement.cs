/*
 * Holds a TRY ... EXCEPT ... END statement as two child statement lists, one for the guarded part
 * and one for the handler. ParseText splits the source text at the Except and End keywords that
 * belong to this statement, skipping those claimed by nested blocks. It hands each slice to
 * TGQLParser.ParseGQL together with that slice's position in the whole data segment. The variable,
 * function, constant, parameter, include, reference-file and syntax passes, Assign and Clear each
 * run the base step first, then the Try list, then the Except list. GetGQLText rebuilds
 * keyword-separated text from the two lists.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements;

using Braletor.GEP.Core;

using Braletor.Common;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements{
    /** GQL语言 Try语句对象<br/>
        <p class="detail">
            功能：<br/>
            &nbsp;&nbsp;i)以对象的形式存储GQL语言的Try语句<br/>
            &nbsp;&nbsp;ii)提供从GQL文本获取Try语句对象的方法<br/>
            &nbsp;&nbsp;iii)提供获取该Try语句的GQL文本的方法<br/>
        </p>
    */
    [Serializable()]
    public class TGQLTryExceptStatement : TGQLStatement {

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象所属的语句类型
        /// </SAMP>
        /// </summary>
        public override TGQLType GQLType {
            get { return TGQLType.gtTryExcept; }
        }

        /// <summary>属性
        /// <SAMP>
        ///    读取该对象的Try语句
        /// </SAMP>
        /// </summary>
        public TGQLStatements TryStatements{ get; private set; }
        /// <summary>属性
        /// <SAMP>
        ///    读取该对象的Except语句
        /// </SAMP>
        /// </summary>
        public TGQLStatements ExceptStatements { get; private set; }
        /// <summary>
        /// <para>构造函数，对TGQLTryExceptStatement进行实例化对象</para>
        /// </summary>
        ///<param name="owner">该实例的所有者</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">该实例数据在整个数据段的起始位置</param>
        ///<param name="gqlText">GQL原始文本</param>
        public TGQLTryExceptStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText) {
        }

        /// <summary>
        /// Creates the two empty lists, owned by this statement. ParseText, Assign, Clear and every
        /// pass below use them without null checks, so they must exist before any of those runs.
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos) {
            base.Initialize(mapInfos);
            this.TryStatements = new TGQLStatements(this, mapInfos, 0, "");
            this.ExceptStatements = new TGQLStatements(this, mapInfos, 0, "");
        }

        /// <summary>
        /// Collects referenced variable codes into the shared list in this order: the base entries,
        /// then the Try part, then the Except part.
        /// </summary>
        internal override void DoQueryRefVars(ArrayList varCodes) {
            base.DoQueryRefVars(varCodes);
            this.TryStatements.DoQueryRefVars(varCodes);
            this.ExceptStatements.DoQueryRefVars(varCodes);
        }

        /// <summary>
        /// Same traversal order as DoQueryRefVars, adding the names of referenced custom functions
        /// to the shared table.
        /// </summary>
        internal override void DoQueryRefCustomFuncs(Hashtable funcNames) {
            base.DoQueryRefCustomFuncs(funcNames);
            this.TryStatements.DoQueryRefCustomFuncs(funcNames);
            this.ExceptStatements.DoQueryRefCustomFuncs(funcNames);
        }

        /// <summary>
        /// Passes both constant tables unchanged to the base step and then to each part, so nested
        /// statements see the same tables.
        /// </summary>
        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash) {
            base.DoTransConsts(globalConstHash, localConstHash);
            this.TryStatements.DoTransConsts(globalConstHash, localConstHash);
            this.ExceptStatements.DoTransConsts(globalConstHash, localConstHash);
        }

        /// <summary>
        /// Forwards the same parameter table to the base step and to both parts in turn.
        /// </summary>
        internal override void DoTransParams(Hashtable paramHash) {
            base.DoTransParams(paramHash);
            this.TryStatements.DoTransParams(paramHash);
            this.ExceptStatements.DoTransParams(paramHash);
        }

        /// <summary>
        /// Forwards the reference files and base directory to both parts, so statements nested in
        /// either part take part in include expansion.
        /// </summary>
        internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir) {
            base.DoExpandInclude(refFiles, baseDir);
            TryStatements.DoExpandInclude(refFiles, baseDir);
            ExceptStatements.DoExpandInclude(refFiles, baseDir);
        }

        /// <summary>
        /// fileName is forwarded unchanged to both parts, together with the same reference-file
        /// collection.
        /// </summary>
        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName) {
            base.DoBuildRefFiles(refFiles, baseDir, fileName);
            TryStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
            ExceptStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
        }

        /// <summary>
        /// True when either part reports a macro reference. The base class is not consulted, and
        /// the Except part is asked only when the Try part returns false.
        /// </summary>
        internal override bool HasRefMacro() {
            return TryStatements.HasRefMacro() || ExceptStatements.HasRefMacro();
        }

        /// <summary>
        /// <para>读取GQL文本，初始化本对象和下级对象</para>
        /// </summary>
        ///<param name="gqlText">GQL原始文本</param>
        ///<param name="mapInfos"></param>
        ///<param name="offset">源文本相对整个数据段的偏移位置，即 gqlText在整个数据段的起始位置</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset) {
            base.ParseText(gqlText, mapInfos, offset);
            int begin;
            // The parser skips comments, so keywords inside comments never count toward the
            // Try/Except/End matching below.
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);
            // The text must start with Try, in any case. The error position maps the token's local
            // start into the whole data segment through offset - 1.
            if (!string.Equals(textParser.ReadNext(), "Try", StringComparison.OrdinalIgnoreCase)) {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + textParser.TokenStartPos);
            }
            // begin marks the end of the Try keyword, where the Try part's text starts.
            begin = textParser.Position;
            textParser.Options = textParser.Options | TGTPOption.None;
            string token = textParser.ReadNext();
            // The first Except not claimed by a nested Try ends the Try part; each nested Try
            // consumes its own Except.
            int tryDepth = 0;
            // Example: for TRY a; TRY b; EXCEPT c; END; EXCEPT d; END the inner TRY raises
            // tryDepth to 1 and the first EXCEPT lowers it to 0. The inner END is not counted, and
            // the loop stops at the second EXCEPT.
            while (!string.IsNullOrEmpty(token) && (tryDepth > 0 || !string.Equals(token, "Except", StringComparison.OrdinalIgnoreCase))) {
                if (string.Equals(token, "Try", StringComparison.OrdinalIgnoreCase)) {
                    tryDepth++;
                } else if (string.Equals(token, "Except", StringComparison.OrdinalIgnoreCase)) {
                    tryDepth--;
                }
                token = textParser.ReadNext();
            }
            // An empty token means the text ran out before an unclaimed Except was found.
            if (string.IsNullOrEmpty(token)) {
                throw new EGQLException("Try语句缺Except子句", offset - 1 + textParser.TokenStartPos);
            }
            // The Try part is the text from after Try up to the start of the Except token. Its
            // position in the segment is passed along so that nested errors report absolute
            // offsets.
            string s = gqlText.Substring(begin, textParser.TokenStartPos - begin);
            TGQLParser.ParseGQL(s, this.TryStatements, mapInfos, offset - 1 + begin);
            // The Except part starts right after the Except keyword.
            begin = textParser.Position;
            token = textParser.ReadNext();
            // The first End not claimed by a nested Begin or Try closes the statement; each nested
            // block consumes its own End.
            int blockDepth = 0;
            // Continuing the example, the Except part d; is scanned until the final END. A nested
            // TRY or BEGIN in the Except part raises blockDepth, so its own END does not close
            // this statement.
            while (!string.IsNullOrEmpty(token) && (blockDepth > 0 || !string.Equals(token, "End", StringComparison.OrdinalIgnoreCase))) {
                if (string.Equals(token, "Begin", StringComparison.OrdinalIgnoreCase) || string.Equals(token, "Try", StringComparison.OrdinalIgnoreCase)) {
                    blockDepth++;
                } else if (string.Equals(token, "End", StringComparison.OrdinalIgnoreCase)) {
                    blockDepth--;
                }
                token = textParser.ReadNext();
            }
            // Running out of tokens here means no End closes the statement.
            if (string.IsNullOrEmpty(token)) {
                throw new EGQLException("Try语句缺End子句", offset - 1 + textParser.TokenStartPos);
            }
            // The Except part is the text between Except and the closing End; it is parsed into
            // ExceptStatements with its segment offset.
            s = gqlText.Substring(begin, textParser.TokenStartPos - begin);
            TGQLParser.ParseGQL(s, this.ExceptStatements, mapInfos, offset - 1 + begin);
            // Nothing may follow the closing End in this statement's text. PeekNext checks for a
            // token without consuming it.
            if (!string.IsNullOrEmpty(textParser.PeekNext())) {
                throw new EGQLException("Try语句End子句后面必须是分号", offset - 1 + textParser.TokenStartPos);
            }
        }

        /// <summary>
        /// <para>得到对象的GQL文本, 当indentSpace>0，则每行左边留indentSpace个空格</para>
        /// </summary>
        ///<returns>返回对象的GQL文本</returns>
        public override string GetGQLText(int indentSpace = 0) {
            // Emits the keywords TRY, EXCEPT and END around the texts of the two parts, whose
            // statements get indentSpace + 2.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("TRY");
            sb.AppendLine(TryStatements.GetGQLText(indentSpace + 2));
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("EXCEPT");
            sb.AppendLine(ExceptStatements.GetGQLText(indentSpace + 2));
            sb.AppendLine(GEPUtils.Indent(indentSpace)).Append("END");
            return sb.ToString();
        }

        /// <summary>
        /// <para>GQL语法检查</para>
        /// </summary>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos) {
            // Checks this statement and then both parts, using the same directory, model scripts
            // information and map information.
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            TryStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            ExceptStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        /// <summary>
        /// <para>复制指定的源对象的数据变量到自身，实现源对象的赋值</para>
        /// </summary>
        ///<param name="source">源对象</param>
        public override void Assign(TGQLObject source) {
            // source is expected to be a TGQLTryExceptStatement, because both lists are read from
            // the cast result. Each list is then assigned from its counterpart.
            base.Assign(source);
            TGQLTryExceptStatement try_except = source as TGQLTryExceptStatement;
            this.TryStatements.Assign(try_except.TryStatements);
            this.ExceptStatements.Assign(try_except.ExceptStatements);
        }

        /// <summary>
        /// <para>清空本对象</para>
        /// </summary>
        public override void Clear() {
            // Empties both parts after the base clear. The list objects themselves are kept, so
            // ParseText can fill them again.
            base.Clear();
            this.TryStatements.Clear();
            this.ExceptStatements.Clear();
        }
    }
}
