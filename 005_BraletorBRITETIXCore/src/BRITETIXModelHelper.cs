/*
 * Static helpers that load and save a model through its IGSPModelPersistent interface, either from
 * a caller's stream or from a file path. Each stream method asserts its arguments and casts the
 * model with `as`, then hands the stream to the model. Each file method opens or creates a
 * FileStream, passes it to the matching stream method, and disposes it when that call returns.
 * SaveModelToFile is shorthand for an XML save with compression and encryption switched on.
 */
using System;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXModelHelper 
    {
        /// <summary>
        /// The model must also implement IGSPModelPersistent. The cast uses `as`, so any other
        /// model gives a null Persistent, and only the assert stands before the call.
        /// </summary>
        public static void LoadModelFromStream(IGSPModel AModel, Stream AStream, bool ASimpleDataIntf = false, bool AReadonly = false)
        {
            BRITETIXDebug.Assert(AModel != null, "");
            BRITETIXDebug.Assert(AStream != null, "");
            IGSPModelPersistent Persistent = AModel as IGSPModelPersistent;
            BRITETIXDebug.Assert(Persistent != null, "");
            Persistent.LoadFromStream(AStream, ASimpleDataIntf, AReadonly);
        }

        public static void SaveModelToBinStream(IGSPModel AModel, Stream AStream, bool ASaveCalcValue)
        {
            BRITETIXDebug.Assert(AModel != null, "");
            BRITETIXDebug.Assert(AStream != null, "");
            IGSPModelPersistent Persistent = AModel as IGSPModelPersistent;
            BRITETIXDebug.Assert(Persistent != null, "");
            Persistent.SaveToBinStream(AStream, ASaveCalcValue);
        }

        public static void SaveModelToXMLStream(IGSPModel AModel, Stream AStream, bool ACompressData = true, bool AEncryptData = true)
        {
            BRITETIXDebug.Assert(AModel != null, "");
            BRITETIXDebug.Assert(AStream != null, "");
            IGSPModelPersistent Persistent = AModel as IGSPModelPersistent;
            BRITETIXDebug.Assert(Persistent != null, "");
            Persistent.SaveToXMLStream(AStream, ACompressData, AEncryptData);
        }

        public static void LoadModelFromFile(IGSPModel AModel, string AFileName, bool ASimpleDataIntf = false, bool AReadonly = false)
        {
            // The file is checked before it is opened so that a missing file raises
            // FileNotFoundException carrying its name. The file is opened read-only.
            if (!File.Exists(AFileName))
            {
                throw new FileNotFoundException("LoadModelFromFile", AFileName);
            }

            using (var LStream = new FileStream(AFileName, FileMode.Open, FileAccess.Read))
            {
                LoadModelFromStream(AModel, LStream, ASimpleDataIntf, AReadonly);
            }
        }

        public static void SaveModelToBinFile(IGSPModel AModel, string AFileName, bool ASaveCalcValue)
        {
            // A bare file name has no directory to create.
            String LFilePath = Path.GetDirectoryName(AFileName);
            if (!string.IsNullOrEmpty(LFilePath) && !Directory.Exists(LFilePath))
            {
                Directory.CreateDirectory(LFilePath);
            }

            // Any existing file is removed before FileMode.Create makes a new one, so nothing from
            // an earlier save remains. The stream is opened ReadWrite.
            if (File.Exists(AFileName))
            {
                File.Delete(AFileName);
            }
            using (var LStream = new FileStream(AFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                SaveModelToBinStream(AModel, LStream, ASaveCalcValue);
            }
        }

        public static void SaveModelToXMLFile(IGSPModel AModel, string AFileName, bool ACompressData = true, bool AEncryptData = true)
        {
            // This follows the same steps as SaveModelToBinFile: create any missing parent
            // directory, delete an existing file, then write through a new FileStream.
            String LFilePath = Path.GetDirectoryName(AFileName);
            if (!string.IsNullOrEmpty(LFilePath) && !Directory.Exists(LFilePath))
            {
                Directory.CreateDirectory(LFilePath);
            }

            if (File.Exists(AFileName))
            {
                File.Delete(AFileName);
            }
            using (var LStream = new FileStream(AFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                SaveModelToXMLStream(AModel, LStream, ACompressData, AEncryptData);
            }
        }

        /// <summary>
        /// The default save format is XML, with compression and encryption both on.
        /// </summary>
        public static void SaveModelToFile(IGSPModel AModel, string AFileName)
        {
            SaveModelToXMLFile(AModel, AFileName, true, true);
        }
    }
}
