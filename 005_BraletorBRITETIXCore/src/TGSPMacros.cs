namespace Braletor.BRITETIX.Core {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    
    
    /// <summary>
    ///实现公式的基类，实现了字典操作方法，<see cref="IGSPMacros"/> is the IGSPMacros.<br/>
    ///</summary>
    public abstract class TGSPMacros : Dictionary<string, TGSPMacro> {
        
        public abstract TGSPTable Table {
            get;
        }
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="AKeyCaseSensitive">
        /// 区分大小写
        ///</param>
        /// <returns>
        /// <see cref="TGSPMacros" />
        ///</returns>
        public TGSPMacros(bool AKeyCaseSensitive = false) : 
                base(!AKeyCaseSensitive ? System.StringComparer.OrdinalIgnoreCase : System.StringComparer.Ordinal) {
        }
        
        public TGSPMacros(TGSPMacro macro) : 
                this(false) {
            this.Add(macro);
        }
        
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="macro">
        /// 计算公式对象
        ///</param>
        /// <returns>
        /// void
        ///</returns>
        public void Add(TGSPMacro macro) {
            Monitor.Enter(this);
            try {
                macro.SetOwner(this);
                this[macro.Code] = macro;
            }
            catch  {
                throw;
            }
            finally {
                Monitor.Exit(this);
            }
        }
        
        internal void Pack() {
        }
        
        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="code">
        /// 公式唯一序列号
        ///</param>
        /// <returns>
        /// <see cref="TGSPProvider" />
        ///</returns>
        internal TGSPProvider Find(string code) {
            if(ContainsKey(code)){
                return this[code];
            }
            return null;
        }
        
        internal TGSPMacro FindNode(TGSPKeyValueMacro tBRITETIXKeyValueMacro) {
            if(ContainsKey(tBRITETIXKeyValueMacro.Code)){
                return this[tBRITETIXKeyValueMacro.Code];
            }
            return null;
        }
        
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="oNode">
        /// 计算公式对象
        ///</param>
        /// <returns>
        /// void
        ///</returns>
        internal void Remove(TGSPMacro oNode) {
            Monitor.Enter(this);
            try {
                if(ContainsKey(oNode.Code)){
                    Remove(oNode.Code);
                }
            }
            finally {
                Monitor.Exit(this);
            }
        }
    }
}
