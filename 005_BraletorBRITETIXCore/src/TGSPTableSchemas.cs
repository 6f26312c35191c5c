/*
 * Plain list of table schemas with no behaviour beyond List.
 */
using System.Collections.Generic;
using Braletor.Common;
using Braletor.BRITETIX.Core;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    //数据表元数据类

    /// <summary>
    /// 表元数据类型的集合类
    /// </summary>
    public class TGSPTableSchemas : List<TGSPTableSchema>
    {
        public TGSPTableSchemas()
        {
        }
    }
}
