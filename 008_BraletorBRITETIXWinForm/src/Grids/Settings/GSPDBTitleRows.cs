/*
 * Holds the stack of title rows for a grid setting and builds a column's full title from them.
 * Setting View also sets Table, to the view's table or to null. Rows are saved as a count followed
 * by each row, and loading rebuilds them one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings {

	public class GSPDBTitleRows : List<GSPDBTitleRow> {
		private IGSPView _view;
		public GSPDBGridSetting GridSetting { get; private set; }
		public IGSPTable Table { get; set; }
		public IGSPView View { 
			get {
				return _view;
			}
			set {
				_view = value;
				if(value == null) {
					Table = null;
				} else {
					Table = _view.Table;
				}
			}
		}
		public GSPDBTitleRows(GSPDBGridSetting gridSetting) {
			GridSetting = gridSetting;
		}
		public string GetFullTitle(int index) {
			if(this.Count == 0) {
				return string.Empty;
			}
			var retStr = new StringBuilder();
			// A caption is appended only when it differs, ignoring case, from the one in the row
			// above. For rows 'Sales', 'sales', 'Q1' the title is 'Sales|Q1'.
			retStr.Append(this[0][index].Caption);
			for (var i = 1; i < this.Count; i++) {
				if(string.Compare(this[i][index].Caption, this[i-1][index].Caption, true) != 0) {
					retStr.Append("|");
					retStr.Append(this[i][index].Caption);
				}
			}
			return retStr.ToString();
		}
		public void LoadFromStream(Stream stream) {
			var count = StreamHelper.ReadIntFromStream(stream);
			Clear();
			for (var i = 0; i < count; i++) {
				// Each row is created before it loads, so its cells start sized to the grid's
				// columns and are then replaced by the stream's cells.
				this.SetCount(i + 1);
				this[i].LoadFromStream(stream);
			}
		}
		public void SaveToStream(Stream stream) {
			StreamHelper.WriteIntToStream(stream , this.Count);
			for (var i = 0; i < this.Count; i++) {
				this[i].SaveToStream(stream);
			}
		}
		public void Compile() {
			for (var i = 0; i < this.Count; i++) {
				this[i].Compile();
			}
		}
		public void ClearCompileInfo() {
			for (var i = 0; i < this.Count; i++) {
				this[i].ClearCompileInfo();
			}
		}
		public void SetCount(int count) {
			if(count == this.Count) {
				return;
			}
			var nOldCount = this.Count;
			// Only growth is handled here; a smaller count leaves the existing rows in place.
			if(count > this.Count) {
				for (var i = nOldCount; i < count; i++) {
					Add(new GSPDBTitleRow(this));
				}
			}
			
		}
	}
}
