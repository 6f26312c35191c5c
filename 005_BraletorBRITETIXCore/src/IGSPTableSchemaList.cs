/*
 * Ordered collection of table schemas. Unlike the record list, its indexer is settable, and it
 * adds Delete, Exchange, IndexOf, Insert and Move.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;

    public interface IGSPTableSchemaList : ICollection<IGSPTableSchema>
    {
        IGSPTableSchema this[int AIndex] { get; set; }

        #region 列表方法
        // 列表方法
        void Delete(int AIndex);
        void Exchange(int AIndex1, int AIndex2);
        int IndexOf(IGSPTableSchema AItem);
        void Insert(int AIndex, IGSPTableSchema AItem);
        void Move(int AFromIndex, int AToIndex);
        #endregion
    }
}
