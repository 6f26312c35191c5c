using System.ComponentModel;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 适配器接口 
    /// 在不存在界面子模型（如命令执行型模型）的设计阶段时，提供给开发人员使用。
    /// 在界面子模型可用时，可允许开发人员使用相应的XXModelProxy的方式进行开发。
    /// </summary>
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(BRITETIXModelProxy), "Components.BRITETIXModelProxy.bmp")]
    public class BRITETIXModelProxy : BRITETIXModelProvider
    {
        /// <summary>
        /// 界面子模型的实例
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        new public IGSPModel ModelIntf
        {
            get
            {
                return base.ModelIntf;
            }
            // Because this hides the base property with new, the rebuild or deactivate step runs
            // only when assigned through a BRITETIXModelProxy-typed reference.
            set
            {
                // Reassigning the same instance returns early, avoiding a repeated rebuild.
                if (base.ModelIntf == value)
                {
                    return;
                }
                // Stored before the branch, so Deactive or Rebuild runs after the new model is in
                // place.
                base.ModelIntf = value;
                if (base.ModelIntf == null)
                {
                    this.Deactive();
                }
                else
                {
                    this.Rebuild();
                }
            }
        }

        /// <summary>
        /// 默认构造方法
        /// </summary>
        public BRITETIXModelProxy()
            : this(null)
        { 
        }

        /// <summary>
        /// 标准性的构造方法
        /// </summary>
        /// <param name="owner">宿主组件</param>
        public BRITETIXModelProxy(IGSPComponent owner)
            : base(owner, false)
        { 
           
        }

        /// <summary>
        /// 重载加载模型界面子模型的方法
        /// </summary>
        /// <returns>界面子模型</returns>
        protected override IGSPModel OnLoadModel()
        {
            // Supplies the last assigned model, possibly null.
            return ModelIntf;
        }
    }
}
