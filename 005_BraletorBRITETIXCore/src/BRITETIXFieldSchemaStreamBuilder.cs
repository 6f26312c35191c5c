using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core {
    /// <summary>
    /// Wraps the stream in a StreamReaderWriter for each call and hands the field schema to
    /// BRITETIXModelStreamBuilder, so the byte layout lives there.
    /// </summary>
    public class BRITETIXFieldSchemaStreamBuilder {
        public static void Write(Stream stream, IGSPFieldSchema fieldSchema) {
            // The wrapper is disposed when the call ends, and the second constructor argument is
            // passed as false on every call.
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, fieldSchema);
            }
        }

        public static void Read(Stream stream, IGSPFieldSchema fieldSchema) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, fieldSchema);
            }
        }
    }
}
