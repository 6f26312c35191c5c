/*
 * Loads and saves an IGSPTable through its IGSPTablePersistent interface. The file methods open a
 * FileStream, hand it to the matching stream method and dispose it afterward.
 */
using System.IO;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXTableHelper
    {
        public static void LoadTableFromStream(IGSPTable ATable, Stream AStream, bool ASimpleDataIntf = false)
        {
            BRITETIXDebug.Assert(ATable != null, "");
            BRITETIXDebug.Assert(AStream != null, "");
            // The table must also implement IGSPTablePersistent; otherwise the as-cast yields
            // null.
            IGSPTablePersistent dataPersistent = ATable as IGSPTablePersistent;
            dataPersistent.LoadFromStream(AStream, ASimpleDataIntf);
        }

        public static void SaveTableToStream(IGSPTable ATable, Stream AStream, bool ASaveCalcValue = true)
        {
            BRITETIXDebug.Assert(ATable != null, "");
            BRITETIXDebug.Assert(AStream != null, "");
            IGSPTablePersistent dataPersistent = ATable as IGSPTablePersistent;
            dataPersistent.SaveToStream(AStream, ASaveCalcValue);
        }

        public static void LoadTableFromFile(IGSPTable ATable, string AFileName, bool ASimpleDataIntf = false)
        {
            // A missing file raises FileNotFoundException with the file name before any stream is
            // opened.
            if (!File.Exists(AFileName))
            {
                throw new FileNotFoundException("LoadTableFromFile", AFileName);
            }

            using (FileStream stream = new FileStream(AFileName, FileMode.Open, FileAccess.Read))
            {
                BRITETIXTableHelper.LoadTableFromStream(ATable, stream, ASimpleDataIntf);
            }
        }

        public static void SaveTableToFile(IGSPTable ATable, string AFileName, bool ASaveCalcValue = true)
        {
            string pathName = Path.GetDirectoryName(AFileName);
            // A bare file name gives an empty directory part, so nothing is created and the path
            // stays relative to the current directory.
            if (!string.IsNullOrEmpty(pathName) && !Directory.Exists(pathName))
            {
                Directory.CreateDirectory(pathName);
            }
            // CreateNew throws IOException if the file already exists, so saving never overwrites
            // an existing file.
            using (FileStream stream = new FileStream(AFileName, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                BRITETIXTableHelper.SaveTableToStream(ATable, stream, ASaveCalcValue);
            }
        }
    }
}
