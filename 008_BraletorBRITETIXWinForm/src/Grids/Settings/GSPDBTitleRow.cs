/*
 * Represents one row of column titles as a list of title cells, with one cell created for each
 * column of the owning grid setting. Compile and ClearCompileInfo pass straight through to every
 * cell. The row is written and read as a cell count, then a height, then each cell in order.
 */
using Braletor.BRITETIX.Core;
using System.Collections;
using System;
using System.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings {

	public class GSPDBTitleRow {
		public CollectionBase<GSPDBTitleCell> Cells { get; private set; }
// Properities.
		public int RowHeight { get; set; }
		public int CellCount {
			get { return Cells.Count; }
		}
		public GSPDBTitleCell this[int index] {
			get {  return Cells[index];}
		}
		/// <summary>
		/// Returns the first cell whose caption matches without regard to case, or null when none
		/// does.
		/// </summary>
		public GSPDBTitleCell this[string caption] {
			get {
				foreach (GSPDBTitleCell item in Cells) {
					if(string.Compare(item.Caption, caption, true) == 0) {
						return item;
					}
				}
				return null;
			}
		}
// Methods.
		public void ClearCompileInfo() {
			for (var i = 0; i < CellCount; i++) {
				this[i].ClearCompileInfo();
			}
		}
		public void Compile() {
			for (var i = 0; i < CellCount; i++) {
				this[i].Compile();
			}
		}
		public GSPDBTitleRows Owner { get; private set; }
		public GSPDBTitleRow(GSPDBTitleRows owner) {
			Owner = owner;
			Cells = new CollectionBase<GSPDBTitleCell>();
			// The owner and its GridSetting must already be set, because the cell count is read
			// from its column settings.
			for (var i = 0; i < owner.GridSetting.ColSettings.Count; i++) {
				Cells.Add(new GSPDBTitleCell(this));
			}
			this.RowHeight = GSPDBGridSettingConsts.CDefTitleRowHeight;
		}
		public void LoadFromStream(Stream stream) {
			var cellCount = StreamHelper.ReadIntFromStream(stream);
			this.RowHeight = StreamHelper.ReadIntFromStream(stream);
			// The cells are replaced by as many as the stream's count says, which need not equal
			// the grid's column count.
			Cells.Clear();
			for (var i = 0; i < cellCount; i++) {
				var cell = new GSPDBTitleCell(this);
				cell.LoadFromStream(stream);
				Cells.Add(cell);
			}
		}
		public void SaveToStream(Stream stream) {
			StreamHelper.WriteIntToStream(stream , CellCount);
			StreamHelper.WriteIntToStream(stream, RowHeight);
			for (var i = 0; i < CellCount; i++) {
				Cells[i].SaveToStream(stream);
			}
		}
		/// <summary>
		/// A larger count adds cells and a smaller one removes trailing cells.
		/// </summary>
		public void SetCellCount(int count) {
			if(count == Cells.Count) {
				return;
			}
			var nOldCount = Cells.Count;
			if(count > nOldCount) {
				for (var i = nOldCount; i < count; i++) {
					Cells.Add(new GSPDBTitleCell(this));
				}
			} else {
				// Cells are removed from the end, and each one has its compile info cleared first.
				// For example, going from 5 cells to 3 removes indexes 4 and then 3.
				for (var i = nOldCount - 1; i >= count; i--) {
					Cells[i].ClearCompileInfo();
					Cells.RemoveAt(i);
				}
			}
		}
	}
}
