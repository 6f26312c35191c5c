/*
 * Base provider that exposes one value through typed accessors. By default each accessor except
 * AsDatetime raises error 7005, so a subclass overrides the accessor that matches its DataType.
 * Value reports error 61 for an invalid provider and null for a null one. Otherwise it picks one
 * accessor from the base data type of DataType. Setters of Value, Expression, IsNull and IsInvalid
 * discard their input unless overridden, and the parser hooks do nothing here.
 */
namespace Braletor.BRITETIX.Core {
    
    using Braletor.BRITETIX.Core;
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// 实现主子从查询的基类，<see cref="TGSPCustomProvider" /> is the TGSPCustomProvider.<br/>
    ///</summary>
    public abstract partial class TGSPCustomProvider : IGSPProvider {
        
        /// <summary>
        /// Only subclasses can set this, since the setter is protected.
        /// </summary>
        public TGSPProviderType ProviderType { get; protected set; }
        
        /// <summary>
        /// 获取
        ///</summary>
        /// <returns>
        /// <see cref="string" />
        ///</returns>
        public virtual string ProviderCaption {
            // Both the caption and the Identity below default to Code, so overriding Code alone
            // changes all three.
            get {
                return this.Code;
            }
        }
        
        public virtual string Identity {
            get {
                return this.Code;
            }
        }
        
        public virtual string Code {
            get {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// With the default dtString, Value reads AsString, which raises 7005 unless a subclass
        /// overrides it.
        /// </summary>
        public virtual TGSPDataType DataType {
            get {
                return TGSPDataType.dtString;
            }
        }
        
        /// <summary>
        /// This is the only value stored in this class. While it is unset, Value derives a datetime
        /// from AsFloat instead.
        /// </summary>
        private System.Nullable<System.DateTime> FAsDatetime;
        
        /// <summary>
        /// Every As accessor in this block raises BRITETIXError with code 7005 on both get and set.
        /// A subclass that supports a type must override both halves.
        /// </summary>
        public virtual string AsString {
            get {
                BRITETIXException.BRITETIXError("", 7005);
                return "";
            }
            set {
                BRITETIXException.BRITETIXError("", 7005);
            }
        }
        
        public virtual double AsFloat {
            get {
                BRITETIXException.BRITETIXError("", 7005);
                return 0;
            }
            set {
                BRITETIXException.BRITETIXError("", 7005);
            }
        }
        
        public virtual int AsInteger {
            get {
                BRITETIXException.BRITETIXError("", 7005);
                return 0;
            }
            set {
                BRITETIXException.BRITETIXError("", 7005);
            }
        }
        
        public virtual long AsInt64 {
            get {
                BRITETIXException.BRITETIXError("", 7005);
                return 0;
            }
            set {
                BRITETIXException.BRITETIXError("", 7005);
            }
        }
        
        public virtual bool AsBoolean {
            get {
                BRITETIXException.BRITETIXError("", 7005);
                return false;
            }
            set {
                BRITETIXException.BRITETIXError("", 7005);
            }
        }
        
        public virtual System.DateTime AsDatetime {
            get {
                // Returns default(DateTime) when nothing was ever assigned, but Value tests
                // HasValue and does not use this getter.
                return this.FAsDatetime.GetValueOrDefault();
            }
            set {
                this.FAsDatetime = value;
            }
        }
        
        /// <summary>
        /// Order matters here: the invalid check wins over the null check. For a datetime base
        /// type, an assigned FAsDatetime is returned boxed as a DateTime. Otherwise AsFloat is read
        /// as an OLE Automation date, where 0.5 gives noon on that format's base day. An unknown
        /// base type yields null.
        /// </summary>
        public virtual object Value {
            get {
                object result = null;
                if (this.IsInvalid) {
                    BRITETIXException.BRITETIXError("数据值非法", 61);
                }
                else if (this.IsNull) {
                    result = null;
                }
                else {
                    switch (BRITETIXHelper.BaseDataTypeOf(this.DataType)) {
                        case TGSPBaseDataType.bdtFloat:
                            result = this.AsFloat;
                            break;
                        case TGSPBaseDataType.bdtDatetime:
                            if (this.FAsDatetime.HasValue) {
                                result = this.FAsDatetime;
                            }
                            else {
                                result = DateTime.FromOADate(this.AsFloat);
                            }
                            break;
                        case TGSPBaseDataType.bdtInteger:
                            result = this.AsInteger;
                            break;
                        case TGSPBaseDataType.bdtInt64:
                            result = this.AsInt64;
                            break;
                        case TGSPBaseDataType.bdtString:
                            result = this.AsString;
                            break;
                        case TGSPBaseDataType.bdtBoolean:
                            result = this.AsBoolean;
                            break;
                        default:
                            result = null;
                            break;
                    }
                }
                return result;
            }
            set {
            }
        }
        
        /// <summary>
        /// Defaults to the AsString text, so it raises 7005 unless AsString is overridden.
        /// </summary>
        public virtual string Expression {
            get {
                return this.AsString;
            }
            set {
            }
        }
        
        /// <summary>
        /// By default a provider is never null and never invalid, so Value always goes on to the
        /// type switch.
        /// </summary>
        public virtual bool IsNull {
            get {
                return false;
            }
            set {
            }
        }
        
        public virtual bool IsInvalid {
            get {
                return false;
            }
            set {
            }
        }
        
        /// <summary>
        /// These lifecycle hooks do nothing in this class. TGSPProvider overrides BuildParser,
        /// ClearParser, RefVar and UnRefVar.
        /// </summary>
        public virtual void BuildParser() {
        }
        
        public virtual void ClearAssocInfos() {
        }
        
        public virtual void ClearParser() {
        }
        
        public virtual void RefreshExpr() {
        }
        
        public virtual void RefreshValue() {
        }
        
        /// <summary>
        /// Returning false means no variable was bound.
        /// </summary>
        public virtual bool RefVar() {
            return false;
        }
        
        public virtual void UnRefVar() {
        }
        
        /// <summary>
        /// 获取值
        ///</summary>
        /// <returns>
        /// <see cref="object" />
        ///</returns>
        public object AsVariant {
            // A non-virtual alias, so overriding Value also changes what this returns.
            get {
                return this.Value;
            }
        }
        
        /// <summary>
        /// Exposes this class's own Database and Table members through the IGSPProvider interface.
        /// </summary>
        IGSPDatabase IGSPProvider.Database {
            get {
                return this.Database;
            }
        }
        
        IGSPTable IGSPProvider.Table {
            get {
                return this.Table;
            }
        }
    }
}
