/*
 * Scans GQL expression text with a text parser and either rewrites tokens (constants, '@'
 * parameters) or collects the names an expression refers to ('@' variables, '#' temp tables,
 * custom functions) into a collection the caller supplies. Each public static entry point creates
 * a fresh analyzer and stores the target collection in _data through SetupHandlerArgs before
 * starting the scan, because the token handlers and OnQueryFunction read _data rather than their
 * own arguments. The rewriting entries return textParser.Text after TransTokens. The collecting
 * entries return nothing and fill the list or hashtable in place.
 */
using System;
using System.Collections;
using GGC = Braletor.Common.Text;
using GGCEN = Braletor.GEP.Core;
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLObject
{
    /// <summary>
    /// Implements IGEPQueryFunctionEvent so that an instance can be handed to the expression parser
    /// in AnalyzeRefCustomFunc and answer its function-name lookups through OnQueryFunction.
    /// </summary>
    public class TGQLVarCodeAnalyzer : GGCEN.IGEPQueryFunctionEvent
    {
        /// <summary>
        /// 使用值替换表达式中的常量
        /// </summary>
        /// <param name="expression">待替换的表达式</param>
        /// <param name="constHash">常量哈希表</param>
        /// <returns>转换后的表达式</returns>
        public static string TransConsts(string expression, Hashtable constHash)
        {
            // Returns the input unchanged, without building a parser, for null, empty or
            // whitespace-only text, or when constHash holds no constants.
            if (string.IsNullOrEmpty(expression) || (string.IsNullOrEmpty(expression.Trim())) || constHash.Count == 0)
                return expression;
            string sExpr;
            GGC.IGrandTextParser textParser;
            TGQLVarCodeAnalyzer varCodeAnalyzer;

            varCodeAnalyzer = new TGQLVarCodeAnalyzer();
            sExpr = expression;
            textParser = GGC.TGrandTextParser.CreateTextParser(sExpr, GGC.TGTPOption.tpoSkipComment);
            GGC.TGTPTransTokenEventHandler transTokenHandler = new GGC.TGTPTransTokenEventHandler(varCodeAnalyzer._DoTransConsts);
            // Must run before TransTokens, because _DoTransConsts looks tokens up in _data, which
            // is the constHash stored here.
            varCodeAnalyzer.SetupHandlerArgs(expression, constHash);
            textParser.TransTokens(transTokenHandler, null);
            return textParser.Text;
        }

        /// <summary>
        /// Per-call state filled by SetupHandlerArgs; _data is the Hashtable or list that the
        /// current scan reads or fills.
        /// </summary>
        private string _expr;
        private object _data;

        private void SetupHandlerArgs(string expr, object data)
        {
            _expr = expr;
            _data = data;
        }

        /// <summary>
        /// 使用值替换常量token值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _DoTransConsts(object sender, GGC.TGTPTransTokenEventArgs e)
        {
            // Copies the token out, lets DoTransConsts replace it by ref, and writes it back to
            // e.Token; a token with no match is written back as it was.
            string token = e.Token;
            DoTransConsts(ref token, e.TokenKind, _data);
            e.Token = token;
        }

        public static string TransParams(string expression, Hashtable paramHash)
        {
            // Parameters are recognised by the '@' prefix, so text with no '@' is returned as
            // given; unlike TransConsts, whitespace-only text is not checked separately here.
            if (string.IsNullOrEmpty(expression) || expression.IndexOf('@') == -1 || paramHash.Count == 0)
                return expression;
            string sExpr;
            GGC.IGrandTextParser textParser;
            TGQLVarCodeAnalyzer varCodeAnalyzer;

            varCodeAnalyzer = new TGQLVarCodeAnalyzer();
            sExpr = expression;
            textParser = GGC.TGrandTextParser.CreateTextParser(sExpr, GGC.TGTPOption.tpoSkipComment);
            // With '@' as the symbol prefix, DoTransParams expects the '@' to be part of the token
            // text, so the keys in paramHash must include it, e.g. "@id".
            textParser.SymbolPrefix = '@';
            GGC.TGTPTransTokenEventHandler transTokenHandler = new GGC.TGTPTransTokenEventHandler(varCodeAnalyzer._DoTransParams);
            varCodeAnalyzer.SetupHandlerArgs(expression, paramHash);
            textParser.TransTokens(transTokenHandler, null);
            return textParser.Text;
        }

        private void _DoTransParams(object sender, GGC.TGTPTransTokenEventArgs e)
        {
            string token = e.Token;
            DoTransParams(ref token, e.TokenKind, _data);
            e.Token = token;
        }

        private void DoFindTempTableVarCode(ref string token, GGC.TGTPTokenKind kind, object info)
        {
            // Every matching occurrence is appended with no duplicate check, so a temp table named
            // twice appears twice in the list.
            if (kind == GGC.TGTPTokenKind.tkSymbol && token[0] == '#')
            {
                (info as IList).Add(token);
            }
        }

        private void DoFindVarCode(ref string token, GGC.TGTPTokenKind kind, object info)
        {
            if (kind == GGC.TGTPTokenKind.tkSymbol && token[0] == '@')
            {
                (info as IList).Add(token);
            }
        }

        /// <summary>
        /// Records a looked-up function name in the Hashtable and returns a newly created custom
        /// function for it; a null or empty name, a null info, or an info that is not a Hashtable
        /// yields func = null.
        /// </summary>
        private void DoQueryCustomFunc(string funcName, object info, out GGCEN.IGEPCustomFunction func)
        {
            Hashtable funcNames = null;

            if (string.IsNullOrEmpty(funcName) || info == null)
            {
                func = null;
                return;
            }
            funcNames = (info as Hashtable);
            if (funcNames == null)
            {
                func = null;
                return;
            }
            if (!funcNames.ContainsKey(funcName))
                funcNames.Add(funcName, null);
            // The function is created with the Any data type and empty strings, then given the
            // engine's DataTypeCenter.
            func = TGQLParser.GEPEngine().CreateCustomFunction(funcName, "", null, (int)Core.GEPDataType.Any, false, "");
            func.DataTypeCenter = TGQLParser.GEPEngine().DataTypeCenter;
            funcNames[funcName] = func;
        }

        private void DoTransConsts(ref string token, GGC.TGTPTokenKind kind, object info)
        {
            // The whole token text must equal a key exactly, and Hashtable's default string
            // comparison is case-sensitive. For example, a key "MAXQTY" replaces the token MAXQTY
            // with the ConstValue of the stored TGQLDefineConstStatement, but leaves maxqty
            // untouched.
            if (kind == GGC.TGTPTokenKind.tkSymbol && (info as Hashtable).ContainsKey(token))
            {
                token = ((info as Hashtable)[token] as GQLObject.Statements.TGQLDefineConstStatement).ConstValue;
            }
        }

        private void DoTransParams(ref string token, GGC.TGTPTokenKind kind, object info)
        {
            // Replaces only symbols that start with '@' and whose exact text is a key; the
            // replacement is the string value stored under that key.
            if (kind == GGC.TGTPTokenKind.tkSymbol && token[0] == '@' && (info as Hashtable).ContainsKey(token))
            {
                token = (info as Hashtable)[token] as string;
            }
        }

        public static void AnalyzeRefCustomFunc(string expression, Hashtable funcNames)
        {
            GGCEN.IGEPParser parser = null;

            // Only the empty string returns early; there is no whitespace or '@' shortcut here.
            if (expression == "")
                return;
            TGQLVarCodeAnalyzer analyzer = new TGQLVarCodeAnalyzer();
            parser = TGQLParser.GEPEngine().CreateParser();
            // 增加[] delimiter，以支持诸如：select decode(aa,1,'[s]',2,2,0) from staff; 因为表达式里不支持delimiter
            parser.RegisterIgnoreCodeDelimiter('[', ']');
            analyzer.SetupHandlerArgs(expression, funcNames);
            // The analyzer is passed as the IGEPQueryFunctionEvent argument, and its
            // OnQueryFunction fills funcNames. The funcNames table, not a parse result, is what
            // the caller gets back.
            parser.SetExpression(expression, null, null, null, null, analyzer);
        }

        public static void AnalyzeRefTempTable(string expression, System.Collections.ArrayList varCodes)
        {
            // Text with no '#' cannot name a temp table, so the scan is skipped.
            if (expression.IndexOf('#') == -1)
                return;
            GGC.IGrandTextParser textParser;
            TGQLVarCodeAnalyzer varCodeAnalyzer;

            varCodeAnalyzer = new TGQLVarCodeAnalyzer();
            textParser = GGC.TGrandTextParser.CreateTextParser(expression, GGC.TGTPOption.tpoSkipComment);
            // With '#' as the symbol prefix, temp-table names reach DoFindTempTableVarCode as
            // symbol tokens that begin with '#'.
            textParser.SymbolPrefix = '#';
            varCodeAnalyzer.SetupHandlerArgs(expression, varCodes);
            GGC.TGTPTransTokenEventHandler transTokenHandler = new GGC.TGTPTransTokenEventHandler(varCodeAnalyzer._DoFindTempTableVarCode);
            // The result is in varCodes; Text is not read because the handler writes each token
            // back unchanged.
            textParser.TransTokens(transTokenHandler, null);
        }

        private void _DoFindTempTableVarCode(object sender, GGC.TGTPTransTokenEventArgs e)
        {
            string token = e.Token;
            DoFindTempTableVarCode(ref token, e.TokenKind, _data);
            e.Token = token;
        }

        public static void AnalyzeRefVar(string expression, System.Collections.ArrayList varCodes)
        {
            // exists,not exists, count等含"@"的表达式会被拆开，而且丢掉一部分内容，所以这里需要屏蔽这种情况
            if (expression.IndexOf('@') == -1)
                return;
            GGC.IGrandTextParser textParser;
            TGQLVarCodeAnalyzer varCodeAnalyzer;

            varCodeAnalyzer = new TGQLVarCodeAnalyzer();
            textParser = GGC.TGrandTextParser.CreateTextParser(expression, GGC.TGTPOption.tpoSkipComment);
            // Same scheme as AnalyzeRefTempTable, but with '@', so each '@' symbol is appended to
            // varCodes, duplicates included.
            textParser.SymbolPrefix = '@';
            varCodeAnalyzer.SetupHandlerArgs(expression, varCodes);
            GGC.TGTPTransTokenEventHandler transTokenHandler = new GGC.TGTPTransTokenEventHandler(varCodeAnalyzer._DoFindVarCode);
            textParser.TransTokens(transTokenHandler, null);
        }

        private void _DoFindVarCode(object sender, GGC.TGTPTransTokenEventArgs e)
        {
            string token = e.Token;
            DoFindVarCode(ref token, e.TokenKind, _data);
            e.Token = token;
        }

        /// <summary>
        /// Ignores its own info argument and passes _data, which is the funcNames table stored by
        /// AnalyzeRefCustomFunc.
        /// </summary>
        public void OnQueryFunction(string funcName, object info, out GGCEN.IGEPCustomFunction func)
        {
            DoQueryCustomFunc(funcName, _data, out func);
        }
    }
}
