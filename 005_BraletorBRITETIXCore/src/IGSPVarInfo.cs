/*
 * Resolved variable: code, data type, field index, table schema, and foreign keys read by
 * position, counted by ForeignKeyCount.
 */
namespace Braletor.BRITETIX.Core
{
    using System;

    public interface IGSPVarInfo
    {
        byte DataType { get; }
        int FieldIndex { get; }
        int ForeignKeyCount { get; }
        IGSPTableSchema TableSchema { get; }
        String VarCode { get; }

        IGSPForeignKeyFieldSchema GetForeignKeys(Int32 AIndex);

    }
}
