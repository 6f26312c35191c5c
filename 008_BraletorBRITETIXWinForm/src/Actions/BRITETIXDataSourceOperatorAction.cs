/*
 * Adds an operator object that carries out editing commands for a data source action. The
 * operator's data source is kept equal to the bound data source's inner DataSource at three
 * points: when DataSource is set, whenever EnableState evaluates true, and before each execution.
 * LogCommand events raised by the operator are forwarded to the model provider when
 * AutoFetchCommand is on. Subclasses assign the operator in their constructors through
 * DataSourceOperator.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 数据源操作类Action, 这一类Action通常可对数据源发出指令，一般是指编辑类指令
    /// </summary>
    public class BRITETIXDataSourceOperatorAction : BRITETIXDataSourceAction
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXDataSourceOperatorAction()
        {
            // Matches the DefaultValue(true) attribute.
            AutoFetchCommand = true;
        }

        /// <summary>
        /// 是否自动将数据源的指令提交到模型提供者
        /// </summary>
        [DefaultValue(true), Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoFetchCommand { get; set; }

        /// <summary>
        /// GSPDBDatasource 的数据源对象，属性覆盖
        /// </summary>
        public override GSPDBDataSource DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;
                // SetOperatorDataSource dereferences DataSourceOperator, so an operator must
                // already be assigned whenever DataSource is set.
                SetOperatorDataSource();
            }
        }

        /// <summary>
        /// 数据源操作对象
        /// </summary>
        protected AbstractOperator DataSourceOperator
        {
            get
            {
                return _dataSourceOperator;
            }
            set
            {
                // Assigning the same operator again is a no-op, which avoids subscribing
                // OnLogCommand twice; a replaced operator is unsubscribed so it no longer reaches
                // this action.
                if (value == _dataSourceOperator)
                {
                    return;
                }
                if (_dataSourceOperator != null)
                {
                    _dataSourceOperator.LogCommand -= OnLogCommand;
                }
                _dataSourceOperator = value;
                _dataSourceOperator.LogCommand += OnLogCommand;
            }
        }

        /// <summary>
        /// 获取Action是否可用状态，判断当前数据源是否可用，属性覆盖
        /// </summary>
        [Browsable(false), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                bool result = base.EnableState;
                if (result)
                {
                    // Refreshing the operator here means each enabled check, and so each update,
                    // re-syncs its data source.
                    SetOperatorDataSource();
                }
                return result;
            }
        }

        /// <summary>
        /// 设置数据源操作对象的数据源
        /// </summary>
        private void SetOperatorDataSource()
        {
            if (DataSource == null)
            {
                DataSourceOperator.DataSource = null;
            }
            else
            {
                // The operator receives the wrapped DataSource.DataSource object, not the
                // GSPDBDataSource itself.
                DataSourceOperator.DataSource = DataSource.DataSource;
            }
        }

        /// <summary>
        /// 触发执行Action动作，该方法一般在继承后将具体的操作语句放于该方法中
        /// </summary>
        /// <param name="sender">W:触发该事件的对象</param>
        /// <param name="e">W:该事件的参数</param>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            base.OnExecuteTarget(sender, e);
            // Subclasses that call base first therefore operate with a freshly synced operator.
            SetOperatorDataSource();
        }

        /// <summary>
        /// 操作数据源的事件方法，该方法实现将数据源的Fetch指令发送到数据源对应的Modelprovider
        /// </summary>
        /// <param name="sender">W:触发该事件的对象</param>
        /// <param name="e">W:该事件的参数</param>
        private void OnLogCommand(object sender, DSLogCommandEventArgs e)
        {
            // The command is forwarded only when all three conditions hold; otherwise the event is
            // ignored.
            if (AutoFetchCommand && DataSource != null && DataSource.ModelProvider != null)
            {
                DataSource.ModelProvider.LogCommand();
            }
        }

        /// <summary>
        /// 数据源操作对象
        /// </summary>
        private AbstractOperator _dataSourceOperator;
    }
}
