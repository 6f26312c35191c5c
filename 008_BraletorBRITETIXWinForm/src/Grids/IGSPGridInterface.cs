/*
 * Declares the grid's small value types and enums, the Excel import delegates, and four COM
 * interfaces for drawing, cell attributes and drop-down forms. GSPDBGridRowType is a flag set
 * whose members can be combined. The two Excel records each pair a sheet name with a grid.
 * ICanvas, ICellAttribute, IDropDownForm and IDropDownFormCallBack are IUnknown-based ComImport
 * interfaces with fixed GUIDs. Their declared member order therefore forms the vtable layout the
 * native object uses. IDropDownForm's CallBack property hands an IDropDownFormCallBack object to
 * the form.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    #region GSPDBGridRowState
    /// <summary>
    /// GSPDBGrid每个行的行高及Expanded状态
    /// </summary>
    public struct GSPDBGridRowState
    {
        /// <summary>
        /// Being a struct, a row state is copied on assignment, so edits to a copy do not reach the
        /// stored value.
        /// </summary>
        public int RowHeight;
        public bool Expanded;
    }
    #endregion

    #region GSPDBGridRowType
    /// <summary>
    /// GSPDBGrid中行类型
    /// </summary>
    [Flags]
    public enum GSPDBGridRowType : int
    {
        /// <summary>
        /// Members are distinct powers of two, so types combine with bitwise OR; for example
        /// grtHeader | grtRecord is 12. Testing for one type needs (value &amp; grtRecord) != 0
        /// rather than equality. There is no zero member, so 0 means no type.
        /// </summary>
        grtTitle=1,
        grtFilter=2,
        grtHeader=4,
        grtRecord=8,
        grtTotal=16
    }
    #endregion

    #region GSPDBGridFilterType
    /// <summary>
    /// GridFilter类型
    /// </summary>
    public enum GSPDBGridFilterType
    {
        /// <summary>
        /// gftAll is 0 and therefore the default; gftEdit below is likewise the default of its
        /// enum.
        /// </summary>
        gftAll,
        gftRemote,
        gftLocal
    }
    #endregion

    #region GSPDBFieldSettingType
    /// <summary>
    /// 字段设置类型
    /// </summary>
    public enum GSPDBFieldSettingType
    {
        gftEdit,
        gftSave
    }
    #endregion

    #region struct GSPDBGridToExcelRec
    /// <summary>
    /// 将DBGrid导出到Excel的rec
    /// </summary>
    public struct GSPDBGridToExcelRec
    {
        public string SheetName;
        public GSPDBGrid Grid;

    }
    #endregion

    #region struct GSPDBRecordGridToExcelRec
    /// <summary>
    /// 将DBGrid导出到Excel的rec
    /// </summary>
    public struct GSPDBRecordGridToExcelRec
    {
        public string SheetName;
        public GSPDBRecordGrid Grid;

    }
    #endregion

    #region BRITETIXSortFieldInfo
    /// <summary>
    /// grid 中的排序信息
    /// </summary>
    public struct BRITETIXSortFieldInfo
    {
        /// <summary>
        /// A default-initialized entry has a null FieldName and IsDesc false.
        /// </summary>
        public string FieldName;
        public bool IsDesc;
    }
    #endregion

    #region 从Excel导入数据处理
    /// <summary>
    /// 在更新记录时发生，可由此自行处理插入的过程
    /// </summary>
    /// <param name="sender">Dataset</param>
    /// <param name="e">参数</param>
    public delegate void BRITETIXExecuteInsertExcelRecordEventHandler(object sender, BRITETIXExecuteInsertExcelRecordEventArgs e);

    /// <summary>
    /// 在更新记录时发生，可由此自行处理更新记录字段
    /// </summary>
    /// <param name="sender">Dataset</param>
    /// <param name="e">参数</param>
    public delegate void BRITETIXExecuteUpdateExcelFieldEventHandler(object sender, BRITETIXExecuteUpdateExcelFieldEventArgs e);

    /// <summary>
    /// 导入前发生，以允许自行处理导入逻辑
    /// </summary>
    /// <param name="sender">Dataset</param>
    /// <param name="e">参数</param>
    public delegate void BRITETIXExecuteBeforeImportExcelRecordsEventHandler(object sender, BRITETIXExecuteBeforeImportExcelRecordsEventArgs e);
    #endregion

    #region ExcelIOI
    /// <summary>
    /// 插入excel中记录时触发
    /// </summary>
    /// <param name="sender">BRITETIXGridExcelProxy对象</param>
    /// <param name="e">参数</param>
    public delegate void BRITETIXBeforeInsertExcelRecordEventHandler(object sender, BRITETIXBeforeInsertExcelRecordEventArgs e);
    #endregion

    #region 画布
    /// <summary>
    /// 画布，提供按指定颜色绘制图形的API
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("A3E00B6A-2062-49F1-BF09-41921FD1EC4A")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICanvas
    {
        /// <summary>
        /// 笔刷训导，能够按指定颜色填充多边形，椭圆等
        /// </summary>
        int BrushColor { get; set; }

        /// <summary>
        /// In an IUnknown-based ComImport interface each property accessor and method takes a
        /// vtable slot in declaration order, so reordering, adding or removing members here calls
        /// the wrong native entry.
        /// </summary>
        int PenColor { get; set; }

        /// <summary>
        /// Width is a byte, which limits it to 0 through 255.
        /// </summary>
        byte PenWidth { get; set; }

        /// <summary>
        /// 填充多边形
        /// </summary>
        void FillRect(TGridRect ARect);

        /// <summary>
        /// ARect is passed by ref, so the callee can change the caller's rectangle in place.
        /// </summary>
        void InflateRect(ref TGridRect ARect, int DX, int DY);

        void LineTo(int X, int Y);

        void MoveTo(int X, int Y);
    }
    /// <summary>
    /// Cell属性
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("8C516A3F-EA29-4850-8135-BCC44DBD16D2")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICellAttribute
    {
        /// <summary>
        /// Member order is again the vtable order, so it must stay as declared.
        /// </summary>
        string FontName { get; set; }

        int FontSize { get; set; }

        int FontColor { get; set; }

        System.Drawing.FontStyle FontStyles { get; set; }

        int BackColor { get; set; }

        byte RightLine { get; set; }

        byte BottomLine { get; set; }

        byte Diagonal { get; set; }

        byte AntiDiagonal { get; set; }

        THorzAlignment HorzAlign { get; set; }

        TVertAlignment VertAlign { get; set; }

        TCellDataType DataType { get; set; }

        /// <summary>
        /// MergeID is unsigned, so it holds 0 to 4294967295 and cannot be negative.
        /// </summary>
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

        byte HorzMargin { get; set; }

        byte VertMargin { get; set; }
    }

    /// <summary>
    /// DropDownForm
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("5D16FB8D-028B-4753-B1C5-772D2CBFECDA")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropDownForm
    {
        /// <summary>
        /// 下拉窗口的状态
        /// </summary>
        TDropDownStates DropDownState { get; }

        int Height { get; set; }

        bool Showing { get; }

        int Width { get; set; }

        /// <summary>
        /// The control is identified by a raw IntPtr handle, not by a .NET Control reference.
        /// </summary>
        void BindControl(IntPtr AControlHandle);

        void UnBindControl();

        void SetBounds(int ALeft, int ATop, int AWidth, int AHeight);

        /// <summary>
        /// Set-only: a callback can be supplied but not read back through this interface.
        /// </summary>
        IDropDownFormCallBack CallBack { set; }

        void Close();

        void RollDownForm(IntPtr AParentFormHandle, int LeftOrigin, int TopOrigin, int StartWidth, int StartHeight);
    }

    /// <summary>
    /// Interface of the object passed to IDropDownForm.CallBack; the object receiving it can call
    /// these three methods, and their order is the vtable order.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("2B2F2C19-981B-4D2F-9D82-C09FC6561D42")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropDownFormCallBack
    {
        void DoRollDownForm();
        void DoEndRollForm();
        void DoFormResize();

    }
    #endregion
}
