/*
 * Wraps a table view behind component activation. BRITETIXViewProvider forwards record reads,
 * edits, searches and sorting to ViewIntf, and derives the table, table name and database name
 * from it; its rebuild reruns activation. BRITETIXView gets ViewIntf by first activating its Table
 * component and then creating a filtered view of that table. It stays subscribed to the table's
 * deactivate, rebuild and dispose events, so the view is torn down or rebuilt along with the
 * table. BRITETIXViewProviderList keeps the ordered items of a GSPDBDataSource, flags that source
 * for rebuild when items are added or removed, and resolves an item's master view by index.
 */
using System;
using System.ComponentModel;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Base of the components that expose a view (BRITETIXTableProvider and its tables,
    /// BRITETIXView). The record operations forward to ViewIntf, which is set by activation.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class BRITETIXViewProvider : BRITETIXComponent
    {
        public BRITETIXViewProvider()
            : this(null)
        {
        }

        public BRITETIXViewProvider(IGSPComponent owner)
            : base(owner)
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IGSPView ViewIntf { get; set; }

        /// <summary>
        /// The table under the view; null while the provider is inactive.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPTable TableIntf
        {
            // Every derived property reads through ViewIntf, so each reports null (or 0) until a
            // view is set.
            get { return this.ViewIntf == null ? null : this.ViewIntf.Table; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string TableName
        {
            // FullName of the table, or null while no view is set. The setter always throws
            // NotSupportedException with the component's Name in the message, so the name can only
            // follow the view.
            get { return this.TableIntf == null ? null : this.TableIntf.FullName; }
            set { throw new NotSupportedException(string.Format("不能设置{0}的TableName属性", Name)); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string DatabaseName
        {
            get
            {
                // Null when there is no view, or when the table has no database.
                if (this.TableIntf == null || this.TableIntf.Database == null)
                    return null;
                return this.TableIntf.Database.Name;
            }
        }

        /// <summary>
        /// The model component the view comes from; null when the view was handed in directly.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual BRITETIXModelProvider Model
        {
            // Base providers have no model; BRITETIXView overrides this to return its table's
            // model.
            get { return null; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IGSPRecord this[int index]
        {
            // Forwards without a null check, so this indexer and the record operations below need
            // ViewIntf set, that is, an active provider. RecordCount, by contrast, returns 0 when
            // inactive.
            get { return this.ViewIntf.GetRecords(index); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int RecordCount
        {
            get { return this.ViewIntf == null ? 0 : this.ViewIntf.RecordCount; }
        }

        public virtual IGSPRecord NewRecord()
        {
            return this.ViewIntf.NewRecord();
        }

        public virtual IGSPRecord NewRecord(string fieldNames, object fieldValues)
        {
            return this.ViewIntf.NewRecord(fieldNames, fieldValues);
        }

        public virtual int Insert(int index, IGSPRecord record)
        {
            return this.ViewIntf.Insert(index, record);
        }

        public virtual int Append(IGSPRecord record)
        {
            return this.ViewIntf.Append(record);
        }

        public virtual void Delete(int index)
        {
            this.ViewIntf.Delete(index);
        }

        public virtual void Remove(IGSPRecord record)
        {
            this.ViewIntf.Remove(record);
        }

        public virtual void Move(int fromIndex, int toIndex)
        {
            this.ViewIntf.Move(fromIndex, toIndex);
        }

        public virtual IGSPRecord Locate(string keyFields, object keyValues)
        {
            return this.ViewIntf.Locate(keyFields, keyValues);
        }

        public virtual IGSPRecord LocateEx(string condition, int fromIndex)
        {
            return this.ViewIntf.LocateEx(condition, fromIndex);
        }

        public virtual object Lookup(string keyFields, object keyValues, string resultFields)
        {
            return this.ViewIntf.Lookup(keyFields, keyValues, resultFields);
        }

        public virtual object LookupEx(string condition, string resultFields, int fromIndex)
        {
            return this.ViewIntf.LookupEx(condition, resultFields, fromIndex);
        }

        public virtual int Seek(object keyValues, TGSPSeekOption seekOption)
        {
            return this.ViewIntf.Seek(keyValues, seekOption);
        }

        public virtual bool Seek(object keyValue, out int index, TGSPSeekOption seekOption)
        {
            return this.ViewIntf.Seek(keyValue, out index, seekOption);
        }

        public virtual void Sort(string fieldNames)
        {
            this.ViewIntf.Sort(fieldNames);
        }

        /// <summary>
        /// Rebuilding reloads the view through the same path as activation.
        /// </summary>
        protected override void OnRebuild()
        {
            // For BRITETIXView this frees the current view and creates a new one from the table
            // with the current Filter.
            this.OnActive();
        }
    }

    /// <summary>
    /// A filtered view over a table component. It follows the table: a rebuild or deactivation of
    /// the table rebuilds or deactivates the view.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class BRITETIXView : BRITETIXViewProvider
    {
        /// <summary>
        /// The table whose events this view is subscribed to. It is changed only through Table, so
        /// the subscriptions follow it.
        /// </summary>
        private BRITETIXTableProvider _table;
        private string _filter = string.Empty;

        public BRITETIXView()
            : this(null)
        {
        }

        public BRITETIXView(IGSPComponent owner)
            : base(owner)
        {
        }

        public BRITETIXTableProvider Table
        {
            get { return _table; }
            set
            {
                // Detaching before the assignment removes the handlers from the old table; they
                // are then added to the new one. A null table deactivates the view; any other
                // table rebuilds it, which reactivates through OnActive.
                if (_table == value)
                    return;
                DetachTableEvents();
                _table = value;
                AttachTableEvents();
                if (_table == null)
                    this.Deactive();
                else
                    this.Rebuild();
            }
        }

        public string Filter
        {
            get { return _filter; }
            set
            {
                // Null is stored as an empty string. A live view gets the new filter at once;
                // otherwise the filter is applied when OnActive creates the view.
                _filter = value ?? string.Empty;
                if (this.ViewIntf != null)
                    this.ViewIntf.Filter = _filter;
            }
        }

        public override BRITETIXModelProvider Model
        {
            get { return _table == null ? null : _table.Model; }
        }

        protected override void OnBeforeActive(CancelEventArgs e)
        {
            base.OnBeforeActive(e);
            // Activation needs a table and activates it first, so _table.TableIntf exists when
            // OnActive runs.
            if (_table == null)
                throw new BRITETIXComponentException(this, "Table属性没有设置");
            _table.Active();
        }

        protected override void OnActive()
        {
            // Freeing first means a rebuild replaces the previous view instead of keeping two. The
            // new view is created from the table with the stored filter.
            FreeView();
            this.ViewIntf = _table.TableIntf.CreateView(_filter);
        }

        protected override void OnDeactive()
        {
            FreeView();
        }

        protected override void OnDispose()
        {
            // Deactivating before dropping the table frees the view. Detaching means the table no
            // longer calls into a disposed component.
            this.Deactive();
            DetachTableEvents();
            _table = null;
            base.OnDispose();
        }

        private void FreeView()
        {
            if (this.ViewIntf != null)
            {
                // Disposes the view and clears ViewIntf; TableIntf, TableName and RecordCount then
                // read null or 0.
                Braletor.Common.GrandSysUtils.DisposeObject(this.ViewIntf, true);
                this.ViewIntf = null;
            }
        }

        private void AttachTableEvents()
        {
            if (_table != null)
            {
                _table.BeforeDeactive += OnTableBeforeDeactive;
                _table.BeforeRebuild += OnTableBeforeRebuild;
                _table.AfterRebuild += OnTableAfterRebuild;
                _table.BeforeDispose += OnTableBeforeDispose;
            }
        }

        private void DetachTableEvents()
        {
            if (_table != null)
            {
                _table.BeforeDeactive -= OnTableBeforeDeactive;
                _table.BeforeRebuild -= OnTableBeforeRebuild;
                _table.AfterRebuild -= OnTableAfterRebuild;
                _table.BeforeDispose -= OnTableBeforeDispose;
            }
        }

        private void OnTableBeforeDeactive(object sender, CancelEventArgs e)
        {
            // The view goes down before its table does, since its ViewIntf was created from that
            // table.
            this.Deactive();
        }

        private void OnTableBeforeRebuild(object sender, CancelEventArgs e)
        {
            // BeginRebuild and EndRebuild bracket the table's rebuild only while this view is
            // active; an inactive view stays inactive.
            if (this.Actived)
                this.BeginRebuild();
        }

        private void OnTableAfterRebuild(object sender, EventArgs e)
        {
            if (this.Actived)
                this.EndRebuild();
        }

        private void OnTableBeforeDispose(object sender, EventArgs e)
        {
            // Clearing Table detaches these handlers and deactivates the view before the table is
            // disposed.
            this.Table = null;
        }
    }

    /// <summary>
    /// The view provider items of a GSPDBDataSource. The items are the list's Childs, in order;
    /// an item's MasterIndex names the item whose view is its master.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class BRITETIXViewProviderList : BRITETIXComponent
    {
        public BRITETIXViewProviderList(GSPDBDataSource dataSource)
            : base(dataSource)
        {
            // The data source is both the component owner and the list's DataSource, whose
            // NeedRebuild flag Add and Remove set.
            this.DataSource = dataSource;
        }

        public GSPDBDataSource DataSource { get; private set; }

        public int Count
        {
            get { return this.Childs.Count; }
        }

        public BRITETIXViewProviderItem this[int index]
        {
            get { return (BRITETIXViewProviderItem)this.Childs[index]; }
        }

        public int IndexOf(BRITETIXViewProviderItem item)
        {
            return this.Childs.IndexOf(item);
        }

        public int Add(BRITETIXViewProviderItem item)
        {
            // The item joins the list by taking it as Owner. The returned index is then looked up
            // in Childs, and is -1 if the item is not there.
            item.Owner = this;
            if (this.DataSource != null)
                this.DataSource.NeedRebuild = true;
            return this.IndexOf(item);
        }

        public void Remove(BRITETIXViewProviderItem item)
        {
            // Clearing Owner takes the item out; the data source is flagged to rebuild either way.
            item.Owner = null;
            if (this.DataSource != null)
                this.DataSource.NeedRebuild = true;
        }

        /// <summary>
        /// The view of the item named by item.MasterIndex, or null for a root item.
        /// </summary>
        public IGSPView GetMasterView(BRITETIXViewProviderItem item)
        {
            // Any MasterIndex outside 0..Count-1, such as -1, makes the item a root with no master
            // view. With 3 items, MasterIndex 1 returns item 1's View, while MasterIndex 3 returns
            // null.
            if (item.MasterIndex < 0 || item.MasterIndex >= this.Count)
                return null;
            return this[item.MasterIndex].View;
        }
    }
}
