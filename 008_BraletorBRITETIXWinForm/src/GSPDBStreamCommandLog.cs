/*
 * Command log component whose log is built from the target model's interface alone, with no file
 * name, unlike the file variant. TargetModel must be set before activation, because the log is
 * created from it.
 */
using Braletor.BRITETIX.Core;
using System.ComponentModel;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm
{
    [ToolboxBitmap(typeof(GSPDBStreamCommandLog), "Components.GSPDBStreamCommandLog.bmp")]
    [DesignTimeVisible(true), ToolboxItem(true)]
    public class GSPDBStreamCommandLog : GSPDBCommandLog
    {
        public GSPDBStreamCommandLog()
            : base()
        {
        }

        public GSPDBStreamCommandLog(IGSPComponent owner)
            : base(owner)
        {

        }

        protected override IGSPCommandLog OnCreateCommandLog()
        {
            return new BRITETIXMemoryCommandLog(TargetModel.ModelIntf);
        }
    }
}
