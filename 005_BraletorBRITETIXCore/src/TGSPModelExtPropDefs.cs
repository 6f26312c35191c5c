namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 模型的产品属性对象池
    /// </summary>
    public class TGSPModelExtPropDefs : BRITETIXExtPropDefs
    {
        private TGSPModel FOwner;
        /// <summary>
        /// 构造函数，构造对象池
        /// </summary>
        /// <param name="AOwner"></param>
        public TGSPModelExtPropDefs(TGSPModel AOwner)
        {
            this.FOwner = AOwner;
        }
        /// <summary>
        /// 实现基类的变化处理方法
        /// </summary>
        public override void OnChanging()
        {
            // Any change to extended properties first asks the model whether its schema may be
            // modified.
            this.FOwner.CheckSchemaCanModify();
        }
    }
}
