/*
 * Helpers for files and streams. GetEncoding looks at the first bytes of a file, and
 * GetRootedFilePath resolves paths against the program directory. The two stream methods form a
 * pair: LoadAndDecompressStream reads exactly the Int32-length block that SaveAndCompressStream
 * writes.
 */
using System;
using System.IO;
using System.Text;

namespace Braletor.Common.IO
{
    /// <summary>
    /// 文件与流的辅助函数
    /// </summary>
    public static class IOUtility
    {
        /// <summary>
        /// 按文件头的字节序标记判断文件编码；无标记时返回系统默认编码。
        /// </summary>
        public static Encoding GetEncoding(string fileName)
        {
            // The array starts zeroed, so any byte a short file does not supply stays 0. An empty
            // file falls through to Encoding.Default, while a two-byte file FF FE still matches
            // UTF-16 LE.
            byte[] bom = new byte[3];
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                fs.Read(bom, 0, 3);
            }
            if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                return Encoding.UTF8;
            if (bom[0] == 0xFF && bom[1] == 0xFE)
                return Encoding.Unicode;
            if (bom[0] == 0xFE && bom[1] == 0xFF)
                return Encoding.BigEndianUnicode;
            return Encoding.Default;
        }

        /// <summary>
        /// 相对路径按程序所在目录转为绝对路径
        /// </summary>
        public static string GetRootedFilePath(string fileName)
        {
            if (Path.IsPathRooted(fileName))
                return fileName;
            // A relative name such as "cfg\a.xml" is joined to the program's base directory, and
            // GetFullPath collapses any ".." segments in the result.
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
        }

        /// <summary>
        /// 将源流全部内容压缩后，以 Int32 长度 + 压缩数据写入目标流
        /// </summary>
        public static void SaveAndCompressStream(Stream source, Stream dest)
        {
            using (MemoryStreamEx ms = new MemoryStreamEx())
            using (StreamReaderWriter writer = new StreamReaderWriter(dest, false))
            {
                // A count of 0 makes CopyFrom rewind the source and copy all of it. The source
                // must therefore be seekable, and its current position is ignored.
                ms.CopyFrom(source, 0);
                writer.WriteByteArray(GrandCompressUtils.CompressBuffer(ms.ToArray()));
            }
        }

        /// <summary>
        /// 读取 SaveAndCompressStream 写入的数据块，解压后写入目标流（目标流位置回到开头）
        /// </summary>
        public static void LoadAndDecompressStream(Stream source, Stream dest)
        {
            using (StreamReaderWriter reader = new StreamReaderWriter(source, false))
            {
                byte[] buffer = GrandCompressUtils.DecompressBuffer(reader.ReadByteArray());
                // Truncating first drops any old content that is longer than the new data.
                // Resetting Position to 0 lets the caller read the result at once.
                dest.SetLength(0);
                dest.Write(buffer, 0, buffer.Length);
                dest.Position = 0;
            }
        }
    }
}
