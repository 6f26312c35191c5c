/*
 * Declares two transfer rule enums, TGSPTransferMode with three members and TGSPMultiOverrideMode
 * with two, both numbered from zero.
 */
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    /// <summary>
    /// 数据移动方式
    /// </summary>
    public enum TGSPTransferMode
    {
        gtmAppend,
        gtmOverride,
        gtmOverrideAndAppend
    }

    public enum TGSPMultiOverrideMode
    {
        momFirst,
        momMulti
    }

}
