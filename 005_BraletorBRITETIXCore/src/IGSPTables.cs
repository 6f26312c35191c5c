/*
 * Table collection with creation by TGSPTableKind, single and bulk add, and removal by index,
 * name, name collection, table or table array. Find returns a table by name, while IndexOf returns
 * its position.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;

    public interface IGSPTables
    {
        IGSPTable New(TGSPTableKind ATableKind);
        void Add(IGSPTable ATable);
        void Add(IGSPTable[] ATables);
        void Delete(int AIndex);
        void Remove(string AName);
        void Remove(IGSPTable ATable);
        void Remove(ICollection<string> ANames);
        void Remove(IGSPTable[] ATables);
        void Clear();
        void Move(int AFromIndex, int AToIndex);
        int IndexOf(string AName);
        int IndexOf(IGSPTable ATable);
        IGSPTable Find(String AName);
        int Count { get; }
        IGSPTable this[int AIndex] { get; }
        object Tag { get; set; }
    }
}
