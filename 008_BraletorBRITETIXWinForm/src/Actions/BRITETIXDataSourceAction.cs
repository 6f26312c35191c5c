/*
 * Base for actions that need a data source. GetDataSource returns the DataSource property, so
 * expression handlers evaluate against it, and the action is enabled only when a data source is
 * set and active.
 */
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 数据源 Action 基类，任何 Action 只要需操作数据源均可从该类继承扩展，操作数据源的目的是使当前要执行的 Action
    /// 必须绑定一个数据源对象
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXDataSourceAction : BRITETIXAction
    {
        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        virtual public GSPDBDataSource DataSource { get; set; }


        /// <summary>
        /// 获取数据源,属性覆盖
        /// </summary>
        /// <returns>W:数据源</returns>
        protected override GSPDBDataSource GetDataSource()
        {
            // This override is what gives the inherited Enable and Visible expression handlers a
            // data source to evaluate against.
            return DataSource;
        }

        /// <summary>
        /// 获取Action是否可用状态，当前Action动作需要在数据源处于活动状态时才可以,属性覆盖
        /// </summary>
        [Browsable(false), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        override public bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                // Because this check includes DataSource != null, subclasses can read DataSource
                // members after base.EnableState returns true.
                return base.EnableState && (DataSource != null && DataSource.Actived);
            }
        }
    }
}
