using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm;
using System.Xml.Serialization;

namespace Braletor.BRITETIX.WinForm
{
	[
     Designer("Microsoft.VSDesigner.Data.VS.DataSetDesigner, Microsoft.VSDesigner, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), 
     ToolboxItem("Microsoft.VSDesigner.Data.VS.DataSetToolboxItem, Microsoft.VSDesigner, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), 
     DefaultProperty("DataSetName"), 
     Serializable, 
     XmlSchemaProvider("GetDataSetSchema"), 
     XmlRoot("DataSet")
	]
	public class BRITETIXDataSet:DataSet,IGSPViewObserver,IGSPComponent
	{
        private static readonly string rsErrActiveView = "{0} View 没有被激活";

        private BRITETIXViewProvider _viewProvider;
        public static readonly object EventBeforeActive = new EventKey("BeforeActive");
        public static readonly object EventAfterActive = new EventKey("AfterActive");
        public static readonly object EventBeforeDeactive = new EventKey("BeforeDeactive");
        public static readonly object EventAfterDeactive = new EventKey("AfterDeactive");
        public static readonly object EventBeforeRebuild = new EventKey("BeforeRebuild");
        public static readonly object EventAfterRebuild = new EventKey("AfterRebuild");
        public static readonly object EventBeforeDispose = new EventKey("BeforeDispose");
        

        #region 方法
        /// <summary>
        /// Throws a BRITETIXException unless the provider is set and active. The sort happens in the
        /// provider, and the rows are then reloaded in the new order.
        /// </summary>
        public void Sort(string AFieldNames)
        {
            CheckViewProvider();
            _viewProvider.Sort(AFieldNames);
            Rebuild();
        }

        private void CheckViewProvider()
        {
            if ((_viewProvider == null) || (!this._viewProvider.Actived))
                throw new BRITETIXException(string.Format(rsErrActiveView, DataSetName));
        } 
        #endregion

        #region IGSPViewObserver Members

        public void OnInsertRecord(IGSPView AView, int AIndex)
        {
            Rebuild();
        }

        public void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            Rebuild();
        }

        public void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            Rebuild();
        }

        public void OnUpdateField(IGSPView AView, IGSPField AField)
        {
            Rebuild();
        }

        public void OnRebuild(IGSPView AView)
        {
            Rebuild();
        }

        public void OnException(Exception AExceptObject)
        {
            
        }

        public void OnBeginUpdate()
        {
            
        }

        public void OnEndUpdate()
        {
            
        }

        #endregion

        #region IGSPProvider

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Tag { get; set; }
        #endregion

        
        public EventHandlerList EventManager
        {
            get 
            { 
                return this.Events; 
            }
        }

        #region 属性:ViewProvider
        public BRITETIXViewProvider ViewProvider
        {
            get
            {
                return _viewProvider;
            }
            // Handlers move from the old provider to the new one before anything else. The schema
            // and rows are built only if the new provider is already active; otherwise
            // OnViewProviderAfterActive builds them later.
            set
            {
                if (value == _viewProvider)
                {
                    return;
                }
                DeattchViewProviderEvents();
                _viewProvider = value;
                AttachViewProviderEvents();
                if (_viewProvider != null && _viewProvider.Actived)
                {
                    this.SetViewObserver(true);
                    this.BuildSchema();
                    this.Rebuild();
                }
            }
        }
        #endregion
        private void AttachViewProviderEvents()
        {
            if (_viewProvider != null)
            {
                _viewProvider.BeforeRebuild += new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.OnViewProviderBeforeRebuild);
                _viewProvider.AfterRebuild += new System.EventHandler(this.OnViewProviderEndRebuild);
                _viewProvider.AfterActive += new System.EventHandler(this.OnViewProviderAfterActive);
                _viewProvider.BeforeDispose += new System.EventHandler(this.OnViewProviderDispose);
            }
        }

        /// <summary>
        /// The observer is attached or detached only while the provider is active. Detaching when
        /// the provider is inactive does nothing.
        /// </summary>
        private void SetViewObserver(bool enabled)
        {
            if (enabled && this.ViewProvider!= null && this.ViewProvider.Actived)
            {
                this.ViewProvider.ViewIntf.AttachObserver(this);
            }
            else if (!enabled && this.ViewProvider != null && this.ViewProvider.Actived)
            {
                this.ViewProvider.ViewIntf.DetachObserver(this);
            }
        }

        /// <summary>
        /// Clearing the property unhooks the handlers from the provider being disposed, so no
        /// callbacks arrive after it is gone.
        /// </summary>
        private void OnViewProviderDispose(object sender, EventArgs e)
        {
            this.ViewProvider = null;
        }

        /// <summary>
        /// Pairs with OnViewProviderBeforeRebuild. Only when the count falls back to zero is the
        /// observer reattached and the table refilled once. The count is clamped to zero in case an
        /// AfterRebuild arrives without a matching BeforeRebuild.
        /// </summary>
        private void OnViewProviderEndRebuild(object sender, EventArgs e)
        {
            this._rebuildCount--;
            if (this._rebuildCount <= 0)
            {
                this.SetViewObserver(true);
                this.Rebuild();
                this._rebuildCount = 0;
            }
        }

        /// <summary>
        /// Provider rebuilds can nest. Only the outermost BeforeRebuild detaches this observer, so
        /// per-record notifications during the provider rebuild do not each trigger a full table
        /// rebuild here.
        /// </summary>
        private void OnViewProviderBeforeRebuild(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this._rebuildCount == 0)
            {
                this.SetViewObserver(false);
            }
            this._rebuildCount++;
        }

        private void DeattchViewProviderEvents()
        {
            if (this._viewProvider != null)
            {
                _viewProvider.BeforeRebuild -= new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.OnViewProviderBeforeRebuild);
                _viewProvider.AfterRebuild -= new System.EventHandler(this.OnViewProviderEndRebuild);
                _viewProvider.AfterActive -= new System.EventHandler(this.OnViewProviderAfterActive);
                _viewProvider.BeforeDispose -= new System.EventHandler(this.OnViewProviderDispose);
            }
        }

        /// <summary>
        /// The schema must be rebuilt before the rows, because OnRebuild writes by column name into
        /// Tables[0].
        /// </summary>
        private void OnViewProviderAfterActive(object sender, EventArgs e)
        {
			SetViewObserver(true);
			BuildSchema();
			Rebuild();
		}

		/// <summary>
		/// All tables are replaced by one table built from the provider's field schemas. Date/time
		/// becomes a string column, matching the formatted text written in OnRebuild. BLOB becomes
		/// byte[], Int64 Int64 and the other integer kinds Int32. Types not listed keep the DataColumn
		/// default of string.
		/// </summary>
		private void BuildSchema()
		{
			this.Tables.Clear();
			DataTable tmpTable = new DataTable(_viewProvider.TableName);
			for (int i = 0; i < _viewProvider.TableIntf.TableSchema.FieldSchemas.Count; i++)
			{
				IGSPFieldSchema tmpField = _viewProvider.TableIntf.TableSchema.FieldSchemas[i];
				DataColumn tmpColumn = new DataColumn(tmpField.FieldName);
				switch (tmpField.DataType)
				{
					case TGSPDataType.dtBoolean:
						tmpColumn.DataType = typeof(bool);
						break;
					case TGSPDataType.dtDateTime:
						tmpColumn.DataType = typeof(string);
						break;
					case TGSPDataType.dtBlob:
						tmpColumn.DataType = typeof(byte[]);
						break;
					case TGSPDataType.dtInt64:
						tmpColumn.DataType = typeof(Int64);
						break;
					case TGSPDataType.dtByte:
					case TGSPDataType.dtSmallInt:
					case TGSPDataType.dtLongInt:
#if false // 005 has no unsigned 32-bit type
					case TGSPDataType.dtUInt:
#endif
						tmpColumn.DataType = typeof(Int32);
						break;
					case TGSPDataType.dtDecimal:
					case TGSPDataType.dtDouble:
						tmpColumn.DataType = typeof(double);
						break;
#if false // 005 has no ANSI string type
					case TGSPDataType.dtAnsiString:
#endif
					case TGSPDataType.dtString:
						tmpColumn.DataType = typeof(string);
						break;

					default:
						break;
				}

				tmpTable.Columns.Add(tmpColumn);
			}

			Tables.Add(tmpTable);
		}

		/// <summary>
		/// The data set is not a Control, so this reads the license context to tell design time
		/// from run time.
		/// </summary>
		protected bool DesignMode
		{
			get
			{
				return LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Designtime;
			}
		}
		#region 属性：属性：ActiveState、Actived
		[
		DefaultValue(false),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("BRITETIX"),
		Description("获取或设置激活状态")
		]
		public virtual bool ActiveState
		{
			set
			{
				if (value)
				{
					Active();
				}
				else
				{
					Deactive();
				}
			}
			get
			{
				return Actived;
			}
		}
		/// <summary>
		/// 检查组件是否处于激活状态
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Actived
		{
			get;
			private set;
		} 
		#endregion

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Name
		{
			get
			{
				return DataSetName;
			}
			set
			{
				DataSetName = value;
			}
		}

		private IGSPComponent _owner;
		/// <summary>
		/// When no owner was set and the component is sited in a designer, the designer's root
		/// component is returned, unless that root is this data set. The fallback is never stored.
		/// </summary>
		public IGSPComponent Owner
		{
			get
			{
				IGSPComponent owner = _owner;
				if (owner == null && Site != null)
				{
					IDesignerHost host = (this.Site.GetService(typeof (IDesignerHost))) as IDesignerHost;
					if (host != null)
					{
						IGSPComponent c = host.RootComponent as IGSPComponent;
						if (c != null && (c != this))
						{
							owner = c;
						}
					}
				}
				return owner;
			}
			// Moves this component between the owners' Childs collections so that both sides stay
			// consistent.
			set
			{
				if (value == _owner)
				{
					return;
				}
				if (_owner != null)
				{
					_owner.Childs.Remove(this);
				}
				if (value != null)
				{
					value.Childs.Add(this);
				}
				_owner = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BRITETIXComponentCollection Childs { get; private set; }

		/// <summary>
		/// Searches direct children only, matching names without regard to case. Returns null when
		/// no child matches.
		/// </summary>
		public IGSPComponent FindComponent(string name)
		{
			foreach (IGSPComponent c in Childs)
			{
				if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
					return c;
			}
			return null;
		}


		#region Datasource
		public bool Activing
		{
			get { return _activing; }
		}
		#endregion


        #region 事件
        public event EventHandler<CancelEventArgs> BeforeActive
        {
            add
            {
                AddEventHandler(EventBeforeActive, value);
            }
            remove
            {
                RemoveEventHandler(EventBeforeActive, value);
            }
        }

        public event EventHandler AfterActive
        {
            add
            {
                AddEventHandler(EventAfterActive, value);
            }
            remove
            {
                RemoveEventHandler(EventAfterActive, value);
            }
        }

        public event EventHandler<CancelEventArgs> BeforeDeactive
        {
            add
            {
                AddEventHandler(EventBeforeDeactive, value);
            }
            remove
            {
                RemoveEventHandler(EventBeforeDeactive, value);
            }
        }

        public event EventHandler AfterDeactive
        {
            add
            {
                AddEventHandler(EventAfterDeactive, value);
            }
            remove
            {
                RemoveEventHandler(EventAfterDeactive, value);
            }
        }

        public event EventHandler<CancelEventArgs> BeforeRebuild
        {
            add
            {
                AddEventHandler(EventBeforeRebuild, value);
            }
            remove
            {
                RemoveEventHandler(EventBeforeRebuild, value);
            }
        }

        public event EventHandler AfterRebuild
        {
            add
            {
                AddEventHandler(EventAfterRebuild, value);
            }
            remove
            {
                RemoveEventHandler(EventAfterRebuild, value);
            }
        }

        public event EventHandler BeforeDispose
        {
            add
            {
                AddEventHandler(EventBeforeDispose, value);
            }
            remove
            {
                RemoveEventHandler(EventBeforeDispose, value);
            }
        }
        #endregion

        #region BRITETIXComponent

        public BRITETIXDataSet()
        {
            Childs = new BRITETIXComponentCollection(this);
        }

        public BRITETIXDataSet(IGSPComponent owner):this()
        {
            Owner = owner;
        }

        /// <summary>
        /// A handler that is already registered under the key is not added again, so adding the
        /// same delegate twice leaves it invoked only once.
        /// </summary>
        protected void AddEventHandler(object key, Delegate handler)
        {
            Delegate oldH = Events[key];
            if (oldH != null)
            {
                foreach (Delegate h in oldH.GetInvocationList())
                {
                    if (h == handler)
                    {
                        return;    //防止重复的事件
                    }
                }
            }
            Events.AddHandler(key, handler);

        }

        protected void RemoveEventHandler(object key, Delegate handler)
        {
            Events.RemoveHandler(key, handler);
        }

        /// <summary>
        /// DynamicInvoke passes this data set and e to every handler in the list. A handler can
        /// cancel through the same CancelEventArgs instance.
        /// </summary>
        protected void FireEvent(object key, EventArgs e)
        {
            Delegate handler = Events[key];
            if (handler != null)
            {
                handler.DynamicInvoke(this, e);
            }
        }

        protected virtual void OnBeforeActive(CancelEventArgs e)
        {
            FireEvent(EventBeforeActive, e);
        }

        /// <summary>
        /// Activating the provider raises its AfterActive, which attaches the observer and builds
        /// the schema before the rows are filled here.
        /// </summary>
        protected virtual void OnActive()
        {
            _viewProvider.Active();
            OnRebuild();
        }

        protected virtual void OnAfterActive()
        {
            FireEvent(EventAfterActive, EventArgs.Empty);
        }

        protected virtual void OnBeforeDeactive(CancelEventArgs e)
        {
            FireEvent(EventBeforeDeactive, e);
        }

        protected virtual void OnDeactive()
        {

        }

        protected virtual void OnAfterDeactive()
        {
            FireEvent(EventAfterDeactive, EventArgs.Empty);
        }

        protected virtual void OnBeforeRebuild(CancelEventArgs e)
        {
            FireEvent(EventBeforeRebuild, e);
        }

        /// <summary>
        /// Does nothing until BuildSchema has created a table. Each record becomes one row. Fields
        /// that are null, or whose data or value is null, are left as DBNull.
        /// </summary>
        protected virtual void OnRebuild()
        {
			if (Tables.Count == 0)
			{
				return;
			}
			Tables[0].Clear();
			DataTable tmpTable = Tables[0];
			for (int i = 0; i < _viewProvider.RecordCount; i++)
			{
				IGSPRecord tmpRecord = _viewProvider[i];
				DataRow tmpRow = tmpTable.NewRow();
				for (int j = 0; j < tmpRecord.FieldCount; j++)
				{
					IGSPField tmpField = tmpRecord[j];
					if ((!tmpField.IsNull) && (!tmpField.DataIsNull) && (tmpField.Value != null))
					{
						switch (tmpField.FieldSchema.DataType)
						{
							case TGSPDataType.dtBoolean:
								tmpRow[tmpField.FieldName] = tmpField.AsBoolean;
								break;
							case TGSPDataType.dtDateTime:
								// The field holds an OLE Automation date as a double. For example,
								// 45000.5 becomes "2023-03-15 12:00:00".
								tmpRow[tmpField.FieldName] = DateTime.FromOADate(tmpField.AsFloat).ToString("yyyy-MM-dd HH:mm:ss");
								break;
							case TGSPDataType.dtBlob:
							case TGSPDataType.dtByte:
							case TGSPDataType.dtSmallInt:
							case TGSPDataType.dtLongInt:
							case TGSPDataType.dtInt64:
#if false // 005 has no unsigned 32-bit type
							case TGSPDataType.dtUInt:
#endif
							case TGSPDataType.dtDecimal:
							case TGSPDataType.dtDouble:
								tmpRow[tmpField.FieldName] = tmpField.Value;
								break;
							case TGSPDataType.dtString:
#if false // 005 has no ANSI string type
                            case TGSPDataType.dtAnsiString:
#endif
								tmpRow[tmpField.FieldName] = tmpField.AsString;
								break;

							default:
								tmpRow[tmpField.FieldName] = tmpField.Value;
								break;
						}
					}
				}
				tmpTable.Rows.Add(tmpRow);
			}
		}

        protected virtual void OnAfterRebuild()
        {
            FireEvent(EventAfterRebuild, EventArgs.Empty);
        }

        /// <summary>
        /// The owner link is dropped first. Children are disposed from a copy, because a child
        /// disposing itself may remove itself from Childs during the loop.
        /// </summary>
        protected virtual void OnDispose()
        {
            this.Owner = null;

            IGSPComponent[] childs = Childs.ToArray();
            foreach (IGSPComponent child in childs)
            {
                child.Dispose();
            }
            this.Childs.Clear();
        }

        protected virtual void OnBeforeDispose()
        {
            FireEvent(EventBeforeDispose,EventArgs.Empty);
        }

        /// <summary>
        /// Before-dispose handlers run first; the finally still runs OnDispose and sets the flag
        /// even if a handler throws, so a second Dispose call skips this block and children are not
        /// disposed twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !_isDisposed)
            {
                try
                {
                    OnBeforeDispose();
                }
                finally
                {
                    OnDispose();
                    _isDisposed = true;
                }
            }
            base.Dispose(disposing);
        }

        private bool _isDisposed;
        private bool _activing;
        private bool _deactiving;
        private bool _rebuilding;

        /// <summary>
        /// Returns early if already active or in the middle of activating. A cancelled BeforeActive
        /// leaves Actived false. If OnActive throws, Actived stays false and AfterActive is not
        /// raised.
        /// </summary>
        public void Active()
        {
            if (_activing || Actived)
            {
                return;
            }
            try
            {
                this._activing = true;
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();

                OnBeforeActive(e);
                if (e.Cancel)
                {
                    return;
                }

                OnActive();
                Actived = true;

                OnAfterActive();
            }
            finally
            {
                _activing = false;
            }
        }

        /// <summary>
        /// Mirrors Active. A cancelled BeforeDeactive leaves the state unchanged. OnDeactive does
        /// nothing, so observer attachment to the provider is left as it is.
        /// </summary>
        public void Deactive()
        {
            if (_deactiving || (!Actived))
            {
                return;
            }
            try
            {
                this._deactiving = true;
                CancelEventArgs e = new CancelEventArgs();

                OnBeforeDeactive(e);
                
                if (e.Cancel)
                {
                    return;
                }

                OnDeactive();
                Actived = false;
                OnAfterDeactive();
            }
            finally
            {
                _deactiving = false;
            }
        }

        /// <summary>
        /// Re-entrant calls and calls while inactive are ignored. AfterRebuild fires from the
        /// finally even when a handler cancels or the refill throws, so listeners always get an
        /// after for every before.
        /// </summary>
        public void Rebuild()
        {
            if (_rebuilding || (!Actived))
            {
                return;
            }
            try
            {
                this._rebuilding = true;

                CancelEventArgs e = new CancelEventArgs();

                OnBeforeRebuild(e);

                if (e.Cancel)
                {
                    return;
                }
                OnRebuild();
            }
            finally
            {
                OnAfterRebuild();
                this._rebuilding = false;
            }
        }

        #region 嵌套类:EventKey
        private class EventKey
        {
            public string Name
            {
                get;
                private set;
            }

            public EventKey(string name)
            {
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        #endregion

        /// <summary>
        /// BeginRebuild and EndRebuild share _rebuildCount with the provider rebuild handlers, so
        /// calls must be balanced. Only the outermost begin fires BeforeRebuild, and its Cancel
        /// flag is ignored.
        /// </summary>
        public void BeginRebuild()
        {
            if (_rebuildCount == 0)
            {
                OnBeforeRebuild(new CancelEventArgs());
            }
            _rebuildCount++;
        }

        /// <summary>
        /// The refill and AfterRebuild happen only when the count returns exactly to zero. An
        /// unmatched call drives it negative, and later pairs then never reach zero.
        /// </summary>
        public void EndRebuild()
        {
            _rebuildCount--;
            if (_rebuildCount == 0)
            {
                OnRebuild();
                OnAfterRebuild();
            }
        }

        private int _rebuildCount;
        #endregion
    }
}
