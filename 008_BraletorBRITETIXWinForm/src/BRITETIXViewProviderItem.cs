/*
 * Exposes one view source to a data source as an item of a BRITETIXViewProviderList. When the item
 * is activated, a BRITETIXTableProvider is wrapped in an owned BRITETIXView that carries the
 * item's Filter, and any other provider is activated directly. Rebuild and deactivate
 * notifications from whichever object is active are forwarded to the owner's data source. Changing
 * the filter rebuilds the data source at once. Changes to the provider, the key fields or the tree
 * flags only set NeedRebuild, so several edits cost one later rebuild.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Item kept inside a BRITETIXViewProviderList. The attributes keep it out of the designer tray
    /// and the toolbox, so it is edited only through its owner.
    /// </summary>
    [DesignTimeVisible(false), ToolboxItem(false)]
    public class BRITETIXViewProviderItem : BRITETIXComponent
    {
        private bool _isDefault = true;
        private bool _isTree = true;
        private bool _isTreeWithMasterView = true;
        /// <summary>
        /// Defaults to -1, matching the DefaultValue(-1) on MasterIndex, so the designer writes
        /// nothing for an unchanged item.
        /// </summary>
        private int _masterIndex = -1;
        /// <summary>
        /// Its events are subscribed whenever no active _view has taken their place.
        /// </summary>
        private BRITETIXViewProvider _viewProvider;
        /// <summary>
        /// Created only in OnActive, and only for a BRITETIXTableProvider. It stays in place across
        /// deactivation so the next activation reuses it, and it is disposed in OnDispose.
        /// </summary>
        private BRITETIXView _view;
        private string _filter = string.Empty;
        private string _foreignKeyFieldName = string.Empty;
        private string _masterPrimaryKeyFieldName = string.Empty;
        private string _parentKeyFieldName = string.Empty;
        private string _primaryKeyFieldName = string.Empty;

        /// <summary>
        /// Restates the field initializers, so an item built either way starts as a default,
        /// tree-shaped item with no master.
        /// </summary>
        public BRITETIXViewProviderItem()
        {
            this._isDefault = true;
            this._isTree = true;
            this._isTreeWithMasterView = true;
            this._masterIndex = -1;
        }

        /// <summary>
        /// Sets Owner after this() has reset the defaults, so Owner is the only thing that differs
        /// from a parameterless item.
        /// </summary>
        public BRITETIXViewProviderItem(BRITETIXViewProviderList owner)
            : this()
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Hides the base Owner with the list type. The `as` cast gives null when the base owner is
        /// some other component.
        /// </summary>
        [Browsable(false)]
        public new BRITETIXViewProviderList Owner
        {
            get { return base.Owner as BRITETIXViewProviderList; }
            set { base.Owner = value; }
        }

        /// <summary>
        /// Position in the owning list, found by a lookup on each read. It dereferences Owner, so
        /// it needs the item to be in a list.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Index
        {
            get { return this.Owner.IndexOf(this); }
        }

        /// <summary>
        /// Resolution is left to the owning list, which receives this item and so can use its
        /// MasterIndex.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPView MasterView
        {
            get { return this.Owner.GetMasterView(this); }
        }

        /// <summary>
        /// Null while the item has no owner. Every setter below tests this before it flags or
        /// starts a rebuild.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GSPDBDataSource DBDataSource
        {
            get
            {
                if (this.Owner == null)
                    return null;
                return this.Owner.DataSource;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TableName
        {
            get
            {
                if (this._viewProvider == null)
                    return null;
                return _viewProvider.TableName;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DatabaseName
        {
            get
            {
                if (this._viewProvider == null)
                    return null;
                return _viewProvider.DatabaseName;
            }
        }

        /// <summary>
        /// While a wrapping view exists, callers see the filtered view instead of the raw provider.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPView View
        {
            get
            {
                if (this._view != null)
                    return _view.ViewIntf;
                else
                    return _viewProvider.ViewIntf;
            }
        }

        /// <summary>
        /// Unlike the other settings, a change here does not flag the data source for rebuild.
        /// </summary>
        [DefaultValue(-1), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MasterIndex
        {
            get
            {
                return this._masterIndex;
            }
            set
            {
                if (this._masterIndex == value)
                    return;
                this._masterIndex = value;
            }
        }

        /// <summary>
        /// Order matters. Deactivate runs while the old provider is still assigned, then the old
        /// provider's handlers are removed before the new ones are added. NeedRebuild is set even
        /// in design mode.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BRITETIXViewProvider ViewProvider
        {
            get { return this._viewProvider; }
            set
            {
                if (this._viewProvider == value)
                    return;
                this.Deactive();
                this.DetachViewProviderEvents();
                this._viewProvider = value;
                this.AttachViewProviderEvents();
                if (this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// The value is trimmed and compared without regard to case. For example, changing "a = 1"
        /// to " A = 1 " leaves nothing to do. A real change rebuilds the data source immediately,
        /// and the new text reaches the view on the next OnActive.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Filter
        {
            get
            {
                return this._filter;
            }
            set
            {
                if (value != null)
                    value = value.Trim();

                if (string.Compare(_filter, value, true) == 0)
                    return;

                this._filter = value;
                if (this.DBDataSource != null)
                    this.DBDataSource.Rebuild();
            }
        }

        /// <summary>
        /// Like the other structural settings, this only flags a rebuild and does so only outside
        /// design mode.
        /// </summary>
        [DefaultValue(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsDefault
        {
            get
            {
                return this._isDefault;
            }
            set
            {
                if (this._isDefault == value)
                    return;
                this._isDefault = value;
                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }


        /// <summary>
        /// Flags a deferred rebuild outside design mode when the value really changes.
        /// </summary>
        [DefaultValue(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsTree
        {
            get
            {
                return this._isTree;
            }
            set
            {
                if (this._isTree == value)
                    return;
                this._isTree = value;
                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Same deferred-rebuild rule as IsTree.
        /// </summary>
        [DefaultValue(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsTreeWithMasterView
        {
            get { return _isTreeWithMasterView; }
            set
            {
                if (_isTreeWithMasterView == value)
                    return;
                _isTreeWithMasterView = value;
                if (!DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Trimmed and compared without case like Filter, but it defers the work through
        /// NeedRebuild instead of rebuilding now.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ForeignKeyFieldName
        {
            get
            {
                return this._foreignKeyFieldName;
            }
            set
            {
                if (value != null)
                    value = value.Trim();

                if (string.Compare(_foreignKeyFieldName, value, true) == 0)
                    return;

                this._foreignKeyFieldName = value;

                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Same trim, case-insensitive compare and deferred rebuild as ForeignKeyFieldName.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MasterPrimaryKeyFieldName
        {
            get
            {
                return this._masterPrimaryKeyFieldName;
            }
            set
            {
                if (value != null)
                    value = value.Trim();

                if (string.Compare(_masterPrimaryKeyFieldName, value, true) == 0)
                    return;

                this._masterPrimaryKeyFieldName = value;

                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Same trim, case-insensitive compare and deferred rebuild as ForeignKeyFieldName.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ParentKeyFieldName
        {
            get
            {
                return this._parentKeyFieldName;
            }
            set
            {
                if (value != null)
                    value = value.Trim();

                if (string.Compare(_parentKeyFieldName, value, true) == 0)
                    return;

                this._parentKeyFieldName = value;

                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Same trim, case-insensitive compare and deferred rebuild as ForeignKeyFieldName.
        /// </summary>
        [Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string PrimaryKeyFieldName
        {
            get
            {
                return this._primaryKeyFieldName;
            }
            set
            {
                if (value != null)
                    value = value.Trim();

                if (string.Compare(_primaryKeyFieldName, value, true) == 0)
                    return;

                this._primaryKeyFieldName = value;

                if (!this.DesignMode && this.DBDataSource != null)
                    this.DBDataSource.NeedRebuild = true;
            }
        }

        /// <summary>
        /// Overridden only to change its attributes, so activation state is neither shown nor
        /// serialized by the designer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool ActiveState
        {
            get { return base.ActiveState; }
            set { base.ActiveState = value; }
        }

        /// <summary>
        /// The item owns both the view and the provider and disposes them. Handlers are removed
        /// before each Dispose call, so a BeforeDispose raised by that call does not come back into
        /// OnViewBeforeDispose.
        /// </summary>
        protected override void OnDispose()
        {
            this.Deactive();

            if (this._view != null)
            {
                this.DetachViewEvents();
                this._view.Dispose();
                this._view = null;
            }

            if (this._viewProvider != null)
            {
                this.DetachViewProviderEvents();
                this._viewProvider.Dispose();
                this._viewProvider = null;
            }
            base.OnDispose();
        }

        /// <summary>
        /// For a table provider, an owned BRITETIXView wraps the table so the filter can be applied; any
        /// other provider is activated directly. While the view is active, its events replace the
        /// provider's, so each rebuild or deactivate notification arrives once.
        /// </summary>
        protected override void OnActive()
        {
            if (this.ViewProvider is BRITETIXTableProvider)
            {
                // The view is built once against the data source and then reused on later
                // activations.
                if (this._view == null)
                    this._view = new BRITETIXView(this.DBDataSource);

                // Example: data source "ds1" and item "item1" give the name "ds1_item1_View".
                this._view.Name = string.Format("{0}_{1}_View", this.DBDataSource.Name, this.Name);
                this._view.Table = this.ViewProvider as BRITETIXTableProvider;
                this._view.Filter = this.Filter;

                // The provider's handlers are swapped for the view's, so one rebuild does not
                // reach the data source twice.
                this.DetachViewProviderEvents();
                this.AttachViewEvents();
                try
                {
                    this._view.Active();
                }
                catch
                {
                    this.DetachViewEvents();
                    this.AttachViewProviderEvents();

                    this._view.Filter = string.Empty;
                    this._view.Table = null;

                    throw;
                }
            }
            else
            {
                // With no wrapping view, the provider's own handlers stay attached and report to
                // the data source.
                this.ViewProvider.Active();
            }
        }

        /// <summary>
        /// Only acts when a wrapping view exists. The view's handlers are removed before it
        /// deactivates, so its BeforeDeactive does not deactivate the data source again.
        /// </summary>
        protected override void OnDeactive()
        {
            if (this._view != null)
            {
                this.DetachViewEvents();
                this._view.Filter = string.Empty;
                this._view.Deactive();
                // Removing before adding leaves exactly one subscription, even when the provider's
                // handlers were already attached.
                this.DetachViewProviderEvents();
                this.AttachViewProviderEvents();
            }
        }

        /// <summary>
        /// Safe with no provider. This is called from the ViewProvider setter whenever a provider
        /// is replaced.
        /// </summary>
        private void AttachViewProviderEvents()
        {
            if (this._viewProvider != null)
            {
                this._viewProvider.BeforeDeactive += new EventHandler<CancelEventArgs>(this.OnViewBeofreDeactive);
                this._viewProvider.AfterRebuild += new EventHandler(this.OnViewEndRebuild);
                this._viewProvider.BeforeRebuild += new EventHandler<CancelEventArgs>(this.OnViewBeginRebuild);
                this._viewProvider.BeforeDispose += new EventHandler(this.OnViewBeforeDispose);
            }
        }

        /// <summary>
        /// New delegate instances still unsubscribe, because delegates compare equal by target and
        /// method.
        /// </summary>
        private void DetachViewProviderEvents()
        {
            if (this._viewProvider != null)
            {
                this._viewProvider.BeforeDeactive -= new EventHandler<CancelEventArgs>(this.OnViewBeofreDeactive);
                this._viewProvider.AfterRebuild -= new EventHandler(this.OnViewEndRebuild);
                this._viewProvider.BeforeRebuild -= new EventHandler<CancelEventArgs>(this.OnViewBeginRebuild);
                this._viewProvider.BeforeDispose -= new EventHandler(this.OnViewBeforeDispose);
            }
        }

        /// <summary>
        /// Mirrors DetachViewProviderEvents for the owned view. It is safe before the view exists.
        /// </summary>
        private void DetachViewEvents()
        {
            if (this._view != null)
            {
                this._view.BeforeDeactive -= new EventHandler<CancelEventArgs>(this.OnViewBeofreDeactive);
                this._view.AfterRebuild -= new EventHandler(this.OnViewEndRebuild);
                this._view.BeforeRebuild -= new EventHandler<CancelEventArgs>(this.OnViewBeginRebuild);
                this._view.BeforeDispose -= new EventHandler(this.OnViewBeforeDispose);
            }
        }

        /// <summary>
        /// Gives the view the same four handlers the provider uses, so the data source reacts the
        /// same way to either object.
        /// </summary>
        private void AttachViewEvents()
        {
            if (this._view != null)
            {
                this._view.BeforeDeactive += new EventHandler<CancelEventArgs>(this.OnViewBeofreDeactive);
                this._view.AfterRebuild += new EventHandler(this.OnViewEndRebuild);
                this._view.BeforeRebuild += new EventHandler<CancelEventArgs>(this.OnViewBeginRebuild);
                this._view.BeforeDispose += new EventHandler(this.OnViewBeforeDispose);
            }
        }

        /// <summary>
        /// When the provider itself is being disposed, it is dropped through the setter. That also
        /// deactivates the item, removes its handlers and flags a rebuild.
        /// </summary>
        private void OnViewBeforeDispose(object sender, EventArgs e)
        {
            if (sender == this.ViewProvider)
                this.ViewProvider = null;

            // When the disposing sender is the wrapping view, the data source is deactivated.
            if (this.DBDataSource != null)
            {
                if ((sender == this._view) || ((sender == this.ViewProvider) && this._view != null))
                    this.DBDataSource.Deactive();
            }
        }

        /// <summary>
        /// Opens the data source's rebuild bracket. It pairs with OnViewEndRebuild on AfterRebuild.
        /// </summary>
        private void OnViewBeginRebuild(object sender, EventArgs e)
        {
            if (this.DBDataSource != null)
                this.DBDataSource.BeginRebuild();
        }

        /// <summary>
        /// Closes the bracket that OnViewBeginRebuild opened.
        /// </summary>
        private void OnViewEndRebuild(object sender, EventArgs e)
        {
            if (this.DBDataSource != null)
                this.DBDataSource.EndRebuild();
        }

        /// <summary>
        /// Deactivates the data source ahead of its view source. The CancelEventArgs is left
        /// untouched, so this handler never cancels.
        /// </summary>
        private void OnViewBeofreDeactive(object sender, CancelEventArgs e)
        {
            if (this.DBDataSource != null)
                this.DBDataSource.Deactive();
        }
    }
}
