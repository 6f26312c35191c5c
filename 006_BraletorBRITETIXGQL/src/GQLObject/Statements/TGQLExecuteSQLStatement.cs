/*
 * Represents an EXECUTE SQL statement that wraps a single TGQLExprStatement created by Initialize.
 * ParseText checks the keywords EXECUTE and SQL and gives the whole rest of the text to the
 * expression unchanged. The internal passes for variable references, custom functions, constants,
 * parameters and macros forward to that expression after the base class. CheckSyntax requires a
 * non-empty expression before letting it check itself, and GetGQLText always writes the expression
 * inside parentheses.
 */
using System;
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
    /// 执行SQL表达式语句
    /// </summary>
    public class TGQLExecuteSQLStatement : TGQLStatement
    {
        #region 公开属性

        ///<inheritdoc/>
        public override TGQLType GQLType
        {
            get { return TGQLType.gtExecuteSQL; }
        }

        /// <summary>
        /// 要执行的表达式
        /// </summary>
        public TGQLExprStatement ExecuteStatement { get; private set; }
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGQLExecuteSQLStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset,
            string gqlText)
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
            // The expression child exists from construction on, empty, so every other member can
            // use it without a null check.
            this.ExecuteStatement = new TGQLExprStatement(this, mapInfos, 0, "");
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            // Variable references are collected only from the wrapped expression, after whatever
            // the base class adds.
            this.ExecuteStatement.DoQueryRefVars(varCodes);
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            // Custom functions referenced inside the SQL expression are added to funcNames by the
            // child.
            this.ExecuteStatement.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            // Constants are rewritten inside the expression text itself, so this changes
            // ExecuteStatement.Expression.
            this.ExecuteStatement.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            // Parameters are substituted into the expression text by the child, changing what
            // GetGQLText later returns.
            this.ExecuteStatement.DoTransParams(paramHash);
        }

        internal override bool HasRefMacro()
        {
            // Macro detection depends only on the wrapped expression.
            return ExecuteStatement.HasRefMacro();
        }

        ///<inheritdoc/>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Only the two keywords are read as tokens, so no block options are set.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            if (!string.Equals(parser.ReadNext(), "EXECUTE", StringComparison.OrdinalIgnoreCase))
            {
                // Each keyword error points at the offending token, placed in the script by offset
                // - 1 + TokenStartPos.
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            if (!string.Equals(parser.ReadNext(), "SQL", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText),
                    offset - 1 + parser.TokenStartPos);
            }
            // Everything after SQL becomes the expression; the child trims it, and offset - 1 +
            // parser.Position keeps its error positions aligned with the script.
            this.ExecuteStatement.ParseText(gqlText.Substring(parser.Position), mapInfos, 
                offset - 1 + parser.Position);
        }

        ///<inheritdoc/>
        public override string GetGQLText(int indentSpace = 0)
        {
            // The expression is always wrapped in parentheses here, whatever the parsed text
            // looked like.
            return GEPUtils.Indent(indentSpace) + "EXECUTE SQL (" + this.ExecuteStatement.Expression + ")";
        }

        ///<inheritdoc/>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo,
            TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Text ending right after SQL parses without error and leaves an empty expression,
            // which is rejected here at the statement offset.
            if (string.IsNullOrEmpty(this.ExecuteStatement.Expression))
            {
                throw new EGQLException("缺执行语句", this.GetOffset(mapInfos, ""));
            }
            // Only a non-empty expression reaches the expression parser's own check.
            this.ExecuteStatement.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        ///<inheritdoc/>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // source must be a TGQLExecuteSQLStatement, because the as cast yields null for any
            // other type.
            this.ExecuteStatement.Assign((source as TGQLExecuteSQLStatement).ExecuteStatement);
        }

        ///<inheritdoc/>
        public override void Clear()
        {
            base.Clear();
            // Clearing the child resets the expression to an empty string.
            this.ExecuteStatement.Clear();
        }
        #endregion
    }
}
