/*
 * A list of TGSPField. Its internal AppendFrom adds every field of another list at the end,
 * keeping their order and any duplicates.
 */
namespace Braletor.BRITETIX.Core {

using System.Collections.Generic;


    /// <summary>
    /// 绑定列表
    /// </summary>
    public class TGSPFieldObjectList : List<TGSPField>
    {
        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="ARefreshValueFields">字段对象</param>
        internal void AppendFrom(TGSPFieldObjectList ARefreshValueFields)
        {
            this.AddRange(ARefreshValueFields);
        }
    }
}
