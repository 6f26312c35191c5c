/*
 * Ordered list of views with positional edits (Insert, Delete, Exchange, Move) plus the
 * value-based Add, IndexOf and Remove.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPViewList
    {
        //属性
        int Count { get; }
        IGSPView this[int AIndex] { get; }  //数组属性

        //方法
        int Add(IGSPView AItem);
        void Clear();
        void Delete(int AIndex);
        void Exchange(int AIndex1, int AIndex2);
        int IndexOf(IGSPView AItem);
        void Insert(int AIndex, IGSPView AItem);
        void Move(int AFromIndex, int AToIndex);
        void Remove(IGSPView AItem);
    }
}
