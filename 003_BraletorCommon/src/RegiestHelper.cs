#region using

using System.Collections.Generic;

#endregion

namespace Braletor.Common
{
    /// <summary>
    /// <para>【名称】注册表辅助类</para>
    /// <para>【描述】注册表辅助类</para>
    /// <para>【类型】public class</para>
    /// <para>【日期】2009.9.14</para>
    /// <para>【修改】</para>
    /// </summary>
    public delegate void RegiestEventHandele<T>(IList<T> list);
}
