/*
 * Wraps a GSPDBGridSettingParser; record field settings follow its GridSetting.Owner to find and
 * refresh the grid.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class RefreshValueEventArgs:EventArgs
    {
        public GSPDBGridSettingParser Parser { get; private set; }
        public RefreshValueEventArgs(GSPDBGridSettingParser parser)
        {
            Parser = parser;
        }
    }
}
