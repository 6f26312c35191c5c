/*
 * Finds the "@" variables of a filter expression, resolves each one to a data source, and rebuilds
 * the expression with the variables' current values as literal text.
 * BRITETIXDataSourceVarCodeBuilder walks the expression's tokens with a GEP parser and lists the
 * variable codes in token order, recursing into bracketed conditions.
 * BRITETIXDataSourceVarCodeTransfer walks the same tokens again and replaces them, position by
 * position, from a value list in that same order. BRITETIXDataSourceVarHandler builds the list
 * once, resolves each code, and observes the data sources. On every read of TransExpr it converts
 * fresh values and passes them to the transfer.
 */
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Result of resolving one variable code: the data source or view it is read from, and the code
    /// passed to EvalExpr on it. A code that resolves to nothing keeps both references null.
    /// </summary>
    public class GSPDBVarCodeInfo
    {
        public GSPDBDataSource DataSource { get; set; }

        public BRITETIXViewProvider View { get; set; }

        public string VarCode { get; set; }
    }

    /// <summary>
    /// Passed to the parse handler before the built-in lookup. A handler that sets Info supplies
    /// the resolution, and the built-in lookup is then skipped.
    /// </summary>
    public class BRITETIXParseDSVarCodeEventArgs : System.EventArgs
    {
        public string VarCode { get; private set; }
        public GSPDBVarCodeInfo Info { get; set; }

        public BRITETIXParseDSVarCodeEventArgs(string varCode)
        {
            VarCode = varCode;
        }
    }

    /// <summary>
    /// Raised after a watched data source changes its record; Handler is the instance whose
    /// TransExpr should be read again.
    /// </summary>
    public class GSPDSVRefreshValueEventArgs : System.EventArgs
    {
        public BRITETIXDataSourceVarHandler Handler { get; private set; }

        public GSPDSVRefreshValueEventArgs(BRITETIXDataSourceVarHandler handler)
        {
            Handler = handler;
        }
    }

    /// <summary>
    /// Value starts as the value computed from the record, or null if there is none. The handler's
    /// Value replaces it only when Handled is set, and a null there makes TransExpr null.
    /// </summary>
    public class GSPDSVQueryVarValueEventArgs : System.EventArgs
    {
        public string VarCode { get; private set; }
        public string Value { get; set; }
        public bool Handled { get; set; }

        public GSPDSVQueryVarValueEventArgs(string varCode, string value)
        {
            Value = value;
            VarCode = varCode;
        }
    }

    /// <summary>
    /// Collects, in token order, the variable codes of an expression, including those nested in
    /// bracketed conditions. The resulting list lines up with the values
    /// BRITETIXDataSourceVarCodeTransfer consumes.
    /// </summary>
    public class BRITETIXDataSourceVarCodeBuilder
    {
        private class GEPTransTokenProc : IGEPTransTokenEvent
        {
            private BRITETIXDataSourceVarCodeBuilder _builder;

            public GEPTransTokenProc(BRITETIXDataSourceVarCodeBuilder builder)
            {
                _builder = builder;
            }

            public bool ExtractMacroCondition(string macroCode, out string condition)
            {
                bool result = false;
                condition = null;
                int index = macroCode.IndexOf('[');
                if (index <= 0)
                    return result;

                int lastIdx = macroCode.LastIndexOf(']');
                if (lastIdx < index)
                    return result;

                condition = macroCode.Substring(index + 1, lastIdx - index - 1).Trim();

                return true;
            }

            /// <summary>
            /// A token starting with "@" is recorded as a variable without looking for brackets.
            /// Any other token with a bracketed condition has that condition parsed as its own
            /// expression by a fresh builder, and its codes are appended where the token stands.
            /// </summary>
            public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
            {
                if (AToken.StartsWith("@"))
                {
                    _builder.VarCodes.Add(AToken);
                    return;
                }


                string condition = null;
                if (ExtractMacroCondition(AToken, out condition))
                {
                    List<string> codes = BRITETIXDataSourceVarCodeBuilder.Execute(_builder.Sender, condition, _builder.OnParseDSVarCode);
                    _builder.VarCodes.AddRange(codes);
                }
            }
        }

        /// <summary>
        /// Handed on unchanged to nested builders for bracketed conditions; Parse itself does not
        /// use it.
        /// </summary>
        public IGSPComponent Sender { get; private set; }

        /// <summary>
        /// Filled by Parse. Duplicates are kept, so a variable used twice appears twice, matching
        /// the two values the transfer will consume.
        /// </summary>
        public List<string> VarCodes { get; private set; }

        /// <summary>
        /// Passed on to nested builders; Parse never calls it.
        /// </summary>
        public BRITETIXParseDSVarCodeEventHandler OnParseDSVarCode { get; set; }

        public string Expression { get; set; }

        public BRITETIXDataSourceVarCodeBuilder(IGSPComponent sender, string expr, BRITETIXParseDSVarCodeEventHandler parseDSVarCodeProc = null)
        {
            Sender = sender;
            OnParseDSVarCode = parseDSVarCodeProc;
            VarCodes = new List<string>();
            Expression = expr;
        }

        /// <summary>
        /// Runs the parser only for its token callbacks, and the rebuilt text is discarded. Calling
        /// Parse twice appends the codes again.
        /// </summary>
        public void Parse()
        {

            // A null or empty expression leaves VarCodes empty.
            if (string.IsNullOrEmpty(Expression))
            {
                return;
            }

            IGEPParser parser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            try
            {
                // These delimiters are registered the same way in
                // BRITETIXDataSourceVarCodeTransfer.Execute, so both passes see the same tokens
                // and the code list stays aligned with the value list.
                parser.RegisterIgnoreCodeDelimiter('[', ']');
                parser.RegisterCommentDelimiter('{', '}');

                parser.SetExpression(Expression, null, null, null, null, null);
                parser.GetExpression(new GEPTransTokenProc(this), null);
            }
            finally
            {
                // Runs even when parsing throws; VarCodes then keeps whatever was collected before
                // the exception.
                GrandSysUtils.DisposeObject(parser, true);
            }
        }

        public static List<string> Execute(
            IGSPComponent sender, string expr, BRITETIXParseDSVarCodeEventHandler parseDSVarCodeProc)
        {

            BRITETIXDataSourceVarCodeBuilder builder = new BRITETIXDataSourceVarCodeBuilder(sender, expr, parseDSVarCodeProc);
            builder.Parse();
           
            return builder.VarCodes;
        }
    }

    /// <summary>
    /// Rebuilds a filter by substituting values for its variables, consuming varValues front to
    /// back in the order the builder lists the codes. If the list holds fewer entries than the
    /// builder finds, the list indexer throws.
    /// </summary>
    public class BRITETIXDataSourceVarCodeTransfer
    {

        /// <summary>
        /// Rewrites AToken in place; _transfer._index tracks the next unused value across the whole
        /// walk.
        /// </summary>
        private class GEPTransTokenProc : IGEPTransTokenEvent
        {
            private BRITETIXDataSourceVarCodeTransfer _transfer;
            public GEPTransTokenProc(BRITETIXDataSourceVarCodeTransfer transfer)
            {
                _transfer = transfer;
            }

            /// <summary>
            /// Same extraction as the builder's: text from the first '[' after position 0 to the
            /// last ']', trimmed. ACondition is left unchanged on false.
            /// </summary>
            private bool ExtractMacroCondition(string AMacroCode, ref string ACondition)
            {
                bool result = false;

                int index = AMacroCode.IndexOf('[');
                if(index <= 0)
                    return result;

                int lastIdx = AMacroCode.LastIndexOf(']');
                if(lastIdx < index)
                    return result;

                ACondition = AMacroCode.Substring(index + 1, lastIdx - index - 1).Trim();

                result = true;

                return result;
            }

            /// <summary>
            /// Returns the token with its trimmed bracket text replaced by the new condition; the
            /// brackets and surrounding spaces stay. It is only called after ExtractMacroCondition
            /// succeeded, so the empty-string returns are not reached from OnTransToken.
            /// </summary>
            private string ReplaceMacroCondition(string AMacroCode, string ANewCondition)
            {
                int index = AMacroCode.IndexOf('[');
                if(index < 0)
                    return "";

                int lastIdx = AMacroCode.LastIndexOf(']');
                if(lastIdx < index)
                    return "";

                string condition = AMacroCode.Substring(index + 1, lastIdx - index - 1).Trim();

                // string.Replace swaps every occurrence of the condition text in the token, not
                // only the bracketed one.
                return AMacroCode.Replace(condition, ANewCondition);
            }

            public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
            {
                string condition = "";
                if(AToken.StartsWith("@"))
                {
                    // Takes the next value in order; the value text replaces the variable token in
                    // the output.
                    AToken = _transfer._varValues[_transfer._index];
                    _transfer._index++;
                    return;
                }

                // For token "X[@A.F > @B.G]" with _index at 3, the builder finds two codes. Values
                // 3 and 4 go to a nested transfer of "@A.F > @B.G", its output replaces that text,
                // and _index moves to 5.
                if(ExtractMacroCondition(AToken, ref condition))
                {
                    var codes = BRITETIXDataSourceVarCodeBuilder.Execute(
                        _transfer._sender, condition, _transfer.OnParseDSVarCode);
                    // A condition with no variables is left as written and consumes no values.
                    if (codes == null || codes.Count == 0)
                        return;

                    // Copies the slice of values the nested condition will consume, starting at
                    // the current position.
                    List<string> values = new List<string>();
                    int idx = _transfer._index;
                    for (int index = 0; index < codes.Count; index ++)
                    {
                        values.Add(_transfer._varValues[idx]);
                        idx ++;
                    }

                    AToken = ReplaceMacroCondition(
                        AToken,BRITETIXDataSourceVarCodeTransfer.Execute(
                             _transfer._sender, condition, values, _transfer.OnParseDSVarCode));
                    // Advanced here because the nested transfer counts with its own index,
                    // starting at zero.
                    _transfer._index += codes.Count;
                }
            }
        }

        /// <summary>
        /// Position of the next unused entry in _varValues. It is set only by the constructor, so a
        /// second Execute on the same instance continues where the first stopped.
        /// </summary>
        int _index = 0;
        List<string> _varValues;
        IGSPComponent _sender;
        BRITETIXParseDSVarCodeEventHandler OnParseDSVarCode;
        string _filter;

        /// <summary>
        /// One callback instance per transfer, shared by every token of the walk.
        /// </summary>
        GEPTransTokenProc _GEPTransTokenProc;

        public BRITETIXDataSourceVarCodeTransfer(IGSPComponent sender,
            string filter, List<string> varValues, BRITETIXParseDSVarCodeEventHandler parseDSVarCodeProc = null)
        {
            _sender = sender;
            _varValues = varValues;
            OnParseDSVarCode = parseDSVarCodeProc;
            _index = 0;
            _filter = filter;

            _GEPTransTokenProc = new GEPTransTokenProc(this);
        }

        /// <summary>
        /// Returns the filter text as rebuilt by the parser from the callback's rewritten tokens.
        /// </summary>
        public string Execute()
        {
            IGEPParser parser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            parser.RegisterIgnoreCodeDelimiter('[', ']');
            parser.RegisterCommentDelimiter('{', '}');

            parser.SetExpression(_filter, null, null, null, null, null);
            return parser.GetExpression(_GEPTransTokenProc, null);
        }

        public static string Execute(IGSPComponent sender,string filter, List<string> varValues, 
            BRITETIXParseDSVarCodeEventHandler parseDSVarCodeProc = null)
        {
            return new BRITETIXDataSourceVarCodeTransfer(sender, filter, varValues, parseDSVarCodeProc).Execute();
        }
    }

    /// <summary>
    /// Resolves the data-source variables of an expression ("@DataSource.Field", or
    /// "@DataSource.ViewProvider.Field") to the current record of the named GSPDBDataSource, and
    /// writes their values into TransExpr. It watches the data sources and raises the refresh
    /// handler when their current record changes.
    /// </summary>
    public class BRITETIXDataSourceVarHandler : IGSPDataSourceObserver, IDisposable
    {
        private IGSPComponent _sender;
        private string _expr;
        private GSPDSVRefreshValueEventHandler _refreshValue;
        private GSPDSVQueryVarValueEventHandler _queryVarValue;
        private BRITETIXParseDSVarCodeEventHandler _parseDSVarCode;
        private List<GSPDBDataSource> _dataSources = new List<GSPDBDataSource>();

        /// <summary>
        /// Codes are collected once, here; TransExpr relies on VarInfos keeping this order.
        /// </summary>
        public BRITETIXDataSourceVarHandler(IGSPComponent sender, string expr,
            GSPDSVRefreshValueEventHandler refreshValue, GSPDSVQueryVarValueEventHandler queryVarValue,
            BRITETIXParseDSVarCodeEventHandler parseDSVarCode)
        {
            _sender = sender;
            // A null expression is treated as empty. It yields no variables, so TransExpr returns
            // the empty string.
            _expr = expr ?? string.Empty;
            _refreshValue = refreshValue;
            _queryVarValue = queryVarValue;
            _parseDSVarCode = parseDSVarCode;
            VarInfos = new List<GSPDBVarCodeInfo>();
            foreach (string varCode in BRITETIXDataSourceVarCodeBuilder.Execute(sender, _expr, parseDSVarCode))
            {
                GSPDBVarCodeInfo info;
                // A code that cannot be resolved is still kept, with no data source, so positions
                // in VarInfos keep matching the builder's list. Its value can then come only from
                // the query handler.
                if (!ParserDataSourceVarCode(varCode, out info))
                    info = new GSPDBVarCodeInfo() { VarCode = varCode };
                VarInfos.Add(info);
                // Each distinct data source is observed once, even when several variables read it;
                // Dispose detaches this same list.
                if (info.DataSource != null && !_dataSources.Contains(info.DataSource))
                {
                    _dataSources.Add(info.DataSource);
                    info.DataSource.AttachObserver(this);
                }
            }
        }

        /// <summary>
        /// One entry per variable of the expression, in order; DataSource is null for a variable
        /// that names no data source.
        /// </summary>
        public List<GSPDBVarCodeInfo> VarInfos { get; private set; }

        public int VarCount
        {
            get { return VarInfos.Count; }
        }

        /// <summary>
        /// Computes the full translation, reading every variable, to answer.
        /// </summary>
        public bool CanTransExpr
        {
            get { return TransExpr != null; }
        }

        /// <summary>
        /// The expression with every variable replaced by its value; null when a variable has no
        /// value (no current record and no handler that supplies one).
        /// </summary>
        public string TransExpr
        {
            get
            {
                // With no variables the expression is returned untranslated and the transfer is
                // skipped.
                if (VarInfos.Count == 0)
                    return _expr;
                List<string> values = new List<string>();
                foreach (GSPDBVarCodeInfo info in VarInfos)
                {
                    string value = GetVarValue(info);
                    // One missing value makes the whole translation null, rather than leaving a
                    // variable in place.
                    if (value == null)
                        return null;
                    values.Add(value);
                }
                return BRITETIXDataSourceVarCodeTransfer.Execute(_sender, _expr, values, _parseDSVarCode);
            }
        }

        /// <summary>
        /// Evaluates TransExpr; null when it cannot be translated.
        /// </summary>
        public IGEPData Evaluate()
        {
            // Each call reads the current records anew; nothing is cached.
            string expr = TransExpr;
            if (string.IsNullOrEmpty(expr))
                return null;
            IGEPParser parser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            try
            {
                parser.SetExpression(expr);
                parser.Evaluate();
                return parser.Result;
            }
            finally
            {
                GrandSysUtils.DisposeObject(parser, true);
            }
        }

        /// <summary>
        /// Splits "@DataSource[.ViewProvider].VarCode"; the data source is looked up by name from
        /// the sender through BRITETIXComponentManager. A parse handler may answer first.
        /// </summary>
        public bool ParserDataSourceVarCode(string varCode, out GSPDBVarCodeInfo info)
        {
            info = null;
            if (_parseDSVarCode != null)
            {
                BRITETIXParseDSVarCodeEventArgs e = new BRITETIXParseDSVarCodeEventArgs(varCode);
                _parseDSVarCode(this, e);
                // Info left null by the handler falls through to GSPDBUtils.
                if (e.Info != null)
                {
                    info = e.Info;
                    return true;
                }
            }
            GSPDBVarCodeInfo result = new GSPDBVarCodeInfo();
            if (!GSPDBUtils.ParserDataSourceVarCode(_sender, varCode, ref result))
                return false;
            info = result;
            return true;
        }

        /// <summary>
        /// Reads the variable from the data source's current record, or, if there is none, from the
        /// view's table; an invalid result counts as no value. The query handler then sees that
        /// value and may replace it.
        /// </summary>
        private string GetVarValue(GSPDBVarCodeInfo info)
        {
            string value = null;
            IGEPData data = null;
            if (info.DataSource != null && info.DataSource.CurrentRecord != null)
                data = info.DataSource.CurrentRecord.EvalExpr(info.VarCode);
            else if (info.View != null && info.View.TableIntf != null)
                data = info.View.TableIntf.EvalExpr(info.VarCode);
            if (data != null && !data.IsInvalid)
                value = ToLiteral(data);
            if (_queryVarValue != null)
            {
                GSPDSVQueryVarValueEventArgs e = new GSPDSVQueryVarValueEventArgs(info.VarCode, value);
                _queryVarValue(this, e);
                if (e.Handled)
                    value = e.Value;
            }
            return value;
        }

        /// <summary>
        /// The value as expression text: strings quoted, booleans as a comparison, dates as their
        /// day number. A field value comes as provider data and is read by its base type.
        /// </summary>
        private static string ToLiteral(IGEPData data)
        {
            // A null field becomes an empty quoted string, whatever its type.
            if (data.IsNull)
                return GrandStrUtils.QuotedStr(string.Empty, '\'');
            switch (BRITETIXHelper.TransProviderDataType(data.DataType))
            {
                case TGEPDataType.dtString:
                    return GrandStrUtils.QuotedStr(data.AsString, '\'');
                case TGEPDataType.dtBoolean:
                    // A boolean is written as a comparison, so it can stand wherever a condition
                    // is expected.
                    return data.AsBoolean ? "(1=1)" : "(1=0)";
                case TGEPDataType.dtDateTime:
                case TGEPDataType.dtFloat:
                    // Invariant culture keeps '.' as the decimal separator, so 2.5 is written
                    // "2.5" under any locale.
                    return data.AsFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    // Other types use the data's own string form, unquoted.
                    return data.AsString;
            }
        }

        /// <summary>
        /// Raised only from OnAfterRecordChange; the before-change and cursor-change notifications
        /// do nothing.
        /// </summary>
        private void DoRefreshValue()
        {
            if (_refreshValue != null)
                _refreshValue(this, new GSPDSVRefreshValueEventArgs(this));
        }

        #region IGSPDataSourceObserver
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        public void OnAfterRecordChange(IGSPRecord record)
        {
            DoRefreshValue();
        }

        public void OnAfterCursorChange(int cursor)
        {
        }
        #endregion

        /// <summary>
        /// Detaches from every observed data source and drops the refresh handler. The query and
        /// parse handlers stay set, so TransExpr can still be read.
        /// </summary>
        public void Dispose()
        {
            foreach (GSPDBDataSource dataSource in _dataSources)
                dataSource.DetachObserver(this);
            _dataSources.Clear();
            _refreshValue = null;
        }
    }
}
