/*
 * Packs two files into one and splits them apart again. Together writes a 40-byte header of two
 * 20-byte fields, padded with zero bytes. Each field holds a file length as decimal text. The two
 * contents follow the header in order. Cut reads the header to find where each part starts and how
 * long it is.
 */
using System;
using System.Text;
using System.IO;

namespace CALMELIOExporterUtil
{
    public class FileMeger
    {
        public FileMeger()
        {
        }

        /// <summary>
        /// merge two file into one.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        public static void Together(string file, string file1, string file2)
        {
            byte[] Bytes1 = System.IO.File.ReadAllBytes(file1);
            byte[] Bytes2 = System.IO.File.ReadAllBytes(file2);

            //merge file.
            FileStream fItogether = System.IO.File.Create(file);

            //write file1 flags and file2 flags.
            byte[] FF = new byte[20];

            for (int i = 0; i < FF.Length; i++)
            {
                FF[i] = 0;
            }

            // An int length is at most 10 decimal digits, so the text always fits in the 20-byte
            // field. For example, 1234 becomes "1234" followed by 16 zero bytes.
            byte[] B = System.Text.Encoding.UTF8.GetBytes(Bytes1.Length.ToString());
            for (int i = 0; i < B.Length; i++)
            {
                FF[i] = B[i];
            }

            byte[] FF1 = new byte[20];

            for (int i = 0; i < FF1.Length; i++)
            {
                FF1[i] = 0;
            }

            byte[] B1 = System.Text.Encoding.UTF8.GetBytes(Bytes2.Length.ToString());
            for (int i = 0; i < B1.Length; i++)
            {
                FF1[i] = B1[i];
            }

            // The layout is the first length field, then the second length field, then the bytes
            // of file1 from offset 40, then the bytes of file2.
            fItogether.Write(FF, 0, 20);
            fItogether.Write(FF1, 0, 20);
            fItogether.Write(Bytes1, 0, Bytes1.Length);
            fItogether.Write(Bytes2, 0, Bytes2.Length);
            fItogether.Close();
        }

        /// <summary>
        /// Split single file to tow files.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        public static void Cut(string file, string file1, string file2)
        {
            //read current file
            byte[] CurFile = System.IO.File.ReadAllBytes(file);

            // These two buffers hold the two length fields from the header, not file contents.
            byte[] Bytes1 = new byte[20];
            byte[] Bytes2 = new byte[20];
            for (int i = 0; i < Bytes1.Length; i++)
            {
                Bytes1[i] = CurFile[i];
            }
            for (int i = 0; i < Bytes2.Length; i++)
            {
                Bytes2[i] = CurFile[i + 20];
            }

            string A = System.Text.Encoding.Default.GetString(Bytes1);
            int FileLength = 0;
            // If the field text does not parse, TryParse leaves the length at 0, so an empty file
            // is written for that part.
            Int32.TryParse(A, out FileLength);
            A = System.Text.Encoding.Default.GetString(Bytes2);
            int FileLength1 = 0;
            Int32.TryParse(A, out FileLength1);

            FileStream fCut = System.IO.File.Create(file1);
            fCut.Write(CurFile, 40, FileLength);
            fCut.Close();
            fCut = System.IO.File.Create(file2);
            // The second part starts right after the first. For example, with a first length of
            // 1234 it starts at offset 40 + 1234 = 1274.
            fCut.Write(CurFile, 40 + FileLength, FileLength1);
            fCut.Close();
        }
    }
}
