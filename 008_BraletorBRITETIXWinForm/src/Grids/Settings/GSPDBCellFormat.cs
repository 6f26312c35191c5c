/*
 * Holds the visual format of a grid cell: font, colours, border line widths, alignment, number
 * format, margins and image. The constructor sets the defaults, the two stream methods give it a
 * fixed binary layout, and IsEqual compares two formats. SaveToStream and LoadFromStream handle
 * the same fields in the same order, so a new field must go into both at the same position or
 * every later value shifts. ConfigurationHelper.IsDefaultCellFormat compares a format against the
 * constructor defaults to decide whether it is empty. GSPDBCellFormats is a plain list of these
 * formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.Common.IO;
using Braletor.BRITETIX.Core;
using System.Drawing;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	#region GSPDBCellFormat

	[Serializable]
	public class GSPDBCellFormat
	{
		public string FontName { get; set; }
		public int FontSize { get; set; }
		public System.Drawing.FontStyle FontStyle { get; set; }
		public System.Drawing.Color ForeColor { get; set; }
		public System.Drawing.Color BackColor { get; set; }
		public BRITETIXHorzAlignment HorzAlignment { get; set; }
		public BRITETIXVertAlignment VertAlignment { get; set; }
		public int LeftLineWidth { get; set; }
		public int TopLineWidth { get; set; }
		public int RightLineWidth { get; set; }
		public int BottomLineWidth { get; set; }
		public int DiagonalWidth { get; set; }
		public int AntiDiagonalWidth { get; set; }
		public string FormatStr { get; set; }
		public bool NullIsZero { get; set; }
		public int LeftMargin { get; set; }
		public int RightMargin { get; set; }
		public int TopMargin { get; set; }
		public int BottomMargin { get; set; }
		public int ImageIndex { get; set; }
		public TCellImageLayout ImageLayout { get; set; }

		/// <summary>
		/// These values are the baseline that IsDefaultCellFormat checks, so changing the font,
		/// size, colours, widths, alignment, format string or NullIsZero here means changing that
		/// check too. FontStyle is left at its zero value, FontStyle.Regular.
		/// </summary>
		public GSPDBCellFormat()
		{
			FontName = "宋体";
			FontSize = 9;
			ForeColor = GSPDBGridSettingConsts.DefForeColor;
			BackColor = GSPDBGridSettingConsts.DefBackColor;
			LeftLineWidth = 0;
			TopLineWidth = 0;
			RightLineWidth = 0;
			BottomLineWidth = 0;
			DiagonalWidth = 0;
			AntiDiagonalWidth = 0;
			HorzAlignment = BRITETIXHorzAlignment.haAuto;
			VertAlignment = BRITETIXVertAlignment.vaAuto;
			FormatStr = "";
			NullIsZero = false;
			LeftMargin = 2;
			RightMargin = 2;
			TopMargin = 2;
			BottomMargin = 2;
			ImageIndex = -1;
			ImageLayout = TCellImageLayout.clImageLeft;
		}
		/// <summary>
		/// Reads in exactly the order SaveToStream writes. Line widths, font style and margins come
		/// back from one byte each. Alignments, image index and layout come back as ints and are
		/// cast to their enums without a range check.
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			FontName = StreamHelper.ReadStrFromStream(stream);
			FontSize = StreamHelper.ReadIntFromStream(stream);
			ForeColor = StreamHelper.ReadOleColorFromStream(stream);
			BackColor = StreamHelper.ReadOleColorFromStream(stream);
			LeftLineWidth = StreamHelper.ReadByteFromStream(stream);
			TopLineWidth = StreamHelper.ReadByteFromStream(stream);
			RightLineWidth = StreamHelper.ReadByteFromStream(stream);
			BottomLineWidth = StreamHelper.ReadByteFromStream(stream);
			DiagonalWidth = StreamHelper.ReadByteFromStream(stream);
			AntiDiagonalWidth = StreamHelper.ReadByteFromStream(stream);
			HorzAlignment = (BRITETIXHorzAlignment)StreamHelper.ReadIntFromStream(stream);
			VertAlignment = (BRITETIXVertAlignment)StreamHelper.ReadIntFromStream(stream);
			FormatStr = StreamHelper.ReadStrFromStream(stream);
			NullIsZero = StreamHelper.ReadBoolFromStream(stream);
			// FontStyle is stored after NullIsZero, not beside the other font fields; only its
			// position in the stream matters.
			FontStyle = (System.Drawing.FontStyle)StreamHelper.ReadByteFromStream(stream);

			LeftMargin = StreamHelper.ReadByteFromStream(stream);
			RightMargin = StreamHelper.ReadByteFromStream(stream);
			TopMargin = StreamHelper.ReadByteFromStream(stream);
			BottomMargin = StreamHelper.ReadByteFromStream(stream);
			ImageIndex = StreamHelper.ReadIntFromStream(stream);
			ImageLayout = (TCellImageLayout)StreamHelper.ReadIntFromStream(stream);
		}
		public void SaveToStream(Stream stream)
		{
			StreamHelper.WriteStrToStream(stream, FontName);
			StreamHelper.WriteIntToStream(stream, FontSize);
			StreamHelper.WriteOleColorToStream(stream, ForeColor);
			StreamHelper.WriteOleColorToStream(stream, BackColor);
			// Each width is cast to byte, so only values 0 to 255 round-trip. A larger width is
			// stored modulo 256: 300 is written as 44 and reads back as 44.
			StreamHelper.WriteByteToStream(stream, (byte)LeftLineWidth);
			StreamHelper.WriteByteToStream(stream, (byte)TopLineWidth);
			StreamHelper.WriteByteToStream(stream, (byte)RightLineWidth);
			StreamHelper.WriteByteToStream(stream, (byte)BottomLineWidth);
			StreamHelper.WriteByteToStream(stream, (byte)DiagonalWidth);
			StreamHelper.WriteByteToStream(stream, (byte)AntiDiagonalWidth);
			StreamHelper.WriteIntToStream(stream, (int)HorzAlignment);
			StreamHelper.WriteIntToStream(stream, (int)VertAlignment);
			StreamHelper.WriteStrToStream(stream, FormatStr);
			StreamHelper.WriteBoolToStream(stream, NullIsZero);
			StreamHelper.WriteByteToStream(stream, (byte)FontStyle);

			StreamHelper.WriteByteToStream(stream, (byte)LeftMargin);
			StreamHelper.WriteByteToStream(stream, (byte)RightMargin);
			StreamHelper.WriteByteToStream(stream, (byte)TopMargin);
			StreamHelper.WriteByteToStream(stream, (byte)BottomMargin);
			StreamHelper.WriteIntToStream(stream, ImageIndex);
			StreamHelper.WriteIntToStream(stream, (int)ImageLayout);
		}
		/// <summary>
		/// A null argument gives false instead of throwing. Font names compare case-insensitively
		/// and the other listed fields exactly. Colours use Color's ==, which compares the whole
		/// struct, so a named colour and the same ARGB built from numbers are not equal.
		/// </summary>
		public bool IsEqual(GSPDBCellFormat obj)
		{
			if (Object.Equals(obj, null))
				return false;
			return
				(string.Compare(FontName, obj.FontName, true) == 0) &&
				(FontSize == obj.FontSize) &&
				(FontStyle == obj.FontStyle) &&
				(ForeColor == obj.ForeColor) &&
				(BackColor == obj.BackColor) &&
				(LeftLineWidth == obj.LeftLineWidth) &&
				(TopLineWidth == obj.TopLineWidth) &&
				(RightLineWidth == obj.RightLineWidth) &&
				(BottomLineWidth == obj.BottomLineWidth) &&
				(DiagonalWidth == obj.DiagonalWidth) &&
				(AntiDiagonalWidth == obj.AntiDiagonalWidth) &&
				(HorzAlignment == obj.HorzAlignment) &&
				(VertAlignment == obj.VertAlignment) &&
				(LeftMargin == obj.LeftMargin) &&
				(TopMargin == obj.TopMargin) &&
				(RightMargin == obj.RightMargin) &&
				(BottomMargin == obj.BottomMargin) &&
				(ImageIndex == obj.ImageIndex) &&
				(ImageLayout == obj.ImageLayout);
		}
	}


	/// <summary>
	/// Exactly List&lt;GSPDBCellFormat&gt; under its own name, with no members of its own.
	/// </summary>
	public class GSPDBCellFormats : List<GSPDBCellFormat>
	{
	}
	#endregion GSPDBCellFormat
}
