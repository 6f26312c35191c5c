/*
 * Keeps one boolean property of a component in step with a condition evaluated over a data source.
 * Initialize looks the property up by reflection, registers as an observer of the data source and
 * builds a BRITETIXDataSourceVarHandler that translates the condition. Refresh then uses the
 * default state, an evaluator registered on the current record, or a direct evaluation by the var
 * handler. Record changes, evaluator refreshes and var handler change callbacks all end in a State
 * write. Rebuild and Dispose detach everything through CleanUp.
 */
using System;
using System.Reflection;

using Braletor.BRITETIX.Core ;

namespace Braletor.BRITETIX.WinForm
{
    public class BRITETIXComponentStateHandler: IGSPDataSourceObserver, IGSPEvaluatorRefreshValueEvent ,IDisposable
    {
        #region Private field
        private IGSPComponent _owner = null;
        private string _propName = null;
        private GSPDBDataSource _dataSource = null;
        private string _condition = null;
        private IGSPComponentStateSetter _stateSetter = null;
        private bool _defaultState = false;
        /// <summary>
        /// Passed on, combined with OnQueryVarValue, to each var handler that Initialize builds.
        /// </summary>
        private GSPDSVQueryVarValueEventHandler _queryVarValueCallBack = null;
        /// <summary>
        /// The condition as translated by the var handler; null or empty makes Refresh use the
        /// default state.
        /// </summary>
        private string _transCondition = null;
        private IGSPExprEvaluator _evaluator = null;
        /// <summary>
        /// The record the current evaluator was registered on, or null when no evaluator is live.
        /// </summary>
        private IGSPRecord _refRecord = null;
        private BRITETIXDataSourceVarHandler _dataSourceVarHandler = null;
        /// <summary>
        /// Owner property named by _propName; when found, State writes through it and any state
        /// setter is skipped.
        /// </summary>
        private PropertyInfo _propInfo = null;
        #endregion

        #region 事件
        public event GSPDSVQueryVarValueEventHandler OnQueryVarValue;
        #endregion

        private bool _state = false;
        public bool State
        {
            get { return _state; }
            set
            {
                // Write target priority: the reflected property, else the explicit state setter,
                // else the owner when it implements IGSPComponentStateSetter; with none of these
                // only _state changes. Example: an owner with a matching public property and a
                // given stateSetter gets only the property written.
                if (!(_propInfo == null))
                {
                    _propInfo.SetValue(_owner, value, null);
                }
                else
                {
                    if (!(_stateSetter == null))
                        _stateSetter.SetState(_propName, value);
                    else
                        if (_owner is IGSPComponentStateSetter)
                            ((IGSPComponentStateSetter)_owner).SetState(_propName, value) ;
                }
                // Set after the write, so if the write throws, State still returns the old value.
                _state = value;
            }
        }

        public BRITETIXComponentStateHandler(IGSPComponent owner, string propName, string condition, GSPDBDataSource dataSource, GSPDSVQueryVarValueEventHandler queryVarValueCallBack, bool defaultState, IGSPComponentStateSetter stateSetter)
        {
            _owner = owner ;
            _propName = (propName == null) ? null : propName.Trim();
            _dataSource = dataSource;
            _condition = (condition == null) ? null : condition.Trim();
            _stateSetter = stateSetter ;
            _defaultState = defaultState;
            _queryVarValueCallBack = queryVarValueCallBack;
            // At construction OnQueryVarValue can have no handlers yet, so the var handler gets
            // only queryVarValueCallBack.
            this.Initialize() ;
        }
        private void Refresh(UpdateReason reason)
        {
            // Only a variable change re-reads the translation; a record change reuses the last
            // _transCondition.
            if (UpdateReason.DataSoruceChanged == reason)
            {
                if (_dataSourceVarHandler.CanTransExpr)
                    _transCondition = _dataSourceVarHandler.TransExpr;
                else
                    _transCondition = string.Empty;
            }
            // The previous evaluator is unsubscribed and disposed first, so at most one evaluator
            // calls back into this handler.
            this.CleanUpEvaluator();
            if (string.IsNullOrEmpty(_transCondition))
            {
                _refRecord = null;
                this.State = _defaultState;
            }
            else if (!(_dataSource == null) && !(_dataSource.CurrentRecord == null))
            {
                // Registering on the current record and attaching this object makes
                // OnEvaluatorRefreshValue rerun whenever the expression's value changes.
                _evaluator = _dataSource.CurrentRecord.RegisterExpr(_transCondition);
                _evaluator.AttathRefreshValueEvent(this, false);
                _refRecord = _dataSource.CurrentRecord;
                this.State = _evaluator.Result.AsBoolean;
            }
            else {
                // With no data source or no current record, the var handler evaluates the
                // condition by itself; a null result or any exception falls back to the default
                // state.
                try{
                    Braletor.GEP.Core.IGEPData keyValue = _dataSourceVarHandler.Evaluate();
                    if (keyValue != null)
                        this.State = keyValue.AsBoolean;
                    else
                        this.State = _defaultState;
                }
                catch{
                    this.State = _defaultState;
                }
            }
        }
        /// <summary>
        /// Given to the var handler as its change callback, so a changed variable value
        /// re-translates the condition.
        /// </summary>
        private void DoDataSourceVarChanged(object sender, GSPDSVRefreshValueEventArgs e)
        {
            this.Refresh(UpdateReason.DataSoruceChanged);
        }

        private void Initialize()
        {
            _state = _defaultState ;
            // Type.GetProperty throws on a null name, so propName must be set; a name with no
            // matching public property leaves _propInfo null.
            _propInfo = _owner.GetType().GetProperty(_propName);
            if (!(_dataSource == null))
            {
                // Watching BeforeDispose lets the handler detach itself before the data source
                // goes away.
                _dataSource.BeforeDispose += this.OnDataSourceBeforeDispose;
                _dataSource.AttachObserver(this);
            }
            // The stored callback is combined with the event field's current value, so handlers added
            // to OnQueryVarValue later are not seen until the next Initialize.
            _dataSourceVarHandler = new BRITETIXDataSourceVarHandler(_owner, _condition, this.DoDataSourceVarChanged, (GSPDSVQueryVarValueEventHandler)Delegate.Combine(_queryVarValueCallBack, OnQueryVarValue), null);

            // When the condition cannot be translated, _transCondition keeps its value (null after
            // construction, empty after Rebuild), so Refresh yields the default state.
            if (_dataSourceVarHandler.CanTransExpr)
            {
                _transCondition = _dataSourceVarHandler.TransExpr;
            }
            // Passing RecordChanged keeps the translation just read instead of reading it again.
            this.Refresh(UpdateReason.RecordChanged);
        }

        private void OnDataSourceBeforeDispose(object sender, EventArgs e)
        {
            _dataSource.BeforeDispose -= this.OnDataSourceBeforeDispose;
            _dataSource.DetachObserver(this);
        }
        public static BRITETIXComponentStateHandler CreateHandler(IGSPComponent owner, string propName, string condition, GSPDBDataSource dataSource, GSPDSVQueryVarValueEventHandler queryVarValueCallBack, bool defaultState, IGSPComponentStateSetter stateSetter)
        {
            return new BRITETIXComponentStateHandler(owner, propName, condition, dataSource, queryVarValueCallBack, defaultState, stateSetter) ;
        }
        /// <summary>
        /// Same as the overload above without a state setter, so writes go to the property or to
        /// the owner.
        /// </summary>
        public static BRITETIXComponentStateHandler CreateHandler(IGSPComponent owner, string propName, string condition, GSPDBDataSource dataSource, GSPDSVQueryVarValueEventHandler queryVarValueCallBack, bool defaultState)
        {
            return CreateHandler(owner, propName, condition, dataSource, queryVarValueCallBack, defaultState, null);
        }
        /// <summary>
        /// Accepts null, so callers can free a handler that was never created.
        /// </summary>
        public static void FreeHandler(BRITETIXComponentStateHandler handler)
        {
            if (!(handler == null))
                handler.Dispose() ;
        }
        /// <summary>
        /// Detaches from the old data source, then initializes against the new one; State is reset
        /// to the default and the property is looked up again. A null condition becomes empty here,
        /// while the constructor keeps it null.
        /// </summary>
        public void Rebuild(GSPDBDataSource dataSource, string condition)
        {
            this.CleanUp();
            _condition = string.Empty;
            _transCondition = string.Empty;
            _dataSource = dataSource;
            _condition = (condition == null) ? string.Empty : condition.Trim();
            this.Initialize();
        }
        #region IGSPDataSourceObserver 成员
        /// <summary>
        /// Left empty, so this handler never vetoes a record change.
        /// </summary>
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        /// <summary>
        /// A new current record needs the condition registered and evaluated on it.
        /// </summary>
        public void OnAfterRecordChange(IGSPRecord record)
        {
            this.Refresh(UpdateReason.RecordChanged);
        }

        public void OnAfterCursorChange(int cursor)
        {
        }

        #endregion
        #region IGSPEvaluatorRefreshValueEvent 成员
        /// <summary>
        /// Reads the result from _evaluator, the one registered in Refresh, rather than from the
        /// argument.
        /// </summary>
        public void OnEvaluatorRefreshValue(IGSPExprEvaluator AEvaluator)
        {
            this.State = _evaluator.Result.AsBoolean ;
        }

        #endregion

        private void CleanUpEvaluator()
        {
            if (!(_evaluator == null))
            {
                _evaluator.DetathRefreshValueEvent(this);
                Braletor.Common.GrandSysUtils.DisposeObject(_evaluator, true);
                _evaluator = null;
            } 
        }
        /// <summary>
        /// Order: the var handler is disposed, the data source unhooked, then the evaluator
        /// released; _dataSource itself stays set until Rebuild replaces it.
        /// </summary>
        private void CleanUp()
        {
            if (_dataSourceVarHandler != null)
            {
                _dataSourceVarHandler.Dispose();
                _dataSourceVarHandler = null;
            }
            if (!(_dataSource == null))
            {
                _dataSource.BeforeDispose -= this.OnDataSourceBeforeDispose;
                _dataSource.DetachObserver(this);
            }
            this.CleanUpEvaluator();
            _refRecord = null;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            this.CleanUp();
            // Dropping outside subscribers keeps them from being combined into a var handler
            // again.
            OnQueryVarValue = null;
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
