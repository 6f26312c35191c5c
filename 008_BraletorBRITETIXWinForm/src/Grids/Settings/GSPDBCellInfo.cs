/*
 * Carries a cell's appearance as a value type, with the font style split into four flags and a
 * data-source ID alongside. Being a struct, it is copied on assignment, so setting a property on a
 * copy leaves the original unchanged.
 */
using System;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	#region GSPDBCellInfo
	[Serializable]
		public struct GSPDBCellInfo
	{
		public string FontName { get; set; }
		public int FontSize { get; set; }
		public bool IsBold { get; set; }
		public bool IsItalic { get; set; }
		public bool IsUnderLine { get; set; }
		public bool IsStrikeOut { get; set; }
		public Color ForeColor { get; set; }
		public Color BackColor { get; set; }
		public BRITETIXHorzAlignment HorzAlignment { get; set; }
		public BRITETIXVertAlignment VertAlignment { get; set; }
		public int LeftLineWidth { get; set; }
		public int TopLineWidth { get; set; }
		public int RightLineWidth { get; set; }
		public int BottomLineWidth { get; set; }
		public int DiagonalWidth { get; set; }
		public int AntiDiagonalWidth { get; set; }
		public string FormatStr { get; set; }
		public int DataSourceID { get; set; }
	}
	#endregion GSPDBCellInfo
}
