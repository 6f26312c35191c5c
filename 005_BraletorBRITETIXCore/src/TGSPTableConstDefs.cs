/*
 * List of named constants belonging to a table schema. It creates TGSPConstDef items, exposes them
 * through IGSPConstDefs, copies constants from another list with Assign, and turns the base error
 * ids into table schema errors. Its uniqueness check asks the owning schema whether each code
 * clashes with a constant at a higher level. The model and database subclasses replace the
 * owner-based parts.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;
    using System;

    /// <summary>
    /// 表常数列表
    /// </summary>
    public class TGSPTableConstDefs : TGSPSchemaDefs, IGSPConstDefs
    {
        /// <summary>
        /// 附属对象
        /// </summary>
        private object FTag = 0;
        /// <summary>
        /// 附属对象
        /// </summary>
        public object Tag
        {
            get
            {
                return this.FTag;
            }
            set
            {
                this.FTag = value;
            }
        }

        public TGSPTableConstDefs()
            : base()
        { }
        public TGSPTableConstDefs(TGSPTableSchema AOwner)
            : base(AOwner)
        { }


        /// <summary>
        /// 分配函数
        /// ASource：来源对象
        /// </summary>
        /// <param name="ASource"></param>
        public void Assign(IGSPConstDefs ASource)
        {
            // Appends copies of code, description and value after any constants already present.
            // The list is not cleared first, so assigning the same source twice produces duplicate
            // codes.
            for (int i = 0; i < ASource.Count; i++)
            {
                // Insert(-1) appends, and runs the modify check and change notice for each
                // constant.
                IGSPConstDef intf = this.Insert(-1);
                intf.Code = ASource[i].Code;
                intf.Description = ASource[i].Description;
                intf.Value = ASource[i].Value;
            }
        }
        /// <summary>
        /// 检测名称编码的惟一性，多层的情况下，检测与上级名称编码是否惟一性
        /// 实现基类的方法
        /// </summary>
        protected override void CheckUniqueCode()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Each code is checked by the owning schema against the constants above it.
                this.FOwner.CheckConflictWithConst(this[i].Code, "常量代码[{0}]与上级常量重名",
                   BRITETIXStrings.CECConstCodeConflictWithConst, false);
            }
        }
        /// <summary>
        /// 创建常量定义，用来实例化对象
        /// </summary>
        /// <returns></returns>
        protected override TGSPSchemaDef CreateSchemaDef()
        {
            // New constants are created with this list as their owner.
            TGSPSchemaDef item = new TGSPConstDef(this);
            return item;
        }
        /// <summary>
        /// 按编码查找常数，若找到则返回，对应位置的对象
        /// </summary>
        /// <param name="ACode">编码</param>
        /// <returns></returns>
        public IGSPConstDef Find(string ACode)
        {
            // Returns null when no code or alias matches.
            IGSPConstDef def = this.DoFind(ACode) as TGSPConstDef;
            return def;
        }
        /// <summary>
        /// 获取GEP引擎
        /// </summary>
        /// <returns></returns>
        public virtual IGEPEngine GetGEPEngine()
        {
            // The engine is reached through the owner schema's model. Subclasses without a schema
            // owner override this.
            IGEPEngine gEPEngine = this.FOwner.Model.GEPEngine;
            return gEPEngine;
        }
        /// <summary>
        /// 在指定下标插入表常量定义，-1则表示追加在最后
        /// AIndex为常量下标
        /// </summary>
        /// <param name="AIndex"></param>
        /// <returns></returns>
        public IGSPConstDef Insert(int AIndex)
        {
            IGSPConstDef item;
            // DoInsert returns the final position, so the new item is read back at that index.
            int num = this.DoInsert(AIndex);
            item = (IGSPConstDef)this[num];
            return item;
        }
        /// <summary>
        /// 重写异常基类的异常处理方法
        /// </summary>
        /// <param name="AExceptionID"></param>
        /// <param name="ASchemaDef"></param>
        /// <param name="exception"></param>
        /// <param name="ex"></param>
        public override void HandleException(int AExceptionID, TGSPSchemaDef ASchemaDef, string exception = "", Exception ex = null)
        {
            // Ids 10, 11, 12, 20, 21 and 22 become table schema errors with codes 5012, 5010,
            // 5010, -1, 5017 and 5018. Any other id goes to the base handler, which handles index
            // errors.
            switch (AExceptionID)
            {
                case 10://常量代码不能为空
                    BRITETIXException.BRITETIXTableSchemaError("常量代码不能为空", this.FOwner, 5012, ex);
                    break;
                case 11://常量代码已存在
                case 12://常量别名已存在                
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("常量代码[{0}]已存在", ASchemaDef.Code), this.FOwner, 5010, ex);
                    break;
                case 20:
                    // Id 20 reports the passed message text and passes ex along when one is given.
                    BRITETIXException.BRITETIXTableSchemaError(exception, this.FOwner, -1, ex);
                    break;
                case 21://常量值不能为空
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("常量{0}值不能为空", ASchemaDef.Code), this.FOwner, 5017, ex);
                    break;
                case 22:
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("常量{0}值{1}非法",
                            ASchemaDef.Code, (ASchemaDef as TGSPConstDef).Value), this.FOwner, 5018, ex);
                    break;
                default:
                    base.HandleException(AExceptionID, ASchemaDef, exception, ex);
                    break;
            }
            return;
        }

        /// <summary>
        /// 获取常量的定义，对应下标的对象
        /// </summary>
        IGSPConstDef IGSPConstDefs.this[int AIndex]
        {
            get
            {
                // Uses an as cast. Items added through Insert or Assign are always TGSPConstDef,
                // which implements IGSPConstDef.
                return this[AIndex] as IGSPConstDef;
            }
        }
    }
}
