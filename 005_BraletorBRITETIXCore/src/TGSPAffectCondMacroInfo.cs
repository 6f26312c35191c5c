/*
 * Holds one macro together with the records it affects. After CalcOldVals, it also holds the
 * condition value the macro gave for each record, stored at the same index as that record in
 * Records.
 */
namespace Braletor.BRITETIX.Core {
    
    using System.Collections.Generic;
    
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPAffectCondMacroInfo {
        
        private TGSPMacro FMacro;
        
        public TGSPMacro Macro {
            get {
                return this.FMacro;
            }
        }
        
        private TGSPRecordList FRecords = new TGSPRecordList();
        
        public TGSPRecordList Records {
            get {
                return this.FRecords;
            }
        }
        
        private List<bool> fOldVals = new List<bool>();
        
        public List<bool> OldVals {
            get {
                return this.fOldVals;
            }
        }
        
        /// <summary>
        /// The macro must be a TGSPConditionMacro or the cast throws, and each value is evaluated
        /// with null as the second argument. OldVals is not cleared first, so new values are
        /// inserted ahead of any earlier ones. They line up with Records only when OldVals starts
        /// out empty.
        /// </summary>
        public void CalcOldVals() {
            for (int i = 0; (i < this.FRecords.Count); i++) {
                this.OldVals.Insert(i, ((TGSPConditionMacro)(this.FMacro)).ConditionValue(this.Records[i], null));
            }
        }
        
        public TGSPAffectCondMacroInfo(TGSPMacro AMacro) : 
                base() {
            this.FMacro = AMacro;
        }
    }
    /// @endcond
}
