/*
 * Binds components to Action objects as a designer extender and keeps those actions updated while
 * the application is idle. SetAction records each component-to-action binding both in this list
 * and in the action, and makes sure a component is bound in at most one list; EndInit then
 * validates the bindings. Activation adds the list to a static set of updatable lists, and the
 * first list added hooks Application.Idle to the static UpdateActionLists. That handler walks the
 * visible controls and C1 command links of each list's container and of every open form, and asks
 * the owning list to update each bound component's action. ActionTargetDescriptionInfo caches
 * reflected properties per bound component type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using Braletor.Common;
namespace Braletor.BRITETIX.WinForm.Actions
{
    [ToolboxItem(true)]
    [ProvideProperty("Action", typeof (Component))]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(ActionList), "ActionList.bmp")]
    [DefaultProperty("Action")]
    public class ActionList : BRITETIXComponent, IExtenderProvider, ISupportInitialize
    {
        #region 静态成员
        /// <summary>
        /// Minimum gap in milliseconds between two runs of UpdateActionLists; it is converted to
        /// ticks and compared with lastUpdateTick.
        /// </summary>
        public static int UPDATEINTERVAL = 100;
        /// <summary>
        /// Lists that are both enabled and active. UpdateActionLists walks their containers, and
        /// Application.Idle stays hooked only while this set is non-empty.
        /// </summary>
        private static List<ActionList> _allowUpdateActionLists = new List<ActionList>();
        /// <summary>
        /// Holds every constructed list until it is disposed. SetAction searches all of them so
        /// that a component is unbound from any other list before being bound here.
        /// </summary>
        private static List<ActionList> _allActionLists = new List<ActionList>();
        /// <summary>
        /// DateTime ticks of the last UpdateActionLists run, shared by all lists.
        /// </summary>
        private static long lastUpdateTick = 0;
        #endregion



        #region 成员
        private bool _updating;
        private ImageList _imageList;
        /// <summary>
        /// Maps each extended component to its action. A component appears as a key at most once,
        /// because SetAction removes any earlier binding first.
        /// </summary>
        private Dictionary<Component, Action> _targets;
        private bool _initializing;
        /// <summary>
        /// One reflected-property cache per target type, filled lazily by SetAction and shared by
        /// all targets of that type.
        /// </summary>
        private Dictionary<Type, ActionTargetDescriptionInfo> _typesDescription;
        private ContainerControl _containerControl;
        private bool _enabled = true;
        private static List<ActionList> _actionListCache;
        private long _lastUpdateTick;
        #endregion
        #region 事件
        /// <summary>
        /// 在动作实际更新前会触发该事件
        /// 此事件最大的用途是预更新动作，用户可以通过此事件决定是否要更新该动作
        /// </summary>
        public event EventHandler<ActionEventArgs> Update;
        #endregion
        #region 属性

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Control ActiveControl
        {
            get
            {
                return FindActiveControl(ContainerControl);
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolTip ToolTip
        {
            get;
            private set;
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<Type, ActionTargetDescriptionInfo> TypesDescription { get { return _typesDescription; } }
        [Browsable(true), DefaultValue(10), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int UpdateInterval { get; set; }
        [Browsable(true)]
        [Description("获取或设置图像列表")]
        public ImageList ImageList
        {
            get
            {
                return _imageList;
            }
            set
            {
                if (_imageList != value)
                {
                    _imageList = value;
                    UpdateAllActionImages();

                }
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Outside design mode, a change refreshes each action's enabled and checked state.
                // It also adds the list to the idle update set or removes it, depending on whether
                // the list is active as well.
                if (_enabled != value)
                {
                    _enabled = value;
                    if (!DesignMode)
                    {
                        RefreshAllActionState();
                        RefreshAllowActionList(this.Actived);
                    }
                }
            }
        }
        [System.ComponentModel.Editor("Braletor.BRITETIX.Design.ActionCollectionEditor,Braletor.BRITETIX.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActionCollection Actions { get; private set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ContainerControl ContainerControl
        {
            // An explicitly set container wins. Otherwise, only in design mode, the designer's
            // root component is used if it is a ContainerControl; at run time the result is null.
            get
            {
                if (_containerControl != null)
                {
                    return _containerControl;
                }
                if (DesignMode)
                {
                    if (Site != null)
                    {
                        IDesignerHost service = Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                        if (service != null)
                        {
                            IComponent rootComponent = service.RootComponent;
                            if (rootComponent is ContainerControl)
                            {
                                return (ContainerControl)rootComponent;
                            }
                        }
                    }
                }
                return null;
            }
            set
            {
                if (_containerControl != value)
                {
                    _containerControl = value;
                }
            }
        }
        #endregion
        #region 内部控件
        internal Dictionary<object, bool> ActionControls = new Dictionary<object, bool>();
        #endregion
        public ActionList()
        {
            Actions = new ActionCollection(this);
            UpdateInterval = 10;
            _enabled = true;
            ToolTip = new ToolTip();
            _targets = new Dictionary<Component, Action>();
            _typesDescription = new Dictionary<Type, ActionTargetDescriptionInfo>();
            // Each instance registers itself in the static list of all lists, and OnDispose undoes
            // this.
            _allActionLists.Add(this);
        }
        protected override void OnBeforeActive(System.ComponentModel.CancelEventArgs e)
        {
            // Runs the base handling first, then activates each action, ahead of OnActive.
            base.OnBeforeActive(e);
            foreach (Action action in this.Actions)
            {
                action.Active();
            }
        }
        protected override void OnActive()
        {
            base.OnActive();
            // Hooking visibility lets the container's Visible state drive the list's enabled flag.
            // OnDeactive can detach with a new delegate because delegates with the same target and
            // method compare equal.
            ContainerControl.VisibleChanged += new EventHandler(OnContainerControlVisibleChanged);
            RefreshAllowActionList(true);
        }

        void OnContainerControlVisibleChanged(object sender, EventArgs e)
        {
            // The enabled flag follows the container's visibility directly, without going through
            // the Enabled setter. Action states are refreshed and update-set membership is
            // rechecked only when the container becomes visible.
            _enabled = ContainerControl.Visible;
            if(_enabled&&!DesignMode)
            {
                RefreshAllActionState();
                RefreshAllowActionList(this.Actived);
            }
        }

        protected override void OnDeactive()
        {
            base.OnDeactive();
            ContainerControl.VisibleChanged -= new EventHandler(OnContainerControlVisibleChanged); 
            RefreshAllowActionList(false);
        }
        /// <summary>
        /// Deactivates each action after the base handling; OnDeactive then takes the list out of
        /// the update set.
        /// </summary>
        protected override void OnBeforeDeactive(CancelEventArgs e)
        {
            base.OnBeforeDeactive(e);
            foreach (Action action in this.Actions)
            {
                action.Deactive();
            }
        }
        private void OnApplicationIdle(object sender, EventArgs e)
        {
            if (_updating || !_enabled)
                return;
            try
            {
                if (ContainerControl != null)
                {
                    if (!ContainerControl.Enabled)
                        return;
                }
                _updating = true;
                if (TimeSpan.FromMilliseconds(this.UpdateInterval).Ticks > DateTime.Now.Ticks - _lastUpdateTick)
                    return;
                ActionControls.Clear();
                foreach (Action action in this.Actions)
                {
                    if (action.ShouldUpdate())
                    {
                        UpdateAction(action);
                    }
                }
            }
            catch (Exception exception)
            {
                Application.OnThreadException(exception);
            }
            finally
            {
                this._lastUpdateTick = DateTime.Now.Ticks;
                _updating = false;
                ActionControls.Clear();
            }

        }

        /// <summary>
        /// Any Update subscriber can set Cancel to skip this action; with no subscribers the action
        /// is always updated. The static idle walk calls this for each bound component it reaches.
        /// </summary>
        public void UpdateAction(Action action)
        {
            bool cancel = false;
            if (Update != null)
            {
                ActionEventArgs args = new ActionEventArgs(action);
                Update(this, args); 
                cancel = args.Cancel;
            }
            if (!cancel)
            {
                action.Update();
            }
        }
        private void UpdateAllActionImages()
        {
            foreach (Action action in this.Actions)
            {
                action.InternalUpdateImage();
            }
        }
        private void RefreshAllActionState()
        {
            foreach (Action action in this.Actions)
            {
                action.RefreshEnabledCheckState();
            }
        }
        /// <summary>
        /// Recurses while the active control is itself a container, so a focused text box inside a
        /// user control is returned rather than the user control. A null container gives null, and
        /// the result is also null when nothing has focus.
        /// </summary>
        private Control FindActiveControl(ContainerControl containerControl)
        {
            if (containerControl == null)
                return null;
            if (containerControl.ActiveControl is ContainerControl)
            {
                return FindActiveControl((ContainerControl)containerControl.ActiveControl);
            }
            return containerControl.ActiveControl;
        }




        #region IExtenderProvider Members

        /// <summary>
        /// Offers the Action property only for components whose type is, or derives from, one of
        /// the types that ActionAdapterProvider lists as supported.
        /// </summary>
        bool IExtenderProvider.CanExtend(object extendee)
        {
            Type type = extendee.GetType();
            foreach (Type supportType in GetSupportedTypes())
            {
                if (supportType.IsAssignableFrom(type))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Virtual so that a derived list can narrow or widen the set of extendable types.
        /// </summary>
        protected virtual Type[] GetSupportedTypes()
        {
            return ActionAdapterProvider.Instance.SupportedTypes;
        }
        [DefaultValue(null)]
        public Action GetAction(Component extendee)
        {
            Action action;
            if (_targets.TryGetValue(extendee, out action))
            {
                return action;
            }
            return null;
        }
        /// <summary>
        /// Ownership checks are skipped while the designer loads between BeginInit and EndInit,
        /// where Validate checks the bindings instead. Example: a button bound to action A in list
        /// L1, then set to B on L2, is removed from A and L1 and added to L2 and B; setting A again
        /// on L1 returns at once. A null action only removes an existing binding.
        /// </summary>
        public void SetAction(Component extendee, Action action)
        {
            if (!_initializing)
            {
                if (extendee == null)
                {
                    throw new ArgumentNullException("extendee");
                }
                // An action whose ActionList is null may be bound here, as may one already owned
                // by this list.
                if ((action != null) && (!ReferenceEquals(action.ActionList, this) && (action.ActionList != null)))
                {
                    throw new ArgumentException("The Action you selected is owned by another ActionList");
                }
            }
            Action item;
            // The search stops at the first list holding the component, which is enough because a
            // component is bound in only one list at a time.
            foreach (ActionList list in _allActionLists)
            {
                if (list._targets.TryGetValue(extendee, out item))
                {
                    if (ReferenceEquals(item, action))
                    {
                        return;
                    }
                    list._targets[extendee].InternalRemoveTarget(extendee);
                    list._targets.Remove(extendee);
                    break;
                }
            }
            if (action != null)
            {
                // The type's property cache is built once per type, on its first binding.
                if (!_typesDescription.ContainsKey(extendee.GetType()))
                {
                    _typesDescription.Add(extendee.GetType(), new ActionTargetDescriptionInfo(extendee.GetType()));
                }
                _targets.Add(extendee, action);
                action.InternalAddTarget(extendee);
            }

        }
        #endregion

        #region ISupportInitialize Members

        public void BeginInit()
        {
            this._initializing = true;
        }

        /// <summary>
        /// At run time, checks the bindings deferred during initialization and then refreshes each
        /// action's enabled and checked state.
        /// </summary>
        public void EndInit()
        {
            this._initializing = false;
            if (!DesignMode)
            {
                Validate();
                RefreshAllActionState();
            }
        }
        /// <summary>
        /// Throws if any bound action is missing from Actions or reports a different owning list.
        /// </summary>
        private void Validate()
        {
            foreach (Action action in _targets.Values)
            {
                if (!Actions.Contains(action) || !ReferenceEquals(action.ActionList, this))
                {
                    throw new InvalidOperationException("Action owned by another action list or invalid Action.ActionList");
                }
            }
        }
        #endregion

        protected override void OnDispose()
        {
            // Leaves the global list before deactivating, so that SetAction on other lists no
            // longer finds this list's bindings.
            _allActionLists.Remove(this);
            Deactive();
            base.OnDispose();
        }
        /// <summary>
        /// Same lookup as GetAction; the static walk uses it to find which list owns a component.
        /// </summary>
        public Action GetTargetAction(Component target)
        {
            Action action;
            if (this._targets.TryGetValue(target, out action))
            {
                return action;
            }
            return null;
        }
        /// <summary>
        /// false,wiil remove; ture,will add
        /// </summary>
        /// <param name="actived"></param>
        private void RefreshAllowActionList(bool actived)
        {
            // isExistUpdate records whether Idle was hooked before this change. The handler is
            // therefore attached when the set goes from empty to non-empty and detached when the
            // set becomes empty. Example: with two active lists, deactivating one leaves Count at
            // 1 and Idle stays hooked; deactivating the second drops Count to 0 and unhooks Idle.
            bool isExistUpdate = _allowUpdateActionLists.Count > 0;
            if (_enabled && actived != false && !_allowUpdateActionLists.Contains(this))
            {
                _allowUpdateActionLists.Add(this);
            }
            else if (!_enabled || !actived)
            {
                _allowUpdateActionLists.Remove(this);
            }
            if (!isExistUpdate && _allowUpdateActionLists.Count > 0)
            {
                Application.Idle += UpdateActionLists;
            }
            else if (isExistUpdate && _allowUpdateActionLists.Count == 0)
            {
                Application.Idle -= UpdateActionLists;
            }
        }
        #region 静态方法
        private static ContainerControl GetContainerControl(ActionList al)
        {
            if (al == null)
            {
                throw new ArgumentNullException("al is null");
            }
            return al.ContainerControl;
        }
        public static void UpdateActionLists(object sender, EventArgs e)
        {
            // Returns early when less than UPDATEINTERVAL has passed since the last run, unless
            // the clock now reads earlier than lastUpdateTick, in which case the run goes ahead.
            // Example: at 100 ms, an Idle call 40 ms after the last run is skipped.
            if (TimeSpan.FromMilliseconds(ActionList.UPDATEINTERVAL).Ticks > DateTime.Now.Ticks - lastUpdateTick)
            {
                DateTime now = DateTime.Now;
                if (now.Ticks > lastUpdateTick)
                {
                    return;
                }
            }
            try
            {
                // Collects lists in the order their bound components are met during the walk; the
                // static UpdateAction appends to it.
                _actionListCache = new List<ActionList>();
                // Walks the containers of the active lists plus every open form. A form can appear
                // twice if it is also a list's container.
                List<ContainerControl> containerControls = _allowUpdateActionLists.ConvertAll<ContainerControl>(GetContainerControl);
                foreach (Form containerControl in Application.OpenForms)
                {
                    containerControls.Add(containerControl);
                }
                foreach (ContainerControl containerControl in containerControls)
                {
                    if (containerControl.Visible)
                    {
                        UpdateControlActionState(containerControl);
                    }
                }
                // Lists that updated nothing are appended after those that did. The set keeps
                // every member but is reordered by first use.
                foreach (ActionList item in _allowUpdateActionLists)
                {
                    if (!_actionListCache.Contains(item))
                    {
                        _actionListCache.Add(item);

                    }
                }
                _allowUpdateActionLists = _actionListCache;
            }
            finally
            {
                // Stamped in finally so that a run which throws still restarts the interval.
                lastUpdateTick = DateTime.Now.Ticks;
            }
        }

        /// <summary>
        /// Only the first list in the set that binds the component updates it, and that list is
        /// recorded in the cache.
        /// </summary>
        private static void UpdateAction(Component component)
        {
            Action action;
            foreach (ActionList actionList in _allowUpdateActionLists)
            {
                action = actionList.GetTargetAction(component);
                if (action != null)
                {
                    actionList.UpdateAction(action);
                    if (!_actionListCache.Contains(actionList))
                    {
                        _actionListCache.Add(actionList);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Recursive walk over components. A C1 command link resolves to its command; if the
        /// command is visible it is updated, then the walk descends into its visible context menu
        /// and, for a menu command, into its sub-links. A toolbar descends into its links. Any
        /// other component is updated when an adapter exists for its type and its Visible property
        /// is true, and controls then recurse into their children.
        /// </summary>
        private static void UpdateControlActionState(Component component)
        {
            if (component == null)
                return;
            if (component is C1.Win.C1Command.C1CommandLink)
            {
                C1.Win.C1Command.C1Command command = (component as C1.Win.C1Command.C1CommandLink).Command;
                if (!command.Visible)
                    return;
                UpdateAction(command);
                if (command.C1ContextMenu != null && command.C1ContextMenu.Visible)
                {
                    foreach (C1.Win.C1Command.C1CommandLink item in (command.C1ContextMenu as C1.Win.C1Command.C1CommandMenu).CommandLinks)
                    {
                        UpdateControlActionState(item);
                    }
                }
                if (command is C1.Win.C1Command.C1CommandMenu)
                {
                    foreach (C1.Win.C1Command.C1CommandLink item in (command as C1.Win.C1Command.C1CommandMenu).CommandLinks)
                    {
                        UpdateControlActionState(item);
                    }
                }
            }
            else if (component is C1.Win.C1Command.C1ToolBar)
            {
                foreach (C1.Win.C1Command.C1CommandLink item in (component as C1.Win.C1Command.C1ToolBar).CommandLinks)
                {
                    UpdateControlActionState(item);
                }
            }
            else
            {
                if (ActionAdapterProvider.Instance.Contains(component.GetType()))
                {
                    // The cast expects the registered type to expose a bool Visible property; it
                    // is read by reflection because supported types need not be Controls.
                    PropertyInfo visibleProp = component.GetType().GetProperty("Visible");
                    if ((bool)visibleProp.GetValue(component, null))
                        UpdateAction(component);
                }
                Control control = component as Control;
                // Children are skipped when the control is disposed or its window is not visible.
                // Reading Handle creates the window if it does not exist yet.
                if (control == null || control.IsDisposed || !Braletor.Common.Win32.IsWindowVisible(control.Handle))
                    return;
                foreach (Component childComponent in control.Controls)
                {
                    UpdateControlActionState(childComponent);
                }
            }

        }
        #endregion
    }
    public class ActionTargetDescriptionInfo
    {
        public Type TargetType { get; private set; }
        private Dictionary<string, System.Reflection.PropertyInfo> _properties;
        /// <summary>
        /// Indexes every public property by name. Dictionary.Add throws if two of the type's public
        /// properties share a name.
        /// </summary>
        public ActionTargetDescriptionInfo(Type targetType)
        {
            this._properties = new Dictionary<string, System.Reflection.PropertyInfo>();
            this.TargetType = targetType;
            PropertyInfo[] propertyInfoArray = targetType.GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfoArray)
            {
                this._properties.Add(propertyInfo.Name, propertyInfo);
            }
        }

        /// <summary>
        /// Checks only the property name; the target argument is not consulted.
        /// </summary>
        internal bool Contains(string propertyName, object target)
        {
            return this._properties.ContainsKey(propertyName);
        }

        /// <summary>
        /// A name with no cached property is ignored without an error.
        /// </summary>
        internal void SetValue(string propertyName, object target, object value)
        {
            if (this._properties.ContainsKey(propertyName))
            {
                this._properties[propertyName].SetValue(target, value, null);
            }
        }

        /// <summary>
        /// Returns null both for an unknown name and for a property whose value is null.
        /// </summary>
        internal object GetValue(string propertyName, object source)
        {
            if (this._properties.ContainsKey(propertyName))
            {
                return this._properties[propertyName].GetValue(source, null);
            }
            else
            {
                return null;
            }
        }
    }
}
