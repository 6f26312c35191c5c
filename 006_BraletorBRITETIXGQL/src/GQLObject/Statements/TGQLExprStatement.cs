/*
 * Holds one GQL expression as plain trimmed text and applies the shared analysis passes directly
 * to that string through TGQLVarCodeAnalyzer. ParseText stores the given text as a whole without
 * splitting it, and constant and parameter translation rewrite the stored text in place.
 * CheckSyntax hands a non-empty expression to a GEP parser and turns any exception into a GQL
 * error positioned inside the script. Other statements use it as a child for values such as loop
 * bounds, SQL text and procedure arguments.
 */
using System;
using System.Collections;

using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    /// <summary>
    /// 任意表达式语句
    /// </summary>
    public class TGQLExprStatement : TGQLStatement
    {
        #region 公开属性

        /// <summary>
        /// GQL表达式
        /// </summary>
        public string Expression
        {
            get { return this._expression; }
            // Setting a value trims it, so the value must not be null because Trim is called on
            // it.
            set { this._expression = value.Trim(); }
        }

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtExpression; }
        }
        #endregion
        #region 私有变量

        /// <summary>
        /// 表达式
        /// </summary>
        private string _expression = string.Empty;
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLExprStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
            
        }
        #endregion
        #region 公开方法

        ///<inheritdoc/>
        public override void Clear()
        {
            base.Clear();
            // Setting through Expression means the empty value goes through the same trim as
            // parsed text.
            this.Expression = "";
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // The whole text becomes the expression; leading and trailing whitespace is removed by
            // the setter.
            this.Expression = gqlText;
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            // Variable codes found in the expression text are added to varCodes by the analyzer.
            TGQLVarCodeAnalyzer.AnalyzeRefVar(this._expression, varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            // Local constants are substituted first and the global table is applied to the result,
            // so the global pass sees the text after local replacement.
            this._expression = TGQLVarCodeAnalyzer.TransConsts(this._expression, localConstHash);
            this._expression = TGQLVarCodeAnalyzer.TransConsts(this._expression, globalConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            // Parameter substitution rewrites the stored text directly, without going through the
            // trimming setter.
            this._expression = TGQLVarCodeAnalyzer.TransParams(this._expression, paramHash);
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The field is copied directly, so the source text is taken as it is without being
            // trimmed again.
            this._expression = (source as TGQLExprStatement)._expression;
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, 
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // An empty expression has nothing to check and passes silently.
            if (this._expression != "")
            {
                IGEPParser parser = TGQLParser.GEPEngine().CreateParser();
                // Text between square brackets is registered as ignored by the GEP parser, so it
                // is not parsed as expression code.
                parser.RegisterIgnoreCodeDelimiter('[', ']');
                int errPos = 0;
                try
                {
                    // funcInfo carries the current directory and model scripts info, and it is set
                    // before SetExpression, which receives this statement as its last argument.
                    this.funcInfo = new TGQLQueryCustomFunctionInfo();
                    this.funcInfo.CurrentDir = currentDir;
                    this.funcInfo.ModelScriptsInfo = modelScriptsInfo;
                    parser.SetExpression(this._expression, null, null, 0, null, this);
                }
                catch (Exception e)
                {
                    if (e is EGEPError)
                    {
                        // Only an EGEPError carries a position inside the expression; any other
                        // exception falls back to 0.
                        errPos = (e as EGEPError).ErrPos;
                    }
                    else
                    {
                        errPos = 0;
                    }
                    // The reported position is the statement offset - 1 + errPos, e.g. offset 20
                    // and an error at expression position 4 gives 23.
                    GQLParserUtils.GQLErrorFmt("表达式[{0}]错误\r\n\r\n详细信息：{1}",
                        new object[]{this._expression, e.Message}, this.GetOffset(mapInfos, "") 
                        -1 + errPos);
                }
            }
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            // Custom function names referenced in the text are added to funcNames by the analyzer.
            TGQLVarCodeAnalyzer.AnalyzeRefCustomFunc(this._expression, funcNames);
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace)
        {
            // The expression is written as stored, after the indent.
            return GEPUtils.Indent(indentSpace) + this._expression;
        }

        internal override bool HasRefMacro()
        {
            // Macro detection is a scan of the stored expression text.
            return GQLParserUtils.QueryHasRefMacro(_expression);
        }
        #endregion
    }
}
