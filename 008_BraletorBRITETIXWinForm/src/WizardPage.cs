using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Design;
using System.Windows.Forms;
#if NET4
using System.Drawing.Design;
#else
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
