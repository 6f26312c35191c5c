using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GEPCustomData
{
#if false // a repeat of 004's TGEPCustomData (TGEPCustomData.cs), which is built
    /// <summary>
    /// Base for script values that carry no scalar payload: every As* accessor raises the
    /// not-implemented error unless a subclass overrides it, and the null, invalid and assigned
    /// flags live here.
    /// </summary>
    public abstract class TGEPCustomData : IGEPData
    {
        public const string SMethodNotImpl = "方法[{0}]未实现";
        public const string SInvalidDataType = "非法数据类型";
        public const string SInvalidListAssignParam = "列表Assign操作参数类型必须也是列表";
        protected bool _isNull;
        protected bool _isInvalid;
        protected bool _isAssigned;
        protected bool _ansiNulls;

        #region 语法分析用到的各种属性
        public string AsString
        {
            get
            {
                // The error call is expected to throw; the return after it only satisfies the
                // compiler.
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsString");
                return "";

            }
            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsString");
            }
        }
        public double AsFloat
        {
            get
            {   
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsFloat");
                return 0.0;   
            }

            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsFloat");
            }
        }

        public int AsInteger
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsInteger");
                return 0;
            }

            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsInteger");
            }
        }

        public long AsInt64
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsInt64");
                return 0;
            }
            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsInt64");
            }
        }

        public bool AsBoolean
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsBoolean");
                return false;
            }

            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsBoolean");
            }
        }

        public int AsPointer
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsPointer");
                return 0;
            }
            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsPointer");
            }
        }

        public object AsInterface
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsInterface");
                return null;
            }
            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsInterface");
            }
        }

        /// <summary>
        /// Dispatches on DataType to the typed accessors, so it works only for subclasses that
        /// override the matching accessor and report a known type code.
        /// </summary>
        public object AsVariant
        {
            get
            {
                object AResult = null;

                // An invalid value raises an error before the null check, so invalid takes
                // priority over null.
                if (IsInvalid)
                    GEPUtils.GEPError("数据值非法", 0);

                if (IsNull)
                {
                    AResult = null;
                    return AResult;
                }

                switch (DataType)
                {
                    case (Byte)TGEPDataType.dtNull:
                        AResult = null;
                        break;
                    case (Byte)TGEPDataType.dtInteger:
                        AResult = AsInteger;
                        break;
                    case (Byte)TGEPDataType.dtFloat:
                        AResult = AsFloat;
                        break;
                    // Currency is read through AsFloat, so it comes back as a double.
                    case (Byte)TGEPDataType.dtCurrency:
                        AResult = (double)AsFloat;
                        break;;
                    case (Byte)TGEPDataType.dtString:
                        AResult = AsString;
                        break;
                    case (Byte)TGEPDataType.dtBoolean:
                        AResult = AsBoolean;
                        break;
                    case (Byte)TGEPDataType.dtInterface:
                        AResult = AsInterface;
                        break;

                    default:
                        GEPUtils.GEPError(SInvalidDataType, 0);
                        break;
                }

                return AResult;
            }
            set
            {
                // Assigning null sets only the null flag and leaves the stored payload untouched.
                if (value == null)
                {
                    IsNull = true;
                    return;
                }

                switch (DataType)
                {
                    case (Byte)TGEPDataType.dtInteger:
                        // These are unboxing casts, so the boxed type must match exactly; a boxed
                        // long assigned to an integer slot throws InvalidCastException.
                        AsInteger = (int)value;
                        break;
                    case (Byte)TGEPDataType.dtFloat:
                    case (Byte)TGEPDataType.dtCurrency:
                        AsFloat = (double)value;
                        break;
                    case (Byte)TGEPDataType.dtString:
                        AsString = (string)value;
                        break;
                    case (Byte)TGEPDataType.dtBoolean:
                        AsBoolean = (bool)value;
                        break;
                    case (Byte)TGEPDataType.dtInterface:
                        AsInterface = value;
                        break;

                    default:
                        GEPUtils.GEPError(SInvalidDataType, 0);
                        break;
                }
            }
        }
        #endregion

        #region 一般属性

        public Byte DataType
        {
            get
            {
               return GetDataType();
            }
        }

        /// <summary>
        /// Returns 0 unless overridden, so a subclass that leaves it alone falls to the
        /// invalid-type branch in AsVariant.
        /// </summary>
        protected virtual byte GetDataType()
        {
            return 0;
        }

        public bool IsNull {
            get { return _isNull; }
            // Setting null also clears the invalid flag and marks the value as assigned, so a
            // value is never both null and invalid after this setter.
            set
            {
                _isNull = value;
                _isInvalid = false;
                _isAssigned = true;
            }
        }

        public bool IsInvalid
        {
            get { return _isInvalid; }
            set {
                _isInvalid = value;
                _isAssigned = true;
            }
        }

        public bool IsAssigned
        {
            get { return _isAssigned; }
            set { _isAssigned = value; }
        }
        #endregion

        public bool AnsiNulls
        {
            get { return _ansiNulls; }
            set { _ansiNulls = value; }
        }

        public bool IsInterface
        {
            get { return false; }
        }

        public bool IsList
        {
            get { return false; }
        }

        /// <summary>
        /// Copies only the state flags; subclasses that hold data must override this and copy their
        /// own payload.
        /// </summary>
        public virtual void Assign(IGEPData source)
        {
            _isAssigned = source.IsAssigned;
            _isInvalid = source.IsInvalid;
            _isNull = source.IsNull;
        }

        protected virtual void ClearData()
        {
        }

        /// <summary>
        /// A new value starts as null but already counts as assigned.
        /// </summary>
        public TGEPCustomData()
        {
            _isInvalid = false;
            _isNull = true;
            _isAssigned = true;
            _ansiNulls = false;
        }
        
        protected virtual bool DoCompareEqual(IGEPData source)
        {
            return false;   // 仅仅为了编译不报Warning而加的代码，子类要覆盖
        }

        /// <summary>
        /// Without ANSI nulls, two nulls are equal and null is unequal to any non-null. With ANSI
        /// nulls, any comparison involving null is false, so null never equals null. DoCompareEqual
        /// runs only when neither side is null.
        /// </summary>
        public bool IsEqual(IGEPData source, bool ansiNulls)
        {
            bool AResult;

            if (!ansiNulls)
            {
                if (IsNull)
                    AResult = source.IsNull;
                else
                    if (source.IsNull)
                        AResult = false;
                    else
                        AResult = DoCompareEqual(source);
            }
            else
            {
                if (IsNull || source.IsNull)
                    AResult = false;
                else
                    AResult = DoCompareEqual(source);
            }

            return AResult;
        }

        protected bool GetIsAssigned()
        {
            return _isAssigned;
        }

        protected bool GetAnsiNulls()
        {
            return _ansiNulls;
        }

        void IGEPData.ClearData()
        {
            
        }

        public void SetAsVariant(object AValue)
        {
            AsVariant = AValue;
        }

        object IGEPData.AsPointer
        {
            get
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "GetAsPointer");
                return null;
            }
            set
            {
                GEPUtils.GEPErrorFmt(SMethodNotImpl, "SetAsPointer");
            }
        }

        public void LoadFromStream(System.IO.Stream AStream)
        {
            GEPUtils.GEPErrorFmt(SMethodNotImpl, "LoadFromStream");
        }

        public void SaveToStream(System.IO.Stream AStream)
        {
            GEPUtils.GEPErrorFmt(SMethodNotImpl, "SaveToStream");
        }
    }
#endif

    /// <summary>
    /// Cursor value type; it only reports its type code, so its value accessors fall back to the
    /// base errors.
    /// </summary>
    public class TGEPCursorData : TGEPCustomData
    {
        public override byte DataType
        {
            get { return (byte)TGEPGQLDataType.dtCursor; }
        }
    }
}
