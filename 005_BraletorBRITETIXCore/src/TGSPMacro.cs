/*
 * Formula provider that belongs to one TGSPMacros collection. Its Table and Database come from
 * that owner, and its Context comes from the Table. All three are null until an owner is set.
 */
namespace Braletor.BRITETIX.Core {
    
    using Braletor.GEP.Core;
    
    
    /// <summary>
    ///实现计算公式的基类，实现了属性的读取等方法，<see cref="IGSPMacro"/> is the IGSPMacro.<br/>
    ///</summary>
    public class TGSPMacro : TGSPProvider {
        
        private TGSPMacros FOwner;
        
        public TGSPMacros Owner {
            get {
                return this.FOwner;
            }
        }
        
        public override TGSPContext Context {
            get {
                // Checks Table rather than FOwner, but Table is null exactly when there is no
                // owner.
                if ((this.Table == null)) {
                    return null;
                }
                return this.Table.Context;
            }
        }
        
        public override TGSPDatabase Database {
            get {
                if ((this.FOwner == null)) {
                    return null;
                }
                return this.FOwner.Table.Database;
            }
        }
        
        public override TGSPTable Table {
            get {
                if ((this.FOwner == null)) {
                    return null;
                }
                return this.FOwner.Table;
            }
        }
        
        /// <summary>
        /// TGSPMacros.Add calls this before storing the macro. It only stores the reference and
        /// does not take the macro out of a previous owner.
        /// </summary>
        public virtual void SetOwner(TGSPMacros AOwner) {
            this.FOwner = AOwner;
        }
    }
}
