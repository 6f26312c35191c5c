/*
 * Runtime instance of a condition macro definition with concrete parameter values. It is keyed by
 * its code and keeps a list of the records that own it. The constructor stores the owner
 * definition, the code and the values. Records are then added and removed one at a time.
 */
namespace Braletor.BRITETIX.Core {
    
    using Braletor.BRITETIX.Core;
    
    
    /// <summary>
    /// 包含指定的控制条件的宏定义
    /// <para>
    /// 与TGSPConditionMacroDef但是该类只是在运行时绑定变量时使用的
    /// </para>
    /// <para>
    /// 在前期定义中使用的是TGSPConditionMacroDef类
    /// </para>
    /// </summary>
    public class TGSPTransConditionMacroDef {
        
        private TGSPConditionMacroDef FOwner;
        
        private string FCode = string.Empty;
        
        /// <summary>
        /// The array reference is kept as given, so later changes to the caller's array show up
        /// here.
        /// </summary>
        private object[] FParamValues;
        
        private TGSPRecordList FOwnerRecords;
        
        public TGSPConditionMacroDef Owner {
            get {
                return this.FOwner;
            }
        }
        
        public string Code {
            get {
                return this.FCode;
            }
        }
        
        public object[] ParamValues {
            get {
                return this.FParamValues;
            }
        }
        
        /// <summary>
        /// The constructor always creates the list, so this count is available from construction
        /// onward.
        /// </summary>
        public int OwnerRecordCount {
            get {
                return this.FOwnerRecords.Count;
            }
        }
        
        public TGSPRecord GetOwnerRecords(int AIndex) {
            TGSPRecord result = null;
            BRITETIXDebug.Assert((this.FOwnerRecords != null));
            // An index outside the list returns null instead of throwing. With 2 records, index 2
            // or -1 gives null.
            if (((AIndex >= 0) 
                        && (AIndex < this.FOwnerRecords.Count))) {
                result = this.FOwnerRecords[AIndex];
            }
            return result;
        }
        
        public string Key {
            get {
                string result = this.FCode;
                return result;
            }
        }
        
        public TGSPTransConditionMacroDef(TGSPConditionMacroDef AOwner, string ACode, object[] AParamValues) {
            BRITETIXDebug.Assert((AOwner != null));
            BRITETIXDebug.Assert((AOwner.ConditionParser != null));
            // The owner's condition parser must exist and take at least one parameter.
            BRITETIXDebug.Assert((AOwner.ConditionParser.ParamCount > 0));
            BRITETIXDebug.Assert(!(string.IsNullOrEmpty(ACode)));
            BRITETIXDebug.Assert((AParamValues != null));
            this.FOwner = AOwner;
            this.FCode = ACode;
            this.FParamValues = AParamValues;
            this.FOwnerRecords = new TGSPRecordList();
        }
        
        public void AddOwnerRecord(TGSPRecord ARecord) {
            // Recreates the list if it is missing. The record is passed as IGSPRecord, and no
            // duplicate check is made.
            if ((this.FOwnerRecords == null)) {
                this.FOwnerRecords = new TGSPRecordList();
            }
            this.FOwnerRecords.Add(((IGSPRecord)(ARecord)));
        }
        
        public void RemoveOwnerRecord(TGSPRecord ARecord) {
            BRITETIXDebug.Assert((this.FOwnerRecords != null));
            this.FOwnerRecords.Remove(ARecord);
        }
    }
}
