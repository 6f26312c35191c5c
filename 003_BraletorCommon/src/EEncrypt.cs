/*
 * Encrypts and decrypts byte arrays with the TEA block cipher in a chained mode whose output is
 * exactly as long as the input. The key bytes are hashed with MD5 into four 32-bit words, and each
 * 8-byte block is XORed with the previous ciphertext block, starting from eight 0xFF bytes, before
 * encryption. A trailing partial block is XORed with the encryption of the last chain value.
 * Decrypt reverses the per-block steps but reuses TEA_Encrypt for the tail, so both directions
 * must be given the same key bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Braletor.Common
{
    public class EEncrypt
    {
        /// <summary>
        /// Standard TEA round constant; the decrypt start value 0xc6ef3720 is 32 times this value
        /// modulo 2^32.
        /// </summary>
        private const uint DELTA = 0x9e3779b9;
        private const int ROUNDS = 32;

        public static byte[] Encrypt(byte[] inData, byte[] key)
        {
            uint[] keyData = GetKeyData(key);
            int inDataLength = inData.Length;
            byte[] xorData = BitConverter.GetBytes(UInt64.MaxValue);
            int i = 0;
            int j = 0;
            byte[] tmpdata = new byte[8];
            byte[] outData = new byte[inDataLength];

            // Integer division counts only full blocks: 20 input bytes give two blocks here and a
            // 4-byte tail below; empty input gives an empty result.
            for (int k = 0; k < inDataLength / 8; k++)
            {
                Buffer.BlockCopy(inData, i, tmpdata, 0, 8);
                XorBlock(tmpdata, xorData, 8);
                byte[] tmp = TEA_Encrypt(tmpdata, keyData);
                // The ciphertext becomes the chain value XORed into the next plaintext block.
                Buffer.BlockCopy(tmp, 0, xorData, 0, 8);
                Buffer.BlockCopy(tmp, 0, outData, j, 8);
                i += 8; j += 8;
            }

            if ((inDataLength % 8) != 0)
            {
                // The tail has no full block to cipher, so it is XORed with a keystream made by
                // encrypting the last chain value.
                xorData = TEA_Encrypt(xorData, keyData);
                byte[] tmp = new byte[inDataLength % 8];
                Buffer.BlockCopy(inData, i, tmp, 0, (inDataLength % 8));
                XorBlock(tmp, xorData, (uint)(inDataLength % 8));
                Buffer.BlockCopy(tmp, 0, outData, j, tmp.Length);
            }

            return outData;
        }

        public static byte[] Decrypt(byte[] inData, byte[] key)
        {
            uint[] keyData = GetKeyData(key);
            int inDataLength = inData.Length;
            byte[] xorData = BitConverter.GetBytes(UInt64.MaxValue);
            int i = 0;
            int j = 0;
            byte[] tmpdata = new byte[8];
            byte[] outData = new byte[inDataLength];

            for (int k = 0; k < inDataLength / 8; k++)
            {
                Buffer.BlockCopy(inData, i, tmpdata, 0, 8);
                byte[] tmp = TEA_Decrypt(tmpdata, keyData);
                XorBlock(tmp, xorData, 8);
                Buffer.BlockCopy(tmp, 0, outData, j, 8);
                // Chains on the received ciphertext block, after the XOR above has used the
                // previous one, mirroring the chaining in Encrypt.
                Buffer.BlockCopy(tmpdata, 0, xorData, 0, 8);
                i += 8; j += 8;
            }

            if ((inDataLength % 8) != 0)
            {
                // Encrypt, not decrypt, regenerates the same keystream that Encrypt XORed into the
                // tail.
                xorData = TEA_Encrypt(xorData, keyData);
                byte[] tmp = new byte[inDataLength % 8];
                Buffer.BlockCopy(inData, i, tmp, 0, (inDataLength % 8));
                XorBlock(tmp, xorData, (uint)(inDataLength % 8));
                Buffer.BlockCopy(tmp, 0, outData, j, tmp.Length);
            }

            return outData;
        }

        /// <summary>
        /// Reverses byte order, e.g. 0x11223344 becomes 0x44332211, so that BitConverter's
        /// little-endian reads on common hosts yield big-endian words.
        /// </summary>
        private static uint SwapDWord(uint a)
        {
            return ((a & 0x000000ff) << 24) |
                      ((a & 0x0000ff00) << 8) |
                      ((a & 0x00ff0000) >> 8) |
                      ((a & 0xff000000) >> 24);
        }

        private static uint[] GetKeyData(byte[] key)
        {
            byte[] tmp = MD5.Create().ComputeHash(key);
            uint[] keyData = new uint[4];
            keyData[0] = BitConverter.ToUInt32(tmp, 0);
            keyData[1] = BitConverter.ToUInt32(tmp, 4);
            keyData[2] = BitConverter.ToUInt32(tmp, 8);
            keyData[3] = BitConverter.ToUInt32(tmp, 12);

            keyData[0] = SwapDWord(keyData[0]);
            keyData[1] = SwapDWord(keyData[1]);
            keyData[2] = SwapDWord(keyData[2]);
            keyData[3] = SwapDWord(keyData[3]);

            return keyData;
        }

        /// <summary>
        /// XORs the first size bytes of inData2 into inData1 in place; both arrays must hold at
        /// least size bytes.
        /// </summary>
        private static void XorBlock(byte[] inData1, byte[] inData2, uint size)
        {
            for (int i = 0; i < size; i++)
            {
                inData1[i] = (byte)(inData1[i] ^ inData2[i]);
            }
        }

        private static byte[] TEA_Encrypt(byte[] inData, uint[] keyData)
        {
            uint y, z, sum;
            uint a, b, c, d;
            uint k;

            y = SwapDWord(BitConverter.ToUInt32(inData, 0));
            z = SwapDWord(BitConverter.ToUInt32(inData, 4));

            sum = 0;
            a = keyData[0];
            b = keyData[1];
            c = keyData[2];
            d = keyData[3];

            // Arithmetic wraps modulo 2^32 in the default unchecked context; sum grows by DELTA in
            // each of the 32 rounds.
            for (k = 0; k < ROUNDS; k++)
            {
                sum = (sum + DELTA);
                y = (y + ((z << 4) + (a ^ z) + (sum ^ (z >> 5)) + b));
                z = (z + ((y << 4) + (c ^ y) + (sum ^ (y >> 5)) + d));
            }

            byte[] outData = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(SwapDWord(y)), 0, outData, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(SwapDWord(z)), 0, outData, 4, 4);
            return outData;
        }

        private static byte[] TEA_Decrypt(byte[] inData, uint[] keyData)
        {
            uint y, z, sum;
            uint a, b, c, d;
            uint k;

            y = SwapDWord(BitConverter.ToUInt32(inData, 0));
            z = SwapDWord(BitConverter.ToUInt32(inData, 4));

            sum = 0xc6ef3720;
            a = keyData[0];
            b = keyData[1];
            c = keyData[2];
            d = keyData[3];

            for (k = 0; k < ROUNDS; k++)
            {
                z = (z - ((y << 4) + (c ^ y) + (sum ^ (y >> 5)) + d));
                y = (y - ((z << 4) + (a ^ z) + (sum ^ (z >> 5)) + b));
                sum = (sum - DELTA);
            }

            byte[] outData = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(SwapDWord(y)), 0, outData, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(SwapDWord(z)), 0, outData, 4, 4);
            return outData;
        }
    }
}
