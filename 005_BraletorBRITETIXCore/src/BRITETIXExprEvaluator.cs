/*
 * Wraps one expression string in an evaluator tied to a model and exposes its computed value
 * through a TGSPExprProvider. The abstract evaluator owns the provider. The provider hands parser
 * creation, variable lookup and association setup back to the evaluator, and the record and table
 * subclasses supply the table, parser and lookup for their scope. Construction runs PreInit first
 * so a subclass can check and store its owner. It then creates the provider and builds the parser
 * inside a context update batch. RefreshValue stores the parser's result for the As* getters to
 * read, and Dispose or the finalizer removes the provider from the provider center and clears its
 * association state.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
using System;


namespace Braletor.BRITETIX.Core
{
    public abstract class TGSPExprEvaluator : IGSPExprEvaluator, IDisposable
    {
        /// <summary>
        /// Context is read through this model, so it must stay set until CleanUp has finished using
        /// Context. The subclasses' CleanUp treats null here as "already cleaned up".
        /// </summary>
        internal TGSPModel FModel;
        internal TGSPExprProvider FProvider;
        /// <summary>
        /// Taken from the provider's vertex once the parser is built; stays null when the provider
        /// center has no vertex for the provider.
        /// </summary>
        private TGSPVerticeList FRefVerticeList = null;

        internal abstract TGSPTable GetTableObj();
        internal abstract TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo);
        internal abstract void DoSetAssocInfos();
        internal abstract void DoClearAssocInfos();
        internal abstract TGSPParser DoCreateParser(string AExpr);
        /// <summary>
        /// Called from the base constructor before the subclass constructor body runs. A subclass
        /// must store its owner here, because BuildParser reaches DoCreateParser during base
        /// construction and that needs the owner already set.
        /// </summary>
        protected abstract void PreInit(string AExpr, object AModelOwner);

        public TGSPExprProvider Provider
        {
            get { return FProvider; }
        }

        public TGSPContext Context
        {
            get
            {
                // Null once CleanUp has cleared FModel, so callers after disposal get null instead
                // of an exception here.
                if (FModel == null)
                    return null;

                return FModel.Context;
            }
        }

        public TGSPDataType DataType
        {
            get { return FProvider.DataType; }
        }

        public IGEPData Result
        {
            get
            {
                // Null until the provider has received a parser result or run RefreshValue.
                IGEPData _result = FProvider.ResultData;

                return _result;
            }
        }

        /// <summary>
        /// The order matters. The provider is removed through Context while FModel is still set.
        /// Association infos are cleared while the provider can still reach this evaluator. Only
        /// then is Owner cut, which makes the provider's Context and Table unreachable, and FModel
        /// cleared last.
        /// </summary>
        protected virtual void CleanUp()
        {
            if (FProvider != null)
            {
                Context.ProviderCenter.SafeDeleteProvider(FProvider);
                FProvider.ClearAssocInfos();
                if (FProvider != null)
                    FProvider.Owner = null;
                FProvider = null;
            }
            FModel = null;
        }

        public TGSPExprEvaluator(string AExpr, TGSPModel AModel, object AModelOwner)
        {
            // Runs before FModel is assigned. Record and table subclasses throw here for a missing
            // owner or a table not in runtime mode.
            PreInit(AExpr, AModelOwner);
            BRITETIXDebug.Assert(AModel != null);

            FModel = AModel;
            // The provider constructor rejects a null, empty or whitespace-only expression before
            // any update batch starts.
            FProvider = new TGSPExprProvider(this, AExpr);

            // The parser is built inside a BeginUpdate/EndUpdate pair. A failure in either cancels
            // the batch and rethrows.
            Context.BeginUpdate();
            try
            {
                FProvider.BuildParser();
                Context.EndUpdate();
            }
            catch
            {
                Context.CancelUpdate();
                throw;
            }

            // Read after EndUpdate, so the vertex reflects the parser just built.
            TGSPCustomVertice _vertice = Context.ProviderCenter.FindVertice(FProvider);
            if (_vertice == null)
                FRefVerticeList = null;
            else
                FRefVerticeList = _vertice.RefVertices;
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose for evaluators that were never disposed.
        /// </summary>
        ~TGSPExprEvaluator()
        {
            OnDispose();
        }

        public void AttathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AEvent, bool AIgnoreInUndoRedo)
        {
            FProvider.AttathRefreshValueEvent(AEvent, AIgnoreInUndoRedo);
        }

        public void DetathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AEvent)
        {
            FProvider.DetathRefreshValueEvent(AEvent);
        }

        public void AttathRefreshValueEvent(IGSPEvaluatorRefreshValueEvent AEvent, bool AIgnoreInUndoRedo)
        {
            // Adapts the interface callback by wrapping its OnEvaluatorRefreshValue method in a
            // new delegate.
            AttathRefreshValueEvent(new BRITETIXEvaluatorRefreshValueEvent(AEvent.OnEvaluatorRefreshValue), AIgnoreInUndoRedo);
        }

        public void DetathRefreshValueEvent(IGSPEvaluatorRefreshValueEvent AEvent)
        {
            // A fresh delegate is built here. .NET delegates over the same target and method
            // compare equal, so this one equals the delegate the attach overload created.
            DetathRefreshValueEvent(new BRITETIXEvaluatorRefreshValueEvent(AEvent.OnEvaluatorRefreshValue));
        }

        protected virtual void OnDispose()
        {
            CleanUp();
        }

        public void Dispose()
        {
            OnDispose();
            // Suppressing finalization stops the finalizer from running OnDispose a second time
            // after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Provider side of an evaluator. It keeps the expression text, a lazily created parser, the
    /// last result and the refresh callbacks, and forwards every scope-specific step to its owner
    /// evaluator.
    /// </summary>
    public class TGSPExprProvider : TGSPProvider
    {
        private TGSPExprEvaluator FOwner;
        private TGSPDelegateEventList<BRITETIXEvaluatorRefreshValueEvent> FEventList = new TGSPDelegateEventList<BRITETIXEvaluatorRefreshValueEvent>();
        private TGSPParser FParser;
        private string FExpr = string.Empty;
        private IGEPData FResultData;
        /// <summary>
        /// Pairs RefVar with UnRefVar so that the base UnRefVar runs only after a RefVar.
        /// </summary>
        private bool FVarHasRef;
        /// <summary>
        /// Makes ClearAssocInfos do nothing unless DoSetAssocInfos has run. DoSetAssocInfos asserts
        /// it is not already set.
        /// </summary>
        private bool FAssocInfoAttached;

        public TGSPExprEvaluator Owner
        {
            get { return FOwner; }
            set { FOwner = value; }
        }

        public override TGSPContext Context
        {
            get
            {
                // Owner is set to null by the evaluator's CleanUp, after which the provider has no
                // context.
                if (Owner == null)
                    return null;
                return Owner.Context;
            }
        }

        public override TGSPDatabase Database
        {
            get { return Table.Database; }
        }

        public override TGSPTable Table
        {
            get { return FOwner.GetTableObj(); }
        }

        public override string Identity
        {
            // For a table whose FullName is "Orders", the identity is "*Orders.Evaluator".
            get { return string.Format("*{0}.Evaluator", Table.FullName); }
        }

        public override TGSPDataType DataType
        {
            get
            {
                BRITETIXDebug.Assert(Parser != null);

                // Reading this creates the parser through the Parser getter if it does not exist
                // yet, and converts the parser's result type code.
                return BRITETIXHelper.TransDataType(Parser.ResultDataType);
            }
        }

        public override string AsString
        {
            get { return FResultData.AsString; }
        }

        public IGEPData ResultData
        {
            get { return FResultData; }
        }

        public override double AsFloat
        {
            get
            {
                // Throws an error that includes the expression text when no result has been stored
                // yet.
                CheckResultData();
                return FResultData.AsFloat;
            }
        }

        public override int AsInteger
        {
            get
            {
                CheckResultData();
                return FResultData.AsInteger;
            }
        }

        public override bool AsBoolean
        {
            get
            {
                CheckResultData();
                return FResultData.AsBoolean;
            }
        }

        public override object Value
        {
            get
            {
                CheckResultData();
                return FResultData.AsVariant;
            }
        }

        public override string Expression
        {
            get
            {
                BRITETIXDebug.Assert(Parser != null);

                return Parser.Expression;
            }
        }

        public override bool IsNull
        {
            get
            {
                CheckResultData();
                return FResultData.IsNull;
            }
        }

        public override bool IsInvalid
        {
            get
            {
                CheckResultData();
                return FResultData.IsInvalid;
            }
        }

        public TGSPExprProvider(TGSPExprEvaluator AOwner, string AExpr)
        {
            // A whitespace-only input such as "   " trims to "" and raises the same error, code
            // 65, as null or empty.
            if (string.IsNullOrEmpty(AExpr) || AExpr.Trim() == "")
                BRITETIXException.BRITETIXError("表达式不能为空", 65);

            ProviderType = TGSPProviderType.ptExprEvaluator;

            FOwner = AOwner;
            FExpr = AExpr;
        }

        ~TGSPExprProvider()
        {
            CleanUp();
        }

        public void AttathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AEvent, bool AIgnoreInUndoRedo)
        {
            // Attached with an empty key; the flag is passed through to the event list.
            FEventList.Attach(AEvent, "", AIgnoreInUndoRedo);
        }

        private void CheckResultData()
        {
            if (FResultData == null)
                BRITETIXException.BRITETIXErrorFmt(string.Format("非法表达式[{0}]", Expression), 76);
        }

        protected void CleanUp()
        {
            // Dropping the event list makes NotifyRefreshValue do nothing. A later
            // DetathRefreshValueEvent then raises error 36.
            UnRefVar();
            FParser = null;

            if (FEventList != null)
                FEventList = null;
        }

        public override void ClearAssocInfos()
        {
            // Returns early so that repeated calls, as from CleanUp paths, are no-ops.
            if (!FAssocInfoAttached)
                return;

            if (FOwner != null)
                FOwner.DoClearAssocInfos();
            FAssocInfoAttached = false;
        }

        internal void DetathRefreshValueEvent(BRITETIXEvaluatorRefreshValueEvent AEvent)
        {
            if (FEventList == null)
                BRITETIXException.BRITETIXError("事件不存在", 36);

            FEventList.Detach(AEvent);
        }

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            // Variable lookup is resolved by the owner, which knows whether the scope is a record
            // or a table.
            TGSPProvider _result = FOwner.DoRefVarByVarInfo(AVarInfo);

            return _result;
        }

        protected override void DoSetAssocInfos()
        {
            BRITETIXDebug.Assert(!FAssocInfoAttached);

            FOwner.DoSetAssocInfos();
            FAssocInfoAttached = true;
        }

        protected override void DoSetParserResultData(IGEPData AData)
        {
            // The parser pushes its result here; the As* getters and ResultData read this value.
            FResultData = AData;
        }

        public void NotifyRefreshValue()
        {
            // Each attached callback receives the owner evaluator. Nothing fires once the provider
            // is detached or cleaned up.
            if (FOwner != null && FEventList != null)
                for (int i = 0; i < FEventList.Count; i++)
                    FEventList[i](FOwner);
        }

        public override TGSPParser Parser
        {
            get
            {
                // Built once, from FExpr, on first access.
                if (FParser == null)
                    FParser = FOwner.DoCreateParser(FExpr);
                return FParser;
            }
        }

        public override void RefreshExpr()
        {
            // Translates the current text against the current reference vertices and rebuilds the
            // parser from the translated text. FExpr itself is not changed.
            string _newExpr = Parser.TransExpression(Context.ProviderCenter.GetRefVerticeList(this));
            FParser = null;
            FParser = FOwner.DoCreateParser(_newExpr);
        }

        public override void RefreshValue()
        {
            BRITETIXDebug.Assert(Parser != null);
            // A detached provider keeps its previous result.
            if (FOwner == null)
                return;

            // An evaluation failure is swallowed, and the stored result falls back to whatever the
            // parser holds as its result data.
            try
            {
                FResultData = Parser.Evaluate(Context.ProviderCenter.GetRefVerticeList(this));
            }
            catch
            {
                FResultData = Parser.ResultData;
            }
        }

        public override bool RefVar()
        {
            BRITETIXDebug.Assert(!FVarHasRef);

            bool _result = base.RefVar();
            FVarHasRef = true;
            return _result;
        }

        public override void UnRefVar()
        {
            if (FVarHasRef)
                base.UnRefVar();
            FVarHasRef = false;
        }
    }

    /// <summary>
    /// Evaluator scoped to one runtime record. It registers its provider with the record's table on
    /// construction and removes it in CleanUp.
    /// </summary>
    public class TGSPRecordExprEvaluator : TGSPExprEvaluator
    {
        internal TGSPRecord FRecord;

        protected override void CleanUp()
        {
            // FModel is null once base cleanup has run, so a second call does nothing.
            if (FModel == null)
                return;

            // Must come before base.CleanUp, which sets FProvider to null.
            if (FRecord.Table != null)
                FRecord.Table.RemoveEvaluator(FRecord, FProvider);
            base.CleanUp();
            FRecord = null;
        }

        /// <summary>
        /// The record supplies both the model, through its table, and the owner that PreInit
        /// checks.
        /// </summary>
        public TGSPRecordExprEvaluator(string AExpr, TGSPRecord ARecord)
            : base(AExpr, ARecord.Table.ContextModel, ARecord)
        {
            // FRecord was already set by PreInit during base construction.
            FRecord.Table.AddEvaluator(FRecord, FProvider);
        }

        protected override void PreInit(string AExpr, object AModelOwner)
        {
            TGSPRecord _record = AModelOwner as TGSPRecord;
            if (_record == null)
                BRITETIXException.BRITETIXError("记录接口不能为空", 66);
            if (_record.Table.Mode != TGSPMode.gmRuntime)
                BRITETIXException.BRITETIXError("当前操作只能在运行期执行", 46);

            FRecord = _record;
        }

        internal override void DoClearAssocInfos()
        {
            BRITETIXAssocInfoUtils.ClearAssocInfos(FProvider.Parser, FRecord, FProvider);
        }

        internal override TGSPParser DoCreateParser(string AExpr)
        {
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(AExpr));
            BRITETIXDebug.Assert(FRecord != null);

            TGSPParser _parser = BRITETIXModelUtils.CreateParser(FRecord, AExpr, false, false);

            return _parser;
        }

        internal override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            BRITETIXDebug.Assert(FRecord != null);
            TGSPProvider _result = BRITETIXRefVarUtils.RefVarByVarInfo(FRecord, AVarInfo, FProvider, false);

            return _result;
        }

        internal override TGSPTable GetTableObj()
        {
            // Null after CleanUp, so Table lookups on the provider then yield null.
            if (FRecord == null)
                return null;
            return FRecord.Table;
        }

        internal override void DoSetAssocInfos()
        {
            BRITETIXAssocInfoUtils.SetAssocInfos(FProvider.Parser, FRecord, FProvider);
        }
    }

    /// <summary>
    /// Evaluator scoped to one runtime table, with the same registration and cleanup pattern as the
    /// record evaluator but with the table acting as its own key.
    /// </summary>
    public class TGSPTableExprEvaluator : TGSPExprEvaluator
    {
        private TGSPTable FTable;

        protected override void CleanUp()
        {
            if (FModel == null)
                return;

            // Removed before base.CleanUp sets FProvider to null.
            FTable.RemoveEvaluator(FTable, FProvider);
            base.CleanUp();
            FTable = null;
        }

        public TGSPTableExprEvaluator(string AExpr, TGSPTable ATable)
            : base(AExpr, ATable.ContextModel, ATable)
        {
            // FTable was set by PreInit during base construction.
            FTable.AddEvaluator(FTable, FProvider);
        }

        protected override void PreInit(string AExpr, object AModelOwner)
        {
            TGSPTable _tabel = AModelOwner as TGSPTable;
            if (_tabel == null)
                BRITETIXException.BRITETIXError("表接口不能为空", 67);
            if (_tabel.Mode != TGSPMode.gmRuntime)
                BRITETIXException.BRITETIXError("当前操作只能在运行期执行", 46);

            FTable = _tabel;
        }

        internal override void DoClearAssocInfos()
        {
            BRITETIXAssocInfoUtils.ClearAssocInfos(FProvider.Parser, FTable, FProvider);
        }

        internal override TGSPParser DoCreateParser(string AExpr)
        {
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(AExpr));
            BRITETIXDebug.Assert(FTable != null);

            TGSPParser _parser = BRITETIXModelUtils.CreateParser(FTable, AExpr, false, false, false);

            return _parser;
        }

        internal override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            TGSPProvider _result = BRITETIXRefVarUtils.RefVarByVarInfo(FTable, AVarInfo, FProvider, false);

            return _result;
        }

        internal override TGSPTable GetTableObj()
        {
            TGSPTable _table = FTable;
            return _table;
        }


        internal override void DoSetAssocInfos()
        {
            BRITETIXAssocInfoUtils.SetAssocInfos(FProvider.Parser, FTable, FProvider);
        }
    }
}
