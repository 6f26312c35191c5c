/*
 * Node collection passed to OnGetTreeViewList and exposed by IInplaceEdit.PickTreeViewNodes. Nodes
 * are added under a parent, optionally with an int value, and read by index below Count.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("BB488000-20E6-47DC-9CF8-02237E29D309"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITreeNodes
    {
        ITreeNode AddChild(ITreeNode Parent, [In, MarshalAs(UnmanagedType.BStr)] string S);

        ITreeNode AddChildObject(ITreeNode Parent, [In, MarshalAs(UnmanagedType.BStr)] string S, int Ptr);

        void Clear();

        void Remove(ITreeNode Node);

        int Count { get; }

        ITreeNode this[int AIndex] { get; }
    }
}
