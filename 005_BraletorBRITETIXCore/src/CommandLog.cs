/*
 * Frames log command packets as a 4-byte length, the content, then the same length again, so that
 * a stream of packets can be read forward or backward. A packet's ID is not stored on its own but
 * taken from the first two bytes of its content. Two command-log subclasses give the base log its
 * stream: one in memory, and one file stream obtained by file name, whose file is deleted on
 * dispose when it lies under the temp path.
 */
using System;
using System.IO;
using System.Text;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.Core
{
    public class CommandPacket
    {
        #region Constructors

        public CommandPacket()
        {
        }

        /// <summary>
        /// The ID comes from the first two content bytes, so content shorter than two bytes throws.
        /// The bytes are copied, so later changes to the caller's array do not reach the packet.
        /// </summary>
        public CommandPacket(byte[] content)
        {
            this.ID = (BRITETIXCommandType)BitConverter.ToUInt16(content, 0);
            this.Content = new byte[content.Length];
            Buffer.BlockCopy(content, 0, this.Content, 0, this.Content.Length);
        }

        #endregion

        #region Public Static Fields

        /// <summary>
        /// 长度信息占用的字节数
        /// </summary>
        public const int LENGTH_BYTES = 4;
        /// <summary>
        /// ID信息占用的字节数
        /// </summary>
        public const int ID_LENGTH = sizeof(UInt16);
        #endregion

        #region Public Properties

        /// <summary>
        /// Counts both length frames plus the content, so 5 content bytes give 4*2+5 = 13.
        /// </summary>
        public int TotalLength
        {
            get { return LENGTH_BYTES * 2 + this.ContentLength; }
        }

        public int ContentLength
        {
            get { return Content == null ? 0 : Content.Length; }
        }

        public BRITETIXCommandType ID { get; set; }

        public Byte[] Content { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both length frames come from BitConverter and use the machine byte order, which ReadFrom
        /// expects. For 3 content bytes the result is 11 bytes: length, content, length.
        /// </summary>
        public Byte[] ToBytes()
        {
            using (MemoryStreamEx Stream = new MemoryStreamEx())
            {
                Stream.Write(BitConverter.GetBytes(ContentLength), 0, LENGTH_BYTES);
                if ((Content != null) && (Content.Length > 0))
                {
                    Stream.Write(Content, 0, ContentLength);
                }
                Stream.Write(BitConverter.GetBytes(ContentLength), 0, LENGTH_BYTES);
                Stream.Flush();
                return Stream.ToArray();
            }
        }

        public void Save(Stream stream)
        {
            Save(stream, false);
        }

        public void Save(Stream stream, bool contentOnly)
        {
            if (contentOnly)
            {
                // Writes only the content without its length frames, unlike ToBytes.
                stream.Write(Content, 0, ContentLength);
            }
            else
            {
                Byte[] InitBytes = this.ToBytes();
                stream.Write(InitBytes, 0, InitBytes.Length);
            }
        }

        /// <summary>
        /// In forward mode the stream must sit on a packet's leading length and ends just after its
        /// trailing length. In reverse mode it must sit just after a trailing length. It steps back
        /// 4 to read the length, back 4+length to read the content, then back 4+length again onto
        /// the packet's leading length. So a packet starting at 0 with 5 content bytes is read back
        /// from position 13 and leaves the stream at 0.
        /// </summary>
        public static CommandPacket ReadFrom(Stream stream, bool reverse)
        {
            // An empty or null stream throws a FormatException before any seek.
            if ((stream == null) || (stream.Length == 0))
            {
                throw new FormatException("内容长度错误");
            }
            long position = stream.Position;
            Byte[] bytes = new byte[LENGTH_BYTES];
            if (reverse)
            {
                stream.Seek(-LENGTH_BYTES, SeekOrigin.Current);
            }
            stream.Read(bytes, 0, bytes.Length);
            int length = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[length];
            if (length > 0)
            {
                if (reverse)
                {
                    stream.Seek((-LENGTH_BYTES) - length, SeekOrigin.Current);
                }
                stream.Read(bytes, 0, bytes.Length);
            }
            CommandPacket result = new CommandPacket { ID = (BRITETIXCommandType)BitConverter.ToUInt16(bytes, 0), Content = bytes };
            if (reverse)
            {
                stream.Seek((-LENGTH_BYTES) - length, SeekOrigin.Current);
            }
            else
            {
                stream.Seek(LENGTH_BYTES, SeekOrigin.Current);
            }
            return result;
        }
        #endregion
    }

    public class BRITETIXMemoryCommandLog : BRITETIXCommandLog
    {
        #region Constructors

        public BRITETIXMemoryCommandLog(IGSPModel model)
            : base(model, new MemoryStreamEx())
        {
        }
        #endregion
    }
    public class BRITETIXFileCommandLog : BRITETIXCommandLog
    {
        #region Constructors

        /// <summary>
        /// The stream comes from StreamHolder.Instance keyed by the file name, with CreateStream as
        /// the factory that opens it.
        /// </summary>
        public BRITETIXFileCommandLog(IGSPModel model, String fileName)
            : base(model, StreamHolder.Instance.Get<Stream>(fileName, CreateStream))
        {
            FileName = fileName;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base log is disposed first. The file is then deleted only when its path starts with
        /// the temp directory (case-insensitive), and other files are kept.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            if (FileName.StartsWith(Path.GetTempPath(), StringComparison.CurrentCultureIgnoreCase))
            {
                File.Delete(FileName);
            }
        }
        #endregion

        #region Public Properties

        public String FileName { get; private set; }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// OpenOrCreate keeps any existing log content, and FileShare.Read lets other readers open
        /// the file while this one writes through the buffer.
        /// </summary>
        private static Stream CreateStream(String fileName)
        {
            return new BufferedStream(new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read));
        }
        #endregion
    }
}
