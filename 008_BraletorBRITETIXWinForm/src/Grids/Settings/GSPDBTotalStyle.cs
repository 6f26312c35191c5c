/*
 * Two total styles: gtsByTree is 0 and gtsByList is 1.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    [Serializable]
    public enum GSPDBTotalStyle
    {
        gtsByTree,
        gtsByList
    }
}
