namespace Braletor.BRITETIX.Core {

    // Second piece of TGSPCustomProvider: the owner members that fields, macros, rules, view
    // triggers and evaluators override. A provider that names no table has no database either.
    public abstract partial class TGSPCustomProvider {

        public virtual TGSPTable Table {
            get {
                return null;
            }
        }

        public virtual TGSPDatabase Database {
            get {
                return this.Table == null ? null : this.Table.Database;
            }
        }
    }
}
