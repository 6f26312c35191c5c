/*
 * Evaluates one expression text against a record, with GEP parser callbacks supplying variable
 * types, variable values and named constants. Tokens starting with "@" that GSPDBUtils can parse
 * are read from another data source's current record, or from its view's table when no record is
 * current. Every other token is read from the given record. Evaluation happens inside the
 * constructor, and Execute wraps construction, result and disposal in a single call.
 */
using System;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Serves as its own parser callback target, so the three query interfaces share _sender and
    /// _record.
    /// </summary>
    public class GSPDBEvaluator : IGEPQueryVarDataTypeEvent, IGEPQueryConstValueEvent, IGEPQueryVarValueEvent, IDisposable
    {
        private IGSPComponent _sender;
        private IGSPRecord _record;
        private IGEPParser _parser;

        public IGEPParser Parser
        {
            get { return _parser; }
        }

        /// <summary>
        /// Square brackets are registered as ignore-code delimiters and braces as comment
        /// delimiters. The var-value callback is assigned after SetExpression and before Evaluate.
        /// After construction the result is already in Parser.Result.
        /// </summary>
        public GSPDBEvaluator(IGSPComponent sender, string expr, IGSPRecord record)
        {
            _sender = sender;
            _record = record;

            this._parser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            this._parser.RegisterIgnoreCodeDelimiter('[', ']');
            this._parser.RegisterCommentDelimiter('{', '}');

            this._parser.SetExpression(expr, this, this);
            this._parser.OnQueryVarValue = this;

            this._parser.Evaluate(null);
        }

        /// <summary>
        /// The result is read inside the using block, before Dispose clears the parser.
        /// </summary>
        public static object Execute(IGSPComponent sender, string expr, IGSPRecord record)
        {
            using (GSPDBEvaluator evaluator = new GSPDBEvaluator(sender, expr, record))
            {
                return evaluator.Parser.Result.AsVariant;
            }
        }

        #region IGEPQueryVarDataTypeEvent 成员

        /// <summary>
        /// An "@" token that GSPDBUtils cannot parse falls through to the else branch and is looked
        /// up on _record with the "@" still in place. A parsed token reports bdtUnknown when
        /// neither a current record nor a view can analyze it.
        /// </summary>
        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo)
        {
            IGSPVarInfo varInfo = null;

            GSPDBVarCodeInfo varCodeInfo = new GSPDBVarCodeInfo();
            if (ANode.Token != null && ANode.Token.StartsWith("@") && GSPDBUtils.ParserDataSourceVarCode(this._sender, ANode.Token, ref varCodeInfo))
            {
                if (varCodeInfo.DataSource.CurrentRecord != null)
                    varInfo = varCodeInfo.DataSource.CurrentRecord.AnalyzeVarCode(varCodeInfo.VarCode);
                else if (varCodeInfo.View != null)
                    varInfo = varCodeInfo.View.ViewIntf.Table.AnalyzeVarCode(varCodeInfo.VarCode);

                if (varInfo != null)
                    ADataType = BRITETIXHelper.TransProviderDataType(varInfo.DataType);
                else
                    ADataType = (byte)TGEPBaseDataType.bdtUnknown;
            }
            else
            {
                varInfo = _record.AnalyzeVarCode(ANode.Token);
                ADataType = BRITETIXHelper.TransProviderDataType(varInfo.DataType);
            }
        }

        #endregion

        #region IGEPQueryConstValueEvent 成员

        /// <summary>
        /// With no record, AValue keeps its incoming value. A bare name is searched in the table
        /// schema, then the database, then the model. "A.B" reads constant B of model table A.
        /// Names with three or more dotted parts are not resolved.
        /// </summary>
        public void OnQueryConstValue(string AConstCode, ref string AValue, object AInfo)
        {
            if (this._record == null)
                return;

            string[] values = AConstCode.Split(new char[] { '.' });
            if (values.Length == 1)
            {
                IGSPConstDef constDef = this._record.Table.TableSchema.ConstDefs.Find(AConstCode);
                if (constDef == null)
                    constDef = this._record.Table.Database.ConstDefs.Find(AConstCode);
                if (constDef == null)
                    constDef = this._record.Table.Model.ConstDefs.Find(AConstCode);

                if (constDef != null)
                    AValue = constDef.Value;
            }
            else if (values.Length == 2)
            {
                IGSPTable table = this._record.Table.Model.FindTable(string.Empty, values[0]);
                if (table != null)
                {
                    IGSPConstDef constDef = table.TableSchema.ConstDefs.Find(values[1]);
                    if (constDef != null)
                        AValue = constDef.Value;
                }
            }
        }

        #endregion

        #region IGEPQueryVarValueEvent 成员

        /// <summary>
        /// A parsed "@" token with no current record and no view leaves the node without a value.
        /// </summary>
        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
        {
            GSPDBVarCodeInfo varCodeInfo = new GSPDBVarCodeInfo();
            if (ANode.Token != null && ANode.Token.StartsWith("@") && GSPDBUtils.ParserDataSourceVarCode(this._sender, ANode.Token, ref varCodeInfo))
            {
                if (varCodeInfo.DataSource.CurrentRecord != null)
                {
                    object varValue = varCodeInfo.DataSource.CurrentRecord.EvalExpr(varCodeInfo.VarCode).AsVariant;
                    ANode.AsVariant = varValue;
                    return;
                }
                else if (varCodeInfo.View != null)
                {
                    object varValue = varCodeInfo.View.ViewIntf.Table.EvalExpr(varCodeInfo.VarCode).AsVariant;
                    ANode.AsVariant = varValue;
                    return;
                }
            }
            else
            {
                object varValue = this._record.EvalExpr(ANode.Token).AsVariant;
                ANode.AsVariant = varValue;
            }
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// The callback is removed before the parser is disposed, and the references are cleared,
        /// so a second Dispose does nothing to the parser.
        /// </summary>
        public void Dispose()
        {
            if (this._parser != null)
            {
                this._parser.OnQueryVarValue = null;
                GrandSysUtils.DisposeObject(this._parser, true);
                this._parser = null;
            }

            this._sender = null;
            this._record = null;

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
