/*
 * Component that resolves one named database from a model provider and reloads it when its
 * settings or the provider change. Setting Model moves this component's BeforeDeactive,
 * AfterRebuild and BeforeDispose handlers to the new provider, then deactivates or rebuilds;
 * setting DatabaseName rebuilds. Activation first activates the model, then OnLoadDatabase checks
 * the settings in turn and throws a component exception for the first one that fails. Two event
 * argument classes for record change notifications follow.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;

using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(BRITETIXDatabase), "Components.BRITETIXDatabase.bmp")]
    [DesignTimeVisible(true)]
    public class BRITETIXDatabase : BRITETIXComponent
    {
        /// <summary>
        /// Message templates for the exceptions in OnLoadDatabase; {0} takes this component's name,
        /// except in ModelLoadFail, where it takes the model's name.
        /// </summary>
        public const string ModelNotExists = "{0}的Model属性没有设置";
        public const string DatabaseNameNotExists = "{0}的DatabaseName属性没有设置";
        public const string DatabaseNameNotAllow = "{0}的DatabaseName属性非法";
        public const string ModelLoadFail = "{0}的数据模型不存在";

        private IGSPDatabase _database = null;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Description("获取或设置关联的模型")]
        [Browsable(true)]
        public BRITETIXModelProvider Model
        {
            get { return _model; }
            set
            {
                // Re-assigning the same provider returns early, so its handlers are not attached
                // twice.
                if (value == _model) return;
                // Detached before the switch so the old provider no longer calls into this
                // component.
                DetachModelProviderEvents();
                _model = value;
                AttachModelProviderEvents();
                // Without a model there is nothing to load, so the component deactivates instead
                // of rebuilding.
                if (_model == null)
                    this.Deactive();
                else
                    this.Rebuild();
            }
        }

        private BRITETIXModelProvider _model = null;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("BRITETIX")]
        [Browsable(true)]
        [TypeConverter("Braletor.BRITETIX.Design.BRITETIXDatabaseNameTypeConverter,Braletor.BRITETIX.Design")]
        [Description("获取或设置数据库名称")]
        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                if (!(value == null))
                    value = value.Trim() ;
                // Compared case-insensitively after trimming: changing " Main" to "main" keeps the
                // database and skips the rebuild; null matches null.
                if (string.Compare(value, _databaseName, true) == 0) return;
                _databaseName = value;
                this.Rebuild();
            }
        }
        private string _databaseName = null;


        public BRITETIXDatabase():this(null)
        {
        }

        public BRITETIXDatabase(IGSPComponent owner) : base(owner) 
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IGSPDatabase Database
        {
            get { return _database; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected IGSPTables Tables
        {
            // Reads Database without a null check, so this only works after a database was loaded.
            get { return Database.Tables; }
        }

        public IGSPTable FindTable(string tableName)
        {
            // Both lookups return null while no database is loaded.
            if (this.Database == null) return null;
            return Database.Tables.Find(tableName);
        }

        public IGSPTable TableByName(string tableName)
        {
            if (this.Database == null) return null;
            return Database.TableByName(tableName);
        }

        protected override void OnBeforeActive(CancelEventArgs e)
        {
            // The model is activated before this component's own activation, so its ModelIntf is
            // ready when OnLoadDatabase runs.
            base.OnBeforeActive(e);
            if (_model != null)
                _model.Active();
        }

        protected override void OnActive()
        {
            // The old reference is cleared first, so if OnLoadDatabase throws, Database stays
            // null.
            if (!(_database == null))
                _database = null;
            _database = this.OnLoadDatabase();
        }

        protected override void OnRebuild()
        {
            // A rebuild reloads the database with the current model and name.
            this.OnActive();
        }

        protected override void OnDispose()
        {
            // Deactivates and detaches from the provider before the base cleanup, so the provider
            // cannot call back into a disposed component.
            this.Deactive();
            DetachModelProviderEvents();
            if (_database != null)
                _database = null;
            base.OnDispose();
        }
        private void OnModelBeforeDeactive(object sender, CancelEventArgs e)
        {
            this.Deactive();
        }
        private void OnModelAfterRebuild(object sender, EventArgs e)
        {
            this.Rebuild();
        }
        private void OnModelBeforeDispose(object sender, EventArgs e)
        {
            // Setting Model to null detaches the handlers and deactivates this component.
            this.Model = null; 
        }
        protected virtual IGSPDatabase OnLoadDatabase()
        {
            // Checks run in order: model, loaded model, name, lookup; the first failure throws
            // with code -1, and an empty name counts as missing.
            if (_model == null) 
                throw new BRITETIXComponentException(this, string.Format(BRITETIXDatabase.ModelNotExists, this.Name), -1);
            if (_model.ModelIntf == null) 
                throw new BRITETIXComponentException(this, string.Format(BRITETIXDatabase.ModelLoadFail, _model.Name), -1);
            if (string.IsNullOrEmpty(_databaseName))
                throw new BRITETIXComponentException(this, string.Format(BRITETIXDatabase.DatabaseNameNotExists, this.Name), -1);
            IGSPDatabase rt = _model.ModelIntf.Find(_databaseName);
            if (rt == null)
                throw new BRITETIXComponentException(this, string.Format(BRITETIXDatabase.DatabaseNameNotAllow, this.Name), -1);
            return rt;
        }
        private void AttachModelProviderEvents()
        {
            if (!(_model == null))
            {
                _model.BeforeDeactive += this.OnModelBeforeDeactive;
                _model.AfterRebuild += this.OnModelAfterRebuild;
                _model.BeforeDispose += this.OnModelBeforeDispose;
            }
        }
        private void DetachModelProviderEvents()
        {
            if (!(_model == null))
            {
                _model.BeforeDeactive -= this.OnModelBeforeDeactive;
                _model.AfterRebuild -= this.OnModelAfterRebuild;
                _model.BeforeDispose -= this.OnModelBeforeDispose;
            }
        }
    }
    /// <summary>
    /// Carries the record that became current after a record change.
    /// </summary>
    public class RecordChangeEventArgs : EventArgs
    {
        public IGSPRecord Record { get; private set; }
        public RecordChangeEventArgs(IGSPRecord record)
        {
            this.Record = record;
        }
    }

    public class RecordChangingEventArgs : EventArgs
    {
        public IGSPRecord OldRecord { get; private set; }
        public IGSPRecord NewRecord { get; private set; }
        /// <summary>
        /// Starts true; a handler sets it false to refuse the change.
        /// </summary>
        public bool AllowChange { get; set; }

        public RecordChangingEventArgs(IGSPRecord oldRecord, IGSPRecord newRecord)
        {
            this.OldRecord = oldRecord;
            this.NewRecord = newRecord;
            this.AllowChange = true;
        }
    }
}
