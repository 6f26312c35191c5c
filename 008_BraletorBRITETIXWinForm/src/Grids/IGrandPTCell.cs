/*
 * Declares the COM view of one cell of IGrandPTGrid, as returned by its GetCells method. Every
 * member is a read-write property, so each contributes a getter and a setter vtable slot in
 * declared order. Value, FontName, Format and Comment cross as strings, font style uses the
 * System.Drawing FontStyle enum, the colours are ints, and line and margin settings are bytes.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace Braletor.BRITETIX.WinForm.Grids
{
  [ComImport,
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown),
    GuidAttribute("E798CD92-90AB-4D54-B84B-5E21E1FD5888")]
  public interface IGrandPTCell
  {
    string Value { get; set; }
    string FontName { get; set; }
    int FontSize { get; set; }
    int FontColor { get; set; }
    FontStyle FontStyles { get; set; }
    int BackColor { get; set; }
    byte RightLine { get; set; }
    byte BottomLine { get; set; }
    byte Diagonal { get; set; }
    byte AntiDiagonal { get; set; }
    THorzAlignment HorzAlign { get; set; }
    TVertAlignment VertAlign { get; set; }
    TCellDataType DataType { get; set; }
    uint MergeID { get; set; }
    TCellStyle Style { get; set; }
    string Format { get; set; }
    byte LeftMargin { get; set; }
    byte TopMargin { get; set; }
    byte RightMargin { get; set; }
    byte BottomMargin { get; set; }
    bool HandleSymbol { get; set; }
    int ImageIndex { get; set; }
    TCellImageLayout ImageLayout { get; set; }
    bool ShowComment { get; set; }
    string Comment { get; set; }
    int Tag { get; set; }
  }
}
