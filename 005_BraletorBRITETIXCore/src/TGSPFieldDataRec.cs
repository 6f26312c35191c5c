/*
 * Typed storage records, each built on TGSPFieldDataRec<T>, whose Value unboxes the untyped base
 * value to T. The value types are Byte as byte, Word as ushort, ShortInt as sbyte, SmallInt as
 * short, Int64 as long, Double as double and DateTime as System.DateTime. String and Blob hold
 * references. For the value-type records, Value must be assigned before it is read, because
 * unboxing a null base value throws NullReferenceException. Each Expr class adds an expression
 * string through IGSPExprFieldDataRec and keeps its parent's Value type. Blob has no Expr variant.
 */
namespace Braletor.BRITETIX.Core {
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_String : TGSPFieldDataRec<string> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Blob : TGSPFieldDataRec<byte[]> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Boolean : TGSPFieldDataRec<bool> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Byte : TGSPFieldDataRec<byte> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Word : TGSPFieldDataRec<ushort> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_ShortInt : TGSPFieldDataRec<sbyte> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_SmallInt : TGSPFieldDataRec<short> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Int64 : TGSPFieldDataRec<long> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_Double : TGSPFieldDataRec<double> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPFieldDataRec_DateTime : TGSPFieldDataRec<System.DateTime> {
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_String : TGSPFieldDataRec_String, IGSPExprFieldDataRec {
        
        /// <summary>
        /// An auto-property, so it starts as null, unlike the Double variant further down.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_Boolean : TGSPFieldDataRec_Boolean, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Expression text stored beside a bool value; the status flags and Value come unchanged
        /// from TGSPFieldDataRec.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_Byte : TGSPFieldDataRec_Byte, IGSPExprFieldDataRec {
        
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_Word : TGSPFieldDataRec_Word, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Value here is a ushort, so a result outside 0 to 65535 cannot be stored without
        /// conversion by the caller.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_ShortInt : TGSPFieldDataRec_ShortInt, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Value here is an sbyte, ranging from -128 to 127, while the Byte variant above ranges
        /// from 0 to 255.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_SmallInt : TGSPFieldDataRec_SmallInt, IGSPExprFieldDataRec {
        
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_LongInt : TGSPFieldDataRec_LongInt, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Derives from TGSPFieldDataRec_LongInt, the same int-valued base used by the key, enum
        /// and nested-table records.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_Int64 : TGSPFieldDataRec_Int64, IGSPExprFieldDataRec {
        
        public string Expr { get; set; }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_Double : TGSPFieldDataRec_Double, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Only this Double variant starts its Expr at string.Empty. Every other Expr in this file
        /// is an auto-property that starts as null.
        /// </summary>
        private string _expr = string.Empty;

        public string Expr {
            get {
                return _expr;
            }
            set {
                _expr = value;
            }
        }
    }

    /// @endcond
    
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPExprFieldDataRec_DateTime : TGSPFieldDataRec_DateTime, IGSPExprFieldDataRec {
        
        /// <summary>
        /// Value is a System.DateTime, so reading it before any assignment throws when the null
        /// base value is unboxed.
        /// </summary>
        public string Expr { get; set; }
    }

    /// @endcond
}
