/*
 * Reads and writes single primitive values, strings and colors on a Stream. Each call wraps the
 * stream in a new StreamReaderWriter created with false and disposes it before returning. Values
 * carry no type tags, so data must be read back in the same order with the methods matching those
 * used to write it. For example, WriteWordToStream pairs with ReadWordFromStream and
 * WriteMemoToStream with ReadMemoFromStream.
 */
using Braletor.Common.IO;
using System.Drawing;
using System.IO;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 各种简单数据类型的流操作类辅助函数集
    /// </summary>
    public class StreamHelper
    {
        public static int ReadIntFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                return reader.ReadInt32();
            }
        }		

        public static string ReadStrFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                return reader.ReadString();
            }
        }		

        /// <summary>
        /// Memo values go through the short-string methods rather than ReadString, so memo and
        /// plain string values use different reader calls and must be written with their matching
        /// method.
        /// </summary>
        public static string ReadMemoFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                return reader.ReadShortString();
            }
        }		

        public static bool ReadBoolFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                return reader.ReadBoolean();
            }
        } 		

        public static int ReadWordFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
        {
                // The unsigned 16-bit value is widened to int, giving 0 to 65535; the matching
                // writer takes a ushort.
                return reader.ReadUInt16();
            }
        }
        

        public static byte ReadByteFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
        {
                return reader.ReadByte();
            }
        }		

        public static Color ReadOleColorFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
        {
                // The stored int passes through ColorToRGB before ColorTranslator.FromOle, whereas
                // WriteOleColorToStream stores ColorTranslator.ToOle(value) directly.
                return ColorTranslator.FromOle(Braletor.Common.Win32.ColorToRGB(reader.ReadInt32()));
            }
        }		

        public static int ReadShortIntFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
        {
                // Reads one byte and widens it, so the result is 0 to 255 and never negative.
                return (int)reader.ReadByte();
            }
        }		

        public static int ReadSmallIntFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                // ReadInt16 is sign-extended, so the result is -32768 to 32767.
                return (int)reader.ReadInt16();
            }
        }

        public static long ReadInt64FromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                return (long)reader.ReadInt64();
            }
        }

        public static double ReadFloatFromStream(Stream stream)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
            {
                // Despite the Float name, the value is read and written as a double.
                return reader.ReadDouble();
            }
        }		

        public static void WriteIntToStream(Stream stream, int value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteInt32(value);
            }
        }		

        public static void WriteStrToStream(Stream stream, string value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteString(value);
            }
        }		

        public static void WriteMemoToStream(Stream stream, string value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteShortString(value);
            }
        }		

        public static void WriteBoolToStream(Stream stream, bool value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteBoolean(value);
            }
        } 		

        public static void WriteWordToStream(Stream stream, ushort value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteUInt16(value);
            }
        }


        public static void WriteByteToStream(Stream stream, byte value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                // Writes exactly the byte given; ReadByteFromStream and ReadShortIntFromStream
                // both read such a single byte.
                writer.WriteByte(value);
            }
        }		

        public static void WriteOleColorToStream(Stream stream, Color value)
        {
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                // The color is stored as its OLE integer from ColorTranslator.ToOle, and that
                // value carries no alpha channel.
                writer.WriteInt32(ColorTranslator.ToOle(value));
            }
        }	

		public static void WriteFloatToStream(Stream stream, double value)
		{
            using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
            {
                writer.WriteDouble(value);
            }
        }
    }
}
