/*
 * Action keeps one set of UI state (text, check state, enabled, image, shortcut text, visibility,
 * tool tip) and pushes each change to every registered target component. It writes each value
 * through that target's IActionAdapter and the owning ActionList's TypesDescription. Targets join
 * and leave through InternalAddTarget and InternalRemoveTarget, which attach or detach the
 * action's Click and CheckedChanged handlers on the adapter. A click or shortcut runs Execute: it
 * calls Update, checks Enabled, lets ActionHandlerProvider handlers cancel, runs the target hook
 * and the Executing event, then calls AfterExecute on the handlers. While the action writes to a
 * target, WorkingState is Driving, so events that the write raises on the target are not fed back
 * into the action.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using C1.Win.C1Command;
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Braletor.Common;
using System.Reflection;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 对一些不同的UI组件（Button，MenuItem，ToolBarButton）进行统一操作的类。
    /// </summary>
    [ToolboxItem(false)]
    [ToolboxBitmap(typeof(Action), "Action.bmp")]
    [DefaultEvent("Execute")]
    [DefaultProperty("Text")]
    [DesignTimeVisible(false)]
    public class Action : BRITETIXComponent
    {

        /// <summary>
        /// Listening means target events are acted on. Driving is set only by UpdateTargetProperty
        /// while it writes to a target, and during that time HandleClick and
        /// HandleCheckStateChanged ignore incoming events.
        /// </summary>
        protected enum ActionWorkingState
        {
            Listening,
            Driving
        }

        // Private fields
        private int _imageIndex = -1;
        private string _text;
        private CheckState _checkState;
        private bool _enabled;
        private Image _image;
        /// <summary>
        /// Targets in the order they were added; UpdateAllTargets and ShouldUpdate walk this list.
        /// </summary>
        private List<Component> _targets;        //Action内管理的ActionTarget
        /// <summary>
        /// Adapters are created lazily by GetTargetAdapter and dropped by RemoveTargetAdapter, one
        /// per target component.
        /// </summary>
        private Dictionary<Component, IActionAdapter> _targetAdapters = new Dictionary<Component, IActionAdapter>();//ActionTarget对应的适配器
        private ActionList _actionList;     //父ActionList
        private bool _checkOnClick;
        private Keys _shortcutKeys;
        private bool _visible;
        private string _toolTipText;
        /// <summary>
        /// Kept in fields so RemoveHandler unsubscribes the very delegate instances that AddHandler
        /// subscribed.
        /// </summary>
        private EventHandler _clickEventHandler;
        private EventHandler _checkStateChangedEventHandler;



        /// <summary>
        /// Action执行时触发
        /// </summary>
        [Browsable(true)]
        [Description("Action执行时触发")]
        [Category("Action")]
        public event EventHandler Executing;


        /// <summary>
        /// Action更新状态时触发
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Action更新状态时触发")]
        public event EventHandler Updating;

        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public Action() : this(null)
        {
        }

        /// <summary>
        /// 有ActionList构造函数
        /// </summary>
        /// <param name="ownerList">外部ActionList容器</param>
        public Action(ActionList ownerList)
        {
            this._targets = new List<Component>();
            this._enabled = true;
            this._text = string.Empty;
            // WorkingState must start as Listening, or clicks and check changes from targets would
            // be ignored.
            this.WorkingState = ActionWorkingState.Listening;
            this._shortcutKeys = Keys.None;
            this._toolTipText = string.Empty;
            this._visible = true;
            // The setter only stores the reference; ActionCollection also assigns it when the
            // action is inserted into a list.
            this.ActionList = ownerList;
            this._clickEventHandler = new EventHandler(this.OnTargetClick);
            this._checkStateChangedEventHandler = new EventHandler(this.OnTargetCheckStateChanged);
            // Both auto flags default to true, so Execute and Update return true even with no
            // Executing or Updating subscriber.
            this.AutoExecuteTarget = true;
            this.AutoUpdateTarget = true;
        }

        #region Properties

        /// <summary>
        /// When true, Execute calls ExecuteTarget (the OnExecuteTarget hook) before raising
        /// Executing, and Execute returns true regardless of subscribers.
        /// </summary>
        [Category("Action")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public bool AutoExecuteTarget { get; set; }


        /// <summary>
        /// When true, Update calls UpdateTarget (the OnUpdateTarget hook) before raising Updating,
        /// and Update returns true regardless of subscribers.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DefaultValue(true)]
        [Category("Action")]
        public bool AutoUpdateTarget { get; set; }
        #endregion



        /// <summary>
        /// The parent list supplies the Enabled gate, the ImageList, the ToolTip, the
        /// TypesDescription used to read and write target properties, and the ActionControls
        /// visibility cache. Without it UpdateTargetProperty writes nothing and ShouldUpdate
        /// returns false.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActionList ActionList
        {
            get
            {
                return this._actionList;
            }
            set
            {
                if (this._actionList != value)
                {
                    this._actionList = value;
                }
            }
        }


        [Localizable(true)]
        [Description("获取或设置显示文本")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("Action")]
        [UpdatableProperty(ActionProperties.Text)]
        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                // Only a changed value is pushed, so assigning the current text leaves the targets
                // untouched; the other property setters follow the same rule.
                if (this._text != value)
                {
                    this._text = value;
                    this.UpdateAllTargets(ActionProperties.Text, value);
                }
            }
        }


        /// <summary>
        /// 选中状态
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("Action")]
        [Description("获取或设置是否选中")]
        public bool Checked
        {
            get
            {
                // Indeterminate also reads as checked, because every state other than Unchecked
                // returns true.
                return this._checkState != CheckState.Unchecked;
            }
            set
            {
                if (value != this.Checked)
                {
                    // Goes through CheckState so the change reaches the targets. Setting true
                    // while Indeterminate does nothing, since Checked already reads true.
                    this.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
                }
            }
        }


        /// <summary>
        /// 选中状态
        /// </summary>
        [Browsable(true)]
        [Description("获取或设置选中状态")]
        [DefaultValue(CheckState.Unchecked)]
        [UpdatableProperty(ActionProperties.CheckState)]
        [Category("Action")]
        public CheckState CheckState
        {
            get
            {
                return this._checkState;
            }
            set
            {
                if (this._checkState != value)
                {
                    this._checkState = value;
                    // Pushes the new state to every target. When the change came from a target's
                    // CheckedChanged, the targets are written while Driving, so their own change
                    // events are not handled again.
                    this.UpdateAllTargets(ActionProperties.CheckState, value);
                }
            }
        }

        /// <summary>
        /// 启用状态
        /// </summary>
        [DefaultValue(true)]
        [Description("获取或设置使能状态")]
        [Browsable(true)]
        [UpdatableProperty(ActionProperties.Enabled)]
        [Category("Action")]
        public bool Enabled
        {
            get
            {
                // Gives the effective state. For example, _enabled true with ActionList.Enabled
                // false yields false. The setter compares and pushes only the local flag, not this
                // combined value.
                return this.ActionList != null ? (this._enabled && this.ActionList.Enabled) : this._enabled;
            }
            set
            {
                if (this._enabled != value)
                {
                    this._enabled = value;
                    // RefreshEnabledCheckState and RefreshTargetState push the combined Enabled
                    // value instead of this local flag.
                    this.UpdateAllTargets(ActionProperties.Enabled, value);
                }
            }
        }

        /// <summary>
        /// Image
        /// </summary>
        [UpdatableProperty(ActionProperties.Image)]
        [Browsable(true)]
        [Category("Action")]
        [Description("获取或设置图标")]
        [DefaultValue((string)null)]
        public Image Image
        {
            get
            {
                return this._image;
            }
            set
            {
                if (this._image != value)
                {
                    this._image = value;
                    // Reference comparison: assigning a different Image object with the same
                    // pixels still pushes.
                    this.UpdateAllTargets(ActionProperties.Image, value);
                }
            }
        }

        /// <summary>
        /// ImageIndex
        /// </summary>
        [DefaultValue(-1)]
        [Browsable(true)]
        [Category("Action")]
        [Description("获取或设置使用的图标在所属ActionList的ImageList中的索引")]
        public int ImageIndex
        {
            get
            {
                return this._imageIndex;
            }
            set
            {
                if ((value != this._imageIndex))
                {
                    this._imageIndex = value;
                    // ImageIndex takes effect only through InternalUpdateImage. An index of -1, or
                    // one outside the ActionList's images, leaves the current Image unchanged.
                    this.InternalUpdateImage();
                }
            }
        }



        #region CheckOnClick

        /// <summary>
        /// CheckOnClick
        /// </summary>
        [Description("获取或设置是否在点击时自动选中")]
        [Browsable(true)]
        [DefaultValue(false)]
        [UpdatableProperty(ActionProperties.CheckOnClick)]
        [Category("Action")]
        public bool CheckOnClick
        {
            get
            {
                return this._checkOnClick;
            }
            set
            {
                if (this._checkOnClick != value)
                {
                    this._checkOnClick = value;
                    this.UpdateAllTargets(ActionProperties.CheckOnClick, value);
                }
            }
        }

        #endregion


        /// <summary>
        /// ShortcutKeys
        /// </summary>

        [Browsable(true)]
        [Localizable(true)]
        [Category("Action")]
        [Description("获取或设置快捷键")]
        [DefaultValue(Keys.None)]
        [UpdatableProperty(ActionProperties.ShortcutKeyDisplayString)]
        public Keys ShortcutKeys
        {
            get
            {

                return this._shortcutKeys;
            }
            set
            {
                if (this._shortcutKeys != value)
                {
                    this._shortcutKeys = value;
                    // Targets receive the display text of the keys produced by KeysConverter, not
                    // the Keys value itself; the same conversion is repeated in both refresh
                    // methods.
                    KeysConverter keysConverter = new KeysConverter();
                    string name = (string)keysConverter.ConvertTo(value, typeof(string));
                    this.UpdateAllTargets(ActionProperties.ShortcutKeyDisplayString, name);
                }
            }
        }

        #region Visible

        /// <summary>
        /// Visible
        /// </summary>
        [UpdatableProperty(ActionProperties.Visible)]
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Action")]
        [Description("获取或设置可见性")]
        public bool Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                if (this._visible != value)
                {
                    this._visible = value;
                    this.UpdateAllTargets(ActionProperties.Visible, value);
                }
            }
        }

        /// <summary>
        /// Reports whether any target is visible. A hidden action returns false at once. For each
        /// target, the ActionList's ActionControls cache is checked first: a cached true returns
        /// true and a cached false moves on to the next target. An uncached target counts only when
        /// both its own visibility property and ActionTargetVisible are true. With no ActionList or
        /// no targets the result is false.
        /// </summary>
        public bool ShouldUpdate()
        {
            if (!this.Visible)
                return false;

            IActionAdapter adapter;
            object visible;
            bool isVisible;
            if (this.ActionList != null)
            {
                foreach (Component item in _targets)
                {
                    if (this.ActionList.ActionControls.TryGetValue(item, out isVisible))
                    {
                        if (isVisible == false)
                            continue;
                        return true;
                    }

                    adapter = GetTargetAdapter(item);
                    if (adapter != null)
                    {
                        // Reads the target's visibility through the property name the adapter maps
                        // ActionProperties.Visible to; the value is cast to bool.
                        visible = this.ActionList.TypesDescription[item.GetType()].GetValue(adapter.GetPropertyName(ActionProperties.Visible), item);
                        if ((bool)visible && ActionTargetVisible(item) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works out whether a component is visible by climbing Owner or Parent links, caching
        /// answers in ActionList.ActionControls. A null component counts as visible. A Control is
        /// answered from its window handle and cached. Any other component uses Owner, or Parent if
        /// it has no Owner, and counts as visible when neither property exists or the value is
        /// null.
        /// </summary>
        private bool ActionTargetVisible(object component)
        {
            if (component == null)
                return true;

            bool isVisible;
            if (this.ActionList.ActionControls.TryGetValue(component, out isVisible))
            {
                return isVisible;
            }

            Control control = component as Control;
            if (control != null)
            {
                // Reading Control.Handle creates the window handle if it does not exist yet. Add
                // is safe here because the TryGetValue above found no entry for this object.
                isVisible = Win32.IsWindowVisible(control.Handle) == true;
                this.ActionList.ActionControls.Add(control, isVisible);
                return isVisible;
            }

            PropertyInfo info = component.GetType().GetProperty("Owner");
            if (info == null)
                info = component.GetType().GetProperty("Parent");
            if (info != null)
            {
                object val = info.GetValue(component, null);
                if (val == null)
                    return true;
                if (this.ActionList.ActionControls.TryGetValue(val, out isVisible))
                {
                    return isVisible;
                }
                // The recursion stops at a Control, a cached entry, a null parent or a type with
                // neither Owner nor Parent.
                bool rtn = ActionTargetVisible(val);
                C1CommandHolder holder = val as C1CommandHolder;
                if (holder != null)
                {
                    // Each command of the holder is cached with the holder's result, so later
                    // lookups for sibling commands hit the cache. In this branch the holder itself
                    // is not cached.
                    foreach (object item in (ArrayList)holder.Commands)
                    {
                        if (!this.ActionList.ActionControls.ContainsKey(item))
                            this.ActionList.ActionControls.Add(item, rtn);
                    }
                }
                else if (!this.ActionList.ActionControls.ContainsKey(val))
                    this.ActionList.ActionControls.Add(val, rtn);
                return rtn;
            }
            return true;
        }


        #endregion

        /// <summary>
        /// ToolTipText
        /// </summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Category("Action")]
        [Description("获取或设置提示文本")]
        [UpdatableProperty(ActionProperties.ToolTipText)]
        [Localizable(true)]
        public string ToolTipText
        {
            get
            {
                return this._toolTipText;
            }
            set
            {
                if (this._toolTipText != value)
                {
                    this._toolTipText = value;
                    this.UpdateAllTargets(ActionProperties.ToolTipText, value);
                }
            }
        }
        /// <summary>
        /// 事件开始响应
        /// </summary>
        protected virtual void OnExecuteTarget(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 虚方法，具体Action可覆盖该方法，更新ActionTarget的状态。
        /// </summary>
        protected virtual void OnUpdateTarget(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Set only around target writes in UpdateTargetProperty; read by the click and check-state
        /// handlers.
        /// </summary>
        protected Action.ActionWorkingState WorkingState { get; set; }

        #region Event override

        /// <summary>
        /// Returns true only when an Executing handler exists; Execute combines this result with
        /// AutoExecuteTarget.
        /// </summary>
        protected virtual bool OnExecute(object sender, EventArgs e)
        {
            if (this.Executing != null)
            {
                this.Executing(sender, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when an Updating handler exists; Update combines this result with
        /// AutoUpdateTarget.
        /// </summary>
        protected virtual bool OnUpdate(object sender, EventArgs e)
        {
            if (this.Updating != null)
            {
                this.Updating(sender, e);
                return true;
            }
            return false;
        }

        #endregion



        private void OnToolbarButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // A toolbar raises one ButtonClick for all its buttons, so only buttons registered as
            // targets of this action run it.
            if (_targets.Contains(e.Button))
            {
                HandleClick(e.Button, e);
            }
        }

        /// <summary>
        /// ActionTarget的Click事件响应
        /// </summary>
        private void OnTargetClick(object sender, EventArgs e)
        {
            HandleClick(sender, e);
        }

        /// <summary>
        /// 处理ActionTarget的Click事件
        /// </summary>
        private void HandleClick(object sender, EventArgs e)
        {
            // Clicks raised while the action is writing to a target are ignored, so pushing a
            // property cannot re-run Execute.
            if (this.WorkingState == ActionWorkingState.Listening)
            {
                this.Execute();
            }
        }

        /// <summary>
        /// ActionTarget的CheckState改变的事件响应
        /// </summary>
        private void OnTargetCheckStateChanged(object sender, EventArgs e)
        {
            HandleCheckStateChanged(sender, e);
        }

        /// <summary>
        /// Copies a target's new check state back into the action, which then pushes it to all
        /// targets. It acts only while Listening and while the component is activated; Actived
        /// comes from BRITETIXComponent.Active.
        /// </summary>
        private void HandleCheckStateChanged(object sender, EventArgs e)
        {
            if (this.WorkingState == ActionWorkingState.Listening && Actived)
            {
                Component component = sender as Component;
                IActionAdapter adapter = this.GetTargetAdapter(component);
                if (adapter != null)
                {
                    // The adapter's value is cast directly to CheckState, so the adapter must
                    // return a CheckState for this property.
                    this.CheckState = (CheckState)adapter.GetPropertyValue(ActionProperties.CheckState);
                }
            }
        }

        /// <summary>
        /// Method called to add a control to the list. In general, this is a 
        /// control derived class
        /// </summary>
        protected virtual void AddHandler(Component extendee)
        {
            // GetTargetAdapter creates and caches the adapter on first use and throws if the
            // component type has none.
            IActionAdapter adapter = this.GetTargetAdapter(extendee);
            if (adapter != null)
            {
                adapter.Click += this._clickEventHandler;
                adapter.CheckedChanged += this._checkStateChangedEventHandler;
            }
        }

        /// <summary>
        /// Method called to remove a control from the list
        /// </summary>
        protected virtual void RemoveHandler(Component extendee)
        {
            IActionAdapter adapter = this.GetTargetAdapter(extendee);
            if (adapter != null)
            {
                // Detaches the same delegate instances that AddHandler attached; this only works
                // when the adapter is the cached one from AddHandler.
                adapter.Click -= this._clickEventHandler;
                adapter.CheckedChanged -= this._checkStateChangedEventHandler;
            }
        }

        /// <summary>
        /// 从Action管理的ActionTarget中移去一个target
        /// </summary>
        protected virtual void OnRemovingTarget(Component extendee)
        {

        }

        /// <summary>
        /// 向Action管理的ActionTarget中增加一个新的target
        /// </summary>
        protected virtual void OnAddingTarget(Component extendee)
        {

        }

        /// <summary>
        /// Updates the specified property for all targets.
        /// </summary>
        protected void UpdateAllTargets(ActionProperties propertyName, object value)
        {
            // Writes one property to each target in list order; with no targets nothing happens.
            foreach (Component target in this._targets)
            {
                UpdateTargetProperty(target, propertyName, value);
            }

        }

        /// <summary>
        /// 移除组件对应的Action的适配器。
        /// </summary>
        /// <param name="target">组件</param>
        private void RemoveTargetAdapter(Component target)
        {
            this._targetAdapters.Remove(target);
        }

        /// <summary>
        /// 获得组件对应的Action的适配器。
        /// </summary>
        /// <param name="target">组件</param>
        /// <returns>组件的适配器</returns>
        private IActionAdapter GetTargetAdapter(Component target)
        {
            // On a cache miss it asks ActionAdapterFactory for an adapter, throws when the factory
            // returns null, and caches the result. Later calls for the same component therefore
            // reuse one adapter and its event subscriptions.
            IActionAdapter rtn = null;
            if (!this._targetAdapters.TryGetValue(target, out rtn))
            {
                rtn = ActionAdapterFactory.Create(target);
                if (rtn == null)
                {
                    throw new Exception(string.Format("找不到类型为{0}的组件的适配器", target.GetType().FullName));
                }
                this._targetAdapters.Add(target, rtn);
            }

            return rtn;
        }

        /// <summary>
        /// 移除一个ActionTarget
        /// </summary>
        internal void InternalRemoveTarget(Component extendee)
        {

            // Removing from the list first keeps UpdateAllTargets from reaching the target again.
            // The adapter is dropped last, because RemoveHandler looks it up: dropped earlier,
            // GetTargetAdapter would build a fresh adapter and the original subscriptions would
            // stay attached.
            this._targets.Remove(extendee);
            this.RemoveHandler(extendee);            //移除ActionTarget对应的事件
            this.OnRemovingTarget(extendee);
            //移除ActionAdapter
            this.RemoveTargetAdapter(extendee);
        }

        /// <summary>
        /// 增加一个ActionTarget
        /// </summary>
        internal void InternalAddTarget(Component extendee)
        {
            // The target joins the list first because RefreshTargetState writes through
            // UpdateAllTargets, which reaches only listed components. Handlers are attached after
            // this initial push.
            this._targets.Add(extendee);
            this.RefreshTargetState(extendee);   //初始化ActionTarget的显示属性
            this.AddHandler(extendee);           //添加ActionTarget事件
            this.OnAddingTarget(extendee);
        }

        /// <summary>
        /// 快捷键触发
        /// </summary>
        internal void ExecuteShortcut()
        {
            // Uses the combined Enabled, so a disabled ActionList also blocks shortcuts.
            if (!this.Enabled)
            {
                return;
            }

            if (this.CheckOnClick)
            {
                // Toggles before Execute, so handlers see the new state. Unchecked becomes
                // Checked, and Indeterminate reads as checked and becomes Unchecked.
                this.Checked = !this.Checked;
            }

            this.Execute();
        }

        /// <summary>
        /// 刷新使能状态及选中状态
        /// </summary>
        internal void RefreshEnabledCheckState()
        {
            // Re-pushes every property except Visible to all targets. Enabled here is the combined
            // value, so a change in the ActionList's Enabled reaches the targets. CheckState is
            // pushed a second time after Enabled.
            UpdateAllTargets(ActionProperties.Text, this.Text);
            UpdateAllTargets(ActionProperties.CheckState, this.CheckState);
            UpdateAllTargets(ActionProperties.Image, this.Image);
            UpdateAllTargets(ActionProperties.CheckOnClick, this.CheckOnClick);
            UpdateAllTargets(ActionProperties.ToolTipText, this.ToolTipText);

            KeysConverter keysConverter = new KeysConverter();
            string name = (string)keysConverter.ConvertTo(this.ShortcutKeys, typeof(string));
            UpdateAllTargets(ActionProperties.ShortcutKeyDisplayString, name);

            UpdateAllTargets(ActionProperties.Enabled, this.Enabled);
            UpdateAllTargets(ActionProperties.CheckState, this.CheckState);
        }

        /// <summary>
        /// 更新Action的显示图片
        /// </summary>
        internal void InternalUpdateImage()
        {
            // All four conditions must hold. With ImageIndex 3, a list of 4 images sets Images[3];
            // a list of 3 leaves Image as it is. Assigning Image pushes it to the targets.
            if (this.ImageIndex >= 0 && this.ActionList != null && this.ActionList.ImageList != null && this.ActionList.ImageList.Images.Count > this.ImageIndex)
            {
                this.Image = this.ActionList.ImageList.Images[this.ImageIndex];
            }
        }

        /// <summary>
        /// Lets the action write a property itself; returning true stops UpdateTargetProperty from
        /// setting it normally. ToolTipText is always handled here: a Control target gets the text
        /// from the ActionList's ToolTip when the ToolTip can extend it, and any other target
        /// receives nothing.
        /// </summary>
        protected virtual bool SpecialUpdateProperty(Component target, ActionProperties propertyName, object value)
        {
            if (propertyName == ActionProperties.ToolTipText)
            {

                Control ctrl = target as Control;
                if (ctrl != null && this.ActionList.ToolTip.CanExtend(ctrl))
                {
                    this.ActionList.ToolTip.SetToolTip(ctrl, (string)value);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新ActionTarget的指定属性
        /// </summary>
        private void UpdateTargetProperty(Component target, ActionProperties propertyName, object value)
        {
            // Set before writing, so events the target raises in response are ignored. The finally
            // block restores Listening after an exception or an early return.
            this.WorkingState = ActionWorkingState.Driving;

            try
            {
                if (this.ActionList != null)
                {
                    IActionAdapter adapter = GetTargetAdapter(target);
                    if (adapter != null)
                    {
                        // Precedence is: the action's own hook, then the adapter's hook, then a
                        // plain set through TypesDescription for the target's type, under the
                        // adapter's property name.
                        if (this.SpecialUpdateProperty(target, propertyName, value))
                        {
                            return;
                        }

                        if (adapter.SpecialUpdateProperty(propertyName, value))
                        {
                            return;
                        }

                        this.ActionList.TypesDescription[target.GetType()].SetValue(adapter.GetPropertyName(propertyName), target, value);
                    }
                }
            }
            finally
            {
                this.WorkingState = ActionWorkingState.Listening;
            }
        }

        /// <summary>
        /// 增加一个新的ActionTarget时，更新该ActionTarget的显示状态
        /// </summary>
        private void RefreshTargetState(Component target)
        {
            // Goes through UpdateAllTargets, so every current target is refreshed, including the
            // one just added. Unlike RefreshEnabledCheckState, it also pushes Visible.
            this.UpdateAllTargets(ActionProperties.Text, this.Text);
            this.UpdateAllTargets(ActionProperties.CheckState, this.CheckState);
            this.UpdateAllTargets(ActionProperties.Image, this.Image);
            this.UpdateAllTargets(ActionProperties.CheckOnClick, this.CheckOnClick);
            this.UpdateAllTargets(ActionProperties.ToolTipText, this.ToolTipText);

            KeysConverter keysConverter = new KeysConverter();
            string name = (string)keysConverter.ConvertTo(this.ShortcutKeys, typeof(string));
            UpdateAllTargets(ActionProperties.ShortcutKeyDisplayString, name);

            UpdateAllTargets(ActionProperties.Enabled, this.Enabled);
            UpdateAllTargets(ActionProperties.Visible, this.Visible);
            UpdateAllTargets(ActionProperties.CheckState, this.CheckState);

        }

        #region 外部调用接口

        /// <summary>
        /// 执行整个Action
        /// 包括自动执行ActionTarget
        /// </summary>
        public bool Execute()
        {

            // Update runs first, so the update hook and Updating handlers can change Enabled
            // before the check below.
            this.Update();

            if (!this.Enabled)
                return false;

            // All BeforeExecute calls share one ActionEventArgs. The first handler to set Cancel
            // stops execution, which also skips the BeforeExecute calls of later handlers and
            // every AfterExecute.
            IActionHandler[] handlers = this.GetHandlers();
            ActionEventArgs e;
            int i;
            if (handlers != null)
            {
                e = new ActionEventArgs(this);
                for (i = 0; i < handlers.Length; i++)
                {
                    handlers[i].BeforeExecute(e);
                    if (e.Cancel)
                    {
                        return false;
                    }
                }
            }

            if (this.AutoExecuteTarget)
            {
                this.ExecuteTarget(this);
            }

            // True when an Executing subscriber ran or AutoExecuteTarget is set. With no
            // subscribers and AutoExecuteTarget false the result is false, even though execution
            // was not cancelled.
            bool rtn = this.OnExecute(this, EventArgs.Empty) || this.AutoExecuteTarget;

            if (handlers != null)
            {
                for (i = 0; i < handlers.Length; i++)
                {
                    // AfterExecute runs for every handler only after a successful, uncancelled
                    // run.
                    handlers[i].AfterExecute(this);
                }
            }

            return rtn;
        }

        /// <summary>
        /// 更新Action
        /// </summary>
        public bool Update()
        {
            if (this.AutoUpdateTarget)
            {
                this.UpdateTarget(this);
            }
            // Raises Updating after the hook; the result is true when a subscriber ran or
            // AutoUpdateTarget is set.
            return this.OnUpdate(this, EventArgs.Empty) || this.AutoUpdateTarget;
        }

        /// <summary>
        /// 客户程序可调用该方法执行ActionTarget的动作。
        /// </summary>
        public void ExecuteTarget(object target)
        {
            // Calls only the OnExecuteTarget hook, which does nothing unless a derived action
            // overrides it.
            this.OnExecuteTarget(target, EventArgs.Empty);
        }

        /// <summary>
        /// 客户程序可调用该方法准备ActionTarget的动作。
        /// </summary>
        public void UpdateTarget(object target)
        {
            // Calls only the OnUpdateTarget hook, which does nothing unless a derived action
            // overrides it.
            this.OnUpdateTarget(target, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// 从应用程序集合中匹配ActionHandler
        /// </summary>
        /// <returns>ActionHandler集合</returns>
        private IActionHandler[] GetHandlers()
        {
            // Handlers are matched to this action by ActionHandlerProvider; the result may be
            // null, and every caller checks for that.
            return ActionHandlerProvider.GetHandlers(this);
        }

        /// <summary>
        /// BRITETIXComponent.Active calls this once BeforeActive has not been cancelled and before
        /// Actived is set. Each handler's BeforeWorking runs before the base hook.
        /// </summary>
        protected override void OnActive()
        {
            IActionHandler[] handlers = this.GetHandlers();
            int i;
            if (handlers != null)
            {
                for (i = 0; i < handlers.Length; i++)
                {
                    handlers[i].BeforeWorking(this);
                }
            }
            base.OnActive();
        }
    }
}
