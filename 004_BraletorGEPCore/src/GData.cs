/*
 * Holds the concrete typed values of the expression engine. Each class keeps one native value next
 * to the invalid, assigned and null flags inherited from TGEPCustomData, and converts that value
 * on demand through the As* properties. Most typed getters check the flags in a fixed order: an
 * invalid value reports an error, then an unassigned one does, and a null value returns a default.
 * Most setters store the value and mark it valid, assigned and non-null. Assign copies from
 * another IGEPData after base.Assign, DoCompareEqual compares through a shared accessor, and each
 * DataType byte matches its factory in GDataTypeFunc.cs.
 */
using System;
using System.IO;
using Braletor.Common;
using Braletor.Common.IO;


namespace Braletor.GEP.Core {
    /// <summary>
    /// 空值数据
    /// </summary>
    public class TGEPNullData : TGEPCustomData {
        /// <summary>
        /// Every accessor returns a fixed default, so this type keeps no storage; IsNull is always
        /// true and IsInvalid always false.
        /// </summary>
        public override string AsString {
            get {
                string ret = "";
                return ret;
            }
        }

        public override double AsFloat {
            get {
                double ret = 0;
                return ret;
            }
        }

        public override int AsInteger {
            get {
                int ret = 0;
                return ret;
            }
        }
        public override Int64 AsInt64 {
            get {
                Int64 ret = 0;
                return ret;
            }
        }

        public override bool AsBoolean {
            get {
                bool ret = false;
                return ret;
            }
        }

        public override object AsPointer {
            get {
                object ret = null;
                return ret;
            }
        }

        public override object AsInterface {
            get {
                object ret = null;
                return ret;
            }
        }

        public override object AsVariant {
            get {
                object ret = null;
                return ret;
            }
        }

        /// <summary>
        /// Type code 1, the same code that TGEPNullDataFactory registers.
        /// </summary>
        public override byte DataType {
            get {
                byte ret = 1;
                return ret;
            }
        }

        public override bool IsNull {
            get {
                bool ret = true;
                return ret;
            }
        }

        public override bool IsInvalid {
            get {
                bool ret = false;
                return ret;
            }
        }

        /// <summary>
        /// Copying into a null value is not supported; any call reports an error through
        /// GEPErrorFmt.
        /// </summary>
        public override void Assign(IGEPData ASource) {
            GEPUtils.GEPErrorFmt(SMethodNotImpl, "Assign");
        }
    }

    /// <summary>
    /// 整数
    /// </summary>
    public class TGEPIntegerData : TGEPCustomData {
        /// <summary>
        /// Only the number is stored here; whether it means anything depends on the invalid,
        /// assigned and null flags kept by the base class.
        /// </summary>
        private Int32 FValue;



        public override string AsString {
            get {
                string ret = "";
                // The checks run in a fixed order: an invalid value errors before an unassigned
                // one, and a null value falls through to return the empty string.
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    ret = FValue.ToString();
                }
                return ret;
            }
            set {
                // Non-blank text is parsed with Convert.ToInt32, so "42" stores 42, while "4.2" or
                // out-of-range text throws; blank or whitespace text instead marks the value as a
                // valid, assigned null.
                if (value.Trim() != "")
                    this.AsInteger = Convert.ToInt32(value);
                else {
                    this.FIsInvalid = false;
                    this.FIsAssigned = true;
                    this.FIsNull = true;
                }
            }
        }

        public override double AsFloat {
            get {
                // Goes through AsInteger, so the same state checks apply and a null value reads as
                // 0.0.
                double ret = this.AsInteger;
                return ret;
            }
        }

        public override int AsInteger {
           
            get {
                int ret = 0;
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!FIsNull) {
                    ret = FValue;
                }
                return ret;
            }
            // Storing any number clears a previous null or invalid state.
            set {
                FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }
        }

        public override Int64 AsInt64 {
            get {
                Int64 ret = 0;
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!FIsNull) {
                    // The 32-bit value widens to Int64, so this cannot overflow.
                    ret = FValue;
                }
                return ret;
            }
        }

        public override byte DataType {
            get {
                // Type code 10; TGEPIntegerDataFactory uses the same code and lists which other
                // codes this type may be assigned to.
                byte ret = 10;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            // base.Assign runs first, and the value is copied only when the source is valid and
            // non-null, so otherwise FValue keeps its old content; a float source of 3.7 arrives
            // through its AsInteger getter as 4.
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                this.FValue = ASource.AsInteger;
        }

        /// <summary>
        /// Resets only the stored number; unlike the string, datetime and interface types, it
        /// leaves the null flag as it was.
        /// </summary>
        public override void ClearData() {
            this.FValue = 0;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            // Compares through the getters, so both sides must be valid and assigned; a null side
            // reads as 0 here.
            bool ret = this.AsInteger == ASource.AsInteger;
            return ret;
        }




    }

    /// <summary>
    /// 64位整数
    /// </summary>
    public class TGEPInt64Data : TGEPCustomData {
        /// <summary>
        /// Same state rules as the 32-bit type, with the value held as Int64.
        /// </summary>
        private Int64 FValue;
        public override string AsString {
            get {
                string ret = "";
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    ret = FValue.ToString();
                }
                return ret;
            }
            set {
                // Parsed with Convert.ToInt64, so text up to 9223372036854775807 is accepted;
                // blank text sets the null state just as in the integer type.
                if (value.Trim() != "")
                    this.AsInt64 = Convert.ToInt64(value);
                else {
                    this.FIsInvalid = false;
                    this.FIsAssigned = true;
                    this.FIsNull = true;
                }
            }
        }

        public override double AsFloat {
            get {
                // Converting Int64 to double can lose precision above 2^53 (9007199254740992).
                double ret = this.AsInt64;
                return ret;
            }
        }

        /// <summary>
        /// Only a setter is overridden: the int widens into FValue, and the value is marked valid,
        /// assigned and non-null.
        /// </summary>
        public override int AsInteger {
            set {
                FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }
        }

        public override Int64 AsInt64 {
            get {
                Int64 ret = 0;
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!FIsNull) {
                    ret = FValue;
                }
                return ret;
            }
            set {
                FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }
        }

        public override byte DataType {
            get {
                // Type code 17.
                byte ret = 17;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            // Reads the source through AsInt64, so a 32-bit integer source widens, and a float
            // source is converted by that source's own getter.
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                this.FValue = ASource.AsInt64;

        }

        public override void ClearData() {
            this.FValue = 0;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            bool ret = GrandSysUtils.SameValue(this.AsInt64, ASource.AsInt64);
            return ret;
        }




    }

    /// <summary>
    /// 浮点数
    /// </summary>
    public class TGEPFloatData : TGEPCustomData {
        private double FValue;


        public override string AsString {
            get {
                string ret = "";
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    // Convert.ToString formats with the current culture, so the decimal separator
                    // follows it.
                    ret = Convert.ToString(FValue);
                }
                return ret;
            }
            set {
                if (value.Trim() != "")
                    this.AsFloat = Convert.ToDouble(value);
                else {
                    this.FIsInvalid = false;
                    this.FIsAssigned = true;
                    this.FIsNull = true;
                }
            }
        }

        public override double AsFloat {
            get {
                double ret = 0;
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    ret = FValue;
                }
                return ret;
            }
            set {
                this.FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }
        }

        public override int AsInteger {
            get {
                // Convert.ToInt32 rounds to the nearest integer, and halves go to the even
                // neighbour: 2.5 gives 2, 3.5 gives 4 and 2.4 gives 2; values outside the Int32
                // range throw OverflowException.
                return Convert.ToInt32(this.AsFloat);
            }
            set {
                // The integer is stored as a double through AsFloat, which also updates the state
                // flags.
                this.AsFloat = value;
            }
        }

        public override Int64 AsInt64 {
            get {
                // Same rounding as AsInteger, but into Int64.
                return Convert.ToInt64(this.AsFloat);
            }
            set {
                this.AsFloat = value;
            }
        }

        public override byte DataType {
            get {
                // Type code 11.
                byte ret = 11;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                this.FValue = ASource.AsFloat;
        }

        public override void ClearData() {
            this.FValue = 0;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            return GrandSysUtils.SameValue(this.AsFloat, ASource.AsFloat);
        }



    }

    /// <summary>
    /// 日期时间
    /// </summary>
    public class TGEPDatetimeData : TGEPCustomData {
        /// <summary>
        /// Holds an OLE Automation date: whole days in the integer part and the time of day as the
        /// fraction.
        /// </summary>
        private double FValue;


        public override string AsString {
            get {
                string ret = "";
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    // Formats through AsFloat and DateTime.FromOADate; the text layout comes from
                    // GrandStrUtils.DateTimeToChsStr.
                    ret = GrandStrUtils.DateTimeToChsStr(DateTime.FromOADate(this.AsFloat));
                }
                return ret;
            }
            set {
                if (value.Trim() != "")
                    this.AsFloat = GrandStrUtils.ChsStrToDateTime(value).ToOADate();
                else {
                    this.FIsInvalid = false;
                    this.FIsAssigned = true;
                    this.FIsNull = true;
                }
            }
        }

        public override double AsFloat {
            get {
                // Returns FValue directly, without the invalid and unassigned checks that AsString
                // makes, so a cleared or null value reads as its stored number.
                double ret = this.FValue;
                return ret;
            }
            set {
                this.FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }

        }

        /// <summary>
        /// The day number, without the time of day.
        /// </summary>
        public override int AsInteger {
            get {
                // Math.Truncate drops the fraction, so 45000.75 gives 45000; because AsFloat makes
                // no state checks, this getter makes none either.
                return (int)Math.Truncate(this.AsFloat);
            }
        }

        public override byte DataType {
            get {
                // Type code 14.
                byte ret = 14;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                this.FValue = ASource.AsFloat;
        }

        public override void ClearData() {
            this.FValue = 0;
            // Unlike the numeric types, clearing here also marks the value null.
            this.FIsNull = true;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            return GrandSysUtils.SameValue(this.AsFloat, ASource.AsFloat);
        }



    }

    /// <summary>
    /// 字符串
    /// </summary>
    public class TGEPStringData : TGEPCustomData {

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string FValue = string.Empty;
        public override string AsString {
            get {
                string ret = "";
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    ret = FValue;
                }
                return ret;
            }
            set {
                // The text is stored first and the null flag is derived from it: with ANSI nulls
                // on, any text, even "", counts as a non-null value; with them off, "" becomes
                // null.
                this.FValue = value;
                if (FAnsiNulls) {
                    this.IsNull = false;
                } else {
                    this.IsNull = FValue == "";
                }
            }
        }

        // Blank or null text reads as 0 or false; other text must convert, or Convert throws.
        public override int AsInteger {
            get {
                string s = this.AsString;
                return s.Trim() == "" ? 0 : Convert.ToInt32(s);
            }
        }

        public override Int64 AsInt64 {
            get {
                string s = this.AsString;
                return s.Trim() == "" ? 0 : Convert.ToInt64(s);
            }
        }

        public override double AsFloat {
            get {
                string s = this.AsString;
                return s.Trim() == "" ? 0 : Convert.ToDouble(s);
            }
        }

        public override bool AsBoolean {
            get {
                string s = this.AsString;
                // Convert.ToBoolean accepts only "true" or "false" in any letter case, so "1" or
                // "yes" throws FormatException.
                return s.Trim() != "" && Convert.ToBoolean(s);
            }
        }

        public override byte DataType {
            get {
                // Type code 12.
                byte ret = 12;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            // The source's AsString gives its text form, so an integer 42 becomes "42"; this path
            // does not re-derive the null flag the way the AsString setter does.
            if (!ASource.IsInvalid && !ASource.IsNull)
                FValue = ASource.AsString;
        }


        public override void ClearData() {
            FValue = "";
            FIsNull = true;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            // string.Equals is ordinal and case-sensitive, so "abc" and "ABC" differ; a null side
            // reads as "".
            bool ret = this.AsString.Equals(ASource.AsString);
            return ret;
        }


    }

    /// <summary>
    /// 布尔
    /// </summary>
    public class TGEPBooleanData : TGEPCustomData {
        private bool FValue;


        public override string AsString {
            get {
                string ret = "";
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    // bool.ToString yields "True" or "False", and the setter's Convert.ToBoolean
                    // parses either one back.
                    ret = FValue.ToString();
                }
                return ret;
            }
            set {
                if (value.Trim() != "")
                    this.AsBoolean = Convert.ToBoolean(value);
                else {
                    this.FIsInvalid = false;
                    this.FIsAssigned = true;
                    this.FIsNull = true;
                }
            }
        }

        public override bool AsBoolean {
            get {
                bool ret = false;
                if (this.FIsInvalid) {
                    GEPUtils.GEPError("节点值非法");
                } else if (!this.FIsAssigned) {
                    GEPUtils.GEPError("节点未赋值");
                } else if (!this.FIsNull) {
                    ret = this.FValue;
                }
                return ret;
            }
            set {
                FValue = value;
                this.FIsInvalid = false;
                this.FIsAssigned = true;
                this.FIsNull = false;
            }
        }

        public override byte DataType {
            get {
                // Type code 13.
                byte ret = 13;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                FValue = ASource.AsBoolean;
        }

        public override void ClearData() {
            FValue = false;
        }


        protected override bool DoCompareEqual(IGEPData ASource) {
            bool ret = this.AsBoolean == ASource.AsBoolean;
            return ret;
        }

    }


    /// <summary>
    /// 接口
    /// </summary>
    public class TGEPInterfaceData : TGEPCustomData {
        /// <summary>
        /// Holds any object reference; a null reference is the null state.
        /// </summary>
        private Object FValue;
        public override object AsInterface {
            get {
                Object ret = FValue;
                return ret;
            }
            set {
                FValue = value;
                // The null flag follows the reference: assigning null marks the value null, and
                // any object marks it non-null.
                this.IsNull = value == null;
            }
        }

        public override byte DataType {
            get {
                byte ret = 15;
                return ret;
            }
        }

        /// <summary>
        /// The one type in this file that reports IsInterface as true.
        /// </summary>
        public override bool IsInterface {
            get {
                return true;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull)
                FValue = ASource.AsInterface;
        }

        public override void ClearData() {
            FValue = null;
            FIsNull = true;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            // The == operator on object compares references, so two values are equal only when
            // they hold the same instance.
            bool ret = this.AsInterface == ASource.AsInterface;
            return ret;
        }


    }

    /// <summary>
    /// 二进制
    /// </summary>
    public class TGEPBlobData : TGEPCustomData {
        /// <summary>
        /// Raw bytes captured from a source's SaveToStream output.
        /// </summary>
        private byte[] FValue;


        public override byte DataType {
            get {
                byte ret = 18;
                return ret;
            }
        }

        public override void Assign(IGEPData ASource) {
            base.Assign(ASource);
            if (!ASource.IsInvalid && !ASource.IsNull) {
                // The source serializes itself into a memory stream and those bytes become FValue;
                // the finally block disposes the stream even if SaveToStream fails.
                MemoryStreamEx ms = new MemoryStreamEx();
                try {
                    ASource.SaveToStream(ms);
                    FValue = ms.ToArray();
                } finally {
                    ms.Dispose();
                }
            }
        }

        public override void ClearData() {
            // Only the null flag changes; the old bytes stay in FValue.
            FIsNull = true;
        }

        protected override bool DoCompareEqual(IGEPData ASource) {
            bool ret = false;
            MemoryStreamEx ms = new MemoryStreamEx();
            try {
                // Serializes the source the same way Assign does, then compares the resulting
                // bytes with FValue.
                ASource.SaveToStream(ms);
                ret = CompareBuffer(FValue, ms.ToArray());
            } finally {
                ms.Dispose();
            }
            return ret;
        }

        private bool CompareBuffer(byte[] buf1, byte[] buf2) {
            // Lengths are checked first, so buffers of different sizes fail without a scan; equal
            // lengths are compared byte by byte, stopping at the first difference.
            if (buf1.Length != buf2.Length)
                return false;
            for (int i = 0; i < buf1.Length; i++) {
                if (buf1[i] != buf2[i])
                    return false;
            }
            return true;
        }

        public override void SaveToStream(Stream AStream) {
            // Follows the same state order as the getters: invalid and unassigned values report
            // errors, a null value writes nothing, and otherwise every byte of FValue is written.
            if (this.FIsInvalid) {
                GEPUtils.GEPError("节点值非法");
            } else if (!this.FIsAssigned) {
                GEPUtils.GEPError("节点未赋值");
            } else if (!this.FIsNull) {
                AStream.Write(FValue, 0, FValue.Length);
            }
        }


    }
}
