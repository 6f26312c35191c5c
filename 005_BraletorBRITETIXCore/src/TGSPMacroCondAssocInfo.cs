/*
 * Reference info tied to one condition macro. It keeps the table schema and foreign-key list
 * inherited from TGSPRefInfo.
 */
namespace Braletor.BRITETIX.Core {
    
    /// <summary>
    /// <see cref="TGSPMacroCondAssocInfo" /> is the TGSPMacroCondAssocInfo.<br/>
    ///</summary>
    public class TGSPMacroCondAssocInfo : TGSPRefInfo {
        
        private TGSPMacro fMacro;
        
        /// <summary>
        /// 计算公式
        ///</summary>
        /// <returns>
        /// <see cref="TGSPMacro" />
        ///</returns>
        public TGSPMacro Macro {
            get {
                return this.fMacro;
            }
        }
        
        public TGSPMacroCondAssocInfo(TGSPMacro AMacro) {
            // The null check comes first because the later ProviderType check dereferences AMacro,
            // and that check expects ptConditionMacro.
            BRITETIXDebug.Assert((AMacro != null));
            this.fMacro = AMacro;
            BRITETIXDebug.Assert((AMacro.ProviderType == TGSPProviderType.ptConditionMacro));
        }
    }
}
