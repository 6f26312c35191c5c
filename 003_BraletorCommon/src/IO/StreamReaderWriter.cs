/*
 * Binary reader and writer over a stream. Fixed-size numbers go through BitConverter in the
 * machine's byte order, and strings and byte arrays are prefixed with their length, so each Read
 * method must be called in the same order as the matching Write was. Close drops the stream
 * reference and closes the stream only when ownsStream is true, which the one-argument constructor
 * passes.
 */
using System;
using System.IO;
using System.Text;

namespace Braletor.Common.IO
{
    /// <summary>
    /// 流的二进制读写器。格式为小端；String 为 Int32 字节长度 + UTF-8 字节，
    /// ShortString 为 UInt16 字节长度 + UTF-8 字节，ByteArray 为 Int32 长度 + 字节。
    /// 不预读；ownsStream 为 false 时 Dispose/Close 不关闭流。
    /// </summary>
    public class StreamReaderWriter : IDisposable
    {
        private Stream _stream;
        private bool _ownsStream;
        /// <summary>
        /// Scratch buffer that ReadBytes reuses for reads of up to 8 bytes, which is enough for the
        /// largest number type.
        /// </summary>
        private byte[] _buffer = new byte[8];

        public StreamReaderWriter(Stream stream)
            : this(stream, true)
        {
        }

        public StreamReaderWriter(Stream stream, bool ownsStream)
        {
            _stream = stream;
            _ownsStream = ownsStream;
        }

        public Stream BaseStream
        {
            get { return _stream; }
        }

        public long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public long Length
        {
            get { return _stream.Length; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public void Flush()
        {
            _stream.Flush();
        }

        public void Close()
        {
            if (_ownsStream && _stream != null)
                _stream.Close();
            _stream = null;
        }

        public void Dispose()
        {
            Close();
        }

        private byte[] ReadBytes(int count)
        {
            // For counts up to 8 this returns the shared _buffer itself, so its contents hold only
            // until the next read. The numeric readers and ReadString consume it at once, and
            // ReadByteArray copies it out.
            byte[] result = count <= _buffer.Length ? _buffer : new byte[count];
            int done = 0;
            while (done < count)
            {
                // Stream.Read may return fewer bytes than asked, so this loops. A stream that ends
                // before count bytes makes the read fail with EndOfStreamException rather than
                // return partial data.
                int n = _stream.Read(result, done, count - done);
                if (n <= 0)
                    throw new EndOfStreamException();
                done += n;
            }
            return result;
        }

        public byte ReadByte() { return ReadBytes(1)[0]; }
        public bool ReadBoolean() { return ReadByte() != 0; }
        public short ReadInt16() { return BitConverter.ToInt16(ReadBytes(2), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(ReadBytes(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(ReadBytes(4), 0); }
        public long ReadInt64() { return BitConverter.ToInt64(ReadBytes(8), 0); }
        public double ReadDouble() { return BitConverter.ToDouble(ReadBytes(8), 0); }

        public string ReadString()
        {
            int len = ReadInt32();
            // The prefix counts UTF-8 bytes, not characters: "中文" is written with length 6.
            return Encoding.UTF8.GetString(ReadBytes(len), 0, len);
        }

        public string ReadShortString()
        {
            int len = ReadUInt16();
            return Encoding.UTF8.GetString(ReadBytes(len), 0, len);
        }

        public byte[] ReadByteArray()
        {
            int len = ReadInt32();
            byte[] result = new byte[len];
            Array.Copy(ReadBytes(len), result, len);
            return result;
        }

        public void WriteByte(byte value) { _stream.WriteByte(value); }
        /// <summary>
        /// A boolean takes one byte, 1 or 0, and ReadBoolean treats any nonzero byte as true.
        /// </summary>
        public void WriteBoolean(bool value) { _stream.WriteByte(value ? (byte)1 : (byte)0); }
        public void WriteInt16(short value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteUInt16(ushort value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteInt32(int value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteInt64(long value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteDouble(double value) { WriteBytes(BitConverter.GetBytes(value)); }

        public void WriteString(string value)
        {
            // Null is written as an empty string, so it reads back as "", not null.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            WriteInt32(bytes.Length);
            WriteBytes(bytes);
        }

        public void WriteShortString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            WriteUInt16((ushort)bytes.Length);
            WriteBytes(bytes);
        }

        public void WriteByteArray(byte[] value)
        {
            // Null becomes a zero-length array: only the Int32 0 is written, and ReadByteArray
            // returns an empty array.
            value = value ?? new byte[0];
            WriteInt32(value.Length);
            WriteBytes(value);
        }

        private void WriteBytes(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }
    }
}
