/*
 * Writes or reads read-only rule definitions by wrapping the Stream in a new StreamReaderWriter
 * for each call and passing it to BRITETIXModelStreamBuilder. Read loads into the object the
 * caller supplies.
 */
using System.IO;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core {
    public class BRITETIXReadonlyRuleDefsStreamBuilder {
        public static void Write(Stream stream, IGSPReadonlyRuleDefs ruleDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Write(streamIO, ruleDefs);
            }
        }

        public static void Read(Stream stream, IGSPReadonlyRuleDefs ruleDefs) {
            using (StreamReaderWriter streamIO = new StreamReaderWriter(stream, false)) {
                BRITETIXModelStreamBuilder.Read(streamIO, ruleDefs);
            }
        }
    }
}
