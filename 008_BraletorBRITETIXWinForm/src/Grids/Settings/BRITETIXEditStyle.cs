/*
 * Lists the edit styles a grid cell can use, numbered 0 to 11 in declared order, and serialized
 * data stores those numbers.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXEditStyle
    {
        gesAuto,
        gesEdit,
        gesDropDownList,
        gesDropDown,
        gesEllipsisReadonly,
        gesEllipsis,
        gesDateTimePicker,
        gesTreeView,
        gesCheckBox,
        gesDropDownWindowReadonly,
        gesSpin,
        gesDropDownWindow
    }
}
