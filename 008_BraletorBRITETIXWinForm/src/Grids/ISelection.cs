/*
 * One selection entry: a TGridRect range paired with its TSelectionType kind.
 */
using System.Runtime.InteropServices;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [ComImport, Guid("8229C07C-1128-441A-B843-EBE66260A51B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISelection
    {
        TGridRect Selection { get; }

        TSelectionType Type { get; }
    }
}
