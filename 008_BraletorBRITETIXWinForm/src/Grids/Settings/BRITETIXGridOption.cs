/*
 * Lists grid behaviour and display flags, numbered 0 to 22 in declared order.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXGridOption
    {
        ggoShowAsTree,
        /// <summary>
        /// This member is 1 here but 2 in BRITETIXOldGridOption, which puts ggoShowFieldName at 1,
        /// so casting a stored legacy number directly picks the wrong flag.
        /// </summary>
        ggoEditing,
        ggoVertLine,
        ggoHorzLine,
        ggoRowSizing,
        ggoColSizing,
        ggoColMoving,
        ggoAlwaysShowEditor,
        ggoRangeSelect,
        ggoAllowSelectRow,
        ggoAllowSelectCol,
        ggoAllowSelectAll,
        ggoMultiSelection,
        ggoAutoThemeAdapt,
        ggoReturnKeyAsTab,
        ggoShowFixedRow,
        ggoCellFilling,
        ggoFixedCellEvent,
        ggo3DStyle,
        ggoHideEditOnExit,
        ggoBorderStyle,
        ggoUseBlendColor,
        ggoCellFillEditField
    }
}
