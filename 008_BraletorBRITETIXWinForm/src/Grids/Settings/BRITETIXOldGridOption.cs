namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    /// <summary>
    /// Legacy layout: positions differ from BRITETIXGridOption from ShowFieldName on, so old data needs
    /// member-by-member mapping.
    /// </summary>
    [Serializable]
    public enum BRITETIXOldGridOption
    {
        ggoShowAsTree,
        ggoShowFieldName,
        ggoEditing,
        ggoVertLine,
        ggoHorzLine,
        ggoRowSizing,
        ggoColSizing,
        ggoColMoving,
        ggoAlwaysShowEditor,
        ggoShowRowNo,
        ggoRangeSelect,
        ggoAllowSelectRow,
        ggoAllowSelectCol,
        ggoAllowSelectAll,
        ggoMultiSelection,
        ggoAutoThemeAdapt,
        ggoReturnKeyAsTab
    }
}
