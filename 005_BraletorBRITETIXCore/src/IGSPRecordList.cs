/*
 * A collection of records that adds positional access: index lookup, insert at a position, delete
 * by index and move.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;

    public interface IGSPRecordList : ICollection<IGSPRecord>
    {
        IGSPRecord this[int AIndex] { get; }
        int IndexOf(IGSPRecord ARecord);
        void Insert(int AIndex, IGSPRecord ARecord);
        void Delete(int AIndex);
        void Move(int AFromIndex, int AToIndex);
    }
}
