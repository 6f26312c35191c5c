/*
 * Provides static, Stream-based entry points for reading and writing a single field, a record, a
 * table, a database or a whole model. Models, tables and databases also get schema-only and
 * data-only read/write calls. Each method follows the same pattern: it wraps the caller's stream
 * in a new StreamReaderWriter, passes its other arguments unchanged to the matching
 * BRITETIXModelStreamBuilder overload, and disposes the wrapper when that call returns or throws.
 * No state is kept between calls. The wrappers do not check that a stream is read back with the
 * counterpart of the method that wrote it.
 */
using System.IO;
using Braletor.Common.IO;
// $codepro.audit.disable earlyExitReturn
// $codepro.audit.disable debuggerStatements
// $codepro.audit.disable logExceptions
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Thin stream adapters for a single field; each call wraps the caller's stream in a
    /// StreamReaderWriter and hands the work to BRITETIXModelStreamBuilder.
    /// </summary>
    public class TGSPFieldStreamBuilder
    {
        /// <summary>
        /// streamVersion defaults to -1 and simpleDataIntf to false. Both are only forwarded, so
        /// BRITETIXModelStreamBuilder.Read decides what they mean.
        /// </summary>
        public static void Read(Stream stream, IGSPField field, bool saveCalcValue, int streamVersion = -1,
                                bool simpleDataIntf = false)
        {
            // A new wrapper is built for every call, so no reader state carries over from one call
            // to the next. The using block disposes it even if the builder throws.
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Read(obj_rw, field, saveCalcValue, streamVersion, simpleDataIntf);
            }
        }

        /// <summary>
        /// Unlike the record, table and database Write methods, saveCalcValue has no default here
        /// and must be passed explicitly.
        /// </summary>
        public static void Write(Stream stream, IGSPField field, bool saveCalcValue)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Write(obj_rw, field, saveCalcValue);
            }
        }
    }

    public class BRITETIXModelObjStreamBuilder
    {
        /// <summary>
        /// result starts false, but the builder's answer always replaces it. If the builder throws,
        /// the exception propagates out of the using block instead of producing false.
        /// </summary>
        public static bool IsValidStream(Stream stream)
        {
            bool result = false;
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                result = BRITETIXModelStreamBuilder.IsValidStream(obj_rw);
            }
            return result;
        }

        /// <summary>
        /// Reads schema and data in one call. Unlike the field, record and table reads, it takes no
        /// streamVersion argument.
        /// </summary>
        public static void Read(Stream stream, IGSPModel model, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Read(obj_rw, model, simpleDataIntf);
            }
        }

        /// <summary>
        /// saveCalcValue is required here, while the database and record Write overloads default it
        /// to true.
        /// </summary>
        public static void Write(Stream stream, IGSPModel model, bool saveCalcValue)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Write(obj_rw, model, saveCalcValue);
            }
        }

        /// <summary>
        /// containHead is forwarded as given and defaults to false. Only the model-level ReadSchema
        /// exposes this flag.
        /// </summary>
        public static void ReadSchema(Stream stream, IGSPModel model, bool containHead = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadSchema(obj_rw, model, containHead);
            }
        }
        public static void WriteSchema(Stream stream, IGSPModel model)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteSchema(obj_rw, model);
            }
        }

        /// <summary>
        /// These data-only calls, together with ReadSchema and WriteSchema above, let a model's
        /// structure and its contents travel as separate calls over the stream.
        /// </summary>
        public static void ReadData(Stream stream, IGSPModel model, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadData(obj_rw, model, simpleDataIntf);
            }
        }
        public static void WriteData(Stream stream, IGSPModel model, bool saveCalcValue)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteData(obj_rw, model, saveCalcValue);
            }
        }
    }

    public class TGSPRecordStreamBuilder
    {
        /// <summary>
        /// Same shape as the field Read: streamVersion defaults to -1 and simpleDataIntf to false,
        /// and both are forwarded unchanged.
        /// </summary>
        public static void Read(Stream stream, TGSPRecord record, bool saveCalcValue, int streamVersion = -1,
                                bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Read(obj_rw, record, saveCalcValue, streamVersion, simpleDataIntf);
            }
        }

        /// <summary>
        /// saveCalcValue defaults to true here, so calling Write(stream, record) passes true to the
        /// builder.
        /// </summary>
        public static void Write(Stream stream, TGSPRecord record, bool saveCalcValue = true)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Write(obj_rw, record, saveCalcValue);
            }
        }
    }

    public class TGSPTableStreamBuilder
    {
        /// <summary>
        /// The table Read takes a streamVersion but no saveCalcValue, which differs from the field
        /// and record reads.
        /// </summary>
        public static void Read(Stream stream, IGSPTable table, int streamVersion = -1, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Read(obj_rw, table, streamVersion, simpleDataIntf);
            }
        }

        public static void Write(Stream stream, IGSPTable table, bool saveCalcValue)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Write(obj_rw, table, saveCalcValue);
            }
        }

        public static void ReadSchema(Stream stream, IGSPTable table)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadSchema(obj_rw, table);
            }
        }

        public static void WriteSchema(Stream stream, IGSPTable table)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteSchema(obj_rw, table);
            }
        }

        /// <summary>
        /// ReadData has the same defaults as Read: streamVersion -1 and simpleDataIntf false.
        /// </summary>
        public static void ReadData(Stream stream, IGSPTable table, int streamVersion = -1, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadData(obj_rw, table, streamVersion, simpleDataIntf);
            }
        }

        /// <summary>
        /// saveCalcValue defaults to true, while the table's full Write requires it to be given.
        /// </summary>
        public static void WriteData(Stream stream, IGSPTable table, bool saveCalcValue = true)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteData(obj_rw, table, saveCalcValue);
            }
        }
    }

    public class TGSPDatabaseStreamBuilder
    {
        /// <summary>
        /// Database reads take no streamVersion; only simpleDataIntf is forwarded besides the
        /// target.
        /// </summary>
        public static void Read(Stream stream, IGSPDatabase database, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Read(obj_rw, database, simpleDataIntf);
            }
        }

        public static void Write(Stream stream, IGSPDatabase database, bool saveCalcValue = true)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.Write(obj_rw, database, saveCalcValue);
            }
        }

        public static void WriteSchema(Stream stream, IGSPDatabase database)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteSchema(obj_rw, database);
            }
        }

        public static void ReadSchema(Stream stream, IGSPDatabase database)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadSchema(obj_rw, database);
            }
        }

        /// <summary>
        /// Defaults saveCalcValue to true, matching the database Write above.
        /// </summary>
        public static void WriteData(Stream stream, IGSPDatabase database, bool saveCalcValue = true)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.WriteData(obj_rw, database, saveCalcValue);
            }
        }

        public static void ReadData(Stream stream, IGSPDatabase database, bool simpleDataIntf = false)
        {
            using (StreamReaderWriter obj_rw = new StreamReaderWriter(stream, false))
            {
                BRITETIXModelStreamBuilder.ReadData(obj_rw, database, simpleDataIntf);
            }
        }
    }
}
