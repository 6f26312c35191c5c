/*
 * Holds a table schema and an ordered list of foreign-key field schemas. AddForeignKey takes a
 * field schema, DeleteForeignKey removes one by position, and Assign takes another instance as its
 * source.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRefInfo
    {
        void AddForeignKey(IGSPFieldSchema AFieldSchema);
        void Assign(IGSPRefInfo AVarInfo);
        void DeleteForeignKey(Int32 AIndex);
        int ForeignKeyCount { get; }
        List<IGSPForeignKeyFieldSchema> ForeignKeys { get; }
        IGSPTableSchema TableSchema { get; set; }
    }
}
