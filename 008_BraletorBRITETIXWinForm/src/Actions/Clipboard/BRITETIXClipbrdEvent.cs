/*
 * Declares the delegate types for clipboard events: insert, copy, paste, record matching and
 * format-string queries. Each takes a sender and its own argument type. The file also declares the
 * TGSPClipbrdTableKind enum. All the delegates return void, so any result a handler produces flows
 * back through its argument object.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    #region Delegate

    /// <summary>
    /// 插入ClipboardEvent完成后执行
    /// </summary>
    public delegate void TGSPClipbrdAfterInsertEventHandler(object sender, TGSPClipbrdAfterInsertEventArgs e);

    /// <summary>
    /// 插入ClipboardEvent前执行
    /// </summary>
    public delegate void TGSPClipbrdBeforeInsertEventHandler(object sender, TGSPClipbrdBeforeInsertEventArgs e);

    /// <summary>
    /// 执行插入ClipboardEvent
    /// </summary>
    public delegate void TGSPClipbrdExecuteInsertEventHandler(object sender, TGSPClipbrdExecuteInsertEventArgs e);

    /// <summary>
    /// 数据拷贝前执行
    /// </summary>
    public delegate void TGSPBeforeCopyToClipbrdEventHandler(object sender, TGSPBeforeCopyToClipbrdEventArgs e);

    /// <summary>
    /// 数据粘贴前执行
    /// </summary>
    public delegate void TGSPBeforePasteFromClipbrdEventHandler(object sender, TGSPBeforePasteFromClipbrdEventArgs e);

    /// <summary>
    /// 匹配记录
    /// </summary>
    public delegate void TGSPMatchRecordEventHandler(object sender, TGSPMatchRecordEventArgs e);

    /// <summary>
    /// 查询格式化字符串
    /// </summary>
    public delegate void TGSPQueryClipbrdFmtStrEventHandler(object sender, TGSPQueryClipbrdFmtStrEventArgs e);
    #endregion

    #region Enums

    /// <summary>
    /// 剪贴板数据类型
    /// </summary>
    [Serializable]
    public enum TGSPClipbrdTableKind
    {
        /// <summary>
        /// Values are set explicitly to 1, 2 and 7, so a default-initialized TGSPClipbrdTableKind
        /// is 0 and matches no member; integers cast to this type must use these exact numbers.
        /// </summary>
        ctkFilter = 1,
        ctkRequired = 2,
        fkNestedTable = 7
    }
    #endregion
}
