/*
 * COM string list handed to OnGetDropDownList. Add returns an int, and items can be inserted,
 * moved, exchanged, deleted by index or removed by text. Marked strings cross as BSTRs.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("F6C56544-5F15-4CFD-B372-BB139638E6BE"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStringList
    {
        int Add([In, MarshalAs(UnmanagedType.BStr)] string AItem);

        void Clear();

        void Delete(int AIndex);

        void Exchange(int AIndex1, int AIndex2);

        int IndexOf(string AItem);

        void Insert(int AIndex, [In, MarshalAs(UnmanagedType.BStr)] string AItem);

        void Move(int AFromIndex, int AToIndex);

        void Remove([In, MarshalAs(UnmanagedType.BStr)] string AItem);

        int Count { get; }

        string this[int AIndex] { get; }
    }
}
