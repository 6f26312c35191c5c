/*
 * Declares an indexed collection contract for IGEPNode items with the same members as the function
 * list. The indexer is read-only.
 */
namespace Braletor.GEP.Core
{
    public interface IGEPNodeList
    {
        int Add(IGEPNode AItem);

        void Clear();

        void Delete(int AIndex);

        void Exchange(int AIndex1, int AIndex2);

        int IndexOf(IGEPNode AItem);

        void Insert(int AIndex, IGEPNode AItem);

        void Move(int AFromIndex, int AToIndex);

        void Remove(IGEPNode AItem);

        int Count { get; }

        IGEPNode this[int AIndex] { get; }
    }
}
