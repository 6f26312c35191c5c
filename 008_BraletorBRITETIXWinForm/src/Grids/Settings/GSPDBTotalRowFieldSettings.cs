/*
 * Total-row field settings reuse the expand-row setting and collection types unchanged. CreateNew
 * makes each new setting with this collection as its owner. Owner casts the stored owner back with
 * 'as', which gives null for any other type.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings {
	public class GSPDBTotalRowFieldSetting : GSPDBExpandRowFieldSetting {
		public new GSPDBTotalRowFieldSettings Owner { get{ return _owner as GSPDBTotalRowFieldSettings; } }
		// Methods.
		public GSPDBTotalRowFieldSetting(GSPDBTotalRowFieldSettings owner) : base(owner) {
		}
	}

	public class GSPDBTotalRowFieldSettings : GSPDBExpandRowFieldSettings<GSPDBTotalRowFieldSetting> {
		public GSPDBTotalRowFieldSettings(GSPDBTableSetting tableSetting) : base(tableSetting) {
		}
		protected override GSPDBTotalRowFieldSetting CreateNew() {
			return new GSPDBTotalRowFieldSetting(this);
		}
	}
}
