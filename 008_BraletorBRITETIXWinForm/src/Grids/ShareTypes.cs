/*
 * Holds the enums, structs and delegates shared by the grid COM interfaces and the managed code
 * around them. Every enum except TGridOptions and TCellAttributes is byte-based, so each crosses
 * the COM boundary as one byte. Flag enums combine by bitwise OR, and the plain enums take their
 * values from their position. The delegates at the end pair a sender with an event-args object for
 * the managed grid events.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public enum TBorderStyle : byte
    {
        bsNone,
        bsSingle
    }

    /// <summary>
    /// Thirty-eight members numbered 0 to 37 by position. Thirty-six are named after methods of
    /// IGrandViewGridEvents, and fgeCreateHeaderGrid and fgeCreateFooterGrid are last. Appending
    /// keeps existing values stable, while inserting shifts them.
    /// </summary>
    public enum TFilterGridEvent : byte
    {
        fgeClick,
        fgeColumnMoved,
        fgeColWidthsChanged,
        fgeDblClick,
        fgeDrawColSizingLine,
        fgeDrawRowSizingLine,
        fgeDropDownListSelected,
        fgeEditButtonClick,
        fgeEditorModeChanged,
        fgeGetEditMask,
        fgeGetEditText,
        fgeInplaceEditChanged,
        fgeKeyPress,
        fgeQueryCellValue,
        fgeQueryColWidthsChanged,
        fgeQueryEditHide,
        fgeQueryEditorMode,
        fgeQueryEditStyle,
        fgeQueryListStyle,
        fgeQueryReadOnly,
        fgeQueryRowChange,
        fgeQueryRowExpanded,
        fgeQueryRowHeightsChanged,
        fgeQueryRowLevel,
        fgeQueryRowParent,
        fgeQueryRowStyle,
        fgeQuerySpecRegion,
        fgeQueryVectorGraphCellHeight,
        fgeQueryVectorGraphCellWidth,
        fgeResize,
        fgeRowHeightsChanged,
        fgeRowMoved,
        fgeSelectCell,
        fgeTopLeftChanged,
        fgeUpdateCellValue,
        fgeUpdateRowExpanded,
        fgeCreateHeaderGrid,
        fgeCreateFooterGrid
    }

    /// <summary>
    /// Bit flags taken by DefaultDrawCell. gdSelected | gdFocused gives 1 + 2 = 3, and adding
    /// gdFixed gives 7.
    /// </summary>
    [Flags]
    public enum TGridDrawStates : byte
    {
        gdSelected = 1,
        gdFocused = 2,
        gdFixed = 4
    }

    /// <summary>
    /// Byte flags using bits 1 through 16, so all five together give 31. New flags can use 32, 64
    /// and 128 before the byte runs out.
    /// </summary>
    [Flags]
    public enum TGridOptionExs : byte
    {
        goAllowSelectRow = 1,
        goAllowSelectCol = 2,
        goAllowSelectAll = 4,
        goHideEditOnExit = 8,
        goReturnKeyAsTab = 16
    }

    /// <summary>
    /// Int-based because its highest flag, goRangeMoving, is 268435456 (bit 28), far beyond a byte.
    /// Flags combine by OR: goVertLine | goHorzLine | goEditing is 4 + 8 + 1024 = 1036. Test a flag
    /// with (Options &amp; goEditing) != 0.
    /// </summary>
    [Flags]
    public enum TGridOptions
    {
        goFixedVertLine = 1,
        goFixedHorzLine = 2,
        goVertLine = 4,
        goHorzLine = 8,
        goRangeSelect = 16,
        goDrawFocusSelected = 32,
        goRowSizing = 64,
        goColSizing = 128,
        goRowMoving = 256,
        goColMoving = 512,
        goEditing = 1024,
        goTabs = 2048,
        goRowSelect = 4096,
        goMultiSelection = 8192,
        goAlwaysShowEditor = 16384,
        goThumbTracking = 32768,
        goColDblClickMaxWidth = 65536,
        goCellMerge = 131072,
        goShowRowNo = 262144,
        goShowColNo = 524288,
        goRowSplit = 1048576,
        goAdjustLiberty = 2097152,
        goFixedColorExtent = 4194304,
        goAutoThemeAdapt = 8388608,
        goAllowCheckBoxGrayed = 16777216,
        goBoolClickBoxSwitch = 33554432,
        goFixedCellEvent = 67108864,
        goRangeFilling = 134217728,
        goRangeMoving = 268435456
    }

    public enum TGridPart : byte
    {
        gpHeader,
        gpBody,
        gpFooter
    }

    /// <summary>
    /// Four ints in declaration order; C# structs default to sequential layout, so this is 16 bytes
    /// copied by value across COM calls. Reordering the fields would change which value the other
    /// side reads for each edge.
    /// </summary>
    public struct TGridRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Int-based flags passed as ACellAttrs to OnQueryCellAttribute and OnUpdateCellAttribute; the
    /// top bit is 33554432 (bit 25). For example, caFontName | caBackColor is 1 + 16 = 17.
    /// </summary>
    [Flags]
    public enum TCellAttributes
    {
        caFontName = 1,
        caFontSize = 2,
        caFontColor = 4,
        caFontStyles = 8,
        caBackColor = 16,
        caRightLine = 32,
        caBottomLine = 64,
        caDiagonal = 128,
        caAntiDiagonal = 256,
        caHorzAlign = 512,
        caVertAlign = 1024,
        caDataType = 2048,
        caMergeID = 4096,
        caStyle = 8192,
        caFormat = 16384,
        caLeftMargin = 32768,
        caTopMargin = 65536,
        caRightMargin = 131072,
        caBottomMargin = 262144,
        caHandleSymbol = 524288,
        caImageIndex = 1048576,
        caImageLayout = 2097152,
        caShowComment = 4194304,
        caComment = 8388608,
        caHorzMargin = 16777216,
        caVertMargin = 33554432
    }

    public enum TCellDataType : byte
    {
        cdtString,
        cdtBoolean,
        cdtNumeric,
        cdtMemo,
        cdtPicture,
        cdtVectorGraph,
        cdtRichText,
        cdtWideString
    }

    public enum TCellImageLayout : byte
    {
        clImageLeft,
        clImageRight,
        clImageTop,
        clImageBottom
    }

    public enum TCellStyle : byte
    {
        csFixed,
        csAutoWrap,
        csAutoStretch
    }

    public enum TDragMode : byte
    {
        dmManual,
        dmAutomatic
    }

    [Flags]
    public enum TDropDownStates : byte
    {
        ddsHidden = 1,
        ddsExpanding = 2,
        ddsShown = 4
    }

    /// <summary>
    /// Twelve styles numbered 0 to 11 by position. OnQueryEditStyle writes one back by ref as that
    /// number, so esTreeView crosses as 7.
    /// </summary>
    public enum TEditStyle : byte
    {
        esSimple,
        esEllipsis,
        esDropDown,
        esDropDownList,
        esEllipsisReadOnly,
        esMonthCalendar,
        esColorList,
        esTreeView,
        esDropDownWindow,
        esUpDown,
        esCustom,
        esDropDownWindowReadOnly
    }

    public enum TEditStyleDrawType : byte
    {
        sdtNone,
        sdtCurrentCell,
        sdtCurrentRow,
        sdtCurrentCol,
        sdtAll
    }

    /// <summary>
    /// Byte flags: bold with underline is 1 + 4 = 5.
    /// </summary>
    [Flags]
    public enum TFontStyles : byte
    {
        fsBold = 1,
        fsItalic = 2,
        fsUnderline = 4,
        fsStrikeOut = 8
    }

    public enum THorzAlignment : byte
    {
        haDefault,
        haLeftJustify,
        haRightJustify,
        haCenter
    }

    public enum TListBoxStyle : byte
    {
        lbStandard,
        lbOwnerDrawFixed,
        lbOwnerDrawVariable,
        lbVirtual,
        lbVirtualOwnerDraw
    }

    public enum TMouseButton : byte
    {
        mbLeft,
        mbRight,
        mbMiddle
    }

    public enum TMoveReason : byte
    {
        mrKey,
        mrMouse,
        mrMouseWheel,
        mrProgram
    }

    public enum TRowStyle : byte
    {
        rsNormal,
        rsFixed,
        rsSplit
    }

    public enum TScrollStyle : byte
    {
        ssNone,
        ssHorizontal,
        ssVertical,
        ssBoth
    }

    public enum TSelectionType : byte
    {
        stNone,
        stRangeSelection,
        stColSelection,
        stRowSelection,
        stFullSelection
    }

    /// <summary>
    /// Byte flags passed with key and mouse events. Ctrl held during a left press reads ssCtrl |
    /// ssLeft = 4 + 8 = 12, and ssDouble adds 64.
    /// </summary>
    [Flags]
    public enum TShiftStates : byte
    {
        ssShift = 1,
        ssAlt = 2,
        ssCtrl = 4,
        ssLeft = 8,
        ssRight = 16,
        ssMiddle = 32,
        ssDouble = 64
    }

    public enum TVertAlignment : byte
    {
        vaDefault,
        vaTopJustify,
        vaBottomJustify,
        vaCenter
    }

    public enum TGridState : byte
    {
        gsNormal,
        gsSelecting,
        gsRowSizing,
        gsColSizing,
        gsRowMoving,
        gsColMoving,
        gsColSelecting,
        gsRowSelecting,
        gsRangeFilling,
        gsRangeMoving
    }

#region 临时提供用于结果集显示

    /// <summary>
    /// Wraps a single IGSPRecord reference; copying the struct copies the reference, not the
    /// record.
    /// </summary>
    public struct MessageInfo
    {
        public IGSPRecord Record;
    }

#endregion

#region 临时提供 ， 与GSPControls 进行Excel导出配置

    /// <summary>
    /// Pairs an IGSPField with a string value. As a struct it is copied on assignment, while Field
    /// remains a shared reference.
    /// </summary>
    public struct TGSPExcelField
    {
        public IGSPField Field;
        public string FieldValue;
    }

#endregion

    #region BRITETIXGrids 中心类型的事件处理定义

    /// <summary>
    /// Unlike the other delegates here, it takes only the sender, so handlers get no event-args
    /// object.
    /// </summary>
    public delegate void TOnDblClickEventHandler(object sender);

    public delegate void TOnDropDownListSelected(object sender, TOnDropDownListSelectedEventArgs e);

    public delegate void TOnEditButtonClick(object sender, TOnEditButtonClickEventArgs e);

    public delegate void TOnGetDropDownList(object sender, TOnGetDropDownListEventArgs e);

    public delegate void TOnGetEditText(object sender, TOnGetEditTextEventArgs e);

    public delegate void TOnGetTreeViewList(object sender, TOnGetTreeViewListEventArgs e);

    public delegate void TOnKeyDownEventHandler(object sender, TOnKeyDownEventArgs e);

    public delegate void TOnKeyUpEventHandler(object sender, TOnKeyUpEventArgs e);

    public delegate void TOnMouseDownEventHandler(object sender, TOnMouseDownEventArgs e);

    public delegate void TOnMouseUpEventHandler(object sender, TOnMouseUpEventArgs e);

    public delegate void TOnMoveCurrentEventHandler(object sender, TOnMoveCurrentEventArgs e);

    public delegate void TOnQueryCellAttribute(object sender, TOnQueryCellAttributeEventArgs e);

    public delegate void TOnQueryCellValue(object sender, TOnQueryCellValueEventArgs e);

    public delegate void TOnQueryEditHide(object sender, TOnQueryEditHideEventArgs e);

    /// <summary>
    /// Its argument type is TOnQueryEditorModeEventArgs, which matches OnQueryEditorMode on the COM
    /// sink rather than the delegate's own name.
    /// </summary>
    public delegate void TOnQueryEditMode(object sender, TOnQueryEditorModeEventArgs e);

    public delegate void TOnQueryEditStyle(object sender, TOnQueryEditStyleEventArgs e);

    public delegate void TOnQueryReadOnly(object sender, TOnQueryReadOnlyEventArgs e);

    public delegate void TOnUpdateCellValue(object sender, TOnUpdateCellValueEventArgs e);

    #endregion
}
