/*
 * Declares the COM interface to the in-place cell editor returned by IGrandPartGrid.InplaceEditor.
 * It covers text, password character, size, focus and selection, plus the pick list index, tree
 * nodes, item rectangles and window handles. Members keep vtable order.
 */
using System;
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("C45CB224-5533-4A47-8D34-FB6FC47231B1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInplaceEdit
    {
        int PickListItemIndex { get; set; }

        string PasswordChar { get; set; }

        string Text { get; set; }

        void SetFocus();

        void SelectAll();

        int Width { get; set; }

        int Height { get; set; }

        IntPtr Handle { get; }

        TGridRect ClientRect { get; }

        void RefreshPickList();

        ITreeNodes PickTreeViewNodes { get; }

        TGridRect GetPickListItemRect(int Value);

        IntPtr PickListHandle { get; }
    }
}
