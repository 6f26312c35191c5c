using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core {
    /// <summary>
    /// Rule definitions go through the same BRITETIXModelStreamBuilder path as every other definition
    /// kind.
    /// </summary>
    public class BRITETIXRuleDefsStreamBuilder {
        public static void Write(Stream stream, IGSPRuleDefs ruleDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, ruleDefs);
            }
        }

        /// <summary>
        /// The rule definitions object passed in is filled in place from the stream, not replaced.
        /// </summary>
        public static void Read(Stream stream, IGSPRuleDefs ruleDef) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, ruleDef);
            }
        }
    }
}
