/*
 * Ordered string list with positional edits (Insert, Delete, Exchange, Move) plus the value-based
 * Add, IndexOf and Remove.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPStringList
    {
        //属性
        int Count { get; }
        string this[int AIndex] { get; }//字符串数组

        //方法
        int Add(string AItem);
        void Clear();
        void Delete(int AIndex);
        void Exchange(int AIndex1, int AIndex2);
        int IndexOf(string AItem);
        void Insert(int AIndex, string AItem);
        void Move(int AFromIndex, int AToIndex);
        void Remove(string AItem);
    }
}
