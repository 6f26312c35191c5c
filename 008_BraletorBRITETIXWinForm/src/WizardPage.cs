using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Design;
using System.Windows.Forms;
using Braletor.Common.Algorithms;
using Braletor.Common.Efficiency;
#if NET4
using System.Drawing.Design;
#else
using Braletor.Common.Misc;
using Braletor.Common.Properties;
using Braletor.Common.TypeConverters;
#endif

namespace Braletor.BRITETIX.WinForm
{
    [DesignTimeVisible(true), 
    ToolboxItem(true), 
    ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
    public class WizardPage : System.Windows.Forms.TabControl
    { 
        /// <summary>
        /// 显示客户居区
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                if (DesignMode)
                {
                    return base.DisplayRectangle;
                }

                return new Rectangle(0, 0, Width, Height);
            }
        }
    }
}
