/*
 * One node of a COM tree: text, image index and an int Data slot, plus read-only links to the
 * parent, neighbouring nodes and first child for walking the tree without indexes.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("7402F5DD-0A81-4363-9BFC-71B78B495459"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITreeNode
    {
        int Data { get; set; }

        int ImageIndex { get; set; }

        string Text { get; set; }

        int Level { get; }

        ITreeNode Parent { get; }

        ITreeNode Next { get; }

        ITreeNode Prev { get; }

        ITreeNode FirstChild { get; }

        ITreeNode NextSibling { get; }
    }
}
