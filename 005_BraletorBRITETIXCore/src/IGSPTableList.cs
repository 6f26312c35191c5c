namespace Braletor.BRITETIX.Core
{
    public interface IGSPTableList
    {
        int Add(IGSPTable AItem);
        void Clear();
        void Delete(int AIndex);
        /// <summary>
        /// Exchange swaps two positions, while Move relocates a single item. Remove takes the
        /// table, while Delete takes its position.
        /// </summary>
        void Exchange(int AIndex1, int AIndex2);
        int IndexOf(IGSPTable AItem);
        void Insert(int AIndex, IGSPTable AItem);
        void Move(int AFromIndex, int AToIndex);
        void Remove(IGSPTable AItem);

        int Count { get; }
        IGSPTable this[int AIndex] { get; }
    }
}
