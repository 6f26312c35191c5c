///<summary>结构定义基类</summary>
namespace Braletor.BRITETIX.Core {
    using Braletor.Common;

    /// <summary> 构定义基类</summary>
    public abstract class TGSPSchemaDef {

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        protected string FCode = string.Empty;
        protected TGSPSchemaDefs FOwner;

        /// <summary>所有者表结构</summary>
        public virtual TGSPTableSchema TableSchema {
            // Reads the owner's own FOwner, so a definition built with a null owner throws
            // NullReferenceException here.
            get { return FOwner.FOwner; }
        }

        /// <summary>编码</summary>
        public virtual string Code {
            get { return FCode; }
            set { FCode = value; }
        }

        /// <summary>别名编码</summary>
        public virtual string AliasCode { get; set; }

        /// <summary>所有者结构定义集</summary>
        public virtual TGSPSchemaDefs Owner {
            get { return FOwner; }
        }

        /// <summary>
        /// The owner is fixed at construction; no setter exists to change it later.
        /// </summary>
        public TGSPSchemaDef(TGSPSchemaDefs AOwner) {
            FOwner = AOwner;
        }

        /// <summary>编译</summary>
        public abstract void Compile();

        /// <summary>标记</summary>
        public object Tag {
            // Free slot for callers; nothing in this class reads it.
            get;
            set;
        }
    }
}
