/*
 * Wraps a macro so it can be keyed by the macro's Code. The Code is read on each access of Key, so
 * a changed Code changes the key.
 */
namespace Braletor.BRITETIX.Core {
    
    public class TGSPMacroNode {
        
        private TGSPMacro FMacro;
        
        public string Key {
            get {
                BRITETIXDebug.Assert((FMacro != null));
                return this.FMacro.Code;
            }
        }
        
        public TGSPMacroNode(TGSPMacro AMacro) {
            this.FMacro = AMacro;
        }
    }
}
