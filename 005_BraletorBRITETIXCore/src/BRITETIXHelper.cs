/*
 * Static helpers behind the BRITETIX model. Binary stream read and write pairs each wrap the
 * caller's stream in a fresh StreamReaderWriter. XML readers return a default for a missing child
 * or attribute, and the writers leave default values out. Other groups cover version packing,
 * value tests, field copies, and the maps among field types, base types, GEP codes and provider
 * codes; every type map passes through BaseDataTypeOf or TransProviderDataType, so a case added
 * there reaches the rest. The text scanners share one quote rule and the bracket sets below, and
 * the list helpers search sorted lists and renumber views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Text;
using Braletor.Common.Xml;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Helpers of the engine: the stream and XML formats of the model files, versions, the
    /// mapping between BRITETIX and GEP data types, reference codes and the text splitting of
    /// record rows and SQL scripts.
    /// </summary>
    public static class BRITETIXHelper
    {
        #region Stream
        // Each helper wraps the caller's stream in a StreamReaderWriter that leaves the stream open
        // (the same format as the WinForm StreamHelper).
        public static int ReadIntFromStream(Stream AStream)
        {
            // The reader is disposed at once while the stream keeps its position after the value,
            // so consecutive calls read consecutive values; each value must be read back by the
            // reader that matches the writer that stored it.
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadInt32();
        }

        public static void ReadIntFromStream(Stream AStream, ref int AValue)
        {
            // An exception from the read leaves AValue unchanged, since the assignment never
            // happens.
            AValue = ReadIntFromStream(AStream);
        }

        public static void WriteIntToStream(Stream AStream, int AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteInt32(AValue);
        }

        /// <summary>
        /// A string uses the short-string format (as WriteShortStringToStream); a memo is a long
        /// string.
        /// </summary>
        public static string ReadStrFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadShortString();
        }

        public static void ReadStrFromStream(Stream AStream, ref string AValue)
        {
            AValue = ReadStrFromStream(AStream);
        }

        public static void WriteStrToStream(Stream AStream, string AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteShortString(AValue);
        }

        /// <summary>
        /// Pairs with WriteMemoToStream; the short-string readers and writers are a separate pair.
        /// </summary>
        public static string ReadMemoFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadString();
        }

        public static void ReadMemoFromStream(Stream AStream, ref string AValue)
        {
            AValue = ReadMemoFromStream(AStream);
        }

        public static void WriteMemoToStream(Stream AStream, string AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteString(AValue);
        }

        /// <summary>
        /// A short string in AEncoding; null means the stream format's own (UTF-8).
        /// </summary>
        public static string ReadShortString(Stream AStream, Encoding AEncoding)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false))
            {
                // Without an encoding this is the same as ReadStrFromStream.
                if (AEncoding == null)
                    return srw.ReadShortString();
                // With an encoding, an unsigned 16-bit count is read first and then that many
                // bytes are decoded, so at most 65535 bytes; a count of 0 gives an empty string.
                // No writer here takes an encoding.
                byte[] bytes = new byte[srw.ReadUInt16()];
                // A short read means the stream ended inside the string; it raises instead of
                // decoding a partly filled buffer.
                if (srw.Read(bytes, 0, bytes.Length) != bytes.Length)
                    throw new EndOfStreamException();
                return AEncoding.GetString(bytes);
            }
        }

        public static void WriteShortStringToStream(Stream AStream, string AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteShortString(AValue);
        }

        public static bool ReadBoolFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadBoolean();
        }

        public static void WriteBoolToStream(Stream AStream, bool AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteBoolean(AValue);
        }

        public static byte ReadByteFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadByte();
        }

        public static void ReadByteFromStream(Stream AStream, ref byte AValue)
        {
            AValue = ReadByteFromStream(AStream);
        }

        public static void WriteByteToStream(Stream AStream, byte AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteByte(AValue);
        }

        public static int ReadWordFromStream(Stream AStream)
        {
            // The unsigned 16-bit value is widened to int, 0 to 65535; WriteWordToStream takes it
            // as ushort.
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadUInt16();
        }

        public static void WriteWordToStream(Stream AStream, ushort AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteUInt16(AValue);
        }

        public static int ReadShortIntFromStream(Stream AStream)
        {
            // The byte is reinterpreted as signed: 0xFF reads as -1 and 0x80 as -128.
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return (sbyte)srw.ReadByte();
        }

        public static int ReadSmallIntFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadInt16();
        }

        public static void WriteSmallIntToStream(Stream AStream, short AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteInt16(AValue);
        }

        public static long ReadInt64FromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadInt64();
        }

        public static void WriteInt64ToStream(Stream AStream, long AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteInt64(AValue);
        }

        public static double ReadFloatFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadDouble();
        }

        public static void WriteFloatToStream(Stream AStream, double AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteDouble(AValue);
        }

        public static byte[] ReadBytesFromStream(Stream AStream)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) return srw.ReadByteArray();
        }

        public static void WriteBytesToStream(Stream AStream, byte[] AValue)
        {
            using (StreamReaderWriter srw = new StreamReaderWriter(AStream, false)) srw.WriteByteArray(AValue);
        }

        /// <summary>
        /// Copies ACount bytes from the current position of ASource; a count of 0 copies the whole
        /// of ASource from its start.
        /// </summary>
        public static long CopyFrom(Stream ADest, Stream ASource, long ACount)
        {
            // A count of 0 rewinds ASource and copies all of it, which needs a seekable source; a
            // negative count copies nothing and is returned as it is.
            if (ACount == 0)
            {
                ASource.Position = 0;
                ACount = ASource.Length;
            }
            byte[] buffer = new byte[81920];
            long left = ACount;
            while (left > 0)
            {
                // Each read asks for at most the buffer size or what is left: a count of 100000
                // copies 81920 bytes, then 18080.
                int n = ASource.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                // A source that ends early raises; the bytes already written stay in ADest.
                if (n <= 0)
                    throw new EndOfStreamException();
                ADest.Write(buffer, 0, n);
                left -= n;
            }
            // The count returned is the one requested (or the source length), which equals the
            // bytes written whenever nothing was raised.
            return ACount;
        }
        #endregion

        #region XML
        // A child element per value ("a:Name"); the Attr forms use an attribute of the node. A value
        // equal to the default is not written, and a missing one reads as the default.
        public static string ReadStrFromXML(IXMLNode ANode, string AName, string ADefault = "")
        {
            // A missing child gives ADefault; a present child is converted even when its text is
            // empty.
            IXMLNode child = ANode.Childs[AName];
            return child == null ? ADefault : child.AsString;
        }

        public static bool ReadBoolFromXML(IXMLNode ANode, string AName, bool ADefault = false)
        {
            IXMLNode child = ANode.Childs[AName];
            return child == null ? ADefault : child.AsBoolean;
        }

        public static int ReadIntFromXML(IXMLNode ANode, string AName, int ADefault = 0)
        {
            IXMLNode child = ANode.Childs[AName];
            return child == null ? ADefault : child.AsInteger;
        }

        /// <summary>
        /// The attribute readers default to null rather than empty text.
        /// </summary>
        public static string ReadStrFromXMLAttr(IXMLNode ANode, string AName, string ADefault = null)
        {
            return ANode.HasAttribute(AName) ? ANode.Attributes[AName].AsString : ADefault;
        }

        public static int ReadIntFromXMLAttr(IXMLNode ANode, string AName, int ADefault = 0)
        {
            return ANode.HasAttribute(AName) ? ANode.Attributes[AName].AsInteger : ADefault;
        }

        public static void WriteStrToXML(IXMLNode ANode, string AName, string AValue, string ADefault = null)
        {
            // Null and empty text are left out as well as ADefault, so empty text written over a
            // non-empty default reads back as that default.
            if (AValue == ADefault || string.IsNullOrEmpty(AValue))
                return;
            ANode.AddChild(AName).AsString = AValue;
        }

        public static void WriteIntToXML(IXMLNode ANode, string AName, int AValue, int ADefault = 0)
        {
            if (AValue != ADefault)
                ANode.AddChild(AName).AsInteger = AValue;
        }

        public static void WriteBoolToXML(IXMLNode ANode, string AName, bool AValue, bool ADefault = false)
        {
            if (AValue != ADefault)
                ANode.AddChild(AName).AsBoolean = AValue;
        }

        public static void WriteStrToXMLAttr(IXMLNode ANode, string AName, string AValue, string ADefault = null)
        {
            // Only a value equal to ADefault is left out, so empty text is stored when the default
            // is null; an existing attribute is overwritten, not added twice.
            if (AValue == ADefault)
                return;
            if (!ANode.HasAttribute(AName))
                ANode.AddAttribute(AName);
            ANode.Attributes[AName].AsString = AValue;
        }
        #endregion

        #region Version and values
        /// <summary>
        /// "a.b.c" as one comparable number (a*1000000 + b*1000 + c); an empty or malformed
        /// version is 0.
        /// </summary>
        public static int EvaluateVersion(string AVersion)
        {
            if (string.IsNullOrEmpty(AVersion))
                return 0;
            string[] parts = AVersion.Trim().Split('.');
            int result = 0;
            for (int i = 0; i < 3; i++)
            {
                int n = 0;
                // Any non-numeric part among the first three makes the whole version 0, as 1.x.2
                // does. A part of 1000 or more spills into the part before it, so 1.1000 equals 2.
                if (i < parts.Length && !int.TryParse(parts[i], out n))
                    return 0;
                result = result * 1000 + n;
            }
            return result;
        }

        public static bool DataStatusContains(TGSPFieldDataStatus AStatus, TGSPFieldDataStatus AFlag)
        {
            // Every bit of AFlag must be set; a flag value of 0 is always contained.
            return (AStatus & AFlag) == AFlag;
        }

        public static bool VarIsNullEx(object AValue)
        {
            return AValue == null || AValue is DBNull;
        }

        /// <summary>
        /// The I-th value of a key-value array; a single value stands for an array of one.
        /// </summary>
        public static object GetValueFromObjectArray(object AValues, int AIndex)
        {
            // Any array type indexes through Array.GetValue, which raises for an index out of
            // range. A List is not an Array here, so it comes back whole at index 0, while
            // BRITETIXCommon.VarArrayLength counts any ICollection.
            Array array = AValues as Array;
            if (array != null)
                return array.GetValue(AIndex);
            if (AIndex != 0)
                BRITETIXException.BRITETIXError(BRITETIXStrings.SIndexOutOfBounds, BRITETIXStrings.CECIndexOutOfBounds);
            return AValues;
        }

        public static bool IsInteger(object AValue)
        {
            return AValue != null && GrandStrUtils.IsInteger(AValue.ToString().Trim());
        }

        public static bool IsInt64(object AValue)
        {
            long n;
            // long.TryParse here uses the current culture and the default integer style.
            return AValue != null && long.TryParse(AValue.ToString().Trim(), out n);
        }

        public static bool IsFloat(object AValue)
        {
            return AValue != null && GrandStrUtils.IsNumeric(AValue.ToString().Trim());
        }

        public static bool IsDatetime(object AValue)
        {
            DateTime d;
            // A DateTime passes as it is; any other value is parsed as text in the current
            // culture.
            return AValue is DateTime || (AValue != null && DateTime.TryParse(AValue.ToString().Trim(), out d));
        }

        public static bool StrToBoolDef(string AValue, bool ADefault)
        {
            return GrandStrUtils.StrToBoolDef(AValue, ADefault);
        }

        /// <summary>
        /// The length of a string in single-byte (ANSI) characters: every non-ASCII character
        /// counts two.
        /// </summary>
        public static int GetAnsiStringLength(string AValue)
        {
            if (string.IsNullOrEmpty(AValue))
                return 0;
            int result = 0;
            foreach (char c in AValue)
                result += c < 0x80 ? 1 : 2;
            return result;
        }

        public static void CheckStrLenOverflow(string AValue)
        {
            // With each Chinese character counting two, 127 of them (254) pass and 128 (256)
            // raise.
            if (GetAnsiStringLength(AValue) > 255)
                BRITETIXException.BRITETIXError(BRITETIXStrings.SStrLenOverflow, BRITETIXStrings.CECStrLenOverflow);
        }

        /// <summary>
        /// Hex text of a blob; AHexPrefix writes and expects a leading "0x".
        /// </summary>
        public static string BlobToString(byte[] AValue, bool AHexPrefix)
        {
            // A null blob gives empty hex text, or just 0x with the prefix.
            string hex = GrandStrUtils.ToHex(AValue ?? new byte[0]);
            return AHexPrefix ? "0x" + hex : hex;
        }

        public static byte[] StringToBlob(string AValue, bool AHexPrefix)
        {
            if (string.IsNullOrEmpty(AValue))
                return new byte[0];
            // The prefix is stripped ignoring case and only when AHexPrefix is set; otherwise a
            // leading 0x goes to ParseHex as it is.
            if (AHexPrefix && AValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                AValue = AValue.Substring(2);
            return GrandStrUtils.ParseHex(AValue);
        }

        /// <summary>
        /// Copies the value of one field into another: an invalid source is skipped, null stays
        /// null, ANegative negates a number, and AAssignExpression copies the expression of an
        /// expression field instead of its value.
        /// </summary>
        public static void AssignFieldValue(IGSPField ASourceField, IGSPField ATargetField, bool ANegative, bool AAssignExpression)
        {
            // Both fields must be expression fields; otherwise AAssignExpression has no effect and
            // the value is copied.
            if (AAssignExpression && ASourceField.FieldKind == TGSPFieldKind.fkExpr && ATargetField.FieldKind == TGSPFieldKind.fkExpr)
            {
                ATargetField.Expression = ASourceField.Expression;
                return;
            }
            // An invalid source leaves the target as it was, its null state included; this test
            // comes before the null test, so an invalid null source is skipped too.
            if (ASourceField.IsInvalid)
                return;
            if (ASourceField.IsNull)
            {
                ATargetField.IsNull = true;
                return;
            }
            // The target's base type picks the negation and reads the source through the getter of
            // that type; any other target, a string for instance, gets the value without negation.
            if (ANegative && ATargetField.BaseDataType == TGSPBaseDataType.bdtInteger)
                ATargetField.AsInteger = -ASourceField.AsInteger;
            else if (ANegative && ATargetField.BaseDataType == TGSPBaseDataType.bdtInt64)
                ATargetField.AsInt64 = -ASourceField.AsInt64;
            else if (ANegative && ATargetField.BaseDataType == TGSPBaseDataType.bdtFloat)
                ATargetField.AsFloat = -ASourceField.AsFloat;
            else
                ATargetField.Assign(ASourceField);
        }

        public static void AssignFieldValue(IGEPData ASource, IGSPField ATargetField)
        {
            ATargetField.Assign(ASource);
        }

        /// <summary>
        /// Writes the value of a field into GEP data of the matching type.
        /// </summary>
        public static void AssignGEPData(IGSPField AField, IGEPData AData)
        {
            if (AField.IsNull)
            {
                // Null is carried as the GEP null flag and no typed value is written.
                AData.IsNull = true;
                return;
            }
            switch (AField.BaseDataType)
            {
                case TGSPBaseDataType.bdtInteger: AData.AsInteger = AField.AsInteger; break;
                case TGSPBaseDataType.bdtInt64: AData.AsInt64 = AField.AsInt64; break;
                case TGSPBaseDataType.bdtFloat: AData.AsFloat = AField.AsFloat; break;
                case TGSPBaseDataType.bdtBoolean: AData.AsBoolean = AField.AsBoolean; break;
                // A date travels as a float: ToOADate gives whole days plus the time of day as a
                // fraction, so noon adds 0.5.
                case TGSPBaseDataType.bdtDatetime: AData.AsFloat = AField.AsDateTime.ToOADate(); break;
                case TGSPBaseDataType.bdtTable: AData.AsInterface = AField.AsTable; break;
                // String, text and blob fields, and any other base type, go through AsString.
                default: AData.AsString = AField.AsString; break;
            }
        }
        #endregion

        #region Data types
        public static TGSPBaseDataType BaseDataTypeOf(TGSPDataType ADataType)
        {
            switch (ADataType)
            {
                case TGSPDataType.dtString:
                case TGSPDataType.dtText:
                case TGSPDataType.dtBlob:
                    return TGSPBaseDataType.bdtString;
                case TGSPDataType.dtBoolean: return TGSPBaseDataType.bdtBoolean;
                case TGSPDataType.dtDouble:
                case TGSPDataType.dtDecimal:
                    return TGSPBaseDataType.bdtFloat;
                case TGSPDataType.dtDateTime: return TGSPBaseDataType.bdtDatetime;
                case TGSPDataType.dtTable: return TGSPBaseDataType.bdtTable;
                case TGSPDataType.dtInt64: return TGSPBaseDataType.bdtInt64;
                // Every field type not listed, dtLongInt among them, counts as integer, so a new
                // type without its own case becomes an integer.
                default: return TGSPBaseDataType.bdtInteger;
            }
        }

        /// <summary>
        /// The GEP data type that holds a value of the field type.
        /// </summary>
        public static byte TransDataType(TGSPDataType ADataType)
        {
            // The map is many-to-one: dtDecimal goes to dtFloat and comes back from the overload
            // below as dtDouble, and text and blob come back as dtString.
            switch (BaseDataTypeOf(ADataType))
            {
                case TGSPBaseDataType.bdtInteger: return TGEPDataType.dtInteger;
                case TGSPBaseDataType.bdtFloat: return TGEPDataType.dtFloat;
                case TGSPBaseDataType.bdtBoolean: return TGEPDataType.dtBoolean;
                case TGSPBaseDataType.bdtDatetime: return TGEPDataType.dtDateTime;
                case TGSPBaseDataType.bdtInt64: return TGEPDataType.dtInt64;
                case TGSPBaseDataType.bdtTable: return TGSPDataTypes.gdTable;
                default: return TGEPDataType.dtString;
            }
        }

        /// <summary>
        /// The field type for a GEP data type (a provider type counts as its plain type).
        /// </summary>
        public static TGSPDataType TransDataType(byte ADataType)
        {
            // Provider codes are first reduced to their plain type, so gdFloatProvider gives
            // dtDouble; a code without a case gives dtString.
            switch (TransProviderDataType(ADataType))
            {
                case TGEPDataType.dtInteger: return TGSPDataType.dtLongInt;
                case TGEPDataType.dtFloat: return TGSPDataType.dtDouble;
                case TGEPDataType.dtBoolean: return TGSPDataType.dtBoolean;
                case TGEPDataType.dtDateTime: return TGSPDataType.dtDateTime;
                case TGEPDataType.dtInt64: return TGSPDataType.dtInt64;
                case TGSPDataTypes.gdTable: return TGSPDataType.dtTable;
                default: return TGSPDataType.dtString;
            }
        }

        public static bool CanAssignTo(TGSPDataType AFrom, TGSPDataType ATo)
        {
            TGSPBaseDataType from = BaseDataTypeOf(AFrom), to = BaseDataTypeOf(ATo);
            // Any type goes to string, and the three numeric base types go to one another: integer
            // to float and float to integer are true, while date to integer and boolean to float
            // are false.
            if (from == to || to == TGSPBaseDataType.bdtString)
                return true;
            bool fromNumber = from == TGSPBaseDataType.bdtInteger || from == TGSPBaseDataType.bdtInt64 || from == TGSPBaseDataType.bdtFloat;
            bool toNumber = to == TGSPBaseDataType.bdtInteger || to == TGSPBaseDataType.bdtInt64 || to == TGSPBaseDataType.bdtFloat;
            return fromNumber && toNumber;
        }

        /// <summary>
        /// True when the text converts to a value of the type.
        /// </summary>
        public static bool CanAssignTo(string AValue, TGSPDataType ATo)
        {
            switch (BaseDataTypeOf(ATo))
            {
                case TGSPBaseDataType.bdtInteger: return IsInteger(AValue);
                case TGSPBaseDataType.bdtInt64: return IsInt64(AValue);
                case TGSPBaseDataType.bdtFloat: return IsFloat(AValue);
                case TGSPBaseDataType.bdtDatetime: return IsDatetime(AValue);
                // The text counts as a boolean only when the result does not depend on the
                // default: True gives true both times, while maybe gives false and then true.
                case TGSPBaseDataType.bdtBoolean: return StrToBoolDef(AValue, false) == StrToBoolDef(AValue, true);
                // String and table targets accept any text.
                default: return true;
            }
        }

        public static bool CanAssignTo(byte AFrom, TGSPDataType ATo)
        {
            return CanAssignTo(TransDataType(AFrom), ATo);
        }

        // Provider data types (TGSPDataTypes.gd*Provider, 30 to 35); their lists are 40 to 44.
        public static bool IsProviderDataType(byte ADataType)
        {
            // The test keeps the provider codes as one contiguous range from gdIntegerProvider to
            // gdInt64Provider.
            return ADataType >= TGSPDataTypes.gdIntegerProvider && ADataType <= TGSPDataTypes.gdInt64Provider;
        }

        public static bool IsListDataType(int ADataType)
        {
            // Either a GEP list code or a provider list code counts as a list.
            return (ADataType >= GEPConsts.edtIntegerList && ADataType <= GEPConsts.edtInt64List) || (ADataType >= 40 && ADataType <= 44);
        }

        public static bool IsProviderNode(IGEPNode ANode)
        {
            return ANode != null && IsProviderDataType(ANode.DataType);
        }

        public static bool IsProviderListNode(IGEPNode ANode)
        {
            return ANode != null && ANode.DataType >= 40 && ANode.DataType <= 44;
        }

        /// <summary>
        /// The plain GEP type of a provider type; any other type is returned as it is.
        /// </summary>
        public static byte TransProviderDataType(byte ADataType)
        {
            switch (ADataType)
            {
                case TGSPDataTypes.gdIntegerProvider: return TGEPDataType.dtInteger;
                case TGSPDataTypes.gdFloatProvider: return TGEPDataType.dtFloat;
                case TGSPDataTypes.gdStringProvider: return TGEPDataType.dtString;
                case TGSPDataTypes.gdBooleanProvider: return TGEPDataType.dtBoolean;
                case TGSPDataTypes.gdDateTimeProvider: return TGEPDataType.dtDateTime;
                case TGSPDataTypes.gdInt64Provider: return TGEPDataType.dtInt64;
                // Any other code, a plain one included, passes through, so a second call changes
                // nothing.
                default: return ADataType;
            }
        }

        public static byte TransToProviderDataType(TGSPDataType ADataType)
        {
            switch (BaseDataTypeOf(ADataType))
            {
                case TGSPBaseDataType.bdtInteger: return TGSPDataTypes.gdIntegerProvider;
                case TGSPBaseDataType.bdtFloat: return TGSPDataTypes.gdFloatProvider;
                case TGSPBaseDataType.bdtBoolean: return TGSPDataTypes.gdBooleanProvider;
                case TGSPBaseDataType.bdtDatetime: return TGSPDataTypes.gdDateTimeProvider;
                case TGSPBaseDataType.bdtInt64: return TGSPDataTypes.gdInt64Provider;
                // A table has no provider code of its own and keeps gdTable.
                case TGSPBaseDataType.bdtTable: return TGSPDataTypes.gdTable;
                default: return TGSPDataTypes.gdStringProvider;
            }
        }

        public static byte TransToProviderListDataType(TGSPBaseDataType ADataType)
        {
            switch (ADataType)
            {
                case TGSPBaseDataType.bdtInteger:
                case TGSPBaseDataType.bdtInt64:
                    // Integer and Int64 share one list code; string, table and unknown base types
                    // take the default.
                    return 40;
                case TGSPBaseDataType.bdtFloat: return 41;
                case TGSPBaseDataType.bdtBoolean: return 43;
                case TGSPBaseDataType.bdtDatetime: return 44;
                default: return 42;
            }
        }

        /// <summary>
        /// The two arrays are parallel: the name at index i belongs to the code at index i, so an
        /// entry must go in at the same index in both.
        /// </summary>
        private static readonly string[] GEPDataTypeNames = { "Integer", "Float", "String", "Boolean", "DateTime", "Int64" };
        private static readonly byte[] GEPDataTypeCodes = { TGEPDataType.dtInteger, TGEPDataType.dtFloat, TGEPDataType.dtString, TGEPDataType.dtBoolean, TGEPDataType.dtDateTime, TGEPDataType.dtInt64 };

        public static string GEPDataTypeToStr(int ADataType)
        {
            // Provider codes print as their plain names, gdFloatProvider as Float; a code without
            // a name prints as its number.
            int i = Array.IndexOf(GEPDataTypeCodes, TransProviderDataType((byte)ADataType));
            return i < 0 ? ADataType.ToString() : GEPDataTypeNames[i];
        }

        public static byte StrToGEPDataType(string AValue)
        {
            for (int i = 0; i < GEPDataTypeNames.Length; i++)
                if (string.Equals(GEPDataTypeNames[i], (AValue ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    return GEPDataTypeCodes[i];
            byte code;
            // When no name matches, a number is taken as a raw code, so 16 gives code 16; anything
            // else, null included, goes to the error.
            if (byte.TryParse(AValue, out code))
                return code;
            BRITETIXException.BRITETIXErrorFmt(string.Format(BRITETIXStrings.SInvalidDataType, AValue), -1);
            return 0;
        }

        // Enum values are written by their names ("fkCalc"); a number is read as the ordinal.
        private static T StrToEnum<T>(string AValue, T ADefault) where T : struct
        {
            T result;
            // Enum.TryParse ignores case and also takes a number that names no member, so 99 gives
            // value 99; a misspelled name gives ADefault.
            if (string.IsNullOrEmpty(AValue) || !Enum.TryParse(AValue.Trim(), true, out result))
                return ADefault;
            return result;
        }

        public static TGSPFieldKind StrToFieldKind(string AValue) { return StrToEnum(AValue, TGSPFieldKind.fkNormalData); }
        public static string FieldKindToStr(TGSPFieldKind AValue) { return AValue.ToString(); }
        public static TGSPLookupKind StrToLookupKind(string AValue) { return StrToEnum(AValue, TGSPLookupKind.lkNone); }
        public static string LookupKindToStr(TGSPLookupKind AValue) { return AValue.ToString(); }
        /// <summary>
        /// The default here is the member with value 0.
        /// </summary>
        public static TGSPMasterDetailRelationship StrToMasterDetailRelationship(string AValue) { return StrToEnum(AValue, default(TGSPMasterDetailRelationship)); }
        public static string MasterDetailRelationshipToStr(TGSPMasterDetailRelationship AValue) { return AValue.ToString(); }
        public static TGSPDataType StrToBRITETIXDataType(string AValue) { return StrToEnum(AValue, TGSPDataType.dtString); }
        public static string BRITETIXDataTypeToStr(TGSPDataType AValue) { return AValue.ToString(); }
        public static TGSPTableKind StrToTableKind(string AValue) { return StrToEnum(AValue, TGSPTableKind.tkNormalTable); }
        #endregion

        #region Reference codes and names
        private static bool IsCodeChar(char c, bool AWide)
        {
            // ASCII letters and digits always pass; any other Unicode letter or digit, Chinese or
            // not, passes only with AWide; underscore passes in both modes.
            return c == '_' || (c < 0x80 ? char.IsLetterOrDigit(c) : AWide && char.IsLetterOrDigit(c));
        }

        /// <summary>
        /// Checks a reference code without raising: letters, digits and underscore, not starting
        /// with a digit; AWide also allows Chinese characters.
        /// </summary>
        internal static bool CheckRefCode(string ACode, bool AWide, out string AErrMsg, out int AErrCode)
        {
            AErrMsg = "";
            AErrCode = 0;
            if (string.IsNullOrEmpty(ACode))
            {
                AErrMsg = BRITETIXStrings.SMissingRefCode;
                AErrCode = BRITETIXStrings.CECMissingRefCode;
                return false;
            }
            // char.IsDigit also matches non-ASCII decimal digits, which AWide would otherwise let
            // through as a first character.
            if (char.IsDigit(ACode[0]) || !IsCodeChar(ACode[0], AWide))
            {
                AErrMsg = AWide ? BRITETIXStrings.SInvalidRefCodeFirstCharEx : BRITETIXStrings.SInvalidRefCodeFirstChar;
                AErrCode = AWide ? BRITETIXStrings.CECInvalidRefCodeFirstCharEx : BRITETIXStrings.CECInvalidRefCodeFirstChar;
                return false;
            }
            // Every character, the first one again, must be a code character: a-b fails on the
            // hyphen with the character-set message.
            foreach (char c in ACode)
                if (!IsCodeChar(c, AWide))
                {
                    AErrMsg = AWide ? BRITETIXStrings.SInvalidRefCodeCharSetEx : BRITETIXStrings.SInvalidRefCodeCharSet;
                    AErrCode = AWide ? BRITETIXStrings.CECInvalidRefCodeCharSetEx : BRITETIXStrings.CECInvalidRefCodeCharSet;
                    return false;
                }
            return true;
        }

        /// <summary>
        /// A name (database, table, field, variable): letters, digits and underscore.
        /// </summary>
        public static void VerifyRefCode(string ACode, string ACaption)
        {
            string msg;
            int code;
            // The message is the caption, the code in square brackets, then the check's message,
            // for example Field[1a] followed by the first-character message.
            if (!CheckRefCode(ACode, false, out msg, out code))
                BRITETIXException.BRITETIXError(ACaption + "[" + ACode + "]" + msg, code);
        }

        /// <summary>
        /// An alias: like VerifyRefCode, but Chinese characters are allowed too.
        /// </summary>
        public static void VerifyRefCodeEx(string ACode, string ACaption)
        {
            string msg;
            int code;
            if (!CheckRefCode(ACode, true, out msg, out code))
                BRITETIXException.BRITETIXError(ACaption + "[" + ACode + "]" + msg, code);
        }

        public static bool IsValidToken(string AText, int AStartPos, int AEndPos)
        {
            return GEPUtils.IsValidToken(AText, AStartPos, AEndPos);
        }

        /// <summary>
        /// "Database.Table" into its parts; a name without a dot is a table of the current
        /// database. ANested keeps the whole name as the table name (a nested table's name has
        /// dots of its own).
        /// </summary>
        public static void ExtractTableName(string AName, out string ADatabaseName, out string ATableName, bool ANested)
        {
            AName = (AName ?? "").Trim();
            // Only the first dot splits: db.t.x gives database db and table t.x.
            int p = ANested ? -1 : AName.IndexOf('.');
            if (p < 0)
            {
                ADatabaseName = "";
                ATableName = AName;
            }
            else
            {
                ADatabaseName = AName.Substring(0, p).Trim();
                ATableName = AName.Substring(p + 1).Trim();
            }
        }

        public static string MergeTableName(string ADatabaseName, string ATableName)
        {
            // Reverses the non-nested ExtractTableName: an empty database gives the bare table
            // name.
            return string.IsNullOrEmpty(ADatabaseName) ? ATableName : ADatabaseName + "." + ATableName;
        }

        /// <summary>
        /// "Field desc" / "Field asc" into the bare field name; true when ascending (the default).
        /// </summary>
        public static bool ExtractSortFieldName(ref string AFieldName)
        {
            string s = (AFieldName ?? "").Trim();
            string lower = s.ToLower();
            // The keyword needs a space before it and matches in any case: A DESC gives A and
            // false, while Adesc stays whole and counts as ascending.
            bool desc = lower.EndsWith(" desc");
            if (desc || lower.EndsWith(" asc"))
                s = s.Substring(0, s.LastIndexOf(' ')).Trim();
            AFieldName = s;
            return !desc;
        }

        /// <summary>
        /// Adds the names matched by a select field: "*" (or "Table.*") adds nothing and is
        /// accepted; a plain name is added when it is a valid code. False for an invalid name.
        /// </summary>
        public static bool ExtractMatchAllFieldNames(string AFieldName, IList<string> AFieldNames)
        {
            string s = (AFieldName ?? "").Trim();
            // Table.* is accepted without checking the table part; a qualified name such as T.F
            // fails the code check because of the dot.
            if (s == "*" || s.EndsWith(".*"))
                return true;
            string msg;
            int code;
            if (!CheckRefCode(s, true, out msg, out code))
                return false;
            // A null list only validates; a name already in the list, as its Contains finds it, is
            // not added twice.
            if (AFieldNames != null && !AFieldNames.Contains(s))
                AFieldNames.Add(s);
            return true;
        }

        public static string GetUniqueFieldName(TGSPTableSchema ATableSchema, string AFieldName)
        {
            string result = AFieldName;
            // Appends 1, 2, ... to the base name until the schema has no such field: with Name and
            // Name1 taken the result is Name2.
            for (int i = 1; ATableSchema.FieldSchemas.IndexOf(result) != -1; i++)
                result = AFieldName + i;
            return result;
        }

        public static IGSPTable GetCommandTable(IGSPModel AModel, string ADatabaseName, string ATableName)
        {
            IGSPDatabase database = null;
            // Database names match ignoring case, and the first match wins.
            for (int i = 0; i < AModel.DatabaseCount && database == null; i++)
                if (string.Equals(AModel.GetDatabases(i).Name, ADatabaseName, StringComparison.OrdinalIgnoreCase))
                    database = AModel.GetDatabases(i);
            if (database == null)
                BRITETIXException.BRITETIXErrorFmt(string.Format("数据库[{0}]不存在", ADatabaseName), -1);
            return database.TableByName(ATableName);
        }
        #endregion

        #region Text splitting
        /// <summary>
        /// A character only has to appear in one of these sets: depth rises on any opener and falls
        /// on any closer, so kinds are not matched and (a] counts as closed.
        /// </summary>
        private const string COpenBrackets = "([{";
        private const string CCloseBrackets = ")]}";

        /// <summary>
        /// Splits at ADelimiter outside quotes ('...' or "...") and brackets; the items are trimmed
        /// and keep their quotes. Empty text gives no items.
        /// </summary>
        public static TStringDynArray ExtractDelimitedStrings(string AText, char ADelimiter)
        {
            TStringDynArray result = new TStringDynArray();
            if (string.IsNullOrEmpty(AText))
                return result;
            int start = 0, depth = 0;
            char quote = '\0';
            // A doubled quote closes and at once reopens the quote, so 'a''b',c splits into 'a''b'
            // and c.
            for (int i = 0; i < AText.Length; i++)
            {
                char c = AText[i];
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (COpenBrackets.IndexOf(c) >= 0)
                    depth++;
                else if (CCloseBrackets.IndexOf(c) >= 0)
                    depth--;
                else if (c == ADelimiter && depth == 0)
                {
                    // Trace for a, f(b,c), 'x,y': the commas inside the brackets and the quotes
                    // are passed over, giving a, f(b,c) and 'x,y'.
                    result.Add(AText.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            // The last item is always added, so a trailing delimiter yields a final empty item and
            // blank text yields one empty item; only null or empty text yields none.
            result.Add(AText.Substring(start).Trim());
            return result;
        }

        public static void ExtractCommaItems(string AText, TDelimiterStrings AItems)
        {
            AItems.Clear();
            // AItems is cleared first and empty items are dropped: a,,b gives a and b.
            foreach (string s in ExtractDelimitedStrings(AText, ','))
                if (!string.IsNullOrEmpty(s))
                    AItems.Add(s);
        }

        public static string MergeDelimitedStrings(IEnumerable<string> AItems, char ADelimiter)
        {
            // Items are joined as they are; an item holding the delimiter is not quoted, so
            // splitting the result again can give different items.
            return string.Join(ADelimiter.ToString(), AItems);
        }

        public static bool IsBracketPair(string AText)
        {
            return GEPUtils.IsBracketPair(AText);
        }

        public static string ExcludeBracketPair(string AText)
        {
            return GEPUtils.ExcludeBracketPair(AText);
        }

        public static string IncludeBracketPair(string AText)
        {
            return GEPUtils.IncludeBracketPair(AText);
        }

        public static string ExcludeSquareBracketPair(string AText)
        {
            return GEPUtils.ExcludeSquareBracketPair(AText);
        }

        /// <summary>
        /// Removes "--" line comments and "/* */" block comments outside quotes.
        /// </summary>
        public static string RemoveComment(string AText)
        {
            if (string.IsNullOrEmpty(AText))
                return "";
            StringBuilder sb = new StringBuilder(AText.Length);
            char quote = '\0';
            for (int i = 0; i < AText.Length; i++)
            {
                char c = AText[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '-' && i + 1 < AText.Length && AText[i + 1] == '-')
                {
                    while (i < AText.Length && AText[i] != '\n') i++;
                    // The comment text up to the newline is dropped but the newline itself is
                    // kept, so later lines keep their line numbers, and the loop's i++ then steps
                    // past it; at the end of the text nothing is appended.
                    if (i < AText.Length) sb.Append('\n');
                    continue;
                }
                else if (c == '/' && i + 1 < AText.Length && AText[i + 1] == '*')
                {
                    int e = AText.IndexOf("*/", i + 2);
                    i = e < 0 ? AText.Length : e + 1;
                    sb.Append(' ');
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the token that starts at or after AStart: a quoted string, a bracketed group
        /// (with AReadBracket), a name or number, a two-character operator (&gt;=, &lt;=, &lt;&gt;)
        /// or one other character. AWordStart/AWordEnd get the token's start and the position
        /// after it; at the end of the text the token is empty.
        /// </summary>
        public static string ReadWord(string AText, int AStart, out int AWordStart, out int AWordEnd, bool AReadBracket = true, bool AReadQuote = true)
        {
            // A negative start counts from 0, and null text gives an empty token.
            int i = Math.Max(AStart, 0);
            int len = AText == null ? 0 : AText.Length;
            while (i < len && char.IsWhiteSpace(AText[i])) i++;
            AWordStart = i;
            if (i >= len)
            {
                AWordEnd = len;
                return "";
            }
            char c = AText[i];
            int j = i + 1;
            if (AReadQuote && (c == '\'' || c == '"'))
            {
                while (j < len)
                {
                    // A doubled quote stays inside the token and an unclosed quote runs to the
                    // end. From 0 in 'it''s' x the token is 'it''s' and AWordEnd is 7.
                    if (AText[j++] == c)
                    {
                        if (j < len && AText[j] == c) j++; else break;
                    }
                }
            }
            else if (AReadBracket && COpenBrackets.IndexOf(c) >= 0)
            {
                // Depth counts every opener and closer outside quotes, so (a,(b)) c yields
                // (a,(b)); an unclosed group runs to the end.
                int depth = 1;
                char quote = '\0';
                for (; j < len && depth > 0; j++)
                {
                    char d = AText[j];
                    if (quote != '\0') { if (d == quote) quote = '\0'; }
                    else if (d == '\'' || d == '"') quote = d;
                    else if (COpenBrackets.IndexOf(d) >= 0) depth++;
                    else if (CCloseBrackets.IndexOf(d) >= 0) depth--;
                }
            }
            else if (IsCodeChar(c, true) || c == '@' || c == '.' || c == '#' || c == '$')
            {
                while (j < len && (IsCodeChar(AText[j], true) || AText[j] == '.' || AText[j] == '#' || AText[j] == '$')) j++;
            }
            else if (j < len && ((c == '>' && AText[j] == '=') || (c == '<' && (AText[j] == '=' || AText[j] == '>')) || (c == '!' && AText[j] == '=')))
                j++;
            // A name may start with '@', '.', '#' or '$' and go on with code characters, '.', '#'
            // and '$', so @T.F#1 and 12.5 are each one token. For a>=1 read from 1 the token is >=
            // and AWordEnd is 3; != is read as a pair too, and a character fitting no rule is a
            // token of its own.
            AWordEnd = j;
            return AText.Substring(i, j - i);
        }
        #endregion

        #region Lists
        /// <summary>
        /// Binary search of a sorted list: true when an item equals AKeyValues; AIndex is then the
        /// first (gsoFirst) or last (gsoLast) equal item, else the position to insert at.
        /// </summary>
        public static bool BinSearch<T>(IList<T> AList, SearchCompare<T> ACompare, object AKeyValues, out int AIndex, TGSPSeekOption ASeekOption)
        {
            // ACompare(item, key) returning crLessThan means the item sorts before the key, so the
            // search moves right. An empty list gives false and index 0.
            int lo = 0, hi = AList.Count - 1;
            bool found = false;
            AIndex = 0;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                TCompareResult r = ACompare(AList[mid], AKeyValues);
                if (r == TCompareResult.crLessThan)
                    lo = mid + 1;
                else if (r == TCompareResult.crGreaterThan)
                    hi = mid - 1;
                else
                {
                    found = true;
                    // On a match the search keeps going toward the chosen end: gsoLast moves
                    // right, and any other option moves left like gsoFirst.
                    if (ASeekOption == TGSPSeekOption.gsoLast)
                        lo = mid + 1;
                    else
                        hi = mid - 1;
                }
            }
            // Trace over 1,3,3,3,5 for key 3: gsoFirst ends with lo at 1 and gsoLast with hi at 3.
            // For key 4 nothing matches and lo ends at 4, where 4 belongs.
            AIndex = found && ASeekOption == TGSPSeekOption.gsoLast ? hi : lo;
            return found;
        }

        /// <summary>
        /// Adds AItem to AList (creating it); AUnique skips an item that is already there.
        /// </summary>
        public static void AppendIntegerArray<T>(T AItem, List<T> AList, bool AUnique)
        {
            // Contains is a linear scan with the default equality of T.
            if (!AUnique || !AList.Contains(AItem))
                AList.Add(AItem);
        }

        /// <summary>
        /// Numbers a record just inserted into AView at AIndex (-1 appends) in the order field
        /// (empty name: "_SeqNo"): it takes the number after the record before it (or that of the
        /// record after it), and every other record from that number on moves up by one.
        /// Records without the field are left alone.
        /// </summary>
        public static void SetInsertRecordOrderNo(IGSPView AView, IGSPRecord ARecord, int AIndex, string AOrderFieldName)
        {
            if (string.IsNullOrEmpty(AOrderFieldName))
                AOrderFieldName = "_SeqNo";
            if (ARecord.FindField(AOrderFieldName) == null)
                return;
            // A view inside an update shows the record only after it: then it is due at AIndex.
            int pos = AView.IndexOf(ARecord), next = pos + 1;
            // A record not yet in the view is placed at AIndex, or after the last record for -1;
            // pos and next then name the same slot, holding the record that would follow it.
            if (pos == -1)
                next = pos = AIndex == -1 ? AView.RecordCount : AIndex;
            // The number comes from the record before, else from the record after, else 1. Over
            // 1,2,3 with the new record at index 1 it takes 1 + 1 = 2; alone in the view it takes
            // 1.
            int orderNo = pos > 0 ? AView[pos - 1].GetAsInteger(AOrderFieldName) + 1
                : next < AView.RecordCount ? AView[next].GetAsInteger(AOrderFieldName) : 1;
            // Every other record at or above the new number moves up one, so 2 and 3 become 3 and
            // 4 and the view reads 1,2,3,4. Gaps stay: over 1,5 an insert after 1 takes 2 and
            // moves 5 to 6.
            for (int i = 0; i < AView.RecordCount; i++)
                if (AView[i] != ARecord && AView[i].GetAsInteger(AOrderFieldName) >= orderNo)
                    AView[i].SetAsInteger(AOrderFieldName, AView[i].GetAsInteger(AOrderFieldName) + 1);
            ARecord.SetAsInteger(AOrderFieldName, orderNo);
        }
        #endregion
    }
}
