/*
 * Compresses and decompresses bytes and streams in zlib format through SharpZipLib's Deflater and
 * Inflater streams, with every compress and decompress method moving its data through CopyStream.
 * The compression level enum maps to Deflater levels 0, 1, the library default and 9.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Core;
using Braletor.Common.IO;
using System;

namespace Braletor.Common
{
    public class GrandCompressUtils
    {

        public enum TZCompressionLevel { zcNone, zcFastest, zcDefault, zcMax };

        private static Deflater GetDeflater(TZCompressionLevel level)
        {
            switch (level)
            {
                case TZCompressionLevel.zcNone:
                    return new Deflater(0);
                case TZCompressionLevel.zcFastest:
                    return new Deflater(1);
                case TZCompressionLevel.zcMax:
                    return new Deflater(9);
                default:
                    return new Deflater(); // default
            }
        }

        /// <summary>
        /// 将输入流复制到输出流
        /// </summary>
        /// <param name="input">二进制输入流</param>
        /// <param name="output">二进制输出流</param>
        ///<param name="size">流长度</param>
        public static void CopyStream(Stream input, Stream output, Int32 size = -1)
        {
            // Copies in 4096-byte chunks. A size of zero or less means copy until Read returns 0;
            // otherwise at most size bytes are copied, so size 10000 reads 4096, 4096 and then
            // 1808.
            Byte[] buffer = new Byte[4096];
            Int32 count = 0;
            Int32 left = Int32.MaxValue;

            if (size > 0)
                left = size;

            do
            {
                count = input.Read(buffer, 0, Math.Min(left, buffer.Length));
                output.Write(buffer, 0, count);
                left -= count;
            } while (count > 0 && left > 0);

            output.Flush();
        }

        public static byte[] CompressBuffer(byte[] buffer,
            TZCompressionLevel level = TZCompressionLevel.zcDefault)
        {
            using (MemoryStreamEx ms = new MemoryStreamEx())
            {
                using (DeflaterOutputStream zlibStream = new DeflaterOutputStream(ms,
                    GetDeflater(level)))
                {
                    using (MemoryStreamEx inStream = new MemoryStreamEx(buffer, false))
                    {
                        CopyStream(inStream, zlibStream);
                    }
                }
                // ToArray runs only after the deflater's using block has ended, so the compressed
                // stream has been finished and written into ms.
                return ms.ToArray();
            }
        }

        public static void CompressStream(Stream input, Stream output,
            TZCompressionLevel level = TZCompressionLevel.zcDefault)
        {
            DeflaterOutputStream zlibStream = new DeflaterOutputStream(output,
                GetDeflater(level));
            CopyStream(input, zlibStream);
            // Finish writes the remaining compressed data and the zlib trailer without closing
            // output, leaving the caller owning that stream.
            zlibStream.Finish();
        }

        public static byte[] DecompressBuffer(byte[] buffer)
        {
            using (MemoryStreamEx result = new MemoryStreamEx())
            {
                using (MemoryStreamEx input = new MemoryStreamEx(buffer, false))
                {
                    using (InflaterInputStream decompressStream = new InflaterInputStream(input))
                    {
                        CopyStream(decompressStream, result);
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Reads zlib data from input until the inflater reports the end of data and writes the
        /// plain bytes to output.
        /// </summary>
        public static void DecompressStream(Stream input, Stream output)
        {
            using (InflaterInputStream decompressStream = new InflaterInputStream(input))
            {
                CopyStream(decompressStream, output);
            }
        }

        public static bool IsCompressData(byte[] buffer)
        {
            // Treats a first byte of 120 (0x78, the usual zlib header byte) as compressed;
            // uncompressed data that happens to start with that byte also passes.
            return buffer.Length > 1 && buffer[0] == 120;
        }
    }
}
