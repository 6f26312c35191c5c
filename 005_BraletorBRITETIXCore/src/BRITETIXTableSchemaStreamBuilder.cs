/*
 * Writes and reads table schemas through BRITETIXModelStreamBuilder. Each call wraps the Stream in
 * its own StreamReaderWriter, which is disposed when the call ends. Write and Read cover the whole
 * schema, while DoWriteBaseInfo and DoReadBaseInfo go to the separate base-info methods of
 * BRITETIXModelStreamBuilder.
 */
using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core {
    public class BRITETIXTableSchemaStreamBuilder {
        public static void Write(Stream stream, IGSPTableSchema tableSchema) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, tableSchema);
            }
        }

        public static void Read(Stream stream, IGSPTableSchema tableSchema) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, tableSchema);
            }
        }

        /// <summary>
        /// Writes only the base info through BRITETIXModelStreamBuilder.DoWriteBaseInfo, not the full
        /// schema that Write produces.
        /// </summary>
        public static void DoWriteBaseInfo(Stream stream, IGSPTableSchema tableSchema) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.DoWriteBaseInfo(streamIO, tableSchema);
            }
        }

        /// <summary>
        /// Counterpart of DoWriteBaseInfo: it reads into the supplied schema and returns nothing,
        /// so the caller creates the object.
        /// </summary>
        public static void DoReadBaseInfo(Stream stream, IGSPTableSchema tableSchema) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.DoReadBaseInfo(streamIO, tableSchema);
            }
        }
    }
}
