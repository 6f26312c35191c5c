/*
 * Converts XML documents and raw buffers to and from a packed form: a header holding a version
 * Int32 and a 16-byte key, then data that is compressed, padded to 8 bytes and TripleDES-encrypted
 * in ECB mode. EncryptDocToStream and EncryptDocToFile serialize the document into memory and pass
 * the bytes to EncryptBufferToStream, which writes the header and then the payload. The decrypt
 * paths all run through DecryptStreamToBuffer. It returns the bytes unchanged when the stream
 * already looks like XML or begins with a cluster or model header. Otherwise it checks the
 * version, decrypts, strips the padding and decompresses. The string helpers wrap the same buffer
 * calls in Base64.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Braletor.Common;
using Braletor.Common.Xml;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXEncrypt
    {
        /// <summary>
        /// The two headers are compared case-insensitively against the start of a stream to spot
        /// unencrypted files. The model header ends in a space, so only that exact element name
        /// matches, not a longer name sharing the prefix.
        /// </summary>
        public const string defBRITETIXClusterHeader = "<BRITETIXCluster";
        public const string defBRITETIXModelHeader = "<BRITETIXModel ";
        /// <summary>
        /// Written as the header's first value and required unchanged on decrypt. Any other value
        /// is reported as an invalid file.
        /// </summary>
        public const int defEncryptVersion = 0x01000000;
        /// <summary>
        /// Used both to wrap the header key and to encrypt the payload, in both directions.
        /// Changing it leaves every file written with it undecryptable.
        /// </summary>
        public static byte[] defDESKey = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10 };

        /// <summary>
        /// The layout is fixed: Version as an Int32, then the key bytes. LoadFromStream always
        /// reads 16 key bytes, so a saved Key must be 16 bytes long for the two to line up.
        /// </summary>
        private class BRITETIXEncryptHeader
        {
            public int Version { get; set; }
            public byte[] Key { get; set; }

            public void SaveToStream(Stream stream)
            {
                using (StreamReaderWriter writer = new StreamReaderWriter(stream, false))
                {
                    writer.WriteInt32(Version);
                    writer.Write(Key, 0, Key.Length);
                }
            }
            public void LoadFromStream(Stream stream)
            {
                using (StreamReaderWriter reader = new StreamReaderWriter(stream, false))
                {
                    Version = reader.ReadInt32();
                    Key = new byte[16];
                    reader.Read(Key, 0, Key.Length);
                }
            }
        }
        private static bool IsBeginWithHeader(string header, Stream stream)
        {
            BRITETIXDebug.Assert(stream != null, "");
            long oldPos = stream.Position;
            try
            {
                // The byte count comes from GB2312, so the header is compared over exactly as many
                // bytes as it takes in that encoding. A stream shorter than that fails the check.
                int cbHeader = Encoding.GetEncoding("GB2312").GetByteCount(header);
                byte[] buffer = new byte[cbHeader];
                int c = stream.Read(buffer, 0, cbHeader);
                return c == cbHeader && string.Compare(Encoding.GetEncoding("GB2312").GetString(buffer), header, true) == 0;
            }
            finally
            {
                // Restoring the position lets the caller run several header checks in a row and
                // then read from where it began.
                stream.Position = oldPos;
            }
        }

        private static byte[] DecryptFileToBuffer(string fileName)
        {
            BRITETIXDebug.Assert(File.Exists(fileName), "");
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return BRITETIXEncrypt.DecryptStreamToBuffer(fs);
            }
        }

        public static IXMLDocument DecryptFileToDoc(string fileName)
        {
            // The whole file is decrypted into memory before the XML loader sees any of it.
            using (MemoryStreamEx stream = new MemoryStreamEx(BRITETIXEncrypt.DecryptFileToBuffer(fileName)))
            {
                return XMLUtils.LoadFromStream(stream, false, false, false);
            }
        }

        public static void EncryptDocToFile(IXMLDocument doc, string fileName)
        {
            // FileMode.Create truncates an existing file, so no bytes from an older, longer file
            // remain after the new content.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                EncryptDocToStream(doc, fs);
            }
        }

        public static IXMLDocument DecryptStreamToDoc(Stream stream)
        {
            using (MemoryStreamEx memoryStream = new MemoryStreamEx(BRITETIXEncrypt.DecryptStreamToBuffer(stream)))
            {
                return XMLUtils.LoadFromStream(memoryStream, false, false, false);
            }
        }

        public static void EncryptDocToStream(IXMLDocument doc, Stream stream)
        {
            using (MemoryStreamEx memoryStream = new MemoryStreamEx())
            {
                // The document is serialized completely first because it is compressed, padded and
                // encrypted as one buffer.
                doc.SaveToStream(memoryStream);
                memoryStream.Flush();
                memoryStream.Position = 0;
                EncryptBufferToStream(memoryStream.ToArray(), stream);
            }
        }

        // 如果不是加密过的就直接返回原始文件
        public static byte[] DecryptStreamToBuffer(Stream stream)
        {
            // 首先判断是否是没有加密过的文件，没有加密过的文件是xml格式的，里面一般包含指定的文件头
            stream.Position = 0;
            // Plain-file detection happens before any header read. Position was reset to 0 just
            // above, so the stream must be seekable.
            if (XMLUtils.IsXMLStream(stream)
                || IsBeginWithHeader(defBRITETIXClusterHeader, stream)
                || IsBeginWithHeader(defBRITETIXModelHeader, stream))
            {
                // Returns the stream's bytes as they are, from the start, with no decompression.
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                return buffer;
            }

            BRITETIXEncryptHeader header = new BRITETIXEncryptHeader();
            header.LoadFromStream(stream);
            // BRITETIXError reports the mismatch, and null is returned if that call comes back.
            if (header.Version != BRITETIXEncrypt.defEncryptVersion)
            {
                BRITETIXException.BRITETIXError("配置文件非法");
                return null;
            }

            // 先解密key
            DecryptData(header.Key, defDESKey, false, false);

            // 再解密data
            byte[] data = new byte[stream.Length - stream.Position];
            // The payload is everything from the end of the header to the end of the stream. It is
            // decrypted with padding removal and decompression enabled, matching what
            // EncryptBufferToStream wrote.
            stream.Read(data, 0, data.Length);
            return DecryptData(data, defDESKey, true, true);
        }

        public static void EncryptBufferToStream(byte[] data, Stream stream)
        {
            BRITETIXEncryptHeader header = new BRITETIXEncryptHeader();
            header.Version = defEncryptVersion;

            using (TripleDESCryptoServiceProvider clsDES = new TripleDESCryptoServiceProvider())
            {
                // A 128-bit key is 16 bytes, which matches the 16 key bytes the header reader
                // expects.
                clsDES.KeySize = 128;	// 16字节
                clsDES.GenerateKey();
                // GenerateKey makes a new random key on each call, so encrypting the same input
                // twice gives different headers.
                header.Key = new byte[clsDES.KeySize / 8];
                Array.Copy(clsDES.Key, header.Key, header.Key.Length);

                // 先加密key
                header.Key = EncryptData(header.Key, defDESKey, false, false);

                // 再加密data
                byte[] packedData = EncryptData(data, defDESKey);

                // Writing starts at position 0, so the header always lands at the beginning of the
                // target stream.
                stream.Position = 0;
                header.SaveToStream(stream);
                stream.Write(packedData, 0, packedData.Length);
            }
        }

        /// <summary>
        /// Compression and length-tail padding are on by default. The key wrap above turns both
        /// off, and its 16 bytes already fill two 8-byte blocks.
        /// </summary>
        private static byte[] EncryptData(byte[] data, byte[] key, bool paddingBy8 = true, bool compress = true)
        {
            if (compress)
            {
                data = GrandCompressUtils.CompressBuffer(data, GrandCompressUtils.TZCompressionLevel.zcDefault);
            }

            using (TripleDESCryptoServiceProvider clsDES = new TripleDESCryptoServiceProvider())
            {
                clsDES.Key = key;
                clsDES.Padding = PaddingMode.Zeros; // Note:这种情况下，手工对齐到8个字节边界
                clsDES.Mode = CipherMode.ECB;
                using (MemoryStreamEx outputStream = new MemoryStreamEx())
                {
                    using (ICryptoTransform cltTransform = clsDES.CreateEncryptor())
                    using (CryptoStream cltCryStream = new CryptoStream(outputStream, cltTransform, CryptoStreamMode.Write))
                    {
                        if (paddingBy8)
                        {
                            // Worked example: 21 bytes give alignSize 5. The first 16 bytes are
                            // written, then an 8-byte tail holding the last 5 bytes with 5 in its
                            // final byte, 24 bytes in all. Input already a multiple of 8 still
                            // gets a full zero tail, whose final byte 0 tells DecryptData to drop
                            // it.
                            int alignSize = data.Length % (clsDES.BlockSize / 8);
                            cltCryStream.Write(data, 0, data.Length - alignSize);
                            byte[] tail = new byte[clsDES.BlockSize / 8];
                            if (alignSize > 0)
                            {
                                Array.Copy(data, data.Length - alignSize, tail, 0, alignSize);
                                // alignSize is at most 7, so the count fits in the tail's last
                                // byte without overwriting any copied data byte.
                                tail[tail.Length - 1] = (byte)alignSize;
                            }
                            cltCryStream.Write(tail, 0, tail.Length);
                        }
                        else
                        {
                            // Here PaddingMode.Zeros fills a partial block with zeros and nothing
                            // records how many were added. Decrypting therefore returns the exact
                            // input only when its length is a multiple of 8.
                            cltCryStream.Write(data, 0, data.Length);
                        }
                        cltCryStream.FlushFinalBlock();
                        return outputStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Reverses EncryptData: it decrypts everything, optionally trims using the tail's length
        /// byte, and then decompresses.
        /// </summary>
        private static byte[] DecryptData(byte[] data, byte[] key, bool paddingBy8, bool isCompressData)
        {
            byte[] result = null;
            using (TripleDESCryptoServiceProvider clsDES = new TripleDESCryptoServiceProvider())
            {
                clsDES.Key = key;
                clsDES.Padding = PaddingMode.Zeros; // Note:这种情况下，手工对齐到8个字节边界
                clsDES.Mode = CipherMode.ECB;
                using (MemoryStreamEx outputStream = new MemoryStreamEx())
                {
                    using (ICryptoTransform myDecryptor = clsDES.CreateDecryptor())
                    using (CryptoStream cltCryStream = new CryptoStream(outputStream, myDecryptor, CryptoStreamMode.Write))
                    {
                        cltCryStream.Write(data, 0, data.Length);
                        cltCryStream.FlushFinalBlock();
                        if (paddingBy8)
                        {
                            // After FlushFinalBlock the output stream sits at its end. Stepping
                            // back one block, reading the tail and stepping back again leaves the
                            // position at the tail's start. Continuing the example, 24 decrypted
                            // bytes become 16 plus the 5 real tail bytes written back, and
                            // SetLength cuts the rest to give 21.
                            outputStream.Seek(-clsDES.BlockSize / 8, SeekOrigin.Current);
                            byte[] tail = new byte[clsDES.BlockSize / 8];
                            outputStream.Read(tail, 0, tail.Length);
                            outputStream.Seek(-clsDES.BlockSize / 8, SeekOrigin.Current);
                            int cbTail = tail[tail.Length - 1];
                            outputStream.Write(tail, 0, cbTail);
                            outputStream.SetLength(outputStream.Position);
                        }
                        result = outputStream.ToArray();
                    }
                }
            }
            // Decompression runs only when GrandCompressUtils recognises the result as compressed,
            // so uncompressed payloads pass through unchanged.
            if (isCompressData && GrandCompressUtils.IsCompressData(result))
            {
                result = GrandCompressUtils.DecompressBuffer(result);
            }

            return result;
        }

        /// <summary>
        /// Input and output are both Base64. The decoded bytes go through the same
        /// plain-or-encrypted detection as files, so bytes that look like XML or start with a known
        /// header come back re-encoded unchanged.
        /// </summary>
        public static string DecryptString(string str)
        {
            string result = string.Empty;
            using (MemoryStreamEx stream = new MemoryStreamEx(Convert.FromBase64String(str)))
            {
                byte[] decryptedData = DecryptStreamToBuffer(stream);
                result = Convert.ToBase64String(decryptedData);
            }
            return result;
        }

        /// <summary>
        /// Reverses DecryptString: the Base64 is decoded, packed with a header and encrypted
        /// payload, and re-encoded. Because the header key is random, the same input gives a
        /// different string on each call.
        /// </summary>
        public static string Encryptstring(string str)
        {
            string result = string.Empty;
            using (MemoryStreamEx tempStream1 = new MemoryStreamEx(Convert.FromBase64String(str)))
            using (MemoryStreamEx tempStream2 = new MemoryStreamEx())
            {
                EncryptBufferToStream(tempStream1.ToArray(), tempStream2);
                result = Convert.ToBase64String(tempStream2.ToArray());
            }
            return result;
        }
    }
}
