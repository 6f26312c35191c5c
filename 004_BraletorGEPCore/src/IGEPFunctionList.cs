/*
 * Declares an indexed collection contract for IGEPFunction items. Add and IndexOf return int
 * positions, and the indexer is read-only, so changes go through the methods.
 */
namespace Braletor.GEP.Core
{
    public interface IGEPFunctionList
    {
        int Add(IGEPFunction AItem);

        void Clear();

        void Delete(int AIndex);

        void Exchange(int AIndex1, int AIndex2);

        int IndexOf(IGEPFunction AItem);

        void Insert(int AIndex, IGEPFunction AItem);

        void Move(int AFromIndex, int AToIndex);

        void Remove(IGEPFunction AItem);

        int Count { get; }

        IGEPFunction this[int AIndex] { get; }
    }
}
