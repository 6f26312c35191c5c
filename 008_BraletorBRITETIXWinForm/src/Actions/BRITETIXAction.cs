/*
 * Base action whose Enabled and Visible state can come from optional expressions. Each expression
 * is trimmed and compared case-insensitively when set. Once the action is active, a changed
 * expression creates or rebuilds a state handler against the data source returned by
 * GetDataSource. The base class returns null there, and subclasses override it. OnActive builds
 * both handlers outside design mode, OnUpdateTarget copies VisibleState and EnableState into
 * Visible and Enabled, and OnDispose frees both handlers. SetState is the IGSPComponentStateSetter
 * entry point, and both handlers are constructed with this action as that setter.
 * SetDataSourceFieldValues evaluates a list of expressions and writes each result into the named
 * field of a record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// Action 基类
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXAction : Action, IGSPComponentStateSetter
    {
        /// <summary>
        /// Enable 的属性表达式
        /// </summary>
        private string _enableExpr = null;

        /// <summary>
        /// Visible 的属性表达式
        /// </summary>
        private string _visibleExpr = null;
        
        /// <summary>
        /// Enable 状态处理器
        /// </summary>
        protected BRITETIXComponentStateHandler EnableStateHandler { get; private set; }

        /// <summary>
        /// 可见性状态处理器
        /// </summary>
        protected BRITETIXComponentStateHandler VisibleStateHandler { get; private set; }

        /// <summary>
        /// Enable 属性的表达式可以引用数据源和字段
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string EnableExpr
        {
            get
            {
                return _enableExpr;
            }

            set
            {
                // Trimming first means "  A " and "A" are treated as the same expression, so the
                // comparison below sees no change.
                if (value != null)
                {
                    value = value.Trim();
                }
                // The comparison ignores case, so changing only letter case returns early without
                // touching the handler; two nulls also compare equal.
                if (String.Compare(value, _enableExpr, true) == 0)
                {
                    return;
                }

                _enableExpr = value;

                // Before activation only the text is stored; OnActive later builds the handler
                // from it.
                if (!ActiveState)
                {
                    return;
                }

                // A null handler means none was built, for example because the expression was
                // empty; in that case CreateEnableStateHandler decides whether to build one,
                // otherwise the existing handler is rebuilt with the current data source.
                if (EnableStateHandler == null)
                {
                    CreateEnableStateHandler();
                }
                else
                {
                    EnableStateHandler.Rebuild(GetDataSource(), _enableExpr);
                }
            }
        }

        /// <summary>
        /// 获取数据源，返回空代表不能获取
        /// </summary>
        /// <returns>W:数据源</returns>
        protected virtual GSPDBDataSource GetDataSource()
        {
            // The base action has no data source, so handlers built here receive null unless a
            // subclass overrides this, as the data source action does.
            return null;
        }
        /// <summary>
        /// Visible 属性没有加以任何约束，该属性的表达式可以引用数据源和字段
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VisibleExpr
        {
            get
            {
                return _visibleExpr;
            }

            set
            {
                if (value != null)
                {
                    value = value.Trim();
                }
                if (String.Compare(value, _visibleExpr, true) == 0)
                {
                    return;
                }

                _visibleExpr = value;

                if (!ActiveState)
                {
                    return;
                }

                if (VisibleStateHandler == null)
                {
                    CreateVisibleStateHandler();
                }
                else
                {
                    VisibleStateHandler.Rebuild(GetDataSource(), _visibleExpr);
                }
            }
        }
        
        /// <summary>
        /// 获取Action是否可用状态，该属性也可能直接用于控制绑定该Action的控件是否可用，在具体自定义Action 时可重写
        /// </summary>
        [Browsable(false), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool EnableState
        {
            get
            {
                // In the designer the action always reports enabled, so bound controls are not
                // greyed out while editing.
                if (DesignMode)
                {
                    return true;
                }
                // With no expression there is no handler, and the action defaults to enabled.
                if (EnableStateHandler == null)
                {
                    return true;
                }
                else
                {
                    return EnableStateHandler.State;
                }
            }
        }

        /// <summary>
        /// 获取Action是否可见状态，该属性也可能直接用于控制绑定该Action的控件是否可见，在具体自定义Action 时可重写
        /// </summary>
        [Browsable(false), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual bool VisibleState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }

                if (VisibleStateHandler == null)
                {

                    return true;
                }
                else
                {
                    return VisibleStateHandler.State;
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXAction()
        {
        }

        /// <summary>
        /// 更新目标状态，继承该方法可以重定义Action的可用和可见状态
        /// </summary>
        /// <param name="sender">W:触发该事件的对象</param>
        /// <param name="e">W:该事件的参数</param>
        protected override void OnUpdateTarget(object sender, EventArgs e)
        {
            // Visible is set before Enabled, each from its virtual state property, so subclass
            // overrides of EnableState take effect on every update.
            base.OnUpdateTarget(sender, e);
            Visible = VisibleState;
            Enabled = EnableState;
        }

        /// <summary>
        /// 执行Action时触发的事件Active
        /// </summary>
        protected override void OnActive()
        {
            base.OnActive();
            // Handlers are only built at run time, so expressions are never evaluated inside the
            // designer.
            if (!DesignMode)
            {
                CreateEnableStateHandler();
                CreateVisibleStateHandler();
            }
        }

        /// <summary>
        /// 创建Enable 属性的状态处理器
        /// </summary>
        private void CreateEnableStateHandler()
        {
            // Any previous handler is freed first; an empty or null expression leaves the handler
            // null, so EnableState falls back to true.
            BRITETIXComponentStateHandler.FreeHandler(EnableStateHandler);
            EnableStateHandler = null;
            if (!String.IsNullOrEmpty(EnableExpr))
            {
                // The property name "Enabled" passed here must match the name SetState checks, and
                // this action is passed as the setter that receives the state.
                EnableStateHandler = new BRITETIXComponentStateHandler(this, "Enabled", _enableExpr, GetDataSource(), null, false, this);
            }
        }

        /// <summary>
        /// 创建Visible 属性的状态控制
        /// </summary>
        private void CreateVisibleStateHandler()
        {
            BRITETIXComponentStateHandler.FreeHandler(VisibleStateHandler);
            VisibleStateHandler = null;
            if (!String.IsNullOrEmpty(VisibleExpr))
            {
                VisibleStateHandler = new BRITETIXComponentStateHandler(this, "Visible", _visibleExpr, GetDataSource(), null, false, this);
            }
        }

        /// <summary>
        /// 析构时触发的事件
        /// </summary>
        protected override void OnDispose()
        {
            BRITETIXComponentStateHandler.FreeHandler(EnableStateHandler);
            BRITETIXComponentStateHandler.FreeHandler(VisibleStateHandler);
            base.OnDispose();
        }

        #region IGSPComponentStateSetter 成员

        /// <summary>
        /// 设置组件属性 
        /// </summary>
        /// <param name="propName">W:属性名称</param>
        /// <param name="value">W:属性值</param>
        public void SetState(string propName, bool value)
        {
            // Ordinal, case-sensitive comparison: only exactly "Enabled" or "Visible" change
            // anything, and any other name is ignored.
            if (String.Compare(propName, "Enabled") == 0)
            {
                Enabled = value;
            }
            else if (String.Compare(propName, "Visible") == 0)
            {
                Visible = value;
            }
        }
        #endregion

        /// <summary>
        /// 设置数据源记录的字段值
        /// </summary>
        /// <param name="component">W:组件对象</param>
        /// <param name="record">W:记录对象</param>
        /// <param name="fieldNames">W:字段名列表</param>
        /// <param name="fieldValues">W:字段值列表</param>
        protected void SetDataSourceFieldValues(BRITETIXComponent component, IGSPRecord record, List<string> fieldNames,
            List<string> fieldValues)
        {
            // fieldNames and fieldValues are parallel lists, and the loop count comes from
            // fieldNames. Pairs are applied in order, so an exception on one pair leaves the
            // earlier fields already set. For example, names ["A","B"] with values ["x"," "] set
            // A, then throw for B because its value trims to empty.
            for (int i = 0; i < fieldNames.Count; i++)
            {
                string fieldName = fieldNames[i];
                string fieldValueExpr = fieldValues[i];

                if (fieldValueExpr != null)
                {
                    fieldValueExpr = fieldValueExpr.Trim();
                }

                // An unknown field name, or a value expression that is null or blank after
                // trimming, throws a component exception with code -1.
                IGSPField field = record.FindField(fieldName);
                if (field == null)
                {
                    throw new BRITETIXComponentException(String.Format("[{0}.FieldValues]中字段名[{1}]非法", component.ToString(), fieldName), component, -1);
                }
                if (string.IsNullOrEmpty(fieldValueExpr))
                {
                    throw new BRITETIXComponentException(String.Format("[{0}.FieldValues]中字段名[{1}]对应的字段值为空", component.ToString(), fieldName), component, -1);
                }
                // The expression is evaluated with this action and the record as context, and the
                // result is stored through SetAsVariant.
                object fieldValue = GSPDBEvaluator.Execute(this, fieldValueExpr, record);
                field.SetAsVariant(fieldValue);
            }
        }
    }
}
