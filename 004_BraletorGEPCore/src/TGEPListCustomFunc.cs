/*
 * Abstract base for the list script functions. It adds only the catalog name that groups them, and
 * the List, SubList and GetListItem function bases derive from it.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    #region Base Class

    //---------------------------------------------------------------------------------
    // List 自定义函数
    //---------------------------------------------------------------------------------
    public abstract class TGEPListCustomFunc : TGEPCustomFunction
    {
        //============================================
        // 返回该组自定义函数所属的类名
        //============================================
        public override String Catalog
        {
            get
            {
                return "列表函数";
            }
        }
    }
    #endregion
}
