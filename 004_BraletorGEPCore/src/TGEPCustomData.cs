/*
 * Base data holder for the expression engine that keeps the null, invalid, assigned and ANSI-null
 * flags and declares one typed accessor per kind of value. Every typed getter and setter here
 * reports a not-implemented error through GEPUtils.GEPErrorFmt. Subclasses therefore override the
 * accessors for the type they return from DataType. AsVariant routes boxed values to and from the
 * typed accessor chosen by DataType, with date-times carried as OLE Automation doubles in AsFloat.
 * IsEqual applies the null rules and passes non-null pairs to DoCompareEqual, which subclasses
 * override.
 */
using System;
using System.IO;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    public abstract class TGEPCustomData : IGEPData
    {
        public const string SMethodNotImpl = "方法[{0}]未实现";

        public const string SInvalidDataType = "非法数据类型";

        public const string SInvalidListAssignParam = "列表Assign操作参数类型必须也是列表";

        /// <summary>
        /// Starts true, so a fresh instance holds no value until a setter clears it.
        /// </summary>
        protected bool FIsNull;

        protected bool FIsInvalid;

        protected bool FIsAssigned;

        /// <summary>
        /// Exposed only through AnsiNulls; IsEqual takes its null mode from its own parameter, not
        /// from this field.
        /// </summary>
        protected bool FAnsiNulls;
        /// <summary>
        /// New data starts null, valid and already marked assigned, with ANSI nulls off.
        /// </summary>
        public TGEPCustomData()
        {
            FIsInvalid = false;
            FIsNull = true;
            FIsAssigned = true;
            FAnsiNulls = false;
        }

        public abstract byte DataType
        {
            get;
        }

        public virtual string AsString
        {
            get
            {
                string result = "";
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsString";
                // The default accessors report their own name through GEPErrorFmt with the
                // SMethodNotImpl format. If that call returns, a getter yields its type's default
                // value, here an empty string.
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsString";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual double AsFloat
        {
            get
            {
                double result = 0;
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsFloat";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsFloat";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual int AsInteger
        {
            get
            {
                int result = 0;
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsInteger";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsInteger";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual long AsInt64
        {
            get
            {
                long result = 0;
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsInt64";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsInt64";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual bool AsBoolean
        {
            get
            {
                bool result = false;
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsBoolean";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsBoolean";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual Object AsPointer
        {
            get
            {
                Object result = default(Object);
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsPointer";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsPointer";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual Object AsInterface
        {
            get
            {
                Object result = default(Object);
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "GetAsInterface";
                GEPUtils.GEPErrorFmt(vText, vTempV);
                return result;
            }
            set
            {
                string vText = SMethodNotImpl;
                object[] vTempV = new object[1];
                vTempV[0] = "SetAsInterface";
                GEPUtils.GEPErrorFmt(vText, vTempV);
            }
        }

        public virtual Object AsVariant
        {
            get
            {
                Object result = null;
                // An invalid value raises an error before the null check, so even an invalid null
                // reports it.
                if (IsInvalid)
                {
                    GEPUtils.GEPError("节点值非法", 0);
                }
                if (IsNull)
                {
                    result = null;
                }
                else
                {
                    // DataType selects which typed getter supplies the boxed value, e.g. dtInteger
                    // boxes AsInteger as an int.
                    switch (DataType)
                    {
                        case (byte)TGEPDataType.dtNone:
                            {
                                result = null;
                                break;
                            }
                        case (byte)TGEPDataType.dtInteger:
                            {
                                result = AsInteger;
                                break;
                            }
                        case (byte)TGEPDataType.dtFloat:
                            {
                                result = AsFloat;
                                break;
                            }
                        case (byte)TGEPDataType.dtDateTime:
                            {
                                // FromOADate turns the stored double back into a DateTime, the
                                // inverse of the ToOADate used in the setter.
                                result = DateTime.FromOADate(AsFloat);
                                break;
                            }
                        case (byte)TGEPDataType.dtString:
                            {
                                result = AsString;
                                break;
                            }
                        case (byte)TGEPDataType.dtBoolean:
                            {
                                result = AsBoolean;
                                break;
                            }
                        case (byte)TGEPDataType.dtInterface:
                            {
                                result = AsInterface;
                                break;
                            }
                        // Types without a case here, such as the list types, report
                        // SInvalidDataType and leave the result null if that call returns.
                        default:
                            {
                                GEPUtils.GEPError(SInvalidDataType, 0);
                                break;
                            }
                    }
                }

                return result;
            }
            set
            {
                // A null value only sets IsNull, which also clears the invalid flag and marks the
                // data assigned; no typed setter runs.
                if (value == null)
                {
                    IsNull = true;
                    return;
                }

                switch (DataType)
                {
                    case (byte)TGEPDataType.dtInteger:
                        {
                            // The (int) cast unboxes only a boxed int; a boxed long or double
                            // throws InvalidCastException.
                            AsInteger = (int)value;
                            break;
                        }
                    case (byte)TGEPDataType.dtFloat:
                        {
                            // A boxed double is unboxed directly. Any other value fails the cast
                            // and is parsed from its ToString text instead, e.g. a boxed int 3
                            // becomes 3.0. double.Parse uses the current culture and throws
                            // FormatException on text it cannot read.
                            try
                            {
                                AsFloat = (double)value;
                            }
                            catch
                            {
                                AsFloat = double.Parse(value.ToString());
                            }
                            break;
                        }
                    case (byte)TGEPDataType.dtString:
                        {
                            AsString = value.ToString();
                            break;
                        }
                    case (byte)TGEPDataType.dtBoolean:
                        {
                            AsBoolean = (bool)value;
                            break;
                        }
                    case (byte)TGEPDataType.dtDateTime:
                        {
                            // A double is taken as an OLE Automation day number as it is. Anything
                            // else must be a boxed DateTime, converted with ToOADate, or the cast
                            // throws.
                            AsFloat = value is Double ? (double)value : ((DateTime)value).ToOADate();
                            break;
                        }
                    case (byte)TGEPDataType.dtInterface:
                        {
                            AsInterface = value;
                            break;
                        }
                    // dtNone and the list types have no case in the setter and report
                    // SInvalidDataType.
                    default:
                        {
                            GEPUtils.GEPError(SInvalidDataType, 0);
                            break;
                        }
                }
            }
        }

        public virtual bool IsNull
        {
            get
            {
                bool result = FIsNull;
                return result;
            }
            set
            {
                // Setting the null flag either way also clears the invalid flag and marks the data
                // assigned.
                FIsNull = value;
                FIsInvalid = false;
                FIsAssigned = true;
            }
        }
        public virtual bool IsInvalid
        {
            get
            {
                bool result = FIsInvalid;
                return result;
            }
            set
            {
                // Unlike IsNull, this setter leaves FIsNull as it was.
                FIsInvalid = value;
                FIsAssigned = true;
            }
        }

        public virtual bool IsAssigned
        {
            get
            {
                return FIsAssigned;
            }
            set
            {
                FIsAssigned = value;
            }
        }

        public virtual bool AnsiNulls
        {
            get
            {
                return FAnsiNulls;
            }
            set
            {
                FAnsiNulls = value;
            }
        }

        public virtual bool IsInterface
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public virtual bool IsList
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public virtual void Assign(IGEPData ASource)
        {
            // Copies only the three state flags; AnsiNulls and any value held by a subclass are
            // not copied here.
            FIsAssigned = ASource.IsAssigned;
            FIsInvalid = ASource.IsInvalid;
            FIsNull = ASource.IsNull;
        }

        public virtual void ClearData() { }

        /// <summary>
        /// Reports unequal by default, so IsEqual is false for any two non-null values unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool DoCompareEqual(IGEPData ASource)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// AAnsiNulls chooses the null rule, regardless of this object's AnsiNulls property.
        /// Without it, null equals null and null never equals a value; with it, any null operand
        /// gives false. Example: two null instances give true when AAnsiNulls is false and false
        /// when it is true.
        /// </summary>
        public bool IsEqual(IGEPData ASource, bool AAnsiNulls)
        {
            bool result;
            if (!AAnsiNulls)
            {
                if (IsNull)
                {
                    result = ASource.IsNull;
                }
                else if (ASource.IsNull)
                {
                    result = false;
                }
                else
                {
                    result = DoCompareEqual(ASource);
                }
            }
            else
            {
                if (IsNull || ASource.IsNull)
                {
                    result = false;
                }
                else
                {
                    result = DoCompareEqual(ASource);
                }
            }

            return result;
        }

        /// <summary>
        /// The base stream methods read and write nothing, so no flag is persisted at this level.
        /// </summary>
        public virtual void LoadFromStream(Stream AStream)
        {

        }

        public virtual void SaveToStream(Stream AStream)
        {

        }

        /// <summary>
        /// Method form of the AsVariant setter, under the same null and type rules.
        /// </summary>
        public void SetAsVariant(Object value)
        {
            AsVariant = value;
        }
    }
}
