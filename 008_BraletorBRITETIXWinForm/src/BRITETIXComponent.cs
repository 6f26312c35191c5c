/*
 * Base component with a guarded activation lifecycle, rebuild notifications, an owner/child tree
 * and disposal that cascades to children. Active, Deactive and Rebuild each raise a cancellable
 * Before event, call a virtual hook, then raise an After event, with a flag that makes reentrant
 * calls return early. Events are stored in the Component's EventHandlerList under static EventKey
 * objects, and AddEventHandler will not add the same delegate twice. Setting Owner moves the
 * component between owners' Childs collections. Dispose raises BeforeDispose, detaches from the
 * owner and disposes each child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;


namespace Braletor.BRITETIX.WinForm
{
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class BRITETIXComponent : Component, IGSPComponent
    {
        /// <summary>
        /// Each key is a distinct instance compared by reference, so handlers under one key are
        /// never reached through another; ToString returns the name.
        /// </summary>
        private class EventKey
        {
            public string Name
            {
                get;
                private set;
            }

            public EventKey(string name)
            {
                this.Name = name;
            }

            public override string ToString()
            {
                return this.Name;
            }
        }

        // Events
        public static readonly object EventBeforeActive = new EventKey("BeforeActive");
        public static readonly object EventAfterActive = new EventKey("AfterActive");
        public static readonly object EventBeforeDeactive = new EventKey("BeforeDeactive");
        public static readonly object EventAfterDeactive = new EventKey("AfterDeactive");
        public static readonly object EventBeforeRebuild = new EventKey("BeforeRebuild");
        public static readonly object EventAfterRebuild = new EventKey("AfterRebuild");
        public static readonly object EventBeforeDispose = new EventKey("BeforeDispose");
        /// <summary>
        /// Lets the BeforeDispose and OnDispose sequence run at most once.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Reentrancy guards for Active, Deactive and Rebuild; each is set for the length of its
        /// call and cleared in finally.
        /// </summary>
        private bool _activing;
        private bool _deactiving;
        private bool _rebuilding;
        /// <summary>
        /// Nesting depth of BeginRebuild and EndRebuild pairs.
        /// </summary>
        private int _rebuildCount;



        private string _name;
        /// <summary>
        /// Explicitly assigned owner; the Owner getter falls back to the designer root when this is
        /// null.
        /// </summary>
        private IGSPComponent _owner;
        
        /// <summary>
        /// 用户扩展对象
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Tag { get; set; }


        /// <summary>
        /// event list
        /// </summary>
        public EventHandlerList EventManager
        {
            get
            {
                // Exposes Component's protected Events list, the same store that AddEventHandler
                // and FireEvent use.
                return this.Events;
            }
        }

        #region 开始组件/结束激活

        public bool Activing
        {
            get
            {
                // True only while Active is running.
                return this._activing;
            }
        }

        /// <summary>
        /// before active
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeActive
        {
            add
            {
                // Every event accessor goes through AddEventHandler, so subscribing the same
                // delegate twice registers it once.
                this.AddEventHandler(EventBeforeActive, value);
            }
            remove
            {
                this.RemoveEventHandler(EventBeforeActive, value);
            }
        }

        /// <summary>
        /// after active
        /// </summary>
        public event EventHandler AfterActive
        {
            add
            {
                this.AddEventHandler(EventAfterActive, value);
            }
            remove
            {
                this.RemoveEventHandler(EventAfterActive, value);
            }
        }

        /// <summary>
        /// before deactive
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeDeactive
        {
            add
            {
                this.AddEventHandler(EventBeforeDeactive, value);
            }
            remove
            {
                this.RemoveEventHandler(EventBeforeDeactive, value);
            }
        }

        /// <summary>
        /// Occurs after the component is deactivated
        /// </summary>
        public event EventHandler AfterDeactive
        {
            add
            {
                this.AddEventHandler(EventAfterDeactive, value);
            }
            remove
            {
                this.RemoveEventHandler(EventAfterDeactive, value);
            }
        }

        /// <summary>
        /// before rebuild
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeRebuild
        {
            add
            {
                this.AddEventHandler(EventBeforeRebuild, value);
            }
            remove
            {
                this.RemoveEventHandler(EventBeforeRebuild, value);
            }
        }

        /// <summary>
        /// after rebuild
        /// </summary>
        public event EventHandler AfterRebuild
        {
            add
            {
                this.AddEventHandler(EventAfterRebuild, value);
            }
            remove
            {
                this.RemoveEventHandler(EventAfterRebuild, value);
            }
        }

        /// <summary>
        /// before dispose
        /// </summary>
        public event EventHandler BeforeDispose
        {
            add
            {
                this.AddEventHandler(EventBeforeDispose, value);
            }
            remove
            {
                this.RemoveEventHandler(EventBeforeDispose, value);
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// constructor
        /// </summary>
        public BRITETIXComponent()
        {
            // Every instance gets its own collection, so FindComponent and OnDispose can rely on
            // it.
            this.Childs = new BRITETIXComponentCollection(this);
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner"> 组件拥有者 </param>
        public BRITETIXComponent(IGSPComponent owner)
            : this()
        {
            // Assigning through the setter also adds this component to the owner's Childs.
            this.Owner = owner;
        }

        #endregion


        #region event

        /// <summary>
        /// add event handler
        /// </summary>
        /// <param name="key"></param>
        /// <param name="handler"></param>
        protected void AddEventHandler(object key, Delegate handler)
        {
            // A delegate equal to one already in the invocation list (same method and target) is
            // skipped; any other delegate is combined as usual.
            Delegate eventHandler = this.Events[key];
            if (eventHandler != null)
            {
                Delegate[] handlers = ((MulticastDelegate)eventHandler).GetInvocationList();
                foreach (Delegate h in handlers)
                {
                    if (h == handler)
                    {
                        return;
                    }
                }
            }
            this.Events.AddHandler(key, handler);
        }

        /// <summary>
        /// remove event handler
        /// </summary>
        /// <param name="key"></param>
        /// <param name="handler"></param>
        protected void RemoveEventHandler(object key, Delegate handler)
        {
            this.Events.RemoveHandler(key, handler);
        }

        /// <summary>
        /// fired specified event
        /// </summary>
        /// <param name="key"> 事件的标示符key </param>
        /// <param name="e"> EventArgs instance </param>
        protected void FireEvent(object key, EventArgs e)
        {
            Delegate eventHandler = this.Events[key];
            if (eventHandler != null)
            {
                // DynamicInvoke calls the subscribers in order with this component as sender. A
                // handler's exception arrives wrapped in TargetInvocationException. Because every
                // handler gets the same CancelEventArgs, any of them can set Cancel for the
                // caller.
                eventHandler.DynamicInvoke(new object[] { this, e });
            }
        }

        /// <summary>
        /// on before active
        /// </summary>
        /// <param name="e"> CancelEventArgs instance </param>
        protected virtual void OnBeforeActive(CancelEventArgs e)
        {
            this.FireEvent(EventBeforeActive, e);
        }
        /// <summary>
        /// on active
        /// </summary>
        protected virtual void OnActive()
        {

        }
        /// <summary>
        /// on after active
        /// </summary>
        protected virtual void OnAfterActive()
        {
            this.FireEvent(EventAfterActive, EventArgs.Empty);
        }

        /// <summary>
        /// on before deactive
        /// </summary>
        /// <param name="e"> CancelEventArgs instance </param>
        protected virtual void OnBeforeDeactive(CancelEventArgs e)
        {
            this.FireEvent(EventBeforeDeactive, e);
        }
        /// <summary>
        /// on deactive
        /// </summary>
        protected virtual void OnDeactive()
        {

        }
        /// <summary>
        /// on after deactive
        /// </summary>
        protected virtual void OnAfterDeactive()
        {
            this.FireEvent(EventAfterDeactive, EventArgs.Empty);
        }

        /// <summary>
        /// on before rebuild
        /// </summary>
        /// <param name="e"> CancelEventArgs intance </param>
        protected virtual void OnBeforeRebuild(CancelEventArgs e)
        {
            this.FireEvent(EventBeforeRebuild, e);
        }

        /// <summary>
        /// on rebuild
        /// </summary>
        protected virtual void OnRebuild()
        {

        }
        /// <summary>
        /// on after rebuild
        /// </summary>
        protected virtual void OnAfterRebuild()
        {
            this.FireEvent(EventAfterRebuild, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches from the owner first, then disposes the children and empties Childs.
        /// </summary>
        protected virtual void OnDispose()
        {
            this.Owner = null;

            // A snapshot is used because a child's disposal may change Childs: a BRITETIXComponent
            // child removes itself by setting its Owner to null.
            IGSPComponent[] childs = Childs.ToArray();
            foreach (IGSPComponent child in childs)
            {
                child.Dispose();
            }

            this.Childs.Clear();
        }
        /// <summary>
        /// on before dispose
        /// </summary>
        protected virtual void OnBeforeDispose()
        {
            this.FireEvent(EventBeforeDispose, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // OnDispose runs even when a BeforeDispose handler throws, and the flag is set after
            // it, so a second Dispose skips both steps. base.Dispose runs on every call.
            if (disposing && !this._isDisposed)
            {
                try
                {
                    this.OnBeforeDispose();
                }
                finally
                {
                    this.OnDispose();
                    this._isDisposed = true;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 是否处于设计模式
        /// </summary>
        protected bool DesignMode
        {
            get
            {
                // Hides Component.DesignMode and answers from LicenseManager's current usage mode
                // rather than from the site.
                return LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Designtime;
            }
        }


        #region Properties
        /// <summary>
        /// 获取或设置激活状态
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("BRITETIX"), Description("获取或设置激活状态"), DefaultValue(false)]
        public virtual bool ActiveState
        {
            get
            {
                return this.Actived;
            }
            // Routes to Active or Deactive. If BeforeActive is cancelled, the value read back
            // stays false.
            set
            {
                if (value)
                {
                    this.Active();
                }
                else
                {
                    this.Deactive();
                }
            }
        }

        /// <summary>
        /// 指示当前是否处于激活状态
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Actived
        {
            // Changed only by Active and Deactive, and only after their Before event was not
            // cancelled.
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// 组件名称
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Name
        {
            get
            {
                string name = this._name;
                // Falls back to Site.Name when no name was set, and returns an empty string rather
                // than null.
                if (string.IsNullOrEmpty(name) && Site != null)
                {
                    name = Site.Name;
                }

                return name ?? string.Empty;
            }
            set
            {
                this._name = value;
            }
        }


        /// <summary>
        /// 组件拥有组件
        /// </summary>
        public IGSPComponent Owner
        {

            get
            {

                IGSPComponent owner = this._owner;

                // With no explicit owner, a sited component reports the designer host's root as
                // its owner when that root is an IGSPComponent other than itself. This fallback is
                // not added to the root's Childs.
                if (owner == null && Site != null)
                {

                    IDesignerHost designerHost = Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

                    if (designerHost != null)
                    {

                        IGSPComponent componentRoot = designerHost.RootComponent as IGSPComponent;

                        if (componentRoot != null && componentRoot != this)
                            owner = componentRoot;

                    }

                }

                return owner;

            }

            set
            {

                // Compares with the stored owner, not with the getter's designer fallback.
                if (value == this._owner)

                    return;

                // The component leaves the old owner's Childs before joining the new one's, so
                // this setter keeps it in at most one owner's Childs.
                if (this._owner != null)
                    this._owner.Childs.Remove(this);

                if (value != null)
                    value.Childs.Add(this);


                this._owner = value;

            }
        }

        /// <summary>
        /// 组件下子组件集合
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BRITETIXComponentCollection Childs { get; private set; }


        /// <summary>
        /// 在组件的Childs中查找指定名称的组件
        /// </summary>
        /// <param name="name">组件名称</param>
        /// <returns>名称相同返回组件，反之返回null；</returns>
        public IGSPComponent FindComponent(string name)
        {
            foreach (IGSPComponent component in this.Childs)
            {
                // Searches direct children only, ignoring case with ordinal comparison; the first
                // match is returned.
                if (string.Equals(component.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// 激活组件
        /// </summary>
        public void Active()
        {
            if (this._activing || this.Actived)
            {
                return;
            }
            try
            {
                // Set before BeforeActive, so a BeforeActive handler that calls Active again
                // returns at the guard above.
                this._activing = true;

                CancelEventArgs e1 = new CancelEventArgs(false);

                this.OnBeforeActive(e1);

                // A cancel leaves Actived false, and finally still clears _activing, so Active can
                // be called again later.
                if (e1.Cancel)
                {
                    return;
                }

                // OnActive runs while Actived is still false; AfterActive fires only after the
                // flag is set.
                this.OnActive();

                this.Actived = true;

                this.OnAfterActive();
            }
            finally
            {
                this._activing = false;
            }
        }

        /// <summary>
        /// 取消组件激活
        /// </summary>
        public void Deactive()
        {
            // Mirrors Active: returns at once when the component is not active or is already
            // deactivating.
            if (this._deactiving || !this.Actived)
            {
                return;
            }
            try
            {
                this._deactiving = true;

                CancelEventArgs e1 = new CancelEventArgs(false);

                this.OnBeforeDeactive(e1);

                if (e1.Cancel)
                {
                    return;
                }

                this.OnDeactive();

                this.Actived = false;

                this.OnAfterDeactive();
            }
            finally
            {
                this._deactiving = false;
            }

        }

        /// <summary>
        /// 重构
        /// </summary>
        public void Rebuild()
        {
            // Runs only while active. AfterRebuild is raised in finally, so it fires even when
            // BeforeRebuild is cancelled or OnRebuild throws.
            if (this._rebuilding || !this.Actived)
            {
                return;
            }
            try
            {
                this._rebuilding = true;

                CancelEventArgs e1 = new CancelEventArgs(false);

                this.OnBeforeRebuild(e1);

                if (e1.Cancel)
                {
                    return;
                }

                OnRebuild();
            }
            finally
            {
                this.OnAfterRebuild();

                this._rebuilding = false;
            }
        }

        /// <summary>
        /// 开始重构
        /// </summary>
        public void BeginRebuild()
        {
            // For example, Begin, Begin, End, End raises BeforeRebuild once on the first call and
            // OnRebuild plus AfterRebuild once on the last. Cancel on these args is not read, and
            // Actived and _rebuilding are not checked here.
            if (this._rebuildCount == 0)
            {
                this.OnBeforeRebuild(new CancelEventArgs());
            }
            this._rebuildCount++;
        }

        /// <summary>
        /// 结束重构
        /// </summary>
        public void EndRebuild()
        {
            // Decrements before testing, so the rebuild runs on the call that brings the count
            // back to zero; this lines up only when every call is paired with a BeginRebuild.
            this._rebuildCount--;
            if (this._rebuildCount == 0)
            {
                this.OnRebuild();
                this.OnAfterRebuild();
            }
        }
    }
}
