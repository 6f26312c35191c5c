/*
 * Serializes and deserializes three kinds of definition objects: custom macro definitions, a
 * single key-value macro definition and constant definitions. Each method wraps the given Stream
 * in a StreamReaderWriter and passes it to the matching BRITETIXModelStreamBuilder overload. Each
 * Write and Read opens its own wrapper in a using block, so the wrapper is disposed before the
 * method returns. Read returns nothing and takes the object to load into, so the caller must
 * create that object first.
 */
using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core {
    public class BRITETIXCustomMacroDefsStreamBuilder {
        public static void Write(Stream stream, IGSPCustomMacroDefs macroDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, macroDefs);
            }
        }

        public static void Read(Stream stream, IGSPCustomMacroDefs macroDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, macroDefs);
            }
        }
    }

    public class BRITETIXKeyValueMacroDefStreamBuilder {
        public static void Write(Stream stream, IGSPKeyValueMacroDef macroDef) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, macroDef);
            }
        }

        /// <summary>
        /// The overload called is chosen at compile time by the parameter type
        /// IGSPKeyValueMacroDef, not by the runtime type of the object passed.
        /// </summary>
        public static void Read(Stream stream, IGSPKeyValueMacroDef macroDef) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, macroDef);
            }
        }
    }

    /// <summary>
    /// Constant definitions use the same wrap-and-delegate pattern, so any change to the stream
    /// format belongs in BRITETIXModelStreamBuilder.
    /// </summary>
    public class BRITETIXConstDefsStreamBuilder {
        public static void Write(Stream stream, IGSPConstDefs constDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, constDefs);
            }
        }

        public static void Read(Stream stream, IGSPConstDefs constDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, constDefs);
            }
        }
    }
}
