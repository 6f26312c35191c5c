/*
 * Indexed list of ISelection entries exposed by IGrandViewGrid.Selections; Add takes a rectangle
 * with its kind, and Clear empties the list.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("E5E9362A-985E-4320-BF02-BEBD5EE80B66"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISelections
    {
        int Count { get; }

        ISelection this[int Index] { get; }

        void Add(TGridRect ARect, TSelectionType AType);

        void Clear();
    }
}
