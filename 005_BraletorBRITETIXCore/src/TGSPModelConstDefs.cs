/*
 * Constant definitions owned by a model, the top level of the constant hierarchy. The engine comes
 * straight from the model, and modification checks go to the model's schema check. No parent-level
 * uniqueness check is made, because CheckUniqueCode is empty here. Schema change notices are
 * dropped too.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;
    using System;

    /// <summary>
    /// 记录模型定义对象的命名常量的定义对象
    /// </summary>
    public class TGSPModelConstDefs : TGSPTableConstDefs
    {
        /// <summary>
        /// 表定义类
        /// </summary>
        private TGSPModel FOwner;
        /// <summary>
        /// 检测是否可以进行修改
        /// </summary>
        public override void CheckCanModify()
        {
            // Raises through the model when its schema may not be changed. Base list edits call
            // this before they touch the list.
            this.FOwner.CheckSchemaCanModify();
        }

        /// <summary>
        /// 从表常量定义类中实现了
        /// </summary>
        /// <param name="AOwner"></param>
        public TGSPModelConstDefs(TGSPModel AOwner) : base()
        {
            //保证传入的参数为正常的数值
            BRITETIXDebug.Assert(AOwner != null, "");
            // Every other member dereferences this owner.
            this.FOwner = AOwner;
        }
        /// <summary>
        /// 覆盖父类的方法,获取引擎类
        /// </summary>
        /// <returns></returns>
        public override IGEPEngine GetGEPEngine()
        {
            // The engine is taken from the owner model itself, not through an owner table schema.
            IGEPEngine gEPEngine = this.FOwner.GEPEngine;
            return gEPEngine;
        }
        /// <summary>
        /// 检测名称编码的惟一性，多层的情况下，检测与上级名称编码是否惟一性
        /// </summary>
        protected override void CheckUniqueCode()
        {
        }
        /// <summary>
        /// 常量用的异常的处理
        /// AExceptionID  : 异常编号
        /// ASchemaDef    : 结构的定义
        /// ExceptObject  : 异常的时候传递的对象
        /// </summary>
        /// <param name="AExceptionID"></param>
        /// <param name="ASchemaDef"></param>
        /// <param name="ExceptObject"></param>
        public void HandleException(int AExceptionID, TGSPSchemaDef ASchemaDef, Exception ExceptObject = null)
        {
            // Same id mapping as the table-level handler, but errors are raised as model errors
            // against the owning model. The ids are 0 for an index, 10 for an empty code, 11 and
            // 12 for a duplicate, 20 for ExceptObject's message, 21 for an empty value and 22 for
            // an invalid value. Other ids, and id 20 without an exception, pass silently.
            switch (AExceptionID)
            {
                case 0://下标访问越界
                    BRITETIXException.BRITETIXModelError("下标访问越界", this.FOwner, 50, null);
                    break;
                case 10://常量代码不能为空
                    BRITETIXException.BRITETIXModelError("常量代码不能为空", this.FOwner,
                        5012, null);
                    break;
                case 11://常量代码已存在
                case 12://常量别名已存在
                    BRITETIXException.BRITETIXModelErrorFmt(string.Format("常量代码[{0}]已存在", ASchemaDef.Code), this.FOwner,
                        5010);
                    break;
                case 20:
                    if (ExceptObject != null)
                    {
                        // Error code -1 is used here, and the original exception object is passed
                        // along.
                        BRITETIXException.BRITETIXModelError(ExceptObject.Message, this.FOwner, -1, ExceptObject);
                    }
                    break;
                case 21://常量值不能为空
                    BRITETIXException.BRITETIXModelErrorFmt(string.Format("常量{0}值不能为空", ASchemaDef.Code), this.FOwner,
                        5017);
                    break;
                case 22:
                    BRITETIXException.BRITETIXModelErrorFmt(string.Format("常量{0}值{1}非法",
                        ASchemaDef.Code, (ASchemaDef as TGSPConstDef).Value), this.FOwner,
                        5018);
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// 模式发生变化的处理方法
        /// </summary>
        public override void OnSchemaChanged()
        {
        }
    }
}
