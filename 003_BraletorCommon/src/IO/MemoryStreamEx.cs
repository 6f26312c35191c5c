/*
 * MemoryStream subclass whose byte[] constructor copies the data, so the stream stays writable and
 * growable. CopyFrom copies from another stream in chunks.
 */
using System;
using System.IO;

namespace Braletor.Common.IO
{
    /// <summary>
    /// 可扩展的内存流。用字节数组创建时复制数组内容，因此流仍可写、可扩展；
    /// 指定 writable 时直接包装该数组（不可扩展）。
    /// </summary>
    public class MemoryStreamEx : MemoryStream
    {
        public MemoryStreamEx()
        {
        }

        public MemoryStreamEx(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
            Position = 0;
        }

        public MemoryStreamEx(byte[] buffer, bool writable)
            : base(buffer, writable)
        {
        }

        /// <summary>
        /// 从源流复制 count 个字节到当前位置；count 为 0 时从源流开头复制全部内容。
        /// </summary>
        /// <returns>复制的字节数</returns>
        public long CopyFrom(Stream source, long count)
        {
            // A count of 0 means the whole source: it is rewound, so it must be seekable. An empty
            // source copies nothing and returns 0.
            if (count == 0)
            {
                source.Position = 0;
                count = source.Length;
            }
            byte[] buffer = new byte[4096];
            long left = count;
            while (left > 0)
            {
                int n = source.Read(buffer, 0, (int)Math.Min(left, buffer.Length));
                // A source that ends early stops the loop. For example, asking for 10000 bytes
                // from a source with 6000 left returns 6000.
                if (n <= 0)
                    break;
                Write(buffer, 0, n);
                left -= n;
            }
            return count - left;
        }
    }
}
