/*
 * Binds one control to a data source so that its display text and its Enabled, Visible and
 * Readonly states follow the current record. Setting DataSource subscribes to the source's
 * activate, rebuild and deactivate events and registers this object as an observer of the inner
 * source. Each of those paths ends in OnAfterRecordChange, which stores the record, pushes states,
 * re-registers the display expression and refreshes the text. The state handlers are rebuilt from
 * their expressions when the source becomes active. The display evaluator calls back into
 * RefreshDisplayText when its value changes, and disposing the control disposes this handler.
 */
using System;
using Braletor.BRITETIX.Core;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm
{
    public class BRITETIXControlHandler : IGSPDataSourceObserver, IGSPComponentStateSetter, IDisposable
    {
        #region private fields

        /// <summary>
        /// The bound control; the constructor casts it to Component and to Control, so it must be
        /// both.
        /// </summary>
        private IGSPControl _ctrl;
        /// <summary>
        /// Handlers that evaluate the Enabled, Visible and Readonly expressions against the data
        /// source and report results through SetState; created in the constructor and freed in
        /// Dispose.
        /// </summary>
        private BRITETIXComponentStateHandler _enableStateHandler;
        private BRITETIXComponentStateHandler _visibleStateHandler;
        /// <summary>
        /// Null when the control type exposes no Readonly property; every use checks for that.
        /// </summary>
        private BRITETIXComponentStateHandler _readonlyStateHandler;
        /// <summary>
        /// Evaluator registered on the current record for UsedDisplayExpr; it is replaced on every
        /// record change and is null when there is no record or no expression.
        /// </summary>
        private IGSPExprEvaluator _displayExprParser;
        private string _displayExpr;
        private string _readOnlyExpr;
        private string _visibleExpr;
        private string _enableExpr;
        private GSPDBDataSource _dataSource;
        /// <summary>
        /// True only while this object is registered as an observer of the inner source, so the
        /// setter detaches only what it attached.
        /// </summary>
        private bool _dataSourceAttached;
        #endregion

        #region private properties

        private BRITETIXComponentStateHandler EnableStateHandler
        {
            get { return _enableStateHandler; }
        }

        private BRITETIXComponentStateHandler VisibleStateHandler
        {
            get { return _visibleStateHandler; }
        }

        private BRITETIXComponentStateHandler ReadonlyStateHandler
        {
            get { return _readonlyStateHandler; }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Looked up by name on every read; null when there is no record or no field name.
        /// </summary>
        public IGSPField Field
        {
            get
            {
                if (Record == null || string.IsNullOrEmpty(FieldName)) { return null; }
                return Record.FindField(FieldName);
            }
        }

        /// <summary>
        /// Normally set by OnAfterRecordChange; assigning it directly skips the state and display
        /// updates.
        /// </summary>
        public IGSPRecord Record { get; set; }
        public string FieldName { get; set; }

        public GSPDBDataSource DataSource
        {
            get { return _dataSource; }

            set
            {
                // Assigning the same source is a no-op; otherwise the old source's events and
                // observer registration are removed before the new one is hooked up.
                if (this._dataSource == value) { return; }
                if (this._dataSource != null)
                {
                    this._dataSource.AfterActive -= OnDataSourceAfterActive;
                    this._dataSource.AfterRebuild -= OnDataSourceAfterBuild;
                    this._dataSource.BeforeDeactive -= OnDataSourceBeforeDeactive;
                }
                if (_dataSourceAttached)
                {
                    _dataSource.DataSource.DetachObserver(this);
                    _dataSourceAttached = false;
                }
                this._dataSource = value;
                if (this._dataSource != null)
                {
                    this._dataSource.DataSource.AttachObserver(this);
                    _dataSourceAttached = true;
                }
                // Clearing the record disables the control and makes it read-only, unless no
                // record was bound, in which case OnAfterRecordChange returns at once.
                if (this._dataSource == null)
                {
                    OnAfterRecordChange(null);
                    return;
                }
                this._dataSource.AfterActive += OnDataSourceAfterActive;
                this._dataSource.AfterRebuild += OnDataSourceAfterBuild;
                this._dataSource.BeforeDeactive += OnDataSourceBeforeDeactive;
                // A source that is already active is synced now, as if AfterActive had fired;
                // without this the control stays unbound until the next activation.
                if (this._dataSource.Actived)
                {
                    this.OnDataSourceAfterActive(this._dataSource, EventArgs.Empty);
                }
            }
        }

        public string EnableExpr
        {
            get { return _enableExpr; }
            set
            {
                // Values are trimmed and compared ignoring case, so changing "a > 1" to " A > 1 "
                // is ignored; a real change takes effect at once only while the source is active,
                // otherwise it waits for OnDataSourceAfterActive. The same holds for VisibleExpr
                // and ReadOnlyExpr.
                if (value != null) { value = value.Trim(); }
                if (string.Compare(_enableExpr, value, true) == 0) { return; }
                _enableExpr = value;
                if (_enableStateHandler != null && _dataSource != null && _dataSource.Actived)
                {
                    _enableStateHandler.Rebuild(_dataSource, _enableExpr);
                }
            }
        }

        public string VisibleExpr
        {
            get { return _visibleExpr; }
            set
            {
                if (value != null) { value = value.Trim(); }
                if (string.Compare(_visibleExpr, value, true) == 0) { return; }
                _visibleExpr = value;
                if (_visibleStateHandler != null && _dataSource != null && _dataSource.Actived)
                {
                    _visibleStateHandler.Rebuild(_dataSource, _visibleExpr);
                }
            }
        }

        public string ReadOnlyExpr
        {
            get { return _readOnlyExpr; }
            set
            {
                if (value != null) { value = value.Trim(); }
                if (string.Compare(_readOnlyExpr, value, true) == 0) { return; }
                _readOnlyExpr = value;
                if (_readonlyStateHandler != null && _dataSource != null && _dataSource.Actived)
                {
                    _readonlyStateHandler.Rebuild(_dataSource, _readOnlyExpr);
                }
            }
        }

        public string DisplayExpr
        {
            get { return _displayExpr; }
            set
            {
                // Unlike the state expressions, a new display expression is registered and shown
                // at once, whether or not the source is active.
                if (value != null) { value = value.Trim(); }
                if (string.Compare(_displayExpr, value, true) == 0) { return; }
                _displayExpr = value;
                RegisterDisplayExpr();
                RefreshDisplayText();
            }
        }

        private string UsedDisplayExpr
        {
            get 
            {
                // Falls back to FieldName, so a control with only FieldName "Amount" set registers
                // "Amount" as its display expression.
                if (string.IsNullOrEmpty(_displayExpr))
                {
                    return FieldName;
                }
                return _displayExpr;
            }
        }
        #endregion

        #region constructor

        public BRITETIXControlHandler(IGSPControl ctrl)
        {
            if (ctrl == null) { throw new ArgumentNullException("ctrl"); }
            _ctrl = ctrl;
            ((Component)ctrl).Disposed += new EventHandler(BRITETIXControlHandler_Disposed);
            // The Readonly handler is made only if the control type has a public Readonly
            // property, whose value must be a bool for the cast below.
            PropertyInfo p = _ctrl.GetType().GetProperty("Readonly");
            if (p != null)
            {
                // Handlers start with the expressions and data source as they are now, both still
                // null, and with the control's current property values as their state; the real
                // expressions are applied by Rebuild once a source is active.
                _readonlyStateHandler = BRITETIXComponentStateHandler.CreateHandler(_ctrl, "Readonly", _readOnlyExpr, this.DataSource, null,
                    (bool)p.GetValue(_ctrl, null),
                    this);
            }
            _enableStateHandler = BRITETIXComponentStateHandler.CreateHandler(_ctrl, "Enabled", _enableExpr, this.DataSource, null,
                (_ctrl as Control).Enabled,
                this);
            _visibleStateHandler = BRITETIXComponentStateHandler.CreateHandler(_ctrl, "Visible", _visibleExpr, this.DataSource, null,
                (_ctrl as Control).Visible,
                this);
        }

        private void BRITETIXControlHandler_Disposed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        #endregion

        #region private methods

        private void RegisterDisplayExpr()
        {
            // The previous evaluator is disposed first; with no record or no expression the field
            // is left null.
            string expr = UsedDisplayExpr;
            if (this._displayExprParser != null)
            {
                Braletor.Common.GrandSysUtils.DisposeObject(this._displayExprParser, true);
            }
            if (Record == null || string.IsNullOrEmpty(expr))
            {
                _displayExprParser = null;
                return;
            }
            _displayExprParser = Record.RegisterExpr(expr);
            // Subscribes so later value changes of the expression refresh the text.
            _displayExprParser.AttathRefreshValueEvent(OnRefreshDisplayText, false);
        }
        public void RefreshDisplayText()
        {
            // Takes the first source that resolves: the evaluator's result, then the bound field
            // (its Expression text for calculated fields, otherwise its string value), then an
            // empty string when a display expression or field name is set. A control with neither
            // set keeps whatever text it already has.
            if (_displayExprParser != null && _displayExprParser.Result != null)
            {
                _ctrl.SetDisplayText(_displayExprParser.Result.AsString);
            }
            else if (this.Field != null)
            {
                if (Field.FieldKind == Core.TGSPFieldKind.fkCalc)
                {
                    _ctrl.SetDisplayText(Field.Expression);
                }
                else
                {
                    _ctrl.SetDisplayText(Field.AsString);
                }
            }
            else if (!string.IsNullOrEmpty(_displayExpr) || !string.IsNullOrEmpty(FieldName))
            {
                _ctrl.SetDisplayText(string.Empty);
            }
        }

        #endregion

        #region DataSource event handlers

        private void OnDataSourceAfterActive(object sender, EventArgs e)
        {
            // Rebuilds each existing state handler from its current expression against this
            // source.
            if (_enableStateHandler != null)
            {
                _enableStateHandler.Rebuild(_dataSource, _enableExpr);
            }
            if (_visibleStateHandler != null)
            {
                _visibleStateHandler.Rebuild(_dataSource, _visibleExpr);
            }
            if (_readonlyStateHandler != null)
            {
                _readonlyStateHandler.Rebuild(_dataSource, _readOnlyExpr);
            }
            this.OnAfterRecordChange((sender as GSPDBDataSource).CurrentRecord);//初始化时先ReBuilder在RecordChange。
        }

        //扩展模式XML添加新列 FieldName的Field为Null,需重新取AfterBuild
        private void OnDataSourceBeforeDeactive(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clearing the record here also means the record found after a rebuild or reactivation
            // never equals the stored one, so OnAfterRecordChange does not skip it.
            OnAfterRecordChange(null);
        }

        private void OnDataSourceAfterBuild(object sender, EventArgs e)
        {
            // Rebinds to whatever record is current after the rebuild; the sender must be a
            // GSPDBDataSource.
            this.OnAfterRecordChange((sender as GSPDBDataSource).CurrentRecord);
        }
        #endregion

        #region DisplayExpr event handler
        private void OnRefreshDisplayText(IGSPExprEvaluator evaluator)
        {
            this.RefreshDisplayText();
        }
        #endregion

        #region IGSPDataSourceObserver implement

        /// <summary>
        /// Leaves allowChange as passed, so this handler never blocks a record change.
        /// </summary>
        public void OnBeforeRecordChange(Core.IGSPRecord oldRecord, Core.IGSPRecord newRecord, ref bool allowChange)
        {
        }

        public void OnAfterCursorChange(int cursor)
        {

        }

        public void OnAfterRecordChange(Core.IGSPRecord record)
        {
            // Returns early for the same record, including null to null, so no state or display
            // work is repeated.
            if (Record == record) { return; }
            Record = record;
            // With no record the control is disabled and read-only; Visible is never set here,
            // only by its handler.
            if (Record == null)
            {
                this.SetState("Enabled", false);
                this.SetState("Readonly", true);
            }
            else
            {
                // Missing handlers default to enabled and writable.
                this.SetState("Enabled", this.EnableStateHandler != null ? this.EnableStateHandler.State : true);
                this.SetState("Readonly", this.ReadonlyStateHandler != null ? this.ReadonlyStateHandler.State : false);
            }
            // The evaluator must be registered on the new record before RefreshDisplayText reads
            // its result, and the control sees the record before its text is set.
            this.RegisterDisplayExpr();
            this._ctrl.OnAfterRecordChange(this.Record);
            this.RefreshDisplayText();
        }

        #endregion

        #region IGSPComponentStateSetter Members

        public void SetState(string propertyName, bool value)
        {
            // Property names match ignoring case; any other name is ignored.
            if (string.Compare(propertyName, "Enabled", true) == 0)
            {
                _ctrl.SetEnableState(value);
            }
            else if (string.Compare(propertyName, "Visible", true) == 0)
            {
                _ctrl.SetVisibleState(value);
            }
            else if (string.Compare(propertyName, "Readonly", true) == 0)
            {
                _ctrl.SetReadOnlyState(value);
            }
        }

        #endregion

        #region IGSPControlHandler Members
        public void LogCommand()
        {
            // Forwards only when the source, its model provider and that provider's ModelIntf all
            // exist.
            if (DataSource != null && DataSource.ModelProvider != null && DataSource.ModelProvider.ModelIntf != null)
            {
                DataSource.ModelProvider.LogCommand();
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Frees the three handlers and unhooks the evaluator's refresh callback, then clears
            // DataSource, which unsubscribes the source events, detaches the observer and clears
            // the record.
            BRITETIXComponentStateHandler.FreeHandler(EnableStateHandler);
            BRITETIXComponentStateHandler.FreeHandler(ReadonlyStateHandler);
            BRITETIXComponentStateHandler.FreeHandler(VisibleStateHandler);
            _enableStateHandler = null;
            _readonlyStateHandler = null;
            _visibleStateHandler = null;
            if (_displayExprParser != null)
            {
                _displayExprParser.DetathRefreshValueEvent(this.OnRefreshDisplayText);
                this._displayExprParser = null;
            }
            DataSource = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
