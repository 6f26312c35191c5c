/*
 * Names the kinds of rule a grid can apply, from grtFont at 0 through grtClearCell at 19, and
 * serialized values depend on this order.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using System;

    [Serializable]
    public enum BRITETIXGridRuleType
    {
        grtFont,
        grtBackColor,
        grtEditStyle,
        grtBoundLine,
        grtAlignment,
        grtMargin,
        grtReadonly,
        grtCanFocus,
        grtHandleSymbol,
        grtImage,
        grtComment,
        grtVisible,
        grtMerge,
        grtRejectDelete,
        grtRejectInsert,
        grtRejectInsertChild,
        grtRejectMove,
        grtRejectLevel,
        grtEditForm,
        grtClearCell
    }
}
