/*
 * Header-row forms of the expand-row field setting and its collection: the item retypes its owner,
 * and the collection's CreateNew makes items bound to itself.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表头行定义项
    /// </summary>
    public class GSPDBHeaderRowFieldSetting : GSPDBExpandRowFieldSetting
    {
        public new GSPDBHeaderRowFieldSettings Owner
        {
            // Null if the stored owner is not a header-row collection.
            get { return _owner as GSPDBHeaderRowFieldSettings; }
        }
        public GSPDBHeaderRowFieldSetting(GSPDBHeaderRowFieldSettings owner) : base(owner) { }
    }

    public class GSPDBHeaderRowFieldSettings : GSPDBExpandRowFieldSettings<GSPDBHeaderRowFieldSetting>
    {
        public GSPDBHeaderRowFieldSettings(GSPDBTableSetting tableSetting) : base(tableSetting) { }
        protected override GSPDBHeaderRowFieldSetting CreateNew()
        {
            return new GSPDBHeaderRowFieldSetting(this);
        }
    }
}
