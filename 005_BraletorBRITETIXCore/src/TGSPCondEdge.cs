namespace Braletor.BRITETIX.Core {
    
#if false // TGSPFieldDataStatus is declared in Types.cs (the flags the engine uses)
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public enum TGSPFieldDataStatus {
        
        fdsNone = 0,
        
        fdsCalcField = 1,
        
        fdsLinkField = 2,
        
        /// <summary>
        /// 计算字段已经处理的标识
        /// </summary>
        fdsCalcFieldHandled = 4,
        
        fdsNeedCalc = 8,
        
        fdsPartNull = 16,
    }
#endif
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec {
        
        private TGSPFieldDataStatus FStatus;
        
        private object _value;

        public bool ContainsStatus(TGSPFieldDataStatus statu) {
            return (FStatus & statu) == statu;
        }

        public void AddStatus(TGSPFieldDataStatus statu) {
            if (Status == TGSPFieldDataStatus.fdsNone) {
                FStatus = statu;
            }
            else {
                FStatus = FStatus | statu;
            }
        }

        public void RemoveStatus(TGSPFieldDataStatus statu) {
            if (ContainsStatus(statu)) {
                FStatus = FStatus ^ statu;
            }
        }

        public TGSPFieldDataStatus Status {
            get {
                return FStatus;
            }
            set {
                FStatus = value;
            }
        }

        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec<T> : TGSPFieldDataRec {
        
        public T Value {
            get {
                return ((T)(base.Value));
            }
            set {
                base.Value = value;
            }
        }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_LongInt : TGSPFieldDataRec<int> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPPrimaryKeyDataRec : TGSPFieldDataRec_LongInt {
    }

    /// @endcond
    
    /// <summary>
    /// 外键数据的存储结构
    /// </summary>
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPForeignKeyDataRec : TGSPFieldDataRec_LongInt {
        
        public TGSPRecord MasterRecord;

        public TGSPProviderObjectList AssocProviders;
    }

    /// @endcond
    
    /// <summary>
    /// 枚举字段的存储结构
    /// </summary>
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPEnumFieldDataRec : TGSPFieldDataRec_LongInt {
    }

    /// @endcond
    
    /// <summary>
    /// 嵌套明细字段的存储结构
    /// </summary>
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPNestedTableFieldDataRec : TGSPFieldDataRec_LongInt {
        
        public TGSPTable Table { get; set; }
    }

    /// @endcond
}
